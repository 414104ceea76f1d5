/*
 * Yields the Taxonomy multi column by running the entry's OrganismNames through Cleanup and
 * joining them with the shared separator; the entry type is spelled fully qualified.
 */
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnTax : PerseusAnnotationColumn {
        public override string Title => "Taxonomy";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(BaseLibS.Parse.Uniprot.UniprotEntry entry, IAnnotationInfo uaf) {
            var tax = Cleanup(entry.OrganismNames);
            return StringUtils.Concat(separator, tax);
        }
    }
}
