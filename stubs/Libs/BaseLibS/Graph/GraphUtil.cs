// Stand-in for the outside library BaseLibS.Graph: text layout helpers.
using BaseLibS.Drawing;

namespace BaseLibS.Graph {
    public static class GraphUtil {
        /// <summary>
        /// Shortens s so that it fits into width pixels, taking 0.6 * font size per character. A
        /// shortened text ends with "...".
        /// </summary>
        public static string GetStringValue(IGraphics g, string s, int width, Font2 font) {
            float charWidth = 0.6f * font.Size;
            if (s.Length * charWidth <= width) {
                return s;
            }
            int n = (int) (width / charWidth) - 3;
            return n <= 0 ? "..." : s.Substring(0, n) + "...";
        }
    }
}
