// Stand-in for the outside library BaseLibS.Graph: an edge of NetworkGraph.
using System;

namespace BaseLibS.Graph {
    [Serializable]
    public class NetworkGraphEdge : IEdge {
        public INode Source { get; }
        public INode Target { get; }

        public NetworkGraphEdge(INode source, INode target) {
            Source = source;
            Target = target;
        }
    }
}
