// Stand-ins for the plug-ins (outside code) that take several matrices: merge by key, join by column names, column pair summary.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Num.Matrix;
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusLibS.Data.Matrix;

namespace PluginStandIns {
    /// <summary>
    /// Adds the main columns of the second matrix as numeric columns to the first: a row of the first gets the values
    /// of the second's row whose first text column holds its own first text column's value, NaN when there is none.
    /// </summary>
    public class MatrixMergeByKey : IMatrixMergeWithMatrix {
        public string Name => "Matrix merge by key";
        public string Heading => "Merge";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData data, IMatrixData inMatrix, ref string errString) => new Parameters();

        public void ProcessData(IMatrixData data, IMatrixData inMatrix, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            if (data.StringColumnCount == 0 || inMatrix.StringColumnCount == 0) {
                processInfo.ErrString = "Both matrices need a text column as key.";
                return;
            }
            var rowOfKey = new Dictionary<string, int>();
            for (int i = 0; i < inMatrix.RowCount; i++) {
                rowOfKey[inMatrix.StringColumns[0][i]] = i;
            }
            string[] keys = data.StringColumns[0];
            for (int j = 0; j < inMatrix.Values.ColumnCount; j++) {
                data.AddNumericColumn(inMatrix.ColumnNames[j], "", keys.Select(k =>
                    rowOfKey.TryGetValue(k, out int i) ? inMatrix.Values[i, j] : double.NaN).ToArray());
            }
        }
    }

    /// <summary>
    /// Stacks the rows of all matrices, keeping the main columns whose names every matrix has, in the first one's
    /// order.
    /// </summary>
    public class MatrixJoinByColumnNames : IMatrixMultiProcessing {
        public string Name => "Matrix join by column names";
        public string Heading => "Combine";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData[] inputData, ref string errString) => new Parameters();

        public IMatrixData ProcessData(IMatrixData[] inputData, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            List<string> names = inputData[0].ColumnNames.Where(n => inputData.All(m => m.ColumnNames.Contains(n))).ToList();
            // The inputs are copies, so they are cut to the shared columns in place.
            foreach (IMatrixData m in inputData) {
                m.ExtractColumns(names.Select(n => m.ColumnNames.IndexOf(n)).ToArray());
            }
            float[,] values = new float[inputData.Sum(m => m.RowCount), names.Count];
            int row = 0;
            foreach (IMatrixData m in inputData) {
                for (int i = 0; i < m.RowCount; i++, row++) {
                    for (int j = 0; j < names.Count; j++) {
                        values[row, j] = m.Values[i, j];
                    }
                }
            }
            var result = (IMatrixData) inputData[0].CreateNewInstance();
            result.Values = new FloatMatrixIndexer(values);
            result.ColumnNames = names;
            result.ColumnDescriptions = names.Select(n => "").ToList();
            return result;
        }
    }

    /// <summary>
    /// The Pearson correlation of two named main columns in each matrix, over the rows where both are numbers.
    /// </summary>
    [Serializable]
    public class ColumnPairSummary : IAnalysisResult {
        public string[] Columns { get; set; }
        public double[] Correlations { get; set; }
    }

    public class MatrixColumnPairSummary : IVisualization {
        public string Name => "Matrix column pair summary";
        public string Heading => "Visualization";
        public int GetMaxThreads(Parameters parameters) => 1;

        public IAnalysisResult Visualize(IData[] data, Parameters parameters, ProcessInfo processInfo) {
            string[] columns = {parameters.GetParam<string>("First column").Value, parameters.GetParam<string>("Second column").Value};
            var correlations = new double[data.Length];
            for (int k = 0; k < data.Length; k++) {
                var m = (IMatrixData) data[k];
                int[] cols = columns.Select(c => m.ColumnNames.IndexOf(c)).ToArray();
                if (cols.Contains(-1)) {
                    processInfo.ErrString = m.Name + " lacks a column " + string.Join(" or ", columns) + ".";
                    return null;
                }
                double[][] pairs = Enumerable.Range(0, m.RowCount).Select(i => cols.Select(c => (double) m.Values[i, c]).ToArray())
                    .Where(p => !p.Any(double.IsNaN)).ToArray();
                double mx = pairs.Average(p => p[0]), my = pairs.Average(p => p[1]);
                correlations[k] = pairs.Sum(p => (p[0] - mx) * (p[1] - my)) /
                                  Math.Sqrt(pairs.Sum(p => (p[0] - mx) * (p[0] - mx)) * pairs.Sum(p => (p[1] - my) * (p[1] - my)));
            }
            return new ColumnPairSummary {Columns = columns, Correlations = correlations};
        }
    }
}
