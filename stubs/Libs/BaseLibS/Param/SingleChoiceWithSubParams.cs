// Stand-in for the outside library BaseLibS.Param: a choice of one item, each item with its own parameters.
using System;

namespace BaseLibS.Param {
    /// <summary>
    /// Value is the index of the chosen item in Values; SubParams[i] are the parameters that
    /// belong to item i.
    /// </summary>
    [Serializable]
    public class SingleChoiceWithSubParams : Parameter<int> {
        public string[] Values { get; set; } = new string[0];
        public Parameters[] SubParams { get; set; } = new Parameters[0];

        public SingleChoiceWithSubParams(string name) : this(name, 0) {
        }

        public SingleChoiceWithSubParams(string name, int value) : base(name, "", "", true, value, value) {
        }

        protected SingleChoiceWithSubParams(string name, string help, string url, bool visible, int value,
            int default1) : base(name, help, url, visible, value, default1) {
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

        /// <summary>
        /// The sub-parameters are cloned as well.
        /// </summary>
        public override object Clone() {
            Parameters[] subParams = new Parameters[SubParams.Length];
            for (int i = 0; i < subParams.Length; i++) {
                subParams[i] = (Parameters) SubParams[i].Clone();
            }
            return new SingleChoiceWithSubParams(Name, Help, Url, Visible, Value, Default) {
                Values = (string[]) Values.Clone(), SubParams = subParams
            };
        }

        public override ParamType Type => ParamType.SINGLECHOICEWITHSUBPARAMS;
    }
}
