/*
 * Draws a whole texture as an ISprite, with the pivot given as a fraction of the texture size. A
 * negative scale becomes a SpriteBatch flip plus a mirrored pivot, and the scale passed on is
 * positive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriterDotNet.MonoGame.Sprites
{
  /// <summary>
  /// Stock sprite
  /// </summary>
    public class TextureSprite : ISprite
    {
        private readonly Texture2D texture;

        public float Width
        {
            get { return texture.Width; }
        }

        public float Height
        {
            get { return texture.Height; }
        }

        public TextureSprite(Texture2D texture)
        {
            this.texture = texture;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 pivot, Vector2 position, Vector2 scale, float rotation, Color color, float depth)
        {
            var effects = SpriteEffects.None;
            // Example: width 64 and pivot.X 0.25 give a 16 px origin.
            float pivotXPx = pivot.X * texture.Width;
            float pivotYPx = pivot.Y * texture.Height;

            if (scale.X < 0f)
            {
                effects |= SpriteEffects.FlipHorizontally;
                // Once flipped, the same image point lies 64 - 16 = 48 px from the left, so the
                // pivot stays on the same spot of the mirrored image.
                pivotXPx = texture.Width - pivotXPx;
            }
            if (scale.Y < 0f)
            {
                effects |= SpriteEffects.FlipVertically;
                pivotYPx = texture.Height - pivotYPx;
            }
            // The flip is already handled by effects, so only the magnitude of the scale is passed
            // on.
            scale = new Vector2(Math.Abs(scale.X), Math.Abs(scale.Y));

            Vector2 origin = new Vector2(pivotXPx, pivotYPx);
            spriteBatch.Draw(texture, position, null, color, rotation, origin, scale, effects, depth);
        }
    }
}
