// Stand-in for the outside library PerseusApi.Sequence: the kinds of biological sequence.
namespace PerseusApi.Sequence {
    public enum SequenceType {
        Protein,
        Dna,
        Rna
    }
}
