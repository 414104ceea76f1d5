// Stand-in for the outside library BaseLibS.Util: file and plug-in helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace BaseLibS.Util {
    public static class FileUtils {
        /// <summary>
        /// Loads every assembly beside the program whose file name matches one of the patterns and
        /// yields a new instance of each public, non-abstract class assignable to T that has a
        /// public parameterless constructor. When throwErrors is false an assembly that cannot be
        /// loaded is skipped, otherwise its error is thrown.
        /// </summary>
        public static IEnumerable<T> GetPlugins<T>(string[] filePatterns, bool throwErrors) {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pattern in filePatterns) {
                foreach (string file in Directory.GetFiles(folder, pattern)) {
                    if (!seen.Add(Path.GetFullPath(file))) {
                        continue;
                    }
                    Type[] types;
                    try {
                        types = Assembly.LoadFrom(file).GetExportedTypes();
                    } catch (Exception) {
                        if (throwErrors) {
                            throw;
                        }
                        continue;
                    }
                    foreach (Type type in types) {
                        if (type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type) &&
                            type.GetConstructor(Type.EmptyTypes) != null) {
                            yield return (T) Activator.CreateInstance(type);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The "conf" folder beside the program.
        /// </summary>
        public static string GetConfigPath() {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf");
        }
    }
}
