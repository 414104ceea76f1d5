/*
 * Yields the Reactome multi column for an entry by passing its reactome database references to the
 * shared GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnReactome : PerseusAnnotationColumn {
        public override string Title => "Reactome";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.reactome);
        }
    }
}
