/*
 * One HUD scroll slot that holds the inventory items of one category as a list of SlotItem stacks,
 * with one item selected. AddItem fills the stacks, DetermineSelected re-syncs the selection with
 * the player's inventory, and ScrollUp and ScrollDown cycle the selection and equip it through
 * ActivateSelectedItem. Update runs each frame to animate the selection glow, the holder trim and
 * the ammo-text fade, and Draw renders from the state Update leaves. Two notions of selection meet
 * here: the selectedSlot argument of Update and Draw, and the static NewHUD.SelectedSlot, which
 * decides item layering and equipping.
 */
using System.Collections.Generic;
using SignsOfLife.Entities;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FontStashSharp;
using SignsOfLife.Entities.HeldItems;

namespace SignsOfLife.UI
{
    internal class NewScrollSlot
    {
        private Vector2 _position;
        /// <summary>
        /// Stacks in the order AddItem created them. Scroll order and the indexes from GetItemIndex
        /// follow this list.
        /// </summary>
        private List<SlotItem> _slotItems = new List<SlotItem>();
        /// <summary>
        /// Number of rows, from 0 to 6, trimmed off the top of the holder sprite. Update moves it
        /// toward 0 for the selected slot and toward 6 for the others.
        /// </summary>
        private float _expandedAmount;
        /// <summary>
        /// Source rectangle of the holder sprite. Update rewrites its Y and Height from the two
        /// starting values below, so those values keep the untrimmed bounds.
        /// </summary>
        private Rectangle _slotHolderBounds;
        private Rectangle _slotBoxSelectedBounds;
        private Rectangle _slotBoxUnSelectedBounds;
        private Rectangle _selectedGlowBounds;
        private Rectangle _arrowsBounds;
        private int _startingSpriteBoundsY;
        private int _startingSpriteBoundsHeight;
        public string Label;
        /// <summary>
        /// Measured once in the constructor. Assigning Label later does not remeasure it, so
        /// centering still uses the old size.
        /// </summary>
        private Vector2 _labelBounds;
        private SpriteFontBase _font;
        private string _category;
        private InventoryItem _selectedItem;
        /// <summary>
        /// Opacity of the selection glow and the scroll arrows, which Update keeps between 0 and 1.
        /// </summary>
        private float _selectedGlowAlpha;
        /// <summary>
        /// Milliseconds the ammo text stays fully visible after ActivateSelectedItem. Once this
        /// runs out, _ammoAlpha falls by 1 per second.
        /// </summary>
        private int _showAmmoTimeRemainingMS;
        private float _ammoAlpha = 1f;
        private static string _textureMapPath = "SpriteSheets/hudSpriteSheetMap";
        /// <summary>
        /// Category icon rectangles are static and shared by all slots. A value of Rectangle.Empty
        /// here marks them as not yet loaded.
        /// </summary>
        private static Rectangle _miningIconBounds = Rectangle.Empty;
        private static Rectangle _gunIconBounds;
        private static Rectangle _meleeIconBounds;
        private static Rectangle _gadgetIconBounds;
        private static Rectangle _blockIconBounds;
        private static Rectangle _consumableIconBounds;
        private static Rectangle _throwableIconBounds;
        private Rectangle _iconBounds;
        public TooltipRegionType _iconTooltipRegionType = TooltipRegionType.SCROLL_SLOTS;
        private Vector2 boxPosition;
        private Vector2 glowPosition;
        private Vector2 labelPosition;
        private Vector2 itemDrawPosition;
        /// <summary>
        /// Offset from the box's top-left corner to the point the label is centered on.
        /// </summary>
        private Vector2 centerLabelFromBoxOffset = new Vector2(41f, 42f);

        public NewScrollSlot(Rectangle slotHolderBounds, Rectangle slotBoxSelectedBounds, Rectangle slotBoxUnSelectedBounds, Rectangle selectedGlowBounds, Rectangle arrowsBounds, string category, string label, SpriteFontBase font)
        {
            this._arrowsBounds = arrowsBounds;
            this._slotHolderBounds = slotHolderBounds;
            this._startingSpriteBoundsY = slotHolderBounds.Y;
            this._startingSpriteBoundsHeight = slotHolderBounds.Height;
            this._slotBoxSelectedBounds = slotBoxSelectedBounds;
            this._slotBoxUnSelectedBounds = slotBoxUnSelectedBounds;
            this._selectedGlowBounds = selectedGlowBounds;
            this.Label = label;
            this._category = category;
            this._font = font;
            this._labelBounds = this._font.MeasureString(this.Label);
            // Only the first slot constructed loads the icons; later slots reuse the static
            // rectangles.
            if (NewScrollSlot._miningIconBounds == Rectangle.Empty)
            {
                NewScrollSlot._miningIconBounds = ContentHandler.GetCompiledRectangle(NewScrollSlot._textureMapPath, "sort_button_tools");
                NewScrollSlot._gunIconBounds = ContentHandler.GetCompiledRectangle(NewScrollSlot._textureMapPath, "sort_button_ranged");
                NewScrollSlot._meleeIconBounds = ContentHandler.GetCompiledRectangle(NewScrollSlot._textureMapPath, "sort_button_melee");
                NewScrollSlot._gadgetIconBounds = ContentHandler.GetCompiledRectangle(NewScrollSlot._textureMapPath, "sort_button_gadgets");
                NewScrollSlot._blockIconBounds = ContentHandler.GetCompiledRectangle(NewScrollSlot._textureMapPath, "sort_button_tiles");
                NewScrollSlot._consumableIconBounds = ContentHandler.GetCompiledRectangle(NewScrollSlot._textureMapPath, "sort_button_consumables");
                NewScrollSlot._throwableIconBounds = ContentHandler.GetCompiledRectangle(NewScrollSlot._textureMapPath, "sort_button_throwable_temp");
            }

            // Picks the icon and tooltip region from the category string. Any unlisted category,
            // including null, falls back to the digging icon.
            switch (this.Category)
            {
                case "Digging":
                    _iconBounds = NewScrollSlot._miningIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_DIG;
                    break;

                case "Melee":
                    _iconBounds = NewScrollSlot._meleeIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_MELEE;
                    break;

                case "Ranged":
                    _iconBounds = NewScrollSlot._gunIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_RANGED;
                    break;

                case "Gadget":
                    _iconBounds = NewScrollSlot._gadgetIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_GADGET;
                    break;

                case "Block":
                    _iconBounds = NewScrollSlot._blockIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_BLOCKS;
                    break;

                case "Consumable":
                    _iconBounds = NewScrollSlot._consumableIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_CONSUMABLE;
                    break;

                case "Throwable":
                    _iconBounds = NewScrollSlot._throwableIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_THROWABLE;
                    break;

                default:
                    _iconBounds = NewScrollSlot._miningIconBounds;
                    _iconTooltipRegionType = TooltipRegionType.HUD_ICON_DIG;
                    break;
            }
        }

        /// <summary>
        /// The glow moves at 6 per second, so going from 0 to 1 takes about 167 ms. ExpandedAmount
        /// moves at 30 per second, so a full 6-row change takes 200 ms. Both values are clamped at
        /// their end points.
        /// </summary>
        public void Update(GameTime gameTime, NewScrollSlot selectedSlot)
        {
            if (this == selectedSlot)
            {
                if (this._selectedGlowAlpha < 1.0)
                    this._selectedGlowAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 6.0);
                if ((double)this._selectedGlowAlpha > 1.0)
                    this._selectedGlowAlpha = 1f;
                if ((double)this.ExpandedAmount > 0.0)
                {
                    float expandStep = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 30.0);
                    this.ExpandedAmount = this.ExpandedAmount - expandStep;
                    if ((double)this.ExpandedAmount <= 0.0)
                        this.ExpandedAmount = 0.0f;
                    // Drops the first (int)ExpandedAmount rows of the holder source and shortens
                    // it by the same amount; for example, 4.7 trims 4 rows. Draw lifts the box and
                    // the item by the same whole number so they stay aligned with the trimmed
                    // sprite.
                    this._slotHolderBounds.Y = this._startingSpriteBoundsY + (int)this.ExpandedAmount;
                    this._slotHolderBounds.Height = this._startingSpriteBoundsHeight - (int)this.ExpandedAmount;
                }
            }
            else
            {
                if ((double)this._selectedGlowAlpha > 0.0)
                    this._selectedGlowAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 6.0);
                if ((double)this._selectedGlowAlpha < 0.0)
                    this._selectedGlowAlpha = 0.0f;
                if ((double)this.ExpandedAmount < 6.0)
                {
                    float expandStep = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 30.0);
                    this.ExpandedAmount = this.ExpandedAmount + expandStep;
                    if ((double)this.ExpandedAmount >= 6.0)
                        this.ExpandedAmount = 6f;
                    this._slotHolderBounds.Y = this._startingSpriteBoundsY + (int)this.ExpandedAmount;
                    this._slotHolderBounds.Height = this._startingSpriteBoundsHeight - (int)this.ExpandedAmount;
                }
            }
            // The timer counts down by the whole-millisecond part of the elapsed time. After that,
            // _ammoAlpha falls every frame with no lower clamp, and Draw treats any value at or
            // below zero as hidden.
            if (this._showAmmoTimeRemainingMS > 0)
                this._showAmmoTimeRemainingMS -= gameTime.ElapsedGameTime.Milliseconds;
            if (this._showAmmoTimeRemainingMS > 0)
                return;
            this._ammoAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
        }

        /// <summary>
        /// Centers the box on the holder using integer division, at the fixed screen y of 71 rather
        /// than relative to Position, and grows it by 4 pixels on every side. For example, holder
        /// width 90 and a 20x20 icon put the icon at Position.X + 35 and give a 28x28 rectangle at
        /// (Position.X + 31, 67).
        /// </summary>
        public Rectangle GetIconTooltipBounds()
        {
            Vector2 iconPos = new Vector2(this.Position.X + (this._slotHolderBounds.Width / 2 - this._iconBounds.Width / 2), 71f);
            int padding = 4;
            return new Rectangle((int)iconPos.X - padding, (int)iconPos.Y - padding, this._iconBounds.Width + (padding * 2), this._iconBounds.Height + (padding * 2));
        }

        /// <summary>
        /// Layering order: icon, then holder, then the item for slots other than
        /// NewHUD.SelectedSlot so the box and label cover it. Next come the box, glow and label,
        /// then the item of NewHUD.SelectedSlot on top with its ammo text, and last the arrows.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Texture2D texture, NewScrollSlot selectedSlot)
        {
            // The category icon is drawn only while the slots are sorted automatically by category.
            if (NewHUD.ScrollSlotState == ScrollSlotState.AUTOMATIC)
                spriteBatch.Draw(texture, this.Position + new Vector2((float)(this._slotHolderBounds.Width / 2 - this._iconBounds.Width / 2), 55f), new Rectangle?(this._iconBounds), Color.White);

            spriteBatch.Draw(texture, this.Position, new Rectangle?(this._slotHolderBounds), Color.White);
            // The item is centered horizontally in the holder and 35 pixels below its top, lifted
            // by the same trim as the sprite. Positions are truncated to whole pixels.
            this.itemDrawPosition.X = (float)(int)(this.X + (float)(this._slotHolderBounds.Width / 2));
            this.itemDrawPosition.Y = (float)(int)((double)this.Y + 35.0 - (double)(int)this.ExpandedAmount);
            this.boxPosition.X = this.Position.X + 5f;
            this.boxPosition.Y = (float)((double)this.Position.Y - (int)this.ExpandedAmount + 11.0);
            if ((this != NewHUD.SelectedSlot) && (this._selectedItem != null))
            {
                // Shrinks the item to fit a 42-pixel square and never enlarges it. An 84x21 item
                // gets 0.5, and a 30x60 item gets 0.7 because its height ratio is the smaller one.
                float scaleX = 1f;
                if (this._selectedItem.Width > 42)
                    scaleX = 42f / (float)this._selectedItem.Width;
                if (this._selectedItem.Height > 42)
                {
                    float scaleY = 42f / (float)this._selectedItem.Height;
                    if ((double)scaleY < (double)scaleX)
                        scaleX = scaleY;
                }
                this._selectedItem.DrawScreenCentered(spriteBatch, this.itemDrawPosition.X, this.itemDrawPosition.Y, scaleX, 1f, 0.0f);
            }

            // The box sprite follows the selectedSlot argument, while item layering follows
            // NewHUD.SelectedSlot.
            if (this == selectedSlot)
                spriteBatch.Draw(texture, this.boxPosition, new Rectangle?(this._slotBoxSelectedBounds), Color.White);
            else
                spriteBatch.Draw(texture, this.boxPosition, new Rectangle?(this._slotBoxUnSelectedBounds), Color.White);

            if ((double)this._selectedGlowAlpha > 0.0)
            {
                this.glowPosition.X = this.boxPosition.X + 1f;
                glowPosition.Y = this.boxPosition.Y + 1f;
                // The glow is drawn one pixel inside the box and faded by _selectedGlowAlpha, so
                // it also fades out after the slot loses selection.
                spriteBatch.Draw(texture, this.glowPosition, new Rectangle?(this._selectedGlowBounds), Color.White * this._selectedGlowAlpha);
            }

            // Centers the label on the box position plus (41, 42) using the size measured in the
            // constructor; a label 30 pixels wide starts 26 pixels right of the box.
            this.labelPosition.X = (float)(int)((double)this.boxPosition.X + (double)this.centerLabelFromBoxOffset.X - (double)this._labelBounds.X / 2.0);
            this.labelPosition.Y = (float)(int)((double)this.boxPosition.Y + (double)this.centerLabelFromBoxOffset.Y - (double)this._labelBounds.Y / 2.0);
            spriteBatch.DrawString(this._font, this.Label, this.labelPosition, Color.Cyan, 0.0f);
            if ((this == NewHUD.SelectedSlot) && (this._selectedItem != null))
            {
                float scaleX = 1f;
                if (this._selectedItem.Width > 42)
                    scaleX = 42f / (float)this._selectedItem.Width;
                if (this._selectedItem.Height > 42)
                {
                    float scaleY = 42f / (float)this._selectedItem.Height;
                    if ((double)scaleY < (double)scaleX)
                        scaleX = scaleY;
                }
                this._selectedItem.DrawScreenCentered(spriteBatch, this.itemDrawPosition.X, this.itemDrawPosition.Y, scaleX, 1f, 0.0f);
                // Ammo text in the small font, centered 9 pixels below the item center and faded
                // by _ammoAlpha. An item with a null _smallAmmoString shows no text.
                if (this._selectedItem._smallAmmoString != null && (double)this._ammoAlpha > 0.0)
                {
                    Vector2 ammoTextSize = ContentHandler.SpriteFontSmall.MeasureString(this._selectedItem._smallAmmoString);
                    Graphics.DrawString(spriteBatch, this._selectedItem._smallAmmoString, new Vector2((float)(int)((double)this.itemDrawPosition.X - (double)ammoTextSize.X / 2.0), (float)(int)((double)this.itemDrawPosition.Y - (double)ammoTextSize.Y / 2.0 + 9.0)), DrawStringParams.Create(false, new Color?(Color.White * this._ammoAlpha), ContentHandler.SpriteFontSmall, ""));
                }
            }
            // Arrows appear only on the glowing selected slot, and only when there is more than
            // one stack to scroll through.
            if ((double)this._selectedGlowAlpha <= 0.0 || this != selectedSlot || this._slotItems.Count <= 1)
                return;
            spriteBatch.Draw(texture, this.boxPosition, new Rectangle?(this._arrowsBounds), Color.White * this._selectedGlowAlpha);
        }

        /// <summary>
        /// With nothing selected, takes the first stack. If the selected item is no longer found in
        /// the inventory, looks up its stack here. With no stack, falls back to the first stack or
        /// null. With a stack that still has quantity, switches to that stack's CurrentItem and,
        /// when this slot is NewHUD.SelectedSlot, equips it if it is a HeldItem not already held. A
        /// stack with zero quantity leaves the selection unchanged.
        /// </summary>
        public void DetermineSelected(PlayerEntity playerEntity)
        {
            if (this._selectedItem == null && this._slotItems.Count > 0)
                this._selectedItem = this._slotItems[0].CurrentItem;
            if (this._selectedItem != null && playerEntity.GetInventory().FindMatchingItem(this._selectedItem, true) == null)
            {
                int itemIndex = this.GetItemIndex(this._selectedItem);
                if (itemIndex == -1)
                {
                    if (this._slotItems.Count > 0)
                    {
                        this._selectedItem = this._slotItems[0].CurrentItem;
                    }
                    else
                    {
                        this._selectedItem = null;
                    }
                }
                else
                {
                    SlotItem slotItem = this._slotItems[itemIndex];
                    if (slotItem.Quantity > 0)
                    {
                        this._selectedItem = slotItem.CurrentItem;
                        if (this == NewHUD.SelectedSlot)
                        {
                            HeldItem heldItem = this._selectedItem as HeldItem;
                            if (heldItem != null && heldItem != playerEntity.HeldItem)
                                playerEntity.EquipHeldItem(heldItem, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A stackable item joins the first stack that is stackable and has the same Name, subject
        /// to the exceptions below. Anything else, including every non-stackable item, gets a new
        /// stack at the end of the list.
        /// </summary>
        public void AddItem(InventoryItem item)
        {
            if (item.Stackable)
            {
                foreach (SlotItem slotItem in this._slotItems)
                {
                    // A SuspensionSphere whose _curMob is set never joins a stack. A ChugPotion
                    // joins a stack whose CurrentItem is null or not a ChugPotion, or a ChugPotion
                    // stack with equal FluidTypeString and UniqueIdentifier.
                    if (slotItem.Stackable && slotItem.Name == item.Name && ((!(item is SuspensionSphere) || (item as SuspensionSphere)._curMob == null) && ((!(item is ChugPotion) || ((slotItem.CurrentItem == null || !(slotItem.CurrentItem is ChugPotion))) || ((item as ChugPotion).FluidTypeString == (slotItem.CurrentItem as ChugPotion).FluidTypeString && (item as ChugPotion).UniqueIdentifier == (slotItem.CurrentItem as ChugPotion).UniqueIdentifier)))))
                    {
                        slotItem.AddItem(item);
                        return;
                    }
                }
            }
            SlotItem slotItem1 = new SlotItem(item);
            this._slotItems.Add(slotItem1);
        }

        public void ScrollUp(PlayerEntity playerEntity)
        {
            // Scrolling is ignored while "bandageSelf" is the current or transition animation of
            // the held item's hold animation player.
            if (playerEntity != null && playerEntity.HeldItem != null && (playerEntity.HeldItem._holdAnimationPlayer.CurrentAnimation == "bandageSelf" || playerEntity.HeldItem._holdAnimationPlayer.TransitionAnimation == "bandageSelf"))
                return;
            // The sound plays before the empty check, so an empty slot still plays it.
            AudioHandler.PlaySoundFX("ArrowButton");
            int count = this._slotItems.Count;
            if (count <= 0)
                return;
            // Wraps to the last stack; with 3 stacks, index 0 goes to 2. An unfound selection
            // gives -1 - 1 = -2, which also lands on the last stack.
            int newIndex = this.GetItemIndex(this._selectedItem) - 1;
            if (newIndex < 0)
                newIndex = count - 1;
            this._selectedItem = this._slotItems[newIndex].CurrentItem;
            this.ActivateSelectedItem(playerEntity);
        }

        public void ScrollDown(PlayerEntity playerEntity)
        {
            if (playerEntity != null && playerEntity.HeldItem != null && (playerEntity.HeldItem._holdAnimationPlayer.CurrentAnimation == "bandageSelf" || playerEntity.HeldItem._holdAnimationPlayer.TransitionAnimation == "bandageSelf"))
                return;
            AudioHandler.PlaySoundFX("ArrowButton");
            int count = this._slotItems.Count;
            if (count <= 0)
                return;
            // Wraps to the first stack. An unfound selection gives -1 + 1 = 0, which is also the
            // first stack.
            int newIndex = this.GetItemIndex(this._selectedItem) + 1;
            if (newIndex >= count)
                newIndex = 0;
            this._selectedItem = this._slotItems[newIndex].CurrentItem;
            this.ActivateSelectedItem(playerEntity);
        }

        /// <summary>
        /// Equips only a HeldItem. It also shows the ammo text at full opacity for 1500 ms, after
        /// which the text fades over about a second.
        /// </summary>
        public void ActivateSelectedItem(PlayerEntity playerEntity)
        {
            if (this._selectedItem == null || !(this._selectedItem is HeldItem))
                return;
            HeldItem heldItem = (HeldItem)this._selectedItem;
            playerEntity.EquipHeldItem(heldItem, true);
            this._ammoAlpha = 1f;
            this._showAmmoTimeRemainingMS = 1500;
        }

        /// <summary>
        /// Unequips by equipping null, but only when this slot's selection is a HeldItem.
        /// </summary>
        public void DeActivateSelectedItem(PlayerEntity playerEntity)
        {
            if (this._selectedItem == null || !(this._selectedItem is HeldItem))
                return;
            playerEntity.EquipHeldItem(null, true);
        }

        /// <summary>
        /// Returns the first matching stack index, or -1. Stackable items match by Name, and two
        /// ChugPotions also need equal FluidTypeString and UniqueIdentifier or the search
        /// continues. Non-stackable items match only a stack whose Contents contain that item.
        /// </summary>
        private int GetItemIndex(InventoryItem item)
        {
            if (item == null)
                return -1;
            int count = this._slotItems.Count;
            for (int index = 0; index < count; ++index)
            {
                if (item.Stackable)
                {
                    if (this._slotItems[index].Name == item.Name)
                    {
                        if (this._slotItems[index].CurrentItem is ChugPotion && item is ChugPotion)
                        {
                            ChugPotion currentItem = this._slotItems[index].CurrentItem as ChugPotion;
                            ChugPotion chugPotion = item as ChugPotion;
                            if (currentItem.FluidTypeString == chugPotion.FluidTypeString && currentItem.UniqueIdentifier == chugPotion.UniqueIdentifier)
                                return index;
                        }
                        else
                            return index;
                    }
                }
                else if (this._slotItems[index].Contents.Contains(item))
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// Uses strict comparisons, so points on the edges count as outside. The height is the
        /// current trimmed one, not the Height property.
        /// </summary>
        public bool IsAtPoint(float screenX, float screenY)
        {
            return (double)screenX > this.Position.X && (double)screenX < (double)this.Position.X + this._slotHolderBounds.Width && (((double)screenY > this.Position.Y && (double)screenY < (double)this.Position.Y + this._slotHolderBounds.Height));
        }

        public float ExpandedAmount
        {
            get
            {
                return this._expandedAmount;
            }
            set
            {
                this._expandedAmount = value;
            }
        }

        public Vector2 Position
        {
            get
            {
                return this._position;
            }
            set
            {
                this._position = value;
            }
        }

        public float X
        {
            get
            {
                return this._position.X;
            }
            set
            {
                this._position.X = value;
            }
        }

        public float Y
        {
            get
            {
                return this._position.Y;
            }
            set
            {
                this._position.Y = value;
            }
        }

        public string Category
        {
            get
            {
                return this._category;
            }
            set
            {
                this._category = value;
            }
        }

        /// <summary>
        /// Replacing the list leaves the selection as it is; the selection is only re-checked when
        /// DetermineSelected runs.
        /// </summary>
        public List<SlotItem> Contents
        {
            get
            {
                return this._slotItems;
            }
            set
            {
                this._slotItems = value;
            }
        }

        public InventoryItem SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                this._selectedItem = value;
            }
        }

        public int Width
        {
            get
            {
                return this._slotHolderBounds.Width;
            }
        }

        /// <summary>
        /// The untrimmed holder height, independent of the current ExpandedAmount.
        /// </summary>
        public int Height
        {
            get
            {
                return this._startingSpriteBoundsHeight;
            }
        }

        /// <summary>
        /// Quantity of the selected item's stack, or 0 when nothing is selected or the item has no
        /// stack in this slot.
        /// </summary>
        public int GetTotalQuantity()
        {
            int itemIndex = this.GetItemIndex(this.SelectedItem);
            if (itemIndex < 0 || this._slotItems.Count <= itemIndex)
                return 0;
            return this._slotItems[this.GetItemIndex(this.SelectedItem)].GetTotalQuantity();
        }
    }
}
