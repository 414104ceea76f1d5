/*
 * Yields the Interpro multi column for an entry by passing its interPro database references to the
 * shared GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnInterpro : PerseusAnnotationColumn {
        public override string Title => "Interpro";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.interPro);
        }
    }
}
