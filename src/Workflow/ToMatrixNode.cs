using System;
using System.Threading;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using Utils;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// Workflow node that turns one dataset into a new matrix on a worker thread.
    /// </summary>
    [Serializable]
    public class ToMatrixNode : ActivityNode
    {
        // number of supplemental outputs
        private readonly int nSupplTables;

        /// <summary>
        /// Repository id of the input data.
        /// </summary>
        public int DataInId { get; }


        private ToMatrixNode()
            : this(0, -1) { }


        public ToMatrixNode(int nSupplTables, int dataInId)
        {
            this.nSupplTables = nSupplTables;
            DataInId = dataInId;
        }


        public override string TypeName => "To matrix";

        public override DataType GetInputDataType(int index)
        {
            return DataType;
        }

        /// <summary>
        /// Output 0 is the resulting matrix, outputs 1 to nSupplTables are supplementary tables,
        /// and any higher index is processing info.
        /// </summary>
        public override DataType GetOutputDataType(int index)
        {
            if (index == 0)
                return DataType.Matrix;
            if (index <= nSupplTables)
                return DataType.Other;
            return DataType.ProcessingInfo;
        }

        internal void ToMatrix(Parameters parameters1, Action<IData2> addData, Action invalidateGraphics,
            Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            IData[] supplAll = null;
            InternalData result;
            // In debug builds exceptions are not caught, so they surface where they are thrown.
            if (BuildType.debug)
            {
                var success = TryToMatrix(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1,
                    progress, wm);
                if (!success)
                    return;
            }
            else
                try
                {
                    var success = TryToMatrix(parameters1, out result, out supplAll, invalidateGraphics, errMsg, status1,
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
            // Supplementary tables are added before the matrix.
            if (supplAll != null)
                foreach (var suppl in supplAll)
                    addData((InternalData) suppl);
            addData(result);
        }

        private bool TryToMatrix(Parameters parameters1, out InternalData result, out IData[] supplData,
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
            var process = PerseusConstants.CreateToMatrix(Name, DataType);
            var dataIn = (InternalData) wm.dataRepository[DataInId];
            processInfo = new ProcessInfo(wm.settings, status1, progress, process.GetMaxThreads(parameters1));
            // The input is only read; the matrix is a new object made by the action.
            result = (InternalData) dataIn.ToMatrixAction(process, parameters1, processInfo, out supplData);
            // On a rerun the matrix takes the id of the data node already attached to output 0.
            if (outputEdges[0].Count > 0)
                result.Id = ((DataNode) outputEdges[0][0].ToNode).id;
            return TryFinish(result, supplData, invalidate, start, errMsg, wm);
        }

        public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData,
            Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
        {
            thread = new Thread(() =>
                ToMatrix(parameters, addData, invalidateGraphics, errMsg, status1, progress, wm));
            thread.Start();
            // Start returns only after the conversion thread has finished.
            thread.Join();
        }
    }
}
