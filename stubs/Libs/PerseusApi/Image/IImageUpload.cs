// Stand-in for the outside library PerseusApi.Image: an activity that loads a image collection.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Image {
    public interface IImageUpload : IUpload {
        void LoadData(IImageData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
    }
}
