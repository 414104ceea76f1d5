/*
 * Yields the SMART name column by passing the entry's smart references to GetUprotNames, the
 * counterpart of the SMART column's GetUprot call.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnSmartName : PerseusAnnotationColumn {
        public override string Title => "SMART name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprotNames(entry, DbReferenceType.smart);
        }
    }
}
