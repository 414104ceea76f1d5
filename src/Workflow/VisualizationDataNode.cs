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
        private VisualizationDataNode() { }

        public VisualizationDataNode(VisualizationData data)
            : base(data.Id, data.DataType2, data.WorkflowImage, data.TypeName)
        {
            FillColor = Color2.FromArgb(255, 240, 255, 240);
            LineColor = Color2.ForestGreen;
        }
    }
}
