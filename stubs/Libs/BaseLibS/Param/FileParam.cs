// Stand-in for the outside library BaseLibS.Param: a parameter holding one file path.
using System;

namespace BaseLibS.Param {
    [Serializable]
    public class FileParam : StringParam {
        public FileParam(string name) : this(name, "") {
        }

        public FileParam(string name, string value) : base(name, value) {
        }

        protected FileParam(string name, string help, string url, bool visible, string value, string default1)
            : base(name, help, url, visible, value, default1) {
        }

        public override object Clone() {
            return new FileParam(Name, Help, Url, Visible, Value, Default);
        }

        public override ParamType Type => ParamType.FILE;
    }
}
