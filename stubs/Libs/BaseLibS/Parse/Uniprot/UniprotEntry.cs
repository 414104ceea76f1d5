// Stand-in for the outside library BaseLibS.Parse.Uniprot: one UniProt entry with its names, ids and cross-references.
using System.Collections.Generic;

namespace BaseLibS.Parse.Uniprot {
    /// <summary>
    /// One UniProt entry. Every array property is empty, never null, until it is set.
    /// </summary>
    public class UniprotEntry {
        private readonly Dictionary<DbReferenceType, List<string>> refIds = new Dictionary<DbReferenceType, List<string>>();
        private readonly Dictionary<DbReferenceType, List<string>> refNames = new Dictionary<DbReferenceType, List<string>>();
        private string[] accessions = new string[0];
        private string geneName = "";
        private string[] proteinNames = new string[0];
        private string[] ensg = new string[0];
        private string[] ensp = new string[0];
        private string[] enst = new string[0];
        private string[] isoformId = new string[0];
        private string[] keywords = new string[0];
        private string[] organismNames = new string[0];
        private string[] uniprotNames = new string[0];

        public string[] Accessions { get => accessions; set => accessions = value ?? new string[0]; }
        public string GeneName { get => geneName; set => geneName = value ?? ""; }
        public string[] ProteinNames { get => proteinNames; set => proteinNames = value ?? new string[0]; }
        /// <summary>Ensembl gene ids.</summary>
        public string[] Ensg { get => ensg; set => ensg = value ?? new string[0]; }
        /// <summary>Ensembl protein ids.</summary>
        public string[] Ensp { get => ensp; set => ensp = value ?? new string[0]; }
        /// <summary>Ensembl transcript ids.</summary>
        public string[] Enst { get => enst; set => enst = value ?? new string[0]; }
        public string[] IsoformId { get => isoformId; set => isoformId = value ?? new string[0]; }
        public string[] Keywords { get => keywords; set => keywords = value ?? new string[0]; }
        public string[] OrganismNames { get => organismNames; set => organismNames = value ?? new string[0]; }
        public string[] UniprotNames { get => uniprotNames; set => uniprotNames = value ?? new string[0]; }

        /// <summary>
        /// Adds a cross-reference; the name may be null, which is stored as an empty name.
        /// </summary>
        public void AddDbReference(DbReferenceType type, string id, string name) {
            if (!refIds.ContainsKey(type)) {
                refIds[type] = new List<string>();
                refNames[type] = new List<string>();
            }
            refIds[type].Add(id);
            refNames[type].Add(name ?? "");
        }

        /// <summary>
        /// Ids of the cross-references of the given type, in the order they were added.
        /// </summary>
        public string[] Get(DbReferenceType type) {
            return refIds.TryGetValue(type, out List<string> ids) ? ids.ToArray() : new string[0];
        }

        /// <summary>
        /// Names of the cross-references of the given type, parallel to Get(type).
        /// </summary>
        public string[] GetNames(DbReferenceType type) {
            return refNames.TryGetValue(type, out List<string> names) ? names.ToArray() : new string[0];
        }
    }
}
