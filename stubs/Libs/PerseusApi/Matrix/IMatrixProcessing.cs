// Stand-in for the outside library PerseusApi.Matrix: an activity that changes a matrix in place.
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;

namespace PerseusApi.Matrix {
    public interface IMatrixProcessing : IProcessing, IMatrixActivity {
        void ProcessData(IMatrixData mdata, Parameters param, ref IMatrixData[] supplTables, ref IDocumentData[] documents,
            ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
