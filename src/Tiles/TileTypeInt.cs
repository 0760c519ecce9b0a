/*
 * Int-backed because IDs such as 300 and 1100 exceed the byte range that TileType allows.
 */
namespace SignsOfLife.Tiles
{
    public enum TileTypeInt
    {
        LADDER = 201,
        TILE_XENOSTONE = 300,
        TILE_ALIEN_BLOCK_0 = 304,
        TILE_ALIEN_BLOCK_1 = 305,
        TILE_ALIEN_BLOCK_2 = 306,
        TILE_ALIEN_BLOCK_3 = 307,
        TILE_ALIEN_BLOCK_4 = 308,
        TILE_ALIEN_BLOCK_5 = 309,
        TILE_ASTEROID_HAZARD = 602,

        CRAWLER_LOAM = 1100,
        CRAWLER_CHITIN = 1102,
        CRAWLER_PLATE = 1103
    }
}
