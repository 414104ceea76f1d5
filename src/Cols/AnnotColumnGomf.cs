/*
 * Yields the GOMF multi column by collecting the entry's GO terms in the molecular function
 * namespace through GetGo and joining them with the separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGomf : PerseusAnnotationColumn {
        public override string Title => "GOMF";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, GetGo(entry, uaf, Namespace.MolecularFunction));
        }
    }
}
