/*
 * Yields the KEGG multi column by asking the annotation info for the entry's pathways, running
 * them through Cleanup and joining them with the separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnKegg : PerseusAnnotationColumn {
        public override string Title => "KEGG";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, Cleanup(uaf.GetKeggPathways(entry)));
        }
    }
}
