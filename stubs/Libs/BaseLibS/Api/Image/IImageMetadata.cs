// Stand-in for the outside library BaseLibS.Api.Image: metadata that comes with an image.
namespace BaseLibS.Api.Image {
    public interface IImageMetadata {
    }
}
