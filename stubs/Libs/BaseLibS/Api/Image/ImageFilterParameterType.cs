// Stand-in for the outside library BaseLibS.Api.Image: which selection parameter an image step adds.
namespace BaseLibS.Api.Image {
    public enum ImageFilterParameterType {
        /// <summary>
        /// No selection parameter.
        /// </summary>
        None,

        /// <summary>
        /// A parameter that selects functional runs.
        /// </summary>
        Run
    }
}
