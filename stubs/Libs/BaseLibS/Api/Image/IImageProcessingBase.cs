// Stand-in for the outside library BaseLibS.Api.Image: what every run, session or subject level image step describes.
using BaseLibS.Graph;
using BaseLibS.Param;

namespace BaseLibS.Api.Image {
    public interface IImageProcessingBase : IActivity {
        string Description { get; }
        float DisplayRank { get; }
        bool IsActive { get; }
        bool HasButton { get; }
        string Url { get; }
        Bitmap2 DisplayImage { get; }
        string Heading { get; }
        string HelpOutput { get; }
        string[] HelpSupplTables { get; }
        int NumSupplTables { get; }
        string[] HelpDocuments { get; }
        int NumDocuments { get; }
        ImageFilterParameterType FilterParameterType { get; }

        /// <summary>
        /// The step's own parameters, before any selection parameter is added.
        /// </summary>
        Parameters GetParameters();
    }
}
