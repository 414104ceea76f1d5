// Stand-in for the outside library PerseusApi.Sequence: an activity that loads a sequence data.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Sequence {
    public interface ISequenceUpload : IUpload {
        void LoadData(ISequenceData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
    }
}
