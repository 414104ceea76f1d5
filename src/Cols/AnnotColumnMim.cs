/*
 * Yields the MIM multi column for an entry by passing its mim database references to the shared
 * GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnMim : PerseusAnnotationColumn {
        public override string Title => "MIM";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.mim);
        }
    }
}
