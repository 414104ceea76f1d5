/*
 * Yields the Prosite multi column for an entry by passing its prosite database references to the
 * shared GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnProsite : PerseusAnnotationColumn {
        public override string Title => "Prosite";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.prosite);
        }
    }
}
