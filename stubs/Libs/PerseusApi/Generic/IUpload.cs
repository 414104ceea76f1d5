// Stand-in for the outside library PerseusApi.Generic: an activity that brings data into the workflow.
using BaseLibS.Api;

namespace PerseusApi.Generic {
    public interface IUpload : IActivityWithHeading {
        /// <summary>
        /// How many supplementary tables the activity produces besides its main output.
        /// </summary>
        int NumSupplTables { get; }
    }
}
