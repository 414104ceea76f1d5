/*
 * Declares a vector in which every index holds an array of category strings, with support for
 * subsetting and copying.
 */
namespace PerseusLibS.Data.Category {
    internal interface ICategoryVectorData {
        string[] this[int i] { get; }
        int Length { get; }
        ICategoryVectorData GetSubVector(int[] indices);
        string[] Values { get; }
        ICategoryVectorData Copy();
    }
}
