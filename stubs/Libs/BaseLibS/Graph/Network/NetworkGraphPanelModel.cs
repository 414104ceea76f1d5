// Stand-in for the outside library BaseLibS.Graph.Network: the logic behind a panel that shows a graph model.
using BaseLibS.Drawing;

namespace BaseLibS.Graph.Network {
    public abstract class NetworkGraphPanelModel<TNode, TEdge, TContainer, TModel, TOptions>
        where TNode : INetworkGraphNode<TOptions>
        where TEdge : INetworkGraphEdge<TNode>
        where TModel : NetworkGraphModel<TNode, TEdge, TContainer>
        where TOptions : IDrawOptions {
        /// <summary>
        /// Opens the properties of whatever is at (x, y).
        /// </summary>
        public abstract void EditProperties(float x, float y);

        public abstract TOptions Options { get; }

        public abstract TModel GraphModel { get; }

        /// <summary>
        /// Draws every edge as a line from the bottom middle of its FromNode to the top middle of
        /// its ToNode, then every node, then the selection marks of the selected nodes.
        /// </summary>
        public void Paint(IGraphics g) {
            TModel model = GraphModel;
            Pen2 edgePen = Pens2.Black;
            foreach (TEdge edge in model.edges) {
                TNode from = edge.FromNode;
                TNode to = edge.ToNode;
                g.DrawLines(edgePen, new[] {
                    new Point2(from.X + from.Width / 2f, from.Y + from.Height), new Point2(to.X + to.Width / 2f, to.Y)
                });
            }
            TOptions options = Options;
            foreach (TNode node in model.nodes) {
                node.Paint(g, node.X, node.Y, options);
            }
            foreach (TNode node in model.selectedNodes) {
                node.PaintSelected(g, node.X, node.Y);
            }
        }
    }
}
