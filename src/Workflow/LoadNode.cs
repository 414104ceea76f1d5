/*
 * Runs a load process as a workflow activity node and hands its results to the caller. Start runs
 * Upload on a separate thread and waits for it to finish. Upload creates the output data object,
 * and TryUpload fills that object in place through LoadAction and then passes it to TryFinish.
 * When the load succeeds, any supplementary tables go to addData first and the main output goes
 * last. Debug builds let exceptions propagate; other builds report them through errMsg.
 */
using System;
using System.Threading;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using Utils;

namespace PerseusLibS.Workflow
{
    [Serializable]
    public class LoadNode : ActivityNode
    {
        // number of supplemental outputs
        private readonly int nSupplTables;


        /// <summary>
        /// Chains to zero supplementary tables, so output 0 is data and every higher output index
        /// is ProcessingInfo.
        /// </summary>
        private LoadNode()
            : this(0) { }


        public LoadNode(int nSupplTables)
        {
            this.nSupplTables = nSupplTables;
        }


        public override string TypeName => "Load";

        public override DataType GetInputDataType(int index)
        {
            return DataType;
        }

        public override DataType GetOutputDataType(int index)
        {
            // Example with nSupplTables = 2: index 0 is the node's DataType, indices 1 and 2 are
            // Other, and index 3 or higher is ProcessingInfo.
            if (index == 0)
                return DataType;
            if (index <= nSupplTables)
                return DataType.Other;
            return DataType.ProcessingInfo;
        }

        internal void Upload(Parameters parameters1, Action<InternalData> addData, Action invalidateGraphics,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            // If output edge 0 is connected, the new data takes the id of the first data node on
            // that edge; otherwise Create is called without an id.
            var outputData = outputEdges[0].Count > 0
                ? PerseusConstants.Create(DataType, ((DataNode) outputEdges[0][0].ToNode).id)
                : PerseusConstants.Create(DataType);
            IData[] supplAll = null;
            // There is no try/catch here, so in debug builds an exception leaves the thread
            // unhandled.
            if (BuildType.debug)
            {
                var success = TryUpload(parameters1, outputData, ref supplAll, invalidateGraphics, errMsg, status1,
                    progress, wm);
                if (!success)
                    return;
            }
            else
                try
                {
                    var success = TryUpload(parameters1, outputData, ref supplAll, invalidateGraphics, errMsg, status1,
                        progress, wm);
                    if (!success)
                        return;
                }
                catch (Exception e)
                {
                    // An aborted thread returns without an error message or cleanup.
                    if (e is ThreadAbortException)
                        return;
                    errMsg(e.Message + "\t" + e.StackTrace);
                    cleanup();
                    invalidateGraphics();
                    return;
                }
            // Each supplementary table is cast to InternalData, so any other IData type would
            // throw here, outside the try block.
            if (supplAll != null)
                foreach (var suppl in supplAll)
                    addData((InternalData) suppl);
            addData(outputData);
        }

        private bool TryUpload(Parameters parameters1, InternalData data, ref IData[] supplData, Action invalidate,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            // With no parameters, the node is reset and redrawn, and false stops Upload before it
            // adds anything.
            if (parameters1 == null)
            {
                cleanup();
                invalidate();
                return false;
            }
            var start = DateTime.Now;
            status = ActivityNodeStatus.Running;
            invalidate();
            var process = PerseusConstants.CreateUpload(Name, DataType);
            processInfo = new ProcessInfo(wm.settings, status1, progress, process.GetMaxThreads(parameters1));
            // LoadAction fills data in place, and supplData is passed by ref so Upload sees the
            // supplementary tables.
            data.LoadAction(process, parameters1, processInfo, out supplData);
            return TryFinish(data, supplData, invalidate, start, errMsg, wm);
        }

        public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData,
            Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            // Join blocks the caller until the upload ends, so Start returns only after the
            // results have been added.
            thread = new Thread(() =>
                Upload(parameters, addData, invalidateGraphics, errMsg, status1, progress, wm));
            thread.Start();
            thread.Join();
        }
    }
}
