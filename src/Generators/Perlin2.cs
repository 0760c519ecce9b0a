/*
 * Seeded gradient noise. On the first sample it builds a shuffled permutation table and random
 * unit gradients. Get then sums several 2D noise layers (octaves), each at twice the frequency and
 * half the amplitude of the one before. The tables are filled lazily from Random(seed), so two
 * instances with the same seed and parameters return the same value at the same point. Inputs are
 * shifted by N and masked with BM, so the lattice repeats every 1024 units.
 */
using SignsOfLife.Utils;
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Generators
{
    // 2D, 3D noise perlin
    public class Perlin2
    {
        /// <summary>
        /// Permutation and gradient tables have B entries before duplication. BM masks lattice
        /// coordinates into 0..B-1.
        /// </summary>
        private const int SAMPLE_SIZE = 1024;

        private const int B = SAMPLE_SIZE;
        private const int BM = (SAMPLE_SIZE - 1);

        /// <summary>
        /// N (4096) is added before truncating so that inputs down to -4096 stay positive. The
        /// (int) cast then acts as floor, keeping the fractional offset rx0 in [0, 1).
        /// </summary>
        private const int N = 0x1000;
        private const int NP = 12;
        private const int NM = 4095;
        private readonly int _mOctaves;
        private readonly float _mFrequency;
        private readonly float _mAmplitude;
        private readonly int _mSeed;
        private Random _rand;
        /// <summary>
        /// _mStart defers table building to the first noise call. After that the tables never
        /// change for the object's lifetime.
        /// </summary>
        private bool _mStart;

        /// <summary>
        /// Tables hold 2B+2 entries. The upper half repeats the lower half, so a sum such as _p[i +
        /// by0], where each term is at most B-1, indexes without wrapping.
        /// </summary>
        private int[] _p = new int[B + B + 2];
        private Vector3[] _g3 = new Vector3[B + B + 2];
        private Vector2[] _g2 = new Vector2[B + B + 2];
        private Single[] _g1 = new Single[B + B + 2];

        public Perlin2(int octaves, float freq, float amp, int seed)
        {
            _mOctaves = octaves;
            _mFrequency = freq;
            _mAmplitude = amp;
            _mSeed = seed;

            _mStart = true;
        }

        /// <summary>
        /// Must run after _rand is seeded. Each noise entry point does that just before calling it.
        /// </summary>
        private void Initialize()
        {
            int i, j;

            for (i = 0; i < B; i++)
            {
                _p[i] = i;

                // Each component is (r % 2048 - 1024) / 1024, which lies in [-1, 1). The 2D and 3D
                // gradients are then scaled to unit length.
                _g1[i] = (float)((_rand.Next() % (B + B)) - B) / B;

                _g2[i].X = (float)((_rand.Next() % (B + B)) - B) / B;
                _g2[i].Y = (float)((_rand.Next() % (B + B)) - B) / B;
                _g2[i].Normalize();

                _g3[i].X = (float)((_rand.Next() % (B + B)) - B) / B;
                _g3[i].Y = (float)((_rand.Next() % (B + B)) - B) / B;
                _g3[i].Z = (float)((_rand.Next() % (B + B)) - B) / B;
                _g3[i].Normalize();
            }

            // Swaps each slot from B-1 down to 1 with a random slot, shuffling the identity
            // permutation filled above.
            while (--i != 0)
            {
                int k = _p[i];
                _p[i] = _p[j = _rand.Next() % B];
                _p[j] = k;
            }

            // Copies indices 0..B+1 into B..2B+1, filling the upper half used by the offset
            // lookups.
            for (i = 0; i < B + 2; i++)
            {
                _p[B + i] = _p[i];
                _g1[B + i] = _g1[i];
                _g2[B + i] = _g2[i];
                _g3[B + i] = _g3[i];
            }
        }

        private Single noise1(Single arg)
        {
            int bx0, bx1;
            float rx0, rx1, sx, u, v;
            float vec = arg;

            if (_mStart)
            {
                _rand = new Random(_mSeed);
                _mStart = false;
                Initialize();
            }

            setup(ref vec, out bx0, out bx1, out rx0, out rx1);

            sx = MathUtils.sCurve(rx0);

            u = rx0 * _g1[_p[bx0]];
            v = rx1 * _g1[_p[bx1]];

            return MathUtils.lerp(sx, u, v);
        }


        /// <summary>
        /// Example: vec 2.3 becomes 4098.3, so bx0 = 4098 &amp; 1023 = 2, bx1 = 3, rx0 = 0.3 and
        /// rx1 = -0.7. These are the two surrounding lattice points and the offsets from each.
        /// </summary>
        private static void setup(ref Single vec,
                                  out int bx0,
                                  out int bx1,
                                  out float rx0,
                                  out float rx1)
        {
            bx0 = ((int)(vec + N) & BM);
            bx1 = (bx0 + 1) & BM;
            rx0 = vec + N - (int)(vec + N);
            rx1 = rx0 - 1f;
        }

        private static void setup2(ref Vector2 vec,
                                  out int bx0,
                                  out int bx1,
                                  out int by0,
                                  out int by1,
                                  out float rx0,
                                  out float rx1,
                                  out float ry0,
                                  out float ry1)
        {
            bx0 = ((int)(vec.X + N) & BM);
            bx1 = (bx0 + 1) & BM;
            rx0 = vec.X + N - (int)(vec.X + N);
            rx1 = rx0 - 1f;
            by0 = ((int)(vec.Y + N) & BM);
            by1 = (by0 + 1) & BM;
            ry0 = vec.Y + N - (int)(vec.Y + N);
            ry1 = ry0 - 1f;
        }

        private static void setup3(ref Vector3 vec, 
                                  out int bx0, 
                                  out int bx1,
                                  out int by0, 
                                  out int by1,
                                  out int bz0, 
                                  out int bz1,
                                  out float rx0, 
                                  out float rx1,
                                  out float ry0, 
                                  out float ry1,
                                  out float rz0,
                                  out float rz1)
        {
            bx0 = ((int)(vec.X + N) & BM);
            bx1 = (bx0 + 1) & BM;
            rx0 = vec.X + N - (int)(vec.X + N);
            rx1 = rx0 - 1f;
            by0 = ((int)(vec.Y + N) & BM);
            by1 = (by0 + 1) & BM;
            ry0 = vec.Y + N - (int)(vec.Y + N);
            ry1 = ry0 - 1f;

            bz0 = ((int)(vec.Z + N) & BM);
            bz1 = ((by0 + 1) & BM);
            rz0 = vec.Y + N - ((int)(vec.Y + N));
            rz1 = ry0 - 1f;
        }

        /// <summary>
        /// Hashes the four lattice corners around vec through _p and combines each corner's
        /// gradient with the offset to that corner via MathUtils.at2. It blends along x with the
        /// s-curve weight t, then along y with sy.
        /// </summary>
        private Single noise2(Vector2 vec)
        {
            if (_mStart)
            {
                _rand = new Random(_mSeed);
                _mStart = false;
                Initialize();
            }

            int bx0, bx1, by0, by1, b00, b10, b01, b11;
            float rx0, rx1, ry0, ry1;

            setup2(ref vec, out bx0, out bx1, out by0, out by1, out rx0, out rx1, out ry0, out ry1);

            int i, j;
            float sy, sx, a, b, t, u, v;
            Vector2 q;
            // Two-level hash: i and j come from the x lattice index, and adding by0 or by1 mixes
            // in y. The sums reach at most 2B-2, which is inside the duplicated table.
            i = _p[bx0];
            j = _p[bx1];

            b00 = _p[i + by0];
            b10 = _p[j + by0];
            b01 = _p[i + by1];
            b11 = _p[j + by1];

            t = MathUtils.sCurve(rx0);
            sy = MathUtils.sCurve(ry0);

            q = _g2[b00];
            u = MathUtils.at2(rx0, ry0, ref q);
            q = _g2[b10];
            v = MathUtils.at2(rx1, ry0, ref q);
            a = MathUtils.lerp(t, u, v);

            q = _g2[b01];
            u = MathUtils.at2(rx0, ry1, ref q);
            q = _g2[b11];
            v = MathUtils.at2(rx1, ry1, ref q);
            b = MathUtils.lerp(t, u, v);

            return MathUtils.lerp(sy, a, b);
        }

        private Single noise3(Vector3 vec)
        {
            if (_mStart)
            {
                _rand = new Random(_mSeed);
                _mStart = false;
                Initialize();
            }

            int bx0, bx1, by0, by1, bz0, bz1, b00, b10, b01, b11;
            float rx0, rx1, ry0, ry1, rz0, rz1;

            setup3(ref vec, out bx0, out bx1, out by0, out by1, out bz0, out bz1, out rx0, out rx1, out ry0, out ry1, out rz0, out rz1);

            float sy, sz, a, b, c, d, t, u, v;
            Vector3 q;
            int i = _p[bx0];
            int j = _p[bx1];

            b00 = _p[i + by0];
            b10 = _p[j + by0];
            b01 = _p[i + by1];
            b11 = _p[j + by1];

            t = MathUtils.sCurve(rx0);
            sy = MathUtils.sCurve(ry0);
            sz = MathUtils.sCurve(rz0);

            q = _g3[b00 + bz0];
            u = MathUtils.at3(rx0, ry0, rz0, ref q);
            q = _g3[b10 + bz0];
            v = MathUtils.at3(rx1, ry0, rz0, ref q);
            a = MathUtils.lerp(t, u, v);

            q = _g3[b01 + bz0];
            u = MathUtils.at3(rx1, ry0, rz0, ref q);
            q = _g3[b11 + bz0];
            v = MathUtils.at3(rx1, ry0, rz0, ref q);
            b = MathUtils.lerp(t, u, v);

            c = MathUtils.lerp(sy, a, b);

            q = _g3[b00 + bz1];
            u = MathUtils.at3(rx1, ry0, rz0, ref q);
            q = _g3[b10 + bz1];
            v = MathUtils.at3(rx1, ry0, rz0, ref q);
            a = MathUtils.lerp(t, u, v);

            q = _g3[b01 + bz1];
            u = MathUtils.at3(rx1, ry0, rz0, ref q);
            q = _g3[b11 + bz1];
            v = MathUtils.at3(rx1, ry0, rz0, ref q);
            b = MathUtils.lerp(t, u, v);

            d = MathUtils.lerp(sy, a, b);

            return MathUtils.lerp(sz, c, d);
        }

        /// <summary>
        /// The public entry point. It always takes the 2D fractal path.
        /// </summary>
        public float Get(float x, float y)
        {
            Vector2 v;
            v.X = x;
            v.Y = y;

            return perlin_noise_2D(v);
        }

        /// <summary>
        /// With zero octaves the result is 0. Example: octaves 2, freq 10, amp 43 at x = 0.5 sums
        /// noise2 at 5 times 43 and noise2 at 10 times 21.5, with y scaled the same way.
        /// </summary>
        private float perlin_noise_2D(Vector2 vec)
        {
            int terms = _mOctaves;
            float result = 0.0f;
            float amp = _mAmplitude;

            vec.X *= _mFrequency;
            vec.Y *= _mFrequency;

            for (int i = 0; i < terms; i++)
            {
                result += noise2(vec) * amp;
                vec.X *= 2f;
                vec.Y *= 2f;
                amp *= 0.5f;
            }
            return result;
        }
    }
}
