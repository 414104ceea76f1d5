using System;
using System.Linq;
using BaseLibS.Api.Image;

namespace PerseusLibS.Data.Image
{
    /// <summary>
    /// One 3D volume with its voxel size in millimetres.
    /// </summary>
    [Serializable]
    public class SingleImage : ICloneable
    {
        /// <summary>
        /// Data may be null; Clone, Equals and VolumeEquals all accept that.
        /// </summary>
        public float[,,] Data { get; }
        public float VoxelSizeXmm { get; }
        public float VoxelSizeYmm { get; }
        public float VoxelSizeZmm { get; }
        public string Name { get; }
        public IImageMetadata Metadata { get; }

        public SingleImage(float[,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, string name, IImageMetadata metadata)
        {
            Data = data;
            VoxelSizeXmm = voxelSizeXmm;
            VoxelSizeYmm = voxelSizeYmm;
            VoxelSizeZmm = voxelSizeZmm;
            Name = name;
            Metadata = metadata;
        }

        /// <summary>
        /// Copies the voxel values; the metadata object is shared.
        /// </summary>
        public object Clone()
        {
            // A shallow array clone is a full copy because the elements are floats; a null volume
            // stays null.
            return new SingleImage((float[,,])Data?.Clone(), VoxelSizeXmm, VoxelSizeYmm, VoxelSizeZmm, Name, Metadata);
        }

        /// <summary>
        /// Equal when name, voxel sizes and all voxel values agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SingleImage other && Name == other.Name && VoxelSizeXmm.Equals(other.VoxelSizeXmm) &&
                   VoxelSizeYmm.Equals(other.VoxelSizeYmm) && VoxelSizeZmm.Equals(other.VoxelSizeZmm) &&
                   VolumeEquals(Data, other.Data);
        }

        public override int GetHashCode()
        {
            // Only the name is hashed, so images that are equal always hash alike; a null name
            // hashes like an empty one.
            return (Name ?? "").GetHashCode();
        }

        /// <summary>
        /// Null equals only null. The three axis lengths must match before any values are compared.
        /// </summary>
        internal static bool VolumeEquals(float[,,] a, float[,,] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            // A 2x3x4 and a 4x3x2 volume both hold 24 values but are unequal here.
            for (int d = 0; d < 3; d++)
            {
                if (a.GetLength(d) != b.GetLength(d))
                {
                    return false;
                }
            }
            // float.Equals treats NaN as equal to NaN, so volumes with NaN voxels in the same
            // places still compare equal.
            return a.Cast<float>().SequenceEqual(b.Cast<float>());
        }
    }
}
