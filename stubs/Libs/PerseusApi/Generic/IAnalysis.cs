// Stand-in for the outside library PerseusApi.Generic: an activity that analyses data into a result.
using BaseLibS.Api;
using BaseLibS.Graph;

namespace PerseusApi.Generic {
    public interface IAnalysis : IActivityWithHeading {
        Bitmap2 DisplayImage { get; }
    }
}
