// Stand-in for the outside library PerseusApi.Document: an activity that analyses a document.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Document {
    public interface IDocumentAnalysis : IAnalysis {
        IAnalysisResult AnalyzeData(IDocumentData data, Parameters param, ProcessInfo processInfo);
        Parameters GetParameters(IDocumentData data, ref string errString);
    }
}
