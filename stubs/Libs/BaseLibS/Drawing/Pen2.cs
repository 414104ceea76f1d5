// Stand-in for the outside library BaseLibS.Drawing: a line colour and width.
namespace BaseLibS.Drawing {
    public class Pen2 {
        public Color2 Color { get; }
        public float Width { get; }

        public Pen2(Color2 color) : this(color, 1) {
        }

        public Pen2(Color2 color, float width) {
            Color = color;
            Width = width;
        }
    }
}
