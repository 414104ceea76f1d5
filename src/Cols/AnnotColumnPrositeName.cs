/*
 * Yields the Prosite name column by passing the entry's prosite references to GetUprotNames, the
 * counterpart of the GetUprot call used for Prosite.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnPrositeName : PerseusAnnotationColumn {
        public override string Title => "Prosite name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprotNames(entry, DbReferenceType.prosite);
        }
    }
}
