// Stand-in for the outside library PerseusApi.Image: an activity that changes an image collection in place.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Image {
    public interface IImageProcessing : IProcessing {
        void ProcessData(IImageData mdata, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
        Parameters GetParameters(IImageData mdata, ref string errString);
    }
}
