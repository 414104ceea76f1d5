// Stand-in for the outside library BaseLibS.Graph.Network: an edge between two panel nodes.
namespace BaseLibS.Graph.Network {
    public interface INetworkGraphEdge<TNode> {
        TNode FromNode { get; }
        TNode ToNode { get; }
    }
}
