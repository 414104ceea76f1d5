/*
 * Builds a workflow session from a data file and a session path given on the command line. Steps
 * are added one at a time (upload, log2, export, column means), and the workflow runs after each
 * one, because each later step needs the data item made by the step before it. Any error from a
 * run ends the program with -1. After the last run, every node is selected, InvalidateResults is
 * called and the session is saved; messages from both calls go to standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS;
using PerseusLibS.Data;
using PerseusLibS.Workflow;

namespace SessionExample
{
    /// <summary>
    /// Makes a session from a tab-separated file: upload, log2, export and column means, each run once, then every
    /// result invalidated so that the program reruns all steps when it reads the session.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: SessionExample.exe DATA SESSION");
                return -1;
            }
            string session = Path.GetFullPath(args[1]);
            // Path.ChangeExtension replaces the last extension of the session path, e.g.
            // /tmp/run.session gives /tmp/run.log2.txt.
            string export = Path.ChangeExtension(session, ".log2.txt");
            var wm = new PerseusWorkflowModel();
            wm.AddUpload(DataType.Matrix, PerseusConstants.CreateUpload("Tab-separated matrix", DataType.Matrix),
                new Parameters(new FileParam("File", Path.GetFullPath(args[0]))));
            if (!Run(wm))
            {
                return -1;
            }
            // After the first run the repository should hold only the uploaded item; Single throws
            // if it holds none or more than one.
            var loaded = (InternalData)wm.dataRepository.Values.Single();
            wm.AddProcessing(loaded, PerseusConstants.CreateProcessing("Log2", DataType.Matrix), new Parameters(), DataType.Matrix);
            if (!Run(wm))
            {
                return -1;
            }
            // The log2 output is picked as the one item whose Id differs from the upload's; Single
            // throws if there is not exactly one such item.
            var processed = (InternalData)wm.dataRepository.Values.Single(d => d.Id != loaded.Id);
            wm.AddExport(processed, PerseusConstants.CreateExport("Tab-separated export", DataType.Matrix),
                new Parameters(new FileParam("File", export)));
            if (!Run(wm))
            {
                return -1;
            }
            wm.AddAnalysis(processed.Id, PerseusConstants.CreateAnalysis("Column means", DataType.Matrix), new Parameters(), DataType.Matrix);
            if (!Run(wm))
            {
                return -1;
            }
            foreach (WorkflowNode node in wm.nodes)
            {
                wm.Select(node);
            }
            wm.InvalidateResults(Console.Error.WriteLine, null);
            wm.SaveSession(session, Console.Error.WriteLine);
            Console.WriteLine("Wrote " + session + "; its export step writes " + export + ".");
            return 0;
        }

        /// <summary>
        /// Runs the steps not yet done and prints their errors; false when there were any.
        /// </summary>
        private static bool Run(PerseusWorkflowModel wm)
        {
            var errors = new List<string>();
            // Only the first delegate keeps anything: each message passed to it goes into errors.
            // The other delegates do nothing.
            wm.Run(errors.Add, () => { }, null, s => { }, i => { }, null, true);
            errors.ForEach(Console.Error.WriteLine);
            return errors.Count == 0;
        }
    }
}
