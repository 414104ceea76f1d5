// Stand-in for the outside library PerseusApi.Matrix: an activity that loads a matrix.
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;

namespace PerseusApi.Matrix {
    public interface IMatrixUpload : IUpload, IMatrixActivity {
        void LoadData(IMatrixData mdata, Parameters param, ref IMatrixData[] supplTables, ref IDocumentData[] documents,
            ProcessInfo processInfo);
    }
}
