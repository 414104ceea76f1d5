// Stand-in for the outside library BaseLibS.Param: a whole-number parameter.
using System;
using System.Globalization;

namespace BaseLibS.Param {
    [Serializable]
    public class IntParam : Parameter<int> {
        public IntParam(string name) : this(name, 0) {
        }

        public IntParam(string name, int value) : base(name, "", "", true, value, value) {
        }

        protected IntParam(string name, string help, string url, bool visible, int value, int default1)
            : base(name, help, url, visible, value, default1) {
        }

        public override string StringValue {
            get => Value.ToString(CultureInfo.InvariantCulture);
            set => Value = int.Parse(value, CultureInfo.InvariantCulture);
        }

        public override bool IsModified => Value != Default;

        public override void Clear() {
            Value = 0;
        }

        public override object Clone() {
            return new IntParam(Name, Help, Url, Visible, Value, Default);
        }

        public override ParamType Type => ParamType.INT;
    }
}
