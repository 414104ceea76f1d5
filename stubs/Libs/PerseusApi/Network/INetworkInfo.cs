// Stand-in for the outside library PerseusApi.Network: one network, i.e. a graph with node and edge tables.
using System;
using System.Collections.Generic;
using BaseLibS.Graph;
using PerseusApi.Generic;

namespace PerseusApi.Network {
    /// <summary>
    /// NodeIndex and EdgeIndex map each node and edge of Graph to its row in NodeTable and
    /// EdgeTable.
    /// </summary>
    public interface INetworkInfo {
        Guid Guid { get; }
        string Name { get; }
        IGraph Graph { get; }
        IDataWithAnnotationColumns NodeTable { get; }
        Dictionary<INode, int> NodeIndex { get; }
        IDataWithAnnotationColumns EdgeTable { get; }
        Dictionary<IEdge, int> EdgeIndex { get; }
        bool IsConsistent(out string errString);
        object Clone();
    }
}
