using System;
using BaseLibS.Graph.Network;
using PerseusApi.Generic;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// Connects output FromOutputIndex of FromNode to input ToInputIndex of ToNode.
    /// </summary>
    [Serializable]
    public class WorkflowEdge : INetworkGraphEdge<WorkflowNode>
    {
        public DataType DataType { get; set; }
        public WorkflowNode FromNode { get; set; }
        public WorkflowNode ToNode { get; set; }
        public int FromOutputIndex { get; set; }
        public int ToInputIndex { get; set; }
    }
}
