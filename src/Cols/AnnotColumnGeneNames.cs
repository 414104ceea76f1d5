/*
 * Yields the Gene name text column by returning the entry's GeneName as is, with no Cleanup or
 * joining step.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnGeneNames : PerseusAnnotationColumn {
        public override string Title => "Gene name";
        public override AnnotType Type => AnnotType.Text;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return entry.GeneName;
        }
    }
}
