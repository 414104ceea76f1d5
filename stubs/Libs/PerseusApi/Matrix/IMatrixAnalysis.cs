// Stand-in for the outside library PerseusApi.Matrix: an activity that analyses a matrix.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Matrix {
    public interface IMatrixAnalysis : IAnalysis, IMatrixActivity {
        IAnalysisResult AnalyzeData(IMatrixData mdata, Parameters param, ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
