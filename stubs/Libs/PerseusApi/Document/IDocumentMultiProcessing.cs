// Stand-in for the outside library PerseusApi.Document: an activity that makes one document from several.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Document {
    public interface IDocumentMultiProcessing : IMultiProcessing {
        IDocumentData ProcessData(IDocumentData[] inputData, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IDocumentData[] inputData, ref string errString);
    }
}
