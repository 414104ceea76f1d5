// Stand-in for the outside library Utils.Serialization: the formatter used for session files.
using System.Runtime.Serialization.Formatters.Binary;

namespace Utils.Serialization {
    public static class BinaryFormatterFactory {
        /// <summary>
        /// A new formatter on each call.
        /// </summary>
        public static BinaryFormatter Formatter => new BinaryFormatter();
    }
}
