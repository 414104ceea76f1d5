// Stand-in for the outside library PerseusApi.Image: an image step applied to one subject.
using BaseLibS.Api.Image;
using BaseLibS.Param;

namespace PerseusApi.Image {
    public interface IImageProcessingSubject : IImageProcessingBase {
        void ProcessData(IImageSubject subject, Parameters param, ProcessInfo processInfo);
    }
}
