using System;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// Container type of the workflow graph model; workflows use no containers, so it holds nothing.
    /// </summary>
    [Serializable]
    public class WorkflowContainer
    {
    }
}
