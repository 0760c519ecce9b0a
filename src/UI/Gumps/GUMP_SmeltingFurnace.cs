/*
 * Builds the smelting furnace window on top of the shared refining window: five sub-containers for
 * material, additive, fuel, firestarter and result, each with a tooltip region, plus sprites for a
 * fuel gauge, a progress bar and a glow. The base class holds the refining state read here, such
 * as _burningFuel, _fuelRemaining, _curFuelMax and _progressPercent. The button hooks are
 * overridden so that a light button and a put-out button share one spot, with _burningFuel
 * choosing which is live. Update pulses the glow while fuel burns and fades it otherwise, and Draw
 * paints glow, gauge and bar over the base drawing. RemoveItem also clears the removed item from
 * the additive slot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Network;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.UI.Gumps
{
    internal class GUMP_SmeltingFurnace : GUMP_Refining
    {
        private static string _smeltingFurnaceSpriteSheetPath = "SpriteSheets/Gumps/gump_refinement_smeltCompiled";
        private static string _smeltingFurnaceSpriteSheetMapPath = "SpriteSheets/Gumps/gump_refinement_smeltMap";
        private Rectangle _overlay0Bounds;
        private Rectangle _progressIndicatorMiddleBounds;

        private float _overlayActiveMinAlpha = .75f;
        private float _overlayAlpha;
        private bool _overlayBounce = false; // false: up | true: down
        private Color _textColor = new Color(255, 102, 0);

        public GUMP_SmeltingFurnace() : base("Sprites/Gumps/gump_refinement_smelt")
        {
            // Sub-container rectangles are in window pixels; the fuel slot accepts only items that
            // pass the FUEL restriction.
            _primaryMaterialSC = new SubContainer(new Rectangle(92, 51, 82, 50));
            _additiveSC = new SubContainer(new Rectangle(210, 51, 82, 50));
            _fuelSC = new SubContainer(new Rectangle(278, 149, 82, 50));
            _fuelSC.CurRestrictionType = SubContainer.RestrictionType.FUEL;
            _resultSC = new SubContainer(new Rectangle(151, 239, 80, 44));
            _firestarterSC = new SubContainer(new Rectangle(278, 223, 82, 50));
            // The firestarter slot holds a single item and only of the FIRESTARTER type.
            _firestarterSC.SingleItem = true;
            _firestarterSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
            _firestarterSC.ValidItemTypes = new List<InventoryItemType>() { InventoryItemType.FIRESTARTER };

            //for redirecting dropped items to the subcontainer they hit
            _itemSubContainers.Add(_primaryMaterialSC);
            _itemSubContainers.Add(_additiveSC);
            _itemSubContainers.Add(_firestarterSC);
            _itemSubContainers.Add(_fuelSC);
            _itemSubContainers.Add(_resultSC);

            _tooltipRegions.Add(new TooltipRegion(_primaryMaterialSC.Bounds, TooltipRegionType.INPUT_ITEMS));
            _tooltipRegions.Add(new TooltipRegion(_additiveSC.Bounds, TooltipRegionType.INPUT_ADDITIVE));
            _tooltipRegions.Add(new TooltipRegion(_fuelSC.Bounds, TooltipRegionType.INPUT_FUEL));
            _tooltipRegions.Add(new TooltipRegion(_resultSC.Bounds, TooltipRegionType.OUTPUT_ITEMS));
            _tooltipRegions.Add(new TooltipRegion(_firestarterSC.Bounds, TooltipRegionType.INPUT_FIRESTARTER));

            _spritesTexture = ContentHandler.GetTexture(_smeltingFurnaceSpriteSheetPath);
            _overlay0Bounds = ContentHandler.GetCompiledRectangle(_smeltingFurnaceSpriteSheetMapPath, "working_overlay_0");
            _fuelIndicatorTopBounds = ContentHandler.GetCompiledRectangle(_smeltingFurnaceSpriteSheetMapPath, "fuelIndicatorTop");
            _fuelIndicatorMiddleBounds = ContentHandler.GetCompiledRectangle(_smeltingFurnaceSpriteSheetMapPath, "fuelIndicatorMiddle");
            // Trims the gauge sprite to a one-pixel strip, one row below its top, which Draw
            // stretches vertically to the gauge length.
            _fuelIndicatorMiddleBounds.Y += 1;
            _fuelIndicatorMiddleBounds.Height = 1;

            _progressIndicatorMiddleBounds = ContentHandler.GetCompiledRectangle(_smeltingFurnaceSpriteSheetMapPath, "smelting_progress_bar");
            // Same one-pixel trim for the progress bar, so it can be scaled to any height.
            _progressIndicatorMiddleBounds.Y += 1;
            _progressIndicatorMiddleBounds.Height = 1;
            // Light and put-out buttons sit at the same spot, (160, 175); only one of them is
            // updated and drawn at a time, so a click reaches just the visible one.
            _refineButton = new GraphicalButton(new Vector2(160, 175),
                _smeltingFurnaceSpriteSheetPath, _smeltingFurnaceSpriteSheetMapPath,
                "light_up_inactive", "light_down_inactive", "light_up", "light_down");
            _refineButton.Pressed += RefineButtonPressed;

            _dowseButton = new GraphicalButton(new Vector2(160, 175),
                _smeltingFurnaceSpriteSheetPath, _smeltingFurnaceSpriteSheetMapPath,
                "putOut_up", "putOut_down",
                "putOut_up", "putOut_down");
            _dowseButton.Pressed += DowseButtonPressed;

            _minimizeButton = new GraphicalButton(new Vector2(336, 27),
                _smeltingFurnaceSpriteSheetPath, _smeltingFurnaceSpriteSheetMapPath,
                "button_min_simple_orange", "button_min_simple_orange_press", "button_min_simple_orange_hover",
                "button_min_simple_orange", "button_min_simple_orange_press", "button_min_simple_orange_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));
            _speedMod = 2;
        }

        protected override void UpdateGUMPButtons(GameTime gameTime)
        {
            // Input is taken only while the window is in the HUD's temporary UI list; the light
            // button is live while no fuel burns, the put-out button while it does.
            if (SpaceGame._hud._tempUIElements.Contains(this))
            {
                if (!_burningFuel)
                    _refineButton.UpdateNew(gameTime, X, Y);
                else
                    _dowseButton.UpdateNew(gameTime, X, Y);
            }
        }

        protected override void DrawGUMPButtons(SpriteBatch spriteBatch)
        {
            if (!_burningFuel)
                _refineButton.Draw(spriteBatch, X, Y, 1);
            else
                _dowseButton.Draw(spriteBatch, X, Y, 1);
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            // While burning the glow pulses at 0.5 per second: up to 1, then down to
            // _overlayActiveMinAlpha (0.75), then up again. From 0 the first climb takes 2 s, each
            // later half swing 0.5 s.
            if (_burningFuel)
            {
                if (_overlayBounce)
                {
                    if (_overlayAlpha > _overlayActiveMinAlpha)
                    {
                        _overlayAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 0.5f;
                        if (_overlayAlpha <= _overlayActiveMinAlpha)
                        {
                            _overlayAlpha = _overlayActiveMinAlpha;
                            _overlayBounce = false;
                        }
                    }
                }
                else
                {
                    if (_overlayAlpha < 1)
                    {
                        _overlayAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 0.5f;
                        if (_overlayAlpha >= 1.0)
                        {
                            _overlayAlpha = 1;
                            _overlayBounce = true;
                        }
                    }
                }
            }
            else
            {
                // Not burning: the glow fades at the same 0.5 per second, from full to 0 in 2 s,
                // clamped at 0.
                if (_overlayAlpha > 0)
                {
                    _overlayAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 0.5f;
                    if (_overlayAlpha < 0)
                    {
                        _overlayAlpha = 0;
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
            if (_overlayAlpha > 0)
                spriteBatch.Draw(_spritesTexture, new Vector2(X + 161, Y + 135), _overlay0Bounds, Color.White * _overlayAlpha);

            if (_fuelRemaining > 0)
            {
                // Fuel gauge is up to 46 pixels tall with its bottom at y = 182. Fuel 30 of 60
                // gives 0.5, len 23, a strip from y = 159 to 182.
                float maxLength = 46;
                float percentage = _fuelRemaining / _curFuelMax;
                int len = (int)(maxLength * percentage);
                spriteBatch.Draw(_spritesTexture, new Vector2(X + 62, Y + (182 - len)), _fuelIndicatorMiddleBounds, Color.White, 0.0f, Vector2.Zero, new Vector2(1, len), SpriteEffects.None, 0.0f);
                // The top cap sits directly above the strip, moving up as the fuel grows.
                spriteBatch.Draw(_spritesTexture, new Vector2(X + 62, Y + (182 - len) - _fuelIndicatorTopBounds.Height), _fuelIndicatorTopBounds, Color.White);
            }

            if (_progressPercent > 0)
            {
                // Progress bar is 28 pixels tall with its bottom at y = 170; progress 0.5 gives
                // len 14, drawn from y = 156.
                int height = 28;
                int len = (int)(height * _progressPercent);
                spriteBatch.Draw(_spritesTexture, new Vector2(X + 189, Y + (142 + height - len)), _progressIndicatorMiddleBounds, Color.White, 0.0f, Vector2.Zero, new Vector2(1, len), SpriteEffects.None, 0.0f);
            }

            spriteBatch.End();
        }

        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);
            // Walks backwards so RemoveAt does not shift entries not yet visited; each reference
            // to the item in the additive slot is dropped.
            for (int i= _additiveSC.Contents.Count - 1; i >= 0; --i)
            {
                if (_additiveSC.Contents[i] == item)
                {
                    _additiveSC.Contents.RemoveAt(i);
                }
            }
        }
    }
}
