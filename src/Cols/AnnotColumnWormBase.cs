/*
 * Yields the WormBase text column for an entry by passing its wormBase database references to the
 * shared GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnWormBase : PerseusAnnotationColumn {
        public override string Title => "WormBase";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.wormBase);
        }
    }
}
