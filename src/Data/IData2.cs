/*
 * Extends IData with factories that create a workflow edge and a data node.
 */
using PerseusApi.Generic;
using PerseusLibS.Workflow;

namespace PerseusLibS.Data {
    public interface IData2: IData {
        WorkflowEdge CreateWorkflowEdge();
        DataNode CreateDataNode();
    }
}
