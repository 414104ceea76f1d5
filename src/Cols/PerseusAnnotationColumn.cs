/*
 * Base class for annotation columns that turn a UniProt entry plus shared lookup data into one
 * string, with items joined by the separator. The GetGo, GetUprot and GetUprotNames helpers run
 * each item through Cleanup before joining, so an item that already holds the separator becomes
 * pipe-delimited. GetValues can then split the joined string back on the separator, and each item
 * comes back as exactly one element. The static instances and allCols form a fixed registry of
 * column kinds. The ensg, enst, ensp, geneName and isoformId objects appear both in their own
 * fields and in allCols.
 */
using BaseLibS.Num;
using BaseLibS.Parse.Uniprot;
using BaseLibS.Util;
using PerseusApi.Generic;
using Utils.Parsing.Kegg;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    public abstract class PerseusAnnotationColumn {
        /// <summary>
        /// Public, static and writable: Cleanup and GetValues both read it, so changing it shifts
        /// both the replaced text and the split point at once.
        /// </summary>
        public static string separator = ";";
        /// <summary>
        /// Returns the title of this column.
        /// </summary>
        public abstract string Title { get; }
        public static PerseusAnnotationColumn ensg = new AnnotColumnEnsg(); //Ensembl gene IDs
        public static PerseusAnnotationColumn enst = new AnnotColumnEnst(); //Ensembl transcript IDs
        public static PerseusAnnotationColumn ensp = new AnnotColumnEnsp(); //Ensembl protein IDs
        public static PerseusAnnotationColumn geneName = new AnnotColumnGeneNames(); //Gene names
        internal static PerseusAnnotationColumn isoformId = new AnnotColumnIsoformIds(); //Isoform ids
        public static PerseusAnnotationColumn[] allCols = {
            new AnnotColumnGobpName(), new AnnotColumnGomfName(), new AnnotColumnGoccName(),
            new AnnotColumnGobpSlimName(), new AnnotColumnGoccSlimName(), new AnnotColumnKeggName(),
            new AnnotColumnPfamName(), new AnnotColumnMsigdb(), new AnnotColumnKeywords(), new AnnotColumnCorum(),
            new AnnotColumnGobp(), new AnnotColumnGomf(), new AnnotColumnGocc(), new AnnotColumnGobpSlim(),
            new AnnotColumnGoccSlim(), ensg, ensp, enst, isoformId, new AnnotColumnFlybase(),
            geneName, new AnnotColumnInterpro(), new AnnotColumnInterproName(), new AnnotColumnKegg(),
            new AnnotColumnMgi(), new AnnotColumnMim(), new AnnotColumnPdb(), new AnnotColumnPfam(),
            new AnnotColumnPrints(), new AnnotColumnPrintsName(), new AnnotColumnProsite(), new AnnotColumnPrositeName(),
            new AnnotColumnProteinNames(), new AnnotColumnReactome(), new AnnotColumnSgd(), new AnnotColumnSmart(),
            new AnnotColumnSmartName(), new AnnotColumnTax(), new AnnotColumnUniprotNames(), new AnnotColumnWormBase(),
            new AnnotColumnEc(), new AnnotColumnEggnog()
        };
        /// <summary>
        /// Returns the type of this column.
        /// </summary>
        public abstract AnnotType Type { get; }
        /// <summary>
        /// Replaces semicolons with pipes to ensure compatibility with Perseus's
        /// parsing mechanism.
        /// </summary>
        internal static string[] Cleanup(string[] x) {
            // The result keeps the input's length and order; only the separator inside each item
            // changes.
            string[] res = new string[x.Length];
            for (int i = 0; i < res.Length; i++) {
                res[i] = Cleanup(x[i]);
            }
            return res;
        }
        private static string Cleanup(string s) {
            // With the default separator, "A;B" becomes "A|B".
            return s.Replace(separator, "|");
        }
        /// <summary>
        /// Return this annotation column's value as a string vector.
        /// </summary>
        public string[] GetValues(UniprotEntry entry, IAnnotationInfo uaf) {
            // Subclasses supply the joined string; a null or empty result both give an empty
            // array.
            string v = GetValue(entry, uaf);
            if (v == null)
                return new string[0];
            // StringSplitOptions.None keeps empty items, so "a;;b" yields three elements: "a", "",
            // "b".
            return v.Length == 0 ? new string[0] : v.Split(new[] { separator }, System.StringSplitOptions.None);
        }
        internal static string[] GetGo(UniprotEntry entry, IAnnotationInfo uaf, Namespace nspace) {
            string[] x = entry.Get(DbReferenceType.go);
            // Duplicate GO references are dropped before the namespace filter, so a term repeated
            // in the entry appears once.
            x = ArrayUtils.UniqueValues(x);
            // The GO parser first narrows the IDs to the requested namespace; its Complete step
            // then produces the values that are cleaned.
            string[] y = uaf.Gopa.Complete(uaf.Gopa.GetNamespace(x, nspace));
            return Cleanup(y);
        }
        internal static string GetUprotNames(UniprotEntry entry, DbReferenceType type) {
            // Uses the entry's names for the reference type rather than its raw IDs; each name is
            // cleaned before the join.
            return StringUtils.Concat(separator, Cleanup(entry.GetNames(type)));
        }
        internal static string GetUprot(UniprotEntry entry, DbReferenceType type) {
            return StringUtils.Concat(separator, Cleanup(entry.Get(type)));
        }

        public abstract string GetValue(UniprotEntry entry, IAnnotationInfo uaf);

        public static string ToString1(AnnotType type) {
            switch (type) {
                case AnnotType.Categorical:
                    return "Categorical";
                case AnnotType.Numerical:
                    return "Numerical";
                case AnnotType.Text:
                    return "Text";
                case AnnotType.Multi:
                    return "Multi";
                default:
                    // Reached for any AnnotType value outside the four listed cases.
                    throw new System.Exception("Never get here.");
            }
        }
    }
}
