/*
 * Checks the annotation columns in PerseusAnnotationColumn.allCols against one UniProt entry and a
 * fixed in-memory annotation source. The tests cover how values are looked up, expanded,
 * de-duplicated, sorted and joined, and that every column type has a display name. The nested
 * AnnotationInfo stands in for the annotation sources: a small GO tree, one KEGG pathway name, a
 * CORUM map and a GSEA map. Values evaluates every column at once, so one test can check many
 * titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Parse.Uniprot;
using PerseusApi.Generic;
using PerseusLibS.Cols;
using Utils.Parsing.Kegg;
using Utils.Parsing.Misc;
using Xunit;

namespace PerseusLibS.Tests
{
    public class ColsTests
    {
        /// <summary>
        /// GO:3 is_a GO:2 is_a GO:1, GO:1 alone carries the generic slim subset, and GO:9 is a
        /// cellular component; only an entry whose accessions include P1 gets pathway hsa1.
        /// </summary>
        private class AnnotationInfo : IAnnotationInfo
        {
            public Dictionary<string, List<string>> CorumMap { get; } =
                new Dictionary<string, List<string>> { { "P2", new List<string> { "c2", "c1" } } };
            public GoParser Gopa { get; } = new GoParser(
                "[Term]\nid: GO:1\nname: root process\nnamespace: biological_process\nsubset: goslim_generic\n\n" +
                "[Term]\nid: GO:2\nname: mid process\nnamespace: biological_process\nis_a: GO:1 ! root process\n\n" +
                "[Term]\nid: GO:3\nname: leaf process\nnamespace: biological_process\nis_a: GO:2 ! mid process\n\n" +
                "[Term]\nid: GO:9\nname: membrane\nnamespace: cellular_component\n");
            public KeggNamesParser KeggNamesParser { get; } = new KeggNamesParser("hsa1\tPathway one\n");
            public Dictionary<string, List<string>> GseaMap { get; } =
                new Dictionary<string, List<string>> { { "ABC1", new List<string> { "set;b", "set a" } } };
            public string[] GetKeggPathways(UniprotEntry entry) => entry.Accessions.Contains("P1") ? new[] { "hsa1" } : new string[0];
        }

        /// <summary>
        /// ToDictionary throws on a repeated key, so this also requires every column title to be
        /// unique.
        /// </summary>
        private static Dictionary<string, string> Values(UniprotEntry entry)
        {
            return PerseusAnnotationColumn.allCols.ToDictionary(c => c.Title, c => c.GetValue(entry, new AnnotationInfo()));
        }

        [Fact]
        public void AllColumnsTakeTheirValuesFromEachSource()
        {
            var entry = new UniprotEntry { Accessions = new[] { "P1", "P2" }, GeneName = "abc1", Ensg = new[] { "ENSG1" },
                Keywords = new[] { "Kinase;Receptor", "Membrane" }, OrganismNames = new[] { "Homo sapiens" } };
            entry.AddDbReference(DbReferenceType.go, "GO:3", null);
            entry.AddDbReference(DbReferenceType.go, "GO:9", null);
            // GO:3 is added twice, yet GOBP below lists it once, so repeated references collapse.
            entry.AddDbReference(DbReferenceType.go, "GO:3", null);
            // The name holds a ';', which is the value separator; the Interpro name column shows
            // it as '|'.
            entry.AddDbReference(DbReferenceType.interPro, "IPR1", "Dom;ain");
            Dictionary<string, string> v = Values(entry);
            Assert.Equal(42, v.Count);
            Assert.Equal("ENSG1", v["ENSG"]);
            Assert.Equal("Kinase|Receptor;Membrane", v["Keywords"]);
            Assert.Equal("IPR1", v["Interpro"]);
            Assert.Equal("Dom|ain", v["Interpro name"]);
            // GO:3 is expanded to its ancestors GO:2 and GO:1, and the ids are sorted. GOMF stays
            // empty because no term of that namespace is referenced.
            Assert.Equal("GO:1;GO:2;GO:3", v["GOBP"]);
            Assert.Equal("root process;mid process;leaf process", v["GOBP name"]);
            // Of the three GOBP terms only GO:1 is in the slim subset.
            Assert.Equal("GO:1", v["GOBP slim"]);
            Assert.Equal("root process", v["GOBP slim name"]);
            Assert.Equal("GO:9", v["GOCC"]);
            Assert.Equal("", v["GOMF"]);
            Assert.Equal("hsa1", v["KEGG"]);
            Assert.Equal("Pathway one", v["KEGG name"]);
            // Accession P2 maps to c2 and c1, and the output is sorted. For GSEA the gene name
            // abc1 finds the key ABC1, and 'set;b' is sorted after 'set a' with its ';' shown as
            // '|'.
            Assert.Equal("c1;c2", v["Corum"]);
            Assert.Equal("set a;set|b", v["GSEA"]);
            Assert.Equal("abc1", v["Gene name"]);
            Assert.Equal("Homo sapiens", v["Taxonomy"]);
        }

        [Fact]
        public void GetValuesSplitsOnTheSeparatorKeepingEmptyPieces()
        {
            PerseusAnnotationColumn proteinNames = PerseusAnnotationColumn.allCols.Single(c => c.Title == "Protein name");
            // An entry without protein names gives no values, not one empty string.
            Assert.Empty(proteinNames.GetValues(new UniprotEntry(), new AnnotationInfo()));
            var entry = new UniprotEntry { ProteinNames = new[] { "a", "", "b" } };
            Assert.Equal(new[] { "a", "", "b" }, proteinNames.GetValues(entry, new AnnotationInfo()));
        }

        [Fact]
        public void EveryColumnTypeHasAName()
        {
            Assert.Equal(new[] { "Text", "Multi", "Categorical", "Numerical" },
                new[] { AnnotType.Text, AnnotType.Multi, AnnotType.Categorical, AnnotType.Numerical }.Select(PerseusAnnotationColumn.ToString1));
            // Only requires that ToString1 accepts the type of every column without throwing.
            Assert.All(PerseusAnnotationColumn.allCols, c => PerseusAnnotationColumn.ToString1(c.Type));
        }
    }
}
