/*
 * Tracks a span on a chromosome whose min and max only widen as more start and stop pairs are
 * added.
 */
using System;

namespace PerseusLibS.Data
{
    public class GeneInfo
    {
        public int min;
        public int max;
        public bool positive;
        public string chromosome;

        public GeneInfo(int start, int stop, bool positive, string chromosome)
        {
            this.positive = positive;
            this.chromosome = chromosome;
            min = start;
            max = stop;
        }

        /// <summary>
        /// Example: with min 100 and max 200, Add(50, 150) gives min 50 and max 200; positive and
        /// chromosome stay as set by the constructor.
        /// </summary>
        public void Add(int start, int stop)
        {
            min = Math.Min(min, start);
            max = Math.Max(max, stop);
        }
    }
}
