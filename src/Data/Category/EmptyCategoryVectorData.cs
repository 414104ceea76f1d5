using System;

namespace PerseusLibS.Data.Category {
    /// <summary>
    /// Category vector in which no row has a category; only the length is stored.
    /// </summary>
    [Serializable]
    internal class EmptyCategoryVectorData : ICategoryVectorData {
        private readonly int length;

        internal EmptyCategoryVectorData(int length) {
            this.length = length;
        }

        /// <summary>
        /// Every row gives an empty array.
        /// </summary>
        public string[] this[int i] => new string[0];

        public int Length => length;

        public ICategoryVectorData GetSubVector(int[] indices) {
            return new EmptyCategoryVectorData(indices.Length);
        }

        public string[] Values => new string[0];

        public ICategoryVectorData Copy() {
            return new EmptyCategoryVectorData(length);
        }
    }
}
