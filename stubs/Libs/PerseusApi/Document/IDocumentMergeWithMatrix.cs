// Stand-in for the outside library PerseusApi.Document: an activity that merges a matrix into a document.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Document {
    public interface IDocumentMergeWithMatrix : IMergeWithMatrix {
        IDocumentData ProcessData(IDocumentData data, IMatrixData inMatrix, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IDocumentData data, IMatrixData inMatrix, ref string errString);
    }
}
