// Stand-in for the outside library PerseusApi.Sequence: an activity that makes a matrix from a sequence data.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Sequence {
    public interface ISequenceToMatrix : IToMatrix {
        void ProcessData(ISequenceData inData, IMatrixData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(ISequenceData data, ref string errString);
    }
}
