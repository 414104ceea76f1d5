using System;
using BaseLibS.Drawing;
using PerseusLibS.Data;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// Data node that stands for a visualization result; its type is Visualization.
    /// </summary>
    [Serializable]
    public class VisualizationDataNode : DataNode
    {
        /// <summary>
        /// The result itself: visualization results are kept here, not in the data repository.
        /// </summary>
        public VisualizationData data;

        private VisualizationDataNode() { }

        public VisualizationDataNode(VisualizationData data)
            : base(data.Id, data.DataType2, data.WorkflowImage, data.TypeName)
        {
            this.data = data;
            FillColor = Color2.FromArgb(255, 240, 255, 240);
            LineColor = Color2.ForestGreen;
        }
    }
}
