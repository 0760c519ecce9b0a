/*
 * Draws one clickable sprite button and tracks whether the mouse hovers over or presses it. Update
 * must run each frame before Draw or IsAtPoint. It turns the parent-relative position into the
 * screen position that both rely on, and reads the mouse to set the hover and press flags.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife.UI.Menus
{
    /// <summary>
    /// A button drawn from the HUD sprite sheet at a position local to its parent, with hover and
    /// press sprites and an optional centred label.
    /// </summary>
    internal class MenuButton
    {
        /// <summary>
        /// Source rectangles in the HUD texture for the normal, hover and pressed looks. The normal
        /// one also gives the button's size.
        /// </summary>
        private Rectangle _bounds;
        private Rectangle _hoverBounds;
        private Rectangle _pressBounds;
        private Vector2 _localPosition;
        private Vector2 _screenPosition;
        private string _label;
        private SpriteFontBase _font;
        private bool _hovering;
        private bool _pressing;

        public MenuButton(Rectangle bounds, Rectangle hoverBounds, Rectangle pressBounds, Vector2 localPosition)
        {
            _bounds = bounds;
            _hoverBounds = hoverBounds;
            _pressBounds = pressBounds;
            _localPosition = localPosition;
        }

        public void SetLabel(string label, SpriteFontBase font)
        {
            _label = label;
            _font = font;
        }

        public void SetLocalPosition(Vector2 localPosition)
        {
            _localPosition = localPosition;
        }

        public int Width
        {
            get { return _bounds.Width; }
        }

        public int Height
        {
            get { return _bounds.Height; }
        }

        public void Update(GameTime gameTime, Vector2 parentPosition)
        {
            // Recomputed every frame, so the button follows a moving parent.
            _screenPosition = parentPosition + _localPosition;
            MouseState mouse = Input.CurrentMouseState;
            _hovering = IsAtPoint(new Vector2(mouse.X, mouse.Y));
            _pressing = _hovering && mouse.LeftButton == ButtonState.Pressed;
        }

        public bool IsAtPoint(Vector2 screenPoint)
        {
            // Half-open test: a 100-pixel-wide button at x 10 covers x 10 to 109.
            return screenPoint.X >= _screenPosition.X && screenPoint.X < _screenPosition.X + _bounds.Width &&
                screenPoint.Y >= _screenPosition.Y && screenPoint.Y < _screenPosition.Y + _bounds.Height;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Pressed takes priority over hover, and hover over normal.
            Rectangle sprite = _pressing ? _pressBounds : (_hovering ? _hoverBounds : _bounds);
            spriteBatch.Draw(Graphics._hudTexture, _screenPosition, sprite, Color.White);
            if (_label != null && _font != null)
            {
                Vector2 size = _font.MeasureString(_label);
                // Centres the label in the button, truncated to whole pixels.
                Vector2 labelPos = _screenPosition + new Vector2((int)((_bounds.Width - size.X) / 2), (int)((_bounds.Height - size.Y) / 2));
                spriteBatch.DrawString(_font, _label, labelPos, _hovering ? Color.White : Color.Cyan);
            }
        }
    }
}
