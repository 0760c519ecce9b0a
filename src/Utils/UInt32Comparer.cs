using System.Collections.Generic;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Equality for uint keys without the boxing of the default comparer.
    /// </summary>
    sealed class UInt32Comparer : IEqualityComparer<uint>, IComparer<uint>
    {
        public bool Equals(uint x, uint y)
        {
            return x == y;
        }

        public int GetHashCode(uint obj)
        {
            return (int)obj;
        }

        public int Compare(uint x, uint y)
        {
            return x.CompareTo(y);
        }
    }
}
