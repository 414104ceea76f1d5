// Stand-in for the outside library BaseLibS.Graph: a directed edge of a graph.
namespace BaseLibS.Graph {
    public interface IEdge {
        INode Source { get; }
        INode Target { get; }
    }
}
