/*
 * Yields the ENST text column by running the entry's Enst identifiers through Cleanup and joining
 * what remains with the shared separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnEnst : PerseusAnnotationColumn {
        public override string Title => "ENST";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, Cleanup(entry.Enst));
        }
    }
}
