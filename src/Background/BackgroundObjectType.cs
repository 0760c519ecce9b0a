using Microsoft.Xna.Framework;
using SignsOfLife.Utils;

namespace SignsOfLife.Background
{
    /// <summary>
    /// One kind of background object or ground scatter of a biome, as the biome data defines it:
    /// its sprite, the span of its base that must rest on ground, its scale range and its weight
    /// in random picks.
    /// </summary>
    class BackgroundObjectType : IWeighted
    {
        public string ImageName { get; set; }

        public string Type { get; set; }

        public Rectangle SpriteBounds { get; set; }

        public int BaseStartX { get; set; }

        public int BaseEndX { get; set; }

        public float MinScale { get; set; }

        public float MaxScale { get; set; }

        public int Weight { get; set; }
    }
}
