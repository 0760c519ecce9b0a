/*
 * A gump with one slot that holds at most one item, which is snapped to a fixed spot. CanDropAt
 * first checks the prefab hosting the gump: on a SP_HephaestusHangarPodBay only item types listed
 * in AllowedItems may go in. It then rejects any item other than the one already present.
 * HasBattery reports whether the slot is filled.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Containers;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_HeatSinkBrace : PrefabGump
    {
        /// <summary>
        /// Item types accepted when the gump belongs to a SP_HephaestusHangarPodBay. The list
        /// starts empty, so nothing can be dropped there until it is filled.
        /// </summary>
        public List<InventoryItemType> AllowedItems = new List<InventoryItemType>();

        public GUMP_HeatSinkBrace()
            : base(0, 0, ContentHandler.GetTexture("Sprites/Gumps/gump_heatSink_brace"))
        {
            this._closeButtonCenter = new Vector2(175, 17);
            this._closeButtonRadius = 16;
            this._itemBounds = new Rectangle(0, 0, this._spriteBounds.Width, this._spriteBounds.Height);
            this._minimizeButton = new GraphicalButton(new Vector2(this._closeButtonCenter.X - 14, this._closeButtonCenter.Y - 14), Container._spriteSheetPath, Container._spriteSheetMapPath, "menu_min", "menu_min_press", "menu_min_hover", "menu_min", "menu_min_press", "menu_min_hover");
            this._minimizeButton.Pressed += new ButtonPressedHandler(this.MinimizeButtonPressed);
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle((int)this._minimizeButton.X, (int)this._minimizeButton.Y, this._minimizeButton.Width, this._minimizeButton.Height), TooltipRegionType.MENU_CLOSE));
        }

        /// <summary>
        /// Example: if the slot holds item A, dropping A again returns true because it is a move
        /// within the slot, while dropping item B returns false. An empty slot accepts any item
        /// that passes the prefab check.
        /// </summary>
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            if ((GetPhysicalStaticPrefab() is SP_HephaestusHangarPodBay) && !AllowedItems.Contains(item.NewInventoryItemType))
            {
                return false;
            }
            //don't allow more than one item
            if (this.Contents.Count > 0)
            {
                foreach (InventoryItem curItem in Contents)
                {
                    if (curItem != item)
                    {
                        return false;
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// When adjustPosition is set, the requested position is replaced with (72, 126) so the
        /// item always sits in the single slot; otherwise the caller's coordinates pass through
        /// unchanged.
        /// </summary>
        public override void moveItem(InventoryItem item, int localX, int localY, bool adjustPosition, int itemIndex = -1)
        {
            int x = localX;
            int y = localY;
            if (adjustPosition)
            {
                x = 72;
                y = 126;
            }
            base.moveItem(item, x, y, adjustPosition, itemIndex);
        }

        /// <summary>
        /// True when anything is in the slot; the item's type is not checked.
        /// </summary>
        public bool HasBattery()
        {
            if (this.Contents.Count > 0)
            {
                return true;
            }
            return false;
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
        }

        /// <summary>
        /// The minimize button is drawn in its own batch after the base gump.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
            if (this._minimizeButton != null)
            {
                this._minimizeButton.Draw(spriteBatch, this.X, this.Y, 1);
            }
            spriteBatch.End();
        }
    }
}
