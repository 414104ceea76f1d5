// Stand-in for the outside library BaseLibS.Drawing: a solid fill.
namespace BaseLibS.Drawing {
    public class Brush2 {
        public Color2 Color { get; }

        public Brush2(Color2 color) {
            Color = color;
        }
    }
}
