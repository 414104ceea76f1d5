/*
 * Adds annotation columns to workflow data by forwarding every column member to a private
 * DataWithAnnotationColumns store. The store holds string, category, numeric and multi-numeric
 * columns together with their names and descriptions, and the row count. This class adds no logic
 * beyond forwarding, apart from two steps. Clone copies the metadata from InternalData and then
 * has the store copy the columns. Dispose drops the store, after which every forwarding member
 * fails.
 */
using BaseLibS.Param;
using PerseusApi.Generic;
using System;
using System.Collections.Generic;

namespace PerseusLibS.Data
{
    [Serializable]
    public abstract class InternalDataWithAnnotationColumns : InternalData, IDataWithAnnotationColumns
    {
        /// <summary>
        /// Created once in the constructor and replaced only by Dispose, which sets it to null.
        /// </summary>
        private DataWithAnnotationColumns dataWithAnnotationColumnsImplementation;

        protected InternalDataWithAnnotationColumns()
        {
            // Each instance gets its own store, so annotation columns are never shared between
            // objects unless a caller shares the lists it sets.
            dataWithAnnotationColumnsImplementation = new DataWithAnnotationColumns();
        }

        public override void Clear()
        {
            // Delegates to the store's Clear; derived classes that override Clear without calling
            // this leave the columns in place.
            dataWithAnnotationColumnsImplementation.Clear();
        }

        public override void Dispose()
        {
            // After this, every member of this class throws NullReferenceException, because each
            // one dereferences the store.
            dataWithAnnotationColumnsImplementation = null;
        }

        /// <summary>
        /// Metadata is copied first through FillClone, then the store copies its columns into the
        /// target. The target's Id and Name are not touched here.
        /// </summary>
        public void Clone(InternalDataWithAnnotationColumns clone)
        {
            FillClone(clone);
            dataWithAnnotationColumnsImplementation.Clone(clone);
        }

        /// <summary>
        /// Delegates the column copy to the store; how it treats existing columns is decided there.
        /// </summary>
        public void CopyAnnotationColumnsFrom(IDataWithAnnotationColumns other)
        {
            dataWithAnnotationColumnsImplementation.CopyAnnotationColumnsFrom(other);
        }

        public void CopyAnnotationColumnsFromRows(IDataWithAnnotationRows other)
        {
            dataWithAnnotationColumnsImplementation.CopyAnnotationColumnsFromRows(other);
        }

        /// <summary>
        /// Returns the category values of one column, one string array per row, because a row can
        /// hold several categories.
        /// </summary>
        public string[][] GetCategoryColumnAt(int column)
        {
            return dataWithAnnotationColumnsImplementation.GetCategoryColumnAt(column);
        }

        public string[] GetCategoryColumnEntryAt(int column, int row)
        {
            return dataWithAnnotationColumnsImplementation.GetCategoryColumnEntryAt(column, row);
        }

        public string[] GetCategoryColumnValuesAt(int column)
        {
            return dataWithAnnotationColumnsImplementation.GetCategoryColumnValuesAt(column);
        }

        public void SetCategoryColumnAt(string[][] vals, int column)
        {
            // Replaces the category values of an existing column at the given index; names and
            // descriptions are left to the store.
            dataWithAnnotationColumnsImplementation.SetCategoryColumnAt(vals, column);
        }

        public void RemoveCategoryColumnAt(int column)
        {
            dataWithAnnotationColumnsImplementation.RemoveCategoryColumnAt(column);
        }

        public void ClearCategoryColumns()
        {
            dataWithAnnotationColumnsImplementation.ClearCategoryColumns();
        }

        public void AddCategoryColumn(string name, string description, string[][] vals)
        {
            dataWithAnnotationColumnsImplementation.AddCategoryColumn(name, description, vals);
        }

        /// <summary>
        /// Reads one numeric value at column and row directly from the store.
        /// </summary>
        public double NumericColumnAt(int column, int row)
        {
            return dataWithAnnotationColumnsImplementation.NumericColumnAt(column, row);
        }

        public void ClearNumericColumns()
        {
            dataWithAnnotationColumnsImplementation.ClearNumericColumns();
        }

        public void AddNumericColumn(string name, string description, double[] vals)
        {
            dataWithAnnotationColumnsImplementation.AddNumericColumn(name, description, vals);
        }

        public void RemoveNumericColumnAt(int index)
        {
            dataWithAnnotationColumnsImplementation.RemoveNumericColumnAt(index);
        }

        public void ClearStringColumns()
        {
            dataWithAnnotationColumnsImplementation.ClearStringColumns();
        }

        public void AddStringColumn(string name, string description, string[] vals)
        {
            dataWithAnnotationColumnsImplementation.AddStringColumn(name, description, vals);
        }

        public void RemoveStringColumnAt(int index)
        {
            dataWithAnnotationColumnsImplementation.RemoveStringColumnAt(index);
        }

        public string StringColumnAt(int column, int row)
        {
            return dataWithAnnotationColumnsImplementation.StringColumnAt(column, row);
        }

        public void ClearMultiNumericColumns()
        {
            dataWithAnnotationColumnsImplementation.ClearMultiNumericColumns();
        }

        public void AddMultiNumericColumn(string name, string description, double[][] vals)
        {
            dataWithAnnotationColumnsImplementation.AddMultiNumericColumn(name, description, vals);
        }

        public void RemoveMultiNumericColumnAt(int index)
        {
            dataWithAnnotationColumnsImplementation.RemoveMultiNumericColumnAt(index);
        }

        /// <summary>
        /// Returns the array stored for one row of a multi-numeric column, since each row can hold
        /// several numbers.
        /// </summary>
        public double[] MultiNumericColumnAt(int column, int row)
        {
            return dataWithAnnotationColumnsImplementation.MultiNumericColumnAt(column, row);
        }

        public virtual void ExtractRows(int[] indices)
        {
            // Virtual so that derived classes can extract their own row-aligned data in addition
            // to the annotation columns.
            dataWithAnnotationColumnsImplementation.ExtractRows(indices);
        }

        public void SetAnnotationColumns(List<string> stringColumnNames, List<string[]> stringColumns, 
            List<string> categoryColumnNames, List<string[][]> categoryColumns, 
            List<string> numericColumnNames, List<double[]> numericColumns,
            List<string> multiNumericColumnNames, List<double[][]> multiNumericColumns)
        {
            // Sets all four column kinds at once, with names but no descriptions; the store
            // decides what descriptions to use.
            dataWithAnnotationColumnsImplementation.SetAnnotationColumns(stringColumnNames, stringColumns, categoryColumnNames, 
                categoryColumns, numericColumnNames, numericColumns, multiNumericColumnNames, multiNumericColumns);
        }

        public void SetAnnotationColumns(List<string> stringColumnNames, List<string> stringColumnDescriptions, List<string[]> stringColumns, 
            List<string> categoryColumnNames, List<string> categoryColumnDescriptions, List<string[][]> categoryColumns,
            List<string> numericColumnNames, List<string> numericColumnDescriptions, List<double[]> numericColumns, 
            List<string> multiNumericColumnNames, List<string> multiNumericColumnDescriptions, List<double[][]> multiNumericColumns)
        {
            // Same as the overload above, with a description list for each column kind.
            dataWithAnnotationColumnsImplementation.SetAnnotationColumns(stringColumnNames, stringColumnDescriptions, stringColumns, 
                categoryColumnNames, categoryColumnDescriptions, categoryColumns, numericColumnNames, numericColumnDescriptions,
                numericColumns, multiNumericColumnNames, multiNumericColumnDescriptions, multiNumericColumns);
        }

        public void ClearAnnotationColumns()
        {
            dataWithAnnotationColumnsImplementation.ClearAnnotationColumns();
        }

        public virtual int RowCount
        {
            // Virtual so that derived classes can report their row count from their own data
            // instead of from the store.
            get { return dataWithAnnotationColumnsImplementation.RowCount; }
        }

        public int CategoryColumnCount
        {
            get { return dataWithAnnotationColumnsImplementation.CategoryColumnCount; }
        }

        public List<string> CategoryColumnNames
        {
            get { return dataWithAnnotationColumnsImplementation.CategoryColumnNames; }
            set { dataWithAnnotationColumnsImplementation.CategoryColumnNames = value; }
        }

        public List<string> CategoryColumnDescriptions
        {
            get { return dataWithAnnotationColumnsImplementation.CategoryColumnDescriptions; }
            set { dataWithAnnotationColumnsImplementation.CategoryColumnDescriptions = value; }
        }

        public List<string[][]> CategoryColumns
        {
            // Write-only here; category values are read through GetCategoryColumnAt and
            // GetCategoryColumnEntryAt.
            set { dataWithAnnotationColumnsImplementation.CategoryColumns = value; }
        }

        public List<double[]> NumericColumns
        {
            get { return dataWithAnnotationColumnsImplementation.NumericColumns; }
            set { dataWithAnnotationColumnsImplementation.NumericColumns = value; }
        }

        public int NumericColumnCount
        {
            get { return dataWithAnnotationColumnsImplementation.NumericColumnCount; }
        }

        public List<string> NumericColumnNames
        {
            get { return dataWithAnnotationColumnsImplementation.NumericColumnNames; }
            set { dataWithAnnotationColumnsImplementation.NumericColumnNames = value; }
        }

        public List<string> NumericColumnDescriptions
        {
            get { return dataWithAnnotationColumnsImplementation.NumericColumnDescriptions; }
            set { dataWithAnnotationColumnsImplementation.NumericColumnDescriptions = value; }
        }

        public List<string[]> StringColumns
        {
            get { return dataWithAnnotationColumnsImplementation.StringColumns; }
            set { dataWithAnnotationColumnsImplementation.StringColumns = value; }
        }

        public int StringColumnCount
        {
            get { return dataWithAnnotationColumnsImplementation.StringColumnCount; }
        }

        public List<string> StringColumnNames
        {
            get { return dataWithAnnotationColumnsImplementation.StringColumnNames; }
            set { dataWithAnnotationColumnsImplementation.StringColumnNames = value; }
        }

        public List<string> StringColumnDescriptions
        {
            get { return dataWithAnnotationColumnsImplementation.StringColumnDescriptions; }
            set { dataWithAnnotationColumnsImplementation.StringColumnDescriptions = value; }
        }

        public List<double[][]> MultiNumericColumns
        {
            get { return dataWithAnnotationColumnsImplementation.MultiNumericColumns; }
            set { dataWithAnnotationColumnsImplementation.MultiNumericColumns = value; }
        }

        public int MultiNumericColumnCount
        {
            get { return dataWithAnnotationColumnsImplementation.MultiNumericColumnCount; }
        }

        public List<string> MultiNumericColumnNames
        {
            get { return dataWithAnnotationColumnsImplementation.MultiNumericColumnNames; }
            set { dataWithAnnotationColumnsImplementation.MultiNumericColumnNames = value; }
        }

        public List<string> MultiNumericColumnDescriptions
        {
            get
            {
                return dataWithAnnotationColumnsImplementation.MultiNumericColumnDescriptions;
            }
            set { dataWithAnnotationColumnsImplementation.MultiNumericColumnDescriptions = value; }
        }

        public bool Equals(IDataWithAnnotationColumns other)
        {
            // Delegates the whole comparison to the store's Equals with the other object.
            return dataWithAnnotationColumnsImplementation.Equals(other);
        }
    }
}
