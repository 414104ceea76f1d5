using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Api.Image;

namespace PerseusLibS.Data.Image
{
    /// <summary>
    /// One scanning session of a subject: anatomical images (single volumes or series),
    /// functional runs, diffusion-weighted series and parameter maps, each in the order added.
    /// </summary>
    [Serializable]
    public class Session : IImageSession, ICloneable
    {
        private List<SingleImage> anat = new List<SingleImage>();
        private List<ImageSeries> anatSeries = new List<ImageSeries>();
        private List<ImageSeries> func = new List<ImageSeries>();
        private List<ImageSeries> dwi = new List<ImageSeries>();
        private List<SingleImage> parMap = new List<SingleImage>();

        public string Name { get; }

        public Session(string name)
        {
            Name = name;
        }

        public void AddAnat(SingleImage img)
        {
            anat.Add(img);
        }

        public void AddAnat(ImageSeries s)
        {
            anatSeries.Add(s);
        }

        public void AddFunc(ImageSeries s)
        {
            func.Add(s);
        }

        public void AddDwi(ImageSeries s)
        {
            dwi.Add(s);
        }

        public void AddParMap(SingleImage img)
        {
            parMap.Add(img);
        }

        public int FuncCount => func.Count;

        public IImageSeries GetFuncAt(int index)
        {
            return func[index];
        }

        /// <summary>
        /// Copies every image and series.
        /// </summary>
        public object Clone()
        {
            return new Session(Name)
            {
                anat = anat.Select(i => (SingleImage)i.Clone()).ToList(),
                anatSeries = anatSeries.Select(s => (ImageSeries)s.Clone()).ToList(),
                func = func.Select(s => (ImageSeries)s.Clone()).ToList(),
                dwi = dwi.Select(s => (ImageSeries)s.Clone()).ToList(),
                parMap = parMap.Select(i => (SingleImage)i.Clone()).ToList()
            };
        }

        /// <summary>
        /// Equal when the names agree and every list holds equal images in the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Session other && Name == other.Name && anat.SequenceEqual(other.anat) &&
                   anatSeries.SequenceEqual(other.anatSeries) && func.SequenceEqual(other.func) &&
                   dwi.SequenceEqual(other.dwi) && parMap.SequenceEqual(other.parMap);
        }

        public override int GetHashCode()
        {
            return (Name ?? "").GetHashCode();
        }
    }
}
