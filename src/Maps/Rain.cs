/*
 * A single rain streak that moves by its velocity on each update. It marks itself dead when it
 * nears a solid tile or drifts more than BUFFER pixels outside the camera view. Draw renders it as
 * a thin, half-transparent sprite rotated along its velocity.
 */
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Maps
{
	class Rain
	{
		public static int BUFFER = 300;

		public Vector2 Position;
		public Vector2 Velocity;
		public bool IsDead;
		public float Rotation;

		private Rectangle _rainBounds;

		public Rain(Vector2 startPosition, Vector2 velocity)
		{
			Position = startPosition;
			Velocity = velocity;
			Rotation = GeomUtils.DirectionToRotRad(velocity);

			_rainBounds = ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "rainTest");
			// Narrows the source rectangle to a one-pixel column that starts one pixel in.
			_rainBounds.X += 1;
			_rainBounds.Width = 1;
		}

		public void Update(Map map, float moveAmount)
		{
			Position += Velocity * moveAmount;
			// Probes two steps beyond the new position, so the drop is marked dead slightly before
			// it reaches the tile.
			var tileAt = map.GetTileAtPoint(Position + Velocity * moveAmount * 2);
			if (!tileAt.IsAir())
			{
				IsDead = true;
			}
			var cameraRect = SpaceGame.GetCamera().GetCameraViewRect();
			if (Position.X < cameraRect.X - BUFFER || Position.X > cameraRect.X + cameraRect.Width + BUFFER ||
			    Position.Y < cameraRect.Y - BUFFER || Position.Y > cameraRect.Y + cameraRect.Height + BUFFER)
			{
				IsDead = true;
			}
			
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			// The origin sits at the source's bottom-left, and the sprite is stretched 1.5 times
			// vertically.
			spriteBatch.Draw(Graphics._effectsTexture, Position, _rainBounds, Color.White*0.5f, Rotation, new Vector2(0, _rainBounds.Height), new Vector2(1, 1.5f), SpriteEffects.FlipVertically, 0);
		}
	}
}
