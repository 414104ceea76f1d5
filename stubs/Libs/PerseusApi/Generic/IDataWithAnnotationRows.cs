// Stand-in for the outside library PerseusApi.Generic: data with per-column annotation rows.
using System.Collections.Generic;

namespace PerseusApi.Generic {
    /// <summary>
    /// Named columns plus column-aligned annotation rows of text or numbers.
    /// </summary>
    public interface IDataWithAnnotationRows {
        List<string> ColumnNames { get; set; }
        List<string> ColumnDescriptions { get; set; }
        int ColumnCount { get; }

        List<string> StringRowNames { get; }
        List<string> StringRowDescriptions { get; }
        List<string[]> StringRows { get; }

        List<string> NumericRowNames { get; }
        List<string> NumericRowDescriptions { get; }
        List<double[]> NumericRows { get; }

        void AddStringRow(string name, string description, string[] values);
        void RemoveStringRowAt(int index);
        void AddNumericRow(string name, string description, double[] values);
        void RemoveNumericRowAt(int index);
        void CopyAnnotationRowsFrom(IDataWithAnnotationRows other);

        /// <summary>
        /// Keeps only the given columns, in the given order, in every annotation row.
        /// </summary>
        void ExtractColumns(int[] columns);
    }
}
