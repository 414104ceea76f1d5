// Stand-in for the outside library PerseusApi.Sequence: an activity that changes a sequence data in place.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Sequence {
    public interface ISequenceProcessing : IProcessing {
        void ProcessData(ISequenceData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
        Parameters GetParameters(ISequenceData data, ref string errString);
    }
}
