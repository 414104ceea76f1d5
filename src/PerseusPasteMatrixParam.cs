/*
 * Holds a paste-matrix setting as six strings. The first is the pasted table's column names joined
 * by ';'. The other five are ';'-separated lists of column indices for the expression, numerical,
 * category, text and multi-numerical roles. The public constructor reads only the header of the
 * pasted text, choosing comma or tab with PerseusConstants.GuessCsv, and leaves the five lists
 * empty. The index properties parse their list again on every read.
 */
using PerseusApi.Document;
using PerseusApi.Utils;
using BaseLibS.Num;
using BaseLibS.Param;
using BaseLibS.Parse;
using BaseLibS.Util;
using System.Collections.Generic;
using Utils;

namespace PerseusLibS
{
    public class PerseusPasteMatrixParam : Parameter<string[]> {
        public readonly string text;
        public string Filter { get; set; }
        public IList<Parameters[]> FilterParameterValues { get; set; }

        /// <summary>
        /// Annotation rows found while reading the header go into a local dictionary and are not
        /// kept.
        /// </summary>
        public PerseusPasteMatrixParam(string name, string text)
            : base(name) {
            this.text = text;
            char separator = PerseusConstants.GuessCsv(text) ? ',' : '\t';
            System.IO.Stream stream = PerseusConstants.ToStream(text);
            System.IO.StreamReader reader = new System.IO.StreamReader(stream);
            Dictionary<string, string[]> annotationRows = new Dictionary<string, string[]>();
            string[] columnNames = TabSep.GetColumnNames(reader, 0, PerseusUtils.commentPrefix,
                PerseusUtils.commentPrefixExceptions, annotationRows, separator);
            reader.Close();
            Value = new string[6];
            Value[0] = StringUtils.Concat(";", columnNames);
            for (int i = 1; i < 6; i++) {
                Value[i] = "";
            }
            Default = Value;
            Filter = null;
        }

        /// <summary>
        /// Clone uses this constructor to rebuild an instance without parsing the header again;
        /// text is readonly and assigned only in the public constructor, so it stays null in such a
        /// copy.
        /// </summary>
        protected PerseusPasteMatrixParam(string name, string help, string url, bool visible,
            string[] value, string[] defaultValue, string filter)
            : base(name, help, url, visible, value, defaultValue) {
            Filter = filter;
        }

        /// <summary>
        /// The setter splits on '\n', so a string with N lines yields N entries, not necessarily
        /// six.
        /// </summary>
        public override string StringValue {
            get { return StringUtils.Concat("\n", Value); }
            set { Value = value.Split('\n'); }
        }

        public override bool IsDropTarget {
            get { return true; }
        }

        public override bool IsModified {
            get { return !ArrayUtils.EqualArrays(Value, Default); }
        }

        /// <summary>
        /// Clear empties all six entries, including the column names, so Items is empty afterwards.
        /// </summary>
        public override void Clear() {
            Value = new string[6];
            for (int i = 0; i < 6; i++) {
                Value[i] = "";
            }
        }

        /// <summary>
        /// Copies the filter parameter sets in depth by cloning each Parameters. The clone always
        /// gets a non-null FilterParameterValues list, which is empty when the source had none.
        /// </summary>
        public override object Clone() {
            PerseusPasteMatrixParam p = new PerseusPasteMatrixParam(Name, Help, Url, Visible, Value, Default, Filter);
            p.FilterParameterValues = new List<Parameters[]>();
            if (FilterParameterValues != null) {
                foreach (Parameters[] pp in FilterParameterValues) {
                    Parameters[] ppClone = new Parameters[pp.Length];
                    for (int i = 0; i < ppClone.Length; i++) {
                        ppClone[i] = (Parameters) pp[i].Clone();
                    }
                    p.FilterParameterValues.Add(ppClone);
                }
            }
            return p;
        }

        public override float Height {
            get {
                return 770;
            }
        }

        public string[] Items {
            get {
                // Without the length check, splitting an empty string would return one empty
                // column name.
                return Value[0].Length > 0 ? Value[0].Split(';') : new string[0];
            }
        }

        /// <summary>
        /// Reads Value[i + 1], offset by one because Value[0] holds the column names. Example:
        /// Value[2] = "0;3" gives NumericalColumnIndices [0, 3]. An empty entry gives an empty
        /// array, and an item that is not an integer makes int.Parse throw.
        /// </summary>
        private int[] GetIntValues(int i) {
            string s = Value[i + 1];
            string[] ss = s.Length > 0 ? s.Split(';') : new string[0];
            int[] columnIndices = new int[ss.Length];
            for (int j = 0; j < ss.Length; j++) {
                columnIndices[j] = int.Parse(ss[j]);
            }
            return columnIndices;
        }

        public int[] ExpressionColumnIndices {
            get { return GetIntValues(0); }
        }

        public int[] NumericalColumnIndices {
            get { return GetIntValues(1); }
        }

        public int[] CategoryColumnIndices {
            get { return GetIntValues(2); }
        }

        public int[] TextColumnIndices {
            get { return GetIntValues(3); }
        }
        
        public int[] MultiNumericalColumnIndices {
            get { return GetIntValues(4); }
        }

        /// <summary>
        /// Needs FilterParameterValues set with at least one entry; a null first slot reads as no
        /// filters.
        /// </summary>
        public Parameters[] MainFilterParameters {
            get {
                Parameters[] p = FilterParameterValues[0];
                return p == null ? new Parameters[0] : p;
            }
        }

        /// <summary>
        /// Needs at least two entries; a null second slot reads as no filters.
        /// </summary>
        public Parameters[] NumericalFilterParameters {
            get {
                Parameters[] p = FilterParameterValues[1];
                return p == null ? new Parameters[0] : p;
            }
        }

        public override ParamType Type {
            get {
                return ParamType.PASTEMATRIX;
            }
        }
    }
}
