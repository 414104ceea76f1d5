using System;
using System.Linq;
using BaseLibS.Api.Image;

namespace PerseusLibS.Data.Image
{
    /// <summary>
    /// A series of 3D volumes, e.g. a functional run, with the time between volumes and the voxel
    /// size in millimetres.
    /// </summary>
    [Serializable]
    public class ImageSeries : IImageSeries, ICloneable
    {
        public float[][,,] Data { get; }
        /// <summary>
        /// NaN for a series built without a repetition time.
        /// </summary>
        public float RepetitionTimeSeconds { get; }
        public float VoxelSizeXmm { get; }
        public float VoxelSizeYmm { get; }
        public float VoxelSizeZmm { get; }
        public string Name { get; }
        public IImageMetadata Metadata { get; }

        public ImageSeries(float[][,,] data, float repetitionTimeSeconds, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, string name, IImageMetadata metadata)
        {
            Data = data;
            RepetitionTimeSeconds = repetitionTimeSeconds;
            VoxelSizeXmm = voxelSizeXmm;
            VoxelSizeYmm = voxelSizeYmm;
            VoxelSizeZmm = voxelSizeZmm;
            Name = name;
            Metadata = metadata;
        }

        /// <summary>
        /// For series that are not sampled in time; the repetition time is NaN.
        /// </summary>
        public ImageSeries(float[][,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm, string name, IImageMetadata metadata)
            : this(data, float.NaN, voxelSizeXmm, voxelSizeYmm, voxelSizeZmm, name, metadata)
        {
        }

        /// <summary>
        /// Copies every volume; the metadata object is shared.
        /// </summary>
        public object Clone()
        {
            return new ImageSeries(Data?.Select(v => (float[,,])v?.Clone()).ToArray(), RepetitionTimeSeconds, VoxelSizeXmm,
                VoxelSizeYmm, VoxelSizeZmm, Name, Metadata);
        }

        /// <summary>
        /// Equal when name, repetition time, voxel sizes and all volumes agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ImageSeries other) || Name != other.Name || !RepetitionTimeSeconds.Equals(other.RepetitionTimeSeconds) ||
                !VoxelSizeXmm.Equals(other.VoxelSizeXmm) || !VoxelSizeYmm.Equals(other.VoxelSizeYmm) ||
                !VoxelSizeZmm.Equals(other.VoxelSizeZmm))
            {
                return false;
            }
            if (Data == null || other.Data == null)
            {
                return Data == other.Data;
            }
            return Data.Length == other.Data.Length && Data.Zip(other.Data, SingleImage.VolumeEquals).All(b => b);
        }

        public override int GetHashCode()
        {
            return (Name ?? "").GetHashCode();
        }
    }
}
