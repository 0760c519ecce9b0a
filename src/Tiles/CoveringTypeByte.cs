/*
 * Tile covering kinds stored in a byte, numbered from 0 for NULL to 5.
 */
using Newtonsoft.Json;

namespace SignsOfLife.Tiles
{
	public enum CoveringTypeByte : byte
	{
		NULL,
		GRASS,
		DIRT_PLANTED,
		LARVAL_OVERLAY,
		ANT_TUNNEL_OVERLAY,
		ACID_NEUTRALIZER
	}

}
