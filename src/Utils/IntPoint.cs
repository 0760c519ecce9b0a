using System;
using System.Collections.Generic;

using SignsOfLife.Utils;
using Comparer = SignsOfLife.Utils.IntPointEqualityComparer;

// ReSharper disable once CheckNamespace
namespace SignsOfLife.Utils
{
    /// <summary>
    /// Point structure, like System.Drawing.Point.
    /// </summary>
    public struct IntPoint : IEquatable<IntPoint>
    {

#region Static fields

        /// <summary>
        /// new IntPoint() is the default struct value (0, 0). Nullable helpers and
        /// default(IntPoint) produce this same value.
        /// </summary>
        private static readonly IntPoint _zero  = new IntPoint();
        private static readonly IntPoint _one   = new IntPoint(1, 1);

        private static readonly IntPoint _unitX = new IntPoint(1, 0);
        private static readonly IntPoint _unitY = new IntPoint(0, 1);

        private static readonly IntPoint _minusOne =  new IntPoint(-1, -1);

        /// <summary>
        /// A single comparer instance is created once and shared through the Comparer property.
        /// </summary>
        private static readonly IEqualityComparer<IntPoint> _equalityComparer = new Comparer();

#endregion

#region Properties

        /// <summary>
        /// The same comparer instance is returned on every call.
        /// </summary>
        public static IEqualityComparer<IntPoint>  Comparer { get { return _equalityComparer; } }

        public static IntPoint MinusOne { get { return _minusOne; } }

        public static IntPoint     UnitY { get { return _unitY; } }
        public static IntPoint     UnitX { get { return _unitX; } }
        public static IntPoint       One { get { return _one; } }
        public static IntPoint      Zero { get { return _zero; } }

#endregion

#region Fields

        /// <summary>
        /// The fields are public and mutable, but every static property returns a copy of its
        /// readonly field. Changing the X of a value read from Zero never alters the shared
        /// constant.
        /// </summary>
        public int X;
        public int Y;

#endregion

#region Area Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IntPoint"/> struct.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public IntPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntPoint"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        public IntPoint(int value) : this(value, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntPoint" /> struct.
        /// </summary>
        /// <param name="intPoint">The int point.</param>
        private IntPoint(IntPoint intPoint)
        {
            X = intPoint.X;
            Y = intPoint.Y;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntPoint"/> struct.
        /// </summary>
        /// <param name="vector">The vector.</param>
        private IntPoint(Microsoft.Xna.Framework.Vector2 vector)
        {
            // The float-to-int cast truncates toward zero rather than flooring. A vector of (2.7,
            // -2.7) becomes (2, -2), so negative coordinates round up toward zero.
            X = (int)vector.X;
            Y = (int)vector.Y;
        }

#endregion

#region Comparison Overrides

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var isEqual = false;
            // A boxed Microsoft.Xna.Framework.Point is not an IntPoint, so this returns false for
            // it even when Equals(Point) would return true for the same coordinates.
            if (obj is IntPoint)
            {
                isEqual = Equals((IntPoint)obj);
            }
            return isEqual;
        }

        /// <summary>
        /// Determines whether the specified <see cref="IntPoint" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="IntPoint" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(IntPoint other)
        {
            return (X == other.X && Y == other.Y);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Microsoft.Xna.Framework.Point" /> is equal to this instance.
        /// </summary>
        /// <param name="xnaPoint">The xna point.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="Microsoft.Xna.Framework.Point" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(Microsoft.Xna.Framework.Point xnaPoint)
        {
            return (X == xnaPoint.X && Y == xnaPoint.Y);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The multiply is done before the XOR, and in an unchecked context large products wrap
            // around instead of throwing. For example, X = 1 and Y = 2 give 522133279 ^ 2 =
            // 522133277. Equal points always get equal hashes, which keeps this consistent with
            // Equals.
            return X * (522133279) ^ Y;
        }

#endregion

#region Operator Overrides

        /// <summary>
        /// Performs an implicit conversion from <see cref="IntPoint"/> to <see cref="Microsoft.Xna.Framework.Point"/>.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator Microsoft.Xna.Framework.Point(IntPoint point)
        {
            return new Microsoft.Xna.Framework.Point(point.X, point.Y);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="Microsoft.Xna.Framework.Point"/> to <see cref="IntPoint"/>.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator IntPoint(Microsoft.Xna.Framework.Point point)
        {
            return new IntPoint(point.X, point.Y);
        }

        /// <summary>
        /// Performs an explicit conversion from <see cref="IntPoint"/> to <see cref="Microsoft.Xna.Framework.Vector2"/>.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator Microsoft.Xna.Framework.Vector2(IntPoint point)
        {
            // This conversion is explicit because a float holds integers exactly only up to 2^24.
            // Larger coordinates may come back different after converting to Vector2 and back.
            return new Microsoft.Xna.Framework.Vector2(point.X, point.Y);
        }

        /// <summary>
        /// Performs an explicit conversion from <see cref="Microsoft.Xna.Framework.Vector2"/> to <see cref="IntPoint"/>.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator IntPoint(Microsoft.Xna.Framework.Vector2 vector)
        {
            return new IntPoint(vector);
        }
        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <param name="intPoint">The int point.</param>
        /// <returns>The result of the operator.</returns>
        public static Microsoft.Xna.Framework.Vector2 operator *(Microsoft.Xna.Framework.Vector2 vector, IntPoint intPoint)
        {
            // Each integer coordinate is widened to float before multiplying, so the result keeps
            // fractions: (0.5, 1.5) * (3, 2) gives (1.5, 3).
            return  new Microsoft.Xna.Framework.Vector2(vector.X * intPoint.X, vector.Y * intPoint.Y);
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <param name="intPoint">The int point.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static Microsoft.Xna.Framework.Vector2 operator *(IntPoint intPoint, Microsoft.Xna.Framework.Vector2 vector)
        {
            // This gives the same component-wise result as the Vector2-first overload, so operand
            // order does not matter.
            return new Microsoft.Xna.Framework.Vector2(vector.X * intPoint.X, vector.Y * intPoint.Y);
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator == (IntPoint left, IntPoint right)
        {
            // Equality compares only X and Y, so == and != always agree with Equals(IntPoint).
            return left.Equals(right);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator != (IntPoint left, IntPoint right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static IntPoint operator *(IntPoint left, IntPoint right)
        {
            // This is component-wise multiplication, not a dot product: (2, 3) * (4, 5) gives (8,
            // 15). Products that exceed int range wrap in an unchecked context.
            return new IntPoint(left.X * right.X, left.Y * right.Y );
        }

        /// <summary>
        /// Implements the operator -.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static IntPoint operator -(IntPoint left, IntPoint right)
        {
            return new IntPoint(left.X - right.X, left.Y - right.Y);
        }

        /// <summary>
        /// Implements the operator /.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static IntPoint operator /(IntPoint left, IntPoint right)
        {
            // Integer division truncates toward zero per component, so (-3, 7) / (2, 2) gives (-1,
            // 3). A zero in either component of right throws DivideByZeroException.
            return new IntPoint(left.X / right.X, left.Y / right.Y );
        }
        
        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <param name="intPoint">The left multiplicand.</param>
        /// <param name="scalar">The right multiplicand.</param>
        /// <returns>The result of the operator.</returns>
        public static IntPoint operator *(IntPoint intPoint, int scalar)
        {
            // Each coordinate is scaled independently, and overflow behaves as in the point
            // product.
            return new IntPoint(intPoint.X * scalar, intPoint.Y * scalar);
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <param name="scalar">The left multiplicand.</param>
        /// <param name="intPoint">The right multiplicand.</param>
        /// <returns>The result of the operator.</returns>
        public static IntPoint operator *(int scalar, IntPoint intPoint)
        {
            return new IntPoint(intPoint.X * scalar, intPoint.Y * scalar);
        }
        
        /// <summary>
        /// Implements the operator /.
        /// </summary>
        /// <param name="intPoint">The int point.</param>
        /// <param name="divider">The divider.</param>
        /// <returns>The result of the operator.</returns>
        public static IntPoint operator /(IntPoint intPoint, int divider)
        {
            // The same rules apply as for division by a point: (7, -7) / 2 gives (3, -3), and a
            // divider of zero throws DivideByZeroException.
            return new IntPoint(intPoint.X / divider, intPoint.Y / divider);
        }
#endregion
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Output looks like "(X: 3, Y: -1)".
            return String.Format("(X: {0}, Y: {1})", X, Y);
        }
    }
    /// <summary>
    /// These extension helpers read coordinates from nullable points without checking HasValue at
    /// the call site.
    /// </summary>
    public static class IntPointUtils
    {
        /// <summary>
        /// Return 0 if nullableIntPoint is null, else nullableIntPoint.X.
        /// </summary>
        /// <param name="nullableIntPoint">The nullable int point.</param>
        /// <returns> 0 if nullableIntPoint is null, else nullableIntPoint.X. </returns>
        public static int X(this IntPoint? nullableIntPoint)
        {
            // A null point yields default(IntPoint), so X reads 0. A null point cannot be told
            // apart from one whose X is really 0.
            return nullableIntPoint.GetValueOrDefault().X;
        }

        /// <summary>
        /// Return 0 if nullaIntPoint3 is null, else nullaIntPoint3.X.
        /// </summary>
        /// <param name="nullaIntPoint3">The nullable int point.</param>
        /// <returns> 0 if nullaIntPoint3 is null, else nullaIntPoint3.X. </returns>
        public static int X(this IntPoint3? nullaIntPoint3)
        {
            // A null IntPoint3 yields its default value, so this reads the default X.
            return nullaIntPoint3.GetValueOrDefault().X;
        }

        /// <summary>
        /// Return 0 if nullableIntPoint is null, else nullableIntPoint.Y.
        /// </summary>
        /// <param name="nullableIntPoint">The nullable int point.</param>
        /// <returns> 0 if nullableIntPoint is null, else nullableIntPoint.Y. </returns>
        public static int Y(this IntPoint? nullableIntPoint)
        {
            // A null point reads 0 here, with the same ambiguity as X.
            return nullableIntPoint.GetValueOrDefault().Y;
        }

        /// <summary>
        /// Return 0 if nullaIntPoint3 is null, else nullaIntPoint3.Y.
        /// </summary>
        /// <param name="nullaIntPoint3">The nullable int point.</param>
        /// <returns> 0 if nullaIntPoint3 is null, else nullaIntPoint3.Y. </returns>
        public static int Y(this IntPoint3? nullaIntPoint3)
        {
            return nullaIntPoint3.GetValueOrDefault().Y;
        }

        /// <summary>
        /// Return 0 if nullaIntPoint3 is null, else nullaIntPoint3.Z.
        /// </summary>
        /// <param name="nullaIntPoint3">The nullaIntPoint3.</param>
        /// <returns> 0 if nullaIntPoint3 is null, else nullaIntPoint3.Z. </returns>
        public static int Z(this IntPoint3? nullaIntPoint3)
        {
            // A null IntPoint3 yields its default value, so this reads the default Z.
            return nullaIntPoint3.GetValueOrDefault().Z;
        }

        /// <summary>
        /// Return Rectangle's X and Y <see cref="IntPoint"/> structure.
        /// </summary>
        /// <param name="rect">This.</param>
        /// <returns> This' X and Y as IntPoint </returns>
        public static IntPoint Location(this Microsoft.Xna.Framework.Rectangle rect)
        {
            // Only the top-left corner is kept; the rectangle's Width and Height are dropped.
            return new IntPoint(rect.X, rect.Y);
        }
    }
}
