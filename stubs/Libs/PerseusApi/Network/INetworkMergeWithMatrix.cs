// Stand-in for the outside library PerseusApi.Network: an activity that merges a matrix into a network collection.
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusApi.Network {
    public interface INetworkMergeWithMatrix : IMergeWithMatrix, INetworkActivity {
        INetworkData ProcessData(INetworkData data, IMatrixData inMatrix, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);
        Parameters GetParameters(INetworkData data, IMatrixData inMatrix, ref string errString);
    }
}
