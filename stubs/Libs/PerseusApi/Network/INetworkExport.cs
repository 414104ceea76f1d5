// Stand-in for the outside library PerseusApi.Network: an activity that writes a network collection out.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Network {
    public interface INetworkExport : IExport, INetworkActivity {
        void Export(Parameters param, INetworkData data, ProcessInfo processInfo);
        Parameters GetParameters(INetworkData data, ref string errString);
    }
}
