using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using BaseLibS.Graph;
using PerseusApi.Generic;
using PerseusApi.Network;
using Utils.Serialization;

namespace PerseusLibS.Data.Network {
    /// <summary>
    /// One network: a graph with a node table and an edge table whose rows are mapped to the
    /// graph's nodes and edges by the two index dictionaries. Each network gets a new Guid.
    /// </summary>
    [Serializable]
    public class NetworkInfo : INetworkInfo {
        public Guid Guid { get; }
        public string Name { get; }
        public IGraph Graph { get; }
        public IDataWithAnnotationColumns NodeTable { get; }
        public Dictionary<INode, int> NodeIndex { get; }
        public IDataWithAnnotationColumns EdgeTable { get; }
        public Dictionary<IEdge, int> EdgeIndex { get; }

        public NetworkInfo(IGraph graph, IDataWithAnnotationColumns nodeTable, Dictionary<INode, int> nodeIndex,
            IDataWithAnnotationColumns edgeTable, Dictionary<IEdge, int> edgeIndex, string name) {
            Guid = Guid.NewGuid();
            Graph = graph;
            NodeTable = nodeTable;
            NodeIndex = nodeIndex;
            EdgeTable = edgeTable;
            EdgeIndex = edgeIndex;
            Name = name;
        }

        /// <summary>
        /// The node table must have one row per node and the edge table one row per edge; a
        /// missing table counts as having no rows. Each mismatch adds a line to errString.
        /// </summary>
        public bool IsConsistent(out string errString) {
            StringBuilder err = new StringBuilder();
            int nodeRows = NodeTable?.RowCount ?? 0;
            if (nodeRows != Graph.NumberOfNodes) {
                err.AppendLine($"Node table row count {nodeRows} inconsistent with number of nodes {Graph.NumberOfNodes}");
            }
            int edgeRows = EdgeTable?.RowCount ?? 0;
            if (edgeRows != Graph.NumberOfEdges) {
                err.AppendLine($"Edge table row count {edgeRows} inconsistent with number of edges {Graph.NumberOfEdges}");
            }
            errString = err.ToString();
            return errString.Length == 0;
        }

        /// <summary>
        /// Deep copy by a serialization round trip, so graph, tables and index dictionaries are
        /// copied together and the dictionaries refer to the copied nodes and edges. The copy keeps
        /// the Guid, so rows that refer to the network by Guid stay valid.
        /// </summary>
        public object Clone() {
            BinaryFormatter formatter = BinaryFormatterFactory.Formatter;
            using (MemoryStream stream = new MemoryStream()) {
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }
    }
}
