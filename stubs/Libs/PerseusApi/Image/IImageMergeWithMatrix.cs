// Stand-in for the outside library PerseusApi.Image: an activity that merges a matrix into a image collection.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Image {
    public interface IImageMergeWithMatrix : IMergeWithMatrix {
        IImageData ProcessData(IImageData data, IMatrixData inMatrix, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(IImageData data, IMatrixData inMatrix, ref string errString);
    }
}
