// Stand-in for the outside library PerseusApi.Image: an image step applied to one session.
using BaseLibS.Api.Image;
using BaseLibS.Param;

namespace PerseusApi.Image {
    public interface IImageProcessingSession : IImageProcessingBase {
        void ProcessData(IImageSession session, Parameters param, ProcessInfo processInfo);
    }
}
