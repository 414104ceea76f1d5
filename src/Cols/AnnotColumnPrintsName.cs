/*
 * Yields the PRINTS name column by passing the entry's prints references to GetUprotNames, the
 * counterpart of the GetUprot call used for PRINTS.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnPrintsName : PerseusAnnotationColumn {
        public override string Title => "PRINTS name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprotNames(entry, DbReferenceType.prints);
        }
    }
}
