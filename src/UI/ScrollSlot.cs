/*
 * A HUD slot for one inventory category that groups its items into SlotItem entries and shows one
 * selected item. AddItem merges stackable items by name into an existing group or appends a new
 * group. ScrollUp and ScrollDown cycle the selection with wraparound and equip it when it is a
 * HeldItem. DetermineSelected re-resolves the selection after the inventory changes. The Selected
 * setter swaps Width and Height between the small and large frame sizes, and Draw, IsAtPoint and
 * IsItemAtPoint all treat X and Y as the slot's centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.UI {
    class ScrollSlot : UIElement {
        private static string _deselectedName = "slot";
        private static string _selectedName = "slot_big";
        private static string _activeGlowName = "active_glow";
        private static string _slotBoxScrollArrowsName = "slotBoxScrollArrows";
        private static string _compiledTexturePath = "SpriteSheets/UISpriteSheet_new";
        private static string _textureMapPath = "SpriteSheets/UISpriteSheetMap_new";

        /// <summary>
        /// Offset of the slot-number label from the frame's top-left corner, one for each frame
        /// size.
        /// </summary>
        private static IntPoint _deselectedOffset = new IntPoint(37, 34);
        private static IntPoint _selectedOffset = new IntPoint(45, 41);

        private Rectangle _deselectedBounds;
        private Rectangle _selectedBounds;
        private Rectangle _activeGlowBounds;
        private Rectangle _slotBoxScrollArrowsBounds;

        private string _category;
        private int _number;

        private bool _selected = false;
        /// <summary>
        /// The item shown in the slot and equipped on activation. It may no longer be in the
        /// inventory until DetermineSelected replaces it.
        /// </summary>
        public InventoryItem _selectedItem;

        /// <summary>
        /// One entry per stackable item name, or per non-stackable group, in insertion order; the
        /// scroll order follows this list.
        /// </summary>
        private List<SlotItem> _slotItems = new List<SlotItem>();

        /// <summary>
        /// Holds the last fit-to-frame scale computed while the slot was selected.
        /// </summary>
        public float _lastScale = 1;

        /// <summary>
        /// Passes an empty source rectangle because Draw always chooses one of the looked-up
        /// rectangles itself; the size starts at the deselected frame.
        /// </summary>
        public ScrollSlot(int posX, int posY, string category, int number) : base(posX, posY, ContentHandler.GetTexture(_compiledTexturePath), new Rectangle(0, 0, 0, 0)) {
            this._category = category;
            this._number = number;

            this._deselectedBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _deselectedName);
            this._selectedBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _selectedName);
            this._activeGlowBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _activeGlowName);
            this._slotBoxScrollArrowsBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _slotBoxScrollArrowsName);

            Width = _deselectedBounds.Width;
            Height = _deselectedBounds.Height;
        }

        /// <summary>
        /// If nothing is selected, the first group's current item is taken. If the selected item is
        /// no longer in the inventory, its group is looked up: with no matching group, the
        /// selection falls back to the first group or null. A group with quantity 1 or more
        /// supplies its current item, for example the next potion after one is thrown, and a
        /// selected slot equips it if it is a HeldItem not already held. Quantity 0 leaves the
        /// selection unchanged.
        /// </summary>
        public void DetermineSelected(PlayerEntity playerEntity) {
            if (_selectedItem == null && _slotItems.Count >= 1) {
                _selectedItem = this._slotItems[0].CurrentItem;
            }

            if (_selectedItem != null) {
                if (playerEntity.GetInventory().FindMatchingItem(this._selectedItem) == null) {
                    int itemIndex = this.getItemIndex(this._selectedItem);
                    
                    if(itemIndex == -1) {
                        if (this._slotItems.Count > 0) {
                            _selectedItem = this._slotItems[0].CurrentItem;
                        }
                        else {
                            _selectedItem = null;
                        }
                    }
                    else {
                        SlotItem curSlot = this._slotItems[itemIndex];
                        if (curSlot.Quantity >= 1) {
                            _selectedItem = curSlot.CurrentItem;

                            if (this.Selected && this._selectedItem is HeldItem) {
                                HeldItem heldItem = (HeldItem)this._selectedItem;

                                if (heldItem != playerEntity.HeldItem) {
                                    playerEntity.EquipHeldItem(heldItem, true);
                                }
                            }


                        }
                    }
                }
            }
        }

        public void Update(PlayerEntity playerEntity) {
        }

        /// <summary>
        /// Draws everything centred on X and Y inside its own Begin/End pair, so it has to be
        /// called while no other SpriteBatch pass is open. numAdjust moves the number label 1 pixel
        /// left for slots 2 and 4, and for 3 and 5 only when selected.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont spriteFont) {
            int numAdjust = 0;
            if (this.Number == 2 || this.Number == 4) {
                numAdjust = -1;
            }


            spriteBatch.Begin();
            if (this.Selected) {
                if (this.Number == 3 || this.Number == 5) {
                    numAdjust = -1;
                }


                spriteBatch.Draw(_texture, new Vector2(this.X - _selectedBounds.Width / 2, this.Y - _selectedBounds.Height / 2), _selectedBounds, Color.White);


                spriteBatch.Draw(_texture, new Vector2(this.X - _activeGlowBounds.Width / 2, this.Y - _activeGlowBounds.Height / 2), _activeGlowBounds, Color.White);


                spriteBatch.DrawString(spriteFont, this.Number + "", new Vector2((int)(numAdjust + _selectedOffset.X + this.X - _selectedBounds.Width / 2), (int)(_selectedOffset.Y + this.Y - _selectedBounds.Height / 2)), Color.White);


                if (this._selectedItem != null) {
                    float scale = 1.0f;

                    // Only the width is checked when the item is wider than the frame, and the
                    // height only otherwise; the item is fitted with a 12-pixel margin. A 60-wide
                    // frame and an 80-wide item give (60 - 12) / 80 = 0.6, while a 50-wide item
                    // draws at 1.0.
                    if (this._selectedItem.Width > _selectedBounds.Width) {
                        if (this._selectedItem.Width > _selectedBounds.Width - 12) {
                            scale = (_selectedBounds.Width - 12f) / (float)this._selectedItem.Width;
                            this._lastScale = scale;
                        }
                    }
                    else if (this._selectedItem.Height > _selectedBounds.Height) {
                        if (this._selectedItem.Height > _selectedBounds.Height - 12) {
                            scale = (_selectedBounds.Height - 12f) / (float)this._selectedItem.Height;
                            this._lastScale = scale;
                        }
                    }


                    this._selectedItem.Draw(spriteBatch, X, Y, scale);

                    // The ammo text is measured with the small font and centred horizontally so
                    // its bottom sits on the frame's lower edge.
                    if (_selectedItem._smallAmmoString != null) {
                        Vector2 pos = ContentHandler.SpriteFontSmall.MeasureString(_selectedItem._smallAmmoString);
                        Graphics.DrawString(spriteBatch, this._selectedItem._smallAmmoString, new Vector2(X - pos.X / 2, Y + _selectedBounds.Height / 2 - pos.Y), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontSmall));
                    }
                }

                // The scroll arrows are drawn last so they sit over the item.
                spriteBatch.Draw(_texture, new Vector2(this.X - _slotBoxScrollArrowsBounds.Width / 2, this.Y - _slotBoxScrollArrowsBounds.Height / 2), _slotBoxScrollArrowsBounds, Color.White);

               
            }
            else {
                spriteBatch.Draw(_texture, new Vector2(this.X - _deselectedBounds.Width / 2, this.Y - _deselectedBounds.Height / 2), _deselectedBounds, Color.White);


                spriteBatch.DrawString(spriteFont, this.Number + "", new Vector2((int)(numAdjust + _deselectedOffset.X + this.X - _deselectedBounds.Width / 2), (int)(_deselectedOffset.Y + this.Y - _deselectedBounds.Height / 2)), Color.White);

                if (this._selectedItem != null) {
                    float scale = 1.0f;

                    // Same fit rule as the selected case but against the smaller frame, and
                    // _lastScale is not updated.
                    if (this._selectedItem.Width > _deselectedBounds.Width) {
                        if (this._selectedItem.Width > _deselectedBounds.Width - 12) {
                            scale = (_deselectedBounds.Width - 12f) / (float)this._selectedItem.Width;
                        }
                    }
                    else if (this._selectedItem.Height > _deselectedBounds.Height) {
                        if (this._selectedItem.Height > _deselectedBounds.Height - 12) {
                            scale = (_deselectedBounds.Height - 12f) / (float)this._selectedItem.Height;
                        }
                    }


                    this._selectedItem.Draw(spriteBatch, X, Y, scale);
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// The item joins the first stackable group with the same name; otherwise it starts a new
        /// group at the end of the list.
        /// </summary>
        public void AddItem(InventoryItem item) {

            foreach (SlotItem slotitem in this._slotItems) {
                if (slotitem.Stackable && slotitem.Name == item.Name) {
                    slotitem.AddItem(item);

                    return;
                }
            }

            SlotItem newSlotItem = new SlotItem(item);

            this._slotItems.Add(newSlotItem);
        }

        /// <summary>
        /// When the selected item is not found, getItemIndex returns -1, giving -2, which wraps to
        /// the last group. Index 0 also wraps to the last group.
        /// </summary>
        public void ScrollUp(PlayerEntity playerEntity) {
            int numContents = this._slotItems.Count;

            if (numContents > 0) {
                int curIndex = this.getItemIndex(_selectedItem);

                int upIndex = curIndex - 1;

                if (upIndex < 0) {
                    upIndex = numContents - 1;
                }

                this._selectedItem = this.Contents[upIndex].CurrentItem;

                this.ActivateSelectedItem(playerEntity);
            }
        }

        /// <summary>
        /// Stackable items are matched by name, so any instance with that name finds its group.
        /// Non-stackable items must be in a group's Contents list. Returns -1 for null or no match.
        /// </summary>
        private int getItemIndex(InventoryItem item) {
            if (item == null) {
                return -1;
            }

            int numContents = this._slotItems.Count;

            for (int i = 0; i < numContents; i++) {
                if (item.Stackable) {
                    if (this._slotItems[i].Name == item.Name) {
                        return i;
                    }
                }
                else if (this._slotItems[i].Contents.Contains(item)) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// When the selected item is not found, -1 + 1 gives index 0. Moving past the last group
        /// wraps back to the first.
        /// </summary>
        public void ScrollDown(PlayerEntity playerEntity) {
            int numContents = this._slotItems.Count;

            if (numContents > 0) {
                int curIndex = this.getItemIndex(_selectedItem);

                int downIndex = curIndex + 1;

                if (downIndex >= numContents) {
                    downIndex = 0;
                }

                this._selectedItem = this.Contents[downIndex].CurrentItem;


                this.ActivateSelectedItem(playerEntity);
            }
        }

        /// <summary>
        /// Only HeldItem selections are equipped, and other item kinds are ignored. The equip
        /// happens even if the item is already held.
        /// </summary>
        public void ActivateSelectedItem(PlayerEntity playerEntity) {
            if (_selectedItem != null && _selectedItem is HeldItem) {
                HeldItem heldItem = (HeldItem)_selectedItem;
                playerEntity.EquipHeldItem(heldItem, true);
            }
        }

        /// <summary>
        /// Unequips whatever the player holds, but only when the selection is a HeldItem.
        /// </summary>
        public void DeActivateSelectedItem(PlayerEntity playerEntity) {
            if (_selectedItem != null && _selectedItem is HeldItem) {
                playerEntity.EquipHeldItem(null, true);
            }    
        }


        /// <summary>
        /// Hit test against a box of Width by Height centred on X and Y. The edges use strict
        /// comparisons, so a point exactly on the border misses.
        /// </summary>
        public override bool IsAtPoint(int screenX, int screenY) {
            if (screenX > this.X - this.Width / 2 && screenX < this.X + this.Width / 2) {
                if (screenY > this.Y - this.Height / 2 && screenY < this.Y + this.Height / 2) {

                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Resizes the slot to the matching frame so hit testing follows the drawn size.
        /// </summary>
        public bool Selected {
            get { return this._selected; }
            set {
                this._selected = value;

                if (this._selected) {
                    this.Width = this._selectedBounds.Width;
                    this.Height = this._selectedBounds.Height;
                }
                else {
                    this.Width = this._deselectedBounds.Width;
                    this.Height = this._deselectedBounds.Height;
                }
            }
        }

        /// <summary>
        /// Tests a box of the item's unscaled size centred on the slot, ignoring the scale Draw
        /// applies. It then counts a hit only where the item texture's pixel at the local offset is
        /// not transparent.
        /// </summary>
        public bool IsItemAtPoint(int mouseX, int mouseY) {
            if (this._selectedItem == null) {
                return false;
            }

            int itemX1 = (int)(this.X - this._selectedItem.Width / 2);
            int itemY1 = (int)(this.Y - this._selectedItem.Height / 2);
            if (mouseX > itemX1 && mouseX < itemX1 + this._selectedItem.Width) {
                if (mouseY > itemY1 && mouseY < itemY1 + this._selectedItem.Height) {
                    
                    int localX = mouseX - itemX1;
                    int localY = mouseY - itemY1;

                    if (!TextureUtils.IsPixelOnTextureTransparent(this._selectedItem.Texture, localX, localY)) {
                        return true;
                    }
                }
            }

            return false;
        }

        public int Number {
            get { return this._number; }
            set { this._number = value; }
        }

        public string Category {
            get { return this._category; }
            set { this._category = value; }
        }

        public List<SlotItem> Contents {
            get { return this._slotItems; }
            set { this._slotItems = value; }
        }

    }
}
