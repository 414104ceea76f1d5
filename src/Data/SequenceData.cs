/*
 * Holds a workflow data set of sequence entries and hands it to plug-ins. Each entry is a
 * SequenceInfo, which holds parallel lists of amino-acid sequences and ids plus its own annotation
 * columns. AddSequence appends the entry together with its name and description on the column
 * lists, so entry i and column i describe the same item. Each plug-in action casts the generic
 * plug-in interface to its sequence-specific form and passes this instance, so a plug-in of
 * another kind fails with an InvalidCastException. Clone and Copy rebuild the entry list by
 * cloning each entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Mol;
using BaseLibS.Num;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusApi.Sequence;
using PerseusLibS.Workflow;

namespace PerseusLibS.Data
{
    [Serializable]
    public sealed class SequenceData : InternalDataWithAnnotationRows, ISequenceData
    {
        /// <summary>
        /// Pre-increments the workflow-wide serial counter before chaining, so a counter at 0 gives
        /// this instance id 1 and the next default-constructed instance id 2.
        /// </summary>
        public SequenceData()
            : this(++PerseusWorkflowModel.serial)
        {
        }

        /// <summary>
        /// One entry per column; kept in the same order as ColumnNames so that index-based
        /// operations stay aligned.
        /// </summary>
        private List<SequenceInfo> sequences = new List<SequenceInfo>();
        public SequenceType SequenceType { get; set; }
        /// <summary>
        /// Takes a caller-chosen id instead of drawing from the serial counter; Copy uses this
        /// path.
        /// </summary>
        public SequenceData(int id)
        {
            Id = id;
        }

        /// <summary>
        /// Indexes entries by column position; an index outside 0..count-1 throws from the
        /// underlying List.
        /// </summary>
        public ISequenceInfo this[int i]
        {
            get { return sequences[i]; }
        }

        /// <summary>
        /// The new entry starts with a single sequence whose id is the column name; the three
        /// appends must happen together or column i and entry i would refer to different items.
        /// </summary>
        public void AddSequence(string sequence, string name, string description)
        {
            SequenceInfo si = new SequenceInfo(sequence, name);
            ColumnNames.Add(name);
            ColumnDescriptions.Add(description);
            sequences.Add(si);
        }

        public override string TypeName
        {
            get { return "sequence"; }
        }

        public override Bitmap2 WorkflowImage
        {
            get { return null; }
        }

        /// <summary>
        /// The entry list is reduced with the same column indices as the base selection, keeping
        /// entries in step with the remaining columns.
        /// </summary>
        public override void ExtractColumns(int[] cols)
        {
            base.ExtractColumns(cols);
            sequences = sequences.SubList(cols);
        }

        public override DataNode CreateDataNode()
        {
            // Data nodes take their colors from shared constants, while the other node factories
            // below set colors inline.
            return new DataNode(this)
            {
                FillColor = PerseusConstants.sequenceFillColor,
                LineColor = PerseusConstants.sequenceLineColor
            };
        }

        public override LoadNode CreateLoadNode(int numSupplTables)
        {
            return new LoadNode(numSupplTables)
            {
                FillColor = Color2.LightYellow,
                LineColor = Color2.Gold,
                DataType = DataType
            };
        }

        /// <summary>
        /// Processing, from-matrix, to-matrix, multi-processing and merge nodes all share the same
        /// pale green fill and forest green border.
        /// </summary>
        public override ProcessingNode CreateProcessingNode(int numSupplTables)
        {
            return new ProcessingNode(numSupplTables, Id)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
            };
        }

        public override FromMatrixNode CreateFromMatrixNode(int numSupplTables, int dataInId)
        {
            return new FromMatrixNode(numSupplTables, dataInId)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
            };
        }

        public override ToMatrixNode CreateToMatrixNode(int numSupplTables)
        {
            return new ToMatrixNode(numSupplTables, Id)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
            };
        }

        public override MultiProcessingNode CreateMultiProcessingNode(int numSupplTables)
        {
            return new MultiProcessingNode(numSupplTables)
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen,
                DataType = DataType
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

        public override void ExportAction(IExport export, Parameters parameters, ProcessInfo pinfo)
        {
            ((ISequenceExport)export).Export(parameters, this, pinfo);
        }

        /// <summary>
        /// supplTables is set to null first because it is an out parameter; the plug-in may replace
        /// it through the ref argument.
        /// </summary>
        public override void ProcessingAction(IProcessing processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables)
        {
            supplTables = null;
            ((ISequenceProcessing)processing).ProcessData(this, parameters, ref supplTables, pinfo);
        }

        /// <summary>
        /// Here the matrix is the input and this sequence instance is the target the plug-in fills.
        /// </summary>
        public override void FromMatrixAction(IMatrixData inData, IFromMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            supplData = null;
            ((ISequenceFromMatrix)processing).ProcessData(inData, this, parameters, ref supplData, pinfo);
        }

        /// <summary>
        /// The output matrix is created through CreateNewInstance(DataType.Matrix) and filled in
        /// place by the plug-in.
        /// </summary>
        internal override IMatrixData ToMatrixAction(IToMatrix processing, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            supplData = null;
            IMatrixData outData = (IMatrixData)CreateNewInstance(DataType.Matrix);
            ((ISequenceToMatrix)processing).ProcessData(this, outData, parameters, ref supplData, pinfo);
            // Returned as created and filled; no check is made on what the plug-in wrote.
            return outData;
        }

        public override InternalData MultiProcessingAction(IMultiProcessing processing, InternalData[] data, Parameters parameters, ProcessInfo pinfo, out IData[] supplData)
        {
            supplData = null;
            // The inputs are recast one by one through CastData, and the plug-in's result must
            // itself be an InternalData or the cast throws.
            return (InternalData)((ISequenceMultiProcessing)processing).ProcessData(CastData(data), parameters, ref supplData, pinfo);
        }

        public override InternalData MergeWithMatrixAction(IMergeWithMatrix processing, InternalData data, IMatrixData inMatrix, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables)
        {
            supplTables = null;
            // Works on data, which must be an ISequenceData, rather than on this instance.
            return (InternalData)((ISequenceMergeWithMatrix)processing).ProcessData((ISequenceData)data, inMatrix, parameters, ref supplTables, pinfo);
        }

        internal override ExportNode CreateExportNode()
        {
            return new ExportNode(Id)
            {
                FillColor = Color2.WhiteSmoke,
                LineColor = Color2.Brown,
                DataType = DataType
            };
        }

        /// <summary>
        /// This instance is the target that the uploader fills.
        /// </summary>
        public override void LoadAction(IUpload upload, Parameters parameters, ProcessInfo pinfo, out IData[] supplTables)
        {
            supplTables = null;
            ((ISequenceUpload)upload).LoadData(this, parameters, ref supplTables, pinfo);
        }


        public override WorkflowEdge CreateWorkflowEdge()
        {
            return new WorkflowEdge() { DataType = DataType.Sequence };
        }

        /// <summary>
        /// Each parameter getter casts the plug-in and forwards errorString by reference so the
        /// plug-in can report why parameters could not be built.
        /// </summary>
        public override Parameters GetExportParameters(IExport export, ref string errorString)
        {
            return ((ISequenceExport)export).GetParameters(this, ref errorString);
        }

        public override Parameters GetProcessingParameters(IProcessing processing, ref string errorString)
        {
            return ((ISequenceProcessing)processing).GetParameters(this, ref errorString);
        }

        public override Parameters GetToMatrixParameters(IToMatrix processing, ref string errorString)
        {
            return ((ISequenceToMatrix)processing).GetParameters(this, ref errorString);
        }

        /// <summary>
        /// The parameters depend only on the input matrix; this instance is not passed to the
        /// plug-in.
        /// </summary>
        public override Parameters GetFromMatrixParameters(IMatrixData input, IFromMatrix processing, ref string errorString)
        {
            return ((ISequenceFromMatrix)processing).GetParameters(input, ref errorString);
        }

        /// <summary>
        /// Unlike MergeWithMatrixAction, parameter building uses this instance rather than a
        /// separate data argument.
        /// </summary>
        public override Parameters GetMergeWithMatrixParameters(IMatrixData input, IMergeWithMatrix processing, ref string errorString)
        {
            return ((ISequenceMergeWithMatrix)processing).GetParameters(this, input, ref errorString);
        }

        public override Parameters GetMultiProcessingParameters(InternalData[] inputData, IMultiProcessing processing, ref string errorString)
        {
            return ((ISequenceMultiProcessing)processing).GetParameters(CastData(inputData), ref errorString);
        }

        public override IAnalysisResult AnalysisAction(IAnalysis analysis, Parameters parameters, ProcessInfo pinfo)
        {
            return ((ISequenceAnalysis)analysis).AnalyzeData(this, parameters, pinfo);
        }


        public override Parameters GetAnalysisParameters(IAnalysis analysis, ref string errorString)
        {
            return ((ISequenceAnalysis)analysis).GetParameters(this, ref errorString);
        }

        /// <summary>
        /// The result draws a fresh serial id; the base Clone transfers the inherited state, then
        /// each entry is cloned individually.
        /// </summary>
        public override object Clone()
        {
            SequenceData result = new SequenceData();
            Clone(result);
            result.SequenceType = SequenceType;
            foreach (SequenceInfo si in sequences)
            {
                result.sequences.Add((SequenceInfo)si.Clone());
            }
            return result;
        }

        /// <summary>
        /// Same copying as Clone, but the result keeps the given id instead of drawing a new one.
        /// </summary>
        public override IData Copy(int id)
        {
            SequenceData result = new SequenceData(id);
            Clone(result);
            result.SequenceType = SequenceType;
            foreach (SequenceInfo si in sequences)
            {
                result.sequences.Add((SequenceInfo)si.Clone());
            }
            return result;
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Returns an empty instance with a new serial id; no entries or columns are carried over.
        /// </summary>
        public override IData CreateNewInstance()
        {
            return new SequenceData();
        }

        public override void Clear()
        {
        }

        public override DataType DataType { get { return DataType.Sequence; } }

        /// <summary>
        /// Equal when the runtime types match, the annotation rows and columns are equal and both
        /// hold the same sequence entries in the same order: same sequences, ids and annotation
        /// columns.
        /// </summary>
        public override bool Equals(IData other)
        {
            // Requires the exact runtime type, so a subclass instance never compares equal.
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }
            SequenceData otherData = (SequenceData)other;
            if (!Equals(otherData) || SequenceType != otherData.SequenceType || sequences.Count != otherData.sequences.Count)
            {
                return false;
            }
            // Per entry, sequence counts and annotation columns are checked before the inner loop;
            // for example, entries holding 2 and 3 sequences fail without comparing any text.
            for (int i = 0; i < sequences.Count; i++)
            {
                SequenceInfo a = sequences[i];
                SequenceInfo b = otherData.sequences[i];
                if (a.AlignmentCount != b.AlignmentCount || !a.Equals((IDataWithAnnotationColumns)b))
                {
                    return false;
                }
                for (int j = 0; j < a.AlignmentCount; j++)
                {
                    // Sequences and ids are compared as strings by value, position by position.
                    if (a.GetSequenceAt(j, false) != b.GetSequenceAt(j, false) || a.GetIdAt(j) != b.GetIdAt(j))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An empty input yields an empty array; any item that is not an ISequenceData throws
        /// InvalidCastException.
        /// </summary>
        private static ISequenceData[] CastData(IList<InternalData> inputData)
        {
            ISequenceData[] output = new ISequenceData[inputData.Count];
            for (int i = 0; i < output.Length; i++)
            {
                output[i] = (ISequenceData)inputData[i];
            }
            return output;
        }
    }

    /// <summary>
    /// Keeps sequences and ids as parallel lists: index i of one belongs with index i of the other.
    /// </summary>
    [Serializable]
    sealed class SequenceInfo : DataWithAnnotationColumns, ISequenceInfo
    {
        private List<AaSequence> sequences = new List<AaSequence>();
        private List<string> ids = new List<string>();
        internal SequenceInfo(string sequence, string id)
        {
            sequences.Add(new AaSequence(sequence));
            ids.Add(id);
        }

        /// <summary>
        /// Starts with empty lists; only Clone uses it, and it fills both lists afterwards.
        /// </summary>
        private SequenceInfo()
        {
        }

        public string GetSequenceAt(int index, bool aligned)
        {
            return sequences[index].ToString();
        }

        public int AlignmentCount
        {
            get { return sequences.Count; }
        }

        public string GetIdAt(int index)
        {
            return ids[index];
        }

        /// <summary>
        /// Builds the full sequence string and then indexes it, so position is zero-based and must
        /// be below that sequence's length.
        /// </summary>
        public char GetLetterAt(int seqInd, int position)
        {
            return sequences[seqInd].ToString()[position];
        }

        /// <summary>
        /// Returns one string per stored sequence, in storage order.
        /// </summary>
        public string[] GetSequences(bool aligned)
        {
            string[] output = new string[sequences.Count];
            for (int i = 0; i < output.Length; i++)
                output[i] = GetSequenceAt(i, aligned);
            return output;
        }

        /// <summary>
        /// The ids go through CloneX and each AaSequence is cloned, so the result does not share
        /// sequence objects; the base Clone then handles the annotation columns.
        /// </summary>
        public object Clone()
        {
            SequenceInfo result = new SequenceInfo
            {
                ids = CloneX(ids),
                sequences = new List<AaSequence>()
            };
            foreach (AaSequence aa in sequences)
            {
                result.sequences.Add((AaSequence)aa.Clone());
            }
            Clone(result);
            return result;
        }

        public override int RowCount
        {
            // Rows follow the Length of the first sequence only; a null or empty list gives 0, and
            // the lengths of the other sequences are not consulted.
            get { return sequences == null ? 0 : sequences.Count == 0 ? 0 : sequences[0].Length; }
        }
    }

    /// <summary>
    /// Serializes each string array in packed form: a count under "Length", then for array i a
    /// packed string under "Value"+i and its index array under "Ind"+i.
    /// </summary>
    [Serializable]
    public class StringVectors : ISerializable
    {
        public List<string[]> StringVecs { get; set; } = new List<string[]>();

        public StringVectors()
        {
        }

        private StringVectors(SerializationInfo info, StreamingContext context)
        {
            // The count written by GetObjectData sets how many Value/Ind pairs are read; for
            // example, a count of 2 reads Value0, Ind0, Value1 and Ind1.
            int count = info.GetInt32("Length");
            StringVecs.Clear();
            for (int i = 0; i < count; i++)
            {
                string valueString = (string)info.GetValue("Value" + i, typeof(string));
                int[] indices = (int[])info.GetValue("Ind" + i, typeof(int[]));
                StringVecs.Add(ArrayUtils.UnpackArrayOfStrings(valueString, indices));
            }
        }


        /// <summary>
        /// LinkDemand requires the immediate caller to hold serialization formatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int count = StringVecs.Count;
            info.AddValue("Length", count);
            for (int i = 0; i < count; i++)
            {
                ArrayUtils.PackArrayOfStrings(StringVecs[i], out string packedValueString, out int[] indices);
                info.AddValue("Value" + i, packedValueString);
                info.AddValue("Ind" + i, indices);
            }
        }
    }

    /// <summary>
    /// The count field rises on every Add call, and each flag counter rises only on calls where its
    /// flag is true; for example, two calls of Add(true, false, true, false) give count 2,
    /// goccCount 2, gomfCount 2 and the others 0.
    /// </summary>
    public class UniprotCounter
    {
        public int count;
        public int goccCount;
        public int gobpCount;
        public int gomfCount;
        public int keggCount;

        public void Add(bool hasGocc, bool hasGobp, bool hasGomf, bool hasKegg)
        {
            count++;
            if (hasGobp)
                gobpCount++;
            if (hasGocc)
                goccCount++;
            if (hasGomf)
                gomfCount++;
            if (hasKegg)
                keggCount++;
        }
    }
}
