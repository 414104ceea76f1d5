// Stand-in for the outside library BaseLibS.Graph: a node of NetworkGraph.
using System;

namespace BaseLibS.Graph {
    /// <summary>
    /// Compared by reference, so it can be a dictionary key.
    /// </summary>
    [Serializable]
    public class NetworkGraphNode : INode {
    }
}
