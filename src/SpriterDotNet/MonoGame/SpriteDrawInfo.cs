/*
 * Holds the values for drawing one sprite: the ISprite, its pivot, position, origin, scale,
 * rotation, colour, depth and bone name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;

namespace SpriterDotNet.MonoGame
{
  public class SpriteDrawInfo
  {
    public ISprite Drawable;
		public Vector2 Pivot;
		public Vector2 Position;
		public Vector2 Origin;
		public Vector2 Scale;
		public float Rotation;
		public Color Color;
		public float Depth;
    public string BoneName;
	}
}
