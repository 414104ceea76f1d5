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

        internal void Visualize(Parameters parameters1, Action<IData2> addData, Action invalidateGraphics,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            VisualizationData result;
            // In debug builds exceptions are not caught, so they surface where they are thrown.
            if (BuildType.debug)
            {
                if (!TryVisualize(parameters1, out result, invalidateGraphics, errMsg, status1, progress, wm))
                    return;
            }
            else
                try
                {
                    if (!TryVisualize(parameters1, out result, invalidateGraphics, errMsg, status1, progress, wm))
                        return;
                }
                catch (Exception e)
                {
                    // A thread abort is a cancellation, so no error is reported and no cleanup is
                    // done here.
                    if (e is ThreadAbortException)
                        return;
                    errMsg(e.Message + "\t" + e.StackTrace);
                    cleanup();
                    invalidateGraphics();
                    return;
                }
            addData(result);
        }

        private bool TryVisualize(Parameters parameters1, out VisualizationData result, Action invalidate,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            if (parameters1 == null)
            {
                result = null;
                cleanup();
                invalidate();
                return false;
            }
            var start = DateTime.Now;
            status = ActivityNodeStatus.Running;
            invalidate();
            var visualization = PerseusConstants.CreateVisualization(Name);
            // Every id must be in the repository, otherwise the lookup throws.
            IData[] dataIn = dataInIds.Select(id => (IData) wm.dataRepository[id]).ToArray();
            processInfo = new ProcessInfo(wm.settings, status1, progress, visualization.GetMaxThreads(parameters1));
            // The repository keys all data by id, so the result takes its id from the workflow
            // serial that the other data use rather than from the visualization counter alone.
            result = new VisualizationData(visualization.Visualize(dataIn, parameters1, processInfo))
            {
                Id = ++PerseusWorkflowModel.serial
            };
            return TryFinishVisualization(result, invalidate, start, errMsg, wm);
        }

        /// <summary>
        /// Like TryFinish for visualization results: reports an error set by the process, or marks
        /// the node Done and attaches the result node, or on a rerun refills the attached node, whose
        /// id the result then takes.
        /// </summary>
        private bool TryFinishVisualization(VisualizationData data, Action invalidate, DateTime t,
            Action<string> errMsg, PerseusWorkflowModel wm)
        {
            if (!string.IsNullOrEmpty(processInfo.ErrString))
            {
                errMsg(processInfo.ErrString);
                cleanup();
                invalidate();
                return false;
            }
            status = ActivityNodeStatus.Done;
            timeSpan = DateTime.Now - t;
            if (outputEdges[0].Count > 0)
            {
                var nodeToFill = (DataNode) outputEdges[0][0].ToNode;
                data.Id = nodeToFill.id;
                nodeToFill.status = DataNodeStatus.Done;
            }
            else
            {
                DataNode node = data.CreateDataNode();
                node.X = X;
                node.Y = Y + Height + 19;
                WorkflowEdge edgeOut = data.CreateWorkflowEdge();
                AddEdgeToOutput(edgeOut, 0);
                edgeOut.FromNode = this;
                edgeOut.FromOutputIndex = 0;
                edgeOut.ToNode = node;
                edgeOut.ToInputIndex = 0;
                node.SetEdgeToInput(edgeOut, 0);
                node.EnsureOutput(0);
                wm.AddNode(node);
                wm.edges.Add(edgeOut);
            }
            invalidate();
            return true;
        }

        public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData,
            Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            thread = new Thread(() =>
                Visualize(parameters, addData, invalidateGraphics, errMsg, status1, progress, wm));
            thread.Start();
            // Start returns only after the visualization thread has finished.
            thread.Join();
        }
    }
}
