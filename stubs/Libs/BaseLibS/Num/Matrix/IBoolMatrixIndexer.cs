// Stand-in for the outside library BaseLibS.Num.Matrix: the interface of bool matrix storage.
namespace BaseLibS.Num.Matrix {
    /// <summary>
    /// A rows-by-columns matrix of flags, e.g. which values were imputed.
    /// </summary>
    public interface IBoolMatrixIndexer {
        bool this[int row, int col] { get; set; }
        int RowCount { get; }
        int ColumnCount { get; }
        bool IsInitialized();
        void Init(int rows, int cols);
        void Set(bool[,] vals);
        object Clone();
        void ExtractRowsInPlace(int[] rows);
        void ExtractColumnsInPlace(int[] cols);
        void Dispose();
    }
}
