// Stand-in for the outside library PerseusApi.Sequence: an activity that makes a sequence data from a matrix.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Sequence {
    public interface ISequenceFromMatrix : IFromMatrix {
        void ProcessData(IMatrixData inData, ISequenceData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
