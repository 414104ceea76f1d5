/*
 * Runs one processing step over several input data items as a workflow activity node. Start runs
 * MultiProcess on a separate thread and waits for it. TryMultiProcess clones each input listed in
 * dataInIds through GetInputData, then calls MultiProcessingAction on the first clone with the
 * whole array, and passes the new result to TryFinish. When that succeeds, supplementary tables
 * are added before the result. Debug builds let exceptions propagate, and other builds report them
 * through errMsg with the stack trace.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using Utils;

namespace PerseusLibS.Workflow
{
    [Serializable]
    public class MultiProcessingNode : ActivityNode
    {
        // number of supplemental outputs
        private readonly int nSupplTables;
        /// <summary>
        /// These are repository keys in input order; the item stored under the first key receives
        /// the processing call.
        /// </summary>
        public int[] dataInIds;


        private MultiProcessingNode()
            : this(0) { }


        public MultiProcessingNode(int nSupplTables)
        {
            this.nSupplTables = nSupplTables;
        }


        public override string TypeName => "Multi processing";

        public override DataType GetInputDataType(int index)
        {
            return DataType;
        }

        /// <summary>
        /// Example with nSupplTables = 3: index 0 is DataType, indices 1 to 3 are Other, and index
        /// 4 or higher is ProcessingInfo.
        /// </summary>
        public override DataType GetOutputDataType(int index)
        {
            if (index == 0)
                return DataType;
            if (index <= nSupplTables)
                return DataType.Other;
            return DataType.ProcessingInfo;
        }

        internal void MultiProcess(Parameters parameters1, Action<IData2> addData, Action invalidateGraphics,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            IData[] supplAll = null;
            InternalData result;
            // Debug builds have no try/catch, so a failure surfaces unhandled.
            if (BuildType.debug)
            {
                var success = TryMultiProcess(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1,
                    progress, wm);
                if (!success)
                    return;
            }
            else
                try
                {
                    var success = TryMultiProcess(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1,
                        progress, wm);
                    if (!success)
                        return;
                }
                catch (Exception e)
                {
                    // An aborted thread returns without reporting an error.
                    if (e is ThreadAbortException)
                        return;
                    errMsg(e.Message + "\t" + e.StackTrace);
                    cleanup();
                    invalidateGraphics();
                    return;
                }
            // Supplementary tables are added before the main result, and each one is cast to
            // InternalData.
            if (supplAll != null)
                foreach (var suppl in supplAll)
                    addData((InternalData) suppl);
            addData(result);
        }

        private bool TryMultiProcess(Parameters parameters1, out InternalData result, out IData[] supplData, Action invalidate,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            // Both out values are nulled so the method can return false; MultiProcess then adds
            // nothing.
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
            var process = PerseusConstants.CreateMultiProcessing(Name, DataType);
            var dataIn = GetInputData(wm.dataRepository);
            processInfo = new ProcessInfo(wm.settings, status1, progress, process.GetMaxThreads(parameters1));
            // The call goes to dataIn[0], so an empty dataInIds throws IndexOutOfRangeException
            // here.
            result = dataIn[0].MultiProcessingAction(process, dataIn, parameters1, processInfo, out supplData);
            return TryFinish(result, supplData, invalidate, start, errMsg, wm);
        }

        public InternalData[] GetInputData(Dictionary<int, IData2> dataRepository)
        {
            // Each entry is cloned independently, so a repeated id yields separate copies. A
            // missing id throws KeyNotFoundException, and an entry that is not ICloneable throws
            // InvalidCastException.
            var inputData = new InternalData[dataInIds.Length];
            for (var i = 0; i < inputData.Length; i++)
                inputData[i] = (InternalData) ((ICloneable) dataRepository[dataInIds[i]]).Clone();
            return inputData;
        }

        public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData,
            Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            // Join makes Start block until the processing and the addData calls are finished.
            thread = new Thread(() =>
                MultiProcess(parameters, addData, invalidateGraphics, errMsg, status1, progress, wm));
            thread.Start();
            thread.Join();
        }
    }
}
