/*
 * Draws a label string at an integer screen position in one of three colours and hit-tests points
 * against the label's measured size.
 */
namespace SignsOfLife.Clickers
{
    using FontStashSharp;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class TextButton
    {
        public string ButtonLabel;

        private SpriteFontBase _font;

        private Color _color;

        private Color _hoverColor;

        private Color _pressColor;

        private Vector2 _labelSize;

        public int X;

        public int Y;

        public TextButton(string buttonLabel, SpriteFontBase font, Color color, Color hoverColor, Color pressColor) {

            this.ButtonLabel = buttonLabel;
            this._font = font;
            this._color = color;
            this._hoverColor = hoverColor;
            this._pressColor = pressColor;
            // The size is measured once with the constructor's font; IsAtPoint uses it even if
            // Draw is given another font.
            this._labelSize = this._font.MeasureString(buttonLabel);
        }

        public void Update(GameTime gameTime)
        { 

        }

        public void Draw(SpriteBatch spriteBatch, SpriteFontBase font, bool hovering, bool pressing) {

            // Pressing takes priority over hovering when choosing the colour.
            if (pressing)
            {
                spriteBatch.DrawString(font, ButtonLabel, new Vector2(X, Y), this._pressColor);
            }
            else if (hovering)
            {
                spriteBatch.DrawString(font, ButtonLabel, new Vector2(X, Y), this._hoverColor);
            }
            else {
                spriteBatch.DrawString(font, ButtonLabel, new Vector2(X, Y), this._color);
            }
        }

        public bool IsAtPoint(Vector2 point) {

            // The comparisons are strict, so a point exactly on an edge counts as outside.
            if (point.X > X && point.X < (X + _labelSize.X) && point.Y > Y && point.Y < (Y + _labelSize.Y))
            {
                return true;
            }

            return false;

        }
    }
}
