// Stand-in for the outside library BaseLibS.Parse.Uniprot: kinds of database cross-references of an entry.
namespace BaseLibS.Parse.Uniprot {
    /// <summary>
    /// The databases an entry's cross-references can point to.
    /// </summary>
    public enum DbReferenceType {
        ec, eggNog, flyBase, go, interPro, mgi, mim, pdb, pfam, prints, prosite, reactome, sgd, smart, wormBase
    }
}
