/*
 * Shows a rune panel with a minimize button; when its attached XenoidLocationMarker has a mark,
 * Draw adds the marker's screenshot and an overlay texture over the base element.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_XenoidRune : UIElement
    {
        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        Texture2D _overlayTexture = null;
        public XenoidLocationMarker LocationMarker = null;
        /// <summary>
        /// The panel covers a 206 by 210 region of its texture and puts the minimize button at
        /// (174, 95), the same size and spot as on the marker panel.
        /// </summary>
        public GUMP_XenoidRune(int posX, int posY)
            : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_runeWIP"), new Rectangle(0, 0, 206, 210))
        {
            _minimizeButton = new GraphicalButton(new Vector2(174, 95), _spriteSheetPath, _spriteSheetMapPath, "menu_min_xenoid", "menu_min_xenoid_press", "menu_min_xenoid_hover", "menu_min_xenoid", "menu_min_xenoid_press", "menu_min_xenoid_hover");
            _minimizeButton.Pressed += new ButtonPressedHandler(MinimizeButtonPressed);
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            _overlayTexture = ContentHandler.GetTexture("Sprites/Gumps/gump_runeWIP_overlay");
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            if (LocationMarker != null && LocationMarker.Marked)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
                // Placed as on the marker panel: rotated 270 degrees and flipped vertically about
                // its center, which sits half the screenshot's size past offset (34, 16); the
                // overlay, a separate texture here, is drawn after it at the panel origin.
                spriteBatch.Draw(LocationMarker._screenshotTexture, new Vector2(_x + 34 + LocationMarker._screenshotTexture.Width / 2, _y + 16 + LocationMarker._screenshotTexture.Height / 2), LocationMarker._screenshotTexture.Bounds, Color.White, 270 * (float)Math.PI / 180f, new Vector2(LocationMarker._screenshotTexture.Width / 2, LocationMarker._screenshotTexture.Height / 2), Vector2.One, SpriteEffects.FlipVertically, 0);
                spriteBatch.Draw(_overlayTexture, new Vector2(_x, _y), null, Color.White);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Only the base element's buttons count, since this panel adds none of its own.
        /// </summary>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (base.IsButtonAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            return false;
        }
    }
}
