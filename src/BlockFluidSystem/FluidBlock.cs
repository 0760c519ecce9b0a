/*
 * Holds the state of one fluid cell, kept double-buffered: the simulation reads Mass and writes
 * NewMass, and ResolveMass then copies NewMass into Mass.
 */
using Microsoft.Xna.Framework;
using System;

namespace SignsOfLife.BlockFluidSystem
{
    public sealed class FluidBlock : IEquatable<FluidBlock>
    {
        public Point Position;
        public float Mass;
        public float OldMass;
        public float NewMass;
        public int StableCount;
        public float Change;
        public bool Stable;
        public float DisplayedLeftMass;
        public float DisplayedRightMass;

        #region << Constructors >>

        public FluidBlock()
        {
            OldMass = Mass;
            Mass = NewMass = 1.0f;
            Position = Point.Zero;
        }

        public FluidBlock(Point position)
        {
            Position = position;
            OldMass = 0.0f ;
            Mass = NewMass = 1.0f;
        }

        public FluidBlock(Point position, float mass, bool forceResetBlock)
        {
            Position = position;
            // Mass is still 0 here, so OldMass starts at 0. Without forceResetBlock, Mass stays 0
            // and only NewMass holds the given mass until ResolveMass commits it.
            OldMass = Mass;
            if (forceResetBlock)
            {
                Mass = NewMass = mass;
            }
            else
            {
                NewMass = mass;
            }
        }

        #endregion

        public override int GetHashCode()
        {
            // Multiplies X and Y by large constants and XORs the results, so the hash depends only
            // on position.
            return (Position.X * 73856093) ^ (Position.Y * 19349663);
        }

        public bool Equals(FluidBlock other)
        {
            // object.Equals compares references, so this is true only for the very same instance.
            return other.GetHashCode().Equals(GetHashCode()) && base.Equals((object)other);
        }

        public int CompareTo(FluidBlock other)
        {
            if (Position.Y == other.Position.Y)
                return Position.X.CompareTo(other.Position.X);
            return Position.Y > other.Position.Y ? 1 : -1;
        }

        internal void ResolveMass()
        {
            if (StableCount <= 360) { Stable = false; }

            // Masses at or below 0.0001 are set exactly to zero, which lets IndexGrid.Refresh drop
            // them with its Mass == 0 test.
            if (NewMass > 0.0001f)
            {
                Change = NewMass - OldMass;
                OldMass = Mass = NewMass;
            }
            else
            {
                OldMass = Mass = NewMass = 0.0f;
            }
        }
    }
}
