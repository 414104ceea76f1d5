/*
 * Yields the Keywords multi column by running the entry's Keywords through Cleanup and joining
 * what remains with the shared separator.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnKeywords : PerseusAnnotationColumn {
        public override string Title => "Keywords";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return StringUtils.Concat(separator, Cleanup(entry.Keywords));
        }
    }
}
