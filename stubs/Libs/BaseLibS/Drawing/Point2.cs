// Stand-in for the outside library BaseLibS.Drawing: a point with float coordinates.
namespace BaseLibS.Drawing {
    public struct Point2 {
        public float X { get; }
        public float Y { get; }

        public Point2(float x, float y) {
            X = x;
            Y = y;
        }
    }
}
