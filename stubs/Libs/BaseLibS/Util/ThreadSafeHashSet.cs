// Stand-in for the outside library BaseLibS.Util: a hash set that can be used from several threads.
using System;
using System.Collections;
using System.Collections.Generic;

namespace BaseLibS.Util {
    /// <summary>
    /// A HashSet behind a lock. Enumeration runs over a snapshot, so the set may change while it
    /// is enumerated.
    /// </summary>
    [Serializable]
    public class ThreadSafeHashSet<T> : ISet<T> {
        private readonly HashSet<T> set;
        private readonly object locker = new object();

        public ThreadSafeHashSet() {
            set = new HashSet<T>();
        }

        public ThreadSafeHashSet(IEnumerable<T> items) {
            set = new HashSet<T>(items);
        }

        public int Count {
            get { lock (locker) { return set.Count; } }
        }

        public bool IsReadOnly => false;

        public bool Add(T item) {
            lock (locker) { return set.Add(item); }
        }

        void ICollection<T>.Add(T item) {
            Add(item);
        }

        public bool Remove(T item) {
            lock (locker) { return set.Remove(item); }
        }

        public void Clear() {
            lock (locker) { set.Clear(); }
        }

        public bool Contains(T item) {
            lock (locker) { return set.Contains(item); }
        }

        public void CopyTo(T[] array, int arrayIndex) {
            lock (locker) { set.CopyTo(array, arrayIndex); }
        }

        public void UnionWith(IEnumerable<T> other) {
            lock (locker) { set.UnionWith(other); }
        }

        public void IntersectWith(IEnumerable<T> other) {
            lock (locker) { set.IntersectWith(other); }
        }

        public void ExceptWith(IEnumerable<T> other) {
            lock (locker) { set.ExceptWith(other); }
        }

        public void SymmetricExceptWith(IEnumerable<T> other) {
            lock (locker) { set.SymmetricExceptWith(other); }
        }

        public bool IsSubsetOf(IEnumerable<T> other) {
            lock (locker) { return set.IsSubsetOf(other); }
        }

        public bool IsSupersetOf(IEnumerable<T> other) {
            lock (locker) { return set.IsSupersetOf(other); }
        }

        public bool IsProperSupersetOf(IEnumerable<T> other) {
            lock (locker) { return set.IsProperSupersetOf(other); }
        }

        public bool IsProperSubsetOf(IEnumerable<T> other) {
            lock (locker) { return set.IsProperSubsetOf(other); }
        }

        public bool Overlaps(IEnumerable<T> other) {
            lock (locker) { return set.Overlaps(other); }
        }

        public bool SetEquals(IEnumerable<T> other) {
            lock (locker) { return set.SetEquals(other); }
        }

        public IEnumerator<T> GetEnumerator() {
            T[] snapshot;
            lock (locker) {
                snapshot = new T[set.Count];
                set.CopyTo(snapshot);
            }
            return ((IEnumerable<T>) snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
