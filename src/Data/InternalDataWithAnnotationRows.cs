using System;
using System.Collections.Generic;
using System.Linq;
using PerseusApi.Generic;

namespace PerseusLibS.Data
{
    /// <summary>
    /// Adds annotation rows to the annotation columns: named string and numeric rows that run
    /// across the columns, together with the column names and descriptions. Each row holds one
    /// entry per column.
    /// </summary>
    [Serializable]
    public abstract class InternalDataWithAnnotationRows : InternalDataWithAnnotationColumns, IDataWithAnnotationRows
    {
        public List<string> ColumnNames { get; set; } = new List<string>();
        public List<string> ColumnDescriptions { get; set; } = new List<string>();
        public List<string> StringRowNames { get; private set; } = new List<string>();
        public List<string> StringRowDescriptions { get; private set; } = new List<string>();
        public List<string[]> StringRows { get; private set; } = new List<string[]>();
        public List<string> NumericRowNames { get; private set; } = new List<string>();
        public List<string> NumericRowDescriptions { get; private set; } = new List<string>();
        public List<double[]> NumericRows { get; private set; } = new List<double[]>();

        /// <summary>
        /// Virtual so that subclasses can count their columns from their own data.
        /// </summary>
        public virtual int ColumnCount => ColumnNames.Count;

        /// <summary>
        /// Clears the annotation columns, then the column names and all annotation rows.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            ColumnNames = new List<string>();
            ColumnDescriptions = new List<string>();
            ClearAnnotationRows();
        }

        private void ClearAnnotationRows()
        {
            StringRowNames = new List<string>();
            StringRowDescriptions = new List<string>();
            StringRows = new List<string[]>();
            NumericRowNames = new List<string>();
            NumericRowDescriptions = new List<string>();
            NumericRows = new List<double[]>();
        }

        public void AddStringRow(string name, string description, string[] values)
        {
            StringRowNames.Add(name);
            StringRowDescriptions.Add(description);
            StringRows.Add(values);
        }

        public void RemoveStringRowAt(int index)
        {
            StringRowNames.RemoveAt(index);
            StringRowDescriptions.RemoveAt(index);
            StringRows.RemoveAt(index);
        }

        public void AddNumericRow(string name, string description, double[] values)
        {
            NumericRowNames.Add(name);
            NumericRowDescriptions.Add(description);
            NumericRows.Add(values);
        }

        public void RemoveNumericRowAt(int index)
        {
            NumericRowNames.RemoveAt(index);
            NumericRowDescriptions.RemoveAt(index);
            NumericRows.RemoveAt(index);
        }

        /// <summary>
        /// Replaces the column names and descriptions and all annotation rows by deep copies of the
        /// other's. The annotation columns are left alone.
        /// </summary>
        public void CopyAnnotationRowsFrom(IDataWithAnnotationRows other)
        {
            ColumnNames = new List<string>(other.ColumnNames);
            ColumnDescriptions = new List<string>(other.ColumnDescriptions);
            StringRowNames = new List<string>(other.StringRowNames);
            StringRowDescriptions = new List<string>(other.StringRowDescriptions);
            StringRows = other.StringRows.Select(row => (string[])row?.Clone()).ToList();
            NumericRowNames = new List<string>(other.NumericRowNames);
            NumericRowDescriptions = new List<string>(other.NumericRowDescriptions);
            NumericRows = other.NumericRows.Select(row => (double[])row?.Clone()).ToList();
        }

        /// <summary>
        /// Keeps the given columns, in the given order, in the column names, descriptions and every
        /// annotation row. Virtual so that subclasses can cut their own column-aligned data to the
        /// same indices.
        /// </summary>
        public virtual void ExtractColumns(int[] columns)
        {
            ColumnNames = columns.Select(i => ColumnNames[i]).ToList();
            ColumnDescriptions = columns.Select(i => ColumnDescriptions[i]).ToList();
            StringRows = StringRows.Select(row => columns.Select(i => row[i]).ToArray()).ToList();
            NumericRows = NumericRows.Select(row => columns.Select(i => row[i]).ToArray()).ToList();
        }

        /// <summary>
        /// Metadata and annotation columns are copied by the base Clone, then the column names and
        /// annotation rows.
        /// </summary>
        public void Clone(InternalDataWithAnnotationRows clone)
        {
            base.Clone(clone);
            clone.CopyAnnotationRowsFrom(this);
        }

        /// <summary>
        /// True when the annotation columns, the column names and descriptions and all annotation
        /// rows are equal by value. Metadata is not compared.
        /// </summary>
        public bool Equals(InternalDataWithAnnotationRows other)
        {
            return other != null && base.Equals((IDataWithAnnotationColumns)other) &&
                   ColumnNames.SequenceEqual(other.ColumnNames) &&
                   ColumnDescriptions.SequenceEqual(other.ColumnDescriptions) &&
                   StringRowNames.SequenceEqual(other.StringRowNames) &&
                   StringRowDescriptions.SequenceEqual(other.StringRowDescriptions) &&
                   NumericRowNames.SequenceEqual(other.NumericRowNames) &&
                   NumericRowDescriptions.SequenceEqual(other.NumericRowDescriptions) &&
                   RowsEqual(StringRows, other.StringRows) && RowsEqual(NumericRows, other.NumericRows);
        }

        private static bool RowsEqual<T>(List<T[]> a, List<T[]> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] == null || b[i] == null ? a[i] != b[i] : !a[i].SequenceEqual(b[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
