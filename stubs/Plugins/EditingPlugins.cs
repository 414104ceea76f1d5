// Stand-in for a plug-in the program loads (outside code): a slow matrix processing, so that a running activity can be stopped.
using System.Diagnostics;
using System.Threading;
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Matrix;

namespace PluginStandIns {
    /// <summary>
    /// Waits until it is aborted, at most 10 seconds, then negates every main value unless it was aborted.
    /// </summary>
    public class EditingSlowNegation : IMatrixProcessing {
        public string Name => "Editing slow negation";
        public string Heading => "Basic";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData mdata, ref string errString) => new Parameters();

        public void ProcessData(IMatrixData mdata, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            Stopwatch watch = Stopwatch.StartNew();
            while (!processInfo.IsAborted && watch.Elapsed.TotalSeconds < 10) {
                Thread.Sleep(10);
            }
            if (processInfo.IsAborted) {
                return;
            }
            for (int i = 0; i < mdata.Values.RowCount; i++) {
                for (int j = 0; j < mdata.Values.ColumnCount; j++) {
                    mdata.Values[i, j] = -mdata.Values[i, j];
                }
            }
        }
    }
}
