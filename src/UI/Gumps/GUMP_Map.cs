/*
 * Draws a large map panel made of the panel texture, three buttons, a zoom bar whose marker slides
 * with ZoomLevel, and a HoloGridSquare grid clipped to the map area. Update keeps the grid pinned
 * to the panel's current X and Y. It also passes the buttons mouse coordinates made panel-local by
 * subtracting that origin, and the mouse handlers forward those same local coordinates to every
 * button. A press inside the map area records the drag origin and the centre block at that moment.
 * DrawPoint turns a world position into map pixels and pins points that fall outside onto the map
 * edge as rotated arrows.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_Map : UIElement
    {

        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        /// <summary>
        /// Map area in panel-local pixels. Draw shifts it by X,Y to build the scissor rectangle,
        /// while MousePressed and IsButtonAtPoint test local mouse coordinates against it directly.
        /// </summary>
        private Rectangle _mapDisplayBounds = new Rectangle(8, 56, 496, 286);

        /// <summary>
        /// Shared by every instance. The scissor test must be enabled in the rasterizer state,
        /// otherwise setting ScissorRectangle in Draw would not clip anything.
        /// </summary>
        protected static RasterizerState _scissorRasterizerState = new RasterizerState() { ScissorTestEnable = true };

        /// <summary>
        /// Map centre in block units (world pixels divided by 32, as in DrawPoint). MousePressed
        /// copies these into origCenterBlockX/Y when a drag starts.
        /// </summary>
        public int CenterBlockX;
        public int CenterBlockY;

        private bool _draggingOnMap;
        private Vector2 _draggingOrigin = Vector2.Zero;
        private Vector2 _curDragOffset = Vector2.Zero;
        private int origCenterBlockX;
        private int origCenterBlockY;

        private string _youAreHereString = "YOU";
        private Vector2 _youAreHereStringSize;
        /// <summary>
        /// Top of the zoom range, used only to place the zoom bar marker: ZoomLevel 1 puts it at
        /// the bar's left end and 17 at its right end.
        /// </summary>
        private static int MAX_ZOOM_LEVEL = 17;
        public int ZoomLevel = 1;

        Color gpsColor = new Color(0, 255, 0);

        private GraphicalButton _centerButton;
        private GraphicalButton _zoomInButton;
        private GraphicalButton _zoomOutButton;

        private GraphicalButton _neutralPanButton;
        private GraphicalButton _panLeftButton;
        private GraphicalButton _panRightButton;
        private GraphicalButton _panUpButton;
        private GraphicalButton _panDownButton;

        private int _zoomDisplayBarX, _zoomDisplayBarY;

        private HoloGridSquare _holoGrid;

        /// <summary>
        /// The panel image region is 512x350, and every button position is panel-local. With the
        /// bar at x 74, the zoom-in button lands at 74+132-12 = 194 and the centre button 24 pixels
        /// further right at 218.
        /// </summary>
        public GUMP_Map(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/largemap_placeholder"), new Rectangle(0,0,512,350)) {
            _minimizeButton = new GraphicalButton(new Vector2(462, 27), _spriteSheetPath, _spriteSheetMapPath, "menu_min", "menu_min_press", "menu_min_hover",
                "menu_min", "menu_min_press", "menu_min_hover");
            _minimizeButton.Pressed += new ButtonPressedHandler(MinimizeButtonPressed);
            // Rectangle is a struct, so the tooltip region keeps the button's bounds as they were
            // at construction.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            // Measured once here because the label text never changes.
            _youAreHereStringSize = ContentHandler.SpriteFontSmall.MeasureString(_youAreHereString);

            _zoomOutButton = new GraphicalButton(new Vector2(38, 17), _spriteSheetPath, _spriteSheetMapPath, "map_button_zoomOut", "map_button_zoomOut_press", "map_button_zoomOut_hover",
                "map_button_zoomOut", "map_button_zoomOut_press", "map_button_zoomOut_hover");
            _zoomOutButton.Pressed += new ButtonPressedHandler(ZoomOutButtonPressed);
            // The three map buttons each get the same 16x16 _collisionClippingRect.
            _zoomOutButton._collisionClippingRect = new Rectangle(16,16,16,16);

            _zoomDisplayBarX = 74;
            _zoomDisplayBarY = 32;

            _zoomInButton = new GraphicalButton(new Vector2(_zoomDisplayBarX + 132 - 12, 17), _spriteSheetPath, _spriteSheetMapPath, "map_button_zoomIn", "map_button_zoomIn_press", "map_button_zoomIn_hover",
                "map_button_zoomIn", "map_button_zoomIn_press", "map_button_zoomIn_hover");
            _zoomInButton.Pressed += new ButtonPressedHandler(ZoomInButtonPressed);
            _zoomInButton._collisionClippingRect = new Rectangle(16, 16, 16, 16);

            _centerButton = new GraphicalButton(new Vector2(_zoomDisplayBarX + 132 + (24) - 12, 17), _spriteSheetPath, _spriteSheetMapPath, "map_button_center", "map_button_center_press", "map_button_center_hover",
                "map_button_center", "map_button_center_press", "map_button_center_hover");
            _centerButton.Pressed += new ButtonPressedHandler(CenterButtonPressed);
            _centerButton._collisionClippingRect = new Rectangle(16, 16, 16, 16);

        }

        public override void Update(GameTime gameTime, Hud hud) {
            base.Update(gameTime, hud);

            // The grid is created on the first Update, and Draw uses it without a null check, so
            // Update must run before the first Draw. Its height of 300 exceeds the 286-pixel map
            // area, and the scissor rectangle in Draw trims the excess.
            if (_holoGrid == null) {
                _holoGrid = new HoloGridSquare(X + 8, Y + 56, 496, 300, 16, 0.75f, 0.1f, 1);
            }

            // Reassigned every frame so the grid follows the panel when it moves.
            _holoGrid._x = X + 8;
            _holoGrid._y = Y + 56;

            _holoGrid.Update(gameTime);

            // Screen mouse position minus the panel origin gives the panel-local coordinates the
            // buttons work in.
            float localMouseX = GameInput._currentMouseState.X - X;
            float localMouseY = GameInput._currentMouseState.Y - Y;


            // Buttons are only updated while the panel is shown.
            if (!Hidden) {
                _centerButton.Update(gameTime, localMouseX, localMouseY);
                _zoomInButton.Update(gameTime, localMouseX, localMouseY);
                _zoomOutButton.Update(gameTime, localMouseX, localMouseY);
            }
        }

        protected void CenterButtonPressed(object sender, EventArgs e) {

        }

        protected void ZoomInButtonPressed(object sender, EventArgs e) {

        }
        protected void ZoomOutButtonPressed(object sender, EventArgs e) {

        }

        
        /// <summary>
        /// Integer division by 32 converts world pixels to blocks, and each block of offset from
        /// the centre becomes ZoomLevel pixels. Example: location (3200, 640) with centre block
        /// (90, 20), ZoomLevel 2 and mapCenter (256, 200) gives blocks (100, 20), diff (10, 0) and
        /// position (276, 200).
        /// </summary>
        private static void DrawPoint(SpriteBatch spriteBatch, Vector2 location, float scanRange, int direction, int centerBlockX, int centerBlockY, Vector2 mapCenter, int ZoomLevel, Rectangle drawRect) {
            int blockX = (int)location.X/32;
            int blockY = (int)location.Y/32;

            // Opacity drops linearly past scanRange and reaches 0 at twice scanRange; it then
            // serves as the chance of drawing this frame. Example: scanRange 100 at distance 150
            // gives 0.5, so the point shows on about half the frames. Beyond 200 the value is
            // negative and the point is never drawn.
            float opacity = 1;
            float distanceToPlayer = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, location.X, location.Y);
            if (distanceToPlayer > scanRange) {
                opacity = 1 - ((distanceToPlayer - scanRange) / scanRange);
            }

            if (MathUtils.random.NextDouble() < opacity) {

                int diffX = (blockX - centerBlockX);
                int diffY = (blockY - centerBlockY);

                Vector2 finalBlockPosition = new Vector2((int)(mapCenter.X + (diffX*ZoomLevel)), (int)(mapCenter.Y + (diffY*ZoomLevel)));

                // The passed-in direction is replaced. A value of -1 means the point lies inside
                // drawRect and selects the plain indicator below.
                direction = -1;

                // Clamping happens in drawRect-local space and the result is shifted back
                // afterwards. The Y checks run after the X checks, so a point past a corner ends
                // up with a top or bottom direction.
                finalBlockPosition -= new Vector2(drawRect.X, drawRect.Y);

                if (finalBlockPosition.X > drawRect.Width) {
                    finalBlockPosition.X = drawRect.Width;
                    direction = 1;
                }

                if (finalBlockPosition.X < 0) {
                    finalBlockPosition.X = 0;
                    direction = 3;
                }

                if (finalBlockPosition.Y > drawRect.Height) {
                    finalBlockPosition.Y = drawRect.Height;
                    direction = 2; 
                }

                if (finalBlockPosition.Y < 0) {
                    finalBlockPosition.Y = 0;
                    direction = 0;
                }

                finalBlockPosition += new Vector2(drawRect.X, drawRect.Y);

                // Arrow origin is the right end of _blueArrow's vertical middle, so that point
                // sits on the clamped edge position. Rotation is -π/2 for the top edge (0), π for
                // the left (3), π/2 for the bottom (2) and 0 for the right (1).
                if (direction == 0) {
                    spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, new Vector2((int)finalBlockPosition.X, (int)finalBlockPosition.Y), SpaceGame._playerEntity.AIEntity._blueArrow, Color.White, (float)(-Math.PI/2),
                            new Vector2(SpaceGame._playerEntity.AIEntity._blueArrow.Width, SpaceGame._playerEntity.AIEntity._blueArrow.Height / 2), new Vector2(1,1), SpriteEffects.None, 0);
                } else if (direction == 3) {
                    spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, new Vector2((int)finalBlockPosition.X, (int)finalBlockPosition.Y), SpaceGame._playerEntity.AIEntity._blueArrow, Color.White, (float)(Math.PI),
                            new Vector2(SpaceGame._playerEntity.AIEntity._blueArrow.Width, SpaceGame._playerEntity.AIEntity._blueArrow.Height / 2), new Vector2(1,1), SpriteEffects.None, 0);
                } else if (direction == 2) {
                    spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, new Vector2((int)finalBlockPosition.X, (int)finalBlockPosition.Y), SpaceGame._playerEntity.AIEntity._blueArrow, Color.White, (float)(Math.PI/2),
                            new Vector2(SpaceGame._playerEntity.AIEntity._blueArrow.Width, SpaceGame._playerEntity.AIEntity._blueArrow.Height / 2), new Vector2(1,1), SpriteEffects.None, 0);
                } else if (direction == 1) {
                    spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, new Vector2((int)finalBlockPosition.X, (int)finalBlockPosition.Y), SpaceGame._playerEntity.AIEntity._blueArrow, Color.White, 0f,
                            new Vector2(SpaceGame._playerEntity.AIEntity._blueArrow.Width, SpaceGame._playerEntity.AIEntity._blueArrow.Height / 2), new Vector2(1,1), SpriteEffects.None, 0);
                } else {
                    // A point inside the map draws the indicator centred on its exact float
                    // position at 75% scale, without rounding to whole pixels.
                    spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, finalBlockPosition, SpaceGame._playerEntity.AIEntity._POIIndicator, Color.White, 0,
                            new Vector2(SpaceGame._playerEntity.AIEntity._POIIndicator.Width/2, SpaceGame._playerEntity.AIEntity._POIIndicator.Height/2), new Vector2(0.75f,0.75f), SpriteEffects.None, 0);
                }
            }
        }


        /// <summary>
        /// Drawing uses two batches. The first draws the panel, buttons and zoom bar unclipped; the
        /// second draws the grid clipped to the map area.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected) {

            spriteBatch.Begin();
            spriteBatch.Draw(_texture, new Vector2(_x, _y), _spriteBounds, Color.White);

            if (_minimizeButton != null){
                _minimizeButton.Draw(spriteBatch, X, Y, 1.0f);
            }

            _zoomInButton.Draw(spriteBatch, X, Y, 1);
            _zoomOutButton.Draw(spriteBatch, X, Y, 1);
            _centerButton.Draw(spriteBatch, X, Y, 1);

            spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, new Vector2((int)(X + _zoomDisplayBarX), (int)(Y + _zoomDisplayBarY)), SpaceGame._playerEntity.AIEntity._zoomDisplayBar, Color.White);
            int overX = (int)X + _zoomDisplayBarX + 6;
            int overY = (int)Y + _zoomDisplayBarY + 5;

            int overX2 = (int)X + _zoomDisplayBarX + 118;
            int overY2 = (int)Y + _zoomDisplayBarY + 5;

            Vector2 start = new Vector2(overX, overY);
            Vector2 end = new Vector2(overX2, overY2);



            // Marker slides between local x 80 (74+6) and 192 (74+118). At ZoomLevel 9, progress =
            // 8/16 = 0.5, which places it at local x 136.
            float progress = ((float)ZoomLevel - 1) / ((float)MAX_ZOOM_LEVEL - 1);
            Vector2 zoomOffset = Vector2.Lerp(start, end, progress);

            spriteBatch.Draw(SpaceGame._playerEntity.AIEntity._texture, zoomOffset, SpaceGame._playerEntity.AIEntity._zoomDisplayIndicator, Color.White);

            spriteBatch.End();

            // The previous scissor rectangle is saved here and restored after End, so anything
            // drawn afterwards is not clipped to the map.
            Rectangle savedRect = spriteBatch.GraphicsDevice.ScissorRectangle;
            Rectangle mapDrawRect = new Rectangle((int)X + _mapDisplayBounds.X, (int)Y + _mapDisplayBounds.Y, _mapDisplayBounds.Width, _mapDisplayBounds.Height);

            // In Deferred mode the batch flushes at End, so the scissor rectangle assigned just
            // after Begin is already in effect when the grid is drawn.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, _scissorRasterizerState, null, Matrix.Identity);
            spriteBatch.GraphicsDevice.ScissorRectangle = mapDrawRect;

            _holoGrid.Draw(spriteBatch, false);


            spriteBatch.End();
            spriteBatch.GraphicsDevice.ScissorRectangle = savedRect;
                
        }

        public override void MouseMove(float localMouseX, float localMouseY) {
            base.MouseMove(localMouseX, localMouseY);

            _centerButton.MouseMove(localMouseX, localMouseY);
            _zoomInButton.MouseMove(localMouseX, localMouseY);
            _zoomOutButton.MouseMove(localMouseX, localMouseY);
        }

        /// <summary>
        /// A press inside the map area records the mouse origin and the current centre block, so a
        /// drag can be measured from where it began. The buttons receive the press either way.
        /// </summary>
        public override void MousePressed(float localMouseX, float localMouseY) {
            base.MousePressed(localMouseX, localMouseY);

            if (GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds)) {
                _draggingOnMap = true;
                _draggingOrigin = new Vector2(localMouseX, localMouseY);
                origCenterBlockX = CenterBlockX;
                origCenterBlockY = CenterBlockY;
            }

            _centerButton.MouseDown(localMouseX, localMouseY);
            _zoomInButton.MouseDown(localMouseX, localMouseY);
            _zoomOutButton.MouseDown(localMouseX, localMouseY);
        }

        public override void MouseUp(float localMouseX, float localMouseY) {
            base.MouseUp(localMouseX, localMouseY);

            _centerButton.MouseUp(localMouseX, localMouseY);
            _zoomInButton.MouseUp(localMouseX, localMouseY);
            _zoomOutButton.MouseUp(localMouseX, localMouseY);
        }

        /// <summary>
        /// The point belongs to this panel when it hits the base element, the map area, or any of
        /// the three map buttons.
        /// </summary>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY) {
            if (base.IsButtonAtPoint(localMouseX, localMouseY)) return true;
            if (GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds)) return true;
            if (_centerButton.IsAtPoint(localMouseX, localMouseY)) return true;
            if (_zoomInButton.IsAtPoint(localMouseX, localMouseY)) return true;
            if (_zoomOutButton.IsAtPoint(localMouseX, localMouseY)) return true;

            return false;
        }

        public override void ScrollUp() {
            // Converts the mouse to panel-local coordinates and tests it against the map area, the
            // same way ScrollDown does.
            float localMouseX = GameInput._currentMouseState.X - X;
            float localMouseY = GameInput._currentMouseState.Y - Y;

            GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds);
        }

        public override void ScrollDown() {
            float localMouseX = GameInput._currentMouseState.X - X;
            float localMouseY = GameInput._currentMouseState.Y - Y;

            GeomUtils.IsWithinBounds(localMouseX, localMouseY, _mapDisplayBounds);
        }
    }
}
