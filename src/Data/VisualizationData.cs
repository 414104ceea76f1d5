/*
 * Wraps an analysis result so it can sit in a workflow as a data item. Ids come from a class-wide
 * counter. The item reports DataType.Unknown as DataType but Visualization as DataType2 and on its
 * edges. It draws as a VisualizationDataNode.
 */
using System;
using System.Collections.Generic;
using BaseLibS.Graph;
using PerseusApi.Generic;
using PerseusApi.Network;
using PerseusLibS.Workflow;

namespace PerseusLibS.Data
{
    [Serializable]
    public class VisualizationData : IData2
    {
        /// <summary>
        /// Shared by all instances and pre-incremented in the constructor, so the first id after 0
        /// is 1.
        /// </summary>
        public static int serial;

        /// <summary>
        /// Performs no checks: it always succeeds with an empty error string.
        /// </summary>
        public bool IsConsistent(out string errString)
        {
            errString = string.Empty;
            return true;
        }

        public int Id { get; set; }
        public DataType DataType
        {
            get { return DataType.Unknown; }
        }
        public string TypeName
        {
            get { return "visualization"; }
        }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AltName { get; set; }
        public string Origin { get; set; }
        public DateTime CreationDate { get; set; }
        public string User { get; set; }
        public IAnalysisResult Result { get; set; }

        public VisualizationData(IAnalysisResult result)
        {
            Id = ++serial;
            Result = result;
        }

        public Bitmap2 WorkflowImage
        {
            get { return PerseusConstants.GetImage("Image2.png"); }
        }

        public DataType DataType2
        {
            get { return DataType.Visualization; }
        }

        /// <summary>
        /// Builds a NetworkInfo purely from its arguments and reads nothing from this instance.
        /// </summary>
        public INetworkInfo CreateNetworkInfo(IGraph graph, IDataWithAnnotationColumns nodeTable, Dictionary<INode, int> nodeIndex, IDataWithAnnotationColumns edgeTable, Dictionary<IEdge, int> edgeIndex, string name)
        {
            return new Network.NetworkInfo(graph, nodeTable, nodeIndex, edgeTable, edgeIndex, name);
        }

        public DataNode CreateDataNode()
        {
            return new VisualizationDataNode(this);
        }

        public WorkflowEdge CreateWorkflowEdge()
        {
            return new WorkflowEdge { DataType = DataType.Visualization };
        }

        /// <summary>
        /// Drops the wrapped result; Id and metadata stay.
        /// </summary>
        public void Clear()
        {
            Result = null;
        }
    }
}
