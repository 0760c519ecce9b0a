// Completes the game's SpriterDotNet fork.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriterDotNet.MonoGame.Sprites
{
    /// <summary>
    /// One image of a packed sheet. Width and Height are the untrimmed size; the trims are the
    /// transparent margins TexturePacker cut off; sourceRectangle is the region in the sheet,
    /// turned 90 degrees clockwise when rotated.
    /// </summary>
    public class TexturePackerSprite : ISprite
    {
        private static readonly float AtlasRotation = MathHelper.ToRadians(-90f);

        public readonly Texture2D texture;
        public readonly Rectangle sourceRectangle;
        public readonly bool rotated;
        public readonly float trimLeft;
        public readonly float trimRight;
        public readonly float trimTop;
        public readonly float trimBottom;

        private readonly float _width;
        private readonly float _height;

        public TexturePackerSprite(Texture2D texture, Rectangle sourceRectangle, bool rotated, float width, float height, float trimLeft, float trimTop)
        {
            this.texture = texture;
            this.sourceRectangle = sourceRectangle;
            this.rotated = rotated;
            this._width = width;
            this._height = height;
            this.trimLeft = trimLeft;
            this.trimTop = trimTop;
            float trimmedWidth = rotated ? sourceRectangle.Height : sourceRectangle.Width;
            float trimmedHeight = rotated ? sourceRectangle.Width : sourceRectangle.Height;
            this.trimRight = width - trimLeft - trimmedWidth;
            this.trimBottom = height - trimTop - trimmedHeight;
        }

        public float Width
        {
            get { return _width; }
        }

        public float Height
        {
            get { return _height; }
        }

        /// <summary>
        /// Pivot is a fraction of the untrimmed size, from the top left. Negative scale mirrors the
        /// image about the pivot.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 pivot, Vector2 position, Vector2 scale, float rotation, Color color, float depth)
        {
            bool flipX = scale.X < 0f;
            bool flipY = scale.Y < 0f;

            float leftToPivot = pivot.X * _width - trimLeft;
            float pivotToRight = (1f - pivot.X) * _width - trimRight;
            float topToPivot = pivot.Y * _height - trimTop;
            float pivotToBottom = (1f - pivot.Y) * _height - trimBottom;

            SpriteEffects effects = SpriteEffects.None;
            Vector2 origin;
            Vector2 drawScale;
            if (rotated)
            {
                // The sheet's X runs up the image from its bottom and its Y runs along the image
                // from its left, so the image's flips and scales trade axes.
                if (flipY)
                {
                    effects |= SpriteEffects.FlipHorizontally;
                }
                if (flipX)
                {
                    effects |= SpriteEffects.FlipVertically;
                }
                origin = new Vector2(flipY ? topToPivot : pivotToBottom, flipX ? pivotToRight : leftToPivot);
                drawScale = new Vector2(Math.Abs(scale.Y), Math.Abs(scale.X));
                rotation += AtlasRotation;
            }
            else
            {
                if (flipX)
                {
                    effects |= SpriteEffects.FlipHorizontally;
                }
                if (flipY)
                {
                    effects |= SpriteEffects.FlipVertically;
                }
                origin = new Vector2(flipX ? pivotToRight : leftToPivot, flipY ? pivotToBottom : topToPivot);
                drawScale = new Vector2(Math.Abs(scale.X), Math.Abs(scale.Y));
            }

            spriteBatch.Draw(texture, position, sourceRectangle, color, rotation, origin, drawScale, effects, depth);
        }
    }
}
