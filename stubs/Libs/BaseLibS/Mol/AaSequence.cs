// Stand-in for the outside library BaseLibS.Mol: an amino-acid sequence.
using System;

namespace BaseLibS.Mol {
    [Serializable]
    public class AaSequence {
        private readonly string sequence;

        public AaSequence(string sequence) {
            this.sequence = sequence;
        }

        public int Length => sequence.Length;

        public object Clone() {
            return new AaSequence(sequence);
        }

        /// <summary>
        /// The one-letter code of the residues.
        /// </summary>
        public override string ToString() {
            return sequence;
        }
    }
}
