/*
 * Stores annotation columns in twelve parallel lists, three per kind, which all members read and
 * replace. Category values go in as string[][] and are packed by CreateCategoryVector into
 * category vectors; GetCategoryColumnAt unpacks them into fresh row arrays. The Add and Remove
 * methods change the name, description and value lists of one kind together, but the property
 * setters and SetAnnotationColumns replace lists one at a time, so callers must keep their counts
 * equal. Clone and CopyAnnotationColumnsFrom copy in opposite directions, ExtractRows subsets rows
 * across all kinds, and Equals compares every list by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerseusApi.Generic;
using PerseusLibS.Data.Category;

namespace PerseusLibS.Data
{
    /// <summary>
    /// Row-aligned annotation columns of four kinds: string, category, numeric and multi-numeric.
    /// Each kind keeps names, descriptions and values in parallel lists, so index i of each list
    /// belongs to one column. Category columns are held as category vectors, which store each
    /// distinct category string once.
    /// </summary>
    [Serializable]
    public class DataWithAnnotationColumns : IDataWithAnnotationColumns
    {
        /// <summary>
        /// Name and description lists hold one entry per column of their kind; the value lists hold
        /// one array per column, indexed by row.
        /// </summary>
        private List<string> stringColumnNames = new List<string>();
        private List<string> stringColumnDescriptions = new List<string>();
        private List<string[]> stringColumns = new List<string[]>();
        private List<string> categoryColumnNames = new List<string>();
        private List<string> categoryColumnDescriptions = new List<string>();
        /// <summary>
        /// Category values are held only as vectors; no getter hands out this list, and the
        /// CategoryColumns property is set-only.
        /// </summary>
        private List<ICategoryVectorData> categoryColumns = new List<ICategoryVectorData>();
        private List<string> numericColumnNames = new List<string>();
        private List<string> numericColumnDescriptions = new List<string>();
        private List<double[]> numericColumns = new List<double[]>();
        private List<string> multiNumericColumnNames = new List<string>();
        private List<string> multiNumericColumnDescriptions = new List<string>();
        private List<double[][]> multiNumericColumns = new List<double[][]>();

        /// <summary>
        /// Removes all columns of every kind.
        /// </summary>
        public void Clear()
        {
            // Replaces each list with a new one; lists handed out earlier through the getters are
            // not emptied.
            ClearAnnotationColumns();
        }

        /// <summary>
        /// Deep-copies all columns into the target through its setters, so the target shares no
        /// lists or arrays with this instance.
        /// </summary>
        public void Clone(IDataWithAnnotationColumns target)
        {
            // Name and description lists are copied one level; the value arrays are copied with
            // CloneArray, and multi-numeric columns with CloneArrays, which copies two levels.
            target.StringColumnNames = CloneX(stringColumnNames);
            target.StringColumnDescriptions = CloneX(stringColumnDescriptions);
            target.StringColumns = stringColumns.Select(CloneArray).ToList();
            target.NumericColumnNames = CloneX(numericColumnNames);
            target.NumericColumnDescriptions = CloneX(numericColumnDescriptions);
            target.NumericColumns = numericColumns.Select(CloneArray).ToList();
            target.MultiNumericColumnNames = CloneX(multiNumericColumnNames);
            target.MultiNumericColumnDescriptions = CloneX(multiNumericColumnDescriptions);
            target.MultiNumericColumns = multiNumericColumns.Select(CloneArrays).ToList();
            target.CategoryColumnNames = CloneX(categoryColumnNames);
            target.CategoryColumnDescriptions = CloneX(categoryColumnDescriptions);
            // GetCategoryColumnAt builds a new outer array for each column, and the target
            // receives these string rows instead of this instance's vector objects.
            target.CategoryColumns = Enumerable.Range(0, categoryColumns.Count).Select(GetCategoryColumnAt).ToList();
        }

        /// <summary>
        /// A new list with the same elements, or null for null.
        /// </summary>
        protected static List<T> CloneX<T>(List<T> x)
        {
            // Copies the list only; the elements are shared, which is enough for the name and
            // description lists of strings.
            return x == null ? null : new List<T>(x);
        }

        private static T[] CloneArray<T>(T[] x)
        {
            // Array.Clone copies one level; a null column passes through as null.
            return (T[])x?.Clone();
        }

        private static T[][] CloneArrays<T>(T[][] x)
        {
            // Copies the outer array and each row array, so a copied double[][] shares no arrays
            // with the original; null rows stay null.
            return x?.Select(CloneArray).ToArray();
        }

        /// <summary>
        /// Replaces all columns of this instance by deep copies of the other's columns.
        /// </summary>
        public void CopyAnnotationColumnsFrom(IDataWithAnnotationColumns other)
        {
            // The name and description lists of other may be null, since CloneX passes null
            // through, but the value lists must not be, because Select is called on them.
            stringColumnNames = CloneX(other.StringColumnNames);
            stringColumnDescriptions = CloneX(other.StringColumnDescriptions);
            stringColumns = other.StringColumns.Select(CloneArray).ToList();
            numericColumnNames = CloneX(other.NumericColumnNames);
            numericColumnDescriptions = CloneX(other.NumericColumnDescriptions);
            numericColumns = other.NumericColumns.Select(CloneArray).ToList();
            multiNumericColumnNames = CloneX(other.MultiNumericColumnNames);
            multiNumericColumnDescriptions = CloneX(other.MultiNumericColumnDescriptions);
            multiNumericColumns = other.MultiNumericColumns.Select(CloneArrays).ToList();
            // Category columns are cleared and added back one by one, so each is rebuilt from
            // strings by CreateCategoryVector and no vector is shared with other.
            ClearCategoryColumns();
            for (int i = 0; i < other.CategoryColumnCount; i++)
            {
                AddCategoryColumn(other.CategoryColumnNames[i], other.CategoryColumnDescriptions[i], other.GetCategoryColumnAt(i));
            }
        }

        /// <summary>
        /// Turns the other's annotation rows into columns: each string row becomes a string column
        /// and each numeric row a numeric column, with the same name and description. The other's
        /// columns become the rows here. Category and multi-numeric columns are removed.
        /// </summary>
        public void CopyAnnotationColumnsFromRows(IDataWithAnnotationRows other)
        {
            // Only the string and numeric kinds have row counterparts here; the row lists of other
            // must not be null, as Select is called on them.
            stringColumnNames = CloneX(other.StringRowNames);
            stringColumnDescriptions = CloneX(other.StringRowDescriptions);
            stringColumns = other.StringRows.Select(CloneArray).ToList();
            numericColumnNames = CloneX(other.NumericRowNames);
            numericColumnDescriptions = CloneX(other.NumericRowDescriptions);
            numericColumns = other.NumericRows.Select(CloneArray).ToList();
            // Without these two calls, category and multi-numeric columns from before would stay,
            // with lengths that belong to the old rows.
            ClearCategoryColumns();
            ClearMultiNumericColumns();
        }

        /// <summary>
        /// All rows of the category column; each row holds that row's categories.
        /// </summary>
        public string[][] GetCategoryColumnAt(int column)
        {
            // The result length comes from the vector's Length, and each row comes from its
            // indexer. For example, a boolean vector with valueFalse null gives an empty array for
            // each false row.
            ICategoryVectorData vector = categoryColumns[column];
            string[][] result = new string[vector.Length][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i];
            }
            return result;
        }

        /// <summary>
        /// The categories of one row; a row without categories gives an empty array.
        /// </summary>
        public string[] GetCategoryColumnEntryAt(int column, int row)
        {
            // Reads the one row through the vector's indexer without unpacking the whole column.
            return categoryColumns[column][row];
        }

        /// <summary>
        /// The distinct categories that occur in the column.
        /// </summary>
        public string[] GetCategoryColumnValuesAt(int column)
        {
            // The values come from the vector object, whose type can change after ExtractRows: for
            // instance, a boolean vector's GetSubVector may return an empty vector, whose Values
            // is empty.
            return categoryColumns[column].Values;
        }

        public void SetCategoryColumnAt(string[][] vals, int column)
        {
            // Only the values change; the name and description stay. No check of vals.Length
            // against RowCount is made here.
            categoryColumns[column] = CreateCategoryVector(vals);
        }

        public void RemoveCategoryColumnAt(int column)
        {
            // All three lists are shortened at the same index, so the entries after it stay
            // paired.
            categoryColumnNames.RemoveAt(column);
            categoryColumnDescriptions.RemoveAt(column);
            categoryColumns.RemoveAt(column);
        }

        public void ClearCategoryColumns()
        {
            // New lists are assigned instead of calling Clear, so a names list obtained earlier
            // from CategoryColumnNames keeps its contents.
            categoryColumnNames = new List<string>();
            categoryColumnDescriptions = new List<string>();
            categoryColumns = new List<ICategoryVectorData>();
        }

        public void AddCategoryColumn(string name, string description, string[][] vals)
        {
            // The name, description and packed values are appended together, keeping index i of
            // the three lists on one column.
            categoryColumnNames.Add(name);
            categoryColumnDescriptions.Add(description);
            categoryColumns.Add(CreateCategoryVector(vals));
        }

        /// <summary>
        /// Collects the distinct categories, sorted ordinally, as the value dictionary and stores
        /// each row as indices into it. A null or empty row is stored as null, meaning no
        /// categories.
        /// </summary>
        private static ICategoryVectorData CreateCategoryVector(string[][] vals)
        {
            // Example: vals {{"b","a"}, null, {}, {"a"}} gives allVals {"a","b"} and data {{1,0},
            // null, null, {0}}. The ordinal sort puts "B" before "a". Repeats inside a row are
            // kept as repeated indices, e.g. {"a","a"} becomes {0,0}. A null category string
            // reaches Dictionary.Add, which throws.
            string[] allVals = vals.Where(row => row != null).SelectMany(row => row).Distinct()
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();
            Dictionary<string, ushort> index = new Dictionary<string, ushort>();
            for (int i = 0; i < allVals.Length; i++)
            {
                index.Add(allVals[i], (ushort)i);
            }
            // Rows not set in the loop stay null, so null and empty input rows are stored alike.
            ushort[][] data = new ushort[vals.Length][];
            for (int i = 0; i < vals.Length; i++)
            {
                if (vals[i] != null && vals[i].Length > 0)
                {
                    // Each lookup finds its string, because allVals was collected from these same
                    // rows.
                    data[i] = vals[i].Select(s => index[s]).ToArray();
                }
            }
            return new UshortCategoryVectorData(data, allVals);
        }

        public double NumericColumnAt(int column, int row)
        {
            return numericColumns[column][row];
        }

        public void ClearNumericColumns()
        {
            numericColumnNames = new List<string>();
            numericColumnDescriptions = new List<string>();
            numericColumns = new List<double[]>();
        }

        /// <summary>
        /// The array is stored by reference, not copied, so later changes by the caller show
        /// through NumericColumnAt; the same holds for AddStringColumn and AddMultiNumericColumn.
        /// </summary>
        public void AddNumericColumn(string name, string description, double[] vals)
        {
            numericColumnNames.Add(name);
            numericColumnDescriptions.Add(description);
            numericColumns.Add(vals);
        }

        public void RemoveNumericColumnAt(int index)
        {
            // Shortens the three numeric lists at the same index; other kinds are untouched.
            numericColumnNames.RemoveAt(index);
            numericColumnDescriptions.RemoveAt(index);
            numericColumns.RemoveAt(index);
        }

        public void ClearStringColumns()
        {
            stringColumnNames = new List<string>();
            stringColumnDescriptions = new List<string>();
            stringColumns = new List<string[]>();
        }

        public void AddStringColumn(string name, string description, string[] vals)
        {
            stringColumnNames.Add(name);
            stringColumnDescriptions.Add(description);
            stringColumns.Add(vals);
        }

        public void RemoveStringColumnAt(int index)
        {
            stringColumnNames.RemoveAt(index);
            stringColumnDescriptions.RemoveAt(index);
            stringColumns.RemoveAt(index);
        }

        public string StringColumnAt(int column, int row)
        {
            // Returns the stored entry, which may be null if the caller's array held null.
            return stringColumns[column][row];
        }

        public void ClearMultiNumericColumns()
        {
            multiNumericColumnNames = new List<string>();
            multiNumericColumnDescriptions = new List<string>();
            multiNumericColumns = new List<double[][]>();
        }

        public void AddMultiNumericColumn(string name, string description, double[][] vals)
        {
            multiNumericColumnNames.Add(name);
            multiNumericColumnDescriptions.Add(description);
            multiNumericColumns.Add(vals);
        }

        public void RemoveMultiNumericColumnAt(int index)
        {
            multiNumericColumnNames.RemoveAt(index);
            multiNumericColumnDescriptions.RemoveAt(index);
            multiNumericColumns.RemoveAt(index);
        }

        public double[] MultiNumericColumnAt(int column, int row)
        {
            // Returns the stored row array itself; changing it changes this column.
            return multiNumericColumns[column][row];
        }

        /// <summary>
        /// Keeps the given rows, in the given order, in every column; e.g. {2, 0} keeps the third
        /// and the first row.
        /// </summary>
        public void ExtractRows(int[] indices)
        {
            // Each column gets a new array built from the indices. Indices may repeat, e.g. {0, 0}
            // yields two copies of the first row, and an index outside the array throws
            // IndexOutOfRangeException. Multi-numeric rows are copied by reference, so the new
            // column shares its inner arrays with the old one.
            stringColumns = stringColumns.Select(col => indices.Select(i => col[i]).ToArray()).ToList();
            numericColumns = numericColumns.Select(col => indices.Select(i => col[i]).ToArray()).ToList();
            multiNumericColumns = multiNumericColumns.Select(col => indices.Select(i => col[i]).ToArray()).ToList();
            // GetSubVector may return a different kind of vector; e.g. a boolean vector whose kept
            // rows all hold one category is rebuilt as all true with that one value.
            categoryColumns = categoryColumns.Select(col => col.GetSubVector(indices)).ToList();
        }

        /// <summary>
        /// Column descriptions are set to empty strings.
        /// </summary>
        public void SetAnnotationColumns(List<string> stringColumnNames, List<string[]> stringColumns,
            List<string> categoryColumnNames, List<string[][]> categoryColumns,
            List<string> numericColumnNames, List<double[]> numericColumns,
            List<string> multiNumericColumnNames, List<double[][]> multiNumericColumns)
        {
            // Each description list is sized to its name list, e.g. two string names give {"",
            // ""}. A null name list throws at Count.
            SetAnnotationColumns(stringColumnNames, EmptyStrings(stringColumnNames.Count), stringColumns,
                categoryColumnNames, EmptyStrings(categoryColumnNames.Count), categoryColumns,
                numericColumnNames, EmptyStrings(numericColumnNames.Count), numericColumns,
                multiNumericColumnNames, EmptyStrings(multiNumericColumnNames.Count), multiNumericColumns);
        }

        private static List<string> EmptyStrings(int n)
        {
            return Enumerable.Repeat("", n).ToList();
        }

        public void SetAnnotationColumns(List<string> stringColumnNames, List<string> stringColumnDescriptions, List<string[]> stringColumns,
            List<string> categoryColumnNames, List<string> categoryColumnDescriptions, List<string[][]> categoryColumns,
            List<string> numericColumnNames, List<string> numericColumnDescriptions, List<double[]> numericColumns,
            List<string> multiNumericColumnNames, List<string> multiNumericColumnDescriptions, List<double[][]> multiNumericColumns)
        {
            // The lists are kept by reference, not copied, so the caller's later edits show here.
            this.stringColumnNames = stringColumnNames;
            this.stringColumnDescriptions = stringColumnDescriptions;
            this.stringColumns = stringColumns;
            this.categoryColumnNames = categoryColumnNames;
            this.categoryColumnDescriptions = categoryColumnDescriptions;
            // Goes through the property setter so the string[][] category columns are packed into
            // vectors; the other kinds are stored as given.
            CategoryColumns = categoryColumns;
            this.numericColumnNames = numericColumnNames;
            this.numericColumnDescriptions = numericColumnDescriptions;
            this.numericColumns = numericColumns;
            this.multiNumericColumnNames = multiNumericColumnNames;
            this.multiNumericColumnDescriptions = multiNumericColumnDescriptions;
            this.multiNumericColumns = multiNumericColumns;
        }

        public void ClearAnnotationColumns()
        {
            ClearStringColumns();
            ClearCategoryColumns();
            ClearNumericColumns();
            ClearMultiNumericColumns();
        }

        /// <summary>
        /// Length of the first column found, looking at string, numeric, category and multi-numeric
        /// columns in that order; 0 when there are no columns.
        /// </summary>
        public virtual int RowCount
        {
            get
            {
                // Only the first column found is consulted and lengths are not compared. Example:
                // with no string columns and a numeric column of length 5, the result is 5 even if
                // a category column has another length.
                if (stringColumns.Count > 0)
                {
                    return stringColumns[0].Length;
                }
                if (numericColumns.Count > 0)
                {
                    return numericColumns[0].Length;
                }
                if (categoryColumns.Count > 0)
                {
                    return categoryColumns[0].Length;
                }
                return multiNumericColumns.Count > 0 ? multiNumericColumns[0].Length : 0;
            }
        }

        /// <summary>
        /// Counts the value list, not the names.
        /// </summary>
        public int CategoryColumnCount => categoryColumns.Count;

        public List<string> CategoryColumnNames
        {
            // Returns the live list; adding a name through it without a matching value breaks the
            // index pairing.
            get { return categoryColumnNames; }
            set { categoryColumnNames = value; }
        }

        public List<string> CategoryColumnDescriptions
        {
            get { return categoryColumnDescriptions; }
            set { categoryColumnDescriptions = value; }
        }

        /// <summary>
        /// Replaces the values of all category columns; names and descriptions are kept.
        /// </summary>
        public List<string[][]> CategoryColumns
        {
            // Each string[][] is packed by CreateCategoryVector; a null list throws in Select.
            // Values are read back through GetCategoryColumnAt.
            set { categoryColumns = value.Select(CreateCategoryVector).ToList(); }
        }

        public List<double[]> NumericColumns
        {
            // Returns the live list; edits change this instance directly.
            get { return numericColumns; }
            set { numericColumns = value; }
        }

        public int NumericColumnCount => numericColumns.Count;

        public List<string> NumericColumnNames
        {
            get { return numericColumnNames; }
            set { numericColumnNames = value; }
        }

        public List<string> NumericColumnDescriptions
        {
            get { return numericColumnDescriptions; }
            set { numericColumnDescriptions = value; }
        }

        public List<string[]> StringColumns
        {
            get { return stringColumns; }
            set { stringColumns = value; }
        }

        public int StringColumnCount => stringColumns.Count;

        public List<string> StringColumnNames
        {
            get { return stringColumnNames; }
            set { stringColumnNames = value; }
        }

        public List<string> StringColumnDescriptions
        {
            get { return stringColumnDescriptions; }
            set { stringColumnDescriptions = value; }
        }

        public List<double[][]> MultiNumericColumns
        {
            get { return multiNumericColumns; }
            set { multiNumericColumns = value; }
        }

        public int MultiNumericColumnCount => multiNumericColumns.Count;

        public List<string> MultiNumericColumnNames
        {
            get { return multiNumericColumnNames; }
            set { multiNumericColumnNames = value; }
        }

        public List<string> MultiNumericColumnDescriptions
        {
            get { return multiNumericColumnDescriptions; }
            set { multiNumericColumnDescriptions = value; }
        }

        /// <summary>
        /// True when the other holds the same columns in the same order: names, descriptions and
        /// values of every kind compared by value (NaN equals NaN).
        /// </summary>
        public bool Equals(IDataWithAnnotationColumns other)
        {
            // The name and description lists are compared first, and the value arrays only when
            // all of them agree.
            if (other == null)
            {
                return false;
            }
            if (!ListEquals(stringColumnNames, other.StringColumnNames) ||
                !ListEquals(stringColumnDescriptions, other.StringColumnDescriptions) ||
                !ListEquals(numericColumnNames, other.NumericColumnNames) ||
                !ListEquals(numericColumnDescriptions, other.NumericColumnDescriptions) ||
                !ListEquals(multiNumericColumnNames, other.MultiNumericColumnNames) ||
                !ListEquals(multiNumericColumnDescriptions, other.MultiNumericColumnDescriptions) ||
                !ListEquals(categoryColumnNames, other.CategoryColumnNames) ||
                !ListEquals(categoryColumnDescriptions, other.CategoryColumnDescriptions) ||
                CategoryColumnCount != other.CategoryColumnCount)
            {
                return false;
            }
            if (!ListEquals(stringColumns, other.StringColumns, ArrayEquals) ||
                !ListEquals(numericColumns, other.NumericColumns, ArrayEquals) ||
                !ListEquals(multiNumericColumns, other.MultiNumericColumns, (a, b) => ListEquals(a, b, ArrayEquals)))
            {
                return false;
            }
            for (int i = 0; i < categoryColumns.Count; i++)
            {
                // Categories are compared after unpacking to string rows, so columns stored as
                // different vector kinds but holding the same rows count as equal; order within a
                // row matters.
                if (!ListEquals(GetCategoryColumnAt(i), other.GetCategoryColumnAt(i), ArrayEquals))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Arrays implement IList&lt;T&gt;, so this passes them to the default element comparison;
        /// it serves as a delegate for nested comparisons.
        /// </summary>
        private static bool ArrayEquals<T>(T[] a, T[] b)
        {
            return ListEquals(a, b);
        }

        private static bool ListEquals<T>(IList<T> a, IList<T> b)
        {
            // EqualityComparer<double>.Default uses double.Equals, which treats NaN as equal to
            // NaN, unlike ==.
            return ListEquals(a, b, EqualityComparer<T>.Default.Equals);
        }

        private static bool ListEquals<T>(IList<T> a, IList<T> b, Func<T, T, bool> equals)
        {
            // Two nulls are equal; one null and one list are not.
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (!equals(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
