/*
 * Yields the KEGG name column by fetching the entry's pathways from the annotation info and
 * translating each one to a name with KeggNamesParser.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnKeggName : PerseusAnnotationColumn {
        public override string Title => "KEGG name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            var paths = uaf.GetKeggPathways(entry);
            // The names array mirrors paths one to one, in the same order, before Cleanup runs on
            // the whole array.
            var names = new string[paths.Length];
            for (int i = 0; i < names.Length; i++) {
                names[i] = uaf.KeggNamesParser.GetName(paths[i]);
            }
            return StringUtils.Concat(separator, Cleanup(names));
        }

    }
}
