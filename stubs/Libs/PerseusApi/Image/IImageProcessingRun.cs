// Stand-in for the outside library PerseusApi.Image: an image step applied to one functional run.
using BaseLibS.Api.Image;
using BaseLibS.Param;

namespace PerseusApi.Image {
    public interface IImageProcessingRun : IImageProcessingBase {
        void ProcessData(IImageSeries run, Parameters param, ProcessInfo processInfo);
    }
}
