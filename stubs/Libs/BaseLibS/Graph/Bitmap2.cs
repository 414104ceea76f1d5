// Stand-in for the outside library BaseLibS.Graph: an image kept as its encoded (PNG) bytes.
using System;
using System.IO;
using System.Reflection;

namespace BaseLibS.Graph {
    [Serializable]
    public class Bitmap2 {
        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// The encoded image file.
        /// </summary>
        public byte[] Data { get; }

        public Bitmap2(int width, int height, byte[] data) {
            Width = width;
            Height = height;
            Data = data;
        }

        /// <summary>
        /// Reads the manifest resource resourcePrefix + file from the first loaded assembly that
        /// has it, taking the size from the PNG header. Null when no assembly has it.
        /// </summary>
        public static Bitmap2 GetImage(string resourcePrefix, string file) {
            string name = resourcePrefix + file;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                if (assembly.IsDynamic) {
                    continue;
                }
                using (Stream stream = assembly.GetManifestResourceStream(name)) {
                    if (stream == null) {
                        continue;
                    }
                    MemoryStream memory = new MemoryStream();
                    stream.CopyTo(memory);
                    byte[] data = memory.ToArray();
                    // PNG: 8-byte signature, chunk length, "IHDR", then width and height as
                    // big-endian 32-bit integers.
                    int width = data.Length >= 24 ? ReadBigEndian(data, 16) : 0;
                    int height = data.Length >= 24 ? ReadBigEndian(data, 20) : 0;
                    return new Bitmap2(width, height, data);
                }
            }
            return null;
        }

        private static int ReadBigEndian(byte[] data, int offset) {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }
}
