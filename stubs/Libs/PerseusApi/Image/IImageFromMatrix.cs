// Stand-in for the outside library PerseusApi.Image: an activity that makes a image collection from a matrix.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Image {
    public interface IImageFromMatrix : IFromMatrix {
        void ProcessData(IMatrixData inData, IImageData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
