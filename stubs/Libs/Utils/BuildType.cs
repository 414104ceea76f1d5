// Stand-in for the outside library Utils: switches that depend on the kind of build.
namespace Utils {
    public static class BuildType {
        /// <summary>
        /// When true, errors are not caught so that they surface where they are thrown.
        /// </summary>
        public static bool debug = false;

        /// <summary>
        /// Turns on extra checks and features meant for developers.
        /// </summary>
        public static bool advancedPerseusFeatures = false;
    }
}
