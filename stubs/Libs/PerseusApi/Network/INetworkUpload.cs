// Stand-in for the outside library PerseusApi.Network: an activity that loads a network collection.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Network {
    public interface INetworkUpload : IUpload, INetworkActivity {
        void LoadData(INetworkData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
    }
}
