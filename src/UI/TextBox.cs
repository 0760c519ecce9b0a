/*
 * Renders a scrollable, clipped list of text lines inside a rectangle, with two scroll buttons and
 * a scroll bar, and maps mouse positions back to lines. Each AddChatLine call appends a line and
 * reruns DetermineValues, which sums the heights of non-hidden lines and recomputes the scroll
 * limits. _startTextTopPosY is the shared scroll offset. It is 0 at the top and goes negative as
 * content moves up. It is moved by ScrollUp/ScrollDown, by a held scroll button or a dragged
 * scroll bar in Update, and it is read by both Draw overloads and by GetChatLineAtPoint. Mouse
 * input follows the sequence MousePressed, then Update calls while the button is held, then
 * MouseReleased, which ends both button scrolling and scroll bar dragging.
 */
#region Using Statements

using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Crafting;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace SignsOfLife.UI
{
    /// <summary>
    /// The mouse methods take local coordinates, in the same space as the rectangles given to the
    /// constructor; Draw adds parentPosition to turn them into screen positions.
    /// </summary>
    internal class TextBox
    {
        /// <summary>
        /// Lines in display order, top to bottom; hidden lines stay in the list but take no
        /// vertical space in drawing, hit testing or height totals.
        /// </summary>
        protected List<ChatLine> _chatLines = new List<ChatLine>();


        /// <summary>
        /// Stored and exposed through LocalPosition, LocalX and LocalY; the drawing and hit-test
        /// code here works from parentPosition and the constructor rectangles instead.
        /// </summary>
        private Vector2 _localPosition;

        private ScrollButton _scrollUpButton;
        private ScrollButton _scrollDownButton;

        /// <summary>
        /// Text area relative to the parent; its width less _buffer is the wrap width of new lines,
        /// and its height is the visible window.
        /// </summary>
        protected Rectangle _textBounds;
        /// <summary>
        /// Top of the visible window in content coordinates; within this class it is only set, to
        /// 0, by Clear, so the draw test checks lines against the range 0 to the box height.
        /// </summary>
        protected int _curTopPosY;

        /// <summary>
        /// Y of the first line relative to the top of _textBounds: 0 shows the top, and it goes
        /// down to _maxTopPosY when the content is taller than the box.
        /// </summary>
        protected float _startTextTopPosY;
        /// <summary>
        /// Sum of the heights of non-hidden lines, recomputed by DetermineValues.
        /// </summary>
        protected float _totalTextHeight;
        /// <summary>
        /// _minTopPosY is 0, and _maxTopPosY is the box height minus the total text height, e.g. a
        /// 100 pixel box holding 300 pixels of text gives -200; it is positive when the text fits.
        /// </summary>
        private float _minTopPosY;
        private float _maxTopPosY;
        /// <summary>
        /// Fraction passed between the offset and the scroll bar, 0 at the top and 1 at the bottom.
        /// </summary>
        private float _scrollPercent;
        /// <summary>
        /// Pixels per second of movement while a scroll button is held.
        /// </summary>
        private float _scrollSpeedPerSecond = 240;

        /// <summary>
        /// Button held since MousePressed; null when none, cleared by MouseReleased.
        /// </summary>
        private ScrollButton _buttonDown;

        /// <summary>
        /// Left inset for drawn text, also subtracted from the width that new lines wrap to.
        /// </summary>
        protected int _buffer = 5;

        private ChatLine _selectedChatLine;

        /// <summary>
        /// Scissor testing has to be enabled in the rasterizer state, otherwise the
        /// ScissorRectangle set in Draw does not clip anything.
        /// </summary>
        private RasterizerState _rasterizerState;

        private ScrollBar _scrollBar;


        /// <summary>
        /// DetermineValues is virtual, so a derived override runs here before the derived
        /// constructor body; with the list still empty it yields zero total height and a
        /// _maxTopPosY equal to the box height.
        /// </summary>
        public TextBox(Rectangle textBounds, Rectangle scrollUpButtonBounds, Rectangle scrollDownButtonBounds, Rectangle scrollBarBounds, Rectangle scrollBounds, bool big)
        {        
            _textBounds = textBounds;

            DetermineValues();
            
            _scrollUpButton = new ScrollButton(scrollUpButtonBounds);
            _scrollDownButton = new ScrollButton(scrollDownButtonBounds);

            _rasterizerState = new RasterizerState {ScissorTestEnable = true};

            _scrollBar = new ScrollBar(scrollBarBounds, scrollBounds, big, false);
        }

        /// <summary>
        /// Tests the text area and the scroll bar through GeomUtils, whereas IsButtonAtPoint uses
        /// the strict-edge IsWithinBounds and also covers both scroll buttons.
        /// </summary>
        public bool IsAtPoint(Vector2 localPosition)
        {
            if (SignsOfLife.Utils.GeomUtils.IsWithinBounds(localPosition.X, localPosition.Y, _textBounds) || SignsOfLife.Utils.GeomUtils.IsWithinBounds(localPosition.X, localPosition.Y, _scrollBar.Bounds))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passes the font to every existing line; lines added later use the font passed to
        /// AddChatLine or the default. Scroll limits keep their old values until DetermineValues
        /// runs again.
        /// </summary>
        public virtual void SetFont(SpriteFontBase font)
        {
            foreach (ChatLine line in _chatLines)
            {
                line.SetFont(font);
            }
        }

        /// <summary>
        /// Returns -1 when nothing is selected; IndexOf also gives -1 if the selected line is no
        /// longer in the list.
        /// </summary>
        public int GetSelectedIndex()
        {
            if (SelectedChatLine == null)
            {
                return -1;
            }

            return _chatLines.IndexOf(SelectedChatLine);
        }

        /// <summary>
        /// RemoveAt throws for an index outside the list. Afterwards the selection moves to the
        /// first remaining line; if the list becomes empty, SelectedChatLine is left as it was.
        /// Total height and limits are not recomputed here.
        /// </summary>
        public void RemoveIndex(int index)
        {
            _chatLines.RemoveAt(index);

            if (_chatLines.Count > 0)
            {
                SelectedChatLine = _chatLines[0];
            }
        }

        /// <summary>
        /// An index at or past Count is ignored and the selection stays as it was; a negative index
        /// passes the check and the list indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetSelectedIndex(int index)
        {
            if (_chatLines.Count > index)
            {
                SelectedChatLine = _chatLines[index];
            }
        }          

        /// <summary>
        /// Replaces the text of an existing line; an index outside the list makes the indexer
        /// throw. Heights and scroll limits are left unchanged.
        /// </summary>
        public void SetText(string text, int index)
        {
            _chatLines[index].ChatString = text;
        }    
    
        /// <summary>
        /// Runs once per frame with the mouse in local coordinates, and the order of its steps
        /// matters. First the offset is clamped to at most 0. Next, a held button moves it while
        /// the cursor stays over that button. Then a drag sets the offset from the scroll bar, or
        /// else the bar is synced from the offset. Last, text that fits in the box is pinned to the
        /// top.
        /// </summary>
        public void Update(GameTime gameTime, float localX, float localY)
        {
            if (_startTextTopPosY > 0)
            {
                _startTextTopPosY = 0;
            }        

            // Moving the cursor off a held button pauses scrolling without releasing it; scrolling
            // resumes if the cursor comes back before MouseReleased.
            if (_buttonDown != null)
            {
                if (IsWithinBounds(localX, localY, _buttonDown._bounds))
                {
                    if (_buttonDown == _scrollUpButton)
                    {
                        // The step does not depend on frame rate: a 16.67 ms frame at 240 pixels
                        // per second moves about 4 pixels.
                        float speed = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * _scrollSpeedPerSecond;
                        _startTextTopPosY = _startTextTopPosY + speed;
                        if (_startTextTopPosY > _minTopPosY)
                        {
                            _startTextTopPosY = _minTopPosY;
                        }
                        // With _minTopPosY at 0, this holds when _maxTopPosY is positive, that is
                        // when the text fits, and keeps the offset at the top.
                        if (_maxTopPosY - _minTopPosY > _minTopPosY)
                        {
                            _startTextTopPosY = _minTopPosY;
                        }
                    }
                    else if (_buttonDown == _scrollDownButton)
                    {
                        float speed = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * _scrollSpeedPerSecond;
                        // Scrolling down moves the content up, so the offset decreases toward
                        // _maxTopPosY.
                        _startTextTopPosY = _startTextTopPosY - speed;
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
            }

            if (_scrollBar.Dragging)
            {
                _scrollBar.Drag(localX, localY);
                _scrollPercent = _scrollBar.ScrollPercent;

                // The range is negative when the text overflows, so percent 0 maps to offset 0 and
                // percent 1 maps to _maxTopPosY; e.g. 0.5 with a -200 range gives -100.
                float scrollRange = _maxTopPosY - _minTopPosY;
                
                _startTextTopPosY = _scrollPercent * scrollRange;
                if (_maxTopPosY - _minTopPosY > _minTopPosY)
                {
                    _startTextTopPosY = _minTopPosY;
                }
            }
            else
            {
                // Inverse of the drag mapping: an offset of -100 with _maxTopPosY at -200 gives
                // 0.5 for the bar.
                _scrollPercent = (float)_startTextTopPosY / (float)(_maxTopPosY);
                _scrollBar.Update(_scrollPercent);
            }

            // Runs after both branches, so a drag cannot leave content that fits the box anywhere
            // but at the top.
            if (_totalTextHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
            }             
        }    
    
        /// <summary>
        /// A positive amount moves the content back toward the top; only the upper limit of 0 is
        /// checked, because the offset only grows here.
        /// </summary>
        public void ScrollUp(int amount = 5)
        {
            _startTextTopPosY = _startTextTopPosY + amount;

            if (_startTextTopPosY > 0)
            {
                _startTextTopPosY = 0;
            }
        }

        /// <summary>
        /// Uses -_totalTextHeight + _textBounds.Height, the same value as _maxTopPosY, as the
        /// floor; e.g. for 300 pixels of text in a 100 pixel box, -198 minus 5 gives -203, which is
        /// raised to -200.
        /// </summary>
        public void ScrollDown(int amount = 5)
        {
            if (_totalTextHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
                return;
            }

            _startTextTopPosY = _startTextTopPosY - amount;

            if (_startTextTopPosY < -_totalTextHeight + _textBounds.Height)
            {
                _startTextTopPosY = -_totalTextHeight + _textBounds.Height;
            }
        }       

        /// <summary>
        /// Clips to the text area intersected with any scissor already set, so an enclosing clip
        /// region still applies.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {            
            Rectangle stash = spriteBatch.GraphicsDevice.ScissorRectangle;
            Rectangle scissor = Rectangle.Intersect(new Rectangle((int)(parentPosition.X + _textBounds.X), (int)(parentPosition.Y + _textBounds.Y), _textBounds.Width, _textBounds.Height), stash);

            // Nothing is visible: returning before Begin means no batch is started and the device
            // scissor is left untouched.
            if (scissor.Width <= 0 || scissor.Height <= 0)
            {
                return;
            }

            // Immediate sort mode sends each draw to the device as it is made, which is why the
            // scissor rectangle can be changed after Begin and restored before End.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, _rasterizerState, null, null);
            spriteBatch.GraphicsDevice.ScissorRectangle = scissor;          
            // Truncated toward zero, e.g. -3.7 becomes -3, so lines sit on whole pixels while the
            // offset moves by fractions.
            float yNumber = (int)_startTextTopPosY;
            foreach (ChatLine line in _chatLines)
            {
                if (line.Hidden)
                {
                    continue;
                }

                // Only lines that overlap the window from _curTopPosY to _curTopPosY plus the box
                // height are drawn; skipped lines still advance yNumber.
                if (yNumber + line.Height > _curTopPosY && yNumber < _curTopPosY + _textBounds.Height)
                {
                    if (line == SelectedChatLine)
                    {
                        line.Draw(spriteBatch, new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + yNumber), Color.White);
                    }
                    else
                    {
                        line.Draw(spriteBatch, new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + yNumber), Color.Cyan);
                    }
                }

                yNumber += line.Height;  
            }
            // The scroll bar is drawn after the scissor is restored, so it is not clipped to the
            // text area.
            spriteBatch.GraphicsDevice.ScissorRectangle = stash;

            _scrollBar.Draw(spriteBatch, parentPosition);
            spriteBatch.End();            
        }

        /// <summary>
        /// Recipe-list variant with the same layout. Here the scissor is set straight to the text
        /// area, without intersecting the current one or checking for an empty area, and the line
        /// color marks categories, the selection and new recipes.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition, List<Recipe> newItems)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, _rasterizerState, null, null);           
            Rectangle oldScissor = spriteBatch.GraphicsDevice.ScissorRectangle;
            spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle((int) (parentPosition.X + _textBounds.X), (int) (parentPosition.Y + _textBounds.Y), _textBounds.Width, _textBounds.Height);                  

            float yNumber = (int)_startTextTopPosY;
            foreach (ChatLine line in _chatLines)
            {
                if (line.Hidden)
                {
                    continue;
                }

                if (yNumber + line.Height > _curTopPosY && yNumber < _curTopPosY + _textBounds.Height)
                {
                    // A line counts as new only when NewRecipeNotifications is 1 and a recipe in
                    // newItems has a Name equal to the line text; a null list marks nothing as
                    // new.
                    bool isNew = false;
					if (newItems != null)
					{
						foreach (Recipe item in newItems)
						{
							if (IO.Settings.NewRecipeNotifications == 1 && item.Name == line.ChatString)
							{
								isNew = true;
								break;
							}
						}
					}

                    // Color priority: category rows are gray even when selected, then the selected
                    // line is white, then new lines are yellow, and the rest are cyan.
                    if (line.IsCategory)
                    {
                        line.Draw(spriteBatch, new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + yNumber), Color.Gray);
                    } else if (line == SelectedChatLine)
                    {
                        line.Draw(spriteBatch, new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + yNumber), Color.White);
                    } else if (isNew)
                    {
                        line.Draw(spriteBatch, new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + yNumber), Color.Yellow);
                    } else
                    {
                        line.Draw(spriteBatch, new Vector2(parentPosition.X + _textBounds.X + _buffer, parentPosition.Y + _textBounds.Y + yNumber), Color.Cyan);
                    }
                }

                yNumber += line.Height;                
            }
            spriteBatch.GraphicsDevice.ScissorRectangle = oldScissor;

            _scrollBar.Draw(spriteBatch, parentPosition);
            spriteBatch.End();
        }

        /// <summary>
        /// Single-step alternative to holding a button: a click on a scroll button moves the offset
        /// by the default 5 pixels.
        /// </summary>
        public void Pressed(float localX, float localY)
        {
            // Strict bounds, so clicks exactly on an edge miss.
            if (localX > _scrollUpButton._bounds.X && localX < _scrollUpButton._bounds.X + _scrollUpButton._bounds.Width && localY > _scrollUpButton._bounds.Y && localY < _scrollUpButton._bounds.Y + _scrollUpButton._bounds.Height)
            {
                ScrollUp();
            }

            if (localX > _scrollDownButton._bounds.X && localX < _scrollDownButton._bounds.X + _scrollDownButton._bounds.Width && localY > _scrollDownButton._bounds.Y && localY < _scrollDownButton._bounds.Y + _scrollDownButton._bounds.Height)
            {
                ScrollDown();
            }
        }

        public void MouseMove(float localX, float localY)
        {
            
        }

        /// <summary>
        /// The first match wins, in the order up button, down button, scroll bar. Pressing a button
        /// only records _buttonDown; the movement itself happens in Update.
        /// </summary>
        public void MousePressed(float localX, float localY)
        {
            if (IsWithinBounds(localX, localY, _scrollUpButton._bounds))
            {
                _buttonDown = _scrollUpButton;
                return;
            }

            if (IsWithinBounds(localX, localY, _scrollDownButton._bounds))
            {
                _buttonDown = _scrollDownButton;
                return;
            }

            if (IsWithinBounds(localX, localY, _scrollBar.Bounds))
            {
                _scrollBar.MouseDown(localX, localY);
            }
        }

        /// <summary>
        /// Ends whichever was active, button scrolling or a scroll bar drag.
        /// </summary>
        public void MouseReleased()
        {
            _buttonDown = null;
            _scrollBar.MouseUp();
        }

        /// <summary>
        /// Recomputes the total height and limits, then adjusts the offset. Content that fits goes
        /// to the top. If the content bottom would sit above the box bottom, e.g. offset -250 with
        /// 300 pixels of text in a 100 pixel box puts the bottom at 50, the offset is raised to
        /// -200 so the last line meets the bottom edge.
        /// </summary>
        public virtual void DetermineValues()
        {
            _totalTextHeight = 0;
            foreach (ChatLine line in _chatLines)
            {
                if (line.Hidden)
                {
                    continue;
                }
 
                _totalTextHeight = _totalTextHeight + line.Height;
            }

            _minTopPosY = 0;
            _maxTopPosY = -_totalTextHeight + _textBounds.Height;
            // Update overwrites this value on its next call, taking it from either the offset or
            // the dragged bar.
            _scrollPercent = _curTopPosY / _maxTopPosY;

            if (_totalTextHeight <= _textBounds.Height)
            {
                _startTextTopPosY = 0;
            }

            if (_startTextTopPosY + _totalTextHeight < _textBounds.Height)
            {
                _startTextTopPosY = -_totalTextHeight + _textBounds.Height;
            }
        }

        /// <summary>
        /// Wraps to the box width minus _buffer, uses ContentHandler.SpriteFont when no font is
        /// given, appends at the bottom and recomputes limits; the offset moves only if
        /// DetermineValues forces it.
        /// </summary>
        public virtual void AddChatLine(string chatString, SpriteFontBase spriteFontBase = null)
        {
            ChatLine chatLine;

            if (spriteFontBase != null)
            {
                chatLine = new ChatLine(spriteFontBase, chatString, _textBounds.Width - _buffer);
            }
            else
            {
                chatLine = new ChatLine(ContentHandler.SpriteFont, chatString, _textBounds.Width - _buffer);
            }

            _chatLines.Add(chatLine);
            DetermineValues();          
        }

        /// <summary>
        /// Sets Hidden and IsCategory before the line is added, so a hidden line adds no height to
        /// the recomputed limits.
        /// </summary>
        public virtual void AddChatLine(string chatString, bool isCategory, bool hidden = false, SpriteFontBase spriteFontBase = null)
        {
            ChatLine chatLine;

            if (spriteFontBase != null)
            {
                chatLine = new ChatLine(spriteFontBase, chatString, _textBounds.Width - _buffer);
            }
            else
            {
                chatLine = new ChatLine(ContentHandler.SpriteFont, chatString, _textBounds.Width - _buffer);
            }
            chatLine.Hidden = hidden;
            chatLine.IsCategory = isCategory;

            _chatLines.Add(chatLine);
            DetermineValues();
        }

        /// <summary>
        /// Strict comparisons leave out the edges, so a point exactly on the left or right edge
        /// misses.
        /// </summary>
        private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Empties the list and resets the scroll state and the selection; total height and limits
        /// keep their previous values until DetermineValues next runs.
        /// </summary>
        public void Clear()
        {
            _chatLines.Clear();
            _curTopPosY = 0;
            _scrollPercent = 0;
            _startTextTopPosY = 0;
            SelectedChatLine = null;
        }

        /// <summary>
        /// Separates control hits from text hits: returns true for either scroll button or the
        /// scroll bar area.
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

        /// <summary>
        /// Walks the non-hidden lines from the current unrounded offset and returns the first whose
        /// span contains the y coordinate. Spans are inclusive at both ends, so a point on the
        /// border between two lines returns the upper one. Returns null outside the text area or
        /// below the last line.
        /// </summary>
        public ChatLine GetChatLineAtPoint(float localMouseX, float localMouseY)
        {
            ChatLine chatLineAtPoint = null;

            if (IsWithinBounds(localMouseX, localMouseY, _textBounds))
            {
                float yNumber = _startTextTopPosY;
                foreach (ChatLine line in _chatLines)
                {
                    if (line.Hidden)
                    {
                        continue;
                    }

                    if (localMouseY >= yNumber + _textBounds.Y && localMouseY <= yNumber + line.Height + _textBounds.Y)
                    {
                        return line;
                    }

                    yNumber = yNumber + line.Height;
                }
            }

            return chatLineAtPoint;
        }

        /// <summary>
        /// Lets each line react to a font change itself; unlike SetFont, no font is passed in.
        /// </summary>
        public void HandlePossibleFontChange()
        {
            foreach (ChatLine chatLine in ChatLines)
            {
                chatLine.HandlePossibleFontChange();
            }
        }

        public Vector2 LocalPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public float LocalX
        {
            get { return _localPosition.X; }
            set { _localPosition.X = value; }
        }

        public float LocalY
        {
            get { return _localPosition.Y; }
            set { _localPosition.Y = value; }
        }

        public ChatLine SelectedChatLine
        {
            get { return _selectedChatLine; }
            set { _selectedChatLine = value; }
        }

        /// <summary>
        /// The setter replaces the list without recomputing heights or limits.
        /// </summary>
        public List<ChatLine> ChatLines
        {
            get { return _chatLines; }
            set { _chatLines = value; }
        }

    }
}
