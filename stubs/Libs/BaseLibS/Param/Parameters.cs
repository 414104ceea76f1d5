// Stand-in for the outside library BaseLibS.Param: an ordered list of parameters.
using System;
using System.Collections.Generic;

namespace BaseLibS.Param {
    [Serializable]
    public class Parameters {
        private readonly List<Parameter> parameters = new List<Parameter>();

        public Parameters() {
        }

        public Parameters(params Parameter[] p) {
            parameters.AddRange(p);
        }

        public int Count => parameters.Count;

        public void Add(Parameter p) {
            parameters.Add(p);
        }

        /// <summary>
        /// Throws ArgumentException when no parameter has this name.
        /// </summary>
        public Parameter GetParam(string name) {
            foreach (Parameter p in parameters) {
                if (p.Name == name) {
                    return p;
                }
            }
            throw new ArgumentException("No parameter named " + name);
        }

        /// <summary>
        /// The named parameter cast to its value type; an InvalidCastException tells that the
        /// parameter holds another type.
        /// </summary>
        public Parameter<T> GetParam<T>(string name) {
            return (Parameter<T>) GetParam(name);
        }

        /// <summary>
        /// Replaces each parameter by f(p), keeping the order.
        /// </summary>
        public void Convert(Func<Parameter, Parameter> f) {
            for (int i = 0; i < parameters.Count; i++) {
                parameters[i] = f(parameters[i]);
            }
        }

        /// <summary>
        /// Deep copy: every parameter is cloned.
        /// </summary>
        public object Clone() {
            Parameters result = new Parameters();
            foreach (Parameter p in parameters) {
                result.Add((Parameter) p.Clone());
            }
            return result;
        }
    }
}
