// Stand-in for the outside library PerseusApi.Image: an activity that makes a matrix from a image collection.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Image {
    public interface IImageToMatrix : IToMatrix {
        void ProcessData(IImageData inData, IMatrixData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(IImageData data, ref string errString);
    }
}
