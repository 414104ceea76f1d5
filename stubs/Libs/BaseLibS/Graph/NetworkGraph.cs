// Stand-in for the outside library BaseLibS.Graph: a simple graph kept in two lists.
using System;
using System.Collections.Generic;

namespace BaseLibS.Graph {
    [Serializable]
    public class NetworkGraph : IGraph {
        private readonly List<INode> nodes = new List<INode>();
        private readonly List<IEdge> edges = new List<IEdge>();

        public int NumberOfNodes => nodes.Count;
        public int NumberOfEdges => edges.Count;
        public IEnumerable<INode> Nodes => nodes;
        public IEnumerable<IEdge> Edges => edges;

        public INode AddNode() {
            NetworkGraphNode node = new NetworkGraphNode();
            nodes.Add(node);
            return node;
        }

        public IEdge AddEdge(INode source, INode target) {
            NetworkGraphEdge edge = new NetworkGraphEdge(source, target);
            edges.Add(edge);
            return edge;
        }

        public void RemoveEdge(IEdge edge) {
            edges.Remove(edge);
        }
    }
}
