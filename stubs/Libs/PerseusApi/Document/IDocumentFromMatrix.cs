// Stand-in for the outside library PerseusApi.Document: an activity that makes a document from a matrix.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Document {
    public interface IDocumentFromMatrix : IFromMatrix {
        void ProcessData(IMatrixData inData, IDocumentData outData, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
