// Stand-in for the outside library BaseLibS.Api.Image: one scanning session with its functional runs.
namespace BaseLibS.Api.Image {
    public interface IImageSession {
        string Name { get; }
        int FuncCount { get; }
        IImageSeries GetFuncAt(int index);
    }
}
