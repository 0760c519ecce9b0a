using SignsOfLife.Noise;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Two-dimensional simplex noise for one seed, in [-1, 1].
    /// </summary>
    class SeededSimplexNoise
    {
        private readonly OpenSimplex _openSimplex;

        public SeededSimplexNoise(int seed)
        {
            _openSimplex = new OpenSimplex(seed);
        }

        public double noise(double x, double y)
        {
            return _openSimplex.Evaluate(x, y);
        }
    }
}
