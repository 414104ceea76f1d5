/*
 * Yields the SGD multi column for an entry by passing its sgd database references to the shared
 * GetUprot helper.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnSgd : PerseusAnnotationColumn {
        public override string Title => "SGD";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprot(entry, DbReferenceType.sgd);
        }
    }
}
