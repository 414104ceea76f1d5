using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Workflow;

// Data ids come from one static counter that the program does not share between threads: test classes run one
// after another, so that no two workflows take ids at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PerseusLibS.Tests
{
    /// <summary>
    /// Helpers that drive a workflow the way the program does: temporary input files, a blocking Run, and a matrix
    /// loaded by the tab-separated upload stand-in.
    /// </summary>
    internal static class Flows
    {
        public static string TempFile(string content, string extension = ".txt")
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Runs the workflow to its end and returns the error messages, and any exception that ended one of its
        /// threads; analysis results are added to results.
        /// </summary>
        public static List<string> Run(PerseusWorkflowModel wm, List<IAnalysisResult> results = null)
        {
            var errors = new List<string>();
            UnhandledExceptionEventHandler crash = (s, e) => errors.Add(e.ExceptionObject.ToString());
            AppDomain.CurrentDomain.UnhandledException += crash;
            wm.Run(errors.Add, () => { }, null, s => { }, i => { }, (r, id, type) => results?.Add(r), true);
            AppDomain.CurrentDomain.UnhandledException -= crash;
            return errors;
        }

        /// <summary>
        /// Adds an upload of the tab-separated text, runs it and returns the loaded matrix.
        /// </summary>
        public static MatrixData LoadMatrix(PerseusWorkflowModel wm, string tabText)
        {
            HashSet<int> before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddUpload(DataType.Matrix, PerseusConstants.CreateUpload("Tab-separated matrix", DataType.Matrix),
                new Parameters(new FileParam("File", TempFile(tabText))));
            Run(wm);
            return (MatrixData)wm.dataRepository.Values.Single(d => !before.Contains(d.Id));
        }

        /// <summary>
        /// The data that appeared in the repository since the given ids were taken.
        /// </summary>
        public static IData2[] NewData(PerseusWorkflowModel wm, ICollection<int> before)
        {
            return wm.dataRepository.Values.Where(d => !before.Contains(d.Id)).ToArray();
        }
    }
}
