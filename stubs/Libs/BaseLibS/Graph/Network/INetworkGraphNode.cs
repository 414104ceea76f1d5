// Stand-in for the outside library BaseLibS.Graph.Network: a node that a graph panel can place and paint.
namespace BaseLibS.Graph.Network {
    public interface INetworkGraphNode<TOptions> {
        float X { get; set; }
        float Y { get; set; }
        int Width { get; }
        int Height { get; }
        void Paint(IGraphics g, float x1, float y1, TOptions options);
        void PaintSelected(IGraphics g, float x1, float y1);
    }
}
