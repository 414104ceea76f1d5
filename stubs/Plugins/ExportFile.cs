// Part of the plug-in stand-ins (outside code): how their exports write a file.
using System;
using System.IO;
using BaseLibS.Param;

namespace PluginStandIns {
    internal static class ExportFile {
        /// <summary>
        /// Writes the file named by the parameter "File" through write. A file that cannot be written is reported
        /// through processInfo.ErrString, as plug-ins report their failures.
        /// </summary>
        public static void Write(Parameters param, ProcessInfo processInfo, Action<TextWriter> write) {
            try {
                using (var writer = new StreamWriter(param.GetParam<string>("File").Value)) {
                    write(writer);
                }
            } catch (IOException e) {
                processInfo.ErrString = e.Message;
            }
        }
    }
}
