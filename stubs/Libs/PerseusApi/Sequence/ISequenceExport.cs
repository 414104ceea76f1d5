// Stand-in for the outside library PerseusApi.Sequence: an activity that writes a sequence data out.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Sequence {
    public interface ISequenceExport : IExport {
        void Export(Parameters param, ISequenceData data, ProcessInfo processInfo);
        Parameters GetParameters(ISequenceData data, ref string errString);
    }
}
