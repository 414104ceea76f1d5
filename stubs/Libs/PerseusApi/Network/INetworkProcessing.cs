// Stand-in for the outside library PerseusApi.Network: an activity that changes a network collection in place.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Network {
    public interface INetworkProcessing : IProcessing, INetworkActivity {
        void ProcessData(INetworkData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
        Parameters GetParameters(INetworkData data, ref string errString);
    }
}
