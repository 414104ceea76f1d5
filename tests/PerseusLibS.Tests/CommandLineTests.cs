/*
 * Drives the workflow model end to end and runs the command-line entry point Program.Main on saved
 * sessions. Steps adds a tab-separated upload, a Log2 processing, a tab-separated export and a
 * column-means analysis, running the workflow after each addition. SaveSession stores that chain
 * with its results invalidated, so that Main has to recompute everything from the session file.
 * The tests check data ids, the exported file, analysis results, the -o and -d options, the
 * message for a missing input, and that reading a session moves the shared static id counter past
 * the saved ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Workflow;
using PluginStandIns;
using Xunit;

namespace PerseusLibS.Tests
{
    /// <summary>
    /// Runs alone: a test here sets the shared id counter, and Main writes to the console.
    /// </summary>
    [CollectionDefinition(nameof(CommandLineTests), DisableParallelization = true)]
    [Collection(nameof(CommandLineTests))]
    public class CommandLineTests
    {
        /// <summary>
        /// Only builds a random name; no file is created.
        /// </summary>
        private static string TempPath(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

        /// <summary>
        /// Upload, log2, export to exportFile and column means, each added and run in turn; returns the loaded and
        /// the processed matrix.
        /// </summary>
        private static (MatrixData, MatrixData) Steps(PerseusWorkflowModel wm, string exportFile, List<IAnalysisResult> results = null)
        {
            // A holds 1 and 2, B holds 4 and 16; after Log2 they become 0, 1 and 2, 4.
            MatrixData loaded = Flows.LoadMatrix(wm, "Name\tA\tB\nx\t1\t4\ny\t2\t16\n");
            wm.AddProcessing(loaded, PerseusConstants.CreateProcessing("Log2", DataType.Matrix), new Parameters(), DataType.Matrix);
            Assert.Empty(Flows.Run(wm));
            // The processed matrix is the only data whose id differs from the loaded one.
            var processed = (MatrixData)Flows.NewData(wm, new[] { loaded.Id }).Single();
            wm.AddExport(processed, PerseusConstants.CreateExport("Tab-separated export", DataType.Matrix),
                new Parameters(new FileParam("File", exportFile)));
            Assert.Empty(Flows.Run(wm));
            wm.AddAnalysis(processed.Id, PerseusConstants.CreateAnalysis("Column means", DataType.Matrix), new Parameters(), DataType.Matrix);
            // Only this last run is given the results list, so it collects just the column-means
            // result.
            Assert.Empty(Flows.Run(wm, results));
            return (loaded, processed);
        }

        /// <summary>
        /// Saves the steps as a session with every result invalidated; returns its path and the upload's input file.
        /// </summary>
        private static (string, string) SaveSession(string exportFile)
        {
            var wm = new PerseusWorkflowModel();
            Steps(wm, exportFile);
            foreach (WorkflowNode node in wm.nodes)
            {
                wm.Select(node);
            }
            // Any reported error becomes an exception, so the test fails at that point.
            wm.InvalidateResults(e => throw new Exception(e), null);
            string session = TempPath(".sps");
            wm.SaveSession(session, e => throw new Exception(e));
            // Returns the input path stored in the session's single LoadNode, so callers can
            // rewrite or delete that file.
            return (session, wm.nodes.OfType<LoadNode>().Single().parameters.GetParam<string>("File").Value);
        }

        [Fact]
        public void WorkflowLoadsProcessesExportsAndAnalyses()
        {
            var wm = new PerseusWorkflowModel();
            string export = TempPath(".txt");
            var results = new List<IAnalysisResult>();
            (MatrixData loaded, MatrixData processed) = Steps(wm, export, results);
            // Only two data items exist: the export and the analysis add none.
            Assert.Equal(new[] { loaded.Id, processed.Id }, wm.dataRepository.Keys.OrderBy(i => i));
            Assert.Equal(16f, loaded.Values[1, 1]);
            Assert.Equal(new[] { 1f, 4f }, new[] { processed.Values[1, 0], processed.Values[1, 1] });
            // The exported header puts the main columns before the text column; the values are the
            // Log2 results.
            Assert.Equal(new[] { "A\tB\tName", "0\t2\tx", "1\t4\ty" }, File.ReadAllLines(export));
            // Means of the Log2 columns: (0+1)/2 = 0.5 and (2+4)/2 = 3.
            Assert.Equal(new[] { 0.5, 3 }, ((ColumnMeans)Assert.Single(results)).Means);
            Assert.Same(results[0], Assert.Single(wm.GetAnalysisResults(processed.Id)));
            Assert.All(wm.nodes.OfType<ActivityNode>(), n => Assert.Equal(ActivityNodeStatus.Done, n.status));
            // The first input edge of each data node comes from the activity that made it: the
            // upload or Log2.
            Assert.Equal(new[] { (loaded.Id, "Tab-separated matrix"), (processed.Id, "Log2") },
                wm.nodes.OfType<DataNode>().Select(n => (n.id, n.inputEdges[0].FromNode.Name)).OrderBy(t => t.id));
        }

        [Fact]
        public void MainRerunsSessionAndDropsIntermediateData()
        {
            string export = TempPath(".txt");
            (string session, string input) = SaveSession(export);
            // Replaces the input, so the rerun must read the new values: 4 and 8 become 2 and 3
            // after Log2.
            File.WriteAllText(input, "Name\tA\tB\nx\t4\t8\n");
            // Deleting the export means any content found afterwards was written by the rerun.
            File.Delete(export);
            string output = TempPath(".sps");
            Assert.Equal(1, Program.Main(new[] { session, "-o", output }));
            PerseusWorkflowModel wm = PerseusWorkflowModel.ReadSession(output, s => { });
            MatrixData[] data = wm.dataRepository.Values.Cast<MatrixData>().OrderBy(d => d.Id).ToArray();
            // The rerun refills the session's data nodes, keeping their ids, and adds none.
            Assert.Equal(wm.nodes.OfType<DataNode>().Select(n => n.id).OrderBy(i => i), data.Select(d => d.Id));
            // The loaded row is 4, 8 and the processed row is log2 of it, 2, 3.
            Assert.Equal(new[] { 4f, 8f, 2f, 3f }, new[] { data[0].Values[0, 0], data[0].Values[0, 1], data[1].Values[0, 0], data[1].Values[0, 1] });
            Assert.Equal(new[] { "A\tB\tName", "2\t3\tx" }, File.ReadAllLines(export));
            // With one row, each column mean is just that row's value.
            Assert.Equal(new[] { 2.0, 3 }, ((ColumnMeans)Assert.Single(wm.GetAnalysisResults(data[1].Id))).Means);

            // -d drops the loaded matrix, but keeps the processed one until its own analysis has run.
            string dropped = TempPath(".sps");
            Assert.Equal(1, Program.Main(new[] { session, "-o", dropped, "-d" }));
            wm = PerseusWorkflowModel.ReadSession(dropped, s => { });
            // Only the processed matrix survives -d.
            Assert.Equal(new[] { data[1].Id }, wm.dataRepository.Keys);
            Assert.Equal(new[] { 2.0, 3 }, ((ColumnMeans)Assert.Single(wm.GetAnalysisResults(data[1].Id))).Means);
        }

        [Fact]
        public void MainReportsMissingInputAndStillWritesSession()
        {
            (string session, string input) = SaveSession(TempPath(".txt"));
            File.Delete(input);
            string output = TempPath(".sps");
            // RunMain returns Main's exit code together with the console text; the upload's
            // missing-file message is printed.
            Assert.Equal((1, "File " + input + " does not exist." + Environment.NewLine), StartTests.RunMain(session, "-o", output));
            // The failed upload leaves no data, but the session file is still written.
            Assert.Empty(PerseusWorkflowModel.ReadSession(output, s => { }).dataRepository);
        }

        [Fact]
        public void ReadSessionRestoresIdCounter()
        {
            (string session, _) = SaveSession(TempPath(".txt"));
            // Kept so the counter can be restored afterwards; ids taken by later tests must not
            // repeat.
            int serial = PerseusWorkflowModel.serial;
            PerseusWorkflowModel.serial = 0; // as in a program just started
            // With the counter at 0, only ReadSession itself can raise it past the saved ids.
            PerseusWorkflowModel wm = PerseusWorkflowModel.ReadSession(session, s => { });
            int newId = new MatrixData().Id;
            // Takes the larger of the two values so the counter never goes back.
            PerseusWorkflowModel.serial = Math.Max(serial, PerseusWorkflowModel.serial);
            Assert.True(newId > wm.nodes.OfType<DataNode>().Max(n => n.id));
        }
    }
}
