// Stand-in for the outside library PerseusApi.Sequence: an activity that analyses a sequence data.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Sequence {
    public interface ISequenceAnalysis : IAnalysis {
        IAnalysisResult AnalyzeData(ISequenceData data, Parameters param, ProcessInfo processInfo);
        Parameters GetParameters(ISequenceData data, ref string errString);
    }
}
