// Stand-in for a plug-in the program loads (outside code) that is listed under no menu heading.
using System;
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Matrix;

namespace PluginStandIns {
    /// <summary>
    /// Replaces every main value by its absolute value.
    /// </summary>
    public class LookupAbsoluteValues : IMatrixProcessing {
        public string Name => "Lookup absolute values";
        public string Heading => null;
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData mdata, ref string errString) => new Parameters();

        public void ProcessData(IMatrixData mdata, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            for (int i = 0; i < mdata.Values.RowCount; i++) {
                for (int j = 0; j < mdata.Values.ColumnCount; j++) {
                    mdata.Values[i, j] = Math.Abs(mdata.Values[i, j]);
                }
            }
        }
    }
}
