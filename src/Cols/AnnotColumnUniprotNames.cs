/*
 * Yields the UniProt names text column by running the entry's UniprotNames through Cleanup and
 * joining what remains with the shared separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnUniprotNames : PerseusAnnotationColumn {
        public override string Title => "UniProt names";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, Cleanup(entry.UniprotNames));
        }
    }
}
