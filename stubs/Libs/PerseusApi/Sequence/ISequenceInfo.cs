// Stand-in for the outside library PerseusApi.Sequence: the sequences of one column, with their ids.
namespace PerseusApi.Sequence {
    public interface ISequenceInfo {
        string GetSequenceAt(int index, bool aligned);
        int AlignmentCount { get; }
        string GetIdAt(int index);
        char GetLetterAt(int seqInd, int position);
        string[] GetSequences(bool aligned);
    }
}
