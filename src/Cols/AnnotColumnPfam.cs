/*
 * Yields the Pfam multi column for an entry by passing its pfam database references to the shared
 * GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnPfam : PerseusAnnotationColumn {
        public override string Title => "Pfam";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.pfam);
        }
    }
}
