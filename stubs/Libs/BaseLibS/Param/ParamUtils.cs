// Stand-in for the outside library BaseLibS.Param: conversions between parameters and their editors.
namespace BaseLibS.Param {
    public static class ParamUtils {
        /// <summary>
        /// Converts a parameter from its editor form back to the plain form. No editor forms exist
        /// here, so the parameter is returned as it is.
        /// </summary>
        public static Parameter ConvertBack(Parameter p) {
            return p;
        }
    }
}
