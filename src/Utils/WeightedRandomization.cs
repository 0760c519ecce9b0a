using System;
using System.Collections.Generic;

namespace SignsOfLife.Utils
{
    static class WeightedRandomization
    {
        /// <summary>
        /// Picks one entry with chance weight / total weight; null when the list is empty or
        /// every weight is zero.
        /// </summary>
        public static IWeighted Choose(List<IWeighted> list, Random random)
        {
            int totalWeight = 0;
            foreach (IWeighted weighted in list)
            {
                if (weighted.Weight > 0)
                    totalWeight += weighted.Weight;
            }
            if (totalWeight <= 0)
                return null;

            int roll = random.Next(totalWeight);
            foreach (IWeighted weighted in list)
            {
                if (weighted.Weight <= 0)
                    continue;
                if (roll < weighted.Weight)
                    return weighted;
                roll -= weighted.Weight;
            }
            return null;
        }
    }
}
