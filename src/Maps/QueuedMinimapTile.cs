/*
 * Value type holding a tile column, a tile row and a visibility flag.
 */
namespace SignsOfLife.Maps
{
	struct QueuedMinimapTile
	{
		public int TileX;
		public int TileY;
		public bool Visible;

		public QueuedMinimapTile(int tileX, int tileY, bool visible)
		{
			TileX = tileX;
			TileY = tileY;
			Visible = visible;
		}
	}
}
