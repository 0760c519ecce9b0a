/*
 * Lets the player pick a colour for the item held in a dye basin's slot and apply it. Hue (0 to
 * 360) and saturation and vibrance (0 to 100 each) are kept as three integers. They change when
 * one of three horizontal scroll bars is dragged, when a one-step nudge button beside a bar is
 * pressed, or when one of 32 fixed swatches is clicked. Every Update rebuilds _curHueColor from
 * those integers, and Draw previews the item tinted with it. Accept writes that colour to the
 * item's HueColor and closes the gump, while Cancel reloads the controls from the item's existing
 * HueColor. A drag runs through MousePressed, then Update on each frame, then MouseUp.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Tools;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_DyeBasin : PrefabGump
    {
        //--------------------- HUE SCROLL BARS -------------------------
        HorizontalScrollBar _hueScrollBar;
        SimpleText _hueNumberDisplay;
        SimpleText _hueLabelDisplay;

        HorizontalScrollBar _satScrollBar;
        SimpleText _satNumberDisplay;
        SimpleText _satLabelDisplay;

        HorizontalScrollBar _vibScrollBar;
        SimpleText _vibNumberDisplay;
        SimpleText _vibLabelDisplay;

        /// <summary>
        /// Holds the three bars so that hit testing and drag start can loop over them; MousePressed
        /// keeps the last matching bar, so the order here decides which bar wins if two slider
        /// buttons overlap.
        /// </summary>
        List<HorizontalScrollBar> _scrollBars;
        /// <summary>
        /// The bar being dragged. MousePressed sets it when that bar's slider button is under the
        /// press, Update moves it each frame, and MouseUp clears it; null means no drag is in
        /// progress.
        /// </summary>
        HorizontalScrollBar _curScrollingBar = null;
        /// <summary>
        /// Saturation, vibrance and hue as integers. These, not the bar positions, are what Update
        /// turns into the displayed colour; the nudge handlers clamp them to between 0 and their
        /// matching _max value.
        /// </summary>
        int _satInt = 0;
        int _vibInt = 0;
        int _hueInt = 0;

        GraphicalButton _acceptButton;
        GraphicalButton _cancelButton;

        /// <summary>
        /// The 32 swatch colours, filled row by row in the constructor and read back with index
        /// column + row * _swatchCols by both GetSwatchColorAtPoint and Draw.
        /// </summary>
        List<Color> _swatchColors;
        /// <summary>
        /// Gump-local rectangle where the current colour is drawn as a solid 56 by 56 block.
        /// </summary>
        Rectangle _colorDisplayBounds = new Rectangle(250, 201, 56, 56);
        /// <summary>
        /// Gump-local area in which the slotted item is previewed, centred at (11 + 194 / 2, 187 +
        /// 111 / 2) = (108, 242).
        /// </summary>
        Rectangle _itemDisplayBounds = new Rectangle(11, 187, 194, 111);
        /// <summary>
        /// Colour rebuilt from the three integers at the end of every Update; it is what Draw
        /// previews and what Accept writes to the item.
        /// </summary>
        Color _curHueColor = Color.White;

        GraphicalButton _hueLeftButton;
        GraphicalButton _hueRightButton;
        GraphicalButton _satLeftButton;
        GraphicalButton _satRightButton;
        GraphicalButton _vibLeftButton;
        GraphicalButton _vibRightButton;

        /// <summary>
        /// Saturation and vibrance are divided by these to get the 0 to 1 fractions passed to
        /// GetColorFromHSV and SetScrollPercent, so 50 becomes 0.5.
        /// </summary>
        int _maxSatInt = 100;
        int _maxVibInt = 100;
        /// <summary>
        /// Hue stays in degrees; the literal 360 is also used wherever hue is converted to or from
        /// a bar fraction, so it must match this value.
        /// </summary>
        int _maxHueInt = 360;

        /// <summary>
        /// Gump-local top-left of the swatch grid, which has 16 columns and 2 rows with cells 20
        /// pixels apart in both directions.
        /// </summary>
        Vector2 _firstSwatchPos = new Vector2(18, 52);
        int _swatchSpacingWidth = 20;
        int _swatchSpacingHeight = 20;
        int _swatchCols = 16;
        int _swatchRows = 2;

        /// <summary>
        /// Used only as the icon source for the label drawn in Draw.
        /// </summary>
        InventoryItem _dummyPigment = new DyePigments();

        /// <summary>
        /// Places every widget in gump-local coordinates, wires each button's Pressed event to its
        /// handler and builds the swatch table. The integers start at 0, so the first colour Update
        /// builds is HSV(0, 0, 0).
        /// </summary>
        public GUMP_DyeBasin()
            : base(0, 0, ContentHandler.GetTexture("Sprites/Gumps/gump_dyeBasin_base"))
        {
            _closeButtonCenter = new Vector2(317, 15);
            _closeButtonRadius = 16;
            // The item area covers the whole background sprite.
            _itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);

            _minimizeButton = new GraphicalButton(new Vector2(_closeButtonCenter.X - 14, _closeButtonCenter.Y - 14), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                null, "button_min_simple_press", "button_min_simple_hover", null, "button_min_simple_press", "button_min_simple_hover");
            _minimizeButton.Pressed += new ButtonPressedHandler(MinimizeButtonPressed);
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            //HUE
            Rectangle hueBounds = new Rectangle(31, 100, 257, 22);
            _hueScrollBar = new HorizontalScrollBar(hueBounds, "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict", "button_slide");
            
            // Each bar's name is centred on the bar itself, and its current value is shown at x =
            // 329 on the same line; Update rewrites that value every frame.
            _hueLabelDisplay = new SimpleText("Hue", new Vector2(hueBounds.X + hueBounds.Width / 2, hueBounds.Y + hueBounds.Height / 2), ContentHandler.SpriteFont, Color.Cyan, true, true);
            AddSimpleText(_hueLabelDisplay);
            _hueNumberDisplay = new SimpleText("0", new Vector2(329, _hueLabelDisplay.Position.Y), ContentHandler.SpriteFont, Color.Cyan, true, true);
            AddSimpleText(_hueNumberDisplay);

            //SAT
            Rectangle satBounds = new Rectangle(31, 128, 257, 22);
            _satScrollBar = new HorizontalScrollBar(satBounds, "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict", "button_slide");

            _satLabelDisplay = new SimpleText("Saturation", new Vector2(satBounds.X + satBounds.Width / 2, satBounds.Y + satBounds.Height / 2), ContentHandler.SpriteFont, Color.Cyan, true, true);
            AddSimpleText(_satLabelDisplay);
            _satNumberDisplay = new SimpleText("0", new Vector2(329, _satLabelDisplay.Position.Y), ContentHandler.SpriteFont, Color.Cyan, true, true);
            AddSimpleText(_satNumberDisplay);

            //VIB
            Rectangle vibBounds = new Rectangle(31, 156, 257, 22);
            _vibScrollBar = new HorizontalScrollBar(vibBounds, "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict", "button_slide");

            _vibLabelDisplay = new SimpleText("Vibrance", new Vector2(vibBounds.X + vibBounds.Width / 2, vibBounds.Y + vibBounds.Height / 2), ContentHandler.SpriteFont, Color.Cyan, true, true);
            AddSimpleText(_vibLabelDisplay);
            _vibNumberDisplay = new SimpleText("0", new Vector2(329, _vibLabelDisplay.Position.Y), ContentHandler.SpriteFont, Color.Cyan, true, true);
            AddSimpleText(_vibNumberDisplay);

            _scrollBars = new List<HorizontalScrollBar>();
            _scrollBars.Add(_hueScrollBar);
            _scrollBars.Add(_satScrollBar);
            _scrollBars.Add(_vibScrollBar);

            _acceptButton = new GraphicalButton(new Vector2(238, 263), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                null, "button_confirmHue_press", "button_confirmHue_hover", null, "button_confirmHue_press", "button_confirmHue_hover");
            _acceptButton.Pressed += new ButtonPressedHandler(AcceptButtonPressed);

            _cancelButton = new GraphicalButton(new Vector2(282, 263), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                null, "button_revertHue_press", "button_revertHue_hover", null, "button_revertHue_press", "button_revertHue_hover");
            _cancelButton.Pressed += new ButtonPressedHandler(CancelButtonPressed);

            //define the colors
            _swatchColors = new List<Color>();
            // Spreads the swatches around the hue circle using integer division: 360 / (16 * 2) =
            // 11, so the hues are 0, 11, 22 and so on up to 341, all at full saturation and value.
            int hueChange = 360 / (_swatchCols * _swatchRows);
            int curIndex = 0;
            for (int j = 0; j < _swatchRows; j++)
            {
                for (int i = 0; i < _swatchCols; i++)
                {
                    int hue = curIndex * hueChange;
                    _swatchColors.Add(Graphics.GetColorFromHSV(hue, 1, 1));
                    curIndex++;
                }
            }

            // Nudge buttons sit at x = 6 on the left of each bar and at x = 282 on the right, 3
            // pixels above the bar's top (hue bar at y 100, buttons at y 97).
            _hueLeftButton = new GraphicalButton(new Vector2(6, 97), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                 null, "button_nudgeSliderLeft_press", "button_nudgeSliderLeft_hover", null, "button_nudgeSliderLeft_press", "button_nudgeSliderLeft_hover");
            _hueLeftButton.Pressed += new ButtonPressedHandler(this.HueLeftButtonPressed);

            _hueRightButton = new GraphicalButton(new Vector2(282, 97), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                  null, "button_nudgeSliderRight_press", "button_nudgeSliderRight_hover", null, "button_nudgeSliderRight_press", "button_nudgeSliderRight_hover");
            _hueRightButton.Pressed += new ButtonPressedHandler(this.HueRightButtonPressed);

            _satLeftButton = new GraphicalButton(new Vector2(6, 125), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                 null, "button_nudgeSliderLeft_press", "button_nudgeSliderLeft_hover", null, "button_nudgeSliderLeft_press", "button_nudgeSliderLeft_hover");
            _satLeftButton.Pressed += new ButtonPressedHandler(this.SatLeftButtonPressed);

            _satRightButton = new GraphicalButton(new Vector2(282, 125), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                  null, "button_nudgeSliderRight_press", "button_nudgeSliderRight_hover", null, "button_nudgeSliderRight_press", "button_nudgeSliderRight_hover");
            _satRightButton.Pressed += new ButtonPressedHandler(this.SatRightButtonPressed);

            _vibLeftButton = new GraphicalButton(new Vector2(6, 153), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                 null, "button_nudgeSliderLeft_press", "button_nudgeSliderLeft_hover", null, "button_nudgeSliderLeft_press", "button_nudgeSliderLeft_hover");
            _vibLeftButton.Pressed += new ButtonPressedHandler(this.VibLeftButtonPressed);

            _vibRightButton = new GraphicalButton(new Vector2(282, 153), "SpriteSheets/Gumps/dyeBasinCompiled", "SpriteSheets/Gumps/dyeBasinDict",
                                                  null, "button_nudgeSliderRight_press", "button_nudgeSliderRight_hover", null, "button_nudgeSliderRight_press", "button_nudgeSliderRight_hover");
            _vibRightButton.Pressed += new ButtonPressedHandler(this.VibRightButtonPressed);

        }

        /// <summary>
        /// Copies the colour last built in Update onto the item in the slot, if there is one, then
        /// plays the confirm sound and closes the gump even when the slot is empty.
        /// </summary>
        private void AcceptButtonPressed(object sender, EventArgs e)
        {
            InventoryItem itemToChange = GetPhysicalItem();
            if (itemToChange != null)
            {
                itemToChange.HueColor = _curHueColor;
            }

            Audio.AudioHandler.PlaySoundFX("dye_basin_confirm_hue");
            this.Close(SpaceGame._hud, true);
        }

        /// <summary>
        /// Reverts the controls, not the item: the item's stored HueColor is read back into the
        /// three integers and the bar positions. Nothing happens when the slot is empty, and SetHue
        /// ignores a Transparent colour.
        /// </summary>
        private void CancelButtonPressed(object sender, EventArgs e)
        {
            InventoryItem itemToRevert = GetPhysicalItem();
            if (itemToRevert != null)
            {
                SetHue(itemToRevert.HueColor, true, true);
            }
        }
                
        /// <summary>
        /// Steps hue one degree down and stops at 0 rather than wrapping; UpdateHue then moves all
        /// three bars to match the integers.
        /// </summary>
        private void HueLeftButtonPressed(object sender, EventArgs e)
        {
            _hueInt -= 1;
            if (_hueInt < 0)
            {
                _hueInt = 0;
            }
            UpdateHue();
        }

        /// <summary>
        /// Steps hue one degree up, capped at _maxHueInt (360).
        /// </summary>
        private void HueRightButtonPressed(object sender, EventArgs e)
        {
            _hueInt += 1;
            if (_hueInt > _maxHueInt)
            {
                _hueInt = _maxHueInt;
            }
            UpdateHue();
        }

        /// <summary>
        /// The saturation and vibrance nudges step by 1 within 0 to 100 and set their own bar
        /// before UpdateHue. For example, saturation 50 becomes 49 and the bar moves to 0.49.
        /// </summary>
        private void SatLeftButtonPressed(object sender, EventArgs e)
        {
            _satInt -= 1;
            if (_satInt < 0)
            {
                _satInt = 0;
            }

            _satScrollBar.SetScrollPercent((float)_satInt / (float)_maxSatInt);

            UpdateHue();
        }

        private void SatRightButtonPressed(object sender, EventArgs e)
        {
            _satInt += 1;
            if (_satInt > _maxSatInt)
            {
                _satInt = _maxSatInt;
            }
            _satScrollBar.SetScrollPercent((float)_satInt / (float)_maxSatInt);

            UpdateHue();
        }

        private void VibLeftButtonPressed(object sender, EventArgs e)
        {
            _vibInt -= 1;
            if (_vibInt < 0)
            {
                _vibInt = 0;
            }

            _vibScrollBar.SetScrollPercent((float)_vibInt / (float)_maxVibInt);

            UpdateHue();
        }

        private void VibRightButtonPressed(object sender, EventArgs e)
        {
            _vibInt += 1;
            if (_vibInt > _maxVibInt)
            {
                _vibInt = _maxVibInt;
            }
            _vibScrollBar.SetScrollPercent((float)_vibInt / (float)_maxVibInt);

            UpdateHue();
        }

        /// <summary>
        /// Resyncs the bars after a nudge. SetHue is called without updateGlobals, so the integers
        /// are kept and the bars are set from them; the shown colour itself is rebuilt on the next
        /// Update.
        /// </summary>
        private void UpdateHue()
        {
            Color newColor = Graphics.GetColorFromHSV(_hueInt, (float)_satInt/(float)_maxSatInt, (float)_vibInt/(float)_maxVibInt);
            this.SetHue(newColor);
        }

        /// <summary>
        /// Given the Gump's local position (to this gump), returns whether or not there's a drawn button here.
        /// </summary>
        /// <param name="localMouseX"></param>
        /// <param name="localMouseY"></param>
        /// <returns>True if a button is at this point</returns>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            // Reports whether the point hits anything this gump reacts to: a bar's slider button,
            // one of the eight buttons, or a swatch cell. Otherwise it falls back to the base
            // gump's own controls.
            foreach (HorizontalScrollBar scrollBar in _scrollBars)
            {
                if (scrollBar.IsButtonAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
            }

            if (_acceptButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }

            if (_cancelButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }

            if (_hueLeftButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_hueRightButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_satLeftButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_satRightButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_vibLeftButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_vibRightButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            
            // Transparent is the miss value from GetSwatchColorAtPoint, so any swatch hit counts.
            if (GetSwatchColorAtPoint(localMouseX, localMouseY) != Color.Transparent)
            {
                return true;
            }

            return base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        /// <summary>
        /// Given the local position (to this gump), returns the color he is pointing at in the color swatch grid (transparent if none)
        /// </summary>
        /// <param name="localX"></param>
        /// <param name="localY"></param>
        /// <returns>Color from swatch color, (transparent if none)</returns>
        public Color GetSwatchColorAtPoint(float localX, float localY)
        {
            // Converts the point to grid indices by dividing its offset from the first swatch by
            // the 20-pixel spacing and truncating. Example: point (60, 75) gives offsets (42, 23),
            // indices (2, 1) and list index 2 + 1 * 16 = 18, which is hue 18 * 11 = 198.
            float relativeX = localX - _firstSwatchPos.X;
            float relativeY = localY - _firstSwatchPos.Y;

            int xIndex = (int)(relativeX / _swatchSpacingWidth);
            int yIndex = (int)(relativeY / _swatchSpacingHeight);

            // An out-of-range column or row returns Transparent, which callers treat as no swatch.
            if (xIndex >= _swatchCols || xIndex < 0)
            {
                return Color.Transparent;
            }

            if (yIndex >= _swatchRows || yIndex < 0)
            {
                return Color.Transparent;
            }

            return _swatchColors[xIndex + yIndex * _swatchCols];
        }

        /// <summary>
        /// Runs once per frame. It calls the base logic, feeds the gump-local mouse to every
        /// button, moves the dragged bar and copies that bar's value into its integer. It then
        /// refreshes the three number labels and rebuilds _curHueColor.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);

            // The screen mouse minus the gump's position gives the local coordinates that the
            // child widgets expect.
            float locMouseX = GameInput._currentMouseState.X - X;
            float locMouseY = GameInput._currentMouseState.Y - Y;

            _acceptButton.Update(gameTime, locMouseX, locMouseY);
            _cancelButton.Update(gameTime, locMouseX, locMouseY);
            _hueLeftButton.Update(gameTime, locMouseX, locMouseY);
            _hueRightButton.Update(gameTime, locMouseX, locMouseY);
            _satLeftButton.Update(gameTime, locMouseX, locMouseY);
            _satRightButton.Update(gameTime, locMouseX, locMouseY);
            _vibLeftButton.Update(gameTime, locMouseX, locMouseY);
            _vibRightButton.Update(gameTime, locMouseX, locMouseY);

            // Only the bar picked in MousePressed follows the mouse, and only until MouseUp clears
            // it.
            if (_curScrollingBar != null)
            {
                Vector2 localMouse = new Vector2(GameInput._currentMouseState.X - X, GameInput._currentMouseState.Y - Y);
                _curScrollingBar.Dragging(localMouse);
            }
            
            if(_curScrollingBar == _hueScrollBar)
            {
                // Hue is read as a fraction and scaled to degrees with truncation, so 0.5 gives
                // 180. Saturation and vibrance take the bar's own integer value instead.
                _hueInt = (int)(_hueScrollBar.GetScrollPercent() * 360f);
            }
            if (_curScrollingBar == _satScrollBar)
            {
                _satInt = _satScrollBar.GetScrollInt();
            }
            if (_curScrollingBar == _vibScrollBar)
            {
                _vibInt = _vibScrollBar.GetScrollInt();
            }
            // Labels and colour are refreshed every frame from the integers, so changes from
            // nudges, swatches or Cancel appear on the next frame.
            _hueNumberDisplay.SetText(_hueInt.ToString());
            _satNumberDisplay.SetText(_satInt.ToString());
            _vibNumberDisplay.SetText(_vibInt.ToString());

            // Uses the same formula as UpdateHue; saturation 50 and vibrance 100 give fractions
            // 0.5 and 1.0.
            _curHueColor = Graphics.GetColorFromHSV(_hueInt, (float)_satInt/(float)_maxSatInt, (float)_vibInt/(float)_maxVibInt);
        }

        /// <summary>
        /// Starts a drag if a bar's slider button is under the press, forwards the press to every
        /// button, and applies a clicked swatch.
        /// </summary>
        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);

            foreach (HorizontalScrollBar scrollBar in _scrollBars)
            {
                if (scrollBar.IsButtonAtPoint(localMouseX, localMouseY))
                {
                    _curScrollingBar = scrollBar;
                }
            }

            _acceptButton.MouseDown(localMouseX, localMouseY);
            _cancelButton.MouseDown(localMouseX, localMouseY);

            _hueLeftButton.MouseDown(localMouseX, localMouseY);
            _hueRightButton.MouseDown(localMouseX, localMouseY);
            _satLeftButton.MouseDown(localMouseX, localMouseY);
            _satRightButton.MouseDown(localMouseX, localMouseY);
            _vibLeftButton.MouseDown(localMouseX, localMouseY);
            _vibRightButton.MouseDown(localMouseX, localMouseY);

            // A swatch click converts the swatch back to HSV and sets the integers directly. The
            // fractions are truncated to whole percent, so 0.999 becomes 99.
            Color swatchColor = GetSwatchColorAtPoint(localMouseX, localMouseY);

            if (swatchColor != Color.Transparent)
            {
                int hue = 0;
                float sat = 0;
                float vib = 0;

                Graphics.GetHSVFromColor(swatchColor, out hue, out sat, out vib);
                int percIntSat = (int)(sat * 100);
                int percIntVib = (int)(vib * 100);

                _hueInt = hue;
                _satInt = percIntSat;
                _vibInt = percIntVib;

                // The bars are set from the same values just stored, which keeps bar position and
                // integer in step.
                _hueScrollBar.SetScrollPercent((float)hue / 360f);
                _satScrollBar.SetScrollPercent((float)percIntSat / (float)_maxSatInt);
                _vibScrollBar.SetScrollPercent((float)percIntVib / (float)_maxVibInt);
            }
        }

        /// <summary>
        /// Sets the local var hue, 
        /// </summary>
        /// <param name="color"></param>
        public void SetHue(Color color, bool updateScrollBars = false, bool updateGlobals = false)
        {
            // A Transparent colour is ignored. With updateGlobals, the colour's HSV replaces the
            // integers, with the percentages truncated; without it, the integers are left alone.
            // Either way the bars are then set from the integers.
            if (color != Color.Transparent)
            {
                int hue = 0;
                float sat = 0;
                float vib = 0;

                Graphics.GetHSVFromColor(color, out hue, out sat, out vib);
                int percIntSat = (int)(sat * 100);
                int percIntVib = (int)(vib * 100);
                if (updateGlobals)
                {
                    _hueInt = hue;
                    _satInt = percIntSat;
                    _vibInt = percIntVib;
                }

                _hueScrollBar.SetScrollPercent((float)_hueInt / 360f);
                _satScrollBar.SetScrollPercent((float)_satInt / (float)_maxSatInt);
                _vibScrollBar.SetScrollPercent((float)_vibInt / (float)_maxVibInt);
            }
        }

        /// <summary>
        /// Forwards the release to every button and ends any drag by clearing _curScrollingBar, so
        /// Update stops moving a bar.
        /// </summary>
        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);
            _acceptButton.MouseUp(localMouseX, localMouseY);
            _cancelButton.MouseUp(localMouseX, localMouseY);
            _hueLeftButton.MouseUp(localMouseX, localMouseY);
            _hueRightButton.MouseUp(localMouseX, localMouseY);
            _satLeftButton.MouseUp(localMouseX, localMouseY);
            _satRightButton.MouseUp(localMouseX, localMouseY);
            _vibLeftButton.MouseUp(localMouseX, localMouseY);
            _vibRightButton.MouseUp(localMouseX, localMouseY);

            _curScrollingBar = null;
        }

        /// <summary>
        /// After the base gump, draws everything in one immediate-mode batch using the colour
        /// shader. The order is label, swatch grid, minimize button, bars, current-colour block,
        /// tinted item preview, and finally the buttons on top.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, Graphics.ColorShader);
            DrawLabel(spriteBatch, "Dye Pigments", _dummyPigment, _iconDisplayBounds);
            int blockIndex = 0;
            for (int y = 0; y < _swatchRows; y++)
            {
                for (int x = 0; x < _swatchCols; x++)
                {
                    Color curColor = _swatchColors[blockIndex];
                    // Each swatch is placed at the grid origin plus the gump position plus 20
                    // pixels per column and row, which is the layout GetSwatchColorAtPoint
                    // inverts.
                    Vector2 colorSpot = _firstSwatchPos + new Vector2(X + x * _swatchSpacingWidth, Y + y * _swatchSpacingHeight);
                    Texture2D curTexture = Graphics.GetColorTexture(curColor);
                    spriteBatch.Draw(curTexture, colorSpot, curTexture.Bounds, Color.White, 0, Vector2.Zero, new Vector2(16, 16), SpriteEffects.None, 0);
                    blockIndex++;
                }
            }

            if (_minimizeButton != null)
            {
                _minimizeButton.Draw(spriteBatch, X, Y, 1);
            }

            _hueScrollBar.Draw(spriteBatch, new Vector2(X, Y));
            _satScrollBar.Draw(spriteBatch, new Vector2(X, Y));
            _vibScrollBar.Draw(spriteBatch, new Vector2(X, Y));

            // The current-colour block is the colour texture scaled by the display rectangle's
            // width and height and placed at its gump-offset corner.
            Texture2D hueColorTexture = Graphics.GetColorTexture(_curHueColor);
            spriteBatch.Draw(hueColorTexture, new Vector2(X + _colorDisplayBounds.X, Y + _colorDisplayBounds.Y), hueColorTexture.Bounds,
                             Color.White, 0, Vector2.Zero, new Vector2(_colorDisplayBounds.Width, _colorDisplayBounds.Height), SpriteEffects.None, 0);

            //Hue Display

            InventoryItem itemInSlot = GetPhysicalItem();
            if(itemInSlot != null)
            {
                // The preview tints the item through OverrideHueColor for this draw call only and
                // sets it back to Transparent straight after, so the item's own HueColor stays
                // unchanged until Accept.
                itemInSlot.OverrideHueColor = _curHueColor;
                itemInSlot.DrawScreenCentered(spriteBatch, (int)(X + _itemDisplayBounds.X + _itemDisplayBounds.Width / 2),
                                              (int)(Y + _itemDisplayBounds.Y + _itemDisplayBounds.Height / 2), 1,1,0f);
                itemInSlot.OverrideHueColor = Color.Transparent;
            }

            _acceptButton.Draw(spriteBatch, X, Y, 1);
            _cancelButton.Draw(spriteBatch, X, Y, 1);

            _hueLeftButton.Draw(spriteBatch, X, Y, 1);
            _hueRightButton.Draw(spriteBatch, X, Y, 1);
            _satLeftButton.Draw(spriteBatch, X, Y, 1);
            _satRightButton.Draw(spriteBatch, X, Y, 1);
            _vibLeftButton.Draw(spriteBatch, X, Y, 1);
            _vibRightButton.Draw(spriteBatch, X, Y, 1);
            spriteBatch.End();
        }
    }
}
