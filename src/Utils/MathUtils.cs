/*
 * Shared math helpers and the shared random generator. random is a public field that is also
 * exposed through Random; Initialize replaces it with a generator seeded from the tick count, so
 * anyone holding the old instance keeps drawing from it.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Utils
{
    public static class MathUtils
    {
        public const float PiOver2 = MathHelper.PiOver2;

        public static Random random = new Random();

        public static Random Random
        {
            get { return random; }
        }

        public static void Initialize()
        {
            random = new Random(Environment.TickCount);
        }

        public static float RandomFloat(float min, float max)
        {
            // NextDouble is in [0, 1), so results lie in [min, max); min 2, max 5 and a draw of
            // 0.5 give 3.5.
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Wraps i into [0, length), so -1 gives length - 1.
        /// </summary>
        public static int LoopInt(int length, int i)
        {
            int r = i % length;
            // C# % keeps the sign of i: length 5 and i -7 give -2, then 3.
            return r < 0 ? r + length : r;
        }

        public static float LoopFloat(float length, float value)
        {
            float r = value % length;
            return r < 0 ? r + length : r;
        }

        public static int fastfloor(float x)
        {
            // The cast truncates toward zero, so -1.5 gives -1 and the check steps down to -2.
            int xi = (int)x;
            return x < xi ? xi - 1 : xi;
        }

        public static int fastfloor(double x)
        {
            int xi = (int)x;
            return x < xi ? xi - 1 : xi;
        }

        /// <summary>
        /// Perlin blend weight 3t^2 - 2t^3.
        /// </summary>
        public static float sCurve(float t)
        {
            return t * t * (3f - 2f * t);
        }

        public static float lerp(float t, float a, float b)
        {
            // Same formula as Lerp, but t comes first.
            return a + t * (b - a);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + t * (b - a);
        }

        public static float at2(float rx, float ry, ref Vector2 q)
        {
            return rx * q.X + ry * q.Y;
        }

        public static float at3(float rx, float ry, float rz, ref Vector3 q)
        {
            return rx * q.X + ry * q.Y + rz * q.Z;
        }
    }
}
