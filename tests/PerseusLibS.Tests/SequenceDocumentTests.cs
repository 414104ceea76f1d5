/*
 * Tests the sequence and document data types, first on their own and then inside a
 * PerseusWorkflowModel. Each workflow test adds an upload, processing, to-matrix or export step
 * and executes it with Flows.Run, which returns its error messages. A snapshot of repository keys
 * taken before each run lets Flows.NewData pick out only the data that run added. The sequence
 * test follows FASTA text through reversing, length counting and export. The document tests check
 * that copies are independent, that text uploads split at '#' headers, that failed exports are
 * reported, and that a matrix summary can be processed, counted and exported.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusLibS.Data;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Workflow;
using Xunit;

namespace PerseusLibS.Tests
{
    public class SequenceDocumentTests
    {
        [Fact]
        public void SequenceEntriesGiveTheirLettersAndFollowExtractColumnsInOrder()
        {
            var data = new SequenceData(1);
            // Each call adds one entry whose sequence, column name and description come in that
            // order, as the name and description assertions below show.
            data.AddSequence("ACGT", "a", "first");
            data.AddSequence("MKV", "b", "second");
            data.AddSequence("WY", "c", "third");
            // Positions count from zero: letter 2 of "ACGT" is 'G' and letter 2 of "MKV" is 'V'.
            Assert.Equal('G', data[0].GetLetterAt(0, 2));
            Assert.Equal('V', data[1].GetLetterAt(0, 2));
            // Indices are kept in the order given, third then first, so names become c, a and the
            // entries' ids, descriptions and sequences follow that order.
            data.ExtractColumns(new[] {2, 0});
            Assert.Equal(new[] {"c", "a"}, data.ColumnNames);
            Assert.Equal(new[] {"third", "first"}, data.ColumnDescriptions);
            Assert.Equal(new[] {"c", "a"}, new[] {data[0].GetIdAt(0), data[1].GetIdAt(0)});
            Assert.Equal(new[] {"WY", "ACGT"}, data[0].GetSequences(false).Concat(data[1].GetSequences(false)));
        }

        [Fact]
        public void SequencesGoThroughUploadProcessingToMatrixAndExport()
        {
            var wm = new PerseusWorkflowModel();
            // The record for p1 has a description and spans two lines; p2 has neither.
            wm.AddUpload(DataType.Sequence, PerseusConstants.CreateUpload("Sequence FASTA upload", DataType.Sequence),
                new Parameters(new FileParam("File", Flows.TempFile(">p1 first protein\nMKV\nLLW\n>p2\nACG\n", ".fasta"))));
            // The load node takes its type from SequenceData, and Run builds the data from that type.
            Assert.Equal(DataType.Sequence, wm.nodes.Single().DataType);
            // An empty error list means every pending step succeeded.
            Assert.Empty(Flows.Run(wm));
            var loaded = (SequenceData)wm.dataRepository.Values.Single();

            // Keys present before the next run let Flows.NewData return only the data that run
            // adds.
            var before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddProcessing(loaded, PerseusConstants.CreateProcessing("Sequence reverse", DataType.Sequence),
                new Parameters(), DataType.Sequence);
            Assert.Empty(Flows.Run(wm));
            var reversed = (SequenceData)Flows.NewData(wm, before).Single();
            // The loaded data still reads "MKVLLW", with its two lines joined, so reversing wrote
            // a new data item instead of changing its input.
            Assert.Equal("MKVLLW", loaded[0].GetSequenceAt(0, false));

            before = new HashSet<int>(wm.dataRepository.Keys);
            string fasta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The to-matrix step and the export both hang on the reversed data and run in the same
            // Run call.
            wm.AddToMatrix(reversed, PerseusConstants.CreateToMatrix("Sequence lengths", DataType.Sequence),
                new Parameters(), DataType.Sequence);
            wm.AddExport(reversed, PerseusConstants.CreateExport("Sequence FASTA export", DataType.Sequence),
                new Parameters(new FileParam("File", fasta)));
            Assert.Empty(Flows.Run(wm));
            // Only the length matrix is new, so the export added nothing to the repository.
            var lengths = (MatrixData)Flows.NewData(wm, before).Single();
            Assert.Equal(new[] {"p1", "p2"}, lengths.StringColumns[0]);
            // The lengths of "MKVLLW" and "ACG" give 6 and 3, one row per record, named by its id.
            Assert.Equal(new[] {6f, 3f}, new[] {lengths.Values[0, 0], lengths.Values[1, 0]});
            // Each record is written as its header line with the description, then the reversed
            // sequence on one line: MKVLLW becomes WLLVKM and ACG becomes GCA.
            Assert.Equal(">p1 first protein\nWLLVKM\n>p2\nGCA\n", File.ReadAllText(fasta));
        }

        [Fact]
        public void DocumentCloneAndCopyKeepTheTextBlocks()
        {
            var doc = new DocumentData(1);
            doc.AddTextBlock("one two", "first", DocumentType.Markdown);
            // A block given only text gets an empty header and the PlainText type, as the copies
            // show.
            doc.AddTextBlock("three");
            foreach (DocumentData copy in new[] {(DocumentData)doc.Clone(), (DocumentData)doc.Copy(9)})
            {
                Assert.Equal(new[] {"one two", "three"}, copy.Text);
                Assert.Equal(new[] {"first", ""}, copy.Header);
                Assert.Equal(new List<DocumentType> {DocumentType.Markdown, DocumentType.PlainText}, copy.Type);
                // The original still has two blocks after each copy gains one, so neither Clone
                // nor Copy shares the block lists.
                copy.AddTextBlock("four");
            }
            Assert.Equal(2, doc.Text.Count);
        }

        [Fact]
        public void DocumentIsUploadedAndExportedAndAFileThatCannotBeWrittenIsReported()
        {
            var wm = new PerseusWorkflowModel();
            wm.AddUpload(DataType.Document, PerseusConstants.CreateUpload("Document text upload", DataType.Document),
                new Parameters(new FileParam("File", Flows.TempFile("intro\n# One\nfirst\nsecond\n#Two\n"))));
            Assert.Empty(Flows.Run(wm));
            var doc = (DocumentData)wm.dataRepository.Values.Single();
            Assert.Equal(new[] {"", "One", "Two"}, doc.Header);
            string text = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The parent folder of this path does not exist, so writing there fails.
            string nowhere = Path.Combine(text + ".missing", "doc.txt");
            wm.AddExport(doc, PerseusConstants.CreateExport("Document text export", DataType.Document),
                new Parameters(new FileParam("File", text)));
            wm.AddExport(doc, PerseusConstants.CreateExport("Document text export", DataType.Document),
                new Parameters(new FileParam("File", nowhere)));
            // An export that throws (no file name) is reported too.
            wm.AddExport(doc, PerseusConstants.CreateExport("Document text export", DataType.Document),
                new Parameters(new FileParam("File", "")));
            List<string> errors = Flows.Run(wm);
            // The missing folder and the empty file name give one error each; the export to a good
            // path gives none.
            Assert.Equal(2, errors.Count);
            Assert.Contains(errors, e => e.Contains(nowhere));
            // Each block is written as its header line and then its text: "" then intro, One then
            // first and second, Two then an empty text, which gives the leading and trailing
            // newlines.
            Assert.Equal("\nintro\nOne\nfirst\nsecond\nTwo\n\n", File.ReadAllText(text));
            // The exports that failed took their nodes out again.
            Assert.Single(wm.nodes.OfType<ExportNode>());
        }

        [Fact]
        public void DocumentHandedBackByAMatrixProcessingIsProcessedCountedAndExported()
        {
            var wm = new PerseusWorkflowModel();
            // Column b has an empty cell in the second row.
            MatrixData matrix = Flows.LoadMatrix(wm, "a\tb\n1\t2\n3\t\n5\t6\n");
            var before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddProcessing(matrix, PerseusConstants.CreateProcessing("Document matrix summary", DataType.Matrix),
                new Parameters(), DataType.Matrix);
            Assert.Empty(Flows.Run(wm));
            // The summary processing may add more than one data item, so the document is picked
            // out by its type.
            var summary = (DocumentData)Flows.NewData(wm, before).Single(d => d.DataType == DataType.Document);

            before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddProcessing(summary, PerseusConstants.CreateProcessing("Document upper case", DataType.Document),
                new Parameters(), DataType.Document);
            Assert.Empty(Flows.Run(wm));
            var upper = (DocumentData)Flows.NewData(wm, before).Single();

            before = new HashSet<int>(wm.dataRepository.Keys);
            string text = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            wm.AddToMatrix(upper, PerseusConstants.CreateToMatrix("Document word count", DataType.Document),
                new Parameters(), DataType.Document);
            wm.AddExport(upper, PerseusConstants.CreateExport("Document text export", DataType.Document),
                new Parameters(new FileParam("File", text)));
            Assert.Empty(Flows.Run(wm));
            var counts = (MatrixData)Flows.NewData(wm, before).Single();
            Assert.Equal(new[] {"A", "B"}, counts.StringColumns[0]);
            // Counts of 3 and 2 follow from column a holding 1, 3 and 5 and column b holding 2 and
            // 6, with the empty cell not counted.
            Assert.Equal(new[] {3f, 2f}, new[] {counts.Values[0, 0], counts.Values[1, 0]});
            // The summary has one block per column: the header is the column name and the text is
            // its values joined by spaces, with headers shown as A and B after upper casing.
            Assert.Equal("A\n1 3 5\nB\n2 6\n", File.ReadAllText(text));
        }
    }
}
