/*
 * Checks workflow steps that take or make extra data sets: merge with a matrix, joining several
 * matrices, visualization, data made from an analysis result, and pasted matrices. Each test loads
 * matrices with LoadMatrix, adds a step to a PerseusWorkflowModel and runs it with Run, expecting
 * no messages on success. New results are found by passing NewData a snapshot of the repository
 * keys taken before the step. The asserts then follow the node and edge lists to check where the
 * new data hangs. They also check that the inputs, the ids and the repository stay as they were.
 */
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Workflow;
using PluginStandIns;
using Xunit;
using static PerseusLibS.Tests.Flows;

namespace PerseusLibS.Tests
{
    public class MatrixMultiTests
    {
        /// <summary>
        /// Reads the main values of row i across all columns.
        /// </summary>
        private static float[] Row(MatrixData m, int i)
        {
            return Enumerable.Range(0, m.Values.ColumnCount).Select(j => m.Values[i, j]).ToArray();
        }

        [Fact]
        public void MergeWithMatrixAddsMatchedValuesToACopyAndHangsUnderTheInputs()
        {
            var wm = new PerseusWorkflowModel();
            MatrixData a = LoadMatrix(wm, "Id\tx\nk1\t1\nk2\t2\n");
            MatrixData b = LoadMatrix(wm, "Key\ty\tz\nk2\t5\t6\nk3\t7\t8\n");
            IMergeWithMatrix merge = PerseusConstants.CreateMergeWithMatrix("Matrix merge by key", DataType.Matrix);
            var before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddMergeWithMatrix(a, b, merge, new Parameters(), DataType.Matrix);
            Assert.Empty(Run(wm));
            // The merge adds exactly one data set to the repository.
            var result = (MatrixData) NewData(wm, before).Single();
            Assert.Equal(new[] {"y", "z"}, result.NumericColumnNames);
            // Row k1 has no match in b and gets NaN. Row k2 takes y = 5 from b.
            Assert.Equal(new[] {double.NaN, 5}, result.NumericColumns[0]);
            // The input a gains no numeric columns, so the merge wrote into a copy.
            Assert.Equal(0, a.NumericColumnCount);
            MergeWithMatrixNode mergeNode = wm.nodes.OfType<MergeWithMatrixNode>().Single();
            DataNode resultNode = wm.GetDataNode(result.Id, DataType.Matrix);
            Assert.Same(resultNode, mergeNode.outputEdges[0].Single().ToNode);
            // Known fault: the input data nodes did not list the merge edges among their outputs.
            wm.Relayout();
            Assert.Contains(mergeNode, wm.nodes);
            Assert.Contains(resultNode, wm.nodes);
            wm.Select(wm.GetDataNode(b.Id, DataType.Matrix));
            wm.CompleteSetectionDownstream();
            Assert.Contains(resultNode, wm.selectedNodes);
            // A merge the plug-in refuses reports the error and takes its node and edges out again.
            MatrixData noKey = LoadMatrix(wm, "y\n1\n");
            wm.AddMergeWithMatrix(a, noKey, merge, new Parameters(), DataType.Matrix);
            Assert.Equal(new[] {"Both matrices need a text column as key."}, Run(wm));
            // The refused merge leaves only the first merge node. noKey has no output edge, and a
            // keeps only the edge to the first merge.
            Assert.Single(wm.nodes.OfType<MergeWithMatrixNode>());
            Assert.Empty(wm.GetDataNode(noKey.Id, DataType.Matrix).outputEdges[0]);
            Assert.Single(wm.GetDataNode(a.Id, DataType.Matrix).outputEdges[0]);
        }

        [Fact]
        public void ARerunRefillsTheMergeResultUnderItsIdSoTheStepBelowRunsAgain()
        {
            var wm = new PerseusWorkflowModel();
            MatrixData a = LoadMatrix(wm, "Id\tx\nk1\t1\nk2\t2\n");
            MatrixData b = LoadMatrix(wm, "Key\ty\nk2\t5\n");
            var before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddMergeWithMatrix(a, b, PerseusConstants.CreateMergeWithMatrix("Matrix merge by key", DataType.Matrix), new Parameters(), DataType.Matrix);
            Assert.Empty(Run(wm));
            wm.AddProcessing((MatrixData) NewData(wm, before).Single(), PerseusConstants.CreateProcessing("Log2", DataType.Matrix), new Parameters(), DataType.Matrix);
            Assert.Empty(Run(wm));
            int[] ids = wm.dataRepository.Keys.OrderBy(i => i).ToArray();
            // Every node is selected so that InvalidateResults covers the whole workflow.
            foreach (WorkflowNode node in wm.nodes)
            {
                wm.Select(node);
            }
            // Any reported error throws and fails the test.
            wm.InvalidateResults(e => throw new System.Exception(e), null);
            Assert.Empty(Run(wm));
            // A rerun refills the existing ids rather than adding new ones, both in the repository
            // and among the data nodes.
            Assert.Equal(ids, wm.dataRepository.Keys.OrderBy(i => i));
            Assert.Equal(ids, wm.nodes.OfType<DataNode>().Select(n => n.id).OrderBy(i => i));
            // In ascending id order, ids[3] follows a, b and the merge result, and is the Log2
            // output. Column x held 1 and 2, and log2 gives 0 and 1.
            Assert.Equal(new[] {0f, 1}, Enumerable.Range(0, 2).Select(i => ((MatrixData) wm.dataRepository[ids[3]]).Values[i, 0]));
        }

        [Fact]
        public void MultiProcessingJoinsCopiesOfTheInputsIntoANewMatrix()
        {
            var wm = new PerseusWorkflowModel();
            MatrixData a = LoadMatrix(wm, "x\ty\tz\n1\t2\t3\n");
            MatrixData b = LoadMatrix(wm, "y\tx\n5\t6\n7\t8\n");
            var before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddMultiProcessing(wm.GetMultiProcessingData(new[] {a.Name, b.Name}, DataType.Matrix),
                PerseusConstants.CreateMultiProcessing("Matrix join by column names", DataType.Matrix), new Parameters());
            Assert.Empty(Run(wm));
            var result = (MatrixData) NewData(wm, before).Single();
            // Only the columns named in both inputs remain, in a's order. a gives the row (1, 2),
            // and b's rows y = 5, x = 6 and y = 7, x = 8 become (6, 5) and (8, 7).
            Assert.Equal(new[] {"x", "y"}, result.ColumnNames);
            Assert.Equal(new[] {new[] {1f, 2}, new[] {6f, 5}, new[] {8f, 7}}, Enumerable.Range(0, 3).Select(i => Row(result, i)));
            Assert.Same(wm.GetDataNode(result.Id, DataType.Matrix),
                wm.nodes.OfType<MultiProcessingNode>().Single().outputEdges[0].Single().ToNode);
            // a still has its three columns, so the join worked on copies.
            Assert.Equal(new[] {"x", "y", "z"}, a.ColumnNames);
            Assert.Equal(3, a.Values.ColumnCount);
        }

        [Fact]
        public void VisualizationKeepsItsOwnIdAndLeavesTheRepositoryAlone()
        {
            var wm = new PerseusWorkflowModel();
            MatrixData a = LoadMatrix(wm, "x\ty\n1\t2\n2\t4\n3\t6\n");
            MatrixData b = LoadMatrix(wm, "y\tx\n1\t3\n2\t2\n3\t1\n");
            // The serial is set so that the visualization data takes the same id as a, as checked
            // below, to show that the shared id does not disturb the repository.
            VisualizationData.serial = a.Id - 1;
            var parameters = new Parameters(new StringParam("First column", "x"), new StringParam("Second column", "y"));
            wm.AddVisualization(wm.GetVisualizationData(new[] {a.Name, b.Name}),
                PerseusConstants.CreateVisualization("Matrix column pair summary"), parameters);
            Assert.Empty(Run(wm));
            var node = (VisualizationDataNode) wm.nodes.OfType<VisualizationActivityNode>().Single().outputEdges[0].Single().ToNode;
            Assert.Equal(a.Id, node.data.Id);
            // In a, y = 2x, which gives correlation 1. In b, x = 4 - y, which gives -1. Rounding
            // to 9 digits absorbs floating-point error.
            Assert.Equal(new[] {1.0, -1.0}, ((ColumnPairSummary) node.data.Result).Correlations.Select(c => System.Math.Round(c, 9)));
            Assert.Equal(new InternalData[] {a, b}, wm.GetVisualizationData(new[] {a.Name, b.Name}));
            // The visualization data is not stored in the repository, which still holds only a and
            // b.
            Assert.Equal(2, wm.dataRepository.Count);
            // Abort stops only running steps; invalidating, rerunning and removing the visualization leave the
            // matrix with its id alone.
            wm.Abort();
            // Six nodes remain: two loads, two data nodes, the visualization step and its data
            // node.
            Assert.Equal(6, wm.nodes.Count);
            wm.Select(node);
            wm.Select(node.inputEdges[0].FromNode);
            wm.InvalidateResults(e => throw new System.Exception(e), null);
            Assert.Empty(Run(wm));
            wm.selectedNodes.Clear();
            wm.Select(node);
            // The confirmation callback always answers yes, so removal goes ahead without asking.
            wm.RemoveSelectedNodes(e => throw new System.Exception(e), q => true);
            Assert.Equal(new[] {a.Id, b.Id}, wm.dataRepository.Keys.OrderBy(i => i));
        }

        [Fact]
        public void DataFromAnalysisHangsUnderTheAnalysisOutputAndIsSelected()
        {
            var wm = new PerseusWorkflowModel();
            MatrixData a = LoadMatrix(wm, "x\n1\n3\n");
            wm.AddAnalysis(a.Id, PerseusConstants.CreateAnalysis("Column means", DataType.Matrix), new Parameters(), DataType.Matrix);
            var results = new List<IAnalysisResult>();
            // Passing a list to Run collects the analysis results produced by the step.
            Assert.Empty(Run(wm, results));
            var data = new VisualizationData(results.Single());
            DataNode inNode = wm.GetDataNode(a.Id, DataType.Matrix);
            wm.AddDataFromAnalysis(data, inNode, 0);
            // The new node is found in the input data node's second list of output edges.
            var node = (VisualizationDataNode) inNode.outputEdges[1].Single().ToNode;
            Assert.Same(data, node.data);
            // Adding the data selects its node and only that node.
            Assert.Equal(new DataNode[] {node}, wm.GetSelectedDataNodes());
            Assert.Contains(node, wm.nodes);
            // Dropping intermediate data passes over the data node made from the analysis.
            wm.AddProcessing(a, PerseusConstants.CreateProcessing("Log2", DataType.Matrix), new Parameters(), DataType.Matrix);
            wm.DropResults = true;
            Assert.Empty(Run(wm));
            // With DropResults on, a's data is dropped after the run even though the node made
            // from the analysis hangs under it.
            Assert.DoesNotContain(a.Id, wm.dataRepository.Keys);
        }

        [Fact]
        public void PasteReadsTheChosenColumnsOfTheRowsThatPassTheFilter()
        {
            var wm = new PerseusWorkflowModel();
            // Row r3 has empty Cat and Multi fields, which must read as an empty category list and
            // an empty number list.
            const string text = "Id\tA\tB\tCat\tMulti\nr1\t1\t10\tu;v\t1;2\nr2\t3\t30\tw\t3\nr3\t5\t50\t\t\n";
            var par = new PerseusPasteMatrixParam("Matrix", text);
            // After the first entry, the value gives column indices for each part in turn: A (1)
            // as main values, B (2) as numeric, Cat (3) as category, Id (0) as text and Multi (4)
            // as multi-numeric. The asserts below confirm each one.
            par.Value = new[] {par.Value[0], "1", "2", "3", "0", "4"};
            // Setting StringValue on a fresh parameter must rebuild the same Value.
            Assert.Equal(par.Value, new PerseusPasteMatrixParam("Matrix", text) {StringValue = par.StringValue}.Value);
            // A filter on the first main column with "> 2" keeps A = 3 and 5, which are rows r2
            // and r3.
            var filter = new Parameters(new SingleChoiceParam("Column", 0), new StringParam("Relation", "> 2"));
            par.FilterParameterValues = new List<Parameters[]> {new[] {filter}, null};
            MatrixData data = wm.Paste(s => { }, i => { }, par, text);
            Assert.Equal(new[] {"A"}, data.ColumnNames);
            Assert.Equal(new[] {3f, 5}, new[] {data.Values[0, 0], data.Values[1, 0]});
            Assert.Equal(new[] {30.0, 50}, data.NumericColumns[0]);
            Assert.Equal(new[] {new[] {"w"}, new string[0]}, data.GetCategoryColumnAt(0));
            Assert.Equal(new[] {"r2", "r3"}, data.StringColumns[0]);
            Assert.Equal(new[] {new[] {3.0}, new double[0]}, data.MultiNumericColumns[0]);
            LoadNode load = wm.nodes.OfType<LoadNode>().Single();
            // The load node made by Paste is already done and leads to the new data node.
            Assert.Equal(ActivityNodeStatus.Done, load.status);
            Assert.Same(wm.GetDataNode(data.Id, DataType.Matrix), load.outputEdges[0].Single().ToNode);
            filter.GetParam<string>("Relation").Value = "about 2";
            // A relation that cannot be read makes Paste return null instead of a matrix.
            Assert.Null(wm.Paste(s => { }, i => { }, par, text));
            // Known fault: comma-separated text was read as one column.
            const string csv = "Id,A\nr1,1\nr2,4\n";
            // Items shows that the comma-separated header is split into two columns.
            var parCsv = new PerseusPasteMatrixParam("Matrix", csv);
            Assert.Equal(new[] {"Id", "A"}, parCsv.Items);
            // Only A as main values and Id as text are chosen. The other parts stay empty and no
            // filters are set.
            parCsv.Value = new[] {parCsv.Value[0], "1", "", "", "0", ""};
            parCsv.FilterParameterValues = new List<Parameters[]> {null, null};
            MatrixData fromCsv = wm.Paste(s => { }, i => { }, parCsv, csv);
            Assert.Equal(new[] {1f, 4}, new[] {fromCsv.Values[0, 0], fromCsv.Values[1, 0]});
            Assert.Equal(new[] {"r1", "r2"}, fromCsv.StringColumns[0]);
            // Rerun, pasted rows cannot be read again: that is reported.
            wm.Select(load);
            wm.Select(load.outputEdges[0].Single().ToNode);
            wm.InvalidateResults(e => { }, null);
            // Pasted rows cannot be read again on a rerun, so Run reports one message that names
            // 'From clipboard'.
            Assert.Contains("'From clipboard'", Assert.Single(Run(wm)));
        }
    }
}
