// Stand-in for the outside library BaseLibS.Graph.Network: options handed to nodes when they paint.
namespace BaseLibS.Graph.Network {
    public interface IDrawOptions {
    }
}
