// Stand-in for the outside library PerseusApi.Generic: an activity that writes data out of the workflow.
using BaseLibS.Api;

namespace PerseusApi.Generic {
    public interface IExport : IActivityWithHeading {
    }
}
