// Stand-in for the outside library PerseusApi.Generic: the base interface of every data item.
using System.Collections.Generic;
using BaseLibS.Graph;
using PerseusApi.Network;

namespace PerseusApi.Generic {
    public interface IData {
        int Id { get; }
        string Name { get; set; }
        string AltName { get; }
        string Description { get; }
        string Origin { get; }
        DataType DataType { get; }

        /// <summary>
        /// Lower-case name of the kind of data, e.g. "matrix".
        /// </summary>
        string TypeName { get; }

        Bitmap2 WorkflowImage { get; }

        /// <summary>
        /// Drops the content, keeping the identity.
        /// </summary>
        void Clear();

        /// <summary>
        /// False with a message when the parts of the data do not fit together.
        /// </summary>
        bool IsConsistent(out string errString);

        /// <summary>
        /// Wraps a graph and its node and edge tables as one network; the index dictionaries map
        /// nodes and edges to their table rows.
        /// </summary>
        INetworkInfo CreateNetworkInfo(IGraph graph, IDataWithAnnotationColumns nodeTable,
            Dictionary<INode, int> nodeIndex, IDataWithAnnotationColumns edgeTable, Dictionary<IEdge, int> edgeIndex,
            string name);
    }
}
