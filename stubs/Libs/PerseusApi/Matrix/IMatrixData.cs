// Stand-in for the outside library PerseusApi.Matrix: a matrix of values with annotation columns and rows.
using BaseLibS.Num.Matrix;
using PerseusApi.Generic;

namespace PerseusApi.Matrix {
    /// <summary>
    /// Main values (rows by columns), their quality values and imputed flags, annotation columns
    /// along the rows and annotation rows along the columns.
    /// </summary>
    public interface IMatrixData : IData, IDataWithAnnotationColumns, IDataWithAnnotationRows {
        MatrixIndexer Values { get; set; }
        MatrixIndexer Quality { get; set; }
        IBoolMatrixIndexer IsImputed { get; set; }

        /// <summary>
        /// A new, empty matrix of the same kind.
        /// </summary>
        IData CreateNewInstance();
    }
}
