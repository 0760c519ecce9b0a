/*
 * Holds one positioned string with its font and color, and draws it relative to a parent position,
 * optionally centered on either axis and with a one-pixel black drop shadow. The text size is
 * measured lazily: SetText and SetSpriteFont mark the cached size stale only when the value
 * actually changes, and the next GetWidth, GetHeight or Draw remeasures once.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.UI.Gumps
{
    class SimpleText
    {
        private string _text;
        /// <summary>
        /// Offset from the parent position given to Draw; when a centering flag is set, it marks
        /// the center on that axis instead of the top-left corner.
        /// </summary>
        public Vector2 Position;
        private SpriteFontBase _spriteFont;
        public Color TextColor;

        private bool _horizCentered;
        private bool _vertCentered;
        private bool _shadow;
        private bool _boldShadow;

        //Optimization stuff
        private bool _needsMeasuring = true;
        /// <summary>
        /// Cached MeasureString result, valid only while _needsMeasuring is false.
        /// </summary>
        private Vector2 _measuredSize = Vector2.Zero;

        /// <summary>
        /// Leaves the centering and shadow flags false.
        /// </summary>
        public SimpleText(string text, Vector2 position, SpriteFontBase spriteFont, Color textColor)
        {
            _text = text;
            Position = position;
            _spriteFont = spriteFont;
            TextColor = textColor;
        }

        public SimpleText(string text, Vector2 position, SpriteFontBase spriteFont, Color textColor, bool horizCentered = false, bool vertCentered = false, bool shadow = false, bool boldShadow = false)
        {
            _shadow = shadow;
            _boldShadow = boldShadow;
            _text = text;
            Position = position;
            _spriteFont = spriteFont;
            TextColor = textColor;
            _horizCentered = horizCentered;
            _vertCentered = vertCentered;
        }

        public string GetText()
        {
            return _text;
        }

        public void SetSpriteFont(SpriteFontBase spriteFont)
        {
            if (spriteFont != _spriteFont)
            {
                _spriteFont = spriteFont;
                _needsMeasuring = true;
            }
        }

        public void SetText(string text)
        {
            // String inequality compares content, so setting the same text again keeps the cached
            // size.
            if (_text != text)
            {
                _text = text;
                _needsMeasuring = true;
            }
        }

        public float GetWidth()
        {
            if (_needsMeasuring)
            {
                _measuredSize = _spriteFont.MeasureString(_text);
                _needsMeasuring = false;
            }
            return _measuredSize.X;
        }

        public float GetHeight()
        {
            if (_needsMeasuring)
            {
                _measuredSize = _spriteFont.MeasureString(_text);
                _needsMeasuring = false;
            }
            return _measuredSize.Y;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            if (_needsMeasuring)
            {
                _measuredSize = _spriteFont.MeasureString(_text);
                _needsMeasuring = false;
            }

            float x;
            if (_horizCentered)
            {
                // Example: Position.X 40, parent X 100 and measured width 30 give x = 125.
                x = parentPosition.X + Position.X - (_measuredSize.X / 2f);
            }
            else
            {
                x = parentPosition.X + Position.X;
            }

            float y;
            if (_vertCentered)
            {
                y = parentPosition.Y + Position.Y - (_measuredSize.Y / 2f);
            }
            else
            {
                y = parentPosition.Y + Position.Y;
            }

            if (_shadow)
            {
                // The shadow sits one pixel down and right in black, scaled by the text's alpha so
                // it fades with the text; alpha 128 gives roughly half-opacity black. Coordinates
                // are truncated to whole pixels.
                spriteBatch.DrawString(_spriteFont, _text, new Vector2((int)x + 1, (int)y + 1), Color.Black * (TextColor.A / 255f));
                if (_boldShadow)
                {
                    // The bold shadow adds copies offset only right and only down, filling the
                    // L-shaped gap next to the diagonal copy.
                    spriteBatch.DrawString(_spriteFont, _text, new Vector2((int)x + 1, (int)y), Color.Black * (TextColor.A / 255f));
                    spriteBatch.DrawString(_spriteFont, _text, new Vector2((int)x, (int)y + 1), Color.Black * (TextColor.A / 255f));
                }
            }
            // The main text is drawn last so it stays above every shadow copy.
            spriteBatch.DrawString(_spriteFont, _text, new Vector2((int)x, (int)y), TextColor);
        }
    }
}
