// Stand-in for the outside library PerseusApi.Network: a collection of networks.
using System.Collections.Generic;
using PerseusApi.Generic;

namespace PerseusApi.Network {
    public interface INetworkData : IData, INetworkOutput, IEnumerable<INetworkInfo> {
        INetworkInfo this[int i] { get; }
        void AddNetworks(params INetworkInfo[] networks);
    }
}
