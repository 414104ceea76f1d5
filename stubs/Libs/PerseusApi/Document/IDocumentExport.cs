// Stand-in for the outside library PerseusApi.Document: an activity that writes a document out.
using BaseLibS.Param;
using PerseusApi.Generic;

namespace PerseusApi.Document {
    public interface IDocumentExport : IExport {
        void Export(Parameters param, IDocumentData data, ProcessInfo processInfo);
        Parameters GetParameters(IDocumentData data, ref string errString);
    }
}
