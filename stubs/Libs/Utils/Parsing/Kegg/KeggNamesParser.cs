// Stand-in for the outside library Utils.Parsing.Kegg: KEGG pathway names read from "id<TAB>name" lines.
using System.Collections.Generic;
using System.IO;

namespace Utils.Parsing.Kegg {
    /// <summary>
    /// Maps KEGG pathway ids to their names.
    /// </summary>
    public class KeggNamesParser {
        private readonly Dictionary<string, string> names = new Dictionary<string, string>();

        public KeggNamesParser(string text) : this(new StringReader(text ?? "")) { }

        /// <summary>
        /// Reads tab-separated lines "id&lt;TAB&gt;name"; lines without a tab are skipped.
        /// </summary>
        public KeggNamesParser(TextReader reader) {
            string line;
            while ((line = reader.ReadLine()) != null) {
                int tab = line.IndexOf('\t');
                if (tab <= 0) {
                    continue;
                }
                names[line.Substring(0, tab).Trim()] = line.Substring(tab + 1).Trim();
            }
        }

        /// <summary>
        /// The name of the pathway, or the id itself when it is unknown.
        /// </summary>
        public string GetName(string pathway) {
            return pathway != null && names.TryGetValue(pathway, out string name) ? name : pathway;
        }
    }
}
