/*
 * Tests how PerseusWorkflowModel edits a small finished workflow. Build assembles that workflow: a
 * tab-separated load, then Log2, then an export, with a Column means analysis on the first matrix.
 * Describe turns nodes and edges into one sorted string, so whole graphs can be compared across
 * saving, XML export, invalidation and reruns. Edit replaces the selection and routes each editing
 * call's messages and confirmation questions into a log, so the order of refusals can be asserted.
 * Other tests cover WorkflowData ordering and cycle detection, data lookup, selection and
 * relayout, node removal, and cancelling a running step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Serialization;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Persistence;
using PerseusLibS.Workflow;
using PluginStandIns;
using Xunit;

namespace PerseusLibS.Tests;

public class WorkflowEditingTests
{
    /// <summary>
    /// Short alias for the matrix data type used throughout.
    /// </summary>
    private const DataType Mx = DataType.Matrix;

    /// <summary>
    /// load -> d1 (matrix m1, with "Column means") -> log2 -> d2 (matrix m2) -> export, all run.
    /// </summary>
    private static (PerseusWorkflowModel, MatrixData, MatrixData, LoadNode, DataNode, ProcessingNode, DataNode, ExportNode) Build()
    {
        var wm = new PerseusWorkflowModel();
        MatrixData m1 = Flows.LoadMatrix(wm, "A\tB\tName\n1\t2\tx\n4\t8\ty\n");
        // Keys before the first run let NewData find m2, the only data Log2 adds.
        var before = wm.dataRepository.Keys.ToList();
        wm.AddProcessing(m1, PerseusConstants.CreateProcessing("Log2", Mx), new Parameters(), Mx);
        // The analysis is attached by data id to m1 and runs with the Log2 step.
        wm.AddAnalysis(m1.Id, PerseusConstants.CreateAnalysis("Column means", Mx), new Parameters(), Mx);
        Assert.Empty(Flows.Run(wm));
        var m2 = (MatrixData) Flows.NewData(wm, before).Single();
        // The export can only be added once m2 exists, so it gets a second Run of its own.
        wm.AddExport(m2, PerseusConstants.CreateExport("Tab-separated export", Mx), new Parameters(new FileParam("File", Path.GetTempFileName())));
        Assert.Empty(Flows.Run(wm));
        // Each Node<T> lookup relies on there being exactly one node of that type at this point.
        return (wm, m1, m2, Node<LoadNode>(wm), wm.GetDataNode(m1.Id, Mx), Node<ProcessingNode>(wm), wm.GetDataNode(m2.Id, Mx), Node<ExportNode>(wm));
    }

    /// <summary>
    /// Each node (type, name, position, data type, status) and edge (ends, indices, data type, linked by both ends), sorted.
    /// </summary>
    private static string Describe(IEnumerable<WorkflowNode> nodes, IEnumerable<WorkflowEdge> edges)
    {
        // Every node passed must be an ActivityNode or a DataNode; any other node makes the cast
        // throw.
        return string.Join("\n", nodes.Select(n => $"{n.GetType().Name} {n.Name} {n.X} {n.Y} {n.DataType} " +
                                                   ((n as ActivityNode)?.status.ToString() ?? ((DataNode) n).status.ToString()))
            .Concat(edges.Select(e => $"{e.FromNode.Name}.{e.FromOutputIndex}>{e.ToNode.Name}.{e.ToInputIndex} {e.DataType} " +
                                      (e.FromNode.outputEdges[e.FromOutputIndex].Contains(e) && e.ToNode.inputEdges[e.ToInputIndex] == e)))
            .OrderBy(s => s));
    }

    /// <summary>
    /// Single throws when there are no nodes or several nodes of that type.
    /// </summary>
    private static T Node<T>(PerseusWorkflowModel wm) where T : WorkflowNode => wm.nodes.OfType<T>().Single();

    private static string Names(params WorkflowNode[] nodes) => string.Join(",", nodes.Select(n => n.Name).OrderBy(s => s));

    /// <summary>
    /// Calls an editing call with only the given nodes selected; its messages and questions ("?", given the answer) go to log.
    /// </summary>
    private static void Edit(PerseusWorkflowModel wm, List<string> log, Action<Action<string>, Func<string, bool>> call,
        bool answer, params WorkflowNode[] selection)
    {
        // Clearing first keeps an earlier selection from leaking into this call.
        wm.selectedNodes.Clear();
        foreach (WorkflowNode node in selection)
        {
            wm.Select(node);
        }
        // Plain messages go straight into the log; each question is logged with a leading "?" and
        // answered with answer.
        call(log.Add, q => { log.Add("?" + q); return answer; });
    }

    [Fact]
    public void SessionReadsBackAndOtherFilesAreRefused()
    {
        var (wm, m1, m2, _, _, _, _, _) = Build();
        // The assembly version goes into the expected version-mismatch message.
        string file = Path.GetTempFileName(), version = typeof(PerseusWorkflowModel).Assembly.GetName().Version.ToString();
        var msgs = new List<string>();
        wm.SaveSession(file, msgs.Add);
        PerseusWorkflowModel read = PerseusWorkflowModel.ReadSession(file, msgs.Add);
        Assert.Equal(Describe(wm.nodes, wm.edges), Describe(read.nodes, read.edges));
        // read.dataRepository holds separately read data, checked here for equality with the
        // originals.
        Assert.True(m1.Equals((IData) read.dataRepository[m1.Id]) && m2.Equals((IData) read.dataRepository[m2.Id]));
        Assert.Equal("Column means", read.GetDataNode(m1.Id, Mx).analysisInfos.Single().name);
        // The analysis results themselves come back, not just the analysis entry.
        Assert.Equal(((ColumnMeans) wm.GetAnalysisResults(m1.Id)[0]).Means, ((ColumnMeans) read.GetAnalysisResults(m1.Id)[0]).Means);
        Assert.NotNull(read.settings);
        // Three bad files: plain text (v null), a file holding only the current version string,
        // and one holding an older version.
        foreach (string v in new[] {null, version, "0.0"})
        {
            string f = Flows.TempFile("no session");
            if (v != null)
            {
                using (FileStream fs = File.Create(f)) new BinaryFormatter().Serialize(fs, v);
            }
            Assert.Null(PerseusWorkflowModel.ReadSession(f, msgs.Add));
        }
        // The messages appear in the order of the three files: plain text, current version only,
        // then old version with both versions named.
        Assert.Equal(new[] {"Failed to read session!", "Failed to read session.",
            "Failed to read session potentially due to version mismatch:\n0.0 Saved\n" + version + " Current"}, msgs);
    }

    [Fact]
    public void WorkflowExportWritesTheDoneStepsAsXmlThatReadsBack()
    {
        var (wm, _, m2, _, _, _, d2, _) = Build();
        // This Log2 on m2 is added but not run, so its processing node stays pending.
        wm.AddProcessing(m2, PerseusConstants.CreateProcessing("Log2", Mx), new Parameters(), Mx);
        // The newest output edge of d2 leads to that pending step.
        WorkflowEdge pendingEdge = d2.outputEdges[0].Last();
        // Pending steps are left out of the expected graph because the export writes only done
        // steps.
        string expected = Describe(wm.nodes.Where(n => n != pendingEdge.ToNode), wm.edges.Where(e => e != pendingEdge));
        string file = Path.GetTempFileName();
        wm.WorkflowExport(file);
        // Exporting leaves the pending edge wired into the model.
        Assert.Same(pendingEdge, pendingEdge.ToNode.inputEdges[0]);
        var read = new PerseusWorkflowModel();
        using (FileStream fs = File.OpenRead(file))
        {
            // SetData rebuilds the nodes and edges from the deserialized WorkflowData.
            read.SetData((WorkflowData) new XmlSerializer(typeof(WorkflowData)).Deserialize(fs));
        }
        Assert.Equal(expected, Describe(read.nodes, read.edges));
        // Rerun without parameters, the read steps are taken out as those of the Add... calls are.
        Edit(read, new List<string>(), (err, confirm) => read.InvalidateResults(err, null), false, read.nodes.ToArray());
        Assert.Empty(Flows.Run(read));
        Assert.DoesNotContain(read.nodes, n => n is LoadNode);
    }

    [Fact]
    public void WorkflowDataGivesTheStepsInOrderAndRefusesACycle()
    {
        var (wm, m1, m2, _, _, log2, d2, _) = Build();
        // Built straight from the model's edges and nodes, with 0 and 0 as the last two arguments.
        IWorkflow w = new WorkflowData(wm.edges, wm.nodes, 0, 0);
        // Each unit is shown as its input data, its activity and its output data, joined by ">".
        string Units() => string.Join(" ", w.ComputationUnits().Select(u => Names(u.Item1) + ">" + u.Item2.Name + ">" + Names(u.Item3)));
        // Load has no input and gives m1, Log2 turns m1 into m2, and the export takes m2 and gives
        // nothing; the analysis is not a unit.
        Assert.Equal($">Tab-separated matrix>{m1.Name} {m1.Name}>Log2>{m2.Name} {m2.Name}>Tab-separated export>", Units());
        // The five nodes are load, d1, Log2, d2 and the export.
        Assert.Equal(5, w.TopologicalSorting().Count());
        Assert.True(w.RemoveNode(w.Single(n => n is ExportNode)));
        // Removing the export node already took its incoming edge, so removing that edge again
        // returns false.
        Assert.False(w.RemoveEdge(wm.edges.Single(e => e.ToNode is ExportNode)));
        // Four nodes and three edges remain.
        Assert.Equal((4, 3), (w.Count(), w.Edges.Count()));
        Assert.Equal($">Tab-separated matrix>{m1.Name} {m1.Name}>Log2>{m2.Name}", Units());
        // Taking out the step in the middle leaves the data node below it as a start.
        w = new WorkflowData(wm.edges, wm.nodes, 0, 0);
        Assert.True(w.RemoveNode(log2));
        // Four of the five nodes remain to be sorted after Log2 is removed.
        Assert.Equal(4, w.TopologicalSorting().Count());

        // A back edge from d2 into Log2's second input closes the loop Log2 to d2 to Log2.
        var back = new WorkflowEdge {FromNode = d2, ToNode = log2, ToInputIndex = 1};
        d2.AddEdgeToOutput(back, 0);
        log2.SetEdgeToInput(back, 1);
        // The edge is registered at both ends and in the model, as a normal edge would be.
        wm.Add(back);
        // Sorting a graph with a cycle throws ArgumentException.
        Assert.Throws<ArgumentException>(() => new WorkflowData(wm.edges, wm.nodes, 0, 0).TopologicalSorting());
    }

    [Fact]
    public void EditingFindsDataSelectsAndRelayouts()
    {
        var (wm, m1, m2, load, d1, log2, d2, export) = Build();
        m1.Description = "one";
        // A differing description gives "", and the alt name comes back null while the nodes share
        // none.
        Assert.Equal((null, ""), (wm.GetCommonAltName(new[] {d1, d2}), wm.GetCommonDescription(new[] {d1, d2})));
        m1.AltName = m2.AltName = "alt";
        m2.Description = "two";
        // A shared alt name comes back as is, while differing descriptions give ""; a single node
        // gives its own description.
        Assert.Equal(("alt", "", "two"), (wm.GetCommonAltName(new[] {d1, d2}), wm.GetCommonDescription(new[] {d1, d2}), wm.GetCommonDescription(new[] {d2})));
        Assert.True(wm.GetMatrixData(m2.Name) == m2 && wm.GetMatrixData("none") == null);
        // Results keep the order of the names, with null for an unknown name.
        Assert.Equal(new int?[] {m2.Id, m1.Id, null}, wm.GetMultiProcessingData(new[] {m2.Name, m1.Name, "none"}, Mx).Select(d => d?.Id));
        // A known name asked for under the wrong data type gives null.
        Assert.Equal(new int?[] {null}, wm.GetMultiProcessingData(new[] {m1.Name}, DataType.Network).Select(d => d?.Id));
        // The same name may be asked for twice and gives the same data both times.
        Assert.Equal(new int?[] {m1.Id, m1.Id}, wm.GetVisualizationData(new[] {m1.Name, m1.Name}).Select(d => d?.Id));
        Assert.True(wm.HasDataOfType(Mx) && !wm.HasDataOfType(DataType.Network));

        var events = new List<object>();
        wm.SelectionChanged += (b, i) => events.Add((b, i));
        wm.NodeSizeChanged += events.Add;
        wm.AddAnalysis(m2.Id, PerseusConstants.CreateAnalysis("Column means", Mx), new Parameters(), Mx);
        wm.SelectFromData(m2.Id, Mx, 3);
        // The recorded events are d2 from NodeSizeChanged, then SelectionChanged with false and 3.
        Assert.Equal(new object[] {d2, (false, 3)}, events);
        Assert.Equal(new WorkflowNode[] {d2}, wm.selectedNodes);
        // Completing upstream from d2 adds Log2, d1 and the load node.
        wm.CompleteSelectionUpstream();
        Assert.Equal(Names(d1, d2), Names(wm.GetSelectedDataNodes(Mx)));
        Assert.Equal(Names(d1, d2), Names(wm.GetSelectedDataNodes()));
        Assert.Empty(wm.GetSelectedDataNodes(DataType.Network));
        Assert.Equal(Names(load, log2), Names(wm.GetSelectedActivityNodes()));
        wm.SelectFromData(m1.Id, Mx, 0);
        // Completing downstream from d1 adds Log2, d2 and the export.
        wm.CompleteSetectionDownstream();
        Assert.Equal(Names(d1, log2, d2, export), Names(wm.selectedNodes.ToArray()));

        foreach (WorkflowNode node in wm.nodes)
        {
            node.X = node.Y = 0;
        }
        // Relayout runs after every position is set to zero.
        wm.Relayout();
        // Nodes stack in one column at X 30: each data node sits 38 below its activity and each
        // activity 57 below its data (30, 68, 125, 163, 220).
        Assert.Equal("30 30,30 68,30 125,30 163,30 220", string.Join(",", new WorkflowNode[] {load, d1, log2, d2, export}.Select(n => n.X + " " + n.Y)));
        // Relayout neither adds nor removes nodes.
        Assert.Equal(5, wm.nodes.Count);
    }

    [Fact]
    public void RemoveSelectedNodesRefusesThenRemovesAnAnalysisOrNodes()
    {
        var (wm, m1, m2, load, d1, log2, d2, export) = Build();
        var log = new List<string>();
        void Remove(bool answer, params WorkflowNode[] selection) => Edit(wm, log, wm.RemoveSelectedNodes, answer, selection);
        // This hangs a new data node under d1's analysis 0.
        wm.AddDataFromAnalysis(new MatrixData(), d1, 0);
        DataNode fromAnalysis = d1.AnalysisResults(0).Single();
        // Component 1 selects d1's analysis rather than the node, and that analysis has the new
        // data node below it, so removal is refused.
        d1.selectedComponent = 1;
        Remove(false, d1);
        // Log2 alone has unselected nodes both above and below it.
        Remove(false, log2);
        export.status = ActivityNodeStatus.Running;
        Remove(false, export);
        export.status = ActivityNodeStatus.Done;
        // The done export gets the question, and the answer no leaves it in place.
        Remove(false, export);
        Assert.Equal(new[]
        {
            "Cannot remove the selected data analysis because it has downstream elements. Please remove them first.",
            "Cannot delete selected nodes. There are unselected nodes upstream and downstream from selected nodes.",
            "Cannot delete selected nodes. At least one activity is running.", "?Are you sure that you want to remove the selected nodes?"
        }, log);
        // The five built nodes plus the analysis data node are still all there.
        Assert.Equal(6, wm.nodes.Count);

        var removed = new List<object>();
        wm.DataRemoved += (s, e) => removed.Add(e);
        wm.AnalysisRemoved += (s, e) => removed.Add(e);
        // Removing the analysis data node raises DataRemoved with its type and id.
        Remove(true, fromAnalysis);
        // With component 1 still selected, this removes d1's analysis, raising AnalysisRemoved
        // with the data id and analysis index 0.
        Remove(true, d1);
        // An analysis that has not run yet has no result to remove.
        wm.AddAnalysis(m2.Id, PerseusConstants.CreateAnalysis("Column means", Mx), new Parameters(), Mx);
        d2.selectedComponent = 1;
        Remove(true, d2);
        // Removing d2 with its export raises DataRemoved for m2.
        Remove(true, d2, export);
        Assert.Equal(new object[] {(Mx, fromAnalysis.id), (Mx, m1.Id, 0), (Mx, m2.Id, 0), (Mx, m2.Id)}, removed);
        Assert.True(d1.analysisInfos.Count == 0 && wm.GetAnalysisResults(m1.Id).Count == 0 && !wm.dataRepository.ContainsKey(m2.Id));
        Assert.Equal(Names(load, d1, log2), Names(wm.nodes.ToArray()));
        // Only load to d1 and d1 to Log2 remain, and the selection is emptied.
        Assert.True(wm.edges.Count == 2 && log2.outputEdges[0].Count == 0 && wm.selectedNodes.Count == 0);
        // A step not yet run that is left below a removed data node has nothing to run on.
        wm.AddProcessing(m1, PerseusConstants.CreateProcessing("Log2", Mx), new Parameters(), Mx);
        Remove(true, load, d1);
        Assert.Empty(Flows.Run(wm));
        Assert.Equal(ActivityNodeStatus.NotStarted, wm.nodes.OfType<ProcessingNode>().Single(p => p != log2).status);
    }

    [Fact]
    public void InvalidateResultsRefusesThenResetsForARerun()
    {
        var (wm, m1, m2, _, d1, log2, d2, export) = Build();
        // This snapshot shows that refused or declined calls change nothing.
        string before = Describe(wm.nodes, wm.edges);
        var log = new List<string>();
        void Invalidate(params WorkflowNode[] selection) => Edit(wm, log, wm.InvalidateResults, false, selection);
        // An empty selection is refused first.
        Invalidate();
        Invalidate(d1);
        export.status = ActivityNodeStatus.Running;
        Invalidate(export);
        export.status = ActivityNodeStatus.Done;
        // d2 is selected without Log2, its parent, so this is refused.
        Invalidate(d2, export);
        // A closed selection gets the question, and the answer no cancels it.
        Invalidate(log2, d2, export);
        Assert.Equal(new[]
        {
            "Please select some rows.", "Cannot remove selected results. There are unselected nodes downstream from selected nodes.",
            "Cannot delete selected results. At least one activity is running.", "There are data nodes with unselected parents.",
            "?Are you sure that you want to remove the selected results?"
        }, log);
        Assert.Equal(before, Describe(wm.nodes, wm.edges));

        // With null as the second argument, this invalidates every node without taking any answer.
        Edit(wm, log, (err, confirm) => wm.InvalidateResults(err, null), false, wm.nodes.ToArray());
        Assert.DoesNotContain("Done", Describe(wm.nodes, wm.edges));
        // Every data item and m1's analysis result are gone.
        Assert.True(wm.dataRepository.Count == 0 && !wm.ContainsAnalysisResult(m1.Id));
        Assert.Empty(Flows.Run(wm));
        // The rerun restores the same graph, equal data and one analysis result.
        Assert.Equal(before, Describe(wm.nodes, wm.edges));
        Assert.True(m2.Equals((IData) wm.dataRepository[m2.Id]) && wm.GetAnalysisResults(m1.Id).Count == 1);
    }

    [Fact]
    public void CancelSelectedActivityRefusesThenStopsARunningStep()
    {
        var wm = new PerseusWorkflowModel();
        MatrixData m1 = Flows.LoadMatrix(wm, "A\n2\n");
        DataNode d1 = wm.GetDataNode(m1.Id, Mx);
        LoadNode load = Node<LoadNode>(wm);
        var log = new List<string>();
        var runErrors = new List<string>();
        void Cancel(bool answer, params WorkflowNode[] selection) => Edit(wm, log, wm.CancelSelectedActivity, answer, selection);
        // Runs the workflow on its own thread so the test can cancel while the step works.
        ProcessingNode StartSlow(out Thread run)
        {
            wm.AddProcessing(m1, PerseusConstants.CreateProcessing("Editing slow negation", Mx), new Parameters(), Mx);
            ProcessingNode slow = Node<ProcessingNode>(wm);
            run = new Thread(() => runErrors.AddRange(Flows.Run(wm)));
            run.Start();
            // The step is Running before it makes the processInfo that the assertions read.
            Assert.True(SpinWait.SpinUntil(() => slow.status == ActivityNodeStatus.Running && slow.processInfo != null, 5000));
            return slow;
        }

        // Two selected nodes are refused before the node type is checked.
        Cancel(true, load, d1);
        Cancel(true, d1);
        Cancel(true, load);
        ProcessingNode running = StartSlow(out Thread runThread);
        // The answer no leaves the running step in place.
        Cancel(false, running);
        Assert.Contains(running, wm.nodes);
        Cancel(true, running);
        // Once cancelled, the run thread ends within five seconds.
        Assert.True(runThread.Join(5000));
        string one = "Please select exactly one activity node.", stop = "?Are you sure that you want to stop the selected activity?";
        Assert.Equal(new[] {one, "Please select an activity node.", "The selected activity is not running.", stop, stop}, log);
        // The abort gives no run error and unhooks the step from d1.
        Assert.True(runErrors.Count == 0 && running.processInfo.IsAborted && d1.outputEdges[0].Count == 0);
        // Only the load and d1 are left, the activity ordered first.
        Assert.Equal(new WorkflowNode[] {load, d1}, wm.nodes.OrderBy(n => n is DataNode));
        // The cancelled step added no data.
        Assert.Equal(new[] {m1.Id}, wm.dataRepository.Keys);

        running = StartSlow(out runThread);
        wm.Abort();
        // Abort stops the running step and takes its node out as the cancel did.
        Assert.True(runThread.Join(5000) && running.processInfo.IsAborted && !wm.nodes.Contains(running));
    }
}
