// Stand-in for the outside library BaseLibS.Api.Image: a series of 3D volumes, e.g. one functional run.
namespace BaseLibS.Api.Image {
    public interface IImageSeries {
        string Name { get; }

        /// <summary>
        /// One 3D volume per time point.
        /// </summary>
        float[][,,] Data { get; }

        float RepetitionTimeSeconds { get; }
    }
}
