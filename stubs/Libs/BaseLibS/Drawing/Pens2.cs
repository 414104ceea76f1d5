// Stand-in for the outside library BaseLibS.Drawing: ready-made one-pixel pens.
namespace BaseLibS.Drawing {
    public static class Pens2 {
        public static Pen2 Black => new Pen2(Color2.Black);
        public static Pen2 LightGray => new Pen2(Color2.LightGray);
        public static Pen2 Orange => new Pen2(Color2.Orange);
        public static Pen2 Red => new Pen2(Color2.Red);
    }
}
