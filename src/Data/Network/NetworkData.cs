/*
 * NetworkData keeps an ordered list of network infos and mirrors each network as one column of the
 * annotation rows it inherits, through rows named GUID, Name, Nodes and Edges. AddNetworks appends
 * networks and extends those rows in step. IsConsistent checks the rows against the list and asks
 * each network to check itself. Clone and Copy copy the annotation rows, drop the derived rows,
 * then re-add cloned networks so the rows are rebuilt from the clones. The workflow and action
 * members cast the generic processing objects to network-specific interfaces, hand this instance
 * to them, and create workflow nodes with fixed colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusApi.Network;
using PerseusLibS.Workflow;

namespace PerseusLibS.Data.Network {
    [Serializable]
    public sealed class NetworkData : InternalDataWithAnnotationRows, INetworkData, IEnumerable<INetworkInfo> {
        /// <summary>
        /// Takes the next id by pre-incrementing the shared static serial counter; for example, a
        /// serial of 5 gives this instance id 6 and leaves the counter at 6.
        /// </summary>
        public NetworkData()
            : this(++PerseusWorkflowModel.serial) {
        }

        /// <summary>
        /// Source of truth for ColumnCount; position i in this list corresponds to entry i of every
        /// annotation row, and the order matters for Equals and IsConsistent.
        /// </summary>
        private readonly List<INetworkInfo> _networkInfos = new List<INetworkInfo>();

        public NetworkData(int id) {
            Id = id;
        }

        /// <summary>
        /// Both the base annotation rows and the network list are cleared, so the rows and the
        /// networks stay the same length.
        /// </summary>
        public override void Clear() {
            base.Clear();
            _networkInfos.Clear();
        }

        public override bool Equals(IData other) {
            // A null or different runtime type returns false before the cast below, so the cast
            // cannot throw.
            if (other == null || other.GetType() != GetType()) {
                return false;
            }
            NetworkData otherData = (NetworkData)other;
            // Equality requires the same runtime type, whatever the base equality over annotation
            // rows and columns checks, and also the same networks in the same order.
            return Equals(otherData) && this.SequenceEqual(otherData);
        }

        public override string ToString() {
            return Name;
        }

        public INetworkInfo this[int i] {
            get {
                return _networkInfos[i];
            }
        }

        /// <summary>
        /// Values are collected in the same order as the networks are appended, and each row is
        /// then extended once with the whole block. For example, with 2 networks present, adding 3
        /// grows every derived row from 2 to 5 entries.
        /// </summary>
        public void AddNetworks(params INetworkInfo[] networks) {
            List<string> guids = new List<string>();
            List<string> names = new List<string>();
            List<double> nodeCounts = new List<double>();
            List<double> edgeCounts = new List<double>();
            foreach (var network in networks) {
                _networkInfos.Add(network);
                guids.Add(network.Guid.ToString());
                names.Add(network.Name);
                // Node and edge counts are stored as doubles because numeric annotation rows hold
                // double values.
                nodeCounts.Add(network.Graph.NumberOfNodes);
                edgeCounts.Add(network.Graph.NumberOfEdges);
            }
            // These row names are matched case-sensitively by the helpers below, while
            // IsConsistent, Clone and Copy look them up in lower case.
            ExtendOrAddStringRow(guids, "GUID", "unique network Id");
            ExtendOrAddStringRow(names, "Name", "Name of the network");
            ExtendOrAddNumericRow(nodeCounts, "Nodes", "Number of nodes in the network");
            ExtendOrAddNumericRow(edgeCounts, "Edges", "Number of edges in the network");
        }

        /// <summary>
        /// Rows are arrays, so an existing row is replaced by a new concatenated array instead of
        /// growing in place. The description is used only when the row does not yet exist.
        /// </summary>
        private void ExtendOrAddStringRow(List<string> values, string valueName, string valueDescription = "") {
            int idx = StringRowNames.FindIndex(x => x.Equals(valueName));
            if (idx >= 0) {
                StringRows[idx] = StringRows[idx].Concat(values).ToArray();
            } else {
                AddStringRow(valueName, valueDescription, values.ToArray());
            }
        }

        /// <summary>
        /// Same lookup-then-extend logic as the string version, applied to numeric rows.
        /// </summary>
        private void ExtendOrAddNumericRow(List<double> values, string valueName, string valueDescription = "") {
            int idx = NumericRowNames.FindIndex(x => x.Equals(valueName));
            if (idx >= 0) {
                NumericRows[idx] = NumericRows[idx].Concat(values).ToArray();
            } else {
                AddNumericRow(valueName, valueDescription, values.ToArray());
            }
        }

        /// <summary>
        /// LINQ calls such as SequenceEqual in Equals reach the networks through this typed
        /// enumerator.
        /// </summary>
        IEnumerator<INetworkInfo> IEnumerable<INetworkInfo>.GetEnumerator() {
            return _networkInfos.GetEnumerator();
        }

        /// <summary>
        /// Since this public method returns the non-generic enumerator, a foreach written directly
        /// over a NetworkData variable binds to it and yields items typed as object.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator() {
            return _networkInfos.GetEnumerator();
        }

        /// <summary>
        /// The base result is discarded; only its error text is kept and extended. Validity is
        /// decided at the end by whether any text was collected.
        /// </summary>
        public override bool IsConsistent(out string errString) {
            base.IsConsistent(out errString);
            StringBuilder errorBuilder = new StringBuilder(errString);
            if (ColumnCount != _networkInfos.Count) {
                errorBuilder.AppendLine(
                    $"Networks table row count {ColumnCount} inconsistent with number of networks {_networkInfos.Count}");
            }
            // Lookup is case-insensitive. Entry i of the row is compared with the Guid text of
            // network i, which needs the row to be no longer than the network list.
            int index = StringRowNames.FindIndex(col => col.ToLower().Equals("guid"));
            if (index != -1) {
                string[] guids = StringRows[index];
                for (int i = 0; i < guids.Length; i++) {
                    if (guids[i] != _networkInfos[i].Guid.ToString()) {
                        errorBuilder.AppendLine(
                            $"Network guids out of sync {guids[i]} vs. {_networkInfos[i].Guid}");
                    }
                }
            }
            index = StringRowNames.FindIndex(col => col.ToLower().Equals("name"));
            if (index != -1) {
                string[] names = StringRows[index];
                for (int i = 0; i < names.Length; i++) {
                    if (names[i] != _networkInfos[i].Name) {
                        errorBuilder.AppendLine("Network names out of sync " + names[i] + " vs. " + _networkInfos[i].Name);
                    }
                }
            }
            // errString is reused as the out target for each network, and its final value is set
            // from the builder below.
            foreach (var networkInfo in _networkInfos) {
                if (!networkInfo.IsConsistent(out errString)) {
                    errorBuilder.AppendLine(networkInfo.Name + ": " + errString);
                }
            }
            errString = errorBuilder.ToString();
            // Returns true only when neither the base check nor any step here produced a message.
            return string.IsNullOrWhiteSpace(errString);
        }

        // INFO
        public override DataType DataType {
            get { return DataType.Network; }
        }
        public override string TypeName {
            get { return "Network collection"; }
        }
        public override Bitmap2 WorkflowImage {
            get { return PerseusConstants.GetImage("Image2.png"); }
        }

        // WORKFLOW
        public override DataNode CreateDataNode() {
            return new DataNode(this) { FillColor = PerseusConstants.networkFillColor, LineColor = PerseusConstants.networkLineColor };
        }
        /// <summary>
        /// Each node factory sets colors and the DataType, so workflow nodes carry the network data
        /// type.
        /// </summary>
        public override LoadNode CreateLoadNode(int numSupplTables) {
            return new LoadNode(numSupplTables) { FillColor = Color2.LightYellow, LineColor = Color2.Gold, DataType = DataType };
        }
        public override ProcessingNode CreateProcessingNode(int numSupplTables) {
            return new ProcessingNode(numSupplTables, Id) { FillColor = Color2.FromArgb(255, 240, 255, 240), LineColor = Color2.ForestGreen, DataType = DataType };
        }
        public override FromMatrixNode CreateFromMatrixNode(int numSupplTables, int dataInId) {
            return new FromMatrixNode(numSupplTables, dataInId) { FillColor = Color2.FromArgb(255, 240, 255, 240), LineColor = Color2.ForestGreen, DataType = DataType };
        }
        public override ToMatrixNode CreateToMatrixNode(int numSupplTables) {
            return new ToMatrixNode(numSupplTables, Id) { FillColor = Color2.FromArgb(255, 240, 255, 240), LineColor = Color2.ForestGreen, DataType = DataType };
        }
        public override MultiProcessingNode CreateMultiProcessingNode(int numSupplTables) {
            return new MultiProcessingNode(numSupplTables) { FillColor = Color2.FromArgb(255, 240, 255, 240), LineColor = Color2.ForestGreen, DataType = DataType };
        }
        public override MergeWithMatrixNode CreateMergeWithMatrixNode(int numSupplTables) {
            return new MergeWithMatrixNode(numSupplTables) { FillColor = Color2.FromArgb(255, 240, 255, 240), LineColor = Color2.ForestGreen, DataType = DataType };
        }

        // ACTIONS
        public override void ExportAction(IExport export, Parameters parameters, ProcessInfo pinfo) {
            ((INetworkExport)export).Export(parameters, this, pinfo);
        }
        public override void ProcessingAction(IProcessing processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables) {
            // Set to null before being passed by ref, so a processing that adds no supplementary
            // tables leaves it null.
            supplTables = null;
            ((INetworkProcessing)processing).ProcessData(this, parameters, ref supplTables, pinfo);
        }
        public override void FromMatrixAction(IMatrixData inData, IFromMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData) {
            supplData = null;
            ((INetworkFromMatrix)processing).ProcessData(inData, this, parameters, ref supplData, pinfo);
        }
        internal override IMatrixData ToMatrixAction(IToMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData) {
            supplData = null;
            // The output matrix is created empty here and filled by the to-matrix processing.
            IMatrixData result = (IMatrixData)CreateNewInstance(DataType.Matrix);
            ((INetworkToMatrix)processing).ProcessData(this, result, parameters, ref supplData, pinfo);
            return result;
        }
        public override InternalData MultiProcessingAction(IMultiProcessing processing, InternalData[] data, Parameters parameters, ProcessInfo pinfo, out IData[] supplData) {
            supplData = null;
            // The multi-processing receives every input as INetworkData; CastData throws
            // InvalidCastException if any input is not one.
            INetworkOutput result = ((INetworkMultiProcessing)processing).ProcessData(CastData(data), parameters, ref supplData, pinfo);
            return (InternalData)result;
        }
        private static INetworkData[] CastData(IList<InternalData> inputData) {
            INetworkData[] networkdata = new INetworkData[inputData.Count];
            for (int i = 0; i < networkdata.Length; i++) {
                networkdata[i] = (INetworkData)inputData[i];
            }
            return networkdata;
        }
        /// <summary>
        /// Works on the ndata argument rather than on this instance.
        /// </summary>
        public override InternalData MergeWithMatrixAction(IMergeWithMatrix processing, InternalData ndata, IMatrixData inMatrix, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables) {
            supplTables = null;
            InternalData result =
                (InternalData)((INetworkMergeWithMatrix)processing).ProcessData((INetworkData)ndata, inMatrix, parameters,
                    ref supplTables, pinfo);
            return result;
        }

        internal override ExportNode CreateExportNode() {
            return new ExportNode(Id) { FillColor = Color2.WhiteSmoke, LineColor = Color2.Brown, DataType = DataType };
        }

        public override void LoadAction(IUpload upload, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables) {
            INetworkUpload networkUpload = (INetworkUpload)upload;
            // Unlike the other actions, the supplementary array is sized in advance from the
            // upload's NumSupplTables before LoadData fills it.
            supplTables = new IData[networkUpload.NumSupplTables];
            networkUpload.LoadData(this, parameters, ref supplTables, pinfo);
        }
        public override WorkflowEdge CreateWorkflowEdge() {
            return new WorkflowEdge { DataType = DataType.Network };
        }

        public override Parameters GetExportParameters(IExport export, ref string errorString) {
            return ((INetworkExport)export).GetParameters(this, ref errorString);
        }

        public override Parameters GetProcessingParameters(IProcessing processing, ref string errorString) {
            return ((INetworkProcessing)processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetToMatrixParameters(IToMatrix processing, ref string errorString) {
            return ((INetworkToMatrix)processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetFromMatrixParameters(IMatrixData input, IFromMatrix processing, ref string errorString) {
            return ((INetworkFromMatrix)processing).GetParameters(input, ref errorString);
        }
        public override Parameters GetMergeWithMatrixParameters(IMatrixData input, IMergeWithMatrix processing, ref string errorString) {
            return ((INetworkMergeWithMatrix)processing).GetParameters(this, input, ref errorString);
        }

        public override Parameters GetMultiProcessingParameters(InternalData[] inputData, IMultiProcessing processing, ref string errorString) {
            return ((INetworkMultiProcessing)processing).GetParameters(CastData(inputData), ref errorString);
        }

        public override IAnalysisResult AnalysisAction(IAnalysis analysis, Parameters parameters, ProcessInfo pinfo) {
            return ((INetworkAnalysis)analysis).AnalyzeData(this, parameters, pinfo);
        }
        public override Parameters GetAnalysisParameters(IAnalysis analysis, ref string errorString) {
            return ((INetworkAnalysis)analysis).GetParameters(this, ref errorString);
        }

        public override void Dispose() { }

        public override IData CreateNewInstance() {
            // Uses the parameterless constructor, so the new instance takes the next serial id.
            return new NetworkData();
        }

        public override int ColumnCount {
            // Each network counts as one column of the annotation rows.
            get { return _networkInfos.Count; }
        }

        /// <summary>
        /// The clone gets a fresh serial id.
        /// </summary>
        public override object Clone() {
            NetworkData result = new NetworkData();
            // The copied rows include the derived GUID, Name, Nodes and Edges rows, which are
            // removed below and rebuilt by AddNetworks from the cloned networks.
            result.CopyAnnotationRowsFrom(this);

            var index = result.StringRowNames.FindIndex(col => col.ToLower().Equals("guid"));
            if (index >= 0) {
                result.RemoveStringRowAt(index);
            }

            // The index is looked up again after each removal because removing a row shifts the
            // positions of later rows.
            index = result.StringRowNames.FindIndex(col => col.ToLower().Equals("name"));
            if (index >= 0) {
                result.RemoveStringRowAt(index);
            }

            index = result.NumericRowNames.FindIndex(col => col.ToLower().Equals("nodes"));
            if (index >= 0) {
                result.RemoveNumericRowAt(index);
            }
            index = result.NumericRowNames.FindIndex(col => col.ToLower().Equals("edges"));
            if (index >= 0) {
                result.RemoveNumericRowAt(index);
            }
            // AddNetworks adds the derived rows again as new rows, so they may end up at different
            // positions than in the source.
            result.AddNetworks(_networkInfos.Select(network => (INetworkInfo)network.Clone()).ToArray());
            return result;
        }

        public override IData Copy(int id) {
            // Same steps as Clone, but with the caller-given id instead of a new serial value.
            NetworkData result = new NetworkData(id);
            result.CopyAnnotationRowsFrom(this);

            var index = result.StringRowNames.FindIndex(col => col.ToLower().Equals("guid"));
            if (index >= 0) {
                result.RemoveStringRowAt(index);
            }

            index = result.StringRowNames.FindIndex(col => col.ToLower().Equals("name"));
            if (index >= 0) {
                result.RemoveStringRowAt(index);
            }

            index = result.NumericRowNames.FindIndex(col => col.ToLower().Equals("nodes"));
            if (index >= 0) {
                result.RemoveNumericRowAt(index);
            }
            index = result.NumericRowNames.FindIndex(col => col.ToLower().Equals("edges"));
            if (index >= 0) {
                result.RemoveNumericRowAt(index);
            }
            result.AddNetworks(_networkInfos.Select(network=>(INetworkInfo)network.Clone()).ToArray());
            return result;
        }
    }
}
