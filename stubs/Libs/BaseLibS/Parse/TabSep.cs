// Stand-in for the outside library BaseLibS.Parse: reading of separated text tables.
using System.Collections.Generic;
using System.IO;

namespace BaseLibS.Parse {
    public static class TabSep {
        /// <summary>
        /// Skips nskip lines, then reads up to the header: a line "#!{Name}..." (an exception prefix,
        /// then {Name}) is stored as annotationRows[Name] = its fields after the first; other lines starting with
        /// a comment prefix are skipped. The first other line is the header, whose fields (with
        /// surrounding quotes removed) are returned. An empty array when there is no header.
        /// </summary>
        public static string[] GetColumnNames(StreamReader reader, int nskip, string[] commentPrefix,
            string[] commentPrefixExceptions, Dictionary<string, string[]> annotationRows, char separator) {
            for (int i = 0; i < nskip; i++) {
                reader.ReadLine();
            }
            string line;
            while ((line = reader.ReadLine()) != null) {
                string name = AnnotationRowName(line, commentPrefixExceptions);
                if (name != null) {
                    string[] fields = line.Split(separator);
                    string[] values = new string[fields.Length - 1];
                    for (int j = 0; j < values.Length; j++) {
                        values[j] = Unquote(fields[j + 1]);
                    }
                    annotationRows[name] = values;
                    continue;
                }
                if (IsComment(line, commentPrefix)) {
                    continue;
                }
                string[] names = line.Split(separator);
                for (int j = 0; j < names.Length; j++) {
                    names[j] = Unquote(names[j]);
                }
                return names;
            }
            return new string[0];
        }

        /// <summary>
        /// "Name" for a line "&lt;exception prefix&gt;{Name}...", otherwise null.
        /// </summary>
        private static string AnnotationRowName(string line, string[] commentPrefixExceptions) {
            foreach (string prefix in commentPrefixExceptions) {
                if (line.StartsWith(prefix + "{")) {
                    int end = line.IndexOf('}', prefix.Length);
                    return end > 0 ? line.Substring(prefix.Length + 1, end - prefix.Length - 1) : null;
                }
            }
            return null;
        }

        private static bool IsComment(string line, string[] commentPrefix) {
            foreach (string prefix in commentPrefix) {
                if (line.StartsWith(prefix)) {
                    return true;
                }
            }
            return false;
        }

        private static string Unquote(string s) {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }
    }
}
