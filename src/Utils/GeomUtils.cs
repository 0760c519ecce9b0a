/*
 * Static 2D geometry helpers for a grid of 32-pixel tiles: projectile aiming, line and ray
 * rasterisation, angle conversions, distance checks, and rectangle and circle tests. Two angle
 * conventions live side by side. The Obsolete vector helpers, getAimAngleRad and DirectionToRotRad
 * shift by a quarter turn, so angle 0 points toward negative Y. The _Good helpers and
 * DirectionVector2AngleRad use plain atan2 angles, where 0 points toward positive X.
 * BresenhamCastRay, WuCastRay and CalcRay build their direction with angleRadToVector, so they
 * expect the shifted convention.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Utils
{
    static class GeomUtils
    {
        public const double PI = Math.PI;
        public const double HalfPI = Math.PI / 2.0;

        private static readonly List<IntPoint> _intPointPool = new List<IntPoint>();

        private static int _intPointCounter = 0;

        public static void Initialize()
        {
            for (int i = 0; i < 5000; ++i)
            {
                _intPointPool.Add(new IntPoint(0, 0));
            }
        }

        /// <summary>
        /// Only overlaps with positive area count. Rectangle.Intersect gives an empty rectangle for
        /// disjoint inputs, and rectangles that only share an edge give zero width or height, so
        /// both cases return false.
        /// </summary>
        public static bool DoRectanglesIntersect(Rectangle a, Rectangle b)
        {
            Rectangle intersection = Rectangle.Intersect(a, b);
            if (intersection.Width > 0 && intersection.Height > 0 )
            {
                return true;
            }
            return false;
        }

        private static double CalculateMaximumRange(Vector2 emitPosition, Vector2 targetPosition, float gravity, float projectileSpeed)
        {
            double g = gravity;
            double h = emitPosition.Y;
            double u = projectileSpeed;
            double angle = DegreeToRadian(45);

            double ucos_ = u * Math.Cos(angle);
            double usin_ = u * Math.Sin(angle);

            double sqrt_ = Math.Sqrt(ucos_ * ucos_ + 2 * g * h);

            double max_range = Math.Abs((ucos_ / g) * (usin_ + sqrt_));
            return max_range;
        }


        /// <summary>
        /// Returns the lower root of the angle-of-reach formula, using gravity g, speed v,
        /// horizontal distance d and height difference y. A negative discriminant means the target
        /// is out of reach, and 0 is returned. Example: v = 10, g = 10, d = 10, y = 0 gives 10000 −
        /// 10·(10·100 + 0) = 0, so the result is Atan2(100, 100) = π/4.
        /// </summary>
        public static double CalculateProjectileFiringSolution(Vector2 emitPosition, Vector2 targetPosition, double gravity, double projectileSpeed)
        {
            Vector2 target = targetPosition;
            Vector2 emit = emitPosition;

            double y = emit.Y - target.Y; //relative height
            // Zeroing both Y values before taking the length makes d a purely horizontal distance.
            target.Y = emit.Y = 0; //remove relative height

            double d = (target - emit).Length();
            double speed = projectileSpeed;
            double g = gravity;

            double theta = speed * speed * speed * speed - g * (g * (d * d) + 2 * y * (speed * speed));

            if (theta < 0)
                return 0;

            theta = Math.Sqrt(theta);
            return Math.Atan2(speed * speed - theta, g * d);
        }

        //https://gamedev.stackexchange.com/questions/27056/how-to-modify-projectile-velocity-to-account-for-gravity
        public static Vector2 CalculateTrajectoryVelocity(Vector2 origin, Vector2 target, float t, float gravityVal)
        {
            // Solves target = origin + v·t + ½·g·t² per axis, with gravity acting only on Y, so
            // the result is the launch velocity that lands on the target after time t. Example:
            // origin (0,0), target (100,0), t = 2 and gravity 10 give vx = 50, v0 = 20 and vy =
            // −10. A t of zero divides by zero and gives infinite or NaN components.
            float vx = (target.X - origin.X) / t;
            float v0 = 0.5f * gravityVal * t * t;
            float vy = (target.Y - origin.Y - v0) / t;
            return new Vector2(vx, vy);
        }

        /// <summary>
        /// Returns the higher, plus root of the angle-of-reach formula. Horizontal distance is
        /// signed here, and height is measured as target minus emitter, the reverse of the other
        /// lobbed helpers. A return of 0 signals an unreachable target.
        /// </summary>
        public static float GetLobbedAimAngleRad2(Vector2 emitPosition, Vector2 targetPosition, float gravity, float speed)
        {
            Vector2 target = targetPosition;
            Vector2 emit = emitPosition;

            float distX = target.X - emit.X;
            float distY = target.Y - emit.Y;


            double aSqrt = Math.Pow(speed, 4) - (gravity * (gravity * Math.Pow(distX, 2) + 2 * distY * Math.Pow(speed, 2)));
            if (aSqrt < 0)
            {
                return 0; //Couldn't determine angle.  Target is unreachable.  Don't update.
            }


            float angle;
            angle = (float)Math.Atan2((Math.Pow(speed, 2) + Math.Sqrt(aSqrt)), gravity * distX);

            return angle;
        }


        /// <summary>
        /// Computes both roots of the angle-of-reach formula: theta from the minus root and theta2
        /// from the plus root. It keeps whichever is nearer checkAngle by wrapped angular
        /// difference. x is the absolute horizontal distance and y is emitter Y minus target Y.
        /// When the target is out of reach the square root is NaN, the comparison is false, and the
        /// NaN theta2 is returned.
        /// </summary>
        public static float GetBestLobbedAimAngleRad(Vector2 emitPosition, Vector2 targetPosition, float gravity, float speed, float checkAngle)
        {
            float speedVal = speed;
            float gravityVal = gravity;

            float x = emitPosition.X - targetPosition.X;
            float y = emitPosition.Y - targetPosition.Y;

            if (targetPosition.X > emitPosition.X)
            {
                x = targetPosition.X - emitPosition.X;
            }

            float theta = (float)Math.Atan2((Math.Pow(speedVal, 2) - Math.Sqrt(Math.Pow(speedVal, 4) - gravityVal * (gravityVal * Math.Pow(x, 2) + 2 * y * Math.Pow(speedVal, 2)))), gravityVal * x);
            float theta2 = (float)Math.Atan2((Math.Pow(speedVal, 2) + Math.Sqrt(Math.Pow(speedVal, 4) - gravityVal * (gravityVal * Math.Pow(x, 2) + 2 * y * Math.Pow(speedVal, 2)))), gravityVal * x);
            float diff = Math.Abs(diffAngleRadSlow(checkAngle, theta));
            float diffBad = Math.Abs(diffAngleRadSlow(checkAngle, theta2));
            if (diff < diffBad)
                return theta;
            else
                return theta2;
        }

        /// <summary>
        /// Gives the same minus-root angle as theta in GetBestLobbedAimAngleRad, with no
        /// reachability check, so an unreachable target yields NaN.
        /// </summary>
        public static float GetLobbedAimAngleRad(Vector2 emitPosition, Vector2 targetPosition, float gravity, float speed)
        {
            float speedVal = speed;
            float gravityVal = gravity;

            float x = emitPosition.X - targetPosition.X;
            float y = emitPosition.Y - targetPosition.Y;

            if (targetPosition.X > emitPosition.X)
            {
                x = targetPosition.X - emitPosition.X;
            }

            float theta = (float)Math.Atan2((Math.Pow(speedVal, 2) - Math.Sqrt(Math.Pow(speedVal, 4) - gravityVal * (gravityVal * Math.Pow(x, 2) + 2 * y * Math.Pow(speedVal, 2)))), gravityVal * x);

            return theta;
        }

        //https://en.wikipedia.org/wiki/Bresenham%27s_line_algorithm#Optimization
        public static List<IntPoint> BresenhamCastRay(Map map, Vector2 startPoint, float angle, float maxRangePX)
        {
            // angleRadToVector shifts by a quarter turn, so angle 0 casts toward negative Y. The
            // float end point is truncated to int, so the points come out in the same units as
            // startPoint.
            Vector2 properUnitVector = GeomUtils.angleRadToVector(angle);

            Vector2 targetPoint = startPoint + (properUnitVector * maxRangePX);
            List<IntPoint> buffer = bresenham2d((int)startPoint.X, (int)startPoint.Y, (int)targetPoint.X, (int)targetPoint.Y);


            return buffer;
        }

        /// <summary>
        /// Returns the point reached by travelling range units from startPoint in the shifted
        /// convention. Angle 0 moves toward negative Y.
        /// </summary>
        public static Vector2 CalcRay(Vector2 startPoint, float angle, float range)
        {
            Vector2 properUnitVector = GeomUtils.angleRadToVector(angle);

            Vector2 targetPoint = startPoint + (properUnitVector * range);
            return targetPoint;
        }

        /// <summary>
        /// Turns the vector a quarter turn with its length kept: (1, 0) becomes (0, 1).
        /// </summary>
        public static Vector2 Perpendicular(Vector2 vector)
        {
            return new Vector2(-1 * vector.Y, vector.X);
        }


        /// <summary>
        /// Uses Wu's line algorithm to compute line tiles within the map
        /// </summary>
        public static List<IntPoint> WuCastRay(Map map, Vector2 startPoint, float angle, float maxRange)
        {
            Vector2 properUnitVector = GeomUtils.angleRadToVector(angle);

            Vector2 targetPoint = startPoint + (properUnitVector * maxRange);

            List<IntPoint> buffer = WuLine.FindLineAccurate(startPoint.X, startPoint.Y, targetPoint.X, targetPoint.Y);

            return buffer;
        }



        //Bresenham's line algorithm
        public static List<IntPoint> bresenham2d(int x0, int y0, int x1, int y1)
        {
            // The capacity is max(|dx|, |dy|) + 1, one point per step along the longer axis.
            List<IntPoint> output = new List<IntPoint>(Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)) + 1);

            int @delta_x = (int)Math.Abs(x1 - x0);
            int @step_x = (int)(x0 < x1 ? 1 : -1);

            int @delta_y = (int)Math.Abs(y1 - y0);
            int @step_y = (int)(y0 < y1 ? 1 : -1);

            // The error term starts at half the major delta, positive for x-major lines and
            // negative for y-major ones, using integer division. Example: (0,0) to (3,1) starts at
            // 1 and yields (0,0), (1,0), (2,1), (3,1), which is four points as the capacity
            // predicts.
            int @error = (@delta_x > @delta_y ? @delta_x : -@delta_y) / 2;
            int @error2 = 0;

            while (true)
            {
                output.Add(new IntPoint(x0, y0));

                if (x0 == x1 && y0 == y1) break;
                @error2 = @error;
                if (@error2 > -@delta_x) { @error -= @delta_y; x0 += (int)@step_x; }
                // Both checks read the saved error2, so a single iteration can step x and y
                // together for a diagonal move.
                if (@error2 < @delta_y) { @error += @delta_x; y0 += (int)@step_y; }

            }
            return output;
        }

        
        /// <summary>
        /// Performs the same walk as bresenham2d, written into a fixed array of max(|dx|, |dy|) + 1
        /// slots. counter advances only after the end check, so the final point lands in the last
        /// slot.
        /// </summary>
        public static IntPoint[] bresenham2dArr(int x0, int y0, int x1, int y1)
        {
            IntPoint[] output = new IntPoint[Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)) + 1];

            int @delta_x = (int)Math.Abs(x1 - x0);
            int @step_x = (int)(x0 < x1 ? 1 : -1);

            int @delta_y = (int)Math.Abs(y1 - y0);
            int @step_y = (int)(y0 < y1 ? 1 : -1);

            int @error = (@delta_x > @delta_y ? @delta_x : -@delta_y) / 2;
            int @error2 = 0;

            int counter = 0;
            while (true)
            {
                output[counter] = new IntPoint(x0, y0);

                if (x0 == x1 && y0 == y1) break;
                @error2 = @error;
                if (@error2 > -@delta_x) { @error -= @delta_y; x0 += (int)@step_x; }
                if (@error2 < @delta_y) { @error += @delta_x; y0 += (int)@step_y; }
                ++counter;
            }
            return output;
        }


        /// <summary>
        /// The tiles a ray crosses from the centre of one tile to the centre of another.
        /// </summary>
        public static List<IntPoint> GridTraversingRay(IntPoint startTile, IntPoint endTile)
        {
            // Converts tile indices to pixel centres with 32-pixel tiles, then materialises the
            // lazy walk into a list. Example: tile (2, 3) becomes (80, 112).
            return GridTraversingRay(new Vector2(startTile.X * 32 + 16, startTile.Y * 32 + 16), new Vector2(endTile.X * 32 + 16, endTile.Y * 32 + 16)).ToList();
        }

        // Implements the fast voxel traversal algorithm for grids
        // Provides a set of points from the start point to the end point
        public static IEnumerable<IntPoint> GridTraversingRay(Vector2 start, Vector2 end)
        {
            // This is an iterator, so nothing runs until the caller enumerates it. dir has unit
            // length, so tmax and tdelta below are pixel distances along the ray.
            var dir = Vector2.Normalize(end - start);

            //x of the grid the start point is in
            int X = (int)(start.X * (1.0f / 32));
            //y of the grid the start point is in
            int Y = (int)(start.Y * (1.0f / 32));
            int endX = (int)(end.X * (1.0f / 32));
            int endY = (int)(end.Y * (1.0f / 32));
            Vector2 tmax;
            Vector2 tdelta = Vector2.Zero;

            float gridSize = 32;

            int sx;
            Vector2 delta;

            //x travel direction
            if (dir.X > 0)
            {
                sx = 1;
                // delta holds the pixel coordinate of the first grid line the ray crosses on each
                // axis. Moving positive, that is the next boundary; moving negative, it is the
                // tile's own low edge.
                delta.X = (X + 1) * gridSize;
            }
            else
            {
                sx = -1;
                delta.X = X * gridSize;
            }

            int sy;
            //y travel direction
            if (dir.Y > 0)
            {
                sy = 1;
                delta.Y = (Y + 1) * gridSize;
            }
            else
            {
                sy = -1;
                delta.Y = Y * gridSize;
            }

            //how far we have to move along the ray to cross the boundary
            if (dir.X != 0)
            {
                var div = 1.0f / dir.X;
                // tmax.X is the ray distance to the first vertical grid line. tdelta.X is the
                // distance between successive vertical lines, and stays positive because sx and
                // dir.X share a sign. Example: start.X = 40 and dir.X = 0.5 give delta.X = 64,
                // tmax.X = 48 and tdelta.X = 64.
                tmax.X = (delta.X - start.X) * div;
                tdelta.X = gridSize * sx * div;
            }
            else
            {
                // A ray with no X component never crosses a vertical line, and the large value
                // keeps the loop stepping Y instead.
                tmax.X = 1000000;
            }

            //how far we have to move along the ray to cross the boundary
            if (dir.Y != 0)
            {
                var div = 1.0f / dir.Y;
                tmax.Y = (delta.Y - start.Y) * div;
                tdelta.Y = gridSize * sy * div;
            }
            else
            {
                tmax.Y = 1000000;
            }

            //trace along the ray till we reach the end
            while (true)
            {
                // Once the end column or row is reached, that axis's step drops to zero and it
                // stays put. When both steps are zero, the current tile is the last one yielded.
                // If start and end share a tile, this happens on the first pass and that single
                // tile is returned.
                if (X == endX)
                    sx = 0;
                if (Y == endY)
                    sy = 0;

                yield return new IntPoint(X, Y);
                if (sx == 0 && sy == 0)
                    yield break;

                // Crosses whichever grid line is nearer along the ray, then pushes that axis's
                // next crossing one tdelta further.
                if (tmax.X < tmax.Y)
                {
                    tmax.X += tdelta.X;
                    X += sx;
                }
                else
                {
                    tmax.Y += tdelta.Y;
                    Y += sy;
                }
            }
        }


        /// <summary>
        /// Translates the point so the origin sits at zero, applies the rotation matrix in double
        /// precision, then translates back. Example: (2, 1) rotated about (1, 1) by π/2 gives (1,
        /// 2).
        /// </summary>
        public static Vector2 rotatePoint(this Vector2 PointToRotate, Vector2 OriginOfRotation, float ThetaInRads)
        {
            double cosTheta = Math.Cos(ThetaInRads);
            double sinTheta = Math.Sin(ThetaInRads);
            Vector2 v = PointToRotate - OriginOfRotation;
            return new Vector2
            {
                X = (float)(v.X * cosTheta - v.Y * sinTheta + OriginOfRotation.X),
                Y = (float)(v.X * sinTheta + v.Y * cosTheta + OriginOfRotation.Y)
            };
        }
        public static void rotatePoint(ref Vector2 PointToRotate, ref Vector2 OriginOfRotation, ref float ThetaInRads, out Vector2 result)
        {
            double cosTheta = Math.Cos(ThetaInRads);
            double sinTheta = Math.Sin(ThetaInRads);
            Vector2 v = PointToRotate - OriginOfRotation;
            result.X = (float)(v.X * cosTheta - v.Y * sinTheta + OriginOfRotation.X);
            result.Y = (float)(v.X * sinTheta + v.Y * cosTheta + OriginOfRotation.Y);
        }
        public static bool isWithin(float x1, float y1, float x2, float y2, float check)
        {
            return isWithin(new Vector2(x1, y1), new Vector2(x2, y2), check);
        }
        /// <summary>
        /// Compares squared distance with check squared, which avoids a square root. The test is
        /// strict, so a point exactly check away is not within.
        /// </summary>
        public static bool isWithin(Vector2 v1, Vector2 v2, float check)
        {
            float distSquared = 0;
            Vector2.DistanceSquared(ref v1, ref v2, out distSquared);
            return distSquared < check * check;
        }
        public static void isWithin(ref Vector2 v1, ref Vector2 v2, ref float check, out bool result)
        {
            float distSquared = 0;
            Vector2.DistanceSquared(ref v1, ref v2, out distSquared);
            result = distSquared < check * check;
        }
        public static void isWithin(ref Vector2 v1, ref Vector2 v2, ref int check, out bool result)
        {
            float distSquared = 0;
            Vector2.DistanceSquared(ref v1, ref v2, out distSquared);
            result = distSquared < check * check;
        }

        public static float distance(IntPoint start, IntPoint end)
        {
            return distance(new Vector2((float)start.X, (float)start.Y), new Vector2((float)end.X, (float)end.Y));
        }

        public static float distance(float x1, float y1, float x2, float y2)
        {
            return Vector2.Distance(new Vector2(x1, y1), new Vector2(x2, y2));
        }

        public static float distance(float x1, float y1, Vector2 vector)
        {
            return Vector2.Distance(new Vector2(x1, y1), vector);
        }

        public static float distance(Vector2 vector1, Vector2 vector2)
        {
            return Vector2.Distance(vector1, vector2);
        }

        [Obsolete("This method returns rotated 90 degrees because of stupid")]
        public static Vector2 angleRadToVector(this float angle)
        {
            return angleRadToVector((double)angle);
        }

        /// <summary>
        /// The result is (cos(a − π/2), sin(a − π/2)), so angle 0 gives (0, −1) and π/2 gives (1,
        /// 0).
        /// </summary>
        [Obsolete("This method returns rotated 90 degrees because of stupid")]
        public static Vector2 angleRadToVector(double angle)
        {
            angle -= (Math.PI / 2);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static Vector2 AngleRadToVector_Good(double angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Degree form of the shifted convention: 90 is subtracted first, so 0 degrees gives (0,
        /// −1).
        /// </summary>
        [Obsolete("This method returns rotated 90 degrees because of stupid")]
        public static Vector2 angleDegToVector(double angle)
        {
            angle -= 90;
            double radAngle = GeomUtils.DegreeToRadian(angle);
            return new Vector2((float)Math.Cos(radAngle), (float)Math.Sin(radAngle));
        }

        public static Vector2 angleDegToVector_Good(double angleDeg)
        {
            // Unshifted: 0 degrees gives (1, 0).
            return angleRadToVector_Good(DegreeToRadian(angleDeg));
        }

        public static Vector2 angleRadToVector_Good(double angleRad)
        {
            return new Vector2((float)Math.Cos(angleRad), (float)Math.Sin(angleRad));
        }

        public static double DegreeToRadian(double angle)
        {
            return ((Math.PI * angle) / 180.0);

        }

        public static double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        /// <summary>
        /// Adds a quarter turn to atan2, so angleRadToVector maps the result back to the same
        /// direction. Example: direction (0, −1) gives 0.
        /// </summary>
        public static float DirectionToRotRad(Vector2 direction)
        {
            return (float)(Math.Atan2(direction.Y, direction.X) + (Math.PI / 2));
        }

        //From http://answers.unity3d.com/questions/27135/want-to-make-an-object-to-look-at-the-mouse-cursor.html
        public static float getAimAngleDeg(float x1, float y1, float x2, float y2)
        {
            return (float)RadianToDegree(Math.Atan2(y2 - y1, x2 - x1) + (Math.PI / 2));
        }

        /// <summary>
        /// Gives the angle from (x1, y1) toward (x2, y2) in the shifted convention. The quarter
        /// turn added here cancels the one angleRadToVector subtracts, so the pair returns a unit
        /// vector aimed at the target. Example: a target toward positive X gives π/2.
        /// </summary>
        public static float getAimAngleRad(float x1, float y1, float x2, float y2)
        {
            return (float)(Math.Atan2(y2 - y1, x2 - x1) + (Math.PI / 2));
        }

        public static float getAimAngleRad(Vector2 a, Vector2 b)
        {
            return getAimAngleRad(a.X, a.Y, b.X, b.Y);
        }

        public static float DirectionVector2AngleRad(Vector2 directionVector)
        {
            return (float)(Math.Atan2(directionVector.Y, directionVector.X));
        }

        //From http://stackoverflow.com/questions/1878907/the-smallest-difference-between-2-angles
        public static float diffAngleRadSlow(float actualAngleRad, float destAngleRad)
        {
            // Round-trips through degrees so the wrapping in diffAngleDeg is reused. The result
            // lies in the radian span matching −180 to 180 degrees.
            return (float)DegreeToRadian(diffAngleDeg((float)RadianToDegree(actualAngleRad), (float)RadianToDegree(destAngleRad)));
        }

        //From http://stackoverflow.com/questions/1878907/the-smallest-difference-between-2-angles
        public static float diffAngleDeg(float actualAngleDeg, float destAngleDeg)
        {
            // Wraps the signed difference into [−180, 180) in three steps: offset by 180, keep the
            // fractional part after scaling, then multiply by 360 and subtract 180. Example: 350
            // and 10 give 520 · 0.0027778 ≈ 1.44446, fractional part ≈ 0.44446, times 360 ≈ 160.0,
            // minus 180 ≈ −20.
            return (((((actualAngleDeg - destAngleDeg) + 180) * 0.0027778f) - (float)Math.Floor((((actualAngleDeg - destAngleDeg) + 180) * 0.0027778f))) * 360) - 180;
        }

        /// <summary>
        /// Determines whether a Vector2 position is within the provided Rectangle
        /// </summary>
        /// <param name="position">Vector2 Position to check whether it's within a Rectangular bounds</param>
        /// <param name="bounds">The Rectangular bounds to check</param>
        /// <returns>Returns whether the Vector2 position is within the Rectangular bounds</returns>
        /// <param name="bufferX">Allows you to generously check outside of the bounds to the x coordinate</param>
        /// <param name="bufferY">Allows you to generously check outside of the bounds to the y coordinate</param>
        public static bool IsWithinBounds(this Vector2 position, Rectangle bounds, int bufferX = 0, int bufferY = 0)
        {
            // All four comparisons are strict, so a point on the buffered edge counts as outside.
            // Positive buffers widen the box on both sides of their axis.
            if (position.X > bounds.X - bufferX && position.X < bounds.X + bounds.Width + bufferX && position.Y > bounds.Y - bufferY && position.Y < bounds.Y + bounds.Height + bufferY)
            {
                return true;
            }
            return false;
        }

        public static bool IsWithinBounds(float x, float y, Rectangle bounds)
        {
            // This is a half-open test: left and top edges are inside, right and bottom edges
            // outside, matching Rectangle.Contains in the integer overloads.
            return ((bounds.X <= x) && (x < bounds.X + bounds.Width) && (bounds.Y <= y) && (y < bounds.Y + bounds.Height));
        }

        public static bool IsWithinBounds(int x, int y, Rectangle bounds)
        {
            return bounds.Contains(x, y);
        }

        public static bool IsWithinBounds(IntPoint value, Rectangle bounds)
        {
            return bounds.Contains(value.X, value.Y);
        }

        /// <summary>
        /// Builds the smallest rectangle covering every point, treating each point as a 1×1 cell,
        /// hence the +1 on the width and height. Example: (2, 3) and (5, 1) give X 2, Y 1, width 4,
        /// height 3. With no points, an empty default rectangle is returned.
        /// </summary>
        public static Rectangle getMinimumRectangle(params IntPoint[] points)
        {
            int minX, minY, maxX, maxY;
            if (points.Length > 0)
            {
                minX = points[0].X;
                minY = points[0].Y;
                maxX = minX;
                maxY = minY;
            }
            else
            {
                return new Rectangle();
            }
            for (int i = 1; i < points.Length; i++)
            {
                IntPoint toCheckOut = points[i];
                if (toCheckOut.X < minX)
                    minX = toCheckOut.X;
                else if (toCheckOut.X > maxX)
                    maxX = toCheckOut.X;

                if (toCheckOut.Y < minY)
                    minY = toCheckOut.Y;
                else if (toCheckOut.Y > maxY)
                    maxY = toCheckOut.Y;
            }
            return new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
        }

        //Midpoint circle algorithm, keeping only the points that lie within the boundary
        public static List<IntPoint> CirclePortionWithinBoundary(int x0, int y0, int radius, Rectangle boundary)
        {
            // A point is added only when it lies inside the half-open boundary tested by Between.
            // A negative radius returns an empty list.
            var result = new List<IntPoint>();
            if (radius < 0)
            {
                return result;
            }

            // f is the midpoint decision value, and ddF_x and ddF_y are its running increments. x
            // starts at 0 and y at radius to trace one octant, whose points are mirrored eight
            // ways.
            int f = 1 - radius;
            int ddF_x = 0;
            int ddF_y = -2 * radius;
            int x = 0;
            int y = radius;

            // The four axis points are added before the loop because x is stepped before each
            // mirrored batch is added.
            if (Between(x0, boundary.Left, boundary.Right))
            {
                if (Between(y0 + radius, boundary.Top, boundary.Bottom))
                    result.Add(new IntPoint(x0, y0 + radius));
                if (Between(y0 - radius, boundary.Top, boundary.Bottom))
                    result.Add(new IntPoint(x0, y0 - radius));
            }
            if (Between(y0, boundary.Top, boundary.Bottom))
            {
                if (Between(x0 + radius, boundary.Left, boundary.Right))
                    result.Add(new IntPoint(x0 + radius, y0));
                if (Between(x0 - radius, boundary.Left, boundary.Right))
                    result.Add(new IntPoint(x0 - radius, y0));
            }

            while (x < y)
            {
                // A non-negative f means the midpoint is on or outside the circle, so y steps
                // inward. Example: radius 3 starts at f = −2. The first pass keeps y = 3 and adds
                // offsets (1, 3). The second drops y to 2 and adds offsets (2, 2), after which x
                // equals y and the loop ends.
                if (f >= 0)
                {
                    y--;
                    ddF_y += 2;
                    f += ddF_y;
                }
                x++;
                ddF_x += 2;
                f += ddF_x + 1;

                if (Between(y0 + y, boundary.Top, boundary.Bottom))
                {
                    if (Between(x0 + x, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 + x, y0 + y));
                    if (Between(x0 - x, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 - x, y0 + y));
                }
                if (Between(y0 - y, boundary.Top, boundary.Bottom))
                {
                    if (Between(x0 + x, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 + x, y0 - y));
                    if (Between(x0 - x, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 - x, y0 - y));
                }
                if (Between(y0 + x, boundary.Top, boundary.Bottom))
                {
                    if (Between(x0 + y, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 + y, y0 + x));
                    if (Between(x0 - y, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 - y, y0 + x));
                }
                if (Between(y0 - x, boundary.Top, boundary.Bottom))
                {
                    if (Between(x0 + y, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 + y, y0 - x));
                    if (Between(x0 - y, boundary.Left, boundary.Right))
                        result.Add(new IntPoint(x0 - y, y0 - x));
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the half-open range [bmin, bmax), so a value equal to Rectangle.Right or
        /// Rectangle.Bottom falls outside.
        /// </summary>
        private static bool Between(int val, int bmin, int bmax)
        {
            return (val >= bmin && val < bmax);
        }
    }
}
