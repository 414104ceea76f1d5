/*
 * Checks NetworkData and a network workflow. NetworkData keeps one GUID, Name, Nodes and Edges
 * entry per network in its annotation rows. The tests check that AddNetworks extends those rows,
 * that Clone and Copy rebuild them, that IsConsistent compares them with the networks, and that
 * Equals checks type, rows and networks. Net builds small networks whose node table size can be
 * made to disagree with the node count. Step runs the workflow and returns its one new data set.
 * The last test passes an edge list through upload, conversion to and from a matrix, self-loop
 * removal and export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Network;
using PerseusLibS.Data;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Data.Network;
using PerseusLibS.Workflow;
using Xunit;

namespace PerseusLibS.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// A network of the given number of nodes with one edge from the first to the last node, whose node table has
        /// nodeRows rows.
        /// </summary>
        private static INetworkInfo Net(InternalData data, string name, int nodes, int nodeRows)
        {
            // With nodes = 1 the single edge runs from that node to itself.
            var graph = new NetworkGraph();
            INode[] n = Enumerable.Range(0, nodes).Select(i => graph.AddNode()).ToArray();
            IEdge edge = graph.AddEdge(n[0], n[nodes - 1]);
            var nodeTable = new DataWithAnnotationColumns();
            // The node table gets nodeRows rows, which may differ from the node count so that a
            // network fails its own check.
            nodeTable.AddStringColumn("Node", "", new string[nodeRows]);
            var edgeTable = new DataWithAnnotationColumns();
            edgeTable.AddStringColumn("Source", "", new string[1]);
            // Node i maps to table row i, and the one edge maps to edge-table row 0.
            return data.CreateNetworkInfo(graph, nodeTable, Enumerable.Range(0, nodes).ToDictionary(i => n[i]),
                edgeTable, new Dictionary<IEdge, int> {{edge, 0}}, name);
        }

        private static object[][] Rows(NetworkData data)
        {
            // Joins the string rows and the boxed numeric rows into one array, so that all four
            // rows can be compared at once.
            return data.StringRows.Cast<object[]>().Concat(data.NumericRows.Select(r => r.Cast<object>().ToArray())).ToArray();
        }

        [Fact]
        public void AddNetworksExtendsTheFourRowsAndCloneRebuildsThemOnce()
        {
            var data = new NetworkData(1);
            INetworkInfo a = Net(data, "a", 2, 2), b = Net(data, "b", 3, 3), c = Net(data, "c", 1, 1);
            data.AddNetworks(a, b);
            // A second call appends, so c follows a and b in the networks and in each row.
            data.AddNetworks(c);
            Assert.Equal(new[] {a, b, c}, data);
            Assert.Same(b, data[1]);
            Assert.Equal(new[] {"GUID", "Name"}, data.StringRowNames);
            Assert.Equal(new[] {"Nodes", "Edges"}, data.NumericRowNames);
            Assert.Equal(new object[][]
            {
                new object[] {a.Guid.ToString(), b.Guid.ToString(), c.Guid.ToString()}, new object[] {"a", "b", "c"},
                new object[] {2.0, 3.0, 1.0}, new object[] {1.0, 1.0, 1.0}
            }, Rows(data));

            // Clone and Copy must both rebuild the rows and names, keep the GUIDs and give each
            // network its own graph object.
            foreach (NetworkData copy in new[] {(NetworkData)data.Clone(), (NetworkData)data.Copy(7)})
            {
                Assert.Equal(Rows(data), Rows(copy));
                Assert.Equal(data.StringRowNames.Concat(data.NumericRowNames), copy.StringRowNames.Concat(copy.NumericRowNames));
                Assert.Equal(new[] {a.Guid, b.Guid, c.Guid}, copy.Select(n => n.Guid));
                Assert.NotSame(a.Graph, copy[0].Graph);
                Assert.True(copy.IsConsistent(out string err), err);
            }
            Assert.Equal(7, data.Copy(7).Id);
        }

        [Fact]
        public void IsConsistentReportsRowsOutOfStepAndEachNetworksOwnCheck()
        {
            var data = new NetworkData(1);
            INetworkInfo a = Net(data, "a", 2, 2);
            // Network b has 2 nodes but only 1 node-table row.
            data.AddNetworks(a, Net(data, "b", 2, 1));
            // Overwriting the first GUID and name puts the rows out of step with network a.
            data.StringRows[0][0] = "x";
            data.StringRows[1][0] = "y";
            Assert.False(data.IsConsistent(out string err));
            string nl = Environment.NewLine;
            // The message lists the GUID and name mismatches first, then b's own check prefixed by
            // its name, and ends with two newlines.
            Assert.Equal($"Network guids out of sync x vs. {a.Guid}{nl}Network names out of sync y vs. a{nl}" +
                $"b: Node table row count 1 inconsistent with number of nodes 2{nl}{nl}", err);

            var fine = new NetworkData(2);
            fine.AddNetworks(Net(fine, "a", 2, 2));
            Assert.True(fine.IsConsistent(out err));
            Assert.Equal("", err);
        }

        [Fact]
        public void EqualsComparesTypeRowsAndNetworksWithoutRecursing()
        {
            var data = new NetworkData(1);
            var same = new NetworkData(2);
            INetworkInfo a = Net(data, "a", 2, 2);
            data.AddNetworks(a);
            // The same network in data sets with ids 1 and 2 compares equal, so Equals ignores the
            // id.
            same.AddNetworks(a);
            Assert.True(data.Equals((IData)data));
            Assert.True(data.Equals((IData)same));
            // A data set of another type is never equal.
            Assert.False(data.Equals((IData)new MatrixData(3)));
            same.AddNetworks(Net(same, "b", 2, 2));
            Assert.False(data.Equals((IData)same));
        }

        /// <summary>
        /// Runs the workflow and returns the one data set it made.
        /// </summary>
        private static InternalData Step(PerseusWorkflowModel wm)
        {
            // Snapshot of the ids before the run, used to find the one new data set.
            var before = wm.dataRepository.Keys.ToList();
            Assert.Empty(Flows.Run(wm));
            return (InternalData)Flows.NewData(wm, before).Single();
        }

        [Fact]
        public void EdgeListGoesThroughUploadToMatrixFromMatrixProcessingAndExport()
        {
            var wm = new PerseusWorkflowModel();
            // The edge list has a self-loop B to B, which the drop step removes before export.
            wm.AddUpload(DataType.Network, PerseusConstants.CreateUpload("Network edge list upload", DataType.Network),
                new Parameters(new FileParam("File", Flows.TempFile("Source\tTarget\nA\tB\nB\tB\nB\tC\n"))));
            InternalData loaded = Step(wm);
            wm.AddToMatrix(loaded, PerseusConstants.CreateToMatrix("Network edges to matrix", DataType.Network),
                new Parameters(), DataType.Network);
            var matrix = (MatrixData)Step(wm);
            wm.AddFromMatrix(matrix, PerseusConstants.CreateFromMatrix("Network from matrix", DataType.Network),
                new Parameters(new SingleChoiceParam("Source", 0), new SingleChoiceParam("Target", 1)), DataType.Network);
            InternalData fromMatrix = Step(wm);
            wm.AddProcessing(fromMatrix, PerseusConstants.CreateProcessing("Network drop self-loops", DataType.Network),
                new Parameters(), DataType.Network);
            InternalData processed = Step(wm);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            wm.AddExport(processed, PerseusConstants.CreateExport("Network edge list export", DataType.Network),
                new Parameters(new FileParam("File", file)));

            Assert.Empty(Flows.Run(wm));
            // After the self-loop is dropped, the export writes the header and the two remaining
            // edges.
            Assert.Equal(new[] {"Source\tTarget", "A\tB", "B\tC"}, File.ReadAllLines(file));
            foreach (InternalData data in new[] {loaded, fromMatrix, processed})
            {
                DataNode node = wm.GetDataNode(data.Id, DataType.Network);
                // Every network data node, whichever step made it, uses the network fill and line
                // colours.
                Assert.Equal((PerseusConstants.networkFillColor, PerseusConstants.networkLineColor), (node.FillColor, node.LineColor));
            }
        }
    }
}
