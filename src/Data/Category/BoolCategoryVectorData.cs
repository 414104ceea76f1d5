using System;
using System.Linq;

namespace PerseusLibS.Data.Category {
    /// <summary>
    /// Category vector with one bool per row, for columns that use at most two categories. A true
    /// row holds valueTrue; a false row holds valueFalse, or nothing when valueFalse is null.
    /// </summary>
    [Serializable]
    internal class BoolCategoryVectorData : ICategoryVectorData {
        private readonly bool[] data;
        private readonly string valueTrue;
        private readonly string valueFalse;

        /// <summary>
        /// For rows that use one category only: a row with any entry holds value, an empty or null
        /// row holds nothing.
        /// </summary>
        internal BoolCategoryVectorData(ushort[][] data, string value)
            : this(data.Select(row => row != null && row.Length > 0).ToArray(), value, null) {
        }

        /// <summary>
        /// Each row holds exactly one category: valueTrue where data is true, valueFalse elsewhere.
        /// A null valueFalse leaves the false rows empty.
        /// </summary>
        internal BoolCategoryVectorData(bool[] data, string valueTrue, string valueFalse) {
            this.data = data;
            this.valueTrue = valueTrue;
            this.valueFalse = valueFalse;
        }

        public string[] this[int i] {
            get {
                if (data[i]) {
                    return new[] {valueTrue};
                }
                return valueFalse == null ? new string[0] : new[] {valueFalse};
            }
        }

        public int Length => data.Length;

        /// <summary>
        /// The true value first, then the false value if there is one.
        /// </summary>
        public string[] Values => valueFalse == null ? new[] {valueTrue} : new[] {valueTrue, valueFalse};

        /// <summary>
        /// Builds the vector for the selected rows, dropping a category that none of them uses.
        /// </summary>
        public ICategoryVectorData GetSubVector(int[] indices) {
            bool[] sub = new bool[indices.Length];
            for (int i = 0; i < sub.Length; i++) {
                sub[i] = data[indices[i]];
            }
            bool anyTrue = sub.Contains(true);
            bool anyFalse = sub.Contains(false);
            if (!anyTrue && (valueFalse == null || !anyFalse)) {
                return new EmptyCategoryVectorData(sub.Length);
            }
            if (valueFalse == null) {
                return new BoolCategoryVectorData(sub, valueTrue, null);
            }
            if (anyTrue && anyFalse) {
                return new BoolCategoryVectorData(sub, valueTrue, valueFalse);
            }
            // Only one of the two categories is left, and every row holds it.
            bool[] all = Enumerable.Repeat(true, sub.Length).ToArray();
            return new BoolCategoryVectorData(all, anyTrue ? valueTrue : valueFalse, null);
        }

        public ICategoryVectorData Copy() {
            return new BoolCategoryVectorData((bool[])data.Clone(), valueTrue, valueFalse);
        }
    }
}
