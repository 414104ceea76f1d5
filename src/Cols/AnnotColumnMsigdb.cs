/*
 * Yields the GSEA column by looking up the entry's upper-cased gene name in GseaMap and returning
 * the hits sorted, cleaned and joined by the separator.
 */
using System;
using System.Linq;
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;

namespace PerseusLibS.Cols {
    internal class AnnotColumnMsigdb : PerseusAnnotationColumn {
        public override string Title => "GSEA";
        public override AnnotType Type => AnnotType.Multi;

        public override string GetValue(UniprotEntry entry, IAnnotationInfo uaf) {
            var geneName = entry.GeneName;
            // A null gene name becomes an empty string, so the length test below also returns ""
            // for entries with no gene name.
            var geneNameUpper = geneName?.ToUpper() ?? "";
            if (geneNameUpper.Length <= 0 || !uaf.GseaMap.ContainsKey(geneNameUpper)) {
                return "";
            }
            var hits = uaf.GseaMap[geneNameUpper].ToArray();
            Array.Sort(hits);
            return StringUtils.Concat(separator, Cleanup(hits));
        }
    }
}
