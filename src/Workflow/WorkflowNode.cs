using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Graph.Network;
using PerseusApi.Generic;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// A box in the workflow graph. Input i holds at most one edge (null while unconnected); output
    /// i holds any number of edges.
    /// </summary>
    [Serializable]
    public abstract class WorkflowNode : INetworkGraphNode<IWorkflowDrawOptions>
    {
        /// <summary>
        /// Edge at input i, or null where nothing is connected.
        /// </summary>
        public List<WorkflowEdge> inputEdges = new List<WorkflowEdge>();
        /// <summary>
        /// Edges leaving output i.
        /// </summary>
        public List<List<WorkflowEdge>> outputEdges = new List<List<WorkflowEdge>>();

        public string Name { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public Color2 FillColor { get; set; }
        public Color2 LineColor { get; set; }
        public DataType DataType { get; set; }
        public Bitmap2 Icon { get; set; }
        public abstract int Width { get; }
        public abstract int Height { get; }

        /// <summary>
        /// Number of inputs that have an edge.
        /// </summary>
        public int ValidInputCount => inputEdges.Count(e => e != null);

        public abstract DataType GetInputDataType(int index);
        public abstract DataType GetOutputDataType(int index);
        public abstract void Paint(IGraphics g, float x1, float y1, IWorkflowDrawOptions options);
        public abstract void PaintSelected(IGraphics g, float x1, float y1);

        /// <summary>
        /// True when the point lies inside the node's rectangle, borders included.
        /// </summary>
        public virtual bool Hits(int x1, int y1)
        {
            return x1 >= X && x1 <= X + Width && y1 >= Y && y1 <= Y + Height;
        }

        /// <summary>
        /// True when the rectangles of this and another node overlap.
        /// </summary>
        public bool Intersects(WorkflowNode other)
        {
            return other != this && X < other.X + other.Width && other.X < X + Width &&
                   Y < other.Y + other.Height && other.Y < Y + Height;
        }

        /// <summary>
        /// Makes outputs 0 to outputIndex exist, each with an empty edge list when new.
        /// </summary>
        public void EnsureOutput(int outputIndex)
        {
            while (outputEdges.Count <= outputIndex)
            {
                outputEdges.Add(new List<WorkflowEdge>());
            }
        }

        public void AddEdgeToOutput(WorkflowEdge e, int outputIndex)
        {
            EnsureOutput(outputIndex);
            outputEdges[outputIndex].Add(e);
        }

        /// <summary>
        /// Puts the edge at the input, growing the input list with nulls as needed.
        /// </summary>
        public void SetEdgeToInput(WorkflowEdge e, int inputIndex)
        {
            while (inputEdges.Count <= inputIndex)
            {
                inputEdges.Add(null);
            }
            inputEdges[inputIndex] = e;
        }

        /// <summary>
        /// All edges leaving the node, output by output.
        /// </summary>
        public IEnumerable<WorkflowEdge> OutEdges()
        {
            return outputEdges.SelectMany(edges => edges);
        }

        /// <summary>
        /// The connected inputs' edges, in input order.
        /// </summary>
        public IEnumerable<WorkflowEdge> InEdges()
        {
            return inputEdges.Where(e => e != null);
        }
    }
}
