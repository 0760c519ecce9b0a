using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.UI.Gumps;
using SignsOfLife.UI.Menus;
using Steamworks;
using SignsOfLife.UI.MenuControls;

namespace SignsOfLife.UI
{
    /// <summary>
    /// Scrollable, scissor-clipped column of panels with up and down buttons and a drag bar.
    /// Offsets are zero or negative: 0 shows the first panel, and _maxTopPosY is the lowest allowed
    /// value.
    /// </summary>
    class PanelBox
    {

        private Vector2 _localPosition;

        private ScrollButton _scrollUpButton;
        private ScrollButton _scrollDownButton;
        private ScrollButton _buttonDown;
        private ChatLine _selectedChatLine;

        public Rectangle _textBounds;

        protected int _curTopPosY;
        protected float _startTextTopPosY;
        protected float _totalHeight;
        private float _minTopPosY;
        private float _maxTopPosY;
        private float _scrollPercent;
        /// <summary>
        /// Hold-to-scroll speed in pixels per second, scaled by frame time so it does not depend on
        /// frame rate.
        /// </summary>
        private float _scrollSpeedPerSecond = 240;

        /// <summary>
        /// Panels stack top to bottom in list order, each followed by _buffer pixels of gap.
        /// </summary>
        public List<Panel> _panels = new List<Panel>();
        public int _buffer = 5;

        private RasterizerState _rasterizerState;
        private ScrollBar _scrollBar;

        public int PanelWidth;
        public int PanelHeight;

        public PanelBox(Rectangle textBounds, Rectangle scrollUpButtonBounds, Rectangle scrollDownButtonBounds, Rectangle scrollBarBounds, Rectangle scrollBounds, bool big = false)
        {
            _textBounds = textBounds;

            // Runs with no panels yet, so _totalHeight starts at 0 and _maxTopPosY equals the text
            // height.
            DetermineValues();

            _scrollUpButton = new ScrollButton(scrollUpButtonBounds);
            _scrollDownButton = new ScrollButton(scrollDownButtonBounds);

            _rasterizerState = new RasterizerState();
            // Scissor testing must be on in this state, or the scissor rectangle set in Draw would
            // not clip anything.
            _rasterizerState.ScissorTestEnable = true;

            _scrollBar = new ScrollBar(scrollBarBounds, scrollBounds, big, false);
        }

        /// <summary>
        /// Panel updates come first; scroll clamping follows, and draw positions are then computed
        /// from the clamped offset.
        /// </summary>
        public void Update(GameTime gameTime, float localMouseX, float localMouseY, Vector2 parentPosition)
        {
            foreach (Panel panel in _panels)
            {
                panel.Update(gameTime, localMouseX, localMouseY, parentPosition);
            }

            // The offset can never be positive, because that would leave empty space above the
            // first panel.
            if (_startTextTopPosY > 0)
            {
                _startTextTopPosY = 0;
            }

            // The held button only scrolls while the mouse stays over it, so sliding off pauses
            // scrolling without releasing the button.
            if (_buttonDown != null && IsWithinBounds(localMouseX, localMouseY, _buttonDown._bounds))
            {
                if (_buttonDown == _scrollUpButton)
                {
                    //Scrolling up
                    float change = (((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * _scrollSpeedPerSecond);
                    _startTextTopPosY += change;
                    if (_startTextTopPosY > _minTopPosY)
                    {
                        _startTextTopPosY = _minTopPosY;
                    }
                    // With _minTopPosY at 0, this is true only when _maxTopPosY is positive, which
                    // means the content is shorter than the view.
                    if ((_maxTopPosY - _minTopPosY) > _minTopPosY) //Text fits in the textbox, so it is not scrollable
                    {
                        _startTextTopPosY = _minTopPosY;
                    }
                }
                else if (_buttonDown == _scrollDownButton)
                {
                    //Scrolling down
                    float change = (((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * _scrollSpeedPerSecond);
                    _startTextTopPosY -= change;
                    if (_startTextTopPosY < _maxTopPosY)
                    {
                        _startTextTopPosY = _maxTopPosY;
                    }
                    if ((_maxTopPosY - _minTopPosY) > _minTopPosY) //Text fits in the textbox, so it is not scrollable
                    {
                        _startTextTopPosY = _minTopPosY;
                    }
                }
            }

            // While dragging, the bar sets the offset. Otherwise the offset sets the bar, so the
            // two never fight.
            if (_scrollBar.Dragging)
            {
                _scrollBar.Drag(localMouseX, localMouseY);
                _scrollPercent = _scrollBar.ScrollPercent;
                float worldScrollHeight = (_maxTopPosY - _minTopPosY);
                // The percent times a negative range gives a negative offset. For example, 0.5 *
                // -300 = -150.
                _startTextTopPosY = _scrollPercent * worldScrollHeight;
                if ((_maxTopPosY - _minTopPosY) > _minTopPosY) //Text fits in the textbox, so it is not scrollable
                {
                    _startTextTopPosY = _minTopPosY;
                }
            }
            else
            {
                // Divides by zero when the content exactly fills the view (_maxTopPosY is 0),
                // which yields NaN. The height check below still resets the offset to 0.
                _scrollPercent = (float)_startTextTopPosY / _maxTopPosY;
                _scrollBar.Update(_scrollPercent);
            }

            // Content that fits always rests at the top, whatever the buttons or the drag did.
            if (_totalHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
            }

            //Set each chat panel position
            int startPosY = (int)_startTextTopPosY;
            foreach (Panel panel in _panels)
            {
                // Only panels that overlap the visible band get a new DrawPosition. The others
                // keep their last one, and Draw skips them using the same test.
                if (startPosY + panel.Height > _curTopPosY && startPosY < _curTopPosY + _textBounds.Height)
                {
                    panel.DrawPosition = new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + startPosY);
                }

                // The running Y advances for every panel, visible or not, so the panels after it
                // stay in place.
                startPosY = (int)(startPosY + panel.Height + _buffer);
            }
        }

        /// <summary>
        /// Adding to the offset moves the content down, toward the top of the list.
        /// </summary>
        public void ScrollUp(int amount=5)
        {
            _startTextTopPosY += amount;
            if (_startTextTopPosY > 0)
            {
                _startTextTopPosY = 0;
            }
        }

        public void ScrollDown(int amount = 5)
        {
            if (_totalHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
                return;
            }

            _startTextTopPosY -= amount;
            // The lowest allowed offset puts the bottom of the content at the bottom of the view.
            // For example, 500 of content in a 200 view gives -300.
            if (_startTextTopPosY < -_totalHeight + _textBounds.Height)
            {
                _startTextTopPosY = -_totalHeight + _textBounds.Height;
            }
        }

        /// <summary>
        /// Opens and closes its own SpriteBatch, so it must be called outside any active Begin/End
        /// pair.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            // Store Previous Scissor
            Rectangle oldScissor = spriteBatch.GraphicsDevice.ScissorRectangle;

            // Calculate Scissor for Chat Region
            Rectangle newScissor = new Rectangle(
                (int)(parentPosition.X + _textBounds.X),
                (int)(parentPosition.Y + _textBounds.Y),
                _textBounds.Width,
                _textBounds.Height
            );

            // Intersect with Old Scissor
            Rectangle finalScissor = Rectangle.Intersect(newScissor, oldScissor);

            // If scissor is valid, draw chat
            if (finalScissor.Width > 0 && finalScissor.Height > 0)
            {
                // The rasterizer state passed here enables scissor testing. The rectangle is set
                // after Begin, and it applies because Deferred sorting submits at End.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, _rasterizerState, null);

                // Apply Scissor RECTANGLE
                newScissor = finalScissor;
                spriteBatch.GraphicsDevice.ScissorRectangle = newScissor;

                //Draw chat text
                int startPosY = (int)_startTextTopPosY;
                foreach (Panel panel in _panels)
                {
                    if (startPosY + panel.Height > _curTopPosY && startPosY < _curTopPosY + _textBounds.Height)
                    {
                        panel.Draw(spriteBatch, panel.DrawPosition, Color.Cyan, LocalX, LocalY);
                    }

                    startPosY = (int)(startPosY + panel.Height + _buffer);
                }

                spriteBatch.End();

                // Restore Old Scissor BEFORE scrollbar
                spriteBatch.GraphicsDevice.ScissorRectangle = oldScissor;

                spriteBatch.Begin();
                _scrollBar.Draw(spriteBatch, parentPosition);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Bounds checks are strict, so a click exactly on an edge misses. Each button calls the
        /// scroll method its field name suggests.
        /// </summary>
        public void Pressed(float localX, float localY)
        {
            if (localX > _scrollUpButton._bounds.X && localX < _scrollUpButton._bounds.X + _scrollUpButton._bounds.Width
            && localY > _scrollUpButton._bounds.Y && localY < _scrollUpButton._bounds.Y + _scrollUpButton._bounds.Height)
            {
                //Scroll up button pressed
                ScrollUp();
            }

            if (localX > _scrollDownButton._bounds.X && localX < _scrollDownButton._bounds.X + _scrollDownButton._bounds.Width
            && localY > _scrollDownButton._bounds.Y && localY < _scrollDownButton._bounds.Y + _scrollDownButton._bounds.Height)
            {
                //Scroll down button pressed
                ScrollDown();
            }
        }

        /// <summary>
        /// localX and localY are relative to the <see cref="PanelBox"/>. If you need to have it relative to the <see cref="Gump"/>, just add <see cref="LocalX"/> and <see cref="LocalY"/>;
        /// </summary>
        /// <param name="localX">X coordinate to check, relative to the <see cref="PanelBox"/></param>
        /// <param name="localY">Y coordinate to check, relative to the <see cref="PanelBox"/></param>
        public void MouseMove(float localX, float localY)
        {

        }
        /// <summary>
        /// localX and localY are relative to the <see cref="PanelBox"/>. If you need to have it relative to the <see cref="Gump"/>, just add <see cref="LocalX"/> and <see cref="LocalY"/>;
        /// </summary>
        /// <param name="localX">X coordinate to check, relative to the <see cref="PanelBox"/></param>
        /// <param name="localY">Y coordinate to check, relative to the <see cref="PanelBox"/></param>
        public void MousePressed(float localX, float localY)
        {
            // Buttons are checked before the scroll bar, so where they overlap the button wins.
            if (IsWithinBounds(localX, localY, _scrollUpButton._bounds))
            {
                _buttonDown = _scrollUpButton;
            }
            else if (IsWithinBounds(localX, localY, _scrollDownButton._bounds))
            {
                _buttonDown = _scrollDownButton;
            }
            else if (IsWithinBounds(localX, localY, _scrollBar.Bounds))
            {
                _scrollBar.MouseDown(localX, localY);
            }
        }

        /// <summary>
        /// Releases both the held button and any drag. Callers should invoke this on every mouse
        /// up, or scrolling keeps going.
        /// </summary>
        public void MouseReleased()
        {
            _buttonDown = null;
            _scrollBar.MouseUp();
        }


        /// <summary>
        /// Recomputes the content height and scroll range. Call it after any change to _panels or
        /// to panel heights.
        /// </summary>
        public virtual void DetermineValues()
        {
            _totalHeight = 0;

            foreach (Panel panel in _panels)
            {
                _totalHeight += panel.Height;
                // A trailing buffer follows the last panel too. For example, two 40-pixel panels
                // with a buffer of 5 give 90.
                _totalHeight += _buffer;
            }

            _minTopPosY = 0;
            _maxTopPosY = -_totalHeight + _textBounds.Height;
            _scrollPercent = (float)_curTopPosY / (float)(_maxTopPosY);

            if (_totalHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
            }

            // If shrinking content has left a gap below the last panel, the offset is pulled up so
            // the bottom fills the view again.
            if ((_startTextTopPosY + _totalHeight) < _textBounds.Height)
            {
                _startTextTopPosY = -_totalHeight + _textBounds.Height;
            }
        }

        /// <summary>
        /// Panels take the current PanelWidth and PanelHeight, so those must be set before adding.
        /// </summary>
        public virtual void AddPanel(string friendName, SpriteFontBase spriteFont, Texture2D avatarImage, string versionString, CSteamID steamID)
        {
            Panel panel = new MultiplayerJoinPanel(spriteFont, friendName, PanelWidth, PanelHeight, avatarImage, versionString, steamID);
            _panels.Add(panel);

            DetermineValues();
        }

        public virtual void AddPanel(Modding.ModInfo modInfo, SpriteFontBase spriteFont, bool isSimple = false)
        {
            Panel panel = new ModPanel(this, spriteFont, PanelWidth, PanelHeight, modInfo, isSimple);
            _panels.Add(panel);

            DetermineValues();
        }

        public virtual void AddPanel(Modding.WorkshopCandidateInfo candidateInfo, SpriteFontBase spriteFont)
        {
            Panel panel = new WorkshopEditCandidatePanel(this, spriteFont, PanelWidth, PanelHeight, candidateInfo);
            _panels.Add(panel);

            DetermineValues();
        }

        public void AddNewModPanel(Modding.WorkshopCandidateInfo candidateInfo, SpriteFontBase spriteFont)
        {
            Panel panel = new WorkshopNewCandidatePanel(this, spriteFont, PanelWidth, PanelHeight, candidateInfo);
            _panels.Add(panel);

            DetermineValues();
        }

        public virtual void AddPanel(SpriteFontBase spriteFont, string label, Menus.OptionBox optionBox)
        {
            Panel panel = new SettingPanel(spriteFont, PanelWidth, PanelHeight, label, optionBox);
            _panels.Add(panel);

            DetermineValues();
        }

        private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears out all the <see cref="Panel"/>s in this <see cref="PanelBox"/>.
        /// </summary>
        public void Clear()
        {
            _panels.Clear();
        }

        /// <summary>
        /// Returns True if a scrollbar element is at the given point.
        /// localMouseX and localMouseY are relative to the <see cref="PanelBox"/>.
        /// </summary>
        public bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (IsWithinBounds(localMouseX, localMouseY, _scrollUpButton._bounds))
            {
                return true;
            }

            if (IsWithinBounds(localMouseX, localMouseY, _scrollDownButton._bounds))
            {
                return true;
            }

            if (IsWithinBounds(localMouseX, localMouseY, _scrollBar.Bounds))
            {
                return true;
            }

            return false;
        }

        #region Getters and Setters

        /// <summary>
        /// Get and set the position of the <see cref="PanelBox"/>, relative to the <see cref="Gump"/>.
        /// </summary>
        public Vector2 LocalPosition
        { get => _localPosition; set => _localPosition = value; }

        /// <summary>
        /// Get and set the x position of the <see cref="PanelBox"/>, relative to the <see cref="Gump"/>.
        /// </summary>
        public float LocalX
        { get => _localPosition.X; set => _localPosition.X = value; }

        /// <summary>
        /// Get and set the y position of the <see cref="PanelBox"/>, relative to the <see cref="Gump"/>.
        /// </summary>
        public float LocalY
        { get => _localPosition.Y; set => _localPosition.Y = value; }

        /// <summary>
        /// Gets or sets the selected <see cref="ChatLine"/>.
        /// </summary>
        public ChatLine SelectedChatLine { get => _selectedChatLine; set => _selectedChatLine = value; }

        public List<Panel> Panels { get => _panels; set => _panels = value; }

        #endregion
    }
}
