// Stand-in for the outside library BaseLibS.Graph: a surface that can be drawn on.
using BaseLibS.Drawing;

namespace BaseLibS.Graph {
    public interface IGraphics {
        void FillRectangle(Brush2 brush, float x, float y, float width, float height);
        void DrawRectangle(Pen2 pen, float x, float y, float width, float height);
        void DrawImage(Bitmap2 image, float x, float y, float width, float height);
        void DrawString(string s, Font2 font, Brush2 brush, float x, float y);
        void DrawLines(Pen2 pen, Point2[] points);
    }
}
