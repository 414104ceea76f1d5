/*
 * Yields the EC text column for an entry by passing the entry's ec database references to the
 * shared GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnEc : PerseusAnnotationColumn {
        public override string Title => "EC";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.ec);
        }
    }
}
