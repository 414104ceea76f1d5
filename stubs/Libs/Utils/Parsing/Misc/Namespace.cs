// Stand-in for the outside library Utils.Parsing.Misc: the three Gene Ontology namespaces.
namespace Utils.Parsing.Misc {
    public enum Namespace {
        BiologicalProcess, CellularComponent, MolecularFunction
    }
}
