// Stand-in for the outside library BaseLibS.Drawing: a colour as alpha, red, green and blue bytes.
using System;

namespace BaseLibS.Drawing {
    [Serializable]
    public struct Color2 {
        private readonly int argb;

        private Color2(int argb) {
            this.argb = argb;
        }

        public static Color2 FromArgb(int argb) {
            return new Color2(argb);
        }

        public static Color2 FromArgb(int a, int r, int g, int b) {
            return new Color2((a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF));
        }

        public int ToArgb() {
            return argb;
        }

        private static Color2 Named(uint argb) {
            return new Color2(unchecked((int) argb));
        }

        public static Color2 Black => Named(0xFF000000);
        public static Color2 BlueViolet => Named(0xFF8A2BE2);
        public static Color2 Brown => Named(0xFFA52A2A);
        public static Color2 CornflowerBlue => Named(0xFF6495ED);
        public static Color2 ForestGreen => Named(0xFF228B22);
        public static Color2 Gold => Named(0xFFFFD700);
        public static Color2 LawnGreen => Named(0xFF7CFC00);
        public static Color2 LightCyan => Named(0xFFE0FFFF);
        public static Color2 LightGray => Named(0xFFD3D3D3);
        public static Color2 LightYellow => Named(0xFFFFFFE0);
        public static Color2 Moccasin => Named(0xFFFFE4B5);
        public static Color2 OldLace => Named(0xFFFDF5E6);
        public static Color2 Orange => Named(0xFFFFA500);
        public static Color2 Red => Named(0xFFFF0000);
        public static Color2 Snow => Named(0xFFFFFAFA);
        public static Color2 Tan => Named(0xFFD2B48C);
        public static Color2 WhiteSmoke => Named(0xFFF5F5F5);

        public override bool Equals(object obj) {
            return obj is Color2 other && argb == other.argb;
        }

        public override int GetHashCode() {
            return argb;
        }
    }
}
