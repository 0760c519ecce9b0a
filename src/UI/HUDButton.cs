using Microsoft.Xna.Framework;

namespace SignsOfLife.UI
{
    
    /// <summary>
    /// Holds sprite-sheet rectangles for three button states plus two highlight alphas kept in 0..1
    /// by Update; drawing reads the public fields directly.
    /// </summary>
    class HUDButton
    {
		// Member variables.
		static private string _textureMapPath = "SpriteSheets/hudSpriteSheetMap";
		private Vector2 _position;
		public Rectangle _buttonBounds;
		public Rectangle _hoverBounds;
		public Rectangle _pressBounds;
        private string _label;
        public float _hoverAlpha;
        public float _activeAlpha;
        private bool _blinkForward;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="buttonTexturePath">The path to the button in the sprite sheet.</param>
        /// <param name="hoverTexturePath">The path to the hover button graphic in the sprite sheet.</param>
        /// <param name="pressTexturePath">The path to the pressed button graphic in the sprite sheet.</param>
        /// <param name="label">The label of the button. This is used as a filter for code events. For example "Artifact", "Map", etc.</param>
        public HUDButton( string buttonTexturePath, string hoverTexturePath, string pressTexturePath, string label )
        {
            // Convert texture paths to rectangles from compiled sprite sheet.
            _buttonBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, buttonTexturePath );
            _hoverBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, hoverTexturePath );
            _pressBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, pressTexturePath );

            // Store label.
            _label = label;

            // Only the "Artifact" label changes its bounds, so the label is matched exactly and
            // case-sensitively.
            if( _label == "Artifact" )
            {
                _buttonBounds.Width = 32;
                _buttonBounds.Height = 32;

                // Shifting X and Y by 8 after shrinking to 32x32 keeps the centre of a 48x48 cell;
                // for a 48x48 source at (0,0) the result is (8,8,32,32). Width and Height, and so
                // hit-testing, use the reduced size.
                _buttonBounds.X += 8;
                _buttonBounds.Y += 8;
            }
        }

        public void Update( GameTime gameTime, bool hover, bool active, bool blinking )
        {
            // While blinking, the shared blink value overrides the hover alpha and no fading runs,
            // so _activeAlpha stays where it was until blinking ends.
            if( blinking == true )
            {
                _hoverAlpha = NewHUD._blinkAlpha;

                return;
            }

            // Determine how to fade the highlight graphics.
            if( active == true )
            {
                // Fade in active highlight, fade out hover highlight.
                _activeAlpha += (float)( gameTime.ElapsedGameTime.TotalMilliseconds / 1000 ) * 32;
                // Clamping after each step keeps the alpha within 0..1 even after a long frame.
                if( _activeAlpha > 1 )
                {
                    _activeAlpha = 1;
                }

                _hoverAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 32;
                if (_hoverAlpha < 0)
                {
                    _hoverAlpha = 0;
                }
            }
            else
            {
                // Handle fade effect.
                if( hover == true )
                {
                    // Rate 8 per second gives a fade of about 1/8 s, or about 7.5 frames at 60
                    // fps.
                    _hoverAlpha += (float)( gameTime.ElapsedGameTime.TotalMilliseconds / 1000 ) * 8;
                    if( _hoverAlpha > 1 )
                    {
                        _hoverAlpha = 1;
                    }
                }
                else
                {
                    _hoverAlpha -= (float)( gameTime.ElapsedGameTime.TotalMilliseconds / 1000 ) * 8;
                    if( _hoverAlpha < 0 )
                    {
                        _hoverAlpha = 0;
                    }
                }

                // When not active the active highlight always fades at the slower hover rate,
                // whether or not the pointer is over the button.
                _activeAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 8;
                if (_activeAlpha < 0)
                {
                    _activeAlpha = 0;
                }
            }
        }

        /// <summary>
        /// Gets and sets the label.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Check to see if point is within the button.
        /// </summary>
        /// <param name="screenX">The coordinate of the point in screen space.</param>
        /// <param name="screenY">The coordinate of the point in screen space.</param>
        /// <returns>True if the point is inside the bounds of the button, false otherwise.</returns>
        public bool IsAtPoint( float screenX, float screenY )
        {
            // Strict comparisons exclude the edges, so a point exactly on the left or top
            // coordinate is not a hit; a zero-size button never hits.
            if( screenX > this.Position.X &&
                screenX < this.Position.X + this.Width &&
                screenY > this.Position.Y &&
                screenY < this.Position.Y + this.Height )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets and sets the sprite bounds.
        /// </summary>
        public Rectangle SpriteBounds
        {
            get { return _buttonBounds; }
            set { _buttonBounds = value; }
        }

        /// <summary>
        /// Gets and sets the position.
        /// </summary>
        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Gets and sets the x position.
        /// </summary>
        public float X
        {
            get { return _position.X; }
            set { _position.X = value; }
        }

        /// <summary>
        /// Gets and sets the y position.
        /// </summary>
        public float Y
        {
            get { return _position.Y; }
            set { _position.Y = value; }
        }

        /// <summary>
        /// Gets the width of the button.
        /// </summary>
        public int Width
        {
            get { return _buttonBounds.Width; }
        }

        /// <summary>
        /// Gets the height of the button.
        /// </summary>
        public int Height
        {
            get { return _buttonBounds.Height; }
        }
    }
}
