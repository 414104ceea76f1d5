// Stand-in for the outside library BaseLibS.Num.Matrix: bool matrix storage in a two-dimensional array.
using System;

namespace BaseLibS.Num.Matrix {
    [Serializable]
    public class BoolMatrixIndexer : IBoolMatrixIndexer {
        private bool[,] vals;

        public BoolMatrixIndexer() {
        }

        public BoolMatrixIndexer(bool[,] vals) {
            this.vals = vals;
        }

        public bool this[int row, int col] {
            get => vals[row, col];
            set => vals[row, col] = value;
        }

        public int RowCount => vals?.GetLength(0) ?? 0;
        public int ColumnCount => vals?.GetLength(1) ?? 0;

        public bool IsInitialized() {
            return vals != null;
        }

        /// <summary>
        /// Creates storage of the given size with every flag false.
        /// </summary>
        public void Init(int rows, int cols) {
            vals = new bool[rows, cols];
        }

        public void Set(bool[,] vals) {
            this.vals = vals;
        }

        public object Clone() {
            return new BoolMatrixIndexer((bool[,]) vals?.Clone());
        }

        public void ExtractRowsInPlace(int[] rows) {
            if (vals == null) {
                return;
            }
            bool[,] result = new bool[rows.Length, ColumnCount];
            for (int i = 0; i < rows.Length; i++) {
                for (int j = 0; j < ColumnCount; j++) {
                    result[i, j] = vals[rows[i], j];
                }
            }
            vals = result;
        }

        public void ExtractColumnsInPlace(int[] cols) {
            if (vals == null) {
                return;
            }
            bool[,] result = new bool[RowCount, cols.Length];
            for (int i = 0; i < RowCount; i++) {
                for (int j = 0; j < cols.Length; j++) {
                    result[i, j] = vals[i, cols[j]];
                }
            }
            vals = result;
        }

        public void Dispose() {
            vals = null;
        }

        /// <summary>
        /// Equal when both are uninitialised, or both have the same size and the same flags.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is BoolMatrixIndexer other)) {
                return false;
            }
            if (vals == null || other.vals == null) {
                return vals == null && other.vals == null;
            }
            if (RowCount != other.RowCount || ColumnCount != other.ColumnCount) {
                return false;
            }
            for (int i = 0; i < RowCount; i++) {
                for (int j = 0; j < ColumnCount; j++) {
                    if (vals[i, j] != other.vals[i, j]) {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode() {
            int hash = RowCount * 31 + ColumnCount;
            if (vals != null) {
                foreach (bool v in vals) {
                    hash = hash * 31 + (v ? 1 : 0);
                }
            }
            return hash;
        }
    }
}
