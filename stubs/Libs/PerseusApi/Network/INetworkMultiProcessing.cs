// Stand-in for the outside library PerseusApi.Network: an activity that makes one network collection from several.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Network {
    public interface INetworkMultiProcessing : IMultiProcessing, INetworkActivity {
        INetworkOutput ProcessData(INetworkData[] inputData, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
        Parameters GetParameters(INetworkData[] inputData, ref string errString);
    }
}
