using System.Collections.Generic;

namespace Welbetia
{
    /// <summary>
    /// A weighted pick out of a fixed total: each item set holds ratio parts of the total, and
    /// Generate rolls one part. With total 100, Set(true, 75) makes Generate give true 75 times in
    /// 100; a roll past the set parts gives default(T). Rolls come from a seeded FastRandom.
    /// </summary>
    public class PickupRatio<T>
    {
        private readonly int total;
        private readonly FastRandom random;
        private readonly List<T> items = new List<T>();
        private readonly List<float> ratios = new List<float>();

        public PickupRatio(int total, int seed)
        {
            this.total = total;
            this.random = new FastRandom(seed);
        }

        /// <summary>
        /// Gives the item ratio parts of the total, replacing its earlier ratio.
        /// </summary>
        public void Set(T item, float ratio)
        {
            int index = items.IndexOf(item);
            if (index < 0)
            {
                items.Add(item);
                ratios.Add(ratio);
            }
            else
            {
                ratios[index] = ratio;
            }
        }

        public T Generate()
        {
            double roll = random.NextDouble() * total;
            double upTo = 0d;
            for (int i = 0; i < items.Count; i++)
            {
                upTo += ratios[i];
                if (roll < upTo)
                {
                    return items[i];
                }
            }
            return default(T);
        }
    }
}
