// Stand-in for the outside library PerseusApi.Generic: the kinds of data in a workflow.
namespace PerseusApi.Generic {
    public enum DataType {
        Matrix,
        Network,
        Document,
        Sequence,
        Image,
        Visualization,
        TwoDGelActivity,
        SpectrumActivity,
        ProcessingInfo,
        Other,
        Unknown
    }
}
