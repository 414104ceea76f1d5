// Stand-in for the outside library PerseusApi.Generic: an activity that shows several data items together.
using BaseLibS.Api;
using BaseLibS.Param;

namespace PerseusApi.Generic {
    public interface IVisualization : IActivityWithHeading {
        IAnalysisResult Visualize(IData[] data, Parameters parameters, ProcessInfo processInfo);
    }
}
