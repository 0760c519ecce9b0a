/*
 * Draws a compact map panel and sets ShowOutOfMenu on itself. Draw renders a half-transparent
 * underlay, then the player's Minimap inside a 168x168 area inset 3 pixels, then an overlay frame
 * and the minimize button. Update fades that button in while the player's menu is open and out
 * otherwise, changing its alpha by 2 per second and keeping it within 0..1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_Minimap : UIElement
    {

        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        private Texture2D _hudTexture;
        private Rectangle _overlaySpriteBounds;

        /// <summary>
        /// Minimize button alpha, from 0 (invisible) to 1 (opaque). A full fade takes half a
        /// second.
        /// </summary>
        private float _minimizeAlpha;

        private int ZoomLevel = 1;

        /// <summary>
        /// Panel width and height come from the underlay texture, while the overlay frame is a
        /// named region of the shared HUD sheet.
        /// </summary>
        public GUMP_Minimap(int posX, int posY) : base(posX, posY) {
            _texture = ContentHandler.GetTexture("Sprites/Gumps/minimap_underlay");
            _spriteBounds = _texture.Bounds;

            _hudTexture = ContentHandler.GetTexture(_spriteSheetPath);
            _overlaySpriteBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "minimap_overlay");

            _width = _spriteBounds.Width;
            _height = _spriteBounds.Height;

            _minimizeButton = new GraphicalButton(new Vector2(146, 0), _spriteSheetPath, _spriteSheetMapPath, "menu_min", "menu_min_press", "menu_min_hover",
                "menu_min", "menu_min_press", "menu_min_hover");
            _minimizeButton.Pressed += new ButtonPressedHandler(MinimizeButtonPressed);
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            this.ShowOutOfMenu = true;
        }

        public override void Update(GameTime gameTime, Hud hud) {
            base.Update(gameTime, hud);

            if (SpaceGame._playerEntity.IsMenuOpen) {
                // Example: at 60 frames per second each frame adds about 0.033, so the button
                // becomes fully opaque after about 15 frames.
                _minimizeAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_minimizeAlpha > 1) {
                    _minimizeAlpha = 1;
                }

            } else {
                _minimizeAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_minimizeAlpha < 0) {
                    _minimizeAlpha = 0;
                }
            }
        }


        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected) {

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            spriteBatch.Draw(_texture, new Vector2(_x, _y), _spriteBounds, Color.White * 0.5f);
            spriteBatch.End();

            int mapSize = 174;

            float worldCenterX = (SpaceGame._playerEntity.CurGlobalCenter.X / 32f);
            float worldCenterY = (SpaceGame._playerEntity.CurGlobalCenter.Y / 32f);

            // Camera zoom is set back to 1 on every draw before the Minimap renders.
            SpaceGame._playerEntity.Minimap.GetCamera().Zoom = 1;

            // 174 - 6 = 168, so the map sits 3 pixels inside the frame on every side.
            SpaceGame._playerEntity.Minimap.Draw(spriteBatch, new Rectangle((int)X + 3, (int)Y + 3, mapSize - 6, mapSize - 6), false, true, false, true);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            spriteBatch.Draw(_hudTexture, new Vector2(_x, _y), _overlaySpriteBounds, Color.White);

            if (_minimizeButton != null){
                _minimizeButton.Draw(spriteBatch, X, Y, _minimizeAlpha);
            }
            spriteBatch.End();
        }
    }
}
