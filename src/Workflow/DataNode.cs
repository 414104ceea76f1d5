/*
 * A workflow node that stands for one dataset (by id), optionally with a row of analysis buttons
 * under it. Without analyses it is a plain 19-pixel box. With n analyses it is 38 high: the top
 * half and the leftmost bottom cell belong to the data, and the rest of the bottom half is split
 * into n equal cells, one for each analysis. Hits stores the clicked cell in selectedComponent (0
 * for the data, i for analysis i-1). The remove, invalidate, status and selection-painting members
 * all read that value. Output slot 0 carries the data and slot i carries the results of analysis
 * i-1.
 */
using System;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using PerseusApi.Generic;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Param;

namespace PerseusLibS.Workflow
{
	[Serializable]
	public class DataNode : WorkflowNode
	{
		public DataNodeStatus status;
		/// <summary>
		/// 0 means the data part; k ≥ 1 means analysis k-1 and output slot k.
		/// </summary>
		public int selectedComponent;
		/// <summary>
		/// Key of the dataset in the model's data repository; it is also appended to Name.
		/// </summary>
		public int id;
		/// <summary>
		/// Shown instead of Name only when the draw options ask for alternative names and it is
		/// non-empty.
		/// </summary>
		public string altName;
		public string description;
		public List<DataNodeAnalysisInfo> analysisInfos = new List<DataNodeAnalysisInfo>();
		public override int Width
		{
			get
			{
				// Each of the n+1 cells is 19 wide, with a minimum of 100. For example, 5 analyses
				// give max(100, 114) = 114.
				return Math.Max(100, 19 * (AnalysisCount + 1));
			}
		}
		public override int Height
		{
			get
			{
				return HasAnalysis ? 38 : 19;
			}
		}
		internal bool HasAnalysis
		{
			get
			{
				return analysisInfos.Count > 0;
			}
		}
		internal int AnalysisCount
		{
			get
			{
				return analysisInfos.Count;
			}
		}
		public string GetDisplayName(bool showAltName)
		{
			if (showAltName && !string.IsNullOrEmpty(altName))
			{
				return altName;
			}
			return Name;
		}
		protected DataNode() { }
		public DataNode(int id, DataType dataType, Bitmap2 icon, string typeName)
			: base()
		{
			this.id = id;
			DataType = dataType;
			Icon = icon;
			// The name is the type name followed by the id, e.g. a type name T and id 3 give "T3".
			Name = typeName + id;
			status = DataNodeStatus.Done;
		}
		public DataNode(IData data)
			: this(data.Id, data.DataType, data.WorkflowImage, data.TypeName) { }
		/// <summary>
		/// This rebinds the node to another dataset but leaves analyses, edges, position and status
		/// alone; ActivityNode.FillDataNodes sets the status afterwards.
		/// </summary>
		public void SetData(IData data)
		{
			id = data.Id;
			DataType = data.DataType;
			Icon = data.WorkflowImage;
			Name = data.TypeName + data.Id;
		}
		public override DataType GetInputDataType(int index)
		{
			return DataType;
		}
		public override DataType GetOutputDataType(int index)
		{
			return DataType;
		}
		public override bool Hits(int x1, int y1)
		{
			// selectedComponent changes only on a hit, so clicking elsewhere keeps the previous
			// selection.
			bool hits = base.Hits(x1, y1);
			if (hits)
			{
				selectedComponent = GetComponentAt(x1, y1);
			}
			return hits;
		}
		private int GetComponentAt(int x1, int y1)
		{
			if (!HasAnalysis)
			{
				return 0;
			}
			if (y1 < (Y + Height / 2.0f))
			{
				return 0;
			}
			// The cell is the x offset scaled to n+1 cells. With Width 114 and 5 analyses, an
			// offset of 60 gives 60/114·6 ≈ 3.16, so cell 3, which is analysis 2. The clamps keep
			// offsets at or beyond the edges inside 0..n.
			int ind = (int)((((x1 - X)) / (double)Width) * (AnalysisCount + 1));
			ind = Math.Max(ind, 0);
			ind = Math.Min(ind, AnalysisCount);
			return ind;
		}
		public void AddAnalysis(string name, DataType type, Bitmap2 buttonImage, Parameters parameters)
		{
			parameters.Convert(ParamUtils.ConvertBack);
			analysisInfos.Add(new DataNodeAnalysisInfo(name, type, buttonImage, parameters, id));
			// Analysis n uses output slot n, since slot 0 is taken by the data itself.
			EnsureOutput(analysisInfos.Count);
		}
		internal void RemoveSelectedAnalysis()
		{
			// Requires an analysis cell to be selected (selectedComponent ≥ 1). Edges on later
			// slots have their FromOutputIndex lowered by one, so each index still matches its
			// slot once the slot is removed.
			int analysisInd = selectedComponent - 1;
			for (int j = selectedComponent + 1; j < outputEdges.Count; ++j)
			{
				foreach (WorkflowEdge e in outputEdges[j])
				{
					--e.FromOutputIndex;
				}
			}
			analysisInfos.RemoveAt(analysisInd);
			outputEdges.RemoveAt(selectedComponent);
			selectedComponent = 0;
		}
		internal void InvalidateSelectedAnalysis()
		{
			// Same precondition as removal: selectedComponent must point at an analysis cell.
			analysisInfos[selectedComponent - 1].status = ActivityNodeStatus.NotStarted;
		}
		internal ActivityNodeStatus GetSelectedAnalysisStatus()
		{
			return analysisInfos[selectedComponent - 1].status;
		}
		public override void Paint(IGraphics g, float x1, float y1, IWorkflowDrawOptions options)
		{
			Pen2 p = Pens2.Orange;
			Font2 f = new Font2("Arial", 8);
			Brush2 b = new Brush2((status == DataNodeStatus.NotCalculated) ? Color2.LightGray : Color2.FromArgb(FillColor.ToArgb()));
			var linePen = new Pen2(Color2.FromArgb(LineColor.ToArgb()));
			if (HasAnalysis)
			{
				// Cell width as a float; the outline uses a rounded copy. For example, 114/6 = 19.
				float width = Width / (AnalysisCount + 1.0f);
				var firstWidth = (int)Math.Round(width);
				g.FillRectangle(b, x1, y1, Width, (int)(Height / 2.0));
				g.FillRectangle(b, x1, y1, width, Height);
				// The outline is an L shape: the full-width top half plus the first bottom cell,
				// leaving the analysis cells to draw their own borders.
				g.DrawLines(linePen, new Point2[]{
					new Point2(x1, y1),
					new Point2(x1 + Width, y1),
					new Point2(x1 + Width, y1 + Height / 2.0f - 1),
					new Point2(x1 + firstWidth - 1, y1 + Height / 2.0f - 1),
					new Point2(x1 + firstWidth - 1, y1 + Height),
					new Point2(x1, y1 + Height),
					new Point2(x1, y1)
				});

				int x = 2;
				if (Icon != null)
				{
					g.DrawImage(Icon, x1 + 2, y1 + 2, 16, 16);
					x += 18;
				}
				if (!string.IsNullOrEmpty(GetDisplayName(options.UseAlternativeNames)))
				{
					int stringWidth = Width - x + 5;
					g.DrawString(GraphUtil.GetStringValue(g, GetDisplayName(options.UseAlternativeNames), stringWidth, f), f, Brushes2.Black, x1 + x, y1 + 3);
				}
				for (int i = 0; i < AnalysisCount; ++i)
				{
					// Analyses that have finished are filled OldLace, all others light grey.
					Brush2 b2 = analysisInfos[i].status == ActivityNodeStatus.Done ? Brushes2.OldLace : Brushes2.LightGray;
					// The last cell is one pixel narrower so it stays inside the node's right
					// edge.
					float width2 = i == AnalysisCount - 1 ? width - 1 : width - 2;
					g.FillRectangle(b2, x1 + (i + 1) * width + 1, y1 + Height / 2.0f + 1, width2, Height / 2 - 1);
					g.DrawRectangle(p, x1 + (i + 1) * width + 1, y1 + Height / 2.0f + 1, width2, Height / 2 - 1);
					var img = analysisInfos[i].image;
					if (img != null)
					{
						// Places the 16-pixel button image about the middle of its cell.
						g.DrawImage(img, x1 + (int)((i + 1.5f) * width - 7), y1 + Height / 2.0f + 2, 16, 16);
					}
				}
			}
			else
			{
				g.FillRectangle(b, x1, y1, Width, Height);
				g.DrawRectangle(linePen, x1, y1, Width, Height);
				int x = 1;
				if (Icon != null)
				{
					g.DrawImage(Icon, x1 + 2, y1 + 2, 16, 16);
					x += 18;
				}
				if (!string.IsNullOrEmpty(GetDisplayName(options.UseAlternativeNames)))
				{
					int stringWidth = Width - x + 5;
					g.DrawString(GraphUtil.GetStringValue(g, GetDisplayName(options.UseAlternativeNames), stringWidth, f), f, Brushes2.Black, x1 + x, y1 + 3);
				}
			}
		}
		public override void PaintSelected(IGraphics g, float x1, float y1)
		{
			// The whole node is outlined when the data part is selected; otherwise only the chosen
			// analysis cell is.
			if (!HasAnalysis || selectedComponent == 0)
			{
				g.DrawRectangle(WorkflowPanelModel.selectionPen, (x1 - 1), (y1 - 1), (Width + 2), (Height + 2));
			}
			else
			{
				float width = Width / (AnalysisCount + 1.0f);
				float localW = selectedComponent == AnalysisCount ? width - 1 : width - 2;
				g.DrawRectangle(WorkflowPanelModel.selectionPen, (x1 + (selectedComponent) * width), (y1 + Height / 2.0f), localW + 2, Height / 2 + 1);
			}
		}
		public List<DataNode> AnalysisResults(int resultIndex)
		{
			// Result r of the analyses lives on output slot r+1; each edge target is taken as a
			// DataNode.
			return outputEdges[resultIndex + 1].Select(e => (DataNode)e.ToNode).ToList();
		}
		public void StartAnalysis(int ind, Action invalidateGraphics, Action<string> errMsg, Action<IAnalysisResult, int, DataType> processResult, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			analysisInfos[ind].Start(invalidateGraphics, errMsg, processResult, status1, progress, wm);
		}
	}
}
