// Stand-in for the outside library BaseLibS.Calc: a comparison of a number with a constant, e.g. "> 2".
using System.Globalization;

namespace BaseLibS.Calc {
    public class Relation {
        private static readonly string[] operators = {"<=", ">=", "==", "!=", "<", ">"};
        private readonly string op;
        private readonly double constant;

        private Relation(string op, double constant) {
            this.op = op;
            this.constant = constant;
        }

        /// <summary>
        /// True when x stands in this relation to the constant. NaN satisfies only "!=".
        /// </summary>
        public bool NumEvaluate(double x) {
            switch (op) {
                case "<": return x < constant;
                case "<=": return x <= constant;
                case ">": return x > constant;
                case ">=": return x >= constant;
                case "==": return x == constant;
                default: return x != constant;
            }
        }

        /// <summary>
        /// Parses "&lt;op&gt; &lt;number&gt;" with op one of &lt;, &lt;=, &gt;, &gt;=, ==, !=; the
        /// space is optional. On failure returns null and sets err.
        /// </summary>
        public static Relation Parse(string s, out string err) {
            string t = (s ?? "").Trim();
            foreach (string op in operators) {
                if (!t.StartsWith(op)) {
                    continue;
                }
                if (double.TryParse(t.Substring(op.Length).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out double constant)) {
                    err = null;
                    return new Relation(op, constant);
                }
                break;
            }
            err = "Cannot parse relation '" + s + "'.";
            return null;
        }
    }
}
