/*
 * Yields the Interpro name column by passing the entry's interPro references to GetUprotNames, the
 * counterpart of the GetUprot call used for Interpro.
 */
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnInterproName : PerseusAnnotationColumn {
        public override string Title => "Interpro name";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            return GetUprotNames(entry, DbReferenceType.interPro);
        }
    }
}
