// Stand-in for the outside library BaseLibS.Num.Matrix: the base of float matrix storage.
using System;

namespace BaseLibS.Num.Matrix {
    /// <summary>
    /// A rows-by-columns matrix of floats. An uninitialised indexer holds no storage.
    /// </summary>
    [Serializable]
    public abstract class MatrixIndexer {
        public abstract float this[int row, int col] { get; set; }
        public abstract int RowCount { get; }
        public abstract int ColumnCount { get; }
        public abstract bool IsInitialized();

        /// <summary>
        /// Creates zero-filled storage of the given size.
        /// </summary>
        public abstract void Init(int rows, int cols);

        /// <summary>
        /// Takes the given array as storage.
        /// </summary>
        public abstract void Set(float[,] vals);

        public abstract object Clone();

        /// <summary>
        /// Keeps only the given rows, in the given order.
        /// </summary>
        public abstract void ExtractRowsInPlace(int[] rows);

        /// <summary>
        /// Keeps only the given columns, in the given order.
        /// </summary>
        public abstract void ExtractColumnsInPlace(int[] cols);

        /// <summary>
        /// Releases the storage; the indexer is uninitialised afterwards.
        /// </summary>
        public abstract void Dispose();
    }
}
