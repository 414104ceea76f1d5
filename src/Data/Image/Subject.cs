using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Api.Image;

namespace PerseusLibS.Data.Image
{
    /// <summary>
    /// One imaging subject with one session per session name of its subject data.
    /// </summary>
    [Serializable]
    public class Subject : IImageSubject, ICloneable
    {
        private List<Session> sessions;

        public string Name { get; }

        public Subject(string name, SubjectData subjectData)
        {
            Name = name;
            sessions = subjectData.SessionNames.Select(n => new Session(n)).ToList();
        }

        private Subject(string name, List<Session> sessions)
        {
            Name = name;
            this.sessions = sessions;
        }

        public int SessionCount => sessions.Count;

        public IImageSession GetSessionAt(int index)
        {
            return sessions[index];
        }

        /// <summary>
        /// Copies every session with its images.
        /// </summary>
        public object Clone()
        {
            return new Subject(Name, sessions.Select(s => (Session)s.Clone()).ToList());
        }

        /// <summary>
        /// Equal when the names agree and the sessions are equal in the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Subject other && Name == other.Name && sessions.SequenceEqual(other.sessions);
        }

        public override int GetHashCode()
        {
            return (Name ?? "").GetHashCode();
        }
    }
}
