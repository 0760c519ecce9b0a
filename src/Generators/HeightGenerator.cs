/*
 * Builds a rows-by-cols grid of small terrain values. For each column, Generate picks a surface
 * row from a coarse 2-octave Perlin2 offset by 200. Cells above that row stay 0, and cells from it
 * down take NoiseGenerator.GetBounded values (0 to 3). Get reads the perlin, COLS and ROWS fields
 * that Generate assigns, so Generate must run first. Equal seeds give equal grids.
 */
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Generators
{
    internal class HeightGenerator
    {
        private readonly int _seed;
        private Perlin2 perlin;
        private NoiseGenerator noise;
        private int COLS, ROWS;

        public HeightGenerator(int seed)
        {
            _seed = seed;
        }

        public short[,] Generate(int cols, int rows)
        {
            COLS = cols;
            ROWS = rows;
            perlin = new Perlin2(2, 10f, 43f, _seed);
            noise = new NoiseGenerator(cols, rows, _seed);

            short[,] retval = new short[rows, cols];
            for (int x = 0; x < COLS; x++)
            {
                // Example: if Get returns 230.7 for a column, start is 230, so rows 0 to 229 of
                // that column stay 0. If start is at or beyond ROWS, the column stays all 0.
                int start = Math.Max((int)Get(x, 1), 0);
                bool first = true;
                if (start < ROWS)
                    retval[start, x] = 1;
                for (int y = start; y < ROWS; y++)
                {
                    short v = (short)noise.GetBounded(x, y);
                    if (first && v != 0)
                    {
                        first = false;
                    }
                    retval[y, x] = v;
                }
            }
            return retval;
        }

        internal float Get(int tX, int tY)
        {
            return 200f + 1f * perlin.Get(((float)tX) / COLS, ((float)tY) / ROWS);
        }
    }

}
