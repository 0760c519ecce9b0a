/*
 * Shows a text box three quarters as wide as its screen, centred on it, with the close button in
 * its top-right corner. The text is wrapped once at construction, and Place recomputes the bounds
 * and the button's position on every Update, so both follow the screen if it moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
    /// <summary>
    /// A box of text over the middle of a computer screen, closed by its close button (the
    /// screen handles that press).
    /// </summary>
    class CS_InfoWindow
    {
        private ComputerScreen _screen;
        private string _wrappedText;
        private Rectangle _bounds;

        /// <summary>
        /// The owning screen receives this button's presses through ButtonPressed.
        /// </summary>
        public CS_Button _closeButton;

        public CS_InfoWindow(ComputerScreen screen, string text)
        {
            _screen = screen;
            int width = screen.Width * 3 / 4;
            // Null text becomes empty. For a 480-wide screen the window is 360 wide and the text
            // wraps at 328, leaving 16 pixels of padding on each side.
            _wrappedText = StringUtils.WrapText3(ContentHandler.SpriteFont, text ?? "", width - 32);
            _closeButton = new CS_Button(screen, ContentHandler.GetPioneerStationPrefabTextureBounds("close_button"),
                ContentHandler.GetPioneerStationPrefabTextureBounds("close_button_hover"), ContentHandler.GetPioneerStationPrefabTextureBounds("close_button_press"));
            Place();
        }

        private void Place()
        {
            int width = _screen.Width * 3 / 4;
            // For example, wrapped text 60 high and a button 24 high give 60 + 32 + 24 = 116.
            int height = (int)ContentHandler.SpriteFont.MeasureString(_wrappedText).Y + 32 + _closeButton.Height;
            // On a 480x320 screen at (0,0), that height gives bounds of (60,102,360,116).
            _bounds = new Rectangle(_screen.X + (_screen.Width - width) / 2, _screen.Y + (_screen.Height - height) / 2, width, height);
            // Set directly rather than through DestX, so the close button never slides.
            _closeButton.X = _bounds.Right - _closeButton.Width - 4;
            _closeButton.Y = _bounds.Y + 4;
        }

        public void Update(GameTime gameTime, Map map, bool inputEnabled)
        {
            // Placed before the button's update, so its hit test uses the current position.
            Place();
            _closeButton.Update(gameTime, map, inputEnabled);
        }

        public void Draw(Texture2D texture, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Graphics._whiteSquare, _bounds, Color.Black * 0.9f);
            // The text starts below the close button's row.
            Graphics.DrawString(spriteBatch, _wrappedText, new Vector2(_bounds.X + 16, _bounds.Y + 16 + _closeButton.Height), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFont));
            _closeButton.Draw(texture, spriteBatch);
        }
    }
}
