/*
 * Base class for workflow steps that run a job on a worker thread and then hang their results
 * below themselves as data nodes. Subclasses implement Start. When the job ends, TryFinish either
 * reports the error string from processInfo and runs cleanup, or marks the node Done, records the
 * elapsed time and connects the results. A re-run refills the data nodes already attached, while a
 * first run creates new nodes and edges in the model. Paint draws a fixed 100×19 box whose fill
 * and outline follow status.
 */
using System;
using PerseusApi.Generic;
using BaseLibS.Api;
using BaseLibS.Param;
using BaseLibS.Graph;
using BaseLibS.Drawing;
using System.Linq;
using BaseLibS.Graph.Network;
using PerseusApi.Document;
using PerseusLibS.Data;
using BaseLibS.Parse;
using System.Runtime.Serialization;

namespace PerseusLibS.Workflow
{
	[Serializable]
	public abstract class ActivityNode : WorkflowNode
	{
		/// <summary>
		/// Worker thread of the current run, assigned by the subclass's Start; Abort stops it.
		/// </summary>
		[NonSerialized]
		protected System.Threading.Thread thread;
		[NonSerialized]
		public ProcessInfo processInfo;
		/// <summary>
		/// Called on failure, on a missing parameter set and on Abort; it starts as an empty
		/// delegate, so calling it is harmless until the workflow supplies one.
		/// </summary>
		[NonSerialized]
		public Action cleanup = delegate { };
		public Parameters parameters;
		/// <summary>
		/// Wall-clock duration of the last successful run, measured by TryFinish from the start
		/// time the subclass passes in.
		/// </summary>
		public TimeSpan timeSpan;
		public ActivityNodeStatus status;

		public abstract string TypeName { get; }
		/// <summary>
		/// A node that no Add... call set up, such as a pasted or a deserialized one, has an empty
		/// cleanup until its workflow gives it one (PerseusWorkflowModel.ReadSession and SetData
		/// do); a step that fails then stays in place.
		/// </summary>
		[OnDeserialized]
		private void RestoreCleanup(StreamingContext context) => cleanup = delegate { };
		public sealed override int Width
		{
			get
			{
				return 100;
			}
		}
		public sealed override int Height
		{
			get
			{
				return 19;
			}
		}
		public void Abort()
		{
			// Cleanup runs first, before the thread and the process are stopped.
			cleanup?.Invoke();
			thread?.Abort();
			processInfo?.Abort();
		}
		public abstract void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm);
		public override void Paint(IGraphics g, float x1, float y1, IWorkflowDrawOptions options)
		{
			Font2 f = new Font2("Arial", 8);
			// A node that has not run yet is grey; every other status uses the node's FillColor.
			Brush2 b = status == ActivityNodeStatus.NotStarted ? Brushes2.LightGray : new Brush2(Color2.FromArgb(FillColor.ToArgb()));
			Pen2 outlinePen = null;
			switch (status)
			{
				case ActivityNodeStatus.Done:
					outlinePen = new Pen2(Color2.FromArgb(LineColor.ToArgb()));
					break;
				case ActivityNodeStatus.Running:
					outlinePen = new Pen2(Color2.FromArgb(LineColor.ToArgb()), 3);
					break;
				case ActivityNodeStatus.NotStarted:
					outlinePen = Pens2.LightGray;
					break;
			}
			g.FillRectangle(b, x1, y1, Width, Height);
			g.DrawRectangle(outlinePen, x1, y1, Width, Height);
			// Text offset from the left edge: 1 without an icon, 19 with one (16-pixel icon plus
			// spacing).
			int x = 1;
			if (Icon != null)
			{
				g.DrawImage(Icon, x1 + 2, y1 + 2, 16, 16);
				x += 18;
				
			}
			if (!string.IsNullOrEmpty(Name))
			{
				// With an icon this gives 100 - 19 + 5 = 86 pixels, and GetStringValue fits the
				// name into that width.
				int stringWidth = Width - x + 5;
				g.DrawString(GraphUtil.GetStringValue(g, Name, stringWidth, f), f, Brushes2.Black, x1 + x, y1 + 3);
			}
		}
		public override void PaintSelected(IGraphics g, float x1, float y1)
		{
			g.DrawRectangle(WorkflowPanelModel.selectionPen, (x1 - 1), (y1 - 1), (Width + 2), (Height + 2));
		}
		internal bool TryFinish(InternalData data, IData[] supplData, Action invalidate, DateTime t, Action<string> errMsg, PerseusWorkflowModel wm)
		{
			// The error check comes first and returns false, so a failed job never marks the node
			// Done or touches the data nodes.
			if (!string.IsNullOrEmpty(processInfo.ErrString))
			{
				errMsg(processInfo.ErrString);
				cleanup();
				invalidate();
				return false;
			}
			// The main result goes at index 0 and the supplementary results follow in order, so
			// result j belongs to output slot j.
			InternalData[] dataAll = new InternalData[] { data }.Concat((supplData ?? new IData[0]).Cast<InternalData>()).ToArray();
			status = ActivityNodeStatus.Done;
			timeSpan = DateTime.Now - t;
			
			// If slot 0 already leads somewhere, the node has run before and its data nodes are
			// reused, which keeps downstream steps connected.
			if (outputEdges[0].Count > 0)
			{
				FillDataNodes(dataAll);
			}
			else
			{
				AddDataNodes(dataAll, wm);
			}
			invalidate();
			return true;
		}
		private void AddDataNodes(InternalData[] data, PerseusWorkflowModel wm)
		{
			DataNode[] nodes = data.Select(d => d.CreateDataNode()).ToArray();
			for (int j = 0; j < nodes.Length; j++)
			{
				InternalData dataOut = data[j];
				// Nodes are placed left to right with 10-pixel gaps. For example, at X = 50, a
				// first node 100 wide puts the second at 160.
				nodes[j].X = j == 0 ? X : nodes[j - 1].X + nodes[j - 1].Width + 10;
				// This puts the row 19 pixels below the bottom of this node (Y + 38).
				nodes[j].Y = Y + Height + 19;
				WorkflowEdge edgeOut = dataOut.CreateWorkflowEdge();
				AddEdgeToOutput(edgeOut, j);
				edgeOut.FromNode = this;
				edgeOut.FromOutputIndex = j;
				edgeOut.ToNode = nodes[j];
				edgeOut.ToInputIndex = 0;
				nodes[j].SetEdgeToInput(edgeOut, 0);
				// The new data node gets an output slot of its own, so later steps can attach to
				// it.
				nodes[j].EnsureOutput(0);
				wm.AddNode(nodes[j]);
				wm.edges.Add(edgeOut);
			}
		}
		/// <summary>
		/// Expects output edge j to exist and lead to a DataNode for every result j; result j takes
		/// that node's id, so that the steps below it find it again.
		/// </summary>
		private void FillDataNodes(InternalData[] data)
		{
			for (int j = 0; j < data.Length; j++)
			{
				DataNode nodeToFill = (DataNode)outputEdges[j][0].ToNode;
				InternalData dataOut = data[j];
				dataOut.Id = nodeToFill.id;
				nodeToFill.SetData(dataOut);
				nodeToFill.status = DataNodeStatus.Done;
			}
		}
	}
}
