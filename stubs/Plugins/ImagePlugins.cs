// Stand-ins for the image plug-ins the program loads (outside code): upload, run/session/subject steps, a to-matrix
// and an export.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseLibS.Api.Image;
using BaseLibS.Graph;
using BaseLibS.Num.Matrix;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Image;
using PerseusApi.Matrix;

namespace PluginStandIns {
    /// <summary>
    /// Reads a text file of space-separated numbers. The first line is the volume size "x y z" and the repetition
    /// time in seconds; a line "subject NAME SESSION..." adds a subject with its sessions; every other line is one
    /// functional run of the last session of the last subject: its voxel values, volume after volume, each volume in
    /// the order of the index [x, y, z] with z running fastest. Voxels are 1 mm wide.
    /// </summary>
    public class ImageUploadText : IImageUpload {
        public string Name => "Image text upload";
        public string Heading => "Load";
        public int NumSupplTables => 0;
        public int GetMaxThreads(Parameters parameters) => 1;

        public void LoadData(IImageData data, Parameters param, ref IData[] supplTables, ProcessInfo processInfo) {
            string file = param.GetParam<string>("File").Value;
            string[][] lines = File.ReadLines(file).Where(l => l.Trim().Length > 0)
                .Select(l => l.Split(new[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries)).ToArray();
            float[] head = lines[0].Select(Parse).ToArray();
            int x = (int) head[0], y = (int) head[1], z = (int) head[2], n = x * y * z;
            data.Name = Path.GetFileName(file);
            foreach (string[] line in lines.Skip(1)) {
                if (line[0] == "subject") {
                    data.AddSubject(line[1], new SubjectData(line.Skip(2).ToArray()));
                    continue;
                }
                float[] values = line.Select(Parse).ToArray();
                float[][,,] run = new float[values.Length / n][,,];
                for (int t = 0; t < run.Length; t++) {
                    run[t] = new float[x, y, z];
                    Buffer.BlockCopy(values, t * n * sizeof(float), run[t], 0, n * sizeof(float));
                }
                data.AddFunc(run, head[3], 1, 1, 1);
            }
        }

        private static float Parse(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// What the run, session and subject level steps below describe alike.
    /// </summary>
    public abstract class ImageStepBase : IImageProcessingBase {
        public abstract string Name { get; }
        public string Description => "";
        public float DisplayRank => 0;
        public bool IsActive => true;
        public bool HasButton => false;
        public string Url => "";
        public Bitmap2 DisplayImage => null;
        public string Heading => "Image";
        public string HelpOutput => "";
        public string[] HelpSupplTables => new string[0];
        public int NumSupplTables => 0;
        public string[] HelpDocuments => new string[0];
        public int NumDocuments => 0;
        public virtual ImageFilterParameterType FilterParameterType => ImageFilterParameterType.None;
        public int GetMaxThreads(Parameters parameters) => 1;
        public virtual Parameters GetParameters() => new Parameters();

        /// <summary>
        /// Replaces every voxel of every functional run of the session by f(voxel).
        /// </summary>
        protected static void Map(IImageSession session, Func<float, float> f) {
            for (int r = 0; r < session.FuncCount; r++) {
                foreach (float[,,] v in session.GetFuncAt(r).Data) {
                    Map(v, f);
                }
            }
        }

        protected static void Map(float[,,] v, Func<float, float> f) {
            for (int i = 0; i < v.GetLength(0); i++)
            for (int j = 0; j < v.GetLength(1); j++)
            for (int k = 0; k < v.GetLength(2); k++) {
                v[i, j, k] = f(v[i, j, k]);
            }
        }

        protected static float[] Voxels(IImageSession session) {
            return Enumerable.Range(0, session.FuncCount).SelectMany(r => session.GetFuncAt(r).Data)
                .SelectMany(v => v.Cast<float>()).ToArray();
        }
    }

    /// <summary>
    /// Multiplies every voxel of each selected run by the whole number "Factor".
    /// </summary>
    public class ImageScaleRun : ImageStepBase, IImageProcessingRun {
        public override string Name => "Image scale voxels";
        public override ImageFilterParameterType FilterParameterType => ImageFilterParameterType.Run;
        public override Parameters GetParameters() => new Parameters(new IntParam("Factor", 2));

        public void ProcessData(IImageSeries run, Parameters param, ProcessInfo processInfo) {
            int factor = param.GetParam<int>("Factor").Value;
            foreach (float[,,] v in run.Data) {
                Map(v, a => a * factor);
            }
        }
    }

    /// <summary>
    /// Subtracts from every voxel of a session the mean voxel value of all its functional runs.
    /// </summary>
    public class ImageDemeanSession : ImageStepBase, IImageProcessingSession {
        public override string Name => "Image session demean";

        public void ProcessData(IImageSession session, Parameters param, ProcessInfo processInfo) {
            float[] all = Voxels(session);
            if (all.Length > 0) {
                float mean = all.Average();
                Map(session, a => a - mean);
            }
        }
    }

    /// <summary>
    /// Divides every voxel of a subject's functional runs by the largest voxel value of that subject.
    /// </summary>
    public class ImageMaxScaleSubject : ImageStepBase, IImageProcessingSubject {
        public override string Name => "Image subject max scale";

        public void ProcessData(IImageSubject subject, Parameters param, ProcessInfo processInfo) {
            IImageSession[] sessions = Enumerable.Range(0, subject.SessionCount).Select(subject.GetSessionAt).ToArray();
            float[] all = sessions.SelectMany(Voxels).ToArray();
            if (all.Length > 0) {
                float max = all.Max();
                foreach (IImageSession session in sessions) {
                    Map(session, a => a / max);
                }
            }
        }
    }

    /// <summary>
    /// One matrix row per functional run: the mean of all its voxels in the column "Mean intensity", and the run's
    /// subject, session and run name in the text column "Run".
    /// </summary>
    public class ImageRunMeans : IImageToMatrix {
        public string Name => "Image run means";
        public string Heading => "Image";
        public int NumSupplTables => 0;
        public int NumDocuments => 0;
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IImageData data, ref string errString) => new Parameters();

        public void ProcessData(IImageData inData, IMatrixData outData, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo) {
            var runs = Runs(inData);
            float[,] values = new float[runs.Length, 1];
            for (int i = 0; i < runs.Length; i++) {
                values[i, 0] = runs[i].run.Data.SelectMany(v => v.Cast<float>()).Average();
            }
            outData.Values = new FloatMatrixIndexer(values);
            outData.Quality = new FloatMatrixIndexer();
            outData.Quality.Init(runs.Length, 1);
            outData.IsImputed = new BoolMatrixIndexer();
            outData.IsImputed.Init(runs.Length, 1);
            outData.ColumnNames = new[] {"Mean intensity"}.ToList();
            outData.ColumnDescriptions = new[] {""}.ToList();
            outData.AddStringColumn("Run", "", runs.Select(r => r.name).ToArray());
        }

        /// <summary>
        /// Every functional run with its subject, session and run number, as "subject/session/run".
        /// </summary>
        internal static (string name, IImageSeries run)[] Runs(IImageData data) {
            return (from subject in data
                from s in Enumerable.Range(0, subject.SessionCount)
                let session = subject.GetSessionAt(s)
                from r in Enumerable.Range(0, session.FuncCount)
                select (subject.Name + "/" + session.Name + "/" + (r + 1), session.GetFuncAt(r))).ToArray();
        }
    }

    /// <summary>
    /// Writes one line per functional run: "subject/session/run", a tab, then its voxel values separated by spaces,
    /// volume after volume, each volume in the order of the index [x, y, z] with z running fastest.
    /// </summary>
    public class ImageExportText : IImageExport {
        public string Name => "Image text export";
        public string Heading => "Export";
        public int GetMaxThreads(Parameters parameters) => 1;
        public Parameters GetParameters(IImageData data, ref string errString) => new Parameters(new FileParam("File"));

        public void Export(Parameters param, IImageData data, ProcessInfo processInfo) {
            ExportFile.Write(param, processInfo, writer => {
                foreach ((string name, IImageSeries run) in ImageRunMeans.Runs(data)) {
                    writer.WriteLine(name + "\t" + string.Join(" ",
                        run.Data.SelectMany(v => v.Cast<float>()).Select(x => x.ToString(CultureInfo.InvariantCulture))));
                }
            });
        }
    }
}
