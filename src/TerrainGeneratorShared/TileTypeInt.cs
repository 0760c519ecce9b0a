/*
 * Tile and object ids kept in an int, with ranges grouping kinds, such as 11xx for crawlers.
 */
namespace TerrainGeneratorShared
{
	public enum TileTypeInt : int
	{
		STEEL_LADDER = 201,
		WOOD_LADDER = 202,

		TILE_XENOSTONE = 300,

		//ALIEN BLOCKS
		TILE_ALIEN_BLOCK_0 = 304,
		/// <summary>
		/// Counting on from 304, blocks 1 to 5 take 305 to 309.
		/// </summary>
		TILE_ALIEN_BLOCK_1,
		TILE_ALIEN_BLOCK_2,
		TILE_ALIEN_BLOCK_3,
		TILE_ALIEN_BLOCK_4,
		TILE_ALIEN_BLOCK_5,

		//OBSTACLES
		TILE_ASTEROID_HAZARD = 602,

		//11xx = CRAWLER
		CRAWLER_LOAM = 1100,
		CRAWLER_CHITIN = 1102,
		CRAWLER_PLATE = 1103
	}
}
