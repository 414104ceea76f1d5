// Stand-in for the outside library PerseusApi.Matrix: an activity that makes one matrix from several.
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;

namespace PerseusApi.Matrix {
    public interface IMatrixMultiProcessing : IMultiProcessing, IMatrixActivity {
        IMatrixData ProcessData(IMatrixData[] inputData, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData[] inputData, ref string errString);
    }
}
