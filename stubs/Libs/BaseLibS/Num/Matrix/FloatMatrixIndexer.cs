// Stand-in for the outside library BaseLibS.Num.Matrix: float matrix storage in a two-dimensional array.
using System;

namespace BaseLibS.Num.Matrix {
    [Serializable]
    public class FloatMatrixIndexer : MatrixIndexer {
        private float[,] vals;

        public FloatMatrixIndexer() {
        }

        public FloatMatrixIndexer(float[,] vals) {
            this.vals = vals;
        }

        public override float this[int row, int col] {
            get => vals[row, col];
            set => vals[row, col] = value;
        }

        public override int RowCount => vals?.GetLength(0) ?? 0;
        public override int ColumnCount => vals?.GetLength(1) ?? 0;

        public override bool IsInitialized() {
            return vals != null;
        }

        public override void Init(int rows, int cols) {
            vals = new float[rows, cols];
        }

        public override void Set(float[,] vals) {
            this.vals = vals;
        }

        public override object Clone() {
            return new FloatMatrixIndexer((float[,]) vals?.Clone());
        }

        public override void ExtractRowsInPlace(int[] rows) {
            if (vals == null) {
                return;
            }
            float[,] result = new float[rows.Length, ColumnCount];
            for (int i = 0; i < rows.Length; i++) {
                for (int j = 0; j < ColumnCount; j++) {
                    result[i, j] = vals[rows[i], j];
                }
            }
            vals = result;
        }

        public override void ExtractColumnsInPlace(int[] cols) {
            if (vals == null) {
                return;
            }
            float[,] result = new float[RowCount, cols.Length];
            for (int i = 0; i < RowCount; i++) {
                for (int j = 0; j < cols.Length; j++) {
                    result[i, j] = vals[i, cols[j]];
                }
            }
            vals = result;
        }

        public override void Dispose() {
            vals = null;
        }

        /// <summary>
        /// Equal when both are uninitialised, or both have the same size and the same values (NaN
        /// equals NaN).
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is FloatMatrixIndexer other)) {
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
                    if (!vals[i, j].Equals(other.vals[i, j])) {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode() {
            int hash = RowCount * 31 + ColumnCount;
            if (vals != null) {
                foreach (float v in vals) {
                    hash = hash * 31 + v.GetHashCode();
                }
            }
            return hash;
        }
    }
}
