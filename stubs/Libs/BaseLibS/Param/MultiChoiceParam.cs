// Stand-in for the outside library BaseLibS.Param: a choice of any number of items from a list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BaseLibS.Param {
    /// <summary>
    /// Value holds the indices of the chosen items in Values.
    /// </summary>
    [Serializable]
    public class MultiChoiceParam : Parameter<int[]> {
        public string[] Values { get; set; } = new string[0];

        public MultiChoiceParam(string name) : this(name, new int[0]) {
        }

        public MultiChoiceParam(string name, int[] value) : base(name, "", "", true, value, value) {
        }

        protected MultiChoiceParam(string name, string help, string url, bool visible, int[] value, int[] default1)
            : base(name, help, url, visible, value, default1) {
        }

        /// <summary>
        /// The chosen items joined by ';'. Items that are not in Values are dropped when set.
        /// </summary>
        public override string StringValue {
            get => string.Join(";", Value.Select(i => Values[i]));
            set {
                List<int> indices = new List<int>();
                foreach (string item in value.Length > 0 ? value.Split(';') : new string[0]) {
                    int index = Array.IndexOf(Values, item);
                    if (index >= 0) {
                        indices.Add(index);
                    }
                }
                Value = indices.ToArray();
            }
        }

        public override bool IsModified => !Value.SequenceEqual(Default);

        public override void Clear() {
            Value = new int[0];
        }

        public override object Clone() {
            return new MultiChoiceParam(Name, Help, Url, Visible, (int[]) Value.Clone(), (int[]) Default.Clone()) {
                Values = (string[]) Values.Clone()
            };
        }

        public override ParamType Type => ParamType.MULTICHOICE;
    }
}
