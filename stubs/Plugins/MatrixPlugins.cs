// Stand-ins for the matrix plug-ins the program loads (outside code): upload, log2 processing, export and an analysis.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseLibS.Calc;
using BaseLibS.Graph;
using BaseLibS.Param;
using BaseLibS.Parse;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusApi.Utils;

namespace PluginStandIns {
    /// <summary>
    /// Reads a tab-separated text file: columns whose values are all numbers become the main values, the others text
    /// columns.
    /// </summary>
    public class MatrixUploadTab : IMatrixUpload {
        public string Name => "Tab-separated matrix";
        public string Heading => "Load";
        public int NumSupplTables => 0;
        public int GetMaxThreads(Parameters parameters) => 1;

        public void LoadData(IMatrixData mdata, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            string file = param.GetParam<string>("File").Value;
            if (!File.Exists(file)) {
                processInfo.ErrString = "File " + file + " does not exist.";
                return;
            }
            var annotationRows = new Dictionary<string, string[]>();
            string[] colNames;
            using (var reader = new StreamReader(file)) {
                colNames = TabSep.GetColumnNames(reader, 0, PerseusUtils.commentPrefix,
                    PerseusUtils.commentPrefixExceptions, annotationRows, '\t');
            }
            string[][] rows = File.ReadLines(file).Skip(1).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToArray();
            int[] main = Enumerable.Range(0, colNames.Length).Where(j => rows.All(r =>
                j >= r.Length || r[j].Length == 0 || double.TryParse(r[j], NumberStyles.Float, CultureInfo.InvariantCulture, out _))).ToArray();
            int[] text = Enumerable.Range(0, colNames.Length).Except(main).ToArray();
            var filters = new List<Tuple<Relation[], int[], bool>>();
            int nrows;
            using (var reader = new StreamReader(file)) {
                nrows = PerseusUtils.GetRowCount(reader, null, main, filters, '\t');
            }
            using (var reader = new StreamReader(file)) {
                PerseusUtils.LoadMatrixData(annotationRows, main, new int[0], new int[0], text, new int[0], processInfo,
                    colNames, mdata, reader, null, nrows, Path.GetFileName(file), '\t', false, filters);
            }
        }
    }

    /// <summary>
    /// Replaces every main value by its logarithm to base 2.
    /// </summary>
    public class MatrixLog2 : IMatrixProcessing {
        public string Name => "Log2";
        public string Heading => "Basic";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData mdata, ref string errString) => new Parameters();

        public void ProcessData(IMatrixData mdata, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            for (int i = 0; i < mdata.Values.RowCount; i++) {
                for (int j = 0; j < mdata.Values.ColumnCount; j++) {
                    mdata.Values[i, j] = (float) Math.Log(mdata.Values[i, j], 2);
                }
            }
        }
    }

    /// <summary>
    /// Writes the main columns followed by the text columns as a tab-separated file.
    /// </summary>
    public class MatrixExportTab : IMatrixExport {
        public string Name => "Tab-separated export";
        public string Heading => "Export";
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData mdata, ref string errString) => new Parameters(new FileParam("File"));

        public void Export(Parameters param, IMatrixData mdata, ProcessInfo processInfo) {
            ExportFile.Write(param, processInfo, writer => {
                writer.WriteLine(string.Join("\t", mdata.ColumnNames.Concat(mdata.StringColumnNames)));
                for (int i = 0; i < mdata.RowCount; i++) {
                    IEnumerable<string> values = Enumerable.Range(0, mdata.Values.ColumnCount)
                        .Select(j => mdata.Values[i, j].ToString(CultureInfo.InvariantCulture));
                    writer.WriteLine(string.Join("\t", values.Concat(mdata.StringColumns.Select(c => c[i]))));
                }
            });
        }
    }

    /// <summary>
    /// The mean of each main column, leaving out values that are not numbers.
    /// </summary>
    [Serializable]
    public class ColumnMeans : IAnalysisResult {
        public string[] Names { get; set; }
        public double[] Means { get; set; }
    }

    public class MatrixColumnMeans : IMatrixAnalysis {
        public string Name => "Column means";
        public string Heading => "Analysis";
        public Bitmap2 DisplayImage => null;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData mdata, ref string errString) => new Parameters();

        public IAnalysisResult AnalyzeData(IMatrixData mdata, Parameters param, ProcessInfo processInfo) {
            return new ColumnMeans {
                Names = mdata.ColumnNames.ToArray(),
                Means = Enumerable.Range(0, mdata.Values.ColumnCount).Select(j => Enumerable.Range(0, mdata.Values.RowCount)
                    .Select(i => (double) mdata.Values[i, j]).Where(x => !double.IsNaN(x)).DefaultIfEmpty(double.NaN).Average()).ToArray()
            };
        }
    }
}
