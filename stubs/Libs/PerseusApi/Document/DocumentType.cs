// Stand-in for the outside library PerseusApi.Document: the formats of a text block.
namespace PerseusApi.Document {
    public enum DocumentType {
        PlainText,
        Html,
        Markdown
    }
}
