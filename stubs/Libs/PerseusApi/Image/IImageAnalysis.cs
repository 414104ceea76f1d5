// Stand-in for the outside library PerseusApi.Image: an activity that analyses a image collection.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Image {
    public interface IImageAnalysis : IAnalysis {
        IAnalysisResult AnalyzeData(IImageData data, Parameters param, ProcessInfo processInfo);
        Parameters GetParameters(IImageData data, ref string errString);
    }
}
