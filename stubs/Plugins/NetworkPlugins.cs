// Stand-ins for the network plug-ins the program loads (outside code): edge list upload, from/to matrix, self-loop removal and export.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusApi.Network;
using PerseusLibS.Data;

namespace PluginStandIns {
    /// <summary>
    /// Builds a network from (source, target) name pairs: one node per distinct name in order of first appearance, with
    /// a node table of column "Node" and an edge table of columns "Source" and "Target".
    /// </summary>
    internal static class NetworkEdgeLists {
        public static INetworkInfo Build(IData data, IList<string[]> pairs, string name) {
            var graph = new NetworkGraph();
            var nodes = new Dictionary<string, INode>();
            var nodeIndex = new Dictionary<INode, int>();
            var edgeIndex = new Dictionary<IEdge, int>();
            foreach (string n in pairs.SelectMany(p => new[] {p[0], p[1]}).Where(n => !nodes.ContainsKey(n))) {
                nodes[n] = graph.AddNode();
                nodeIndex[nodes[n]] = nodeIndex.Count;
            }
            foreach (string[] p in pairs) {
                edgeIndex[graph.AddEdge(nodes[p[0]], nodes[p[1]])] = edgeIndex.Count;
            }
            var nodeTable = new DataWithAnnotationColumns();
            nodeTable.AddStringColumn("Node", "", nodes.Keys.ToArray());
            var edgeTable = new DataWithAnnotationColumns();
            edgeTable.AddStringColumn("Source", "", pairs.Select(p => p[0]).ToArray());
            edgeTable.AddStringColumn("Target", "", pairs.Select(p => p[1]).ToArray());
            return data.CreateNetworkInfo(graph, nodeTable, nodeIndex, edgeTable, edgeIndex, name);
        }

        /// <summary>
        /// The node names of each edge of the network, in the graph's edge order.
        /// </summary>
        public static IEnumerable<string[]> Pairs(INetworkInfo net) {
            string[] names = net.NodeTable.StringColumns[net.NodeTable.StringColumnNames.IndexOf("Node")];
            return net.Graph.Edges.Select(e => new[] {names[net.NodeIndex[e.Source]], names[net.NodeIndex[e.Target]]});
        }
    }

    /// <summary>
    /// Reads a tab-separated edge list (a header line, then one source and target name per line) as one network.
    /// </summary>
    public class NetworkUploadEdgeList : INetworkUpload {
        public string Name => "Network edge list upload";
        public string Heading => "Network";
        public int NumSupplTables => 0;
        public int GetMaxThreads(Parameters parameters) => 1;

        public void LoadData(INetworkData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo) {
            string file = param.GetParam<string>("File").Value;
            if (!File.Exists(file)) {
                processInfo.ErrString = "File " + file + " does not exist.";
                return;
            }
            string[][] pairs = File.ReadLines(file).Skip(1).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToArray();
            data.AddNetworks(NetworkEdgeLists.Build(data, pairs, Path.GetFileNameWithoutExtension(file)));
        }
    }

    /// <summary>
    /// Makes one network from two text columns of a matrix, one edge per row.
    /// </summary>
    public class NetworkFromMatrix : INetworkFromMatrix {
        public string Name => "Network from matrix";
        public string Heading => "Network";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;

        public Parameters GetParameters(IMatrixData mdata, ref string errString) {
            string[] names = mdata.StringColumnNames.ToArray();
            return new Parameters(new SingleChoiceParam("Source", 0) {Values = names},
                new SingleChoiceParam("Target", 1) {Values = names});
        }

        public void ProcessData(IMatrixData inData, INetworkData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo) {
            string[] source = inData.StringColumns[param.GetParam<int>("Source").Value];
            string[] target = inData.StringColumns[param.GetParam<int>("Target").Value];
            string[][] pairs = source.Select((s, i) => new[] {s, target[i]}).ToArray();
            outData.AddNetworks(NetworkEdgeLists.Build(outData, pairs, inData.Name));
        }
    }

    /// <summary>
    /// Writes the edges of all networks as a matrix with the text columns "Source", "Target" and "Network".
    /// </summary>
    public class NetworkEdgesToMatrix : INetworkToMatrix {
        public string Name => "Network edges to matrix";
        public string Heading => "Network";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(INetworkData data, ref string errString) => new Parameters();

        public void ProcessData(INetworkData inData, IMatrixData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo) {
            var rows = inData.SelectMany(net => NetworkEdgeLists.Pairs(net).Select(p => new[] {p[0], p[1], net.Name})).ToArray();
            outData.AddStringColumn("Source", "", rows.Select(r => r[0]).ToArray());
            outData.AddStringColumn("Target", "", rows.Select(r => r[1]).ToArray());
            outData.AddStringColumn("Network", "", rows.Select(r => r[2]).ToArray());
        }
    }

    /// <summary>
    /// Removes every edge whose source is its target, with its edge table row, and updates the "Edges" count row.
    /// </summary>
    public class NetworkDropSelfLoops : INetworkProcessing {
        public string Name => "Network drop self-loops";
        public string Heading => "Network";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(INetworkData data, ref string errString) => new Parameters();

        public void ProcessData(INetworkData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo) {
            foreach (INetworkInfo net in data) {
                foreach (IEdge loop in net.Graph.Edges.Where(e => e.Source == e.Target).ToArray()) {
                    net.Graph.RemoveEdge(loop);
                }
                IEdge[] edges = net.Graph.Edges.ToArray();
                net.EdgeTable.ExtractRows(edges.Select(e => net.EdgeIndex[e]).ToArray());
                net.EdgeIndex.Clear();
                for (int i = 0; i < edges.Length; i++) {
                    net.EdgeIndex[edges[i]] = i;
                }
            }
            int k = data is IDataWithAnnotationRows rows ? rows.NumericRowNames.IndexOf("Edges") : -1;
            if (k >= 0) {
                ((IDataWithAnnotationRows) data).NumericRows[k] = data.Select(net => (double) net.Graph.NumberOfEdges).ToArray();
            }
        }
    }

    /// <summary>
    /// Writes the edges of all networks as a tab-separated edge list with the header "Source\tTarget".
    /// </summary>
    public class NetworkExportEdgeList : INetworkExport {
        public string Name => "Network edge list export";
        public string Heading => "Network";
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(INetworkData data, ref string errString) => new Parameters(new FileParam("File"));

        public void Export(Parameters param, INetworkData data, ProcessInfo processInfo) {
            var lines = data.SelectMany(NetworkEdgeLists.Pairs).Select(p => p[0] + "\t" + p[1]);
            ExportFile.Write(param, processInfo, writer => {
                foreach (string line in new[] {"Source\tTarget"}.Concat(lines)) {
                    writer.WriteLine(line);
                }
            });
        }
    }
}
