// Stand-in for the outside library BaseLibS.Drawing: a font family and size.
namespace BaseLibS.Drawing {
    public class Font2 {
        public string Name { get; }

        /// <summary>
        /// Size in points.
        /// </summary>
        public float Size { get; }

        public Font2(string familyName, float size) {
            Name = familyName;
            Size = size;
        }
    }
}
