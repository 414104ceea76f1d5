/*
 * Yields the Flybase text column for an entry by passing its flyBase database references to the
 * shared GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnFlybase : PerseusAnnotationColumn {
        public override string Title => "Flybase";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.flyBase);
        }
    }
}
