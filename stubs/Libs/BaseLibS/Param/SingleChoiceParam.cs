// Stand-in for the outside library BaseLibS.Param: a choice of one item from a list.
using System;

namespace BaseLibS.Param {
    /// <summary>
    /// Value is the index of the chosen item in Values.
    /// </summary>
    [Serializable]
    public class SingleChoiceParam : Parameter<int> {
        public string[] Values { get; set; } = new string[0];

        public SingleChoiceParam(string name) : this(name, 0) {
        }

        public SingleChoiceParam(string name, int value) : base(name, "", "", true, value, value) {
        }

        protected SingleChoiceParam(string name, string help, string url, bool visible, int value, int default1)
            : base(name, help, url, visible, value, default1) {
        }

        /// <summary>
        /// The chosen item; setting an item that is not in Values gives -1.
        /// </summary>
        public override string StringValue {
            get => Value >= 0 && Value < Values.Length ? Values[Value] : "";
            set => Value = Array.IndexOf(Values, value);
        }

        public override bool IsModified => Value != Default;

        public override void Clear() {
            Value = 0;
        }

        public override object Clone() {
            return new SingleChoiceParam(Name, Help, Url, Visible, Value, Default) {Values = (string[]) Values.Clone()};
        }

        public override ParamType Type => ParamType.SINGLECHOICE;
    }
}
