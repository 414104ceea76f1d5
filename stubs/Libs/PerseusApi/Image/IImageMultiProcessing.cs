// Stand-in for the outside library PerseusApi.Image: an activity that makes one image collection from several.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Image {
    public interface IImageMultiProcessing : IMultiProcessing {
        IImageData ProcessData(IImageData[] inputData, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
        Parameters GetParameters(IImageData[] inputData, ref string errString);
    }
}
