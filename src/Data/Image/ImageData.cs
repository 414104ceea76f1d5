/*
 * Holds an image collection as an ordered list of subjects, reachable by index or by enumeration,
 * together with annotation rows from the base class and an optional list of event names. It plugs
 * into the workflow by casting each generic step (load, export, processing, analysis, matrix
 * conversion, merge) to the image-specific plugin interface and handing itself to it, and it
 * supplies the colored nodes drawn for those steps. Images go either into the last session of the
 * most recently added subject or into a subject and session chosen by index, so a subject with at
 * least one session must exist before any image is added.
 */
using BaseLibS.Api.Image;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Param;
using BaseLibS.Util;
using PerseusApi.Generic;
using PerseusApi.Image;
using PerseusApi.Matrix;
using PerseusLibS.Workflow;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PerseusLibS.Data.Image
{
    [Serializable]
    public sealed class ImageData : InternalDataWithAnnotationRows, IImageData, IEnumerable<IImageSubject>
    {
        /// <summary>
        /// Stays null until the first AddEventName call, and GetEventNames returns it as is, so
        /// callers must handle null.
        /// </summary>
        private string[] eventNames { get; set; }
        /// <summary>
        /// Each parameterless construction increments the shared workflow serial and takes the new
        /// value as Id, so two instances built this way never share an Id.
        /// </summary>
        public ImageData() : this(++PerseusWorkflowModel.serial)
        {
        }

        /// <summary>
        /// Subjects in insertion order; index i here is the subject index used by the indexer, the
        /// At methods and the processing wrappers.
        /// </summary>
        readonly List<IImageSubject> subjectList = new List<IImageSubject>();
        public ImageData(int id)
        {
            this.Id = id;
        }

        public override void Clear()
        {
            base.Clear();
            this.subjectList.Clear();
        }

        public override bool Equals(IData other)
        {
            // The exact runtime type must match, so an instance of any other IData type is never
            // equal even if it holds the same annotations.
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }
            var otherData = (ImageData)other;
            // Equals(otherData) binds to the base equality over annotation rows and columns, not
            // back to this override, so there is no recursion here.
            return Equals(otherData) && this.SequenceEqual(otherData);
        }

        public override string ToString()
        {
            return this.Name;
        }

        public override DataType DataType => DataType.Image;

        public override string TypeName => "Image collection";

        public override Bitmap2 WorkflowImage => PerseusConstants.GetImage("Image2.png");

        public override WorkflowEdge CreateWorkflowEdge()
        {
            return new WorkflowEdge { DataType = DataType.Image };
        }

        public override Parameters GetExportParameters(IExport export, ref string errorString)
        {
            return ((IImageExport)export).GetParameters(this, ref errorString);
        }

        public override Parameters GetProcessingParameters(IProcessing processing, ref string errorString)
        {
            return ((IImageProcessing)processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetToMatrixParameters(IToMatrix processing, ref string errorString)
        {
            return ((IImageToMatrix)processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetFromMatrixParameters(IMatrixData input, IFromMatrix processing, ref string errorString)
        {
            return ((IImageFromMatrix)processing).GetParameters(input, ref errorString);
        }

        public override Parameters GetMergeWithMatrixParameters(IMatrixData input, IMergeWithMatrix processing, ref string errorString)
        {
            return ((IImageMergeWithMatrix)processing).GetParameters(this, input, ref errorString);
        }

        public override Parameters GetMultiProcessingParameters(InternalData[] inputData, IMultiProcessing processing, ref string errorString)
        {
            return ((IImageMultiProcessing)processing).GetParameters(CastData(inputData), ref errorString);
        }

        public override Parameters GetAnalysisParameters(IAnalysis analysis, ref string errorString)
        {
            return ((IImageAnalysis)analysis).GetParameters(this, ref errorString);
        }

        /// <summary>
        /// Makes a deep copy with a fresh serial Id from the parameterless constructor: annotation
        /// rows are copied through the base helper and every subject is cloned, so changing the
        /// clone's subjects leaves this instance untouched.
        /// </summary>
        public override object Clone()
        {
            ImageData clone = new ImageData
            {
                eventNames = (string[])this.eventNames?.Clone(),
            };
            clone.CopyAnnotationRowsFrom(this);
            foreach (IImageSubject subject in this.subjectList)
            {
                // Each subject must implement ICloneable, otherwise this cast throws
                // InvalidCastException and no clone is returned.
                clone.subjectList.Add((IImageSubject)((ICloneable)subject).Clone());
            }

            return clone;
        }

        /// <summary>
        /// Same deep copy of annotation rows and subjects as Clone, but the caller supplies the Id
        /// instead of taking the next serial.
        /// </summary>
        public override IData Copy(int id)
        {
            ImageData clone = new ImageData(id);
            clone.CopyAnnotationRowsFrom(this);
            foreach (IImageSubject subject in this.subjectList)
            {
                clone.subjectList.Add((IImageSubject)((ICloneable)subject).Clone());
            }

            return clone;
        }

        public override IData CreateNewInstance()
        {
            return new ImageData();
        }

        /// <summary>
        /// The supplementary-table array is sized from the uploader's declared count before loading
        /// and passed by reference, so the uploader can fill its slots or replace the array.
        /// </summary>
        public override void LoadAction(IUpload upload, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables)
        {
            var iupload = (IImageUpload)upload;
            supplTables = new IData[iupload.NumSupplTables];
            iupload.LoadData(this, parameters, ref supplTables, pinfo);
        }

        public override void ExportAction(IExport export, Parameters parameters, ProcessInfo pinfo)
        {
            ((IImageExport)export).Export(parameters, this, pinfo);
        }

        public override void ProcessingAction(IProcessing processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables)
        {
            // Starts as null; the processing may assign supplementary tables through the
            // reference, otherwise the caller receives null.
            supplTables = null;
            ((IImageProcessing)processing).ProcessData(this, parameters, ref supplTables, pinfo);
        }

        public override void FromMatrixAction(IMatrixData inData, IFromMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            supplData = null;
            ((IImageFromMatrix)processing).ProcessData(inData, this, parameters, ref supplData, pinfo);
        }

        internal override IMatrixData ToMatrixAction(IToMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            supplData = null;
            // The matrix is created empty here and filled by the plugin, so the returned object is
            // always this new instance, never one from the plugin.
            var output = (IMatrixData)this.CreateNewInstance(DataType.Matrix);
            ((IImageToMatrix)processing).ProcessData(this, output, parameters, ref supplData, pinfo);
            return output;
        }

        public override InternalData MultiProcessingAction(IMultiProcessing processing, InternalData[] data, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            supplData = null;
            // Every input item is cast to IImageData first, and the plugin's result must derive
            // from InternalData or this cast throws.
            return (InternalData)((IImageMultiProcessing)processing).ProcessData(CastData(data), parameters, ref supplData, pinfo);
        }

        public override InternalData MergeWithMatrixAction(IMergeWithMatrix processing, InternalData data, IMatrixData inMatrix, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables)
        {
            supplTables = null;
            // Works on data, which must be an IImageData, rather than on this instance.
            return (InternalData)((IImageMergeWithMatrix)processing).ProcessData((IImageData)data, inMatrix, parameters, ref supplTables, pinfo);
        }

        public override IAnalysisResult AnalysisAction(IAnalysis analysis, Parameters parameters, ProcessInfo pinfo)
        {
            return ((IImageAnalysis)analysis).AnalyzeData(this, parameters, pinfo);
        }

        internal override ExportNode CreateExportNode()
        {
            return new ExportNode(this.Id) { FillColor = Color2.WhiteSmoke, LineColor = Color2.Brown, DataType = this.DataType };
        }

        /// <summary>
        /// Both enumerators walk the same list in insertion order; this typed one is what
        /// SequenceEqual in Equals uses, so subject order matters for equality.
        /// </summary>
        IEnumerator<IImageSubject> IEnumerable<IImageSubject>.GetEnumerator()
        {
            return this.subjectList.GetEnumerator();
        }

        public IEnumerator GetEnumerator()
        {
            return this.subjectList.GetEnumerator();
        }

        public override DataNode CreateDataNode()
        {
            return new DataNode(this) { FillColor = PerseusConstants.networkFillColor, LineColor = PerseusConstants.networkLineColor };
        }

        public override LoadNode CreateLoadNode(int numSupplTables)
        {
            return new LoadNode(numSupplTables) { FillColor = Color2.LightYellow, LineColor = Color2.Gold, DataType = this.DataType };
        }

        public override ProcessingNode CreateProcessingNode(int numSupplTables)
        {
            return new ProcessingNode(numSupplTables, this.Id)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = this.DataType
            };
        }

        public override FromMatrixNode CreateFromMatrixNode(int numSupplTables, int dataInId)
        {
            return new FromMatrixNode(numSupplTables, dataInId)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = this.DataType
            };
        }

        public override ToMatrixNode CreateToMatrixNode(int numSupplTables)
        {
            return new ToMatrixNode(numSupplTables, this.Id)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = this.DataType
            };
        }

        public override MultiProcessingNode CreateMultiProcessingNode(int numSupplTables)
        {
            return new MultiProcessingNode(numSupplTables)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = this.DataType
            };
        }

        public override MergeWithMatrixNode CreateMergeWithMatrixNode(int numSupplTables)
        {
            return new MergeWithMatrixNode(numSupplTables)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
            };
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Casts element by element, preserving order; an element that is not an IImageData throws
        /// InvalidCastException, so every input to a multi-processing step must be image data.
        /// </summary>
        private static IImageData[] CastData(IList<InternalData> inputData)
        {
            IImageData[] casted = new IImageData[inputData.Count];
            for (int i = 0; i < casted.Length; i++)
            {
                casted[i] = (IImageData)inputData[i];
            }

            return casted;
        }

        public void AddSubject(string name, SubjectData subjectData)
        {
            // Appended at the end, so it becomes the subject that AddAnat, AddFunc, AddDwi and
            // AddParMap write into.
            subjectList.Add(new Subject(name, subjectData));
        }

        /// <summary>
        /// Adds one 3D volume as an anatomical image to the last session of the last subject; with
        /// two subjects whose last has three sessions, it lands in subject 1, session 2.
        /// </summary>
        public void AddAnat(float[,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            // Both checks throw a plain Exception rather than creating a subject or session, so
            // callers must add a subject with a session first.
            if (subjectList.Count == 0)
            {
                throw new Exception("Subject list is empty.");
            }
            Subject subject = (Subject)subjectList[subjectList.Count - 1];
            if (subject.SessionCount == 0)
            {
                throw new Exception("No sessions.");
            }
            // The casts to Subject and Session assume the concrete types created by AddSubject; a
            // subject of another IImageSubject type added through cloning would fail here.
            Session session = (Session)subject.GetSessionAt(subject.SessionCount - 1);
            session.AddAnat(new SingleImage(data, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Adds a time series of 3D volumes with its repetition time as a functional run, again
        /// only to the last session of the last subject.
        /// </summary>
        public void AddFunc(float[][,,] data, float repetitionTimeSeconds, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            if (subjectList.Count == 0)
            {
                throw new Exception("Subject list is empty.");
            }
            Subject subject = (Subject)subjectList[subjectList.Count - 1];
            if (subject.SessionCount == 0)
            {
                throw new Exception("No sessions.");
            }
            Session session = (Session)subject.GetSessionAt(subject.SessionCount - 1);
            session.AddFunc(new ImageSeries(data, repetitionTimeSeconds, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Same targeting and checks as AddFunc, but the series is stored as diffusion data.
        /// </summary>
        public void AddDwi(float[][,,] data, float repetitionTimeSeconds, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            if (subjectList.Count == 0)
            {
                throw new Exception("Subject list is empty.");
            }
            Subject subject = (Subject)subjectList[subjectList.Count - 1];
            if (subject.SessionCount == 0)
            {
                throw new Exception("No sessions.");
            }
            Session session = (Session)subject.GetSessionAt(subject.SessionCount - 1);
            session.AddDwi(new ImageSeries(data, repetitionTimeSeconds, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Stores a single 3D volume as a parameter map in the last session of the last subject.
        /// </summary>
        public void AddParMap(float[,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            if (subjectList.Count == 0)
            {
                throw new Exception("Subject list is empty.");
            }
            Subject subject = (Subject)subjectList[subjectList.Count - 1];
            if (subject.SessionCount == 0)
            {
                throw new Exception("No sessions.");
            }
            Session session = (Session)subject.GetSessionAt(subject.SessionCount - 1);
            session.AddParMap(new SingleImage(data, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Targets an explicit subject and session instead of the last ones; for example subInd 0
        /// and sesInd 1 need at least one subject whose session count is at least 2.
        /// </summary>
        public void AddAnatAt(int subInd, int sesInd, float[,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            // Only the upper bound is checked; a negative subInd passes and the list indexer then
            // throws ArgumentOutOfRangeException.
            if (!(subjectList.Count > subInd))
            {
                throw new Exception("Subject Index out of range.");
            }
            Subject subject = (Subject)subjectList[subInd];
            if (!(subject.SessionCount > sesInd))
            {
                throw new Exception("Session Index out of range.");
            }
            Session session = (Session)subject.GetSessionAt(sesInd);
            session.AddAnat(new SingleImage(data, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Takes a series of volumes and stores it through the session's anatomical slot, with no
        /// repetition time in its signature.
        /// </summary>
        public void AddDefAt(int subInd, int sesInd, float[][,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            if (!(subjectList.Count > subInd))
            {
                throw new Exception("Subject Index out of range.");
            }
            Subject subject = (Subject)subjectList[subInd];
            if (!(subject.SessionCount > sesInd))
            {
                throw new Exception("Session Index out of range.");
            }
            Session session = (Session)subject.GetSessionAt(sesInd);
            session.AddAnat(new ImageSeries(data, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Indexed variant of AddFunc with the same range checks as AddAnatAt.
        /// </summary>
        public void AddFuncAt(int subInd, int sesInd, float[][,,] data, float repetitionTimeSeconds, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            if (!(subjectList.Count > subInd))
            {
                throw new Exception("Subject Index out of range.");
            }
            Subject subject = (Subject)subjectList[subInd];
            if (!(subject.SessionCount > sesInd))
            {
                throw new Exception("Session Index out of range.");
            }
            Session session = (Session)subject.GetSessionAt(sesInd);
            session.AddFunc(new ImageSeries(data, repetitionTimeSeconds, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Indexed variant of AddDwi with the same range checks as AddAnatAt.
        /// </summary>
        public void AddDwiAt(int subInd, int sesInd, float[][,,] data, float repetitionTimeSeconds, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            if (!(subjectList.Count > subInd))
            {
                throw new Exception("Subject Index out of range.");
            }
            Subject subject = (Subject)subjectList[subInd];
            if (!(subject.SessionCount > sesInd))
            {
                throw new Exception("Session Index out of range.");
            }
            Session session = (Session)subject.GetSessionAt(sesInd);
            session.AddDwi(new ImageSeries(data, repetitionTimeSeconds, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        /// <summary>
        /// Indexed variant of AddParMap with the same range checks as AddAnatAt.
        /// </summary>
        public void AddParMapAt(int subInd, int sesInd, float[,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, IImageMetadata metadata = null, string name = "")
        {
            if (!(subjectList.Count > subInd))
            {
                throw new Exception("Subject Index out of range.");
            }
            Subject subject = (Subject)subjectList[subInd];
            if (!(subject.SessionCount > sesInd))
            {
                throw new Exception("Session Index out of range.");
            }
            Session session = (Session)subject.GetSessionAt(sesInd);
            session.AddParMap(new SingleImage(data, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata));
        }

        public string[] GetEventNames()
        {
            return eventNames;
        }

        /// <summary>
        /// Builds a new array on every call: from ["a"], adding "b" yields ["a","b"], and an array
        /// returned earlier by GetEventNames keeps its old contents. Duplicates are not filtered.
        /// </summary>
        public void AddEventName(string name)
        {
            if (this.eventNames != null)
            {
                List<string> eventNamesList = new List<string>(this.eventNames);
                eventNamesList.Add(name);
                this.eventNames = eventNamesList.ToArray();
            }
            else
            {
                this.eventNames = new string[] { name };
            }
        }

        /// <summary>
        /// Indexes the subject list directly, so an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IImageSubject this[int i] => this.subjectList[i];

        public int Count => subjectList.Count;

        public override bool IsConsistent(out string errString)
        {
            base.IsConsistent(out errString);
            return true;
        }
    }
}
