/*
 * Holds a four-corner shape as four separate Vector2 points in a value type.
 */
using Microsoft.Xna.Framework;

namespace SpriterDotNet.MonoGame
{
	public struct Box
	{
		public Vector2 Point1;
		public Vector2 Point2;
		public Vector2 Point3;
		public Vector2 Point4;
	}
}
