/*
 * Defines the status values for workflow data and activity nodes, plus interfaces for the workflow
 * graph, the main window and the drawing options.
 */
using BaseLibS.Graph.Network;

namespace PerseusLibS.Workflow {
    public enum DataNodeStatus {
        NotCalculated,
        Done
    }

    /// <summary>
    /// Unlike data nodes, activity nodes have a Running state between NotStarted and Done.
    /// </summary>
    public enum ActivityNodeStatus {
        NotStarted,
        Running,
        Done
    }

    public interface IWorkflow : System.Collections.Generic.IEnumerable<WorkflowNode> {
        bool RemoveNode(params WorkflowNode[] node);
        bool RemoveEdge(params WorkflowEdge[] edge);
        System.Collections.Generic.IEnumerable<WorkflowEdge> Edges { get; }
    }

    public interface IMainWindow {
        PerseusWorkflowModel WorkflowModel { get; }
        bool UseAlternativeNames { get; }
        void EditProperties(float x, float y);
    }

    public interface IWorkflowDrawOptions : IDrawOptions {
        bool UseAlternativeNames { get; }
    }
}
