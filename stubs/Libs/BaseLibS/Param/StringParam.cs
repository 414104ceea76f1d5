// Stand-in for the outside library BaseLibS.Param: a free-text parameter.
using System;

namespace BaseLibS.Param {
    [Serializable]
    public class StringParam : Parameter<string> {
        public StringParam(string name) : this(name, "") {
        }

        public StringParam(string name, string value) : base(name, "", "", true, value, value) {
        }

        protected StringParam(string name, string help, string url, bool visible, string value, string default1)
            : base(name, help, url, visible, value, default1) {
        }

        public override string StringValue {
            get => Value;
            set => Value = value;
        }

        public override bool IsModified => Value != Default;

        public override void Clear() {
            Value = "";
        }

        public override object Clone() {
            return new StringParam(Name, Help, Url, Visible, Value, Default);
        }

        public override ParamType Type => ParamType.STRING;
    }
}
