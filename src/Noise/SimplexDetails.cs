/*
 * Groups an OpenSimplex generator with octave count, frequency, lacunarity and persistence into
 * one object. The constructor only stores its arguments, with no checks or defaults.
 */
namespace SignsOfLife.Noise
{
    public class SimplexDetails
    {
        public OpenSimplex OpenSimplex;
        public int Octaves;
        public double Frequency;
        public double Lacunarity;
        public double Persistence;

        public SimplexDetails(OpenSimplex openSimplex, int octaves, double frequency, double lacunarity, double persistence)
        {
            this.OpenSimplex = openSimplex;
            this.Octaves = octaves;
            this.Frequency = frequency;
            this.Lacunarity = lacunarity;
            this.Persistence = persistence;
        }
    }
}
