/*
 * Base class for the data objects that move through a workflow. It holds the metadata shared by
 * every kind (id, names, description, origin, creation date, user). It also declares the hooks
 * each kind implements: node and edge factories, plugin actions and parameter getters.
 * CreateNewInstance(DataType) builds a matrix or document by type, and FillClone copies the
 * metadata that Clone implementations in derived classes pass on.
 */
using System;
using System.Collections.Generic;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Data.Network;
using PerseusLibS.Workflow;
using PerseusApi.Network;
using PerseusApi.Matrix;

namespace PerseusLibS.Data
{
    [Serializable]
    public abstract class InternalData : IData2, ICloneable
    {
        /// <summary>
        /// Set by derived constructors, either from a caller or from the shared serial counter.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public string AltName { get; set; }
        public string Description { get; set; }
        public string Origin { get; set; }
        public DateTime CreationDate { get; set; }
        public string User { get; set; }

        protected InternalData()
        {
            // Every new object records the current OS user name and local time; clones overwrite
            // both through FillClone.
            User = Environment.UserName;
            CreationDate = DateTime.Now;
            Name = "";
        }

        /// <summary>
        /// Derived classes report their kind here, and node factories copy it onto the nodes they
        /// create.
        /// </summary>
        public abstract DataType DataType { get; }

        public abstract string TypeName { get; }

        public abstract Bitmap2 WorkflowImage { get; }

        /// <summary>
        /// Each factory returns a workflow node configured for this data kind.
        /// </summary>
        public abstract DataNode CreateDataNode();
        public abstract LoadNode CreateLoadNode(int numSupplTables);
        public abstract ProcessingNode CreateProcessingNode(int numSupplTables);
        public abstract FromMatrixNode CreateFromMatrixNode(int numSupplTables, int dataInId);
        public abstract ToMatrixNode CreateToMatrixNode(int numSupplTables);
        public abstract MultiProcessingNode CreateMultiProcessingNode(int numSupplTables);
        public abstract MergeWithMatrixNode CreateMergeWithMatrixNode(int numSupplTables);
        /// <summary>
        /// Each action receives a generic plugin, which the derived class casts to its
        /// kind-specific interface, and reports any supplementary tables through the out array.
        /// </summary>
        public abstract void LoadAction(IUpload upload, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables);
        public abstract void ExportAction(IExport export, Parameters parameters, ProcessInfo pinfo);
        public abstract void ProcessingAction(IProcessing processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables);
        public abstract void FromMatrixAction(IMatrixData inData, IFromMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData);
        internal abstract IMatrixData ToMatrixAction(IToMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData);
        public abstract InternalData MultiProcessingAction(IMultiProcessing processing, InternalData[] data, Parameters parameters, ProcessInfo pinfo, out IData[] supplData);
        public abstract InternalData MergeWithMatrixAction(IMergeWithMatrix processing, InternalData data, IMatrixData inMatrix, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables);
        public abstract IAnalysisResult AnalysisAction(IAnalysis analysis, Parameters parameters, ProcessInfo pinfo);
        internal abstract ExportNode CreateExportNode();
        public abstract WorkflowEdge CreateWorkflowEdge();

        /// <summary>
        /// Each getter asks the plugin for its parameters for this data; a problem can be reported
        /// through errorString.
        /// </summary>
        public abstract Parameters GetExportParameters(IExport export, ref string errorString);
        public abstract Parameters GetProcessingParameters(IProcessing processing, ref string errorString);
        public abstract Parameters GetToMatrixParameters(IToMatrix processing, ref string errorString);
        public abstract Parameters GetMergeWithMatrixParameters(IMatrixData input, IMergeWithMatrix processing, ref string errorString);
        public abstract Parameters GetFromMatrixParameters(IMatrixData input, IFromMatrix processing, ref string errorString);
        public abstract Parameters GetMultiProcessingParameters(InternalData[] inputData, IMultiProcessing processing, ref string errorString);
        public abstract Parameters GetAnalysisParameters(IAnalysis analysis, ref string errorString);

        public abstract object Clone();

        public abstract void Dispose();

        public abstract IData CreateNewInstance();
        public IData CreateNewInstance(DataType type)
        {
            // Matrix gives a new MatrixData, and Document gives a new DocumentData, which consumes
            // a serial id. Network and every other value give null, so callers must check the
            // result for those types.
            switch (type)
            {
                case DataType.Matrix: return new MatrixData();
                case DataType.Document: return new DocumentData();
                case DataType.Network: return null;
                default: return null;
            }
        }
        public virtual bool IsConsistent(out string errString)
        {
            // The default reports consistency with an empty message; derived classes can override
            // this to add checks.
            errString = "";
            return true;
        }

        protected void FillClone(InternalData idataClone)
        {
            // Id and Name are not copied, so the clone keeps the values its own constructor set,
            // for example a fresh serial id and an empty name.
            idataClone.AltName = AltName;
            idataClone.Description = Description;
            idataClone.Origin = Origin;
            idataClone.CreationDate = CreationDate;
            idataClone.User = User;
        }

        public INetworkInfo CreateNetworkInfo(IGraph graph, IDataWithAnnotationColumns nodeTable,
            Dictionary<INode, int> nodeIndex, IDataWithAnnotationColumns edgeTable, Dictionary<IEdge, int> edgeIndex,
            string name)
        {
            // Uses none of this object's state and only builds a NetworkInfo from the arguments.
            return new NetworkInfo(graph, nodeTable, nodeIndex, edgeTable, edgeIndex, name);
        }
        
        /// <summary>
        /// Like Clone, but the caller chooses the id of the copy.
        /// </summary>
        public abstract IData Copy(int id);

        public abstract void Clear();

        public abstract bool Equals(IData other);
    }
}
