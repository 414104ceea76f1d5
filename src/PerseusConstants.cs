/*
 * Gathers static helpers used across the program. GetPluginByName looks up plugins by exact name
 * in DLLs matching the Plugin*.dll patterns, and the Create* factories use the DataType to choose
 * which plugin interface to request. Other helpers map data types to fill colors, filter file name
 * lists, order activity headings from a config file, and read session objects back through a
 * BinaryFormatter. ToStream wraps pasted text in a stream for the tabular parsers: it feeds
 * GetRowCount, GetColumnNames and the paste-matrix parameter. The methods keep no shared state
 * beyond the readonly fields.
 */
using System.Collections.Generic;
using PerseusLibS.Workflow;
using System.IO;
using PerseusApi.Image;
using BaseLibS.Api;
using BaseLibS.Graph;
using Utils;
using Utils.Serialization;
using BaseLibS.Num;
using System;
using BaseLibS.Util;
using PerseusApi.Generic;
using BaseLibS.Calc;
using PerseusApi.Matrix;
using PerseusLibS.Data;
using PerseusApi.Network;
using System.Linq;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Data.Network;
using PerseusLibS.Data.Image;
using System.Runtime.Serialization.Formatters.Binary;
using PerseusApi.Sequence;
using PerseusApi.Document;
using BaseLibS.Param;
using BaseLibS.Parse;
using System.Diagnostics;
using PerseusApi.Utils;
using BaseLibS.Drawing;

namespace PerseusLibS {
    public static class PerseusConstants {
        /// <summary>
        /// Wildcard file-name patterns passed to FileUtils.GetPlugins on every plugin lookup in
        /// this class.
        /// </summary>
        public static readonly string[] pluginNames =
            new[] {"Plugin*.dll", "PerseusPlugin*.dll"};

        /// <summary>
        /// Line and fill color pairs, one pair per data type; within this class only the fill
        /// colors are read, by GetFillColor.
        /// </summary>
        public static readonly Color2 matrixLineColor = Color2.CornflowerBlue;
        public static readonly Color2 matrixFillColor = Color2.LightCyan;
        public static readonly Color2 documentLineColor = Color2.Orange;
        public static readonly Color2 documentFillColor = Color2.Moccasin;
        public static readonly Color2 networkLineColor = Color2.LawnGreen;
        public static readonly Color2 networkFillColor = Color2.FromArgb(255, 220, 255, 220);
        public static readonly Color2 sequenceLineColor = Color2.LightGray;
        public static readonly Color2 sequenceFillColor = Color2.Snow;
        public static readonly Color2 imageLineColor = Color2.BlueViolet;
        public static readonly Color2 imageFillColor = Color2.Tan;

        /// <summary>
        /// Returns the first plugin of type T whose Name equals the argument under string ==, which
        /// is ordinal and case-sensitive. The loop returns on its first iteration, so later plugins
        /// with the same name are ignored. When nothing matches it throws, and GetImageProcessing
        /// relies on that throw to move on to the next interface.
        /// </summary>
        public static T GetPluginByName<T>(string name) where T: IActivity
        {
            foreach (var processing in FileUtils.GetPlugins<T>(pluginNames, false).Where(plugIn=>plugIn.Name==name)) {
                return processing;
            }
            
            throw new Exception($"Could not find plugin '{name}'");
        }

        /// <summary>
        /// The two activity types share LightGray, and any enum value not listed here throws.
        /// </summary>
        public static Color2 GetFillColor(DataType type)
        {
            switch (type) {
                case DataType.Document:
                    return documentFillColor;
                case DataType.Matrix:
                    return matrixFillColor;
                case DataType.Network:
                    return networkFillColor;                
                case DataType.Sequence:
                    return sequenceFillColor;
                case DataType.Image:
                    return imageFillColor;
                case DataType.TwoDGelActivity:
                    return Color2.LightGray;
                case DataType.SpectrumActivity:
                    return Color2.LightGray;
                default:
                    throw new Exception("Never get here.");
            }
        }

        /// <summary>
        /// A single file ending in .sps (any case) is returned as the same array. Otherwise only
        /// .csv, .txt and .tsv names are kept, matched without regard to case, and null entries are
        /// skipped. Example: ["run.SPS"] returns itself, while ["run.sps", "a.CSV", "b.xlsx"]
        /// returns ["a.CSV"], because .sps is accepted only when it is the only file. Null or empty
        /// input gives an empty array.
        /// </summary>
        public static string[] GetValidFiles(string[] files)
        {
            if (files == null || files.Length == 0) {
                return new string[0];
            } else if (files.Length == 1 && files[0].ToLower().EndsWith(".sps")) {
                return files;
            } else {
                List<string> result = new List<string>();
                foreach (string file in files) {
                    if (file == null) {
                        continue;
                    }
                    string lfile = file.ToLower();
                    if (lfile.EndsWith(".csv") || lfile.EndsWith(".txt") || lfile.EndsWith(".tsv")) {
                        result.Add(file);
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Starts the executable in the application's base directory with no arguments and no
        /// window. CreateNoWindow and UseShellExecute are set after the start info is attached to
        /// the Process. That still takes effect because StartInfo refers to the same
        /// ProcessStartInfo object, and these settings only need to be in place before Start. With
        /// UseShellExecute false, the executable is started directly rather than through the shell.
        /// </summary>
        public static void StartNewInstance() {
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Perseus.exe"), "") {
                WindowStyle = ProcessWindowStyle.Hidden
            };
            var process = new Process() {StartInfo = startInfo};
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            process.Start();
        }

        /// <summary>
        /// The HashSet drops duplicate headings, and null or empty headings are left out before
        /// SortHeading orders the rest.
        /// </summary>
        public static string[] GetAllHeadings(IList<IActivityWithHeading> processings, string filename)
        {
            HashSet<string> heading = new HashSet<string>();
            foreach (IActivityWithHeading processing in processings) {
                string head = processing.Heading;
                if (!string.IsNullOrEmpty(head)) {
                    heading.Add(head);
                }
            }
            return SortHeading(heading.ToArray(), filename);
        }

        /// <summary>
        /// Orders headings by the line on which each one first appears in the named config file; if
        /// the file does not exist, the input array is returned in its current order. Lines are
        /// trimmed and only the first occurrence of each is recorded, but count advances on every
        /// line, so each rank is a line position. Headings are compared as they are, without
        /// trimming.
        /// </summary>
        private static string[] SortHeading(string[] h, string filename)
        {
            string file = Path.Combine(FileUtils.GetConfigPath(), filename);
            if (!File.Exists(file)) {
                return h;
            }
            StreamReader reader = new StreamReader(file);
            string s;
            int count = 0;
            Dictionary<string, int> nameToIndex = new Dictionary<string, int>();
            // Example: lines "Filter", "Basic", "Filter" give Filter=0 and Basic=1, so headings
            // ["Basic","Misc","Filter"] get ranks [1, int.MaxValue, 0].
            while ((s = reader.ReadLine()) != null) {
                string hh = s.Trim();
                if (!nameToIndex.ContainsKey(hh)) {
                    nameToIndex.Add(hh, count);
                }
                count++;
            }
            reader.Close();
            int[] indices = new int[h.Length];
            for (int i = 0; i < indices.Length; i++) {
                // A heading not listed in the file gets int.MaxValue, the largest possible rank,
                // so it is never ranked ahead of a listed one.
                indices[i] = nameToIndex.ContainsKey(h[i]) ? nameToIndex[h[i]] : int.MaxValue;
            }
            // ArrayUtils.Order turns the ranks into a permutation of positions, and SubArray
            // applies that permutation to h to build the reordered copy.
            int[] o = ArrayUtils.Order(indices);
            return ArrayUtils.SubArray(h, o);
        }

        /// <summary>
        /// Keeps the activities whose Heading equals the given heading exactly, case-sensitively;
        /// activities with a null heading are skipped instead of compared. The result is an array
        /// snapshot.
        /// </summary>
        public static IEnumerable<IActivity> GetActivitiesByHeading(string heading, IEnumerable<IActivityWithHeading> activities)
        {
            List<IActivityWithHeading> result = new List<IActivityWithHeading>();
            foreach (IActivityWithHeading activity in activities) {
                string h = activity.Heading;
                if (h != null && h.Equals(heading)) {
                    result.Add(activity);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Selects activities whose Heading is null or empty, which are exactly the ones
        /// GetAllHeadings leaves out of its heading list.
        /// </summary>
        public static IEnumerable<IActivity> GetActivitiesWithoutHeading(IEnumerable<IActivityWithHeading> activities)
        {
            List<IActivityWithHeading> result = new List<IActivityWithHeading>();
            foreach (IActivityWithHeading activity in activities) {
                if (string.IsNullOrEmpty(activity.Heading)) {
                    result.Add(activity);
                }
            }
            return result.ToArray();
        }

        public static Bitmap2 GetImage(string file) { return Bitmap2.GetImage("PerseusLibS.img.", file); }

        /// <summary>
        /// Flush pushes the writer's buffered characters into the MemoryStream, and Position is
        /// reset because writing left it at the end. The writer is not disposed, because disposing
        /// a StreamWriter also closes the stream being returned. The text is encoded with
        /// StreamWriter's default UTF-8 encoding.
        /// </summary>
        public static Stream ToStream(string str)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(str);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Looks only at the first line and treats the text as CSV when that line has a comma and
        /// no tab. Example: "a,b,c" gives true, "a\tb,c" gives false, and empty text reads as ""
        /// and gives false, so tab separation is the fallback.
        /// </summary>
        public static bool GuessCsv(string text) { string line = new StringReader(text).ReadLine() ?? ""; return line.Contains(",") && !line.Contains("\t"); }

        /// <summary>
        /// Passes null as the second argument of PerseusUtils.GetRowCount, along with the column
        /// indices, filters and separator. Closing the reader also closes the MemoryStream made by
        /// ToStream.
        /// </summary>
        public static int GetRowCount(string text, int[] mainColIndices, List<Tuple<Relation[], int[], bool>> filters,char separator)
        {
            // not allowed to use using! when stream gets close stream reader object is disposed 
            Stream stream = ToStream(text);
            StreamReader reader = new StreamReader(stream);
            var result = PerseusUtils.GetRowCount(reader, null, mainColIndices, filters, separator);
            reader.Close();
            return result;
        }

        public static string[] GetColumnNames(string text, Dictionary<string, string[]> annotationRows, char separator)
        {
            // not allowed to use using! when stream gets close stream reader object is disposed 
            Stream stream = ToStream(text);
            StreamReader reader = new StreamReader(stream);
            var result = TabSep.GetColumnNames(reader, 0, PerseusUtils.commentPrefix,
                PerseusUtils.commentPrefixExceptions, annotationRows, separator);
            reader.Close();
            return result;
        }

        /// <summary>
        /// Expects the next serialized object in the stream to be a string. A failed read and a
        /// non-string result both land in the catch, which returns false with version set to null.
        /// </summary>
        public static bool TryDeserializeVersion(Stream fs, out string version)
        {
            BinaryFormatter formatter = BinaryFormatterFactory.Formatter;
            try {
                version = (string) formatter.Deserialize(fs);
                return true;
            } catch (Exception) {
                version = null;
                return false;
            }
        }

        /// <summary>
        /// Failures return false with a null session, except when BuildType.debug is set; then the
        /// bare throw rethrows the original exception with its stack trace intact.
        /// </summary>
        public static bool TryDeserializeSessionInfo(Stream fs, out PerseusWorkflowModel session)
        {
            BinaryFormatter formatter = BinaryFormatterFactory.Formatter;
            try {
                session = (PerseusWorkflowModel) formatter.Deserialize(fs);
                return true;
            } catch (Exception) {
                if (BuildType.debug) {
                    throw;
                }
                session = null;
                return false;
            }
        }

        /// <summary>
        /// Tries four plugin interfaces in order: IImageProcessing directly, then
        /// IImageProcessingRun, IImageProcessingSession and IImageProcessingSubject. Each of the
        /// last three is wrapped in its adapter class so the caller always gets an
        /// IImageProcessing. The empty catches swallow the not-found exception from
        /// GetPluginByName, and any other exception, so the next kind is tried. If none match, null
        /// is returned instead of an exception.
        /// </summary>
        public static IImageProcessing GetImageProcessing(string name)
        {
            try {
                return GetPluginByName<IImageProcessing>(name);
            } catch {
            }
            try {
                return new ImageProcessingRunImpl(GetPluginByName<IImageProcessingRun>(name));
            } catch {
            }
            try {
                return new ImageProcessingSessionImpl(GetPluginByName<IImageProcessingSession>(name));
            } catch {
            }
            try {
                return new ImageProcessingSubjectImpl(GetPluginByName<IImageProcessingSubject>(name));
            } catch {
            }
            return null;
        }

        /// <summary>
        /// Each Create* factory maps the DataType to the interface looked up by name. For Network,
        /// the plugin is fetched as INetworkActivity and cast to the requested interface, so a
        /// network plugin that lacks that interface fails with InvalidCastException. Types not
        /// listed, such as the two activity types, throw.
        /// </summary>
        public static IUpload CreateUpload(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixUpload>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceUpload>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentUpload>(name);
                case DataType.Image:
                    return GetPluginByName<IImageUpload>(name);
                case DataType.Network:
                    return (IUpload)GetPluginByName<INetworkActivity>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        /// <summary>
        /// Same mapping and Network cast as CreateUpload, applied to export plugins.
        /// </summary>
        public static IExport CreateExport(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixExport>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceExport>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentExport>(name);
                case DataType.Image:
                    return GetPluginByName<IImageExport>(name);
                case DataType.Network:
                    return (IExport)GetPluginByName<INetworkActivity>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        public static IMergeWithMatrix CreateMergeWithMatrix(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixMergeWithMatrix>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceMergeWithMatrix>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentMergeWithMatrix>(name);
                case DataType.Image:
                    return GetPluginByName<IImageMergeWithMatrix>(name);
                case DataType.Network:
                    return (IMergeWithMatrix)GetPluginByName<INetworkActivity>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        /// <summary>
        /// Unlike the other factories, the Image case goes through GetImageProcessing, so an
        /// unknown image plugin name yields null here instead of an exception.
        /// </summary>
        public static IProcessing CreateProcessing(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixProcessing>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceProcessing>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentProcessing>(name);
                case DataType.Image:
                    return GetImageProcessing(name);
                case DataType.Network:
                    return (IProcessing)GetPluginByName<INetworkActivity>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        public static IMultiProcessing CreateMultiProcessing(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixMultiProcessing>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceMultiProcessing>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentMultiProcessing>(name);
                case DataType.Image:
                    return GetPluginByName<IImageMultiProcessing>(name);
                case DataType.Network:
                    return (IMultiProcessing)GetPluginByName<INetworkActivity>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        /// <summary>
        /// The Network case asks for INetworkAnalysis directly, so no cast can fail here.
        /// </summary>
        public static IAnalysis CreateAnalysis(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixAnalysis>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceAnalysis>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentAnalysis>(name);
                case DataType.Image:
                    return GetPluginByName<IImageAnalysis>(name);
                case DataType.Network:
                    return GetPluginByName<INetworkAnalysis>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        public static IFromMatrix CreateFromMatrix(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixFromMatrix>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceFromMatrix>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentFromMatrix>(name);
                case DataType.Image:
                    return GetPluginByName<IImageFromMatrix>(name);
                case DataType.Network:
                    return (IFromMatrix)GetPluginByName<INetworkActivity>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        public static IToMatrix CreateToMatrix(string name, DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return GetPluginByName<IMatrixToMatrix>(name);
                case DataType.Sequence:
                    return GetPluginByName<ISequenceToMatrix>(name);
                case DataType.Document:
                    return GetPluginByName<IDocumentToMatrix>(name);
                case DataType.Image:
                    return GetPluginByName<IImageToMatrix>(name);
                case DataType.Network:
                    return (IToMatrix)GetPluginByName<INetworkActivity>(name);
                default:
                    throw new Exception("Never get here.");
            }
        }

        public static IVisualization CreateVisualization(string name) { return GetPluginByName<IVisualization>(name); }

        /// <summary>
        /// Builds the internal data container for the type with the given id; the activity types
        /// and any unlisted value throw NotImplementedException naming the type.
        /// </summary>
        public static InternalData Create(DataType dataType, int id)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return new MatrixData(id);
                case DataType.Network:
                    return new NetworkData(id);
                case DataType.Image:
                    return new ImageData(id);
                case DataType.Sequence:
                    return new SequenceData(id);
                case DataType.Document:
                    return new DocumentData(id);
                default:throw new NotImplementedException($"Data type {dataType} not implemented!");
            }
        }

        /// <summary>
        /// Same mapping, using each container's parameterless constructor.
        /// </summary>
        public static InternalData Create(DataType dataType)
        {
            switch (dataType) {
                case DataType.Matrix:
                    return new MatrixData();
                case DataType.Network:
                    return new NetworkData();
                case DataType.Image:
                    return new ImageData();
                case DataType.Sequence:
                    return new SequenceData();
                case DataType.Document:
                    return new DocumentData();
                default: throw new NotImplementedException($"Data type {dataType} not implemented!");
            }
        }
   }
}
