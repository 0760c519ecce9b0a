using System.Collections.Generic;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Compares IntPoints by value without boxing, for dictionaries keyed by tile location.
    /// </summary>
    sealed class IntPointEqualityComparer : IEqualityComparer<IntPoint>
    {
        public bool Equals(IntPoint x, IntPoint y)
        {
            return x.X == y.X && x.Y == y.Y;
        }

        public int GetHashCode(IntPoint obj)
        {
            unchecked
            {
                return (obj.X * 397) ^ obj.Y;
            }
        }
    }
}
