/*
 * Shuffles a list by moving randomly chosen elements into a new list one at a time, which leaves
 * the input list empty.
 */
using System.Collections.Generic;

namespace SignsOfLife.Utils
{
    static class CollectionUtils
    {
        public static List<T> Randomize<T>(this List<T> list)
        {
            List<T> randomizedList = new List<T>();
            while (list.Count > 0)
            {
                int index = MathUtils.random.Next(0, list.Count);
                randomizedList.Add(list[index]);
                list.RemoveAt(index);
            }

            return randomizedList;
        }
    }
}
