// Stand-in for the outside library BaseLibS.Graph: a node of a graph.
namespace BaseLibS.Graph {
    public interface INode {
    }
}
