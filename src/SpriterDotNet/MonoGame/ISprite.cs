/*
 * Drawable contract that gives width and height and draws through a SpriteBatch with pivot,
 * position, scale, rotation, color and layer depth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriterDotNet.MonoGame
{
	public interface ISprite
	{
		float Width { get; }
		float Height { get; }

		void Draw(SpriteBatch spriteBatch, Vector2 pivot, Vector2 position, Vector2 scale, float rotation, Color color, float depth);
	}
} 
