/*
 * Yields the GOMF name column: GetGo collects the entry's molecular function GO terms,
 * uaf.Gopa.GetNames turns them into names, and the names are joined.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGomfName : PerseusAnnotationColumn {
        public override string Title => "GOMF name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, uaf.Gopa.GetNames(GetGo(entry, uaf, Namespace.MolecularFunction)));
        }
    }
}
