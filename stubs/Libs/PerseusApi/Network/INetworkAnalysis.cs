// Stand-in for the outside library PerseusApi.Network: an activity that analyses a network collection.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Network {
    public interface INetworkAnalysis : IAnalysis, INetworkActivity {
        IAnalysisResult AnalyzeData(INetworkData data, Parameters param, ProcessInfo processInfo);
        Parameters GetParameters(INetworkData data, ref string errString);
    }
}
