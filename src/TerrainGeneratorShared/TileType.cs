/*
 * Byte-sized tile ids with explicit values that leave gaps, such as 1 and 4 to 12; TILE_BRICK is
 * declared out of order but still takes 18.
 */
namespace TerrainGeneratorShared
{
	public enum TileType : byte
	{
		TILE_AIR = 0,
        TILE_DIRT = 2,
		TILE_STONE = 3,
		TILE_SAND = 13,
		TILE_GRANITE = 14,
		TILE_SLATE = 15,
		TILE_QUARTZITE = 16,
		TILE_MARBLE = 17,
		TILE_ASTEROID_ROCK = 19,
		TILE_MUD = 20,
		TILE_LIMESTONE = 21,
		TILE_CLAY = 22,
		TILE_BRICK = 18,
        TILE_ANT_HUMUS = 23,
        TILE_CLIMBABLE = 24,
		TILE_ELEVATOR_TOP_RIGHT_DEACTIVATED = 103,
		/// <summary>
		/// Implicit members continue from 103, so these three are 104, 105 and 106.
		/// </summary>
		TILE_ELEVATOR_TOP_RIGHT_ACTIVATED,
		TILE_ELEVATOR_SHAFT_RIGHT_DEACTIVATED,
		TILE_ELEVATOR_SHAFT_RIGHT_ACTIVATED
	}
}
