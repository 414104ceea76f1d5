// Stand-in for the outside library PerseusApi.Document: a document made of text blocks.
using System.Collections.Generic;
using PerseusApi.Generic;

namespace PerseusApi.Document {
    /// <summary>
    /// Text, Header and Type are parallel lists: index i describes block i.
    /// </summary>
    public interface IDocumentData : IData {
        List<string> Text { get; set; }
        List<string> Header { get; set; }
        List<DocumentType> Type { get; set; }
        void AddTextBlock(string text, string header, DocumentType type);
    }
}
