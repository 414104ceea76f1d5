/*
 * Yields the GOCC name column: GetGo collects the entry's cellular component GO terms,
 * uaf.Gopa.GetNames turns them into names, and the names are joined.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGoccName : PerseusAnnotationColumn {
        public override string Title => "GOCC name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, uaf.Gopa.GetNames(GetGo(entry, uaf, Namespace.CellularComponent)));
        }
    }
}
