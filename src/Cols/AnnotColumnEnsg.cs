/*
 * Yields the ENSG text column by running the entry's Ensg identifiers through Cleanup and joining
 * what remains with the shared separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnEnsg : PerseusAnnotationColumn {
        public override string Title => "ENSG";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, Cleanup(entry.Ensg));
        }
    }
}
