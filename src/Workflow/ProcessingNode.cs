using System;
using System.Collections.Generic;
using System.Threading;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using Utils;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// Workflow node that runs a processing on a copy of one dataset on a worker thread, so the
    /// input held in the repository stays unchanged.
    /// </summary>
    [Serializable]
    public class ProcessingNode : ActivityNode
    {
        // number of supplemental outputs
        private readonly int nSupplTables;

        /// <summary>
        /// Repository id of the input data.
        /// </summary>
        public int DataInId { get; }


        private ProcessingNode()
            : this(0, -1) { }


        public ProcessingNode(int nSupplTables, int dataInId)
        {
            this.nSupplTables = nSupplTables;
            DataInId = dataInId;
        }


        public override string TypeName => "Processing";

        public override DataType GetInputDataType(int index)
        {
            return DataType;
        }

        /// <summary>
        /// Output 0 is the processed data, outputs 1 to nSupplTables are supplementary tables, and
        /// any higher index is processing info.
        /// </summary>
        public override DataType GetOutputDataType(int index)
        {
            if (index == 0)
                return DataType;
            if (index <= nSupplTables)
                return DataType.Other;
            return DataType.ProcessingInfo;
        }

        internal void Process(Parameters parameters1, Action<IData2> addData, Action invalidateGraphics,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            IData[] supplAll = null;
            InternalData result;
            // In debug builds exceptions are not caught, so they surface where they are thrown.
            if (BuildType.debug)
            {
                var success = TryProcess(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1,
                    progress, wm);
                if (!success)
                    return;
            }
            else
                try
                {
                    var success = TryProcess(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1,
                        progress, wm);
                    if (!success)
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
            // Supplementary tables are added before the main result.
            if (supplAll != null)
                foreach (var suppl in supplAll)
                    addData((InternalData) suppl);
            addData(result);
        }

        private bool TryProcess(Parameters parameters1, out InternalData result, out IData[] supplData,
            Action invalidate, Action<string> errMsg, Action<string> status1, Action<int> progress,
            PerseusWorkflowModel wm)
        {
            if (parameters1 == null)
            {
                result = null;
                supplData = null;
                cleanup();
                invalidate();
                return false;
            }
            var start = DateTime.Now;
            status = ActivityNodeStatus.Running;
            invalidate();
            var process = PerseusConstants.CreateProcessing(Name, DataType);
            result = GetDataCopy(wm.dataRepository);
            processInfo = new ProcessInfo(wm.settings, status1, progress, process.GetMaxThreads(parameters1));
            // The copy is processed in place.
            result.ProcessingAction(process, parameters1, processInfo, out supplData);
            return TryFinish(result, supplData, invalidate, start, errMsg, wm);
        }

        /// <summary>
        /// Copies the input data. On a rerun, when a data node already hangs at output 0, the copy
        /// takes that node's id so the refilled node keeps it; otherwise it gets a fresh serial id.
        /// </summary>
        public InternalData GetDataCopy(Dictionary<int, IData2> dataRepository)
        {
            var dataIn = (InternalData) dataRepository[DataInId];
            return outputEdges[0].Count > 0
                ? (InternalData) dataIn.Copy(((DataNode) outputEdges[0][0].ToNode).id)
                : (InternalData) dataIn.Clone();
        }

        public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData,
            Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            thread = new Thread(() =>
                Process(parameters, addData, invalidateGraphics, errMsg, status1, progress, wm));
            thread.Start();
            // Start returns only after the processing thread has finished.
            thread.Join();
        }
    }
}
