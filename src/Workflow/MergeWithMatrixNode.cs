/*
 * Merges a data item with a matrix as a workflow activity node. Start runs MergeWithMatrix on a
 * separate thread and blocks until it finishes. TryMergeWithMatrix looks up the data and the
 * matrix in the model's repository by DataInId and MatrixInId, and it merges a clone of the data.
 * The merge returns a new result object, and TryFinish then decides whether that result is
 * accepted. When it is, supplementary tables are passed to addData before the result, and in
 * non-debug builds failures are reported through errMsg.
 */
using System;
using System.Threading;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using PerseusLibS.Data.Matrix;
using Utils;

namespace PerseusLibS.Workflow
{
    [Serializable]
    public class MergeWithMatrixNode : ActivityNode
    {
        /// <summary>
        /// This is the repository key of the data to merge; that data is cloned before use.
        /// </summary>
        public int DataInId { get; set; }

        /// <summary>
        /// This is the repository key of the matrix; the stored entry must be MatrixData or the
        /// cast throws.
        /// </summary>
        public int MatrixInId { get; set; }

        // number of supplemental outputs
        private readonly int nSupplTables;


        private MergeWithMatrixNode()
            : this(0) { }


        public MergeWithMatrixNode(int nSupplTables)
        {
            this.nSupplTables = nSupplTables;
        }


        public override string TypeName => "Merge with matrix processing";

        public override DataType GetInputDataType(int index)
        {
            return DataType;
        }

        /// <summary>
        /// Example with nSupplTables = 1: index 0 is DataType, index 1 is Other, and index 2 or
        /// higher is ProcessingInfo.
        /// </summary>
        public override DataType GetOutputDataType(int index)
        {
            if (index == 0)
                return DataType;
            if (index <= nSupplTables)
                return DataType.Other;
            return DataType.ProcessingInfo;
        }

        internal void MergeWithMatrix(Parameters parameters1, Action<InternalData> addData, Action invalidateGraphics,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            IData[] supplAll = null;
            InternalData result;
            // Debug builds skip the try/catch, so exceptions propagate from the thread.
            if (BuildType.debug)
            {
                var success = TryMergeWithMatrix(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1, progress,
                    wm);
                if (!success)
                    return;
            }
            else
                try
                {
                    var success = TryMergeWithMatrix(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1, progress,
                        wm);
                    if (!success)
                        return;
                }
                catch (Exception e)
                {
                    // A thread abort exits quietly, with no message and no cleanup.
                    if (e is ThreadAbortException)
                        return;
                    errMsg(e.Message + "\t" + e.StackTrace);
                    cleanup();
                    invalidateGraphics();
                    return;
                }
            // The cast to InternalData happens outside the try block, so a non-InternalData
            // supplementary table throws here.
            if (supplAll != null)
                foreach (var suppl in supplAll)
                    addData((InternalData) suppl);
            addData(result);
        }

        private bool TryMergeWithMatrix(Parameters parameters1, out InternalData result, out IData[] supplData, Action invalidate,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            // Out parameters must be assigned before returning, so both are set to null.
            // MergeWithMatrix returns on false before it reads them.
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
            var process = PerseusConstants.CreateMergeWithMatrix(Name, DataType);
            // A missing id throws KeyNotFoundException from the dictionary lookup; in non-debug
            // builds that exception is caught and reported by MergeWithMatrix.
            var dataToMerge = (InternalData) ((InternalData) wm.dataRepository[DataInId]).Clone();
            // The matrix is taken from the repository directly, without a clone.
            var matrix = (MatrixData) wm.dataRepository[MatrixInId];
            processInfo = new ProcessInfo(wm.settings, status1, progress, process.GetMaxThreads(parameters1));
            // Unlike loading, the result is a new object returned by the merge, and a copy of the
            // input data is also passed as an argument, so the repository's data stays unchanged.
            result = dataToMerge.MergeWithMatrixAction(process, dataToMerge, matrix, parameters1, processInfo, out supplData);
            // The result and its supplementary tables reach MergeWithMatrix only if TryFinish
            // returns true.
            return TryFinish(result, supplData, invalidate, start, errMsg, wm);
        }

        public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData,
            Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            // The calling thread waits on Join, so Start runs synchronously.
            thread = new Thread(() =>
                MergeWithMatrix(parameters, addData, invalidateGraphics, errMsg, status1, progress, wm));
            thread.Start();
            thread.Join();
        }
    }
}
