// Stand-in for the outside library BaseLibS.Api.Image: what is known about a subject when it is added.
using System;

namespace BaseLibS.Api.Image {
    [Serializable]
    public class SubjectData {
        public SubjectData(params string[] sessionNames) {
            SessionNames = sessionNames;
        }

        /// <summary>
        /// One name per session of the subject.
        /// </summary>
        public string[] SessionNames { get; }
    }
}
