// Stand-in for the outside library BaseLibS.Num: array and list helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BaseLibS.Num {
    public static class ArrayUtils {
        /// <summary>
        /// The distinct values of x, sorted ascending.
        /// </summary>
        public static T[] UniqueValues<T>(IList<T> x) {
            T[] result = x.Distinct().ToArray();
            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// The elements of array at the given indices, in the order of the indices.
        /// </summary>
        public static T[] SubArray<T>(this IList<T> array, IList<int> indices) {
            T[] result = new T[indices.Count];
            for (int i = 0; i < result.Length; i++) {
                result[i] = array[indices[i]];
            }
            return result;
        }

        /// <summary>
        /// The elements of list at the given indices, in the order of the indices.
        /// </summary>
        public static List<T> SubList<T>(this IList<T> list, IList<int> indices) {
            List<T> result = new List<T>(indices.Count);
            foreach (int index in indices) {
                result.Add(list[index]);
            }
            return result;
        }

        public static int[] ToInts(this ushort[] x) {
            int[] result = new int[x.Length];
            for (int i = 0; i < x.Length; i++) {
                result[i] = x[i];
            }
            return result;
        }

        /// <summary>
        /// The permutation that sorts x ascending: x[o[0]] is the smallest element. Equal
        /// elements keep their original order.
        /// </summary>
        public static int[] Order<T>(IList<T> x) where T : IComparable<T> {
            int[] o = new int[x.Count];
            for (int i = 0; i < o.Length; i++) {
                o[i] = i;
            }
            Array.Sort(o, (a, b) => {
                int c = x[a].CompareTo(x[b]);
                return c != 0 ? c : a.CompareTo(b);
            });
            return o;
        }

        /// <summary>
        /// True when both are null, or both have the same length and equal elements in order.
        /// </summary>
        public static bool EqualArrays<T>(IList<T> a, IList<T> b) {
            if (a == null || b == null) {
                return a == null && b == null;
            }
            if (a.Count != b.Count) {
                return false;
            }
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < a.Count; i++) {
                if (!comparer.Equals(a[i], b[i])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Flattens a jagged array into one value array plus one length per row (-1 for a null
        /// row). UnpackArrayOfArrays is the inverse.
        /// </summary>
        public static void PackArrayOfArrays<T>(T[][] x, out T[] values, out int[] indices) {
            indices = new int[x.Length];
            int total = 0;
            for (int i = 0; i < x.Length; i++) {
                indices[i] = x[i] == null ? -1 : x[i].Length;
                total += x[i]?.Length ?? 0;
            }
            values = new T[total];
            int pos = 0;
            foreach (T[] row in x) {
                if (row == null) {
                    continue;
                }
                Array.Copy(row, 0, values, pos, row.Length);
                pos += row.Length;
            }
        }

        /// <summary>
        /// Rebuilds the jagged array written by PackArrayOfArrays.
        /// </summary>
        public static T[][] UnpackArrayOfArrays<T>(T[] values, int[] indices) {
            T[][] result = new T[indices.Length][];
            int pos = 0;
            for (int i = 0; i < indices.Length; i++) {
                if (indices[i] < 0) {
                    continue;
                }
                result[i] = new T[indices[i]];
                Array.Copy(values, pos, result[i], 0, indices[i]);
                pos += indices[i];
            }
            return result;
        }

        /// <summary>
        /// Joins the strings into one plus one length per string (-1 for a null string).
        /// UnpackArrayOfStrings is the inverse.
        /// </summary>
        public static void PackArrayOfStrings(string[] x, out string value, out int[] indices) {
            indices = new int[x.Length];
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < x.Length; i++) {
                indices[i] = x[i] == null ? -1 : x[i].Length;
                sb.Append(x[i]);
            }
            value = sb.ToString();
        }

        /// <summary>
        /// Splits the string written by PackArrayOfStrings back into its parts.
        /// </summary>
        public static string[] UnpackArrayOfStrings(string value, int[] indices) {
            string[] result = new string[indices.Length];
            int pos = 0;
            for (int i = 0; i < indices.Length; i++) {
                if (indices[i] < 0) {
                    continue;
                }
                result[i] = value.Substring(pos, indices[i]);
                pos += indices[i];
            }
            return result;
        }

        /// <summary>
        /// Appends value to the list stored under key, creating the list when the key is new.
        /// </summary>
        public static void Add<TKey, TValue>(IDictionary<TKey, List<TValue>> dict, TKey key, TValue value) {
            if (!dict.TryGetValue(key, out List<TValue> list)) {
                list = new List<TValue>();
                dict.Add(key, list);
            }
            list.Add(value);
        }
    }
}
