/*
 * Declares the lookup data that annotation columns read: CORUM and GSEA maps from a string to a
 * list of strings, the GO and KEGG name parsers, and KEGG pathways per UniProt entry.
 */
using System.Collections.Generic;
using BaseLibS.Parse.Uniprot;
using Utils.Parsing.Kegg;
using Utils.Parsing.Misc;

namespace PerseusLibS.Cols {
    public interface IAnnotationInfo {
        Dictionary<string, List<string>> CorumMap { get; }
        GoParser Gopa { get; }
        KeggNamesParser KeggNamesParser { get; }
        Dictionary<string, List<string>> GseaMap { get; }
        string[] GetKeggPathways(UniprotEntry entry);
    }
}
