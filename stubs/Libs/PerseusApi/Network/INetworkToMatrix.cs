// Stand-in for the outside library PerseusApi.Network: an activity that makes a matrix from a network collection.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Network {
    public interface INetworkToMatrix : IToMatrix, INetworkActivity {
        void ProcessData(INetworkData inData, IMatrixData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(INetworkData data, ref string errString);
    }
}
