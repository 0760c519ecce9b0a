/*
 * Builds a seeded 512-entry permutation table once in the constructor and then only reads it. Each
 * Evaluate overload skews the input onto a simplex grid and finds the corners of the triangle or
 * tetrahedron around the point. It sums one Corner contribution per corner, hashing each corner
 * through the table to a gradient row, and FastFloor supplies the cell indices.
 */
using System;

namespace SignsOfLife.Noise
{
    /// <summary>
    /// Seeded simplex gradient noise in two and three dimensions; values lie in about [-1, 1].
    /// </summary>
    public class OpenSimplex
    {
        private static readonly int[,] Gradients3 =
        {
            { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 },
            { 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 },
            { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 }
        };

        private const double F2 = 0.36602540378443865; // (sqrt(3) - 1) / 2
        private const double G2 = 0.21132486540518713; // (3 - sqrt(3)) / 6
        private const double F3 = 1.0 / 3.0;
        private const double G3 = 1.0 / 6.0;

        private readonly short[] _perm = new short[512];

        public OpenSimplex(long seed)
        {
            short[] source = new short[256];
            for (short i = 0; i < 256; i++)
                source[i] = i;
            // Folds the high 32 bits of the seed into the low ones before the int cast, so seeds
            // that differ only in their upper half still give different shuffles.
            Random random = new Random((int)(seed ^ (seed >> 32)));
            // Fisher–Yates shuffle: each position from 255 down swaps with a random index at or
            // below it.
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                short t = source[i];
                source[i] = source[j];
                source[j] = t;
            }
            // Doubling the table lets sums such as ii + 1 + _perm[jj + 1], which reach at most
            // 511, index it without a second mask.
            for (int i = 0; i < 512; i++)
                _perm[i] = source[i & 255];
        }

        public double Evaluate(double x, double y)
        {
            double s = (x + y) * F2;
            // Example: x = 1.0, y = 0.5 gives s ≈ 0.549, i = 1, j = 1 and t ≈ 0.423, so x0 ≈ 0.423
            // and y0 ≈ -0.077.
            int i = FastFloor(x + s);
            int j = FastFloor(y + s);
            double t = (i + j) * G2;
            double x0 = x - (i - t);
            double y0 = y - (j - t);
            // With x0 > y0 the point lies in the lower triangle, so the middle corner is one step
            // in x; otherwise it is one step in y.
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = 1 - i1;
            double x1 = x0 - i1 + G2, y1 = y0 - j1 + G2;
            double x2 = x0 - 1.0 + 2.0 * G2, y2 = y0 - 1.0 + 2.0 * G2;
            int ii = i & 255, jj = j & 255;
            double n = Corner(0.5 - x0 * x0 - y0 * y0, _perm[ii + _perm[jj]], x0, y0, 0)
                + Corner(0.5 - x1 * x1 - y1 * y1, _perm[ii + i1 + _perm[jj + j1]], x1, y1, 0)
                + Corner(0.5 - x2 * x2 - y2 * y2, _perm[ii + 1 + _perm[jj + 1]], x2, y2, 0);
            return 70.0 * n;
        }

        public double Evaluate(double x, double y, double z)
        {
            double s = (x + y + z) * F3;
            int i = FastFloor(x + s), j = FastFloor(y + s), k = FastFloor(z + s);
            double t = (i + j + k) * G3;
            double x0 = x - (i - t), y0 = y - (j - t), z0 = z - (k - t);
            int i1, j1, k1, i2, j2, k2;
            // Ranking x0, y0 and z0 picks the tetrahedron: the second corner steps along the
            // largest offset, the third along the two largest.
            if (x0 >= y0)
            {
                if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
                else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
                else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
            }
            else
            {
                if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
                else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
                else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            }
            double x1 = x0 - i1 + G3, y1 = y0 - j1 + G3, z1 = z0 - k1 + G3;
            double x2 = x0 - i2 + 2.0 * G3, y2 = y0 - j2 + 2.0 * G3, z2 = z0 - k2 + 2.0 * G3;
            double x3 = x0 - 1.0 + 3.0 * G3, y3 = y0 - 1.0 + 3.0 * G3, z3 = z0 - 1.0 + 3.0 * G3;
            int ii = i & 255, jj = j & 255, kk = k & 255;
            double n = Corner(0.6 - x0 * x0 - y0 * y0 - z0 * z0, _perm[ii + _perm[jj + _perm[kk]]], x0, y0, z0)
                + Corner(0.6 - x1 * x1 - y1 * y1 - z1 * z1, _perm[ii + i1 + _perm[jj + j1 + _perm[kk + k1]]], x1, y1, z1)
                + Corner(0.6 - x2 * x2 - y2 * y2 - z2 * z2, _perm[ii + i2 + _perm[jj + j2 + _perm[kk + k2]]], x2, y2, z2)
                + Corner(0.6 - x3 * x3 - y3 * y3 - z3 * z3, _perm[ii + 1 + _perm[jj + 1 + _perm[kk + 1]]], x3, y3, z3);
            return 32.0 * n;
        }

        private static double Corner(double falloff, int hash, double x, double y, double z)
        {
            // A corner farther away than the falloff radius adds nothing.
            if (falloff < 0)
                return 0;
            // Table entries run from 0 to 255, so g runs from 0 to 11; in 2D z is 0 and the third
            // gradient component drops out.
            int g = hash % 12;
            falloff *= falloff;
            return falloff * falloff * (Gradients3[g, 0] * x + Gradients3[g, 1] * y + Gradients3[g, 2] * z);
        }

        private static int FastFloor(double x)
        {
            // The cast truncates toward zero, so negative non-integers step down by one: -1.5
            // first gives -1, then -2.
            int xi = (int)x;
            return x < xi ? xi - 1 : xi;
        }
    }
}
