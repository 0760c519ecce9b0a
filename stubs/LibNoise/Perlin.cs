// Stands in for LibNoise's Perlin module: coherent gradient noise summed over octaves (fractal Brownian motion).
using System;

namespace LibNoise
{
    public interface IModule
    {
        double GetValue(double x, double y, double z);
    }

    public class Perlin : IModule
    {
        private int[] _perm;
        private int _seed;

        public double Frequency { get; set; }
        public double Lacunarity { get; set; }
        public double Persistence { get; set; }
        public int OctaveCount { get; set; }

        public int Seed
        {
            get { return _seed; }
            set
            {
                _seed = value;
                BuildPermutation();
            }
        }

        public Perlin()
        {
            Frequency = 1.0;
            Lacunarity = 2.0;
            Persistence = 0.5;
            OctaveCount = 6;
            Seed = 0;
        }

        private void BuildPermutation()
        {
            int[] p = new int[256];
            for (int i = 0; i < 256; i++)
            {
                p[i] = i;
            }
            // Lattice order comes from System.Random, whereas libnoise hashes lattice points with
            // the seed, so a given seed yields other noise here.
            Random random = new Random(_seed);
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int t = p[i];
                p[i] = p[j];
                p[j] = t;
            }
            _perm = new int[512];
            for (int i = 0; i < 512; i++)
            {
                _perm[i] = p[i & 255];
            }
        }

        /// <summary>Noise in roughly [-1, 1]; each octave multiplies frequency by Lacunarity and amplitude by Persistence.</summary>
        public double GetValue(double x, double y, double z)
        {
            double value = 0.0;
            double amplitude = 1.0;
            x *= Frequency;
            y *= Frequency;
            z *= Frequency;
            // Every octave reuses one table here, while libnoise's Perlin seeds each octave with
            // Seed plus the octave number.
            for (int octave = 0; octave < OctaveCount; octave++)
            {
                value += GradientNoise(x, y, z) * amplitude;
                x *= Lacunarity;
                y *= Lacunarity;
                z *= Lacunarity;
                amplitude *= Persistence;
            }
            return value;
        }

        private double GradientNoise(double x, double y, double z)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            double fz = Math.Floor(z);
            int xi = (int)((long)fx & 255);
            int yi = (int)((long)fy & 255);
            int zi = (int)((long)fz & 255);
            x -= fx;
            y -= fy;
            z -= fz;
            // This quintic curve matches libnoise only at its best quality, since its default
            // standard quality uses a cubic curve.
            double u = Fade(x);
            double v = Fade(y);
            double w = Fade(z);

            int a = _perm[xi] + yi;
            int aa = _perm[a] + zi;
            int ab = _perm[a + 1] + zi;
            int b = _perm[xi + 1] + yi;
            int ba = _perm[b] + zi;
            int bb = _perm[b + 1] + zi;

            return Lerp(w,
                Lerp(v, Lerp(u, Grad(_perm[aa], x, y, z), Grad(_perm[ba], x - 1, y, z)),
                        Lerp(u, Grad(_perm[ab], x, y - 1, z), Grad(_perm[bb], x - 1, y - 1, z))),
                Lerp(v, Lerp(u, Grad(_perm[aa + 1], x, y, z - 1), Grad(_perm[ba + 1], x - 1, y, z - 1)),
                        Lerp(u, Grad(_perm[ab + 1], x, y - 1, z - 1), Grad(_perm[bb + 1], x - 1, y - 1, z - 1))));
        }

        private static double Fade(double t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        private static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        private static double Grad(int hash, double x, double y, double z)
        {
            int h = hash & 15;
            double u = h < 8 ? x : y;
            double v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }
    }
}
