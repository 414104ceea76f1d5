// Stand-in for the outside library PerseusApi.Matrix: an activity that writes a matrix out.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Matrix {
    public interface IMatrixExport : IExport, IMatrixActivity {
        void Export(Parameters param, IMatrixData data, ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
