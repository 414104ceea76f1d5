/*
 * Yields the GOBP slim column in two steps: GetGo collects the entry's biological process GO hits,
 * then Gopa.GetSlims maps those hits to slim terms, which are joined with the separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGobpSlim : PerseusAnnotationColumn {
        public override string Title => "GOBP slim";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            var goHits = GetGo(entry, uaf, Namespace.BiologicalProcess);
            var slims = uaf.Gopa.GetSlims(goHits);
            return StringUtils.Concat(separator, slims);
        }
    }
}
