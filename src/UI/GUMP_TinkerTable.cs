/*
 * Shows a tinker table window with a single item slot and lists the tinker types allowed by the
 * held item in that slot. CanDropAt accepts only a HeldItem released over the slot.
 * HandleItemAddedToSubContainer then sends any earlier occupant back to the player's inventory,
 * scales the new item down to fit, centres it and stores it in _curItem. Draw reads _curItem to
 * lay out one label per tinker type. GrabbedItem and RemoveItem take items out of the slot again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Gumps;
using System.Collections.Generic;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI
{
    /// <summary>
    /// Window whose slot holds at most one item; _curItem mirrors that item as a HeldItem for
    /// drawing.
    /// </summary>
    class GUMP_TinkerTable : PrefabGump
    {
        private static string TINKER_TABLE_SPRITE_SHEET_PATH = "SpriteSheets/Gumps/tinkerTableCompiled";
        private static string TINKER_TABLE_DICT_PATH = "SpriteSheets/Gumps/tinkerTableDict";

        public SubContainer _itemSC;

        protected GraphicalButton _tinkerButton;

        private HeldItem _curItem;

        //display bounds, used to stamp out the tinker type amounts
        private static Rectangle _tinkerTypeDisplayBounds = new Rectangle(174, 71, 201, 192);

        public GUMP_TinkerTable() : base(0, 0, ContentHandler.GetTexture("Sprites/Gumps/gump_tinkering_table"))
        {
            // The item area covers the whole gump sprite.
            _itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);

            //Add buttons
            _minimizeButton = new GraphicalButton(new Vector2(354, -2), TINKER_TABLE_SPRITE_SHEET_PATH, TINKER_TABLE_DICT_PATH,
            "button_min_simple", "button_min_simple_press", "button_min_simple_hover",
            "button_min_simple", "button_min_simple_press", "button_min_simple_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;
            // The tooltip region has the same rectangle as the minimize button, so hovering it
            // shows the close tooltip.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height),
                TooltipRegionType.MENU_CLOSE));

            // The slot rectangle is in gump-local coordinates, which is why CanDropAt subtracts
            // the gump position before testing it.
            _itemSC = new SubContainer(new Rectangle(36, 133, 90, 62));
            _itemSC.Label = "Item";
            _itemSC.SingleItem = true;

            _tinkerButton = new GraphicalButton(new Vector2(Width / 2 - 96, Height - 39 - 16), TINKER_TABLE_SPRITE_SHEET_PATH, TINKER_TABLE_DICT_PATH,
        "tinker_active", "tinker_active_depressed", "tinker_active",
        "tinker_active", "tinker_active_depressed", "tinker_active");
            _tinkerButton.Pressed += TinkerButtonPressed;

            CanBeSimple = false;
        }

        protected void TinkerButtonPressed(object sender, System.EventArgs e)
        {

        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            // Buttons are updated with the gump's X and Y because their positions are relative to
            // the gump.
            base.Update(gameTime, hud);
            UpdateGUMPButtons(gameTime);
        }

        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);
            if (_itemSC.Contents.Count > 0)
            {
                // The loop runs backwards so RemoveAt does not shift unvisited entries; every
                // entry equal to the item is removed.
                for (int i = _itemSC.Contents.Count - 1; i >= 0; i--)
                {
                    if (_itemSC.Contents[i] == item)
                    {
                        _itemSC.Contents.RemoveAt(i);
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            // Buttons and labels go in their own deferred Begin/End pair, separate from whatever
            // base.Draw draws.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);

            DrawGUMPButtons(spriteBatch);

            if (_minimizeButton != null)
                _minimizeButton.Draw(spriteBatch, X, Y);

            if (_curItem != null)
            {
                int numTinkerTypes = _curItem._validTinkerTypes.Count;
                // Spreads labels over the display height, so the last one sits on the bottom edge;
                // with 3 types the stride is 192/2 = 96, giving rows at Y 71, 167 and 263. A
                // single type gets stride 0, which avoids dividing by zero.
                int stride = numTinkerTypes > 1 ? _tinkerTypeDisplayBounds.Height / (numTinkerTypes - 1) : 0;

                for (int i = 0; i < numTinkerTypes; i++)
                {
                    TinkerType tt = _curItem._validTinkerTypes[i];
                    
                    string tinkerTypeString = GetTinkerTypeString(tt);

                    Vector2 stringSize = ContentHandler.SpriteFont.MeasureString(tinkerTypeString);

                    // Right-aligns each label so its right edge sits at 174 + 201 - 32 = 343 in
                    // gump space.
                    Vector2 fontPos = new Vector2(_tinkerTypeDisplayBounds.X + _tinkerTypeDisplayBounds.Width - stringSize.X - 32, _tinkerTypeDisplayBounds.Y + stride * i);

                    // Adding the gump position turns the local label position into a screen
                    // position.
                    Graphics.DrawString(spriteBatch, tinkerTypeString, new Vector2(X, Y) + fontPos, DrawStringParams.Create(false, null, ContentHandler.SpriteFont));
                }
            }

            spriteBatch.End();
        }

        private string GetTinkerTypeString(TinkerType tinkerType)
        {
            switch(tinkerType)
            {
                case TinkerType.ACCURACY:
                    return "Accuracy";

                case TinkerType.DAMAGE: 
                    return "Damage";

                case TinkerType.RATE_OF_FIRE:
                    return "Fire Rate";

                default:
                    // Any tinker type without a case here is shown as "UNDEFINED".
                    return "UNDEFINED";

            }
        }

        protected virtual void UpdateGUMPButtons(GameTime gameTime)
        {
            _tinkerButton.UpdateNew(gameTime, X, Y);
        }

        protected virtual void DrawGUMPButtons(SpriteBatch spriteBatch)
        {
            _tinkerButton.Draw(spriteBatch, X, Y);
        }

        public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
        {
            item.LocalX = localX;
            item.LocalY = localY;

            if(_itemSC.Contents.Count > 0)
            {
                // Iterating a copy keeps the loop from enumerating Contents while RemoveItem
                // shrinks it.
                List<InventoryItem> tempList = new List<InventoryItem>();

                foreach(InventoryItem invItem in _itemSC.Contents)
                {
                    tempList.Add(invItem);
                }

                //remove the item currently in the _itemSC box to make way for the new item
                foreach(InventoryItem itemToDrop in tempList)
                {
                    // Scale is reset so the evicted item is back at full size in the inventory.
                    itemToDrop.Scale = 1.0f;
                    RemoveItem(itemToDrop);
                    SpaceGame._playerEntity.GetInventory().AddItemRandom(itemToDrop);
                }
            }

            // Only oversized items are scaled, using the smaller ratio so both sides fit. A 120x40
            // item in a 90x62 slot gives 0.75 and 1.55, so 0.75 is used and the item becomes
            // 90x30.
            if(item.Width > _itemSC.Width || item.Height > _itemSC.Height)  //we will need to resize our item to fit in the item container
            {
                float wScale = _itemSC.Width / (float)item.Width;
                float hScale = _itemSC.Height / (float)item.Height;
                if(wScale < hScale)
                {
                    item.Scale = wScale;
                } else
                {
                    item.Scale = hScale;
                }
            }

            // Centres the scaled item in the slot; a 90x30 item in a 62-high slot sits 31 - 15 =
            // 16 pixels below the slot top. This replaces the drop position set above.
            item.LocalX = _itemSC.Bounds.X + _itemSC.Bounds.Width / 2 - (int)(item.Width * item.Scale) / 2;
            item.LocalY = _itemSC.Bounds.Y + _itemSC.Bounds.Height / 2 - (int)(item.Height * item.Scale) / 2;

            // The Contains check keeps the same item from being listed twice.
            if(!_itemSC.Contents.Contains(item))
            {
                _itemSC.AddItem(item);
            }

            // The as cast gives null for anything that is not a HeldItem, and Draw then lists no
            // tinker types.
            _curItem = item as HeldItem;
        }

        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            if(item is HeldItem)  //only add HeldItems to the item slot.
            {
                // Converts the screen mouse position to gump-local coordinates so it can be
                // compared with the slot bounds.
                float localMouseX = mouseX - this.X;
                float localMouseY = mouseY - this.Y;
                if(IsWithinBounds(localMouseX, localMouseY, _itemSC.Bounds))
                {
                    return _itemSC.CanDropAt(item);
                }
            }
            return false;
        }

        public bool IsAtPoint(float localMouseX, float localMouseY)
        {
            // The comparisons are strict, so a point exactly on an edge counts as outside.
            if (localMouseX > this.X && localMouseY > this.Y && localMouseX < (this.X + this.Width) && localMouseY < (this.Y + this.Height))
            {
                return true;
            }
            return false;
        }

        public override void GrabbedItem(InventoryItem item)
        {
            // The item is restored to full size before leaving the slot, and _curItem is cleared
            // so the tinker labels disappear.
            item.Scale = 1.0f;
            _itemSC.RemoveItem(item);
            _curItem = null;
        }

        private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            // Strict comparisons leave the rectangle's edges outside the bounds.
            if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
            {
                return true;
            }
            return false;
        }
    }
}
