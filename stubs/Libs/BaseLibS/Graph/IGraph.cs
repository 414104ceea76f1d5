// Stand-in for the outside library BaseLibS.Graph: a directed graph of nodes and edges.
using System.Collections.Generic;

namespace BaseLibS.Graph {
    public interface IGraph {
        int NumberOfNodes { get; }
        int NumberOfEdges { get; }
        IEnumerable<INode> Nodes { get; }
        IEnumerable<IEdge> Edges { get; }
        INode AddNode();
        IEdge AddEdge(INode source, INode target);
        void RemoveEdge(IEdge edge);
    }
}
