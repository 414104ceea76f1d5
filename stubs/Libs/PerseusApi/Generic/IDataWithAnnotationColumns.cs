// Stand-in for the outside library PerseusApi.Generic: data with per-row annotation columns.
using System.Collections.Generic;

namespace PerseusApi.Generic {
    /// <summary>
    /// Row-aligned annotation columns of four kinds: text, numeric, multi-numeric (several numbers
    /// per row) and category (several category strings per row).
    /// </summary>
    public interface IDataWithAnnotationColumns {
        int RowCount { get; }

        int StringColumnCount { get; }
        List<string> StringColumnNames { get; set; }
        List<string> StringColumnDescriptions { get; set; }
        List<string[]> StringColumns { get; set; }

        int NumericColumnCount { get; }
        List<string> NumericColumnNames { get; set; }
        List<string> NumericColumnDescriptions { get; set; }
        List<double[]> NumericColumns { get; set; }

        int MultiNumericColumnCount { get; }
        List<string> MultiNumericColumnNames { get; set; }
        List<string> MultiNumericColumnDescriptions { get; set; }
        List<double[][]> MultiNumericColumns { get; set; }

        int CategoryColumnCount { get; }
        List<string> CategoryColumnNames { get; set; }
        List<string> CategoryColumnDescriptions { get; set; }
        List<string[][]> CategoryColumns { set; }

        string[][] GetCategoryColumnAt(int column);
        string[] GetCategoryColumnEntryAt(int column, int row);

        /// <summary>
        /// The distinct categories that occur in the column.
        /// </summary>
        string[] GetCategoryColumnValuesAt(int column);

        void SetCategoryColumnAt(string[][] vals, int column);
        void RemoveCategoryColumnAt(int column);
        void ClearCategoryColumns();
        void AddCategoryColumn(string name, string description, string[][] vals);

        double NumericColumnAt(int column, int row);
        void ClearNumericColumns();
        void AddNumericColumn(string name, string description, double[] vals);
        void RemoveNumericColumnAt(int index);

        string StringColumnAt(int column, int row);
        void ClearStringColumns();
        void AddStringColumn(string name, string description, string[] vals);
        void RemoveStringColumnAt(int index);

        double[] MultiNumericColumnAt(int column, int row);
        void ClearMultiNumericColumns();
        void AddMultiNumericColumn(string name, string description, double[][] vals);
        void RemoveMultiNumericColumnAt(int index);

        /// <summary>
        /// Keeps only the given rows, in the given order, in every column.
        /// </summary>
        void ExtractRows(int[] indices);

        void ClearAnnotationColumns();
        void CopyAnnotationColumnsFrom(IDataWithAnnotationColumns other);

        /// <summary>
        /// Takes the annotation rows of other as this data's annotation columns.
        /// </summary>
        void CopyAnnotationColumnsFromRows(IDataWithAnnotationRows other);

        void SetAnnotationColumns(List<string> stringColumnNames, List<string[]> stringColumns,
            List<string> categoryColumnNames, List<string[][]> categoryColumns, List<string> numericColumnNames,
            List<double[]> numericColumns, List<string> multiNumericColumnNames, List<double[][]> multiNumericColumns);

        void SetAnnotationColumns(List<string> stringColumnNames, List<string> stringColumnDescriptions,
            List<string[]> stringColumns, List<string> categoryColumnNames, List<string> categoryColumnDescriptions,
            List<string[][]> categoryColumns, List<string> numericColumnNames, List<string> numericColumnDescriptions,
            List<double[]> numericColumns, List<string> multiNumericColumnNames,
            List<string> multiNumericColumnDescriptions, List<double[][]> multiNumericColumns);
    }
}
