// Stand-in for the outside library BaseLibS.Param: the non-generic base of all parameters.
using System;

namespace BaseLibS.Param {
    /// <summary>
    /// One named setting of an activity; Parameters holds a list of these.
    /// </summary>
    [Serializable]
    public abstract class Parameter {
        public string Name { get; protected set; }
        public string Help { get; protected set; }
        public string Url { get; protected set; }
        public bool Visible { get; protected set; }

        protected Parameter(string name, string help, string url, bool visible) {
            Name = name;
            Help = help;
            Url = url;
            Visible = visible;
        }

        /// <summary>
        /// The value as text; setting it parses the text back into the value.
        /// </summary>
        public abstract string StringValue { get; set; }

        public virtual bool IsDropTarget => false;

        /// <summary>
        /// True when the value differs from the default.
        /// </summary>
        public abstract bool IsModified { get; }

        public abstract void Clear();

        public abstract object Clone();

        /// <summary>
        /// Height in pixels that an editor of this parameter takes.
        /// </summary>
        public virtual float Height => 20;

        public abstract ParamType Type { get; }
    }
}
