/*
 * Yields the MGI text column for an entry by passing its mgi database references to the shared
 * GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnMgi : PerseusAnnotationColumn {
        public override string Title => "MGI";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.mgi);
        }
    }
}
