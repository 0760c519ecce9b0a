/*
 * Wraps a fixed Perlin2 (8 octaves, frequency 8, amplitude 250, seed 0) and exposes its 2D samples
 * through get_noise.
 */
namespace SignsOfLife.Generators
{
    public class Generator
    {
        public Perlin2 perlin;

        public Generator()
        {
            perlin = new Perlin2(8, 8, 250f, 0);
        }

        public float get_noise(float x, float y)
        {
            return this.perlin.Get(x, y);
        }
    }

}
