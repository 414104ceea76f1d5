/*
 * Connects a network-graph panel to a workflow main window: the panel gets its graph model,
 * property editing and naming choice from MainWindow, and serves as its own draw options. It also
 * holds shared static drawing resources: a red selection pen and a fill brush for each data type,
 * built from the common line colors.
 */
using BaseLibS.Drawing;
using BaseLibS.Graph.Network;
using PerseusApi.Generic;
using System.Collections.Generic;

namespace PerseusLibS.Workflow
{
    public class WorkflowPanelModel : NetworkGraphPanelModel<WorkflowNode, WorkflowEdge, WorkflowContainer,
        PerseusWorkflowModel, IWorkflowDrawOptions>, IWorkflowDrawOptions
    {
        public IMainWindow MainWindow { get; set; }

        /// <summary>
        /// MainWindow is dereferenced without a null check here, so it must be set first.
        /// </summary>
        public override void EditProperties(float x, float y)
        {
            MainWindow.EditProperties(x, y);
        }


        public override IWorkflowDrawOptions Options => this;
        /// <summary>
        /// Yields null while MainWindow is unset.
        /// </summary>
        public override PerseusWorkflowModel GraphModel => MainWindow?.WorkflowModel;


        internal static readonly Pen2 selectionPen = Pens2.Red;
        internal static readonly Dictionary<DataType, Brush2> ioBrushes = InitBrushes();

        /// <summary>
        /// Only Matrix, Sequence, Network, Document and Image get brushes; indexing with any other
        /// DataType throws.
        /// </summary>
        private static Dictionary<DataType, Brush2> InitBrushes()
        {
            return new Dictionary<DataType, Brush2>
            {
                {DataType.Matrix, new Brush2(Color2.FromArgb(PerseusConstants.matrixLineColor.ToArgb()))},
                {DataType.Sequence, new Brush2(Color2.FromArgb(PerseusConstants.sequenceLineColor.ToArgb())) },
                {DataType.Network, new Brush2(Color2.FromArgb(PerseusConstants.networkLineColor.ToArgb()))},
                {DataType.Document, new Brush2(Color2.FromArgb(PerseusConstants.documentLineColor.ToArgb()))},
                {DataType.Image, new Brush2(Color2.FromArgb(PerseusConstants.imageLineColor.ToArgb()))}
            };
        }

        /// <summary>
        /// Also requires MainWindow to be set.
        /// </summary>
        public bool UseAlternativeNames => MainWindow.UseAlternativeNames;
    }
}
