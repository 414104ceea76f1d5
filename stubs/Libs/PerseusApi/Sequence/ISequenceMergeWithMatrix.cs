// Stand-in for the outside library PerseusApi.Sequence: an activity that merges a matrix into a sequence data.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Sequence {
    public interface ISequenceMergeWithMatrix : IMergeWithMatrix {
        ISequenceData ProcessData(ISequenceData data, IMatrixData inMatrix, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(ISequenceData data, IMatrixData inMatrix, ref string errString);
    }
}
