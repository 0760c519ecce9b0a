/*
 * Samples 8-octave Perlin noise at tile coordinates normalised by the grid size. GetBounded turns
 * a sample into an integer: it adds 0.75 to the absolute value, caps the result at 3 and
 * truncates. This gives 0 to 3; for example, -0.4 becomes 1.15, which gives 1.
 */
using System;
using SignsOfLife.Utils;

namespace SignsOfLife.Generators
{
    internal class NoiseGenerator
    {
        public Perlin2 p;
        private int COLS, ROWS;

        public NoiseGenerator(int cols, int rows, int seed)
        {
            p = new Perlin2(8, 10f, 6f, seed);
            COLS = cols;
            ROWS = rows;
        }

        internal float Get(int tX, int tY)
        {
            return p.Get(((float)tX) / COLS, ((float)tY) / ROWS);
        }

        internal int GetBounded(int x, int y)
        {
            return (int)System.Math.Min(0.75f + Math.Abs(Get(x, y)), 3);
        }
    }
}
