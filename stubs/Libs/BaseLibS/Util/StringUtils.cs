// Stand-in for the outside library BaseLibS.Util: string helpers.
using System.Collections.Generic;

namespace BaseLibS.Util {
    public static class StringUtils {
        /// <summary>
        /// Joins the values with the separator; an empty list gives "".
        /// </summary>
        public static string Concat(string separator, IList<string> values) {
            return string.Join(separator, values);
        }
    }
}
