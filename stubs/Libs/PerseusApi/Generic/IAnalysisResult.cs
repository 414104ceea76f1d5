// Stand-in for the outside library PerseusApi.Generic: the result of an analysis.
namespace PerseusApi.Generic {
    /// <summary>
    /// Marker; a result must be [Serializable] to be kept in a session.
    /// </summary>
    public interface IAnalysisResult {
    }
}
