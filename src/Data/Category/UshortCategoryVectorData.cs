/*
 * Holds a category column as one ushort array per row, each value an index into the shared Values
 * string table, so a row can hold several categories or none. The indexer resolves a row's indices
 * to strings on demand. For serialization, GetObjectData packs the jagged array into a flat ushort
 * array plus an int index array, and the private constructor unpacks them under the same keys.
 * GetSubVector selects rows and then chooses the most compact representation for the categories
 * those rows actually use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BaseLibS.Num;
using PerseusLibS.Data.Category;

namespace PerseusLibS.Data.Category {
    /// <summary>
    /// CategoryVector implementation on ushort[][].
    /// If there are m distinct category values then the category indices run from 0 to m - 1.
    /// Each category index refers to a string value in a dictionary.
    /// The implementation also implements serializable.
    /// </summary>
    [Serializable]
    internal class UshortCategoryVectorData : ICategoryVectorData, ISerializable {
        /// <summary>
        /// Row i lists indices into Values; a null row means no categories and reads back from the
        /// indexer as an empty array.
        /// </summary>
        private readonly ushort[][] categoryData;
        public string[] Values { get; }

        internal UshortCategoryVectorData(ushort[][] categoryData, string[] allVals) {
            this.categoryData = categoryData;
            Values = allVals;
        }

        /// <summary>
        /// Deserialization counterpart of GetObjectData; the keys "Values", "Value" and "Ind" must
        /// match the ones written there.
        /// </summary>
        private UshortCategoryVectorData(SerializationInfo info, StreamingContext context) {
            Values = (string[])info.GetValue("Values", typeof (string[]));
            var concat = (ushort[])info.GetValue("Value", typeof (ushort[]));
            var inds = (int[])info.GetValue("Ind", typeof (int[]));
            categoryData = ArrayUtils.UnpackArrayOfArrays(concat, inds);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Values", Values);
            ushort[] packedVal;
            int[] packedIndices;
            ArrayUtils.PackArrayOfArrays(categoryData, out packedVal, out packedIndices);
            info.AddValue("Value", packedVal);
            info.AddValue("Ind", packedIndices);
        }

        public string[] this[int i] {
            get {
                ushort[] cats = categoryData[i];
                if (cats == null) {
                    return new string[0];
                }
                var catVals = new string[cats.Length];
                for (int j = 0; j < catVals.Length; j++) {
                    catVals[j] = Values[cats[j]];
                }
                return catVals;
            }
        }

        public int Length => categoryData.Length;

        public ICategoryVectorData GetSubVector(int[] indices) {
            ushort[][] sub = SubArray(categoryData, indices);
            // Gathers the distinct category indices used by the selected rows; sorting keeps the
            // new table in the old relative order.
            var usedCatsSet = new HashSet<ushort>();
            foreach (ushort[] t in sub) {
                if (t == null) {
                    continue;
                }
                foreach (ushort value in t) {
                    if (!usedCatsSet.Contains(value)) {
                        usedCatsSet.Add(value);
                    }
                }
            }
            var usedCats = usedCatsSet.ToArray();
            Array.Sort(usedCats);
            // When no category is used, for example because every selected row is null, only the
            // row count is kept.
            if (usedCats.Length == 0) {
                return new EmptyCategoryVectorData(indices.Length);
            }
            if (usedCats.Length == 1) {
                return new BoolCategoryVectorData(sub, Values[usedCats[0]]);
            }
            // Two categories with exactly one per row fit a boolean: for used {3, 7}, a row [3]
            // becomes true and a row [7] becomes false.
            if (usedCats.Length == 2 && CategoryVector.AllLengthOne(sub)) {
                var boolCat = new bool[sub.Length];
                for (int i = 0; i < boolCat.Length; i++) {
                    boolCat[i] = sub[i][0] == usedCats[0];
                }
                return new BoolCategoryVectorData(boolCat, Values[usedCats[0]], Values[usedCats[1]]);
            }
            // Otherwise, old indices are remapped to their positions in usedCats, so used {2, 5,
            // 9} maps 5 to 1; sub can be rewritten in place because SubArray cloned every row.
            var subIndices = new Dictionary<ushort, ushort>();
            for (ushort i = 0; i < usedCats.Length; i++) {
                subIndices.Add(usedCats[i], i);
            }
            foreach (ushort[] t in sub) {
                if (t == null) {
                    continue;
                }
                for (int j = 0; j < t.Length; j++) {
                    t[j] = subIndices[t[j]];
                }
            }
            return new UshortCategoryVectorData(sub, Values.SubArray(usedCats.ToInts()));
        }

        /// <summary>
        /// Each selected row is cloned, so later remapping leaves the source untouched, while null
        /// rows stay null.
        /// </summary>
        public static ushort[][] SubArray(IList<ushort[]> array, IList<int> indices) {
            var subArray = new ushort[indices.Count][];
            for (int i = 0; i < subArray.Length; i++) {
                ushort[] cur = array[indices[i]];
                if (cur != null) {
                    subArray[i] = (ushort[])cur.Clone();
                }
            }
            return subArray;
        }

        /// <summary>
        /// Array.Clone copies only the outer array, so the row arrays are shared with this
        /// instance.
        /// </summary>
        public ICategoryVectorData Copy() {
            return new UshortCategoryVectorData((ushort[][])categoryData.Clone(), (string[])Values.Clone());
        }
    }
}
