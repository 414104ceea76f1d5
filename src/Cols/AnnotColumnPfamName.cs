/*
 * Yields the Pfam name column by passing the entry's pfam references to GetUprotNames, the
 * counterpart of the Pfam column's GetUprot call.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnPfamName : PerseusAnnotationColumn {
        public override string Title => "Pfam name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprotNames(entry, DbReferenceType.pfam);
        }
    }
}
