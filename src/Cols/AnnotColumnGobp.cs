/*
 * Yields the GOBP multi column by collecting the entry's GO terms in the biological process
 * namespace through GetGo and joining them with the separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGobp : PerseusAnnotationColumn {
        public override string Title => "GOBP";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, GetGo(entry, uaf, Namespace.BiologicalProcess));
        }
    }
}
