// Stand-in for the outside library PerseusApi.Utils: reading of Perseus text tables into a matrix.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseLibS.Calc;
using BaseLibS.Num.Matrix;
using BaseLibS.Param;
using PerseusApi.Matrix;

namespace PerseusApi.Utils {
    /// <summary>
    /// A table is text lines split by a separator: comment lines (starting with a comment prefix),
    /// then one header line with the column names, then one data line per row. Lines
    /// "#!{Name}..." are annotation rows (see TabSep.GetColumnNames). A filter is a tuple of
    /// relations, the column each relation is tested on, and whether all (true) or any (false)
    /// must hold.
    /// </summary>
    public static class PerseusUtils {
        public static string[] commentPrefix = {"#", "!"};
        public static string[] commentPrefixExceptions = {"#!"};

        /// <summary>
        /// The number of data lines that pass every filter. reader2 is not read.
        /// </summary>
        public static int GetRowCount(StreamReader reader, StreamReader reader2, int[] mainColIndices,
            List<Tuple<Relation[], int[], bool>> filters, char separator) {
            int count = 0;
            foreach (string[] row in ReadDataRows(reader, separator)) {
                if (PassesFilters(row, filters)) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Adds the filter that p describes: a SingleChoiceParam "Column" (an index into
        /// colIndices) and a StringParam "Relation" such as "&gt; 2". When the relation does not
        /// parse, error holds the message and nothing is added; otherwise error is null.
        /// </summary>
        public static void AddFilter(List<Tuple<Relation[], int[], bool>> filters, Parameters p, int[] colIndices,
            out string error) {
            int column = p.GetParam<int>("Column").Value;
            Relation relation = Relation.Parse(p.GetParam<string>("Relation").Value, out error);
            if (error != null) {
                return;
            }
            filters.Add(new Tuple<Relation[], int[], bool>(new[] {relation}, new[] {colIndices[column]}, true));
        }

        /// <summary>
        /// Reads at most nrows data lines that pass the filters into mdata: the main columns go to
        /// Values (NaN for blanks and non-numbers) and name the matrix columns; the numeric, category
        /// (split on ';'), text and multi-numeric (split on ';') columns become annotation columns.
        /// Quality and IsImputed get the size of Values, IsImputed all false. annotationRows,
        /// reader2, origin and delayedCommit are not used by this stand-in.
        /// </summary>
        public static void LoadMatrixData(Dictionary<string, string[]> annotationRows, int[] mainColIndices,
            int[] catColIndices, int[] numColIndices, int[] textColIndices, int[] multiNumColIndices, ProcessInfo pi,
            string[] colNames, IMatrixData mdata, StreamReader reader, StreamReader reader2, int nrows, string origin,
            char separator, bool delayedCommit, List<Tuple<Relation[], int[], bool>> filters) {
            List<string[]> rows = new List<string[]>();
            foreach (string[] row in ReadDataRows(reader, separator)) {
                if (rows.Count >= nrows) {
                    break;
                }
                if (PassesFilters(row, filters)) {
                    rows.Add(row);
                }
            }
            int n = rows.Count;
            float[,] values = new float[n, mainColIndices.Length];
            for (int i = 0; i < n; i++) {
                for (int j = 0; j < mainColIndices.Length; j++) {
                    values[i, j] = (float) ParseNumber(Field(rows[i], mainColIndices[j]));
                }
            }
            mdata.Values = new FloatMatrixIndexer(values);
            mdata.Quality = new FloatMatrixIndexer();
            mdata.Quality.Init(n, mainColIndices.Length);
            mdata.IsImputed = new BoolMatrixIndexer();
            mdata.IsImputed.Init(n, mainColIndices.Length);
            mdata.ColumnNames = mainColIndices.Select(j => colNames[j]).ToList();
            mdata.ColumnDescriptions = mainColIndices.Select(j => "").ToList();
            foreach (int col in numColIndices) {
                mdata.AddNumericColumn(colNames[col], "", rows.Select(r => ParseNumber(Field(r, col))).ToArray());
            }
            foreach (int col in catColIndices) {
                mdata.AddCategoryColumn(colNames[col], "", rows.Select(r => SplitMulti(Field(r, col))).ToArray());
            }
            foreach (int col in textColIndices) {
                mdata.AddStringColumn(colNames[col], "", rows.Select(r => Field(r, col)).ToArray());
            }
            foreach (int col in multiNumColIndices) {
                mdata.AddMultiNumericColumn(colNames[col], "",
                    rows.Select(r => SplitMulti(Field(r, col)).Select(ParseNumber).ToArray()).ToArray());
            }
        }

        /// <summary>
        /// The fields of each data line: comment lines, the header line and empty lines are
        /// skipped.
        /// </summary>
        private static IEnumerable<string[]> ReadDataRows(StreamReader reader, char separator) {
            bool headerRead = false;
            string line;
            while ((line = reader.ReadLine()) != null) {
                if (line.Length == 0 || commentPrefix.Any(line.StartsWith)) {
                    continue;
                }
                if (!headerRead) {
                    headerRead = true;
                    continue;
                }
                yield return line.Split(separator);
            }
        }

        private static bool PassesFilters(string[] row, List<Tuple<Relation[], int[], bool>> filters) {
            foreach (Tuple<Relation[], int[], bool> filter in filters) {
                bool all = true;
                bool any = false;
                for (int i = 0; i < filter.Item1.Length; i++) {
                    bool holds = filter.Item1[i].NumEvaluate(ParseNumber(Field(row, filter.Item2[i])));
                    all &= holds;
                    any |= holds;
                }
                if (filter.Item3 ? !all : !any) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The field at index col, or "" when the line is shorter.
        /// </summary>
        private static string Field(string[] row, int col) {
            return col < row.Length ? row[col] : "";
        }

        private static double ParseNumber(string s) {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double x) ? x : double.NaN;
        }

        private static string[] SplitMulti(string s) {
            return s.Length == 0 ? new string[0] : s.Split(';');
        }
    }
}
