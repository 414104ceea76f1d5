/*
 * Yields the GOCC slim column in two steps: GetGo collects the entry's cellular component GO hits,
 * then Gopa.GetSlims maps those hits to slim terms, which are joined with the separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGoccSlim : PerseusAnnotationColumn {
        public override string Title => "GOCC slim";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            var goHits = GetGo(entry, uaf, Namespace.CellularComponent);
            var slims = uaf.Gopa.GetSlims(goHits);
            return StringUtils.Concat(separator, slims);
        }
    }
}
