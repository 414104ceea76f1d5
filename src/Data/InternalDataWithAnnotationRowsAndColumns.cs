using System;

namespace PerseusLibS.Data
{
    /// <summary>
    /// Base of data laid out as a table whose columns carry annotation rows and whose rows carry
    /// annotation columns.
    /// </summary>
    [Serializable]
    public abstract class InternalDataWithAnnotationRowsAndColumns : InternalDataWithAnnotationRows
    {
        /// <summary>
        /// True when the annotation rows and columns are equal by value. Metadata is not compared.
        /// </summary>
        public bool Equals(InternalDataWithAnnotationRowsAndColumns other)
        {
            return base.Equals(other);
        }
    }
}
