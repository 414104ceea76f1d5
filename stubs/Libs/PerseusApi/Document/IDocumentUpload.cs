// Stand-in for the outside library PerseusApi.Document: an activity that loads a document.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Document {
    public interface IDocumentUpload : IUpload {
        void LoadData(IDocumentData data, Parameters param, ref IMatrixData[] supplTables, ref IDocumentData[] documents,
            ProcessInfo processInfo);
    }
}
