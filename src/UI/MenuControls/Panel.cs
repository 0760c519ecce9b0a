/*
 * Draws a rectangular frame of Width by Height pixels from three pieces of the HUD sprite sheet:
 * one corner piece reused four times through flips and a rotation, plus a bottom and a left edge
 * strip stretched across the gaps between the corners. The constructor looks up and trims the
 * pieces once. Draw builds the frame at whatever position it is given and records that position in
 * _lastPosition, while Update is an empty hook for subclasses.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.UI.MenuControls
{
    internal class Panel
    {
        /// <summary>
        /// Overwritten by every Draw call with the position the frame was last drawn at.
        /// </summary>
        public Vector2 _lastPosition = Vector2.Zero;
        public Vector2 DrawPosition = Vector2.Zero;
        private int _width;
        private int _height;
        protected static string _hudSpriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";
        protected static string _hudSpriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private Rectangle _bottomLeftCornerSprite;
        private Rectangle _bottomMidSprite;
        private Rectangle _leftMidSprite;

        public Panel(SpriteFontBase spriteFont, int width, int height)
        {
            this._width = width;
            this._height = height;
            // Pieces are looked up by name in the HUD sprite sheet map, and Draw samples them from
            // Graphics._hudTexture.
            this._bottomLeftCornerSprite = ContentHandler.GetCompiledRectangle(Panel._hudSpriteSheetMapPath, "optionHolderBottomLeft");
            this._bottomMidSprite = ContentHandler.GetCompiledRectangle(Panel._hudSpriteSheetMapPath, "optionHolderBottomMid");
            // Trims one pixel from each end of the bottom strip, so only its inner columns are
            // stretched along the edge.
            this._bottomMidSprite.X++;
            this._bottomMidSprite.Width -= 2;
            this._leftMidSprite = ContentHandler.GetCompiledRectangle(Panel._hudSpriteSheetMapPath, "optionHolderLeftMid");
            // Applies the same one-pixel trim to the top and bottom of the left strip before it is
            // stretched vertically.
            ++this._leftMidSprite.Y;
            this._leftMidSprite.Height -= 2;
        }

        public virtual void Update(GameTime gameTime, float localMouseX, float localMouseY, Vector2 parentPosition)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float localX, float localY)
        {
            this._lastPosition = position;
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2(0.0f, (float)this.Height - (float)this._bottomLeftCornerSprite.Height), new Rectangle?(this._bottomLeftCornerSprite), Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0f);
            // Bottom-right corner: rotating by -π/2 about the top-left origin makes the sprite
            // extend upward and to the right of an anchor on the panel's bottom edge.
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2((float)this.Width - (float)this._bottomLeftCornerSprite.Width, (float)this.Height), new Rectangle?(this._bottomLeftCornerSprite), Color.White, -1.5707964f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0f);
            // The top corners reuse the bottom-left sprite mirrored: flipped vertically for
            // top-left, and flipped both ways for top-right.
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2(0.0f, 0.0f), new Rectangle?(this._bottomLeftCornerSprite), Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.FlipVertically, 0.0f);
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2((float)this.Width - (float)this._bottomLeftCornerSprite.Width, 0.0f), new Rectangle?(this._bottomLeftCornerSprite), Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0.0f);
            // The scale is the gap between the corners in pixels; Width 100 with a 10-pixel corner
            // gives 80. The strip fills that gap exactly when the trimmed source is one pixel
            // wide. The top edge below is the same strip flipped vertically at y 0.
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2((float)this._bottomLeftCornerSprite.Width, (float)this.Height - (float)this._bottomMidSprite.Height), new Rectangle?(this._bottomMidSprite), Color.White, 0.0f, Vector2.Zero, new Vector2((float)(this.Width - this._bottomLeftCornerSprite.Width * 2), 1f), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2((float)this._bottomLeftCornerSprite.Width, 0.0f), new Rectangle?(this._bottomMidSprite), Color.White, 0.0f, Vector2.Zero, new Vector2((float)(this.Width - this._bottomLeftCornerSprite.Width * 2), 1f), SpriteEffects.FlipVertically, 0.0f);
            // Side edges stretch the trimmed left strip over Height minus two corner heights. The
            // right edge is mirrored and placed one pixel right of the corner's left edge.
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2(0.0f, (float)this._bottomLeftCornerSprite.Height), new Rectangle?(this._leftMidSprite), Color.White, 0.0f, Vector2.Zero, new Vector2(1f, (float)(this.Height - this._bottomLeftCornerSprite.Height * 2)), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(Graphics._hudTexture, position + new Vector2((float)((double)this.Width - (double)this._bottomLeftCornerSprite.Width + 1.0), (float)this._bottomLeftCornerSprite.Height), new Rectangle?(this._leftMidSprite), Color.White, 0.0f, Vector2.Zero, new Vector2(1f, (float)(this.Height - this._bottomLeftCornerSprite.Height * 2)), SpriteEffects.FlipHorizontally, 0.0f);
        }

        public float Width
        {
            get
            {
                return (float)this._width;
            }
        }

        public float Height
        {
            get
            {
                return (float)this._height;
            }
        }
    }
}
