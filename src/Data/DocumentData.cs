/*
 * Holds a text document as three parallel lists of block text, header and type, on top of the
 * annotation storage it inherits, and connects it to the workflow. The node factories give each
 * workflow node its colours and the Document data type. The action methods cast the generic plugin
 * to its document-specific interface and call it. They then join the supplementary matrices and
 * documents it reports into one array. Clone and Copy duplicate the lists after the base class has
 * copied metadata and annotation columns, and Equals compares the lists in order.
 */
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Param;
using BaseLibS.Util;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusLibS.Workflow;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PerseusLibS.Data
{
    [Serializable]
    public sealed class DocumentData : InternalDataWithAnnotationRows, IDocumentData
    {
        /// <summary>
        /// Block texts; entry i here, in Header and in Type describes the same block. The list is
        /// null until the first AddTextBlock call unless it is set directly.
        /// </summary>
        public List<string> Text { get; set; }
        public List<string> Header { get; set; }
        public List<DocumentType> Type { get; set; }

        public DocumentData()
        {
            // Takes the next value of the shared static serial counter, so each parameterless
            // construction uses up one id, including those made by Clone and CreateNewInstance.
            Id = ++PerseusWorkflowModel.serial;
        }

        public DocumentData(int id)
        {
            // Uses the given id as is and leaves the shared serial counter untouched; Copy relies
            // on this.
            Id = id;
        }

        public void AddTextBlock(string text)
        {
            // Adds a block with an empty header and the plain-text type, through the two overloads
            // below.
            AddTextBlock(text, "");
        }

        public void AddTextBlock(string text, string header)
        {
            AddTextBlock(text, header, DocumentType.PlainText);
        }

        public void AddTextBlock(string text, string header, DocumentType type)
        {
            // The three lists are created together, keyed only off Text, so they grow in step:
            // after two calls on a fresh object each list holds two entries.
            if (Text == null)
            {
                Text = new List<string>();
                Header = new List<string>();
                Type = new List<DocumentType>();
            }
            Text.Add(text);
            Header.Add(header);
            Type.Add(type);
        }

        public override string TypeName { get { return "document"; } }

        public override Bitmap2 WorkflowImage { get { return PerseusConstants.GetImage("document.png"); } }

        public override DataNode CreateDataNode()
        {
            // Document data nodes take their colours from shared constants, while the other
            // factories below set theirs inline.
            var result = new DataNode(this);
            result.FillColor = PerseusConstants.documentFillColor;
            result.LineColor = PerseusConstants.documentLineColor;
            return result;
        }

        public override LoadNode CreateLoadNode(int numSupplTables)
        {
            var result = new LoadNode(numSupplTables);
            result.FillColor = Color2.LightYellow;
            result.LineColor = Color2.Gold;
            // DataType is always Document in this sealed class, so every node built here is tagged
            // as a document node.
            result.DataType = DataType;
            return result;
        }

        public override ProcessingNode CreateProcessingNode(int numSupplTables)
        {
            // Processing, to-matrix and export nodes receive this object's Id; load,
            // multi-processing and merge nodes are built without it.
            var result = new ProcessingNode(numSupplTables, Id);
            result.FillColor = Color2.FromArgb(255, 240, 255, 240);
            result.LineColor = Color2.ForestGreen;
            result.DataType = DataType;
            return result;
        }

        public override FromMatrixNode CreateFromMatrixNode(int numSupplTables, int dataInId)
        {
            // Receives the id of the incoming matrix rather than this object's Id.
            var result = new FromMatrixNode(numSupplTables, dataInId);
            result.FillColor = Color2.FromArgb(255, 240, 255, 240);
            result.LineColor = Color2.ForestGreen;
            result.DataType = DataType;
            return result;
        }

        public override ToMatrixNode CreateToMatrixNode(int numSupplTables)
        {
            var result = new ToMatrixNode(numSupplTables, Id);
            result.FillColor = Color2.FromArgb(255, 240, 255, 240);
            result.LineColor = Color2.ForestGreen;
            result.DataType = DataType;
            return result;
        }

        public override MultiProcessingNode CreateMultiProcessingNode(int numSupplTables)
        {
            var result = new MultiProcessingNode(numSupplTables);
            result.FillColor = Color2.FromArgb(255, 240, 255, 240);
            result.LineColor = Color2.ForestGreen;
            result.DataType = DataType;
            return result;
        }

        public override MergeWithMatrixNode CreateMergeWithMatrixNode(int numSupplTables)
        {
            var result = new MergeWithMatrixNode(numSupplTables);
            result.FillColor = Color2.FromArgb(255, 240, 255, 240);
            result.LineColor = Color2.ForestGreen;
            result.DataType = DataType;
            return result;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the plugin does not implement the document
        /// interface; the same holds for every plugin cast below.
        /// </summary>
        public override void ExportAction(IExport export, Parameters parameters, ProcessInfo pinfo)
        {
            ((IDocumentExport) export).Export(parameters, this, pinfo);
        }

        public override void ProcessingAction(IProcessing processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            // The plugin may leave either array null, and both become empty arrays before matrices
            // and then documents are joined. Example: two matrices and a null document array give
            // a supplData of length two.
            IMatrixData[] supplMats = null;
            IDocumentData[] supplDocs = null;
            ((IDocumentProcessing) processing).ProcessData(this, parameters, ref supplMats, ref supplDocs, pinfo);
            supplMats = supplMats ?? new IMatrixData[0];
            supplDocs = supplDocs ?? new IDocumentData[0];
            supplData = supplMats.Concat<IData>(supplDocs.Cast<IData>()).ToArray();
        }

        public override void FromMatrixAction(IMatrixData inData, IFromMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            IMatrixData[] supplMats = null;
            IDocumentData[] supplDocs = null;
            ((IDocumentFromMatrix) processing).ProcessData(inData, this, parameters, ref supplMats, ref supplDocs, pinfo);
            supplMats = supplMats ?? new IMatrixData[0];
            supplDocs = supplDocs ?? new IDocumentData[0];
            supplData = supplMats.Concat<IData>(supplDocs.Cast<IData>()).ToArray();
        }

        internal override IMatrixData ToMatrixAction(IToMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            IMatrixData[] supplMats = null;
            IDocumentData[] supplDocs = null;
            // A fresh, empty MatrixData comes from CreateNewInstance and is handed to the plugin
            // to fill; that object is what this method returns.
            IMatrixData outData = (IMatrixData) CreateNewInstance(DataType.Matrix);
            ((IDocumentToMatrix) processing).ProcessData(this, outData, parameters, ref supplMats, ref supplDocs,
                pinfo);
            supplMats = supplMats ?? new IMatrixData[0];
            supplDocs = supplDocs ?? new IDocumentData[0];
            supplData = supplMats.Concat<IData>(supplDocs.Cast<IData>()).ToArray();
            return outData;
        }

        public override InternalData MultiProcessingAction(IMultiProcessing processing, InternalData[] data, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            IMatrixData[] supplMats = null;
            IDocumentData[] supplDocs = null;
            // Works on the data array rather than on this instance; CastData casts each element,
            // and the plugin's result is cast back to InternalData.
            InternalData result = (InternalData) ((IDocumentMultiProcessing) processing).ProcessData(CastData(data), parameters, ref supplMats,
                ref supplDocs, pinfo);
            supplMats = supplMats ?? new IMatrixData[0];
            supplDocs = supplDocs ?? new IDocumentData[0];
            supplData = supplMats.Concat<IData>(supplDocs.Cast<IData>()).ToArray();
            return result;
        }

        /// <summary>
        /// Works on data, which must be a document, rather than on this instance. Supplementary
        /// tables follow the same null-to-empty rule as ProcessingAction.
        /// </summary>
        public override InternalData MergeWithMatrixAction(IMergeWithMatrix processing, InternalData data, IMatrixData inMatrix, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            IMatrixData[] supplMats = null;
            IDocumentData[] supplDocs = null;
            InternalData result = (InternalData) ((IDocumentMergeWithMatrix) processing).ProcessData((IDocumentData) data, inMatrix, parameters,
                ref supplMats, ref supplDocs, pinfo);
            supplMats = supplMats ?? new IMatrixData[0];
            supplDocs = supplDocs ?? new IDocumentData[0];
            supplData = supplMats.Concat<IData>(supplDocs.Cast<IData>()).ToArray();
            return result;
        }

        internal override ExportNode CreateExportNode()
        {
            var result = new ExportNode(Id);
            result.FillColor = Color2.WhiteSmoke;
            result.LineColor = Color2.Brown;
            result.DataType = DataType;
            return result;
        }

        public override void LoadAction(IUpload upload, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            IMatrixData[] supplMats = null;
            IDocumentData[] supplDocs = null;
            ((IDocumentUpload) upload).LoadData(this, parameters, ref supplMats, ref supplDocs, pinfo);
            supplMats = supplMats ?? new IMatrixData[0];
            supplDocs = supplDocs ?? new IDocumentData[0];
            supplData = supplMats.Concat<IData>(supplDocs.Cast<IData>()).ToArray();
        }

        public override WorkflowEdge CreateWorkflowEdge()
        {
            // Edges leaving a document carry the Document type.
            return new WorkflowEdge { DataType = DataType.Document };
        }

        public override Parameters GetExportParameters(IExport export, ref string errorString)
        {
            return ((IDocumentExport) export).GetParameters(this, ref errorString);
        }

        public override Parameters GetProcessingParameters(IProcessing processing, ref string errorString)
        {
            return ((IDocumentProcessing) processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetToMatrixParameters(IToMatrix processing, ref string errorString)
        {
            return ((IDocumentToMatrix) processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetFromMatrixParameters(IMatrixData input, IFromMatrix processing, ref string errorString)
        {
            // Only the incoming matrix reaches the plugin here; this document is not passed,
            // unlike the merge case below, which passes both.
            return ((IDocumentFromMatrix) processing).GetParameters(input, ref errorString);
        }

        public override Parameters GetMergeWithMatrixParameters(IMatrixData input, IMergeWithMatrix processing, ref string errorString)
        {
            return ((IDocumentMergeWithMatrix) processing).GetParameters(this, input, ref errorString);
        }

        public override Parameters GetMultiProcessingParameters(InternalData[] inputData, IMultiProcessing processing, ref string errorString)
        {
            // Every input must be a document, because CastData casts each one.
            return ((IDocumentMultiProcessing) processing).GetParameters(CastData(inputData), ref errorString);
        }

        public override Parameters GetAnalysisParameters(IAnalysis analysis, ref string errorString)
        {
            return ((IDocumentAnalysis) analysis).GetParameters(this, ref errorString);
        }

        public override IAnalysisResult AnalysisAction(IAnalysis analysis, Parameters parameters, ProcessInfo pinfo)
        {
            return ((IDocumentAnalysis) analysis).AnalyzeData(this, parameters, pinfo);
        }

        /// <summary>
        /// The clone gets a fresh serial id from the parameterless constructor. The name is not
        /// copied here; the text, header and type lists are copied besides what
        /// Clone(InternalDataWithAnnotationColumns) fills.
        /// </summary>
        public override object Clone()
        {
            DocumentData clone = new DocumentData();
            Clone(clone);
            clone.Text = Text?.ToList();
            clone.Header = Header?.ToList();
            clone.Type = Type?.ToList();
            return clone;
        }

        public override IData Copy(int id)
        {
            // Copies the same lists as Clone but keeps the caller's id instead of consuming a
            // serial. Null lists stay null, and non-null ones become new lists, so a later
            // AddTextBlock on either object leaves the other unchanged.
            DocumentData clone = new DocumentData(id);
            Clone(clone);
            clone.Text = Text?.ToList();
            clone.Header = Header?.ToList();
            clone.Type = Type?.ToList();
            return clone;
        }

        /// <summary>
        /// Overrides the base Dispose without calling it, so the annotation column store is kept
        /// and its members stay usable.
        /// </summary>
        public override void Dispose()
        {
        }

        public override IData CreateNewInstance()
        {
            return new DocumentData();
        }

        /// <summary>
        /// Also overrides the base Clear without calling it, so the annotation columns and text
        /// blocks are left as they are.
        /// </summary>
        public override void Clear()
        {
        }

        public override DataType DataType { get { return DataType.Document;} }

        /// <summary>
        /// Equal when the runtime types match, the annotation rows and columns are equal and the
        /// text blocks agree in text, header and type, in order.
        /// </summary>
        public override bool Equals(IData other)
        {
            // A different runtime type never compares equal, even when its contents match.
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }
            DocumentData otherData = (DocumentData)other;
            return Equals(otherData) && ListEquals(Text, otherData.Text) && ListEquals(Header, otherData.Header) &&
                   ListEquals(Type, otherData.Type);
        }

        /// <summary>
        /// Two null lists are equal; a null and a non-null list are not.
        /// </summary>
        private static bool ListEquals<T>(List<T> a, List<T> b)
        {
            // SequenceEqual compares element by element with default equality, so strings and enum
            // values compare by value and order matters: ["a","b"] differs from ["b","a"].
            return a == null || b == null ? a == b : a.SequenceEqual(b);
        }

        /// <summary>
        /// Throws InvalidCastException at the first element that is not an IDocumentData; an empty
        /// input gives an empty array.
        /// </summary>
        private static IDocumentData[] CastData(IList<InternalData> inputData)
        {
            var result = new IDocumentData[inputData.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (IDocumentData)inputData[i];
            }
            return result;
        }
    }
}
