/*
 * Provides a sprite button for a computer screen. Update moves X toward DestX at a fixed speed,
 * works out hover from the global mouse position, and calls the screen's ButtonPressed only when a
 * left press starts over the button and is released over it. Draw picks the normal, hover or press
 * source rectangle from that state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
    /// <summary>
    /// A button on a computer screen, hit-tested against the mouse in world space. Setting DestX
    /// makes it slide there; a click reports to the screen's ButtonPressed.
    /// </summary>
    class CS_Button
    {
        /// <summary>
        /// Speed in pixels per second, about 5.3 pixels per frame at 60 fps.
        /// </summary>
        private const float SLIDE_SPEED = 320f;

        private ComputerScreen _screen;
        private Rectangle _bounds;
        private Rectangle _hoverBounds;
        private Rectangle _pressBounds;
        private bool _hovering;
        private bool _pressing;
        private float _destX;
        private bool _hasDest;

        /// <summary>
        /// Top-left corner in world coordinates. Only X slides; Y is set directly by the owner.
        /// </summary>
        public float X;
        public float Y;

        public CS_Button(ComputerScreen screen, Rectangle bounds, Rectangle hoverBounds, Rectangle pressBounds)
        {
            _screen = screen;
            _bounds = bounds;
            _hoverBounds = hoverBounds;
            _pressBounds = pressBounds;
        }

        public float DestX
        {
            get { return _destX; }
            set
            {
                // The first destination is taken at once, so a new button does not slide in.
                if (!_hasDest)
                {
                    X = value;
                    _hasDest = true;
                }
                _destX = value;
            }
        }

        /// <summary>
        /// The hit area uses the normal-state rectangle's size for all three looks.
        /// </summary>
        public int Width
        {
            get { return _bounds.Width; }
        }

        public int Height
        {
            get { return _bounds.Height; }
        }

        public bool IsAtPoint(Vector2 globalPoint)
        {
            // The right and bottom edges are excluded.
            return globalPoint.X >= X && globalPoint.X < X + Width && globalPoint.Y >= Y && globalPoint.Y < Y + Height;
        }

        public void Update(GameTime gameTime, Map map, bool inputEnabled)
        {
            if (_hasDest && X != _destX)
            {
                float move = (float)gameTime.ElapsedGameTime.TotalSeconds * SLIDE_SPEED;
                // For example, X 100, destination 200 and a 0.1 s frame give a step of 32, so X
                // becomes 132. Once the remaining gap is no larger than the step, X snaps to the
                // destination instead of overshooting.
                X = Math.Abs(_destX - X) <= move ? _destX : X + Math.Sign(_destX - X) * move;
            }

            _hovering = inputEnabled && IsAtPoint(GameInput.GetGlobalMousePosition());
            // Disabling input also clears a press in progress, so it cannot complete later.
            if (!inputEnabled)
            {
                _pressing = false;
                return;
            }
            if (_hovering && GameInput.LeftPressed())
            {
                _pressing = true;
            }
            // A release anywhere ends the press, so dragging off the button before releasing
            // cancels the click.
            if (GameInput.LeftReleased())
            {
                if (_pressing && _hovering)
                {
                    Audio.AudioHandler.PlaySoundFX("ui_click");
                    _screen.ButtonPressed(this);
                }
                _pressing = false;
            }
        }

        public void Draw(Texture2D texture, SpriteBatch spriteBatch)
        {
            // The pressed look takes priority over the hover look.
            Rectangle source = _pressing ? _pressBounds : (_hovering ? _hoverBounds : _bounds);
            // Drawn at whole pixels.
            spriteBatch.Draw(texture, new Vector2((int)X, (int)Y), source, Color.White);
        }
    }
}
