/*
 * A mutable point of three ints with value equality, usable as a dictionary or set key; equal
 * points always hash alike because the hash is built only from X, Y and Z.
 */
using System;

namespace SignsOfLife.Utils
{
    public struct IntPoint3 : IEquatable<IntPoint3>
    {
        public int X;
        public int Y;
        public int Z;

        public IntPoint3(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public bool Equals(IntPoint3 other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is IntPoint3 && Equals((IntPoint3)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplications wrap rather than throw when overflow checking
                // is on.
                return (X * 397 ^ Y) * 397 ^ Z;
            }
        }

        public override string ToString()
        {
            return "{X:" + X + " Y:" + Y + " Z:" + Z + "}";
        }
    }
}
