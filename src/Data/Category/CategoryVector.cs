namespace PerseusLibS.Data.Category {
    /// <summary>
    /// Helpers for category vectors.
    /// </summary>
    internal static class CategoryVector {
        /// <summary>
        /// True when every row holds exactly one category; a null row counts as empty.
        /// </summary>
        internal static bool AllLengthOne(ushort[][] x) {
            foreach (ushort[] row in x) {
                if (row == null || row.Length != 1) {
                    return false;
                }
            }
            return true;
        }
    }
}
