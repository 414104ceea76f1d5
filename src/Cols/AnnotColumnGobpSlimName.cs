/*
 * Yields the GOBP slim name column: the entry's biological process GO hits from GetGo go through
 * Gopa.GetSlims, then Gopa.GetNames, and the resulting names are joined with the separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGobpSlimName : PerseusAnnotationColumn {
        public override string Title => "GOBP slim name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            var goHits = GetGo(entry, uaf, Namespace.BiologicalProcess);
            var slims = uaf.Gopa.GetSlims(goHits);
            return StringUtils.Concat(separator, uaf.Gopa.GetNames(slims));
        }
    }
}
