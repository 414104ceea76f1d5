// Stand-in for the outside library BaseLibS.Param: the channel between a running activity and its caller.
using System;

namespace BaseLibS.Param {
    /// <summary>
    /// Passes status text and progress from an activity to the caller, carries the error text the
    /// activity sets, and tells the activity when it was aborted.
    /// </summary>
    public class ProcessInfo {
        private readonly Action<string> status;
        private readonly Action<int> progress;

        public ProcessInfo(Settings settings, Action<string> status, Action<int> progress, int numThreads) {
            Settings = settings;
            this.status = status;
            this.progress = progress;
            NumThreads = numThreads;
        }

        public Settings Settings { get; }
        public int NumThreads { get; }

        /// <summary>
        /// Null or empty while no error occurred.
        /// </summary>
        public string ErrString { get; set; }

        public bool IsAborted { get; private set; }

        public void Status(string s) {
            status?.Invoke(s);
        }

        /// <summary>
        /// Progress in percent.
        /// </summary>
        public void Progress(int p) {
            progress?.Invoke(p);
        }

        public void Abort() {
            IsAborted = true;
        }
    }
}
