/*
 * Draws the scroll handle sprite at its local position plus the parent's position. The constructor
 * picks the texture and source rectangle through ContentHandler. The xeno flag selects the
 * artifact sheet and its marker and overrides big; without it, big chooses between the large and
 * small slider frames of the HUD sheet. Width and Height read the source rectangle, so ScrollBar's
 * travel limits depend on which frame was chosen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.UI
{
    class ScrollDragButton
    {
        Texture2D _texture;

        Texture2D _artifactTexture;

        Rectangle _spriteBounds;

        Vector2 _localPosition;

        static string _artifactSpriteSheetPath = "SpriteSheets/Gumps/xenite_artifactCompiled";
        static string _artifactSpriteSheetMapPath = "SpriteSheets/Gumps/xenite_artifactMap";

        bool _xeno;

        public ScrollDragButton(bool big, bool xeno)
        {
            _xeno = xeno;

            if (_xeno)
            {
                _texture = ContentHandler.GetTexture(_artifactSpriteSheetPath);
            }
            else
            {
                _texture = ContentHandler.GetTexture("SpriteSheets/hudSpriteSheet");
            }

            // Xeno is tested before big, so a xeno handle always uses the artifact marker whatever
            // big is.
            if (xeno)
            {
                _spriteBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "scrollBarMarkerXeno");
            }
            else if(big)
                _spriteBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/hudSpriteSheetMap", "bar_slider_big");
            else
                _spriteBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/hudSpriteSheetMap", "bar_slider");
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            // The handle is drawn at its native size with no tint, so the source rectangle alone
            // sets its on-screen size.
            spriteBatch.Draw(_texture,
                             new Vector2(parentPosition.X + LocalX, parentPosition.Y + LocalY),
                             _spriteBounds,
                             Color.White);
        }

        public Vector2 LocalPosition { get { return _localPosition; } set { _localPosition = value; } }
        public float LocalX { get { return _localPosition.X; } set { _localPosition.X = value; } }
        public float LocalY { get { return _localPosition.Y; } set { _localPosition.Y = value; } }
        /// <summary>
        /// These setters resize the source rectangle, which changes both the drawn region and the
        /// size ScrollBar uses for its limits.
        /// </summary>
        public int Width { get { return _spriteBounds.Width; } set { _spriteBounds.Width = value; } }
        public int Height { get { return _spriteBounds.Height; } set { _spriteBounds.Height = value; } }
    }
}
