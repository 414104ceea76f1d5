// Stand-in for the outside library PerseusApi.Generic: helpers on data with annotation columns.
namespace PerseusApi.Generic {
    public static class DataWithAnnotationColumnsExtensions {
        /// <summary>
        /// The number of annotation columns of all four kinds together.
        /// </summary>
        public static int AnnotationColumnCount(this IDataWithAnnotationColumns d) {
            return d.StringColumnCount + d.NumericColumnCount + d.MultiNumericColumnCount + d.CategoryColumnCount;
        }
    }
}
