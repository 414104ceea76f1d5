/*
 * Yields the Protein name column by running ProteinNames through Cleanup and joining them with a
 * fixed ";" rather than the shared separator, or "" when none remain.
 */
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnProteinNames : PerseusAnnotationColumn {
        public override string Title => "Protein name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            var all = Cleanup(entry.ProteinNames);
            return all.Length == 0 ? "" : StringUtils.Concat(";", all);
        }
    }
}
