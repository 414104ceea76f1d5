// Stand-in for the outside library BaseLibS.Api.Image: one imaged subject with its sessions.
namespace BaseLibS.Api.Image {
    public interface IImageSubject {
        string Name { get; }
        int SessionCount { get; }
        IImageSession GetSessionAt(int index);
    }
}
