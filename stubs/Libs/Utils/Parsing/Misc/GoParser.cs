// Stand-in for the outside library Utils.Parsing.Misc: Gene Ontology terms read from an ontology text in OBO form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Utils.Parsing.Misc {
    /// <summary>
    /// Holds the [Term] stanzas of an OBO ontology: name, namespace, is_a parents and whether the
    /// term belongs to a GO slim subset.
    /// </summary>
    public class GoParser {
        private class Term {
            public string name;
            public Namespace? nspace;
            public readonly List<string> parents = new List<string>();
            public bool slim;
        }

        private readonly Dictionary<string, Term> terms = new Dictionary<string, Term>();

        public GoParser(string text) : this(new StringReader(text ?? "")) { }

        public GoParser(TextReader reader) {
            Term term = null;
            string id = null;
            string line;
            while ((line = reader.ReadLine()) != null) {
                line = line.Trim();
                if (line.StartsWith("[")) {
                    Store(id, term);
                    term = line == "[Term]" ? new Term() : null;
                    id = null;
                    continue;
                }
                int colon = line.IndexOf(':');
                if (term == null || colon <= 0) {
                    continue;
                }
                string key = line.Substring(0, colon);
                string value = line.Substring(colon + 1);
                int bang = value.IndexOf(" !", StringComparison.Ordinal);
                if (bang >= 0) {
                    value = value.Substring(0, bang);
                }
                value = value.Trim();
                switch (key) {
                    case "id":
                        id = value;
                        break;
                    case "name":
                        term.name = value;
                        break;
                    case "namespace":
                        term.nspace = ParseNamespace(value);
                        break;
                    case "is_a":
                        term.parents.Add(value);
                        break;
                    case "subset":
                        if (value.StartsWith("goslim", StringComparison.Ordinal)) {
                            term.slim = true;
                        }
                        break;
                }
            }
            Store(id, term);
        }

        private void Store(string id, Term term) {
            if (id != null && term != null) {
                terms[id] = term;
            }
        }

        private static Namespace? ParseNamespace(string s) {
            switch (s) {
                case "biological_process":
                    return Namespace.BiologicalProcess;
                case "cellular_component":
                    return Namespace.CellularComponent;
                case "molecular_function":
                    return Namespace.MolecularFunction;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The given ids that belong to the namespace, in their order; unknown ids are dropped.
        /// </summary>
        public string[] GetNamespace(string[] ids, Namespace ns) {
            return ids.Where(id => id != null && terms.TryGetValue(id, out Term t) && t.nspace == ns).ToArray();
        }

        /// <summary>
        /// The ids together with all their is_a ancestors, each once, sorted.
        /// </summary>
        public string[] Complete(string[] ids) {
            var result = new HashSet<string>();
            var todo = new Stack<string>(ids.Where(id => id != null));
            while (todo.Count > 0) {
                string id = todo.Pop();
                if (!result.Add(id) || !terms.TryGetValue(id, out Term t)) {
                    continue;
                }
                foreach (string p in t.parents) {
                    todo.Push(p);
                }
            }
            string[] res = result.ToArray();
            Array.Sort(res, string.CompareOrdinal);
            return res;
        }

        /// <summary>
        /// The slim terms among the ids and their ancestors, sorted.
        /// </summary>
        public string[] GetSlims(string[] ids) {
            return Complete(ids).Where(id => terms.TryGetValue(id, out Term t) && t.slim).ToArray();
        }

        /// <summary>
        /// The names of the terms, in the order of the ids; an unknown id gives the id itself.
        /// </summary>
        public string[] GetNames(string[] ids) {
            return ids.Select(id => id != null && terms.TryGetValue(id, out Term t) && t.name != null ? t.name : id).ToArray();
        }
    }
}
