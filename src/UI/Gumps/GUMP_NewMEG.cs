/*
 * Shows the player's minimap inside a fixed gump window with zoom and pan controls. Mouse input
 * arrives in gump-local coordinates through MousePressed, MouseMove and MouseUp, which set two
 * drag flags that drive the shared Zoom and _dragOffset values. The zoom buttons, the pan buttons
 * and the scroll wheel change those same two values. Draw reads them each frame: it pushes Zoom
 * into the minimap camera, wraps the horizontal offset by the map's column count, draws the map
 * clipped to the display rectangle, then draws the controls, slider and overlay on top.
 * IsButtonAtPoint tells the caller which presses this gump consumes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_NewMEG : UIElement
    {
        /// <summary>
        /// The compiled sheet texture and its name-to-rectangle dictionary supply every button
        /// image, the divider pieces, the slider knob and the overlay brace.
        /// </summary>
        private static string _spriteSheetPath = "SpriteSheets/Gumps/newMEGGumpCompiled";
        private static string _spriteSheetMapPath = "SpriteSheets/Gumps/newMEGGumpDict";

        protected static RasterizerState _scissorRasterizerState = new RasterizerState()
        {
            ScissorTestEnable = true
        };

        private GraphicalButton _centerButton;

        private GraphicalButton _zoomInButton;
        private GraphicalButton _zoomOutButton;

        private GraphicalButton _panUpButton;
        private GraphicalButton _panDownButton;
        private GraphicalButton _panLeftButton;
        private GraphicalButton _panRightButton;

        private int _zoomDisplayBarX;
        private int _zoomDisplayBarY;

        private Color gpsColor = new Color(0, 255, 0);

        private HoloGridSquare _holoGrid;

        /// <summary>
        /// Zoom is clamped to this range by every path that changes it: the buttons, the scroll
        /// wheel and slider dragging.
        /// </summary>
        private static float MIN_ZOOM = 0.25f;
        private static float MAX_ZOOM = 4.0f;

        /// <summary>
        /// Pan offset in map units, which are screen pixels divided by Zoom. Draw passes it negated
        /// and truncated to the minimap, and Center resets it to zero.
        /// </summary>
        private Vector2 _dragOffset = Vector2.Zero;
        private bool _dragging = false;

        /// <summary>
        /// Gump-local rectangle where the map is drawn and where a press can start a map drag. Draw
        /// adds the gump position to it to get the scissor rectangle.
        /// </summary>
        private Rectangle _mapDisplayBounds = new Rectangle(49, 98, 627, 374);

        private Vector2 _startDragPos = Vector2.Zero;
        private float Zoom = 1.0f;

        private Vector2 _tileDragOffset = Vector2.Zero;

        /// <summary>
        /// Press position divided by Zoom, minus the offset at press time. Subtracting it from
        /// later mouse positions rebuilds _dragOffset so the map follows the cursor.
        /// </summary>
        private Vector2 _dragStartLocalScreenPos = Vector2.Zero;

        private bool _draggingSlider = false;
        /// <summary>
        /// Gump-local zoom slider track, despite the name: Draw adds X and Y to it, and mouse code
        /// compares it with local mouse coordinates. Update overwrites it every frame, so this
        /// initial value holds only until the first Update.
        /// </summary>
        private Rectangle _zoomSliderScreenBounds = new Rectangle(606, 145, 6, 177);

        private Rectangle _dividerCapBounds;
        private Rectangle _dividerMidBounds;

        private Rectangle _zoomSliderBounds;

        private Rectangle _overlayBounds;

        private Texture2D _compiledTexture;

        /// <summary>
        /// The base texture region is 748 by 516. All button positions below are gump-local and are
        /// drawn relative to the gump's X and Y.
        /// </summary>
        public GUMP_NewMEG(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_meg_base"), new Rectangle(0, 0, 748, 516))
        {
            this._minimizeButton = new GraphicalButton(new Vector2(648, 39), _spriteSheetPath, _spriteSheetMapPath, null, "button_min_simple_press", "button_min_simple_hover", null, "button_min_simple_press", "button_min_simple_hover");
            this._minimizeButton.Pressed += new ButtonPressedHandler(this.MinimizeButtonPressed);
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            this._zoomOutButton = new GraphicalButton(new Vector2(585, 321), _spriteSheetPath, _spriteSheetMapPath, "icon_mapFunction_zoomOut", "icon_mapFunction_zoomOut_press", "icon_mapFunction_zoomOut_hover", "icon_mapFunction_zoomOut", "icon_mapFunction_zoomOut_press", "icon_mapFunction_zoomOut_hover");
            this._zoomOutButton.Pressed += new ButtonPressedHandler(this.ZoomOutButtonPressed);

            _zoomDisplayBarX = 74;
            _zoomDisplayBarY = 32;

            this._zoomInButton = new GraphicalButton(new Vector2(585, 96), _spriteSheetPath, _spriteSheetMapPath, "icon_mapFunction_zoomIn", "icon_mapFunction_zoomIn_press", "icon_mapFunction_zoomIn_hover", "icon_mapFunction_zoomIn", "icon_mapFunction_zoomIn_press", "icon_mapFunction_zoomIn_hover");
            this._zoomInButton.Pressed += new ButtonPressedHandler(this.ZoomInButtonPressed);

            this._centerButton = new GraphicalButton(new Vector2(585, 394), _spriteSheetPath, _spriteSheetMapPath, "icon_mapFunction_center", "icon_mapFunction_center_press", "icon_mapFunction_center_hover", "icon_mapFunction_center", "icon_mapFunction_center_press", "icon_mapFunction_center_hover");
            this._centerButton.Pressed += new ButtonPressedHandler(this.CenterButtonPressed);
            _centerButton._collisionClippingRect = new Rectangle(11, 11, 26, 26);

            // All four pan buttons share the same sprite names and differ only by rotation and
            // flip. Up uses the sprite unrotated, down turns it by pi (180 degrees), left by minus
            // 90 degrees, and right by 90 degrees with a horizontal flip.
            this._panUpButton = new GraphicalButton(new Vector2(581, 358), _spriteSheetPath, _spriteSheetMapPath, "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover", "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover");
            this._panUpButton.Pressed += new ButtonPressedHandler(this.PanUpButtonPressed);
            _panUpButton._collisionClippingRect = new Rectangle(11, 11, 32, 32);

            this._panDownButton = new GraphicalButton(new Vector2(581, 423), _spriteSheetPath, _spriteSheetMapPath, "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover", "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover");
            _panDownButton.Rotation = MathHelper.PiOver2 + MathHelper.PiOver2;
            this._panDownButton.Pressed += new ButtonPressedHandler(this.PanDownButtonPressed);
            _panDownButton._collisionClippingRect = new Rectangle(11, 11, 32, 32);

            this._panLeftButton = new GraphicalButton(new Vector2(549, 390), _spriteSheetPath, _spriteSheetMapPath, "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover", "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover");
            _panLeftButton.Rotation = -MathHelper.PiOver2;
            this._panLeftButton.Pressed += new ButtonPressedHandler(this.PanLeftButtonPressed);
            _panLeftButton._collisionClippingRect = new Rectangle(11, 11, 32, 32);

            this._panRightButton = new GraphicalButton(new Vector2(614, 390), _spriteSheetPath, _spriteSheetMapPath, "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover", "icon_mapFunction_pan", "icon_mapFunction_pan_press", "icon_mapFunction_pan_hover");
            _panRightButton.Rotation = MathHelper.PiOver2;
            _panRightButton.FlipHorizontally = true;
            this._panRightButton.Pressed += new ButtonPressedHandler(this.PanRightButtonPressed);
            _panRightButton._collisionClippingRect = new Rectangle(11, 11, 32, 32);

            this._compiledTexture = ContentHandler.GetTexture(_spriteSheetPath);

            // fetch divider coords from compliled sprite dict
            _dividerMidBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "gump_meg_divider");
            // Keeps a single one-pixel column, one pixel in from the divider sprite's left edge.
            // DrawDivider stretches that column to fill the space between the two caps.
            _dividerMidBounds.X += 1;
            _dividerMidBounds.Width = 1;
            _dividerCapBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "gump_meg_divider_cap");

            // fetch slider zoom remote location
            _zoomSliderBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "icon_mapFunction_zoomSlider");

            // fetch overlay coords from compliled sprite dict
            _overlayBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "gump_meg_brace");
        }


        public override void Update(GameTime gameTime, Hud hud)
        {
            // Resets the slider track to 606,150 with height 165 each frame. The slider drawing,
            // its hit rectangle and the drag-to-zoom mapping all read this value.
            _zoomSliderScreenBounds = new Rectangle(606, 150, 6, 165);
            base.Update(gameTime, hud);
            if (NewHUD.IsHovering(this))
            {
                // Converts the mouse position to gump-local coordinates by subtracting the gump
                // position, which is the space the buttons' rectangles use.
                float adjustedMouseX = GameInput._currentMouseState.X - X;
                float adjustedMouseY = GameInput._currentMouseState.Y - Y;
                if (!Hidden)
                {
                    _centerButton.Update(gameTime, adjustedMouseX, adjustedMouseY);
                    _zoomInButton.Update(gameTime, adjustedMouseX, adjustedMouseY);
                    _zoomOutButton.Update(gameTime, adjustedMouseX, adjustedMouseY);
                    _panUpButton.Update(gameTime, adjustedMouseX, adjustedMouseY);
                }
            }
        }

        protected void CenterButtonPressed(object sender, EventArgs e)
        {
            // Pan buttons step by 20 divided by Zoom map units, so each press moves the same
            // distance on screen. At Zoom 0.25 the step is 80 units, and at Zoom 4 it is 5.
            _dragOffset = Vector2.Zero;
        }

        protected void PanUpButtonPressed(object sender, EventArgs e)
        {
            _dragOffset += new Vector2(0, 20 / Zoom);
        }

        protected void PanDownButtonPressed(object sender, EventArgs e)
        {
            _dragOffset += new Vector2(0, -20 / Zoom);
        }

        protected void PanLeftButtonPressed(object sender, EventArgs e)
        {
            _dragOffset += new Vector2(20 / Zoom, 0);
        }

        protected void PanRightButtonPressed(object sender, EventArgs e)
        {
            _dragOffset += new Vector2(-20 / Zoom, 0);
        }

        protected void ZoomInButtonPressed(object sender, EventArgs e)
        {
            // Adds 0.1 per press and clamps at MAX_ZOOM. The scroll wheel uses a 0.2 step, and the
            // slider sets Zoom directly.
            Zoom += 0.1f;
            if (Zoom > MAX_ZOOM)
            {
                Zoom = MAX_ZOOM;
            }
        }

        protected void ZoomOutButtonPressed(object sender, EventArgs e)
        {
            Zoom -= 0.1f;
            if (Zoom < MIN_ZOOM)
            {
                Zoom = MIN_ZOOM;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            // Moves the gump-local map rectangle into screen space. The result is both the scissor
            // area passed to the minimap and the basis for its center point.
            Rectangle screenClippingRect = new Rectangle((int)X + _mapDisplayBounds.X,
                (int)Y + _mapDisplayBounds.Y,
                _mapDisplayBounds.Width,
                _mapDisplayBounds.Height);

            // The first batch draws only the window background, ending before the minimap draws,
            // so the map appears over the background.
            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, Graphics._scissorRasterizerState);

            spriteBatch.Draw(this._texture, new Vector2(this._x, this._y), _spriteBounds, Color.White);

            spriteBatch.End();

            // The map's center on screen. For example, with the gump at 0,0 it is 49 + 313 = 362
            // across and 98 + 187 = 285 down.
            Vector2 origin = new Vector2(screenClippingRect.X + (screenClippingRect.Width / 2),
                screenClippingRect.Y + (screenClippingRect.Height / 2));

            // Writes this gump's Zoom into the player's minimap camera every frame. The minimap
            // camera therefore keeps the last zoom set here.
            SpaceGame._playerEntity.Minimap.GetCamera().Zoom = Zoom;

            // consider rows for 'dimension scrolling'
            int numCols = SpaceGame._playerEntity._map.GetNumCols();
            Vector2 adjustedDragOffset = _dragOffset;
            // Wraps only the horizontal offset into the range from minus to plus half the column
            // count, using integer division. With 100 columns, an offset of 130 becomes 30 and
            // minus 70 becomes 30. _dragOffset itself is left unwrapped, and Y is never wrapped.
            while (adjustedDragOffset.X < -(numCols / 2))
            {
                adjustedDragOffset.X += numCols;
            }
            while (adjustedDragOffset.X > (numCols / 2))
            {
                adjustedDragOffset.X -= numCols;
            }

            // The offsets are negated and truncated toward zero before they reach the minimap.
            // This call sits between this method's Begin/End pairs, not inside either batch.
            SpaceGame._playerEntity.Minimap.Draw(spriteBatch, origin, screenClippingRect, true, true, true, false, -(int)(adjustedDragOffset.X), -(int)(adjustedDragOffset.Y));

            // begin drawing non-clipped stuff
            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, Graphics._scissorRasterizerState);

            // draw normal buttons
            _minimizeButton.Draw(spriteBatch, X, Y);
            _zoomInButton.Draw(spriteBatch, X, Y);
            _zoomOutButton.Draw(spriteBatch, X, Y);
            _centerButton.Draw(spriteBatch, X, Y);
            _panUpButton.Draw(spriteBatch, X, Y);
            _panDownButton.Draw(spriteBatch, X, Y);
            _panLeftButton.Draw(spriteBatch, X, Y);
            _panRightButton.Draw(spriteBatch, X, Y);

            // just draw the divider on top of the rendered map
            Rectangle localZoomSliderBounds = _zoomSliderScreenBounds;
            DrawDivider(spriteBatch, localZoomSliderBounds);

            // draw slider
            Vector2 centerScreenZoomSliderTop = new Vector2(X + _zoomSliderScreenBounds.X + (_zoomSliderScreenBounds.Width / 2), Y + _zoomSliderScreenBounds.Y + _zoomSliderScreenBounds.Height);
            Vector2 centerScreenZoomSliderBottom = new Vector2(centerScreenZoomSliderTop.X, Y + _zoomSliderScreenBounds.Y);

            // Maps Zoom onto 0 to 1 and then onto the track from its bottom end (0.25) up to its
            // top end (4). For Zoom 1 the value is 0.75 / 3.75 = 0.2, so the knob sits 0.2 × 165 =
            // 33 pixels above the bottom, at local Y 282.
            float sliderZoomValue = ((Zoom - MIN_ZOOM) / (MAX_ZOOM - MIN_ZOOM));
            var zoomSliderLocation = Vector2.Lerp(centerScreenZoomSliderTop, centerScreenZoomSliderBottom, sliderZoomValue);
            // Drawn with its origin at the knob's center, so the lerped point is the knob's
            // middle.
            spriteBatch.Draw(_compiledTexture, zoomSliderLocation, _zoomSliderBounds, Color.White, 0.0f,
                new Vector2(_zoomSliderBounds.Width / 2, _zoomSliderBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);

            // draw overlay
            spriteBatch.Draw(_compiledTexture, new Vector2(this._x, this._y), _overlayBounds, Color.White);

            // end drawing non-clipped stuff
            spriteBatch.End();
        }

        /// <summary>
        /// Repeats Draw's knob placement in gump-local space and returns the knob's rectangle.
        /// MousePressed uses it to start slider drags, and IsNonMapButtonAtPoint uses it to keep
        /// presses on the knob from starting a map drag.
        /// </summary>
        private Rectangle GetZoomSliderLocalRect()
        {
            Vector2 centerScreenZoomSliderTop = new Vector2(_zoomSliderScreenBounds.X + (_zoomSliderScreenBounds.Width / 2), _zoomSliderScreenBounds.Y + _zoomSliderScreenBounds.Height);
            Vector2 centerScreenZoomSliderBottom = new Vector2(centerScreenZoomSliderTop.X, _zoomSliderScreenBounds.Y);

            float sliderZoomValue = ((Zoom - MIN_ZOOM) / (MAX_ZOOM - MIN_ZOOM));
            var zoomSliderLocation = Vector2.Lerp(centerScreenZoomSliderTop, centerScreenZoomSliderBottom, sliderZoomValue);

            return new Rectangle((int)(zoomSliderLocation.X - (_zoomSliderBounds.Width / 2)), (int)(zoomSliderLocation.Y - (_zoomSliderBounds.Height / 2)), _zoomSliderBounds.Width, _zoomSliderBounds.Height);
        }

        public override void MouseMove(float localMouseX, float localMouseY)
        {
            base.MouseMove(localMouseX, localMouseY);

            _centerButton.MouseMove(localMouseX, localMouseY);
            _zoomInButton.MouseMove(localMouseX, localMouseY);
            _zoomOutButton.MouseMove(localMouseX, localMouseY);
            _panUpButton.MouseMove(localMouseX, localMouseY);
            _panDownButton.MouseMove(localMouseX, localMouseY);
            _panLeftButton.MouseMove(localMouseX, localMouseY);
            _panRightButton.MouseMove(localMouseX, localMouseY);

            if (_draggingSlider)
            {
                Rectangle localZoomSliderBounds = _zoomSliderScreenBounds;
                Vector2 centerScreenZoomSliderTop = new Vector2(X + localZoomSliderBounds.X + (localZoomSliderBounds.Width / 2), Y + localZoomSliderBounds.Y + localZoomSliderBounds.Height);
                Vector2 centerScreenZoomSliderBottom = new Vector2(centerScreenZoomSliderTop.X, Y + localZoomSliderBounds.Y);

                // Inverts the track so its top gives 1 and its bottom gives 0. For example, mouse
                // Y 150 gives Zoom 4, Y 315 gives 0.25, and Y 232.5 gives 0.5, which is Zoom
                // 2.125. Positions beyond the track are clamped below.
                var sliderOffsetAlpha = 1f - (localMouseY - localZoomSliderBounds.Y) / localZoomSliderBounds.Height;

                Zoom = MIN_ZOOM + (sliderOffsetAlpha * (MAX_ZOOM - MIN_ZOOM));
                if (Zoom < MIN_ZOOM)
                {
                    Zoom = MIN_ZOOM;
                }
                else if (Zoom > MAX_ZOOM)
                {
                    Zoom = MAX_ZOOM;
                }
            }

            if (_dragging)
            {
                // Scales the current position by the current Zoom and subtracts the stored start.
                // Dragging 40 pixels at Zoom 2 therefore shifts the offset by 20 map units.
                Vector2 localScreenMousePos = new Vector2(localMouseX, localMouseY);
                localScreenMousePos /= Zoom;
                _dragOffset = localScreenMousePos - _dragStartLocalScreenPos;
            }
        }

        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);

            _centerButton.MouseDown(localMouseX, localMouseY);
            _zoomInButton.MouseDown(localMouseX, localMouseY);
            _zoomOutButton.MouseDown(localMouseX, localMouseY);
            _panUpButton.MouseDown(localMouseX, localMouseY);
            _panDownButton.MouseDown(localMouseX, localMouseY);
            _panLeftButton.MouseDown(localMouseX, localMouseY);
            _panRightButton.MouseDown(localMouseX, localMouseY);

            // A press on the slider knob starts a slider drag, which MouseMove then turns into
            // zoom changes until MouseUp.
            if (GeomUtils.IsWithinBounds(localMouseX, localMouseY, GetZoomSliderLocalRect()))
            {
                _draggingSlider = true;
            }

            // The knob lies inside _mapDisplayBounds, so excluding controls here keeps a single
            // press from driving both the slider and the map.
            if (!_dragging // if we're not dragging
                && !IsNonMapButtonAtPoint(localMouseX, localMouseY)
                && GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds)) // and this mouse-press location is on the map not a button
            {
                _dragging = true;
                // Stores the press position minus the current offset. The first MouseMove at the
                // same spot then reproduces the current offset instead of jumping.
                _dragStartLocalScreenPos = new Vector2(localMouseX, localMouseY) / Zoom - _dragOffset;
            }
        }

        /// <summary>
        /// Determines whether this hud element is within the non-click-dragging-map bounds
        /// Useful for clicks that should not consider map clicks, see MousePressed
        /// </summary>
        public bool IsNonMapButtonAtPoint(float localMouseX, float localMouseY)
        {
            // Checks each control in turn and returns at the first hit, including the slider knob.
            // Pan direction does not matter here, only whether any control is under the point.
            if (_centerButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_zoomInButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_zoomOutButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_panUpButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_panDownButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_panLeftButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_panRightButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (GeomUtils.IsWithinBounds(localMouseX, localMouseY, GetZoomSliderLocalRect()))
            {
                return true;
            }
            return false;
        }

        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);

            _centerButton.MouseUp(localMouseX, localMouseY);
            _zoomInButton.MouseUp(localMouseX, localMouseY);
            _zoomOutButton.MouseUp(localMouseX, localMouseY);
            _panUpButton.MouseUp(localMouseX, localMouseY);
            _panDownButton.MouseUp(localMouseX, localMouseY);
            _panLeftButton.MouseUp(localMouseX, localMouseY);
            _panRightButton.MouseUp(localMouseX, localMouseY);

            // Both drags end on any release, wherever the mouse is.
            _dragging = false;
            _draggingSlider = false;
        }

        public override void ScrollUp()
        {
            // Each wheel notch changes Zoom by 0.2 in either direction, clamped to MIN_ZOOM and
            // MAX_ZOOM.
            Zoom += 0.2f;
            if (Zoom > MAX_ZOOM)
            {
                Zoom = MAX_ZOOM;
            }
        }

        public override void ScrollDown()
        {
            Zoom -= 0.2f;
            if (Zoom < MIN_ZOOM)
            {
                Zoom = MIN_ZOOM;
            }
        }

        public void DrawDivider(SpriteBatch spriteBatch, Rectangle localDividerBounds)
        {
            // The top cap is placed 2 pixels left of and 11 pixels above the given track, in
            // screen space. Each piece is drawn at its position plus half its size, with the
            // origin at its center, so rotation happens in place.
            Vector2 dividerTopCapLocation = new Vector2(X + localDividerBounds.X - 2, Y + localDividerBounds.Y - 11);
            spriteBatch.Draw(_compiledTexture, dividerTopCapLocation + new Vector2(_dividerCapBounds.Width / 2, _dividerCapBounds.Height / 2), _dividerCapBounds, Color.White, -MathHelper.PiOver2, new Vector2(_dividerCapBounds.Width / 2, _dividerCapBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
            // The caps are turned a quarter turn, so their Width becomes their vertical extent.
            // The middle strip fills what remains of the track: for the 165-pixel track it is 165
            // minus twice the cap width.
            int centerHeight = localDividerBounds.Height - (_dividerCapBounds.Width * 2);
            Vector2 dividerCenterLocation = new Vector2(dividerTopCapLocation.X + 5, dividerTopCapLocation.Y + _dividerCapBounds.Width - 5);
            // The one-pixel column is scaled horizontally by centerHeight, then rotated 90 degrees
            // so that length runs down the screen.
            spriteBatch.Draw(_compiledTexture, dividerCenterLocation + new Vector2(0, _dividerMidBounds.Height / 2), _dividerMidBounds, Color.White, MathHelper.PiOver2, new Vector2(0, _dividerMidBounds.Height / 2), new Vector2(centerHeight, 1), SpriteEffects.None, 0);
            // The bottom cap starts below the top cap and the strip. It is rotated the opposite
            // way to the top cap, so the two face each other.
            Vector2 dividerBottomCapLocation = new Vector2(dividerTopCapLocation.X, dividerTopCapLocation.Y + _dividerCapBounds.Width + centerHeight);
            spriteBatch.Draw(_compiledTexture, dividerBottomCapLocation + new Vector2(_dividerCapBounds.Width / 2, _dividerCapBounds.Height / 2), _dividerCapBounds, Color.White, MathHelper.PiOver2, new Vector2(_dividerCapBounds.Width / 2, _dividerCapBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
        }

        /// <summary>
        ///  Returns whether or not mouse down events here should be consumed
        /// </summary>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            // if base button
            if (base.IsButtonAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            // if a map click
            if (GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds))
            {
                return true;
            }
            // if any other
            return IsNonMapButtonAtPoint(localMouseX, localMouseY);
        }
    }
}
