/*
 * Runs a saved session without a user interface. The public Run checks its arguments and picks a
 * free output name when none is given. It then hands off to the second Run, which loads the
 * session, executes its workflow and saves the result. Errors go to standard error and return -1;
 * success returns 1.
 */
using System;
using System.IO;
using PerseusLibS.Workflow;

namespace PerseusLibS
{
    public class RunCommandLine
    {
        /// <summary>
        /// Checks run in order: missing or absent session file, existing output file, then a thread
        /// count that is not positive. Each failure prints a message and returns -1 before any work
        /// starts.
        /// </summary>
        public static int Run(string sessionPath, string outputPath, int numThreads, 
            bool dropIntermediate)
        {
            if (String.IsNullOrEmpty(sessionPath))
            {
                Console.Error.WriteLine("No input session has been specified.");
                return -1;
            }
            if (!File.Exists(sessionPath))
            {
                Console.Error.WriteLine("The file " + sessionPath + " does not exist.");
                return -1;
            }
            if (String.IsNullOrEmpty(outputPath))
            {
                outputPath = CreateOutputPath(sessionPath);
            }
            if (File.Exists(outputPath))
            {
                Console.Error.WriteLine("The file with the name " + outputPath + " already exists.");
                return -1;
            }
            if (numThreads <= 0)
            {
                Console.Error.WriteLine("The number of threads has to be positive.");
                return -1;
            }
            return Run(sessionPath, outputPath, numThreads, s => Console.Error.WriteLine(s), dropIntermediate);
        }

        /// <summary>
        /// Keeps adding ".out" until the name is not taken, so the result never points to an
        /// existing file when this runs.
        /// </summary>
        private static string CreateOutputPath(string sessionPath)
        {
            string outPath = Outify(sessionPath);
            while (File.Exists(outPath))
            {
                outPath = Outify(outPath);
            }
            return outPath;
        }

        /// <summary>
        /// The suffix is matched without regard to case. Example: "data.SPS" becomes
        /// "data.out.sps", and then "data.out.out.sps" if that name is taken; "data.txt" becomes
        /// "data.txt.out".
        /// </summary>
        private static string Outify(string path)
        {
            if (path.ToUpper().EndsWith(".SPS"))
            {
                path = path.Substring(0, path.Length - 4);
                return path + ".out.sps";
            }
            return path + ".out";
        }

        /// <summary>
        /// A session that ReadSession cannot load gives -1. The first workflow callback writes to
        /// standard error regardless of showMessage; the other callbacks are empty lambdas or null.
        /// </summary>
        public static int Run(string sessionPath, string outputPath, int numThreads, Action<string> showMessage, 
            bool dropIntermediate)
        {
            PerseusWorkflowModel perseusWorkflowModel = PerseusWorkflowModel.ReadSession(sessionPath, showMessage);
            if (perseusWorkflowModel == null)
            {
                return -1;
            }
            perseusWorkflowModel.DropResults = dropIntermediate;
            perseusWorkflowModel.Run(s => Console.Error.WriteLine(s), () => { }, null, s => { }, i => { }, null, true);
            perseusWorkflowModel.SaveSession(outputPath, showMessage);
            return 1;
        }
    }
}
