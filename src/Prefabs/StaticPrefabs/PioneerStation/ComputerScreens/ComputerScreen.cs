/*
 * Serves as the base of the station computer screens. The constructor loads the shared sprite
 * sheet and the arrow rectangles that subclasses build buttons from, then places the title; Update
 * places the title again so it follows X, Y and Title. Draw here paints only the panel, leaving
 * subclasses to draw their contents and call DrawInfoWindow. There is one info window slot, and
 * subclasses must handle clicks in ButtonPressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
    /// <summary>
    /// A screen of a Pioneer-station computer, drawn in the world at its X and Y: a dark panel
    /// with a title, buttons (CS_Button) that report presses back to it, and at most one info
    /// window on top.
    /// </summary>
    abstract class ComputerScreen
    {
        /// <summary>
        /// This sheet is also handed to the info window, so its close button art comes from it.
        /// </summary>
        protected static string _texturePath = "SpriteSheets/pioneerStationPrefabSpriteSheet";

        public string Title;
        public int X;
        public int Y;
        /// <summary>
        /// These defaults also size CS_InfoWindow, which takes three quarters of Width.
        /// </summary>
        public int Width = 480;
        public int Height = 320;

        /// <summary>
        /// Inset of the title from the panel's top-left corner.
        /// </summary>
        protected int _buffer = 8;
        protected Texture2D _texture;
        protected Rectangle _titleBounds;
        /// <summary>
        /// Normal, hover and press looks of the left and right arrows, kept for subclasses.
        /// </summary>
        protected Rectangle _arrowLeftBounds, _arrowLeftHoverBounds, _arrowLeftPressBounds;
        protected Rectangle _arrowRightBounds, _arrowRightHoverBounds, _arrowRightPressBounds;
        /// <summary>
        /// Null while no window is shown.
        /// </summary>
        protected CS_InfoWindow _infoWindow;

        public ComputerScreen(string title, int x, int y)
        {
            Title = title;
            X = x;
            Y = y;
            _texture = ContentHandler.GetTexture(_texturePath);
            _arrowLeftBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("arrow_left");
            _arrowLeftHoverBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("arrow_left_hover");
            _arrowLeftPressBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("arrow_left_press");
            _arrowRightBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("arrow_right");
            _arrowRightHoverBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("arrow_right_hover");
            _arrowRightPressBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("arrow_right_press");
            PlaceTitle();
        }

        public Rectangle TitleBounds
        {
            get { return _titleBounds; }
        }

        private void PlaceTitle()
        {
            Vector2 size = ContentHandler.SpriteFontLarge.MeasureString(Title);
            // A screen at (100,50) puts the title at (108,58), sized to the text as measured in
            // the large font.
            _titleBounds = new Rectangle(X + _buffer, Y + _buffer, (int)size.X, (int)size.Y);
        }

        public virtual void Update(GameTime gameTime, Map map, bool inputEnabled)
        {
            // The title is measured again each frame, so a changed Title or a moved screen takes
            // effect.
            PlaceTitle();
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // A very dark colour at 90% opacity.
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(X, Y, Width, Height), new Color(0, 12, 16) * 0.9f);
        }

        /// <summary>
        /// Called by a button of this screen when it is clicked.
        /// </summary>
        public abstract void ButtonPressed(CS_Button button);

        public void AddInfoWindow(CS_InfoWindow infoWindow)
        {
            // Replaces any earlier window; passing null hides it.
            _infoWindow = infoWindow;
        }

        protected void DrawInfoWindow(SpriteBatch spriteBatch)
        {
            if (_infoWindow != null)
            {
                _infoWindow.Draw(_texture, spriteBatch);
            }
        }

        /// <summary>
        /// A one-pixel outline marking the selection.
        /// </summary>
        protected void DrawSelectedBox(SpriteBatch spriteBatch, int x, int y, int width, int height)
        {
            Color color = Color.Cyan;
            // All four lines lie inside the given rectangle. For (10,10,20,5), the top row is at y
            // 10, the bottom row at y 14, the left column at x 10 and the right column at x 29.
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x, y, width, 1), color);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x, y + height - 1, width, 1), color);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x, y, 1, height), color);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x + width - 1, y, 1, height), color);
        }
    }
}
