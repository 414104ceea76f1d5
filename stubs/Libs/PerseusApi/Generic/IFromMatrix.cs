// Stand-in for the outside library PerseusApi.Generic: an activity that makes a data item from a matrix.
using BaseLibS.Api;

namespace PerseusApi.Generic {
    public interface IFromMatrix : IActivityWithHeading {
        /// <summary>
        /// How many supplementary tables the activity produces besides its main output.
        /// </summary>
        int NumSupplTables { get; }

        /// <summary>
        /// How many documents the activity produces besides its main output.
        /// </summary>
        int NumDocuments { get; }
    }
}
