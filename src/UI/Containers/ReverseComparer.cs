/*
 * Orders integers from largest to smallest by swapping the compared arguments.
 */
using System;
using System.Collections.Generic;

namespace SignsOfLife.UI.Containers
{
    public sealed class ReverseComparer : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            return y.CompareTo(x);
        }
    }
}
