// Stand-in for the outside library PerseusApi.Sequence: a table whose columns hold sequences.
using System.Collections.Generic;
using PerseusApi.Generic;

namespace PerseusApi.Sequence {
    public interface ISequenceData : IData {
        /// <summary>
        /// The sequences of column i.
        /// </summary>
        ISequenceInfo this[int i] { get; }

        /// <summary>
        /// Adds a column holding the one sequence.
        /// </summary>
        void AddSequence(string sequence, string name, string description);

        List<string> ColumnNames { get; set; }
        List<string> ColumnDescriptions { get; set; }
        int ColumnCount { get; }

        /// <summary>
        /// Keeps the given columns with their sequences, in the given order.
        /// </summary>
        void ExtractColumns(int[] columns);
    }
}
