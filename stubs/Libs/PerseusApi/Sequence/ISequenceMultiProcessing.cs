// Stand-in for the outside library PerseusApi.Sequence: an activity that makes one sequence data from several.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Sequence {
    public interface ISequenceMultiProcessing : IMultiProcessing {
        ISequenceData ProcessData(ISequenceData[] inputData, Parameters param, ref IData[] supplTables, ProcessInfo processInfo);
        Parameters GetParameters(ISequenceData[] inputData, ref string errString);
    }
}
