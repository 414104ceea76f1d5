/*
 * Builds the Corum column value for one UniProt entry by looking up each of the entry's accessions
 * in the annotation info's CorumMap and merging every id found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnCorum : PerseusAnnotationColumn {
        public override string Title => "Corum";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            // The set keeps each id once, so two accessions that map to the same id contribute it
            // a single time.
            var corum = new HashSet<string>();
            foreach (var acc in entry.Accessions) {
                if (uaf.CorumMap.ContainsKey(acc)) {
                    foreach (var id in uaf.CorumMap[acc]) {
                        corum.Add(id);
                    }
                }
            }
            var strings = corum.ToArray();
            // Sorting makes the output order independent of the hash set's enumeration order.
            Array.Sort(strings);
            return StringUtils.Concat(separator, Cleanup(strings));
        }

    }
}
