// Stand-in for the outside library PerseusApi.Network: an activity that makes a network collection from a matrix.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Network {
    public interface INetworkFromMatrix : IFromMatrix, INetworkActivity {
        void ProcessData(IMatrixData inData, INetworkData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
