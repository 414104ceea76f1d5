// Stand-ins for the sequence and document plug-ins the program loads (outside code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseLibS.Num.Matrix;
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusApi.Sequence;

namespace PluginStandIns {
    /// <summary>
    /// Reads a FASTA file: each header line "&gt;name description" starts a column, the lines up to the next header
    /// make its sequence.
    /// </summary>
    public class SequenceUploadFasta : ISequenceUpload {
        public string Name => "Sequence FASTA upload";
        public string Heading => "Load";
        public int NumSupplTables => 0;
        public int GetMaxThreads(Parameters parameters) => 1;

        public void LoadData(ISequenceData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo) {
            string file = param.GetParam<string>("File").Value;
            if (!File.Exists(file)) {
                processInfo.ErrString = "File " + file + " does not exist.";
                return;
            }
            string header = null;
            var sequence = new List<string>();
            foreach (string line in File.ReadLines(file).Select(l => l.Trim()).Concat(new[] {">"})) {
                if (!line.StartsWith(">")) {
                    sequence.Add(line);
                    continue;
                }
                if (header != null) {
                    string[] parts = header.Split(new[] {' '}, 2);
                    data.AddSequence(string.Concat(sequence), parts[0], parts.Length > 1 ? parts[1] : "");
                }
                header = line.Substring(1);
                sequence.Clear();
            }
        }
    }

    /// <summary>
    /// Replaces every sequence by its reverse, keeping names and descriptions.
    /// </summary>
    public class SequenceReverse : ISequenceProcessing {
        public string Name => "Sequence reverse";
        public string Heading => "Basic";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(ISequenceData data, ref string errString) => new Parameters();

        public void ProcessData(ISequenceData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo) {
            int n = data.ColumnCount;
            for (int i = 0; i < n; i++) {
                data.AddSequence(new string(data[i].GetSequenceAt(0, false).Reverse().ToArray()), data.ColumnNames[i],
                    data.ColumnDescriptions[i]);
            }
            data.ExtractColumns(Enumerable.Range(n, n).ToArray());
        }
    }

    /// <summary>
    /// Writes every column as FASTA: a header line with name and description, then its sequences.
    /// </summary>
    public class SequenceExportFasta : ISequenceExport {
        public string Name => "Sequence FASTA export";
        public string Heading => "Export";
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(ISequenceData data, ref string errString) => new Parameters(new FileParam("File"));

        public void Export(Parameters param, ISequenceData data, ProcessInfo processInfo) {
            ExportFile.Write(param, processInfo, writer => {
                for (int i = 0; i < data.ColumnCount; i++) {
                    writer.WriteLine((">" + data.ColumnNames[i] + " " + data.ColumnDescriptions[i]).TrimEnd());
                    foreach (string s in data[i].GetSequences(false)) {
                        writer.WriteLine(s);
                    }
                }
            });
        }
    }

    /// <summary>
    /// One row per sequence column: its name as a text column and the length of its first sequence as main value.
    /// </summary>
    public class SequenceLengths : ISequenceToMatrix {
        public string Name => "Sequence lengths";
        public string Heading => "To matrix";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(ISequenceData data, ref string errString) => new Parameters();

        public void ProcessData(ISequenceData inData, IMatrixData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo) {
            var values = new float[inData.ColumnCount, 1];
            for (int i = 0; i < inData.ColumnCount; i++) {
                values[i, 0] = inData[i].GetSequenceAt(0, false).Length;
            }
            outData.Values = new FloatMatrixIndexer(values);
            outData.ColumnNames = new List<string> {"Length"};
            outData.ColumnDescriptions = new List<string> {""};
            outData.AddStringColumn("Name", "", inData.ColumnNames.ToArray());
        }
    }

    /// <summary>
    /// Reads a text file into text blocks: a line starting with "#" starts a block with the rest of the line as its
    /// header, and the lines up to the next such line, joined by line breaks, make its text. Lines before the first
    /// header make a block without one.
    /// </summary>
    public class DocumentUploadText : IDocumentUpload {
        public string Name => "Document text upload";
        public string Heading => "Load";
        public int NumSupplTables => 0;
        public int GetMaxThreads(Parameters parameters) => 1;

        public void LoadData(IDocumentData data, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            string file = param.GetParam<string>("File").Value;
            if (!File.Exists(file)) {
                processInfo.ErrString = "File " + file + " does not exist.";
                return;
            }
            string header = null;
            var text = new List<string>();
            foreach (string line in File.ReadLines(file).Concat(new string[] {null})) {
                if (line != null && !line.StartsWith("#")) {
                    text.Add(line);
                    continue;
                }
                if (header != null || text.Count > 0) {
                    data.AddTextBlock(string.Join("\n", text), header ?? "", DocumentType.PlainText);
                }
                header = line?.Substring(1).Trim();
                text.Clear();
            }
        }
    }

    /// <summary>
    /// Leaves the matrix as it is and hands back a document with one block per main column: the column name as
    /// header and its values, without those that are not numbers, as text.
    /// </summary>
    public class DocumentMatrixSummary : IMatrixProcessing {
        public string Name => "Document matrix summary";
        public string Heading => "Basic";
        public int NumSupplTables => 0;
        public int NumDocuments => 1;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IMatrixData mdata, ref string errString) => new Parameters();

        public void ProcessData(IMatrixData mdata, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            var doc = new PerseusLibS.Data.DocumentData();
            for (int j = 0; j < mdata.Values.ColumnCount; j++) {
                IEnumerable<float> column = Enumerable.Range(0, mdata.Values.RowCount).Select(i => mdata.Values[i, j]);
                doc.AddTextBlock(string.Join(" ", column.Where(x => !float.IsNaN(x))
                    .Select(x => x.ToString(CultureInfo.InvariantCulture))), mdata.ColumnNames[j], DocumentType.PlainText);
            }
            documents = new IDocumentData[] {doc};
        }
    }

    /// <summary>
    /// Upper-cases the text and header of every block.
    /// </summary>
    public class DocumentUpperCase : IDocumentProcessing {
        public string Name => "Document upper case";
        public string Heading => "Basic";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IDocumentData data, ref string errString) => new Parameters();

        public void ProcessData(IDocumentData data, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo) {
            data.Text = data.Text.Select(t => t.ToUpperInvariant()).ToList();
            data.Header = data.Header.Select(h => h.ToUpperInvariant()).ToList();
        }
    }

    /// <summary>
    /// One row per block: its header as a text column and the number of words of its text as main value.
    /// </summary>
    public class DocumentWordCount : IDocumentToMatrix {
        public string Name => "Document word count";
        public string Heading => "To matrix";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IDocumentData data, ref string errString) => new Parameters();

        public void ProcessData(IDocumentData inData, IMatrixData outData, Parameters param,
            ref IMatrixData[] supplTables, ref IDocumentData[] documents, ProcessInfo processInfo) {
            var values = new float[inData.Text.Count, 1];
            for (int i = 0; i < inData.Text.Count; i++) {
                values[i, 0] = inData.Text[i].Split(new char[0], StringSplitOptions.RemoveEmptyEntries).Length;
            }
            outData.Values = new FloatMatrixIndexer(values);
            outData.ColumnNames = new List<string> {"Words"};
            outData.ColumnDescriptions = new List<string> {""};
            outData.AddStringColumn("Header", "", inData.Header.ToArray());
        }
    }

    /// <summary>
    /// Writes every block as its header line followed by its text line.
    /// </summary>
    public class DocumentExportText : IDocumentExport {
        public string Name => "Document text export";
        public string Heading => "Export";
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IDocumentData data, ref string errString) => new Parameters(new FileParam("File"));

        public void Export(Parameters param, IDocumentData data, ProcessInfo processInfo) {
            ExportFile.Write(param, processInfo, writer => {
                for (int i = 0; i < data.Text.Count; i++) {
                    writer.WriteLine(data.Header[i]);
                    writer.WriteLine(data.Text[i]);
                }
            });
        }
    }
}
