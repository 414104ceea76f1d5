// Stand-in for the outside library PerseusApi.Document: an activity that makes a matrix from a document.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Document {
    public interface IDocumentToMatrix : IToMatrix {
        void ProcessData(IDocumentData inData, IMatrixData outData, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IDocumentData data, ref string errString);
    }
}
