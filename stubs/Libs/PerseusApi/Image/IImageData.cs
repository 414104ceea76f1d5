// Stand-in for the outside library PerseusApi.Image: a collection of imaged subjects.
using System.Collections.Generic;
using BaseLibS.Api.Image;
using PerseusApi.Generic;

namespace PerseusApi.Image {
    public interface IImageData : IData, IEnumerable<IImageSubject> {
        IImageSubject this[int i] { get; }
        int Count { get; }

        /// <summary>
        /// Adds a subject with one session per name in subjectData.
        /// </summary>
        void AddSubject(string name, SubjectData subjectData);

        /// <summary>
        /// Adds an anatomical image to the last session of the last subject.
        /// </summary>
        void AddAnat(float[,,] data, float voxelSizeXmm, float voxelSizeYmm, float voxelSizeZmm,
            IImageMetadata metadata = null, string name = "");

        /// <summary>
        /// Adds a functional run (one volume per time point) to the last session of the last
        /// subject.
        /// </summary>
        void AddFunc(float[][,,] data, float repetitionTimeSeconds, float voxelSizeXmm, float voxelSizeYmm,
            float voxelSizeZmm, IImageMetadata metadata = null, string name = "");
    }
}
