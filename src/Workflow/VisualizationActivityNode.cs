using System;
using System.Linq;
using System.Threading;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using Utils;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// Workflow node that runs a visualization over several datasets on a worker thread and hangs
    /// the result under itself as a visualization data node.
    /// </summary>
    [Serializable]
    public class VisualizationActivityNode : ActivityNode
    {
        /// <summary>
        /// Repository ids of the inputs, in the order they are passed to the visualization.
        /// </summary>
        public int[] dataInIds;

        public override string TypeName => "Visualization";

        public override DataType GetInputDataType(int index)
        {
            return DataType;
        }

        public override DataType GetOutputDataType(int index)
        {
            return DataType.Visualization;
        }

        internal void Visualize(Action invalidateGraphics, Action<string> errMsg, Action<string> status1,
            Action<int> progress, PerseusWorkflowModel wm)
        {
            // In debug builds exceptions are not caught, so they surface where they are thrown.
            if (BuildType.debug)
            {
                TryVisualize(invalidateGraphics, errMsg, status1, progress, wm);
                return;
            }
            try
            {
                TryVisualize(invalidateGraphics, errMsg, status1, progress, wm);
            }
            catch (Exception e)
            {
                // A thread abort is a cancellation, so no error is reported.
                if (e is ThreadAbortException)
                    return;
                errMsg(e.Message + "\t" + e.StackTrace);
                cleanup();
                invalidateGraphics();
            }
        }

        /// <summary>
        /// The result keeps the id VisualizationData gives it and stays out of the data repository,
        /// whose ids come from the workflow serial: it lives in the data node under output 0. On a
        /// rerun that node is refilled and keeps its id.
        /// </summary>
        private void TryVisualize(Action invalidate, Action<string> errMsg, Action<string> status1,
            Action<int> progress, PerseusWorkflowModel wm)
        {
            if (parameters == null)
            {
                cleanup();
                invalidate();
                return;
            }
            var start = DateTime.Now;
            status = ActivityNodeStatus.Running;
            invalidate();
            var visualization = PerseusConstants.CreateVisualization(Name);
            // Every id must be in the repository, otherwise the lookup throws.
            IData[] dataIn = dataInIds.Select(id => (IData) wm.dataRepository[id]).ToArray();
            processInfo = new ProcessInfo(wm.settings, status1, progress, visualization.GetMaxThreads(parameters));
            var result = new VisualizationData(visualization.Visualize(dataIn, parameters, processInfo));
            if (!string.IsNullOrEmpty(processInfo.ErrString))
            {
                errMsg(processInfo.ErrString);
                cleanup();
                invalidate();
                return;
            }
            status = ActivityNodeStatus.Done;
            timeSpan = DateTime.Now - start;
            if (outputEdges[0].Count > 0)
            {
                var node = (VisualizationDataNode) outputEdges[0][0].ToNode;
                result.Id = node.id;
                node.data = result;
                node.status = DataNodeStatus.Done;
            }
            else
            {
                DataNode node = result.CreateDataNode();
                node.X = X;
                node.Y = Y + Height + 19;
                WorkflowEdge edge = result.CreateWorkflowEdge();
                AddEdgeToOutput(edge, 0);
                edge.FromNode = this;
                edge.ToNode = node;
                node.SetEdgeToInput(edge, 0);
                node.EnsureOutput(0);
                wm.AddNode(node);
                wm.edges.Add(edge);
            }
            invalidate();
        }

        /// <summary>
        /// The result does not go through addData, which would file it in the data repository.
        /// </summary>
        public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData,
            Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            thread = new Thread(() => Visualize(invalidateGraphics, errMsg, status1, progress, wm));
            thread.Start();
            // Start returns only after the visualization thread has finished.
            thread.Join();
        }
    }
}
