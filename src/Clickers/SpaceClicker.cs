using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Clickers;

namespace SignsOfLife.Clicker
{
    /// <summary>
    /// Host of the clicker mini-game: owns the current screen and the text it shows on a terminal
    /// in the world.
    /// </summary>
    internal class SpaceClicker
    {
        private ClickerState _curState;
        private string _displayString = "";

        public SpaceClicker()
        {
        }

        public SpriteFontBase GetFont()
        {
            return ContentHandler.SpriteFontSmall;
        }

        /// <summary>
        /// The display is a monospace grid; one cell is the size of a wide glyph.
        /// </summary>
        public Vector2 GetCharSize()
        {
            Vector2 size = GetFont().MeasureString("W");
            return new Vector2(size.X, GetFont().LineHeight);
        }

        public void SetDisplayString(string displayString)
        {
            _displayString = displayString;
        }

        public void Update(GameTime gameTime)
        {
            if (_curState == null && ContentHandler.SpriteFontSmall != null)
            {
                _curState = new ProjectState(this);
            }
            if (_curState != null)
            {
                _curState.Update(gameTime);
            }
        }

        public void UpdateDisplay(GameTime gameTime, Rectangle worldBounds, bool isHovering)
        {
            if (_curState != null)
            {
                _curState.UpdateDisplay(gameTime, worldBounds, isHovering);
            }
        }

        public void Draw(SpriteBatch spriteBatch, Rectangle worldBounds)
        {
            if (_curState == null)
            {
                return;
            }
            _curState.Draw(spriteBatch, worldBounds, GetFont());
            spriteBatch.DrawString(GetFont(), _displayString, new Vector2(worldBounds.X, worldBounds.Y), Color.Cyan);
        }
    }
}
