/*
 * Mutable pair of a position and an integer remaining-time counter.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Maps
{
	class RecentPosition
	{
		public Vector2 Position;
		public int TimeRemaining;
	}
}
