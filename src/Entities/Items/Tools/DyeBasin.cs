/*
 * Builds a non-stackable, hueable tool that owns its own dye basin gump and whose Use only starts
 * item targeting. Every draw path draws the base sprite first, then the hue overlay region of the
 * same texture with the shared ColorShader set to the hue's colour texture and full desaturation,
 * and then resets those shader parameters. The hue used is OverrideHueColor, unless that is
 * Transparent, in which case HueColor is used. OpenGump places the gump at the item's screen
 * position: relative to its container when held, or projected through the camera when in the
 * world.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Tools
{
    /// <summary>
    /// A tool that is used to dye stuff
    /// </summary>
    internal class DyeBasin : Tool
    {
        /// <summary>
        /// A single gump for each basin, created in the constructor and bound to this item.
        /// </summary>
        GUMP_DyeBasin _dyeBasinGUMP;
        /// <summary>
        /// Source rectangle of the hue overlay sprite, looked up once and used by every overlay
        /// draw.
        /// </summary>
        Rectangle _overlayBounds;

        public DyeBasin()
            : base("dye_basin")
        {
            Name = "Dye Basin";
            Description = "A small wooden tub full of water that can be used to dye clothing and armor. You can change the color of the water by using Dye Pigments on the basin.";
            NewInventoryItemType = InventoryItemType.DYE_BASIN;
            _dyeBasinGUMP = new GUMP_DyeBasin();
            _dyeBasinGUMP.SetPhysicalItem(this);
            Stackable = false;
            _overlayBounds = ContentHandler.GetItemTextureBounds("dye_basin_hueOverlay");
            CanHue = true;
        }

        /// <summary>
        /// In a container, the position is the container origin plus LocalX and LocalY; with no
        /// container, it stays at screen zero.
        /// </summary>
        public void OpenGump()
        {
            Vector2 screenPos = Vector2.Zero;

            if (!IsInWorld)
            {
                Container curContainer = getContainer();

                if (curContainer != null)
                {
                    screenPos = new Vector2(curContainer.X + LocalX, curContainer.Y + LocalY);
                }
            }
            else
            {
                screenPos = SpaceGame.GetCamera().WorldToScreen(CurGlobalCenter);
            }

            // The gump is synced to HueColor, not OverrideHueColor, before it opens.
            _dyeBasinGUMP.SetHue(this.HueColor, true, true);

            _dyeBasinGUMP.Open(screenPos);
        }

        /// <summary>
        /// The base Use is not called; entering targeting mode with this basin is the whole action.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            GameInput.ItemTarget(this);
        }

        /// <summary>
        /// Nothing is drawn when the item has no map.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (_map == null)
            {
                return;
            }

            float xOffset = 0;

            // The map's loop offset applies only when the item is not attached to a Spriter plant.
            if (_attachedToSpriterPlant == null)
            {
                xOffset = _map.DetermineEntityLoopOffsetX(this);
            }

            Microsoft.Xna.Framework.Color hueColor = OverrideHueColor;

            if (hueColor == Microsoft.Xna.Framework.Color.Transparent)
            {
                hueColor = HueColor;
            }

            // Position is DisplayPos plus half the size, with half the size as origin, so the
            // rotation and SpriteRotationOffsetDeg pivot about the sprite's centre; the overlay
            // below uses the same geometry so the two line up.
            spriteBatch.Draw(InventoryTexture, new Vector2(xOffset + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2), new Rectangle(_spriteBounds.X, _spriteBounds.Y, _spriteBounds.Width, _spriteBounds.Height), TintColor * ObjAlpha, _rotation + (float)GeomUtils.DegreeToRadian(SpriteRotationOffsetDeg), new Vector2(Width / 2, Height / 2), 1, SpriteEffects.None, 0);

            // Overlay pass: the hue's colour texture becomes the shader's blend input, with
            // desaturation at 1.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(hueColor));
            Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);

            spriteBatch.Draw(InventoryTexture, new Vector2(xOffset + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2), new Rectangle(_overlayBounds.X, _overlayBounds.Y, _overlayBounds.Width, _overlayBounds.Height), TintColor * ObjAlpha, _rotation + (float)GeomUtils.DegreeToRadian(SpriteRotationOffsetDeg), new Vector2(Width / 2, Height / 2), 1, SpriteEffects.None, 0);

            // These shared shader parameters go back to a transparent blend and zero desaturation
            // so later draws do not keep this basin's hue.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }

        /// <summary>
        /// Position is truncated to whole pixels, and the tint is white times alpha, ignoring
        /// TintColor.
        /// </summary>
        public override void DrawScreenCentered(SpriteBatch spriteBatch, float screenX, float screenY, float scale, float alpha = 1, float rotation = 0)
        {
            Microsoft.Xna.Framework.Color hueColor = OverrideHueColor;

            if (hueColor == Microsoft.Xna.Framework.Color.Transparent)
            {
                hueColor = HueColor;
            }

            spriteBatch.Draw(InventoryTexture, new Vector2((int)screenX, (int)screenY), new Rectangle(_spriteBounds.X, _spriteBounds.Y, _spriteBounds.Width, _spriteBounds.Height), Color.White * alpha, rotation, new Vector2(Width / 2, Height / 2), scale, SpriteEffects.None, 0);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(hueColor));
            Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);

            spriteBatch.Draw(InventoryTexture, new Vector2((int)screenX, (int)screenY), new Rectangle(_overlayBounds.X, _overlayBounds.Y, _overlayBounds.Width, _overlayBounds.Height), Color.White * alpha, rotation, new Vector2(Width / 2, Height / 2), scale, SpriteEffects.None, 0);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }

        /// <summary>
        /// Example: a 64x32 sprite gives scaleX 0.625 and scaleY 1.25, so it is scaled to 0.625; a
        /// 20x20 sprite gives 2 and 2, which is clamped to 1, so small sprites are never enlarged.
        /// </summary>
        public override void DrawInSimpleContainer(SpriteBatch spriteBatch, Container container, Microsoft.Xna.Framework.Color tintColor, Microsoft.Xna.Framework.Color behindTint, Rectangle localItemCellBounds)
        {
            float finalScale = 1f;

            //fit the sprite in a 40x40 cell
            float scaleX = 40f / Width;
            float scaleY = 40f / Height;

            if (scaleX < scaleY)
            {
                finalScale = scaleX;
            }
            else
            {
                finalScale = scaleY;
            }

            if (finalScale > 1f)
            {
                finalScale = 1f;
            }

            Microsoft.Xna.Framework.Color hueColor = OverrideHueColor;

            if (hueColor == Microsoft.Xna.Framework.Color.Transparent)
            {
                hueColor = HueColor;
            }

            // The sprite is centred in the cell in unscaled UI units, then multiplied by
            // UIELEMENT_SCALE_VECTOR and offset by the container origin.
            spriteBatch.Draw(InventoryTexture, new Vector2((localItemCellBounds.X + localItemCellBounds.Width / 2 - (Width * finalScale) / 2) * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, (localItemCellBounds.Y + localItemCellBounds.Height / 2 - (Height * finalScale) / 2) * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), new Rectangle(_spriteBounds.X, _spriteBounds.Y, _spriteBounds.Width, _spriteBounds.Height), tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * finalScale, SpriteEffects.None, 0);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(hueColor));
            Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);

            spriteBatch.Draw(InventoryTexture, new Vector2((localItemCellBounds.X + localItemCellBounds.Width / 2 - (Width * finalScale) / 2) * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, (localItemCellBounds.Y + localItemCellBounds.Height / 2 - (Height * finalScale) / 2) * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), new Rectangle(_overlayBounds.X, _overlayBounds.Y, _overlayBounds.Width, _overlayBounds.Height), tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * finalScale, SpriteEffects.None, 0);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }

        /// <summary>
        /// Uses the item's own local position and Scale instead of fitting it to a cell.
        /// </summary>
        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Microsoft.Xna.Framework.Color tintColor, Microsoft.Xna.Framework.Color behindTint)
        {
            Microsoft.Xna.Framework.Color hueColor = OverrideHueColor;

            if (hueColor == Microsoft.Xna.Framework.Color.Transparent)
            {
                hueColor = HueColor;
            }

            spriteBatch.Draw(InventoryTexture, new Vector2((_localPosX) * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, (_localPosY) * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), new Rectangle(_spriteBounds.X, _spriteBounds.Y, _spriteBounds.Width, _spriteBounds.Height), tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * Scale, SpriteEffects.None, 0);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(hueColor));
            Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);

            spriteBatch.Draw(InventoryTexture, new Vector2((_localPosX) * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, (_localPosY) * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), new Rectangle(_overlayBounds.X, _overlayBounds.Y, _overlayBounds.Width, _overlayBounds.Height), tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * Scale, SpriteEffects.None, 0);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }
    }
}
