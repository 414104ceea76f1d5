// Stand-in for the outside library BaseLibS.Param: a parameter with a typed value and default.
using System;

namespace BaseLibS.Param {
    [Serializable]
    public abstract class Parameter<T> : Parameter {
        public T Value { get; set; }
        public T Default { get; set; }

        protected Parameter(string name) : base(name, "", "", true) {
        }

        protected Parameter(string name, string help, string url, bool visible, T value, T default1)
            : base(name, help, url, visible) {
            Value = value;
            Default = default1;
        }
    }
}
