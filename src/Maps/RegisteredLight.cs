/*
 * Data holder for a light: its center position, its reach in pixels, and an IsSimple flag that
 * defaults to true.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Maps
{
	class RegisteredLight
	{
		public Vector2 CenterPosition;
		public float PixelRange;
		public bool IsSimple;

		public RegisteredLight(Vector2 centerPosition, float pixelRange, bool simple = true)
		{
			CenterPosition = centerPosition;
			PixelRange = pixelRange;
			IsSimple = simple;
		}
	}
}
