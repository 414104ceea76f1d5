// Stand-in for the outside library PerseusApi.Document: an activity that changes a document in place.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Document {
    public interface IDocumentProcessing : IProcessing {
        void ProcessData(IDocumentData data, Parameters param, ref IMatrixData[] supplTables, ref IDocumentData[] documents,
            ProcessInfo processInfo);
        Parameters GetParameters(IDocumentData data, ref string errString);
    }
}
