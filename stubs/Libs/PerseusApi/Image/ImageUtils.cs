// Stand-in for the outside library PerseusApi.Image: selection of functional runs in an image collection.
using System.Collections.Generic;
using BaseLibS.Api.Image;
using BaseLibS.Param;

namespace PerseusApi.Image {
    /// <summary>
    /// A run is named "&lt;subject name&gt;/session &lt;s+1&gt;/&lt;run name&gt;", where an empty run
    /// name is replaced by "run &lt;r+1&gt;".
    /// </summary>
    public static class ImageUtils {
        private const string allRuns = "All runs";
        private const string selectedRuns = "Selected runs";
        private const string runsParamName = "Runs";

        /// <summary>
        /// A choice between all runs and selected runs; the second option has a multiple choice
        /// "Runs" of all functional runs of data.
        /// </summary>
        public static SingleChoiceWithSubParams MakeSelectionOptionsFunc(IImageData data, string name) {
            return new SingleChoiceWithSubParams(name) {
                Values = new[] {allRuns, selectedRuns},
                SubParams = new[] {
                    new Parameters(), new Parameters(new MultiChoiceParam(runsParamName) {Values = GetRunNames(data)})
                }
            };
        }

        /// <summary>
        /// The names of the runs chosen in a parameter made by MakeSelectionOptionsFunc.
        /// </summary>
        public static string[] GetSelectedRunsFunc(IImageData data, SingleChoiceWithSubParams param) {
            if (param.Value == 0) {
                return GetRunNames(data);
            }
            MultiChoiceParam runs = (MultiChoiceParam) param.SubParams[1].GetParam(runsParamName);
            string[] result = new string[runs.Value.Length];
            for (int i = 0; i < result.Length; i++) {
                result[i] = runs.Values[runs.Value[i]];
            }
            return result;
        }

        /// <summary>
        /// Subject, session and run index of every functional run whose name is in runNames, in
        /// the order of data. Entry i of the three lists belongs to one run.
        /// </summary>
        public static (List<int>, List<int>, List<int>) GetIndicesSelectedFunc(IImageData data, string[] runNames) {
            HashSet<string> wanted = new HashSet<string>(runNames);
            List<int> subjects = new List<int>();
            List<int> sessions = new List<int>();
            List<int> runs = new List<int>();
            for (int i = 0; i < data.Count; i++) {
                IImageSubject subject = data[i];
                for (int s = 0; s < subject.SessionCount; s++) {
                    IImageSession session = subject.GetSessionAt(s);
                    for (int r = 0; r < session.FuncCount; r++) {
                        if (wanted.Contains(RunName(subject, s, session.GetFuncAt(r), r))) {
                            subjects.Add(i);
                            sessions.Add(s);
                            runs.Add(r);
                        }
                    }
                }
            }
            return (subjects, sessions, runs);
        }

        private static string[] GetRunNames(IImageData data) {
            List<string> names = new List<string>();
            for (int i = 0; i < data.Count; i++) {
                IImageSubject subject = data[i];
                for (int s = 0; s < subject.SessionCount; s++) {
                    IImageSession session = subject.GetSessionAt(s);
                    for (int r = 0; r < session.FuncCount; r++) {
                        names.Add(RunName(subject, s, session.GetFuncAt(r), r));
                    }
                }
            }
            return names.ToArray();
        }

        private static string RunName(IImageSubject subject, int s, IImageSeries run, int r) {
            string runName = string.IsNullOrEmpty(run.Name) ? "run " + (r + 1) : run.Name;
            return subject.Name + "/session " + (s + 1) + "/" + runName;
        }
    }
}
