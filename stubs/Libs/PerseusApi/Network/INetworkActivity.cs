// Stand-in for the outside library PerseusApi.Network: the base of every network activity.
using BaseLibS.Api;

namespace PerseusApi.Network {
    public interface INetworkActivity : IActivityWithHeading {
    }
}
