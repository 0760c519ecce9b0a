/*
 * Shows a vertical list of SpellPanels inside a clipped text area and scrolls it with up and down
 * buttons and a ScrollBar. _startTextTopPosY is the list's vertical offset: 0 shows the top, and
 * the offset goes negative down to _maxTopPosY, which is the text height minus the content height.
 * DetermineValues recomputes the heights and limits and must run after the panel list changes, as
 * AddPanel does. Update passes input to each panel, applies held-button scrolling or bar dragging,
 * and keeps the bar in step with the offset. Draw opens its own SpriteBatch pass with a scissor
 * rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.UI
{
    class SpellPanelBox
    {
        public List<SpellPanel> _panels = new List<SpellPanel>();

        /// <summary>
        /// This gap is added after every panel, both in the height total and in Draw's layout, so
        /// the two stay in agreement.
        /// </summary>
        protected int _buffer = 5;
        /// <summary>
        /// Every panel made by AddPanel is 110 by 28.
        /// </summary>
        private int _panelWidth = 110;

        private int _panelHeight = 28;

        Vector2 _localPosition;

        ScrollButton _scrollUpButton;

        ScrollButton _scrollDownButton;

        /// <summary>
        /// This holds the scroll button held since MousePressed; MouseReleased clears it.
        /// </summary>
        ScrollButton _buttonDown;

        ChatLine _selectedChatLine;

        protected Rectangle _textBounds;

        /// <summary>
        /// This is the top of the visible band in Draw's visibility test; DetermineValues also
        /// divides it by the limit.
        /// </summary>
        protected int _curTopPosY;

        /// <summary>
        /// This is the list's offset in pixels: 0 shows the top, and more negative values show
        /// content further down.
        /// </summary>
        protected float _startTextTopPosY;

        protected float _totalHeight;

        private float _minTopPosY;

        /// <summary>
        /// This is the text height minus the content height. Five 28-high panels with 5-pixel gaps
        /// total 165, so a 100-high area gives -65.
        /// </summary>
        private float _maxTopPosY;

        private float _scrollPercent;

        private RasterizerState _rasterizerState;

        private ScrollBar _scrollBar;

        private bool _scrollUpHover;
        private bool _scrollDownHover;

        /// <summary>
        /// At 240 pixels per second, a 16.7 ms frame moves the list about 4 pixels.
        /// </summary>
        float _scrollSpeedPerSecond = 240;

        public SpellPanelBox(Rectangle textBounds, Rectangle scrollUpButtonBounds, Rectangle scrollDownButtonBounds, Rectangle scrollBarBounds, Rectangle scrollBounds) {
            _textBounds = textBounds;

            // This runs while the list is still empty, so the content height is 0 and the limit
            // equals the text height.
            DetermineValues();

            _scrollUpButton = new ScrollButton(scrollUpButtonBounds);

            _scrollDownButton = new ScrollButton(scrollDownButtonBounds);

            _rasterizerState = new RasterizerState { ScissorTestEnable = true };

            // The bar uses the small handle frame and the artifact sprite sheet.
            _scrollBar = new ScrollBar(scrollBarBounds, scrollBounds, false, true);
        }

        public void Update(GameTime gameTime, float localX, float localY, UIElement artifactGump)
        {
            // Panels are updated before any scrolling this frame, so their hit tests use last
            // frame's drawn positions.
            foreach (var panel in _panels)
            {
                panel.Update(gameTime, localX, localY, artifactGump);
            }

            _scrollUpHover = false;
            _scrollDownHover = false;

            if (IsWithinBounds(localX, localY, _scrollUpButton._bounds))
            {
                _scrollUpHover = true;
            }

            if (IsWithinBounds(localX, localY, _scrollDownButton._bounds))
            {
                _scrollDownHover = true;
            }

            if (_startTextTopPosY > 0)
            {
                _startTextTopPosY = 0;
            }

            // Holding a button scrolls only while the pointer stays over that same button.
            if (_buttonDown != null && IsWithinBounds(localX, localY, _buttonDown._bounds))
            {
                if (_buttonDown == _scrollUpButton)
                {
                    // The elapsed milliseconds are turned into seconds and scaled by the speed, so
                    // the scroll rate does not depend on the frame rate.
                    var f = ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * _scrollSpeedPerSecond;

                    _startTextTopPosY += f;

                    if (_startTextTopPosY > _minTopPosY)
                    {
                        _startTextTopPosY = _minTopPosY;
                    }

                    // Because _minTopPosY is 0, this means the limit is positive, which is true
                    // when the content is shorter than the text area. For example, 66 pixels of
                    // content in a 100-high area gives 34 > 0, so the offset snaps back to the
                    // top.
                    if (_maxTopPosY - _minTopPosY > _minTopPosY)
                    {
                        _startTextTopPosY = _minTopPosY;
                    }
                }
                else if (_buttonDown == _scrollDownButton)
                {
                    var f = ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * _scrollSpeedPerSecond;

                    // Scrolling down makes the offset more negative, moving the list up toward the
                    // _maxTopPosY limit.
                    _startTextTopPosY -= f;

                    if (_startTextTopPosY < _maxTopPosY)
                    {
                        _startTextTopPosY = _maxTopPosY;
                    }

                    if (_maxTopPosY - _minTopPosY > _minTopPosY)
                    {
                        _startTextTopPosY = _minTopPosY;
                    }
                }
            }

            if (_scrollBar.Dragging)
            {
                _scrollBar.Drag(localX, localY);
                _scrollPercent = _scrollBar.ScrollPercent;

                float total = _maxTopPosY - _minTopPosY;

                // The range runs from 0 to the negative limit, so the offset scales with it. With
                // a limit of -200 and a fraction of 0.25, the offset is -50.
                _startTextTopPosY = _scrollPercent * total;

                if (_maxTopPosY - _minTopPosY > _minTopPosY)
                {
                    _startTextTopPosY = _minTopPosY;
                }
            }
            else
            {
                // This is the reverse of the drag mapping: an offset of -50 with a limit of -200
                // gives 0.25, which repositions the handle.
                _scrollPercent = (float)_startTextTopPosY / (float)_maxTopPosY ;

                _scrollBar.Update(_scrollPercent);
            }

            // When the content fits, every scroll path above is overridden and the list stays at
            // the top.
            if (_totalHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
            }
        }

        /// <summary>
        /// This steps 5 pixels toward the top and stops at 0.
        /// </summary>
        public void ScrollUp()
        {
            _startTextTopPosY += 5;

            if (_startTextTopPosY > 0)
            {
                _startTextTopPosY = 0;
            }
        }

        public void ScrollDown()
        {
            if (_totalHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;

                return;
            }

            _startTextTopPosY -= 5;
            
            // -_totalHeight + _textBounds.Height is the same lower limit that DetermineValues
            // stores in _maxTopPosY.
            if (_startTextTopPosY < -_totalHeight + _textBounds.Height)
            {
                _startTextTopPosY = -_totalHeight + _textBounds.Height;
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            // Begin is called here, so the caller's batch must already be ended; SpriteBatch does
            // not allow a second Begin before End. Immediate mode lets the scissor rectangle set
            // below take effect for the draws that follow.
            spriteBatch.Begin(SpriteSortMode.Immediate,
                              BlendState.AlphaBlend,
                              null,
                              null,
                              _rasterizerState);

            // The enclosing clip is saved so the text area can be narrowed to it and then
            // restored.
            Rectangle currentClippingRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;

            float temporaryClippingRectangleX = parentPosition.X + _textBounds.X;
            float temporaryClippingRectangleY = parentPosition.Y + _textBounds.Y;
            float temporaryClippingRectangleWidth = _textBounds.Width;
            float temporaryClippingRectangleHeight = _textBounds.Height;

            Rectangle finalClippingRectangle = new Rectangle((int)temporaryClippingRectangleX, (int)temporaryClippingRectangleY, (int)temporaryClippingRectangleWidth, (int)temporaryClippingRectangleHeight);

            // This trims the bottom to the enclosing clip. With the area at Y 50 and 100 high, and
            // a clip at Y 0 and 120 high, the bottoms are 150 and 120, so the height becomes 70.
            if (finalClippingRectangle.Y + finalClippingRectangle.Height > currentClippingRectangle.Y + currentClippingRectangle.Height)
            {
                var f = (finalClippingRectangle.Y + finalClippingRectangle.Height) - (currentClippingRectangle.Y + currentClippingRectangle.Height);

                finalClippingRectangle.Height = finalClippingRectangle.Height - f;
            }

            // This moves the top down to the enclosing clip. With the area at Y 30 and 100 high,
            // and a clip starting at 40, the rectangle becomes Y 40 and 90 high, worked out from
            // the untrimmed height.
            if (finalClippingRectangle.Y < currentClippingRectangle.Y) {
                var f = currentClippingRectangle.Y - finalClippingRectangle.Y;

                finalClippingRectangle.Y = currentClippingRectangle.Y;

                finalClippingRectangle.Height = (int)temporaryClippingRectangleHeight - f;
            }

            // When the area lies wholly outside the clip, the height becomes 0, which draws
            // nothing rather than giving a negative scissor height.
            if (finalClippingRectangle.Height < 0)
            {
                finalClippingRectangle.Height = 0;
            }

            // This keeps the rectangle above the screen's bottom edge. A bottom of 730 on a
            // 720-high screen gives f = 10 and removes 11 pixels.
            if (finalClippingRectangle.Y + finalClippingRectangle.Height > SpaceGame.SCREEN_HEIGHT)
            {
                var f = (finalClippingRectangle.Y + finalClippingRectangle.Height) - SpaceGame.SCREEN_HEIGHT;

                finalClippingRectangle.Height -= f + 1;
            }

            spriteBatch.GraphicsDevice.ScissorRectangle = finalClippingRectangle;

            // The offset is truncated so panels land on whole pixels.
            float newTopPosY = (int)_startTextTopPosY;

            foreach (var cLine in _panels)
            {
                // A panel is drawn only if it overlaps the visible band. A 28-high panel at -20 is
                // drawn because -20 + 28 > 0, and the scissor cuts off its top.
                if (newTopPosY + cLine.Height > _curTopPosY && newTopPosY < _curTopPosY + _textBounds.Height)
                {
                    cLine.Draw(spriteBatch, new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + newTopPosY), Color.Cyan, LocalX, LocalY);
                }

                newTopPosY += cLine.Height + _buffer; // Gap of 5
            }

            // The clip is restored before the bar is drawn, so the bar is not cut to the text
            // area.
            spriteBatch.GraphicsDevice.ScissorRectangle = currentClippingRectangle;


            _scrollBar.Draw(spriteBatch, parentPosition);

            spriteBatch.End();
        }

        /// <summary>
        /// The up button calls ScrollUp and the down button calls ScrollDown. Edges are exclusive.
        /// </summary>
        public void Pressed(float localX, float localY)
        {
            if (localX > _scrollUpButton._bounds.X && localX < _scrollUpButton._bounds.X + _scrollUpButton._bounds.Width
                            && localY > _scrollUpButton._bounds.Y && localY < _scrollUpButton._bounds.Y + _scrollUpButton._bounds.Height)
            {
                ScrollUp();
            }


            if (localX > _scrollDownButton._bounds.X && localX < _scrollDownButton._bounds.X + _scrollDownButton._bounds.Width
                            && localY > _scrollDownButton._bounds.Y && localY < _scrollDownButton._bounds.Y + _scrollDownButton._bounds.Height)
            {
                ScrollDown();
            }

        }

        public void MouseMove(float localX, float localY)
        {

        }

        /// <summary>
        /// Only the first match counts, in the order up, down, bar. Within the bar, a drag starts
        /// only if the press lands on its handle.
        /// </summary>
        public void MousePressed(float localX, float localY)
        {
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
        /// Releasing always ends both a held-button scroll and any drag of the bar.
        /// </summary>
        public void MouseReleased()
        {
            _buttonDown = null;

            _scrollBar.MouseUp();
        }

        /// <summary>
        /// This sums each panel's height plus the gap, then sets the limits and pulls the offset
        /// back into range. Callers must run it after changing _panels; Clear does not.
        /// </summary>
        public virtual void DetermineValues()
        {
            _totalHeight = 0;

            foreach (var panel in _panels)
            {
                _totalHeight += panel.Height;
                _totalHeight += _buffer;
            }

            _minTopPosY = 0;

            // For four 28-high panels with 5-pixel gaps (132 in total) in a 100-high area, the
            // limit is -32.
            _maxTopPosY = (-_totalHeight) + _textBounds.Height;

            _scrollPercent = _curTopPosY / _maxTopPosY;

            if (_totalHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
            }

            // This removes empty space under the last panel. With an offset of -50, a total of 132
            // and a height of 100, 82 < 100, so the offset becomes -32.
            if (_startTextTopPosY + _totalHeight < _textBounds.Height)
            {
                _startTextTopPosY = (-_totalHeight) + _textBounds.Height;
            }
        }

        public virtual void AddPanel(Spell spell, GUMP_XeniteArtifact artifact)
        {
            var panel = new SpellPanel(spell, _panelWidth, _panelHeight, artifact);

             _panels.Add(panel);

            DetermineValues();
        }

        /// <summary>
        /// The edges are exclusive, so a point exactly on a border counts as outside.
        /// </summary>
        private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width
                    && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
            {
                return true;
            }

            return false;
        }

        public void Clear()
        {
            // This empties the list only; the heights and limits keep their old values until
            // DetermineValues runs.
            _panels.Clear();
        }

        /// <summary>
        /// This reports a hit on the up button, the down button or anywhere in the bar's bounds,
        /// not just on its handle.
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

        public bool IsUpHover()
        {
            return _scrollUpHover;
        }

        public bool IsDownHover()
        {
            return _scrollDownHover;
        }

        public Vector2 LocalPosition
        {
            get
            {
                return _localPosition;
            }

            set
            {
                _localPosition = value;
            }
        }

        public float LocalX
        {
            get
            {
                return _localPosition.X;
            }

            set
            {
                _localPosition.X = value;
            }
        }

        public float LocalY
        {
            get
            {
                return _localPosition.Y;
            }

            set
            {
                _localPosition.Y = value;
            }
        }

        public ChatLine SelectedChatLine
        {
            get
            {
                return _selectedChatLine;
            }

            set
            {
                _selectedChatLine = value;
            }
        }

        public List<SpellPanel> Panels { get { return _panels; } set { _panels = value; } }
    }
}
