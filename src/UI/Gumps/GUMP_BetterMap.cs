/*
 * Shows a large map panel with zoom-out, zoom-in and center buttons, a zoom track with a sliding
 * indicator, and the player's minimap drawn into a clipped viewport. The buttons and the scroll
 * wheel change Zoom, and every Draw copies Zoom onto the minimap camera. Panning comes from the
 * mouse. MousePressed inside the viewport starts a drag, MouseMove turns pointer movement into
 * _dragOffset, and MouseUp ends the drag. Draw passes that offset, divided by Zoom, to the
 * minimap, and the center button clears it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_BetterMap : UIElement
    {
        /// <summary>
        /// Sprite sheet and its name map, shared by every button built in the constructor.
        /// </summary>
        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        /// <summary>
        /// Static, so one instance serves every map gump; it turns on the scissor test for the
        /// batch that draws the frame, buttons and zoom track.
        /// </summary>
        protected static RasterizerState _scissorRasterizerState = new RasterizerState() { ScissorTestEnable = true };

        private GraphicalButton _centerButton;

        private GraphicalButton _zoomInButton;
        private GraphicalButton _zoomOutButton;

        private int _zoomDisplayBarX;
        private int _zoomDisplayBarY;

        /// <summary>
        /// Ends of the zoom track: Draw puts the indicator at the left end for MIN_ZOOM and at the
        /// right end for MAX_ZOOM.
        /// </summary>
        private static float MIN_ZOOM = 0.25f;
        private static float MAX_ZOOM = 4.0f;

        /// <summary>
        /// Map viewport in gump-local pixels, spanning 8,56 to 504,342 inside the 512 by 350 frame.
        /// Draw shifts it by the gump position to build the clip rectangle, and MousePressed and
        /// IsButtonAtPoint test the local mouse against it.
        /// </summary>
        private Rectangle _mapDisplayBounds = new Rectangle(8, 56, 512 - 16, 350 - 64);

        private Color gpsColor = new Color(0, 255, 0);

        /// <summary>
        /// Pan in screen pixels, built up over all drags; zero means the map is centered.
        /// </summary>
        private Vector2 _dragOffset = Vector2.Zero;
        private Vector2 _startDragPos = Vector2.Zero;
        /// <summary>
        /// Current zoom; each Draw copies it to the minimap camera.
        /// </summary>
        private float Zoom = 1;

        private HoloGridSquare _holoGrid;

        private bool _dragging;

        public GUMP_BetterMap(int posX, int posY)
            : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/largemap_placeholder"), new Rectangle(0, 0, 512, 350))
        {
            _minimizeButton = new GraphicalButton(new Vector2(462, 27), _spriteSheetPath, _spriteSheetMapPath, "menu_min", "menu_min_press", "menu_min_hover", "menu_min", "menu_min_press", "menu_min_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;

            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            _zoomOutButton = new GraphicalButton(new Vector2(38, 17), _spriteSheetPath, _spriteSheetMapPath, "map_button_zoomOut", "map_button_zoomOut_press", "map_button_zoomOut_hover", "map_button_zoomOut", "map_button_zoomOut_press", "map_button_zoomOut_hover");
            _zoomOutButton.Pressed += ZoomOutButtonPressed;
            _zoomOutButton._collisionClippingRect = new Rectangle(16, 16, 16, 16);

            _zoomDisplayBarX = 74;
            _zoomDisplayBarY = 32;

            // Placed past the zoom track at 74 + 120 + 12 - 12 = 194.
            _zoomInButton = new GraphicalButton(new Vector2(_zoomDisplayBarX + 120 + 12 - 12, 17), _spriteSheetPath, _spriteSheetMapPath, "map_button_zoomIn", "map_button_zoomIn_press", "map_button_zoomIn_hover", "map_button_zoomIn", "map_button_zoomIn_press", "map_button_zoomIn_hover");
            _zoomInButton.Pressed += ZoomInButtonPressed;
            _zoomInButton._collisionClippingRect = new Rectangle(16, 16, 16, 16);

            // Sits 24 px right of zoom-in, at 74 + 120 + 12 + 24 - 12 = 218.
            _centerButton = new GraphicalButton(new Vector2(_zoomDisplayBarX + 120 + 12 + 24 - 12, 17), _spriteSheetPath, _spriteSheetMapPath, "map_button_center", "map_button_center_press", "map_button_center_hover", "map_button_center", "map_button_center_press", "map_button_center_hover");
            _centerButton.Pressed += CenterButtonPressed;
            _centerButton._collisionClippingRect = new Rectangle(16, 16, 16, 16);
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);

            // Buttons get input only while the pointer is over this gump and it isn't hidden, and
            // the coordinates are made gump-local first.
            if (NewHUD.IsHovering(this))
            {
                float localMouseX = GameInput._currentMouseState.X - X;
                float localMouseY = GameInput._currentMouseState.Y - Y;

                if (!Hidden)
                {
                    _centerButton.Update(gameTime, localMouseX, localMouseY);
                    _zoomInButton.Update(gameTime, localMouseX, localMouseY);
                    _zoomOutButton.Update(gameTime, localMouseX, localMouseY);
                }
            }
        }

        protected void CenterButtonPressed(object sender, EventArgs e)
        {
            _dragOffset = Vector2.Zero;
        }

        protected void ZoomInButtonPressed(object sender, EventArgs e)
        {
            // The zoom-in step is not clamped. Zoom can rise above MAX_ZOOM, which pushes the
            // indicator off its track.
            Zoom += 0.1f;
        }

        protected void ZoomOutButtonPressed(object sender, EventArgs e)
        {
            // Steps down by 0.1 and floors at MIN_ZOOM: from 0.3 the step gives about 0.2, which
            // is set to 0.25.
            Zoom -= 0.1f;
            if (Zoom < MIN_ZOOM)
            {
                Zoom = MIN_ZOOM;
            }
        }

        private static void DrawPoint(SpriteBatch spriteBatch, Vector2 location)
        {
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            // Screen-space copy of the viewport, handed to the minimap as its clip area.
            Rectangle scissorBounds = new Rectangle((int)X + _mapDisplayBounds.X, (int)Y + _mapDisplayBounds.Y, _mapDisplayBounds.Width, _mapDisplayBounds.Height);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, SpaceGame._gumpDepthState, _scissorRasterizerState);

            spriteBatch.Draw(_texture, new Vector2(_x, _y), _spriteBounds, Color.White);
            _minimizeButton.Draw(spriteBatch, X, Y, 1);

            _zoomInButton.Draw(spriteBatch, X, Y, 1);
            _zoomOutButton.Draw(spriteBatch, X, Y, 1);
            _centerButton.Draw(spriteBatch, X, Y, 1);

            spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, new Vector2((int)(X + _zoomDisplayBarX), (int)(Y + _zoomDisplayBarY)), SpaceGame._playerEntity.AIEntity._zoomDisplayBar, Color.White);

            // The indicator's path runs from 6 to 118 px into the bar, which makes it 112 px long,
            // at a fixed 5 px below the bar's top.
            int start_x = (int)X + _zoomDisplayBarX + 6;
            int start_y = (int)Y + _zoomDisplayBarY + 5;

            int end_x = (int)X + _zoomDisplayBarX + 118;
            int end_y = (int)Y + _zoomDisplayBarY + 5;

            Vector2 startVector = new Vector2(start_x, start_y);
            Vector2 endVector = new Vector2(end_x, end_y);

            // Fraction of the zoom range covered. At Zoom 1, (1 - 0.25) / 3.75 = 0.2, so the
            // indicator sits 0.2 × 112 ≈ 22 px along the track.
            float norm = (Zoom - MIN_ZOOM) / (MAX_ZOOM - MIN_ZOOM);

            Vector2 lerpPos = Vector2.Lerp(startVector, endVector, norm);

            spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, lerpPos, SpaceGame._playerEntity.AIEntity._zoomDisplayIndicator, Color.White);

            spriteBatch.End();

            // Center of the viewport in screen pixels.
            Vector2 displayMapCenter = new Vector2(scissorBounds.X + scissorBounds.Width / 2, scissorBounds.Y + scissorBounds.Height / 2);
            SpaceGame._playerEntity.Minimap.GetCamera().Zoom = Zoom;
            // The pan is negated and divided by Zoom before the int cast. A 40 px drag to the
            // right passes -20 at Zoom 2 and -80 at Zoom 0.5.
            SpaceGame._playerEntity.Minimap.Draw(spriteBatch, displayMapCenter, scissorBounds, true, true, true, true, (int)(-_dragOffset.X/Zoom), (int)(-_dragOffset.Y/Zoom));
        }

        public override void MouseMove(float localMouseX, float localMouseY)
        {
            base.MouseMove(localMouseX, localMouseY);

            _centerButton.MouseMove(localMouseX, localMouseY);

            _zoomInButton.MouseMove(localMouseX, localMouseY);
            _zoomOutButton.MouseMove(localMouseX, localMouseY);

            // During a drag the offset is the pointer position minus the anchor set in
            // MousePressed, which equals the press-time offset plus the movement since the press.
            if (_dragging)
            {
                Vector2 localMouseScreenPos = new Vector2(localMouseX, localMouseY);

                _dragOffset = localMouseScreenPos - _dragStartLocalScreenPos;

            }
        }

        Vector2 _tileDragOffset = Vector2.Zero;

        /// <summary>
        /// Anchor of the current drag: the press position minus the offset already in effect.
        /// </summary>
        Vector2 _dragStartLocalScreenPos = Vector2.Zero;

        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);

            _centerButton.MouseDown(localMouseX, localMouseY);

            _zoomInButton.MouseDown(localMouseX, localMouseY);
            _zoomOutButton.MouseDown(localMouseX, localMouseY);

            // A drag starts only from a press inside the viewport. The buttons lie above y 56, so
            // pressing them doesn't pan.
            if (!_dragging)
            {
                if (GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds))
                {
                    _dragging = true;

                    Vector2 localMouseScreenPos = new Vector2(localMouseX, localMouseY);

                    // Subtracting the current offset lets drags add up. With offset (30, 0) and a
                    // press at (100, 100), the anchor is (70, 100), and moving to (110, 100) gives
                    // offset (40, 0).
                    _dragStartLocalScreenPos = localMouseScreenPos - _dragOffset;

                }
            }
        }

        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);

            _centerButton.MouseUp(localMouseX, localMouseY);

            _zoomInButton.MouseUp(localMouseX, localMouseY);
            _zoomOutButton.MouseUp(localMouseX, localMouseY);

            // Ends any drag, wherever the button is released; the offset is kept.
            _dragging = false;
        }

        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (base.IsButtonAtPoint(localMouseX, localMouseY)) return true;

            // The whole viewport counts as a button point, in addition to the base hit area and
            // the three map buttons.
            if (GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds)) return true;


            if (_centerButton.IsAtPoint(localMouseX, localMouseY)) return true;

            if (_zoomInButton.IsAtPoint(localMouseX, localMouseY)) return true;
            if (_zoomOutButton.IsAtPoint(localMouseX, localMouseY)) return true;

            return false;
        }

        public override void ScrollUp()
        {
            // Wheel steps are 0.2, clamped at MAX_ZOOM: 3.9 becomes 4.1 and is set back to 4.0.
            Zoom += 0.2f;
            if (Zoom > MAX_ZOOM)
            {
                Zoom = MAX_ZOOM;
            }
        }

        public override void ScrollDown()
        {
            // The wheel floors zoom at 0.3, so only the zoom-out button reaches 0.25.
            Zoom -= 0.2f;
            if (Zoom < 0.3f)
            {
                Zoom = 0.3f;
            }
        }
    }
}
