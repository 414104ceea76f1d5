/*
 * Yields the PRINTS multi column for an entry by passing its prints database references to the
 * shared GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnPrints : PerseusAnnotationColumn {
        public override string Title => "PRINTS";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.prints);
        }
    }
}
