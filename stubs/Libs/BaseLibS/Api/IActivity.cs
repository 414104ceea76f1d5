// Stand-in for the outside library BaseLibS.Api: the base interface of every plug-in activity.
using BaseLibS.Param;

namespace BaseLibS.Api {
    public interface IActivity {
        /// <summary>
        /// The unique name under which the activity is looked up.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// How many threads the activity may use for these parameters.
        /// </summary>
        int GetMaxThreads(Parameters parameters);
    }
}
