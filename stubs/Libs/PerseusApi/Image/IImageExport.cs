// Stand-in for the outside library PerseusApi.Image: an activity that writes a image collection out.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Image {
    public interface IImageExport : IExport {
        void Export(Parameters param, IImageData data, ProcessInfo processInfo);
        Parameters GetParameters(IImageData data, ref string errString);
    }
}
