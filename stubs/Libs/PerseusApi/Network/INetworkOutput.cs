// Stand-in for the outside library PerseusApi.Network: what a network multi-processing activity returns.
namespace PerseusApi.Network {
    public interface INetworkOutput {
    }
}
