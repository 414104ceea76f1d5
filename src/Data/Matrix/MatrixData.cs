/*
 * Holds a numeric main matrix (Values), a quality matrix and a boolean imputation matrix next to
 * the annotation rows and columns kept by the base class, and connects that data to the workflow.
 * Each action method casts the generic plugin to its matrix-specific interface, hands it this
 * instance (or a fresh or cloned one) and merges any supplementary matrices and documents it
 * returns into one array. Row and column extraction, cloning and disposal apply the same step to
 * the base annotations and to all three matrices, which keeps their shapes aligned. The
 * consistency check reports where those shapes disagree, and the node factories give workflow
 * graph nodes the matrix colors and data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Num.Matrix;
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusLibS.Workflow;

namespace PerseusLibS.Data.Matrix {
    [Serializable]
    public sealed class MatrixData : InternalDataWithAnnotationRowsAndColumns, IMatrixData {
        public MatrixIndexer Quality  { get; set; }
        public MatrixIndexer Values { get; set; }
        public IBoolMatrixIndexer IsImputed { get; set; }
        public string QualityName { get; set; }
        public bool QualityBiggerIsBetter { get; set; }

        /// <summary>
        /// Increments the shared static serial before using it, so each instance made this way
        /// takes the next free Id; Clone and CreateNewInstance go through here and so get a new Id
        /// too.
        /// </summary>
        public MatrixData() : this(++PerseusWorkflowModel.serial) { }

        /// <summary>
        /// Starts with empty indexers, so Values, Quality and IsImputed are not null after
        /// construction; whether they hold data is told by IsInitialized, not by null.
        /// </summary>
        public MatrixData(int id) {
            Id = id;
            Values = new FloatMatrixIndexer();
            Quality = new FloatMatrixIndexer();
            IsImputed = new BoolMatrixIndexer();
        }

        public override string TypeName => "matrix";

        public override Bitmap2 WorkflowImage => PerseusConstants.GetImage("matrix2.png");

        /// <summary>
        /// Depends on the indexer's initialized state, not on it being non-null, since the
        /// constructor and Clear always assign an indexer.
        /// </summary>
        public bool HasQuality => Quality.IsInitialized();

        /// <summary>
        /// Replaces the indexers with new ones instead of emptying the old ones, so any other
        /// holder of the old indexers keeps its data.
        /// </summary>
        public override void Clear() {
            base.Clear();
            Values = new FloatMatrixIndexer();
            Quality = new FloatMatrixIndexer();
            QualityName = "";
            IsImputed = new BoolMatrixIndexer();
        }

        /// <summary>
        /// Requires an exact runtime type match, then compares the base annotations and the three
        /// indexers; QualityName and QualityBiggerIsBetter take no part in the result.
        /// </summary>
        public override bool Equals(IData other) {
            if (other == null || other.GetType() != GetType()) {
                return false;
            }
            var mdata = (MatrixData)other;
            return Equals((InternalDataWithAnnotationRowsAndColumns)mdata) && Values.Equals(mdata.Values) &&
                   Quality.Equals(mdata.Quality) &&
                   IsImputed.Equals(mdata.IsImputed);
        }
        public override DataType DataType => DataType.Matrix;

        /// <summary>
        /// Uses the values matrix once it holds data and falls back to the base count otherwise;
        /// for example, a matrix with no values yet but annotation columns of 10 rows reports 10.
        /// </summary>
        public override int RowCount => Values?.IsInitialized() == true ? Values.RowCount : base.RowCount;

        /// <summary>
        /// The parameterless constructor consumes a serial number; Clear then resets the base state
        /// and installs fresh indexers.
        /// </summary>
        public override IData CreateNewInstance() {
            var result = new MatrixData();
            result.Clear();
            return result;
        }

        /// <summary>
        /// Gets a new Id from the serial, and the name is built from TypeName and that Id, e.g. Id
        /// 42 gives "matrix42"; Clone(res) then copies the base annotation state into the result.
        /// </summary>
        public override object Clone() {
            var res = new MatrixData {
                Values = (MatrixIndexer)Values.Clone(), Quality = (MatrixIndexer)Quality.Clone(),
                QualityName = QualityName, QualityBiggerIsBetter = QualityBiggerIsBetter, IsImputed = (BoolMatrixIndexer)IsImputed.Clone()
            };
            res.Name = TypeName + res.Id;
            Clone(res);
            return res;
        }

        /// <summary>
        /// Unlike Clone, keeps the Id given by the caller and does not set a name.
        /// </summary>
        public override IData Copy(int id) {
            var res = new MatrixData(id) {
                Values = (MatrixIndexer)Values.Clone(), Quality = (MatrixIndexer)Quality.Clone(),
                QualityName = QualityName, QualityBiggerIsBetter = QualityBiggerIsBetter, IsImputed = (BoolMatrixIndexer)IsImputed.Clone()
            };
            Clone(res);
            return res;
        }

        /// <summary>
        /// The base annotations are cut first and then each matrix with the same index array;
        /// Values is used without a null check, while Quality and IsImputed are skipped when null.
        /// </summary>
        public override void ExtractRows(int[] rows) {
            base.ExtractRows(rows);
            Values.ExtractRowsInPlace(rows);
            Quality?.ExtractRowsInPlace(rows);
            IsImputed?.ExtractRowsInPlace(rows);
        }

        /// <summary>
        /// Same order and null handling as ExtractRows, applied to columns, so annotation rows and
        /// matrix columns stay in step.
        /// </summary>
        public override void ExtractColumns(int[] cols) {
            base.ExtractColumns(cols);
            Values.ExtractColumnsInPlace(cols);
            Quality?.ExtractColumnsInPlace(cols);
            IsImputed?.ExtractColumnsInPlace(cols);
        }

        /// <summary>
        /// Releases the base data and all three indexers; the object is not meant to be used
        /// afterwards.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            Values.Dispose();
            Quality.Dispose();
            QualityName = null;
            IsImputed.Dispose();
        }

        public override DataNode CreateDataNode() {
            return new DataNode(this) {
                FillColor = PerseusConstants.matrixFillColor,
                LineColor = PerseusConstants.matrixLineColor,
            };
        }

        public override LoadNode CreateLoadNode(int numSupplTables) {
            return new LoadNode(numSupplTables) {
                FillColor = Color2.LightYellow,
                LineColor = Color2.Gold,
                DataType = DataType
            };
        }

        public override ProcessingNode CreateProcessingNode(int numSupplTables) {
            return new ProcessingNode(numSupplTables, Id) {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
            };
        }

        /// <summary>
        /// A matrix cannot act as the target of this activity type, so creating the node throws.
        /// </summary>
        public override FromMatrixNode CreateFromMatrixNode(int numSupplTables, int dataInId) {
            throw new Exception("Do not use this activity type.");
        }

        /// <summary>
        /// Same as CreateFromMatrixNode: this activity type is refused for matrices.
        /// </summary>
        public override ToMatrixNode CreateToMatrixNode(int numSupplTables) {
            throw new Exception("Do not use this activity type.");
        }

        public override MultiProcessingNode CreateMultiProcessingNode(int numSupplTables) {
            return new MultiProcessingNode(numSupplTables) {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
            };
        }

        public override MergeWithMatrixNode CreateMergeWithMatrixNode(int numSupplTables) {
            return new MergeWithMatrixNode(numSupplTables) {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
            };
        }

        /// <summary>
        /// The upload must implement IMatrixUpload, or the cast throws; the loader fills this
        /// instance in place.
        /// </summary>
        public override void LoadAction(IUpload upload, Parameters parameters, ProcessInfo pinfo, out IData[] supplData) {
            IMatrixData[] suppliedMatrices = null;
            IDocumentData[] suppliedDocuments = null;
            ((IMatrixUpload)upload).LoadData(this, parameters, ref suppliedMatrices, ref suppliedDocuments, pinfo);
            // Null outputs count as empty, and matrices come before documents; for example 2
            // matrices and 1 document give an array of 3 with the matrices at 0 and 1.
            supplData = (suppliedMatrices ?? new IMatrixData[0]).Concat((suppliedDocuments ?? new IDocumentData[0]).Cast<IData>()).ToArray();
        }

        public override void ExportAction(IExport export, Parameters parameters, ProcessInfo pinfo) {
            ((IMatrixExport)export).Export(parameters, this, pinfo);
        }

        public override void ProcessingAction(IProcessing processing, Parameters parameters, ProcessInfo pinfo,
            out IData[] supplData) {
            IMatrixData[] suppliedMatrices = null;
            IDocumentData[] suppliedDocuments = null;
            ((IMatrixProcessing)processing).ProcessData(this, parameters, ref suppliedMatrices, ref suppliedDocuments, pinfo);
            supplData = (suppliedMatrices ?? new IMatrixData[0]).Concat((suppliedDocuments ?? new IDocumentData[0]).Cast<IData>()).ToArray();
        }

        public override void FromMatrixAction(IMatrixData inData, IFromMatrix processing, Parameters parameters, ProcessInfo pinfo,
            out IData[] supplData) {
            IMatrixData[] suppliedMatrices = null;
            IDocumentData[] suppliedDocuments = null;
            ((IMatrixFromMatrix)processing).ProcessData(inData, this, parameters, ref suppliedMatrices, ref suppliedDocuments, pinfo);
            supplData = (suppliedMatrices ?? new IMatrixData[0]).Concat((suppliedDocuments ?? new IDocumentData[0]).Cast<IData>()).ToArray();
        }

        internal override IMatrixData ToMatrixAction(IToMatrix processing, Parameters parameters, ProcessInfo pinfo,
            out IData[] supplData) {
            IMatrixData[] suppliedMatrices = null;
            IDocumentData[] suppliedDocuments = null;
            // The result goes into a fresh, cleared instance, so this instance stays the unchanged
            // input.
            IMatrixData res = (IMatrixData)CreateNewInstance();
            ((IMatrixToMatrix)processing).ProcessData(this, res,parameters, ref suppliedMatrices, ref suppliedDocuments, pinfo);
            supplData = (suppliedMatrices ?? new IMatrixData[0]).Concat((suppliedDocuments ?? new IDocumentData[0]).Cast<IData>()).ToArray();
            return res;
        }

        public override InternalData MultiProcessingAction(IMultiProcessing processing, InternalData[] data, Parameters parameters, ProcessInfo pinfo, out IData[] supplData) {
            IMatrixData[] suppliedMatrices = null;
            IDocumentData[] suppliedDocuments = null;
            // Every input is cast to IMatrixData by CastData, and the plugin's returned matrix
            // must derive from InternalData for the outer cast to succeed.
            var res = (InternalData)((IMatrixMultiProcessing)processing).ProcessData(CastData(data), parameters, ref suppliedMatrices, ref suppliedDocuments, pinfo);
            supplData = (suppliedMatrices ?? new IMatrixData[0]).Concat((suppliedDocuments ?? new IDocumentData[0]).Cast<IData>()).ToArray();
            return res;
        }

        /// <summary>
        /// The processor writes into a clone of data, so the data held in the repository stays
        /// unchanged; the clone is returned.
        /// </summary>
        public override InternalData MergeWithMatrixAction(IMergeWithMatrix processing, InternalData data, IMatrixData inMatrix, Parameters parameters, ProcessInfo pinfo, out IData[] supplData) {
            IMatrixData[] suppliedMatrices = null;
            IDocumentData[] suppliedDocuments = null;
            // data.Clone must produce an IMatrixData, or the cast in the next call throws.
            var res = (InternalData)data.Clone();
            ((IMatrixMergeWithMatrix)processing).ProcessData((IMatrixData)res, inMatrix, parameters, ref suppliedMatrices, ref suppliedDocuments, pinfo);
            supplData = (suppliedMatrices ?? new IMatrixData[0]).Concat((suppliedDocuments ?? new IDocumentData[0]).Cast<IData>()).ToArray();
            return res;
        }

        public override IAnalysisResult AnalysisAction(IAnalysis analysis, Parameters parameters, ProcessInfo pinfo) {
            // This instance is passed directly, so the analysis sees the current data and returns
            // a result in place of a new data set.
            return ((IMatrixAnalysis)analysis).AnalyzeData(this, parameters, pinfo);
        }

        /// <summary>
        /// Tags the export node with this instance's Id, unlike the load node, which gets none.
        /// </summary>
        internal override ExportNode CreateExportNode() {
            return new ExportNode(Id) {
                FillColor = Color2.WhiteSmoke,
                LineColor = Color2.Brown,
                DataType = DataType
            };
        }

        public override WorkflowEdge CreateWorkflowEdge() {
            return new WorkflowEdge { DataType = DataType };
        }

        public override Parameters GetAnalysisParameters(IAnalysis analysis, ref string errorString) {
            return ((IMatrixAnalysis)analysis).GetParameters(this, ref errorString);
        }

        public override Parameters GetExportParameters(IExport export, ref string errorString) {
            return ((IMatrixExport)export).GetParameters(this, ref errorString);
        }

        public override Parameters GetProcessingParameters(IProcessing processing, ref string errorString) {
            return ((IMatrixProcessing)processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetToMatrixParameters(IToMatrix processing, ref string errorString) {
            return ((IMatrixToMatrix)processing).GetParameters(this, ref errorString);
        }
        
        /// <summary>
        /// Only the input matrix is passed to the plugin, not this instance.
        /// </summary>
        public override Parameters GetFromMatrixParameters(IMatrixData input, IFromMatrix processing, ref string errorString) {
            return ((IMatrixFromMatrix)processing).GetParameters(input, ref errorString);
        }

        public override Parameters GetMergeWithMatrixParameters(IMatrixData input, IMergeWithMatrix processing, ref string errorString) {
            // This instance goes first and the other matrix second, the same order in which
            // MergeWithMatrixAction gives the plugin its clone and inMatrix.
            return ((IMatrixMergeWithMatrix)processing).GetParameters(this, input, ref errorString);
        }

        public override Parameters GetMultiProcessingParameters(InternalData[] inputData, IMultiProcessing processing, ref string errorString) {
            return ((IMatrixMultiProcessing)processing).GetParameters(CastData(inputData), ref errorString);
        }

        /// <summary>
        /// Each element must implement IMatrixData; a non-matrix element makes the cast throw at
        /// its index.
        /// </summary>
        private static IMatrixData[] CastData(IList<InternalData> inputData) {
            var res = new IMatrixData[inputData.Count];
            for (int i = 0; i < res.Length; i++) {
                res[i] = (IMatrixData)inputData[i];
            }
            return res;
        }

        /// <summary>
        /// Starts from the base result and message and appends one line per mismatch; every check
        /// runs, so several problems are reported together.
        /// </summary>
        public override bool IsConsistent(out string errString) {
            var con = base.IsConsistent(out errString);
            var err = new StringBuilder(errString);
            // Compares the annotation-side column count with the values matrix's column count.
            if (ColumnCount != Values.ColumnCount) {
                err.AppendLine(String.Format("Column count mismatch between annotation rows {0} and values {1}", ColumnCount,
                    Values.ColumnCount));
                con = false;
            }
            if (ColumnNames.Count != ColumnDescriptions.Count) {
                err.AppendLine(String.Format("Column count mismatch between column names {0} and column descriptions {1}", ColumnNames.Count,
                    ColumnDescriptions.Count));
                con = false;
            }
            // This RowCount comes from Values when it holds data, while base.RowCount is the
            // annotation-column side, so the check below compares the two sources.
            var rowCount = RowCount;
            // Skipped when there are no annotation columns, since then there is no annotation row
            // count to compare.
            if (this.AnnotationColumnCount() > 0 && base.RowCount != rowCount) {
                err.AppendLine(String.Format("Row count mismatch between main values {0} and annotation columns {1}", rowCount,
                    base.RowCount));
                con = false;
            }
            // Only an initialized quality matrix is checked; for example, 100 value rows and 99
            // quality rows make the result false and add a line naming both counts.
            if (Quality.IsInitialized() && rowCount != Quality.RowCount) {
                err.AppendLine(String.Format("Row count mismatch between main values {0} and quality matrix {1}", rowCount,
                    Quality.RowCount));
                con = false;
            }
            // Same rule as the quality check: an imputation matrix that was never filled is not
            // compared.
            if (IsImputed.IsInitialized() && rowCount != IsImputed.RowCount) {
                err.AppendLine(String.Format("Row count mismatch between main values {0} and imputation matrix {1}", rowCount,
                    IsImputed.RowCount));
                con = false;
            }
            errString = err.ToString();
            return con;
        }
    }
}
