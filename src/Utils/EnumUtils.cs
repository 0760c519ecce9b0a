using SignsOfLife.Tiles;

namespace SignsOfLife.Utils
{
    static class EnumUtils
    {
        /// <summary>
        /// Pixel size of one tile.
        /// </summary>
        public const int TILE_SIZE = Tile.WIDTH;
    }
}
