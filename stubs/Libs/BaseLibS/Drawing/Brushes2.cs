// Stand-in for the outside library BaseLibS.Drawing: ready-made solid brushes.
namespace BaseLibS.Drawing {
    public static class Brushes2 {
        public static Brush2 Black => new Brush2(Color2.Black);
        public static Brush2 LightGray => new Brush2(Color2.LightGray);
        public static Brush2 OldLace => new Brush2(Color2.OldLace);
    }
}
