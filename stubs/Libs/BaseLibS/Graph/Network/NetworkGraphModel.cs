// Stand-in for the outside library BaseLibS.Graph.Network: the nodes, edges and selection of a graph panel.
using System;
using BaseLibS.Util;

namespace BaseLibS.Graph.Network {
    [Serializable]
    public class NetworkGraphModel<TNode, TEdge, TContainer> {
        public ThreadSafeHashSet<TNode> nodes = new ThreadSafeHashSet<TNode>();
        public ThreadSafeHashSet<TNode> selectedNodes = new ThreadSafeHashSet<TNode>();
        public ThreadSafeHashSet<TEdge> edges = new ThreadSafeHashSet<TEdge>();

        /// <summary>
        /// Raised by FireSelectionChange.
        /// </summary>
        [field: NonSerialized]
        public event Action<bool, int> SelectionChanged;

        /// <summary>
        /// Raised by ChangeSize with the node whose size changed.
        /// </summary>
        [field: NonSerialized]
        public event Action<TNode> NodeSizeChanged;

        /// <summary>
        /// Size of the drawing area.
        /// </summary>
        public float Width { get; set; }
        public float Height { get; set; }

        public void Add(TNode node) {
            nodes.Add(node);
        }

        public void Add(TEdge edge) {
            edges.Add(edge);
        }

        /// <summary>
        /// Removes the node and drops it from the selection; its edges are left to the caller.
        /// </summary>
        public void Remove(TNode node) {
            nodes.Remove(node);
            selectedNodes.Remove(node);
        }

        public void Remove(TEdge edge) {
            edges.Remove(edge);
        }

        public void Select(TNode node) {
            selectedNodes.Add(node);
        }

        public void Deselect(TNode node) {
            selectedNodes.Remove(node);
        }

        public void FireSelectionChange(bool b, int selectedIndex) {
            SelectionChanged?.Invoke(b, selectedIndex);
        }

        public void ChangeSize(TNode node) {
            NodeSizeChanged?.Invoke(node);
        }
    }
}
