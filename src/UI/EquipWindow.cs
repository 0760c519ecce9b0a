/*
 * Runs the equipment window: twelve armor slots, two accessory slots and a shield slot, each a
 * fixed rectangle in unscaled window pixels that is scaled by UIELEMENT_SCALE_VECTOR for both
 * hit-testing and drawing. Dropping an item goes through the mouse-position Equip, which matches
 * the item type to the slot under the cursor, sends any displaced item back to the player's
 * inventory and records the new one; the two-argument Equip places an accessory without a
 * position. takeEquippedItemAt and GetHoveringItem use the same rectangle tests to pull out or
 * report the item under the cursor. The slot fields are the shared state read by Draw, IsEquipped
 * and GetAllEquipment; the Equip and take methods mirror changes into the player's Equipment, but
 * the property setters do not. Draw paints the window, each item centered in its slot, the defense
 * and encumbrance bars with their numbers and the player's name, all in one SpriteBatch pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Accessories;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Player;
using SignsOfLife.Network;
using System;
using System.Collections.Generic;

namespace SignsOfLife.UI
{
    /// <summary>
    /// The window's screen corner is X and Y from UIElement, and every slot rectangle below is an
    /// offset from that corner before scaling.
    /// </summary>
    class EquipWindow : UIElement
    {
        private Texture2D _manCompiled;

        /// <summary>
        /// Item shown in each armor slot, or null when the slot is empty. Equip and
        /// takeEquippedItemAt keep these in step with the player's Equipment, while the public
        /// properties at the end of the class write only these fields.
        /// </summary>
        private ArmorItem _equippedHead;
        private ArmorItem _equippedTorso;
        private ArmorItem _equippedLegs;
        private ArmorItem _equippedBoot;
        private ArmorItem _equippedHands;
        private ArmorItem _equippedBack;
        private ArmorItem _equippedArms;
        private ArmorItem _equippedHat;
        private ArmorItem _equippedShirt;
        private ArmorItem _equippedPants;
        private ArmorItem _equippedShoes;
        private ArmorItem _equippedBelt;

        /// <summary>
        /// The accessory and shield slots are public fields as well as properties, so other code
        /// can read or replace them directly; the same null-means-empty rule holds.
        /// </summary>
        public Accessory _equippedAccessory1;
        public Accessory _equippedAccessory2;

        public Shield _equippedShield;

        /// <summary>
        /// HUD sprite sheet and the sub-rectangles of it used for the bars; the constructor narrows
        /// some of them to one-pixel strips.
        /// </summary>
        private Texture2D _hudTexture;
        private Rectangle _encumbranceBarBounds;
        private Rectangle _encumbranceHeavyBarBounds;
        private Rectangle _displayBorderBounds;
        private Rectangle _whiteSquareBounds;

        /// <summary>
        /// Sprite sheet and its map from which the minimize button's normal, pressed and hover
        /// frames are looked up.
        /// </summary>
        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        /// <summary>
        /// Slot rectangles in unscaled pixels of the 288x355 window texture, relative to the
        /// window's top-left corner. Each is multiplied by UIELEMENT_SCALE_VECTOR before use, and
        /// as laid out none overlaps another, so a point falls in at most one slot. Changing one
        /// moves both the drop and hover target and the place the item is drawn.
        /// </summary>
        public Rectangle _equipHeadBounds = new Rectangle(122, 77, 44, 44);
        public Rectangle _equipTorsoBounds = new Rectangle(116, 131, 56, 56);
        public Rectangle _equipLegsBounds = new Rectangle(116, 198, 56, 56);
        public Rectangle _equipFeetBounds = new Rectangle(126, 265, 36, 36);
        public Rectangle _equipHandsBounds = new Rectangle(182, 198, 36, 36);
        public Rectangle _equipBackBounds = new Rectangle(76, 97, 36, 36);
        public Rectangle _equipArmBounds = new Rectangle(68, 144, 44, 44);
        public Rectangle _equipHatBounds = new Rectangle(235, 81, 34, 34);
        public Rectangle _equipShirtBounds = new Rectangle(231, 138, 42, 42);
        public Rectangle _equipPantsBounds = new Rectangle(231, 200, 42, 42);
        public Rectangle _equipShoesBounds = new Rectangle(236, 266, 34, 34);
        public Rectangle _equipBeltBounds = new Rectangle(183, 152, 34, 34);
        public Rectangle _equipAccessory1Bounds = new Rectangle(16, 71, 33, 33);
        public Rectangle _equipAccessory2Bounds = new Rectangle(16, 120, 33, 33);
        public Rectangle _equipShieldBounds = new Rectangle(55, 197, 58, 58);

        private Rectangle _minimizeButtonBounds = new Rectangle(245, 33, 16, 16);

        /// <summary>
        /// Left ends of the two bars in unscaled window pixels; the defense bar sits 20 pixels
        /// above the encumbrance bar, matching the tooltip strips set up in the constructor.
        /// </summary>
        private Vector2 _encumbranceBarStartPosition = new Vector2(15, 336);
        private Vector2 _defenseBarStartPosition = new Vector2(15, 316);

        /// <summary>
        /// Point, in unscaled window pixels, on which the player name is centered.
        /// </summary>
        private Vector2 _nameCenter = new Vector2(145, 41);
        /// <summary>
        /// Full bar length in unscaled pixels; a bar value becomes a length out of 258, and a
        /// one-pixel source column is stretched to that length.
        /// </summary>
        private int _barMaxWidth = 258;
        private int _barHeight = 3;
        /// <summary>
        /// Label drawn above the heavy-encumbrance marker.
        /// </summary>
        private string _heavyString = "Heavy";

        /// <summary>
        /// Passes the equipment gump texture and its 288x355 source area to the base element, then
        /// builds tooltip regions and looks up HUD sprite rectangles. The close-button tooltip
        /// reads the button's position and size, so it has to come after the button is created.
        /// </summary>
        public EquipWindow(int posX, int posY)
            : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_equipment"), new Rectangle(0, 0, 288, 355))
        {
            // Two 18-pixel squares at the left and right ends of the title row are registered as
            // decorative tooltip regions.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle(6, 32, 18, 18), TooltipRegionType.DECORATIVE));
            _tooltipRegions.Add(new TooltipRegion(new Rectangle(264, 32, 18, 18), TooltipRegionType.DECORATIVE));

            // The second set of frame names repeats the first, so whichever set the button uses,
            // it shows the same normal, pressed and hover frames.
            _minimizeButton = new GraphicalButton(new Vector2(239, 27), _spriteSheetPath, _spriteSheetMapPath,
                "menu_min", "menu_min_press", "menu_min_hover",
                "menu_min", "menu_min_press", "menu_min_hover",
                UIELEMENT_SCALE_VECTOR);
            _minimizeButton.Pressed += new ButtonPressedHandler(MinimizeButtonPressed);
            // The close tooltip takes the button's own position and size, so it stays aligned if
            // the button's coordinates change.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y,
                _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            _hudTexture = ContentHandler.GetTexture(Graphics._hudSpriteSheetPath);
            _encumbranceBarBounds = ContentHandler.GetCompiledRectangle(Graphics._hudSpriteSheetMapPath, "encumbranceBar");
            // Shifting X by one and setting Width to 1 keeps a single column of the encumbrance
            // bar sprite, one pixel in from its left edge; Draw stretches that column horizontally
            // to any bar length, and both bars use it.
            _encumbranceBarBounds.X++;
            _encumbranceBarBounds.Width = 1;
            _encumbranceHeavyBarBounds = ContentHandler.GetCompiledRectangle(Graphics._hudSpriteSheetMapPath, "encumbranceHeavyBar");
            _displayBorderBounds = ContentHandler.GetCompiledRectangle(Graphics._hudSpriteSheetMapPath, "displayQuantityBorder");
            _whiteSquareBounds = ContentHandler.GetCompiledRectangle(Graphics._hudSpriteSheetMapPath, "whiteSquare");
            // The white square is likewise cut down to the single pixel one step in from its
            // top-left corner.
            _whiteSquareBounds.X++;
            _whiteSquareBounds.Y++;
            _whiteSquareBounds.Width = 1;
            _whiteSquareBounds.Height = 1;

            // Hover strips over the defense bar (y 307 to 322) and the encumbrance bar (y 327 to
            // 342), each 264 pixels wide from x 12, so each bar and its number area show their
            // tooltips.
            TooltipRegion region = new TooltipRegion(new Rectangle(12, 307, 264, 15), TooltipRegionType.DEFENSE_DISPLAY);
            _tooltipRegions.Add(region);
            region = new TooltipRegion(new Rectangle(12, 327, 264, 15), TooltipRegionType.ENCUMBRANCE_DISPLAY);
            _tooltipRegions.Add(region);
        }

        /// <summary>
        /// Adds nothing to the base element's per-frame update.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
        }

        /// <summary>
        /// Places an accessory without a drop position: slot 1 first, then slot 2, and when both
        /// are full the slot 1 accessory goes back to the inventory and the new one takes its
        /// place. Any other item type returns false with nothing changed apart from the popup
        /// reset. Example: with A in slot 1 and B in slot 2, equipping C puts A into the inventory
        /// and leaves C in slot 1 and B in slot 2.
        /// </summary>
        public bool Equip(PlayerEntity playerEntity, InventoryItem inventoryItem)
        {
            // The item detail popup is cleared on every call, even when the item turns out not to
            // be an accessory.
            SpaceGame._hud.ItemDetailPopup.Clicked = false;
            SpaceGame._hud.ItemDetailPopup.Item = null;
            // Only accessories have an automatic slot here; armor and shields need the
            // drop-position overload.
            if (inventoryItem is Accessory)
            {
                Accessory acc = inventoryItem as Accessory;
                if (_equippedAccessory1 == null)
                {
                    _equippedAccessory1 = acc;
                    // The window field and the player's Equipment are written together so both
                    // agree on which accessory sits in slot 1.
                    playerEntity.Equipment.Accessory1 = acc;
                    EquipAccessory(playerEntity, acc, _equipAccessory1Bounds);
                    return true;
                }
                else if (_equippedAccessory2 == null)
                {
                    _equippedAccessory2 = acc;
                    playerEntity.Equipment.Accessory2 = acc;
                    EquipAccessory(playerEntity, acc, _equipAccessory2Bounds);
                    return true;
                }
                else
                {
                    // Both slots are occupied at this point, so the slot 1 accessory is returned
                    // to the inventory through AddItemRandom before it is overwritten; this
                    // overload never displaces slot 2.
                    if (_equippedAccessory1 != null)
                    {
                        playerEntity.GetInventory().AddItemRandom(_equippedAccessory1, false);
                    }
                    _equippedAccessory1 = acc;
                    playerEntity.Equipment.Accessory1 = acc;
                    EquipAccessory(playerEntity, acc, _equipAccessory1Bounds);
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Centers the accessory in the given slot in unscaled window coordinates and raises
        /// CalculateEffects on the player's equipment. Example for slot 1 (16, 71, 33, 33) and a
        /// 16-pixel-wide accessory: 33 / 2 truncates to 16, so LocalX = 16 + 16 - 8 = 24. Draw does
        /// not read LocalX or LocalY; it recomputes the position from the slot rectangle.
        /// </summary>
        private void EquipAccessory(PlayerEntity playerEntity, Accessory accessory, Rectangle equipAccessoryBounds)
        {
            accessory.LocalX = equipAccessoryBounds.X + equipAccessoryBounds.Width / 2 - accessory.Width / 2;
            accessory.LocalY = equipAccessoryBounds.Y + equipAccessoryBounds.Height / 2 - accessory.Height / 2;
            playerEntity.Equipment.CalculateEffects = true;
        }

        /// <summary>
        /// Handles a drop at a screen position: the item goes only into a slot that matches its
        /// type and lies under the cursor, and false means nothing was changed. Any item already in
        /// that slot is sent back to the player's inventory with AddItemRandom first. Example: a
        /// helmet dropped on the torso rectangle returns false, because armor is tested only
        /// against the rectangle of its own EquipSlot.
        /// </summary>
        public bool Equip(PlayerEntity playerEntity, InventoryItem inventoryItem, float screenMouseX, float screenMouseY)
        {
            if (inventoryItem is Accessory)
            {
                Accessory acc = (Accessory)inventoryItem;
                // Slot 1 is tested before slot 2, but the two rectangles do not overlap, so a
                // point matches at most one; if neither matches, the accessory falls through to
                // return false.
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipAccessory1Bounds))
                {
                    if (_equippedAccessory1 != null)
                    {
                        playerEntity.GetInventory().AddItemRandom(_equippedAccessory1, false);
                    }
                    _equippedAccessory1 = acc;
                    playerEntity.Equipment.Accessory1 = acc;
                    // Same centering as EquipAccessory, written inline; Draw still computes its
                    // own position.
                    acc.LocalX = _equipAccessory1Bounds.X + _equipAccessory1Bounds.Width / 2 - acc.Width / 2;
                    acc.LocalY = _equipAccessory1Bounds.Y + _equipAccessory1Bounds.Height / 2 - acc.Height / 2;
                    playerEntity.Equipment.CalculateEffects = true;
                    return true;
                }
                else if (isPointWithinBounds(screenMouseX, screenMouseY, _equipAccessory2Bounds))
                {
                    // A displaced slot 2 accessory is returned to the inventory the same way as
                    // slot 1.
                    if (_equippedAccessory2 != null)
                    {
                        playerEntity.GetInventory().AddItemRandom(_equippedAccessory2, false);
                    }
                    _equippedAccessory2 = acc;
                    playerEntity.Equipment.Accessory2 = acc;
                    acc.LocalX = _equipAccessory2Bounds.X + _equipAccessory2Bounds.Width / 2 - acc.Width / 2;
                    acc.LocalY = _equipAccessory2Bounds.Y + _equipAccessory2Bounds.Height / 2 - acc.Height / 2;
                    playerEntity.Equipment.CalculateEffects = true;
                    return true;
                }
            }
            else if (inventoryItem is ArmorItem)
            {
                // For armor, the item's own EquipSlot picks both the rectangle to test and the
                // current occupant; a slot value with no case here returns false before anything
                // changes.
                ArmorItem armor = inventoryItem as ArmorItem;
                EquipSlot slot = armor.EquipSlot;

                Rectangle equipRect;
                ArmorItem itemInSlot;

                switch (slot)
                {
                    case EquipSlot.HELMET:
                        equipRect = _equipHeadBounds;
                        itemInSlot = _equippedHead;
                        break;
                    case EquipSlot.TORSO:
                        equipRect = _equipTorsoBounds;
                        itemInSlot = _equippedTorso;
                        break;
                    case EquipSlot.GLOVE:
                        equipRect = _equipHandsBounds;
                        itemInSlot = _equippedHands;
                        break;
                    case EquipSlot.LEG:
                        equipRect = _equipLegsBounds;
                        itemInSlot = _equippedLegs;
                        break;
                    case EquipSlot.BOOT:
                        equipRect = _equipFeetBounds;
                        itemInSlot = _equippedBoot;
                        break;
                    case EquipSlot.BACK:
                        equipRect = _equipBackBounds;
                        itemInSlot = _equippedBack;
                        break;
                    case EquipSlot.ARM:
                        equipRect = _equipArmBounds;
                        itemInSlot = _equippedArms;
                        break;
                    case EquipSlot.HAT:
                        equipRect = _equipHatBounds;
                        itemInSlot = _equippedHat;
                        break;
                    case EquipSlot.SHIRT:
                        equipRect = _equipShirtBounds;
                        itemInSlot = _equippedShirt;
                        break;
                    case EquipSlot.PANTS:
                        equipRect = _equipPantsBounds;
                        itemInSlot = _equippedPants;
                        break;
                    case EquipSlot.SHOES:
                        equipRect = _equipShoesBounds;
                        itemInSlot = _equippedShoes;
                        break;
                    case EquipSlot.BELT:
                        equipRect = _equipBeltBounds;
                        itemInSlot = _equippedBelt;
                        break;
                    default:
                        return false;
                }

                // The swap happens only when the cursor is inside that one slot's rectangle.
                if (isPointWithinBounds(screenMouseX, screenMouseY, equipRect))
                {
                    // unEquipPlayer runs on the old piece before it returns to the inventory, and
                    // equipPlayer runs on the new piece only after the field is set, so the two
                    // never apply to the player at once through this method.
                    if (itemInSlot != null)
                    {
                        itemInSlot.unEquipPlayer(playerEntity, false);
                        playerEntity.GetInventory().AddItemRandom(itemInSlot, false);
                    }
                    // The field write is done under the player's inventory lock, the same lock
                    // takeEquippedItemAt holds while clearing slots. This switch mirrors the first
                    // one, so its default is not reached for a slot that passed the first switch.
                    lock (playerEntity._inventory.LockObject)
                    {
                        switch (slot)
                        {
                            case EquipSlot.HELMET:
                                _equippedHead = armor;
                                break;
                            case EquipSlot.TORSO:
                                _equippedTorso = armor;
                                break;
                            case EquipSlot.GLOVE:
                                _equippedHands = armor;
                                break;
                            case EquipSlot.LEG:
                                _equippedLegs = armor;
                                break;
                            case EquipSlot.BOOT:
                                _equippedBoot = armor;
                                break;
                            case EquipSlot.ARM:
                                _equippedArms = armor;
                                break;
                            case EquipSlot.HAT:
                                _equippedHat = armor;
                                break;
                            case EquipSlot.SHIRT:
                                _equippedShirt = armor;
                                break;
                            case EquipSlot.PANTS:
                                _equippedPants = armor;
                                break;
                            case EquipSlot.SHOES:
                                _equippedShoes = armor;
                                break;
                            case EquipSlot.BELT:
                                _equippedBelt = armor;
                                break;
                            case EquipSlot.BACK:
                                _equippedBack = armor;
                                break;
                            default:
                                return false;
                        }
                    }
                    // Centers the armor in its slot in unscaled coordinates, then applies it to
                    // the player. Nothing in this branch writes playerEntity.Equipment directly;
                    // any change on the player side is left to unEquipPlayer and equipPlayer.
                    armor.LocalX = equipRect.X + equipRect.Width / 2 - armor.Width / 2;
                    armor.LocalY = equipRect.Y + equipRect.Height / 2 - armor.Height / 2;
                    armor.equipPlayer(playerEntity, true);
                    return true;
                }
            }
            else if (inventoryItem is Shield)
            {
                // A shield is accepted only over the shield rectangle (55, 197, 58, 58).
                Shield shield = inventoryItem as Shield;
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipShieldBounds))
                {
                    // The previous shield goes back to the inventory before the new one replaces
                    // it.
                    if (_equippedShield != null)
                    {
                        playerEntity.GetInventory().AddItemRandom(_equippedShield, false);
                    }
                    // The window field is set before EquipShield, so the window and the player's
                    // Equipment agree by the time the equipment is sent.
                    _equippedShield = shield;
                    shield.LocalX = _equipShieldBounds.X + _equipShieldBounds.Width / 2 - shield.Width / 2;
                    shield.LocalY = _equipShieldBounds.Y + _equipShieldBounds.Height / 2 - shield.Height / 2;
                    playerEntity.Equipment.EquipShield(shield);
                    // Only the shield branch sends the change over the network, and the send uses
                    // the global SpaceGame._playerEntity rather than the playerEntity argument.
                    SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Opens and closes its own SpriteBatch pass, so it must be called when no Begin is pending
        /// on this batch. In Deferred mode sprites appear in call order: the window background
        /// first, then equipped items, the minimize button, accessories, and the bars and text on
        /// top.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            //-----------------Equip Window UI Section-------------------

            spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, 0.0f, Vector2.Zero,
                UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);

            // Each equipped item is drawn at its own size times the scale, centered in its slot.
            // Example at scale 1 with the window at X = 100: a 32-pixel-wide helmet in the
            // 44-pixel head slot lands at 100 + 122 + 22 - 16 = 228. The int casts snap the
            // position to whole pixels.
            if (_equippedHead != null)
            {
                spriteBatch.Draw(_equippedHead.Texture, new Vector2(
                (int)(X + _equipHeadBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipHeadBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedHead.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipHeadBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipHeadBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedHead.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedHead.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedTorso != null)
            {
                spriteBatch.Draw(_equippedTorso.Texture, new Vector2(
                (int)(X + _equipTorsoBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipTorsoBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedTorso.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipTorsoBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipTorsoBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedTorso.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedTorso.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedLegs != null)
            {
                spriteBatch.Draw(_equippedLegs.Texture, new Vector2(
                (int)(X + _equipLegsBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipLegsBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedLegs.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipLegsBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipLegsBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedLegs.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedLegs.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedBoot != null)
            {
                spriteBatch.Draw(_equippedBoot.Texture, new Vector2(
                (int)(X + _equipFeetBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipFeetBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedBoot.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipFeetBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipFeetBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedBoot.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedBoot.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedHands != null)
            {
                spriteBatch.Draw(_equippedHands.Texture, new Vector2(
                (int)(X + _equipHandsBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipHandsBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedHands.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipHandsBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipHandsBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedHands.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedHands.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedBack != null)
            {
                spriteBatch.Draw(_equippedBack.Texture, new Vector2(
                (int)(X + _equipBackBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipBackBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedBack.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipBackBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipBackBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedBack.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedBack.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedArms != null)
            {
                spriteBatch.Draw(_equippedArms.Texture, new Vector2(
                (int)(X + _equipArmBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipArmBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedArms.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipArmBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipArmBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedArms.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedArms.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedHat != null)
            {
                spriteBatch.Draw(_equippedHat.Texture, new Vector2(
                (int)(X + _equipHatBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipHatBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedHat.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipHatBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipHatBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedHat.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedHat.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedShirt != null)
            {
                spriteBatch.Draw(_equippedShirt.Texture, new Vector2(
                (int)(X + _equipShirtBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipShirtBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedShirt.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipShirtBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipShirtBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedShirt.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedShirt.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedPants != null)
            {
                spriteBatch.Draw(_equippedPants.Texture, new Vector2(
                (int)(X + _equipPantsBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipPantsBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedPants.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipPantsBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipPantsBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedPants.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedPants.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedShoes != null)
            {
                spriteBatch.Draw(_equippedShoes.Texture, new Vector2(
                (int)(X + _equipShoesBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipShoesBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedShoes.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipShoesBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipShoesBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedShoes.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedShoes.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_equippedBelt != null)
            {
                spriteBatch.Draw(_equippedBelt.Texture, new Vector2(
                (int)(X + _equipBeltBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipBeltBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedBelt.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipBeltBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipBeltBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedBelt.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedBelt.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            // The shield uses the same centering against the 58-pixel shield slot.
            if (_equippedShield != null)
            {
                spriteBatch.Draw(_equippedShield.Texture, new Vector2(
                (int)(X + _equipShieldBounds.X * UIELEMENT_SCALE_VECTOR.X + _equipShieldBounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedShield.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipShieldBounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipShieldBounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedShield.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedShield.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            if (_minimizeButton != null)
            {
                _minimizeButton.Draw(spriteBatch, X, Y);
            }

            // Accessories are drawn by a helper that uses the same centering rule.
            DrawAccessories(spriteBatch);

            //-------------Encumbrance Bar----------------------

            Color encumbColor = Color.Cyan;
            // At or above the heavy threshold, the encumbrance bar and the Heavy marker and label
            // all turn yellow; below it the bar is cyan and the marker and label light gray.
            Color stringColor = Color.LightGray;
            if (SpaceGame._playerEntity.Equipment.Encumbrance >= SpaceGame._playerEntity.Equipment.HeavyEncumbrance)
            {
                encumbColor = Color.Yellow;
                stringColor = Color.Yellow;
            }

            //defense bar
            int percentTotalDefense = (int)(SpaceGame._playerEntity.DamageReductionFlat * 0.01f * _barMaxWidth);
            // The defense bar length is DamageReductionFlat taken as a percentage of the 258-pixel
            // bar, truncated: 25 gives 0.25 × 258 = 64.5, so 64 pixels. It reuses the one-pixel
            // encumbrance column, stretched to that length times the scale, and is always cyan.
            // Values above 100 give a bar longer than 258.
            spriteBatch.Draw(_hudTexture,
                new Vector2(X, Y) + _defenseBarStartPosition * UIELEMENT_SCALE_VECTOR,
                _encumbranceBarBounds, Color.Cyan, 0.0f, Vector2.Zero,
                new Vector2(percentTotalDefense * UIELEMENT_SCALE_VECTOR.X, 1 * UIELEMENT_SCALE_VECTOR.Y), SpriteEffects.None, 0.0f);

            // Encumbrance is scaled the same way against MaxEncumbrance, while the heavy threshold
            // becomes a fraction through explicit float casts. Example: HeavyEncumbrance 75 of
            // MaxEncumbrance 100 gives 0.75, and 0.75 × 258 = 193.5, truncated to 193.
            int percentDone = (int)(SpaceGame._playerEntity.Equipment.Encumbrance / SpaceGame._playerEntity.Equipment.MaxEncumbrance * _barMaxWidth);
            float heavyPercent = (float)SpaceGame._playerEntity.Equipment.HeavyEncumbrance / (float)SpaceGame._playerEntity.Equipment.MaxEncumbrance;

            // The marker position stays in unscaled window coordinates, the bar start plus the
            // threshold length, so it is multiplied by the scale when drawn; with the example
            // above it is x 15 + 193 = 208, y 336.
            Vector2 heavyPosition = new Vector2(_encumbranceBarStartPosition.X + (int)(heavyPercent * _barMaxWidth),
                _encumbranceBarStartPosition.Y);

            spriteBatch.Draw(_hudTexture,
                new Vector2(X, Y) + _encumbranceBarStartPosition * UIELEMENT_SCALE_VECTOR, _encumbranceBarBounds,
                encumbColor, 0.0f, Vector2.Zero,
                new Vector2(percentDone * UIELEMENT_SCALE_VECTOR.X, 1 * UIELEMENT_SCALE_VECTOR.Y), SpriteEffects.None, 0.0f);

            // The heavy marker is drawn at its own sprite size times the scale, tinted with the
            // label colour.
            spriteBatch.Draw(_hudTexture,
                new Vector2(X, Y) + heavyPosition * UIELEMENT_SCALE_VECTOR, _encumbranceHeavyBarBounds,
                stringColor, 0.0f, Vector2.Zero,
                Vector2.One * UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);

            // The Heavy label is centered horizontally on the marker, with its bottom edge on the
            // marker's top, so it sits just above the bar.
            Vector2 stringSize = ContentHandler.SpriteFontSmall.MeasureString(_heavyString);
            Graphics.DrawString(spriteBatch, _heavyString, new Vector2(
                (int)(X + heavyPosition.X * UIELEMENT_SCALE_VECTOR.X - stringSize.X / 2),
                (int)(Y + heavyPosition.Y * UIELEMENT_SCALE_VECTOR.Y - stringSize.Y)),
                DrawStringParams.Create(false, stringColor,
                ContentHandler.SpriteFontSmall));

            //Defense Bar Numbers
            string defenseString = (SpaceGame._playerEntity.DamageReductionFlat + SpaceGame._playerEntity.LivingEntityStatusEffects.Armored).ToString();
            // The defense number adds the Armored status value to DamageReductionFlat, while the
            // bar length uses DamageReductionFlat alone. The number is centered on the bar's end,
            // and the +7 is added after scaling, so the text's bottom sits 7 screen pixels below
            // the bar's top at any scale.
            Vector2 defenseStringSize = ContentHandler.SpriteFontSmall.MeasureString(defenseString);
            Graphics.DrawString(spriteBatch, defenseString, new Vector2(
                (int)(X + _defenseBarStartPosition.X * UIELEMENT_SCALE_VECTOR.X + percentTotalDefense * UIELEMENT_SCALE_VECTOR.X - defenseStringSize.X / 2),
                (int)(Y + _defenseBarStartPosition.Y * UIELEMENT_SCALE_VECTOR.Y + 7 - defenseStringSize.Y)),
                DrawStringParams.Create(false, Color.Cyan,
                ContentHandler.SpriteFontSmall));

            //Encumb bar numbers
            string string1 =
                ((int)Math.Round((double)SpaceGame._playerEntity.Equipment.Encumbrance)).ToString();

            // The encumbrance number is rounded to a whole value and placed like the defense
            // number, centered on the bar's current end. Math.Round on a double rounds halves to
            // even by default, so 12.5 shows as 12 and 13.5 as 14.
            Vector2 stringSize1 = ContentHandler.SpriteFontSmall.MeasureString(string1);
            Graphics.DrawString(spriteBatch, string1, new Vector2(
                (int)(X + _encumbranceBarStartPosition.X * UIELEMENT_SCALE_VECTOR.X + percentDone * UIELEMENT_SCALE_VECTOR.X - stringSize1.X / 2),
                (int)(Y + _encumbranceBarStartPosition.Y * UIELEMENT_SCALE_VECTOR.Y + 7 - stringSize1.Y)),
                DrawStringParams.Create(false, Color.Cyan,
                ContentHandler.SpriteFontSmall));

            //Player Name
            Vector2 nameStringSize = ContentHandler.SpriteFont.MeasureString(SpaceGame._playerEntity.MachineName);
            // The name uses the larger SpriteFont and is centered on both axes at _nameCenter
            // after scaling.
            Graphics.DrawString(spriteBatch, SpaceGame._playerEntity.MachineName, new Vector2(
                (int)(X + _nameCenter.X * UIELEMENT_SCALE_VECTOR.X - nameStringSize.X / 2),
                (int)(Y + _nameCenter.Y * UIELEMENT_SCALE_VECTOR.Y - nameStringSize.Y / 2)),
                DrawStringParams.Create(false, Color.Cyan,
                ContentHandler.SpriteFont));

            // Ends the pass opened at the top; nothing in Draw returns early, so every call
            // reaches this End.
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the two accessory slots with the same centering rule as the armor pieces, skipping
        /// each empty slot.
        /// </summary>
        private void DrawAccessories(SpriteBatch spriteBatch)
        {
            //Accessory 1
            if (_equippedAccessory1 != null)
            {
                spriteBatch.Draw(_equippedAccessory1.Texture, new Vector2(
                (int)(X + _equipAccessory1Bounds.X * UIELEMENT_SCALE_VECTOR.X + _equipAccessory1Bounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedAccessory1.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipAccessory1Bounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipAccessory1Bounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedAccessory1.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedAccessory1.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }

            //Accessory 2
            if (_equippedAccessory2 != null)
            {
                spriteBatch.Draw(_equippedAccessory2.Texture, new Vector2(
                (int)(X + _equipAccessory2Bounds.X * UIELEMENT_SCALE_VECTOR.X + _equipAccessory2Bounds.Width * UIELEMENT_SCALE_VECTOR.X / 2 - _equippedAccessory2.Width * UIELEMENT_SCALE_VECTOR.X / 2),
                (int)(Y + _equipAccessory2Bounds.Y * UIELEMENT_SCALE_VECTOR.Y + _equipAccessory2Bounds.Height * UIELEMENT_SCALE_VECTOR.Y / 2 - _equippedAccessory2.Height * UIELEMENT_SCALE_VECTOR.Y / 2)),
                    _equippedAccessory2.SpriteBounds, Color.White, 0.0f, Vector2.Zero,
                     UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// Compares the item by reference against all fifteen slots in turn and stops at the first
        /// match. Passing null returns true when any slot is empty, since an empty slot holds null.
        /// </summary>
        public bool IsEquipped(InventoryItem item)
        {
            if (_equippedHead == item)
            {
                return true;
            }
            if (_equippedTorso == item)
            {
                return true;
            }
            if (_equippedLegs == item)
            {
                return true;
            }
            if (_equippedBack == item)
            {
                return true;
            }
            if (_equippedHands == item)
            {
                return true;
            }
            if (_equippedBoot == item)
            {
                return true;
            }
            if (_equippedArms == item)
            {
                return true;
            }
            if (_equippedHat == item)
            {
                return true;
            }
            if (_equippedShirt == item)
            {
                return true;
            }
            if (_equippedPants == item)
            {
                return true;
            }
            if (_equippedShoes == item)
            {
                return true;
            }
            if (_equippedBelt == item)
            {
                return true;
            }
            if (_equippedAccessory1 == item)
            {
                return true;
            }
            if (_equippedAccessory2 == item)
            {
                return true;
            }
            if (_equippedShield == item)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes and returns the item under the cursor, clearing both the window slot and the
        /// matching property of the player's Equipment; returns null when the point is over an
        /// empty slot or over no slot. The item is not put anywhere, so the caller decides where it
        /// goes. Every rectangle is tested, but because none overlaps another, at most one branch
        /// can fire.
        /// </summary>
        public InventoryItem takeEquippedItemAt(float screenMouseX, float screenMouseY)
        {
            InventoryItem item = null;

            // Clearing happens under the global player's inventory lock, the same lock the armor
            // branch of Equip holds while filling a slot.
            lock (SpaceGame._playerEntity._inventory.LockObject)
            {
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipHeadBounds))
                {
                    if (_equippedHead != null)
                    {
                        item = _equippedHead;
                        _equippedHead = null;
                        SpaceGame._playerEntity.Equipment.Helmet = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipTorsoBounds))
                {
                    if (_equippedTorso != null)
                    {
                        item = _equippedTorso;
                        _equippedTorso = null;
                        SpaceGame._playerEntity.Equipment.Torso = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipLegsBounds))
                {
                    if (_equippedLegs != null)
                    {
                        item = _equippedLegs;
                        _equippedLegs = null;
                        // Equipment names this slot Legs, and further down Boots and Gloves, where
                        // this class's properties are Leg, Boot and Glove.
                        SpaceGame._playerEntity.Equipment.Legs = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipFeetBounds))
                {
                    if (_equippedBoot != null)
                    {
                        item = _equippedBoot;
                        _equippedBoot = null;
                        SpaceGame._playerEntity.Equipment.Boots = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipHandsBounds))
                {
                    if (_equippedHands != null)
                    {
                        item = _equippedHands;
                        _equippedHands = null;
                        SpaceGame._playerEntity.Equipment.Gloves = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipBackBounds))
                {
                    if (_equippedBack != null)
                    {
                        item = _equippedBack;
                        _equippedBack = null;
                        SpaceGame._playerEntity.Equipment.Back = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipArmBounds))
                {
                    if (_equippedArms != null)
                    {
                        item = _equippedArms;
                        _equippedArms = null;
                        SpaceGame._playerEntity.Equipment.Arms = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipHatBounds))
                {
                    if (_equippedHat != null)
                    {
                        item = _equippedHat;
                        _equippedHat = null;
                        SpaceGame._playerEntity.Equipment.Hat = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipShirtBounds))
                {
                    if (_equippedShirt != null)
                    {
                        item = _equippedShirt;
                        _equippedShirt = null;
                        SpaceGame._playerEntity.Equipment.Shirt = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipPantsBounds))
                {
                    if (_equippedPants != null)
                    {
                        item = _equippedPants;
                        _equippedPants = null;
                        SpaceGame._playerEntity.Equipment.Pants = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipShoesBounds))
                {
                    if (_equippedShoes != null)
                    {
                        item = _equippedShoes;
                        _equippedShoes = null;
                        SpaceGame._playerEntity.Equipment.Shoes = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipBeltBounds))
                {
                    if (_equippedBelt != null)
                    {
                        item = _equippedBelt;
                        _equippedBelt = null;
                        SpaceGame._playerEntity.Equipment.Belt = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipAccessory1Bounds))
                {
                    if (_equippedAccessory1 != null)
                    {
                        item = _equippedAccessory1;
                        _equippedAccessory1 = null;
                        SpaceGame._playerEntity.Equipment.Accessory1 = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipAccessory2Bounds))
                {
                    if (_equippedAccessory2 != null)
                    {
                        item = _equippedAccessory2;
                        _equippedAccessory2 = null;
                        SpaceGame._playerEntity.Equipment.Accessory2 = null;
                    }
                }
                if (isPointWithinBounds(screenMouseX, screenMouseY, _equipShieldBounds))
                {
                    if (_equippedShield != null)
                    {
                        item = _equippedShield;
                        _equippedShield = null;
                        // The shield is cleared by assigning Equipment.Shield directly, not
                        // through EquipShield.
                        SpaceGame._playerEntity.Equipment.Shield = null;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Hit test against a slot rectangle scaled by UIELEMENT_SCALE_VECTOR, with the mouse made
        /// window-relative by subtracting X and Y. The comparisons are strict, so points exactly on
        /// an edge miss. Example at scale 2 with X = 100: the head slot spans 244 to 332 relative,
        /// so screen x must be strictly between 344 and 432.
        /// </summary>
        private bool isPointWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX - X > bounds.X * UIELEMENT_SCALE_VECTOR.X && mouseX - X < bounds.X * UIELEMENT_SCALE_VECTOR.X + bounds.Width * UIELEMENT_SCALE_VECTOR.X)
            {
                if (mouseY - Y > bounds.Y * UIELEMENT_SCALE_VECTOR.Y && mouseY - Y < bounds.Y * UIELEMENT_SCALE_VECTOR.Y + bounds.Height * UIELEMENT_SCALE_VECTOR.Y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns whatever occupies the slot under the cursor without removing it; null covers
        /// both an empty slot and a point outside every slot, so the result alone does not tell
        /// these apart.
        /// </summary>
        public InventoryItem GetHoveringItem(float screenMouseX, float screenMouseY)
        {
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipHeadBounds))
            {
                return _equippedHead;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipTorsoBounds))
            {
                return _equippedTorso;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipLegsBounds))
            {
                return _equippedLegs;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipHandsBounds))
            {
                return _equippedHands;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipFeetBounds))
            {
                return _equippedBoot;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipBackBounds))
            {
                return _equippedBack;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipArmBounds))
            {
                return _equippedArms;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipHatBounds))
            {
                return _equippedHat;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipShirtBounds))
            {
                return _equippedShirt;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipPantsBounds))
            {
                return _equippedPants;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipShoesBounds))
            {
                return _equippedShoes;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipBeltBounds))
            {
                return _equippedBelt;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipAccessory1Bounds))
            {
                return _equippedAccessory1;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipAccessory2Bounds))
            {
                return _equippedAccessory2;
            }
            if (isPointWithinBounds(screenMouseX, screenMouseY, _equipShieldBounds))
            {
                return _equippedShield;
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on each call from the non-empty slots, in the fixed order head, torso,
        /// legs, gloves, boots, back, arms, hat, shirt, pants, shoes, belt, accessory 1, accessory
        /// 2, shield. With nothing equipped the result is an empty list, not null.
        /// </summary>
        public List<InventoryItem> GetAllEquipment()
        {
            List<InventoryItem> allEquipment = new List<InventoryItem>();
            if (Helmet != null)
            {
                allEquipment.Add(Helmet);
            }
            if (Torso != null)
            {
                allEquipment.Add(Torso);
            }
            if (Leg != null)
            {
                allEquipment.Add(Leg);
            }
            if (Glove != null)
            {
                allEquipment.Add(Glove);
            }
            if (Boot != null)
            {
                allEquipment.Add(Boot);
            }
            if (Back != null)
            {
                allEquipment.Add(Back);
            }
            if (Arms != null)
            {
                allEquipment.Add(Arms);
            }
            if (Hat != null)
            {
                allEquipment.Add(Hat);
            }
            if (Shirt != null)
            {
                allEquipment.Add(Shirt);
            }
            if (Pants != null)
            {
                allEquipment.Add(Pants);
            }
            if (Shoes != null)
            {
                allEquipment.Add(Shoes);
            }
            if (Belt != null)
            {
                allEquipment.Add(Belt);
            }
            if (Accessory1 != null)
            {
                allEquipment.Add(Accessory1);
            }
            if (Accessory2 != null)
            {
                allEquipment.Add(Accessory2);
            }
            if (Shield != null)
            {
                allEquipment.Add(Shield);
            }
            return allEquipment;
        }

        /// <summary>
        /// Empties every slot of the window through the properties only. The player's Equipment is
        /// not touched and the removed items are not returned to the inventory, so a caller that
        /// needs either must do it itself.
        /// </summary>
        public void ClearAllEquipment()
        {
            Helmet = null;
            Torso = null;
            Leg = null;
            Glove = null;
            Boot = null;
            Back = null;
            Arms = null;
            Hat = null;
            Shirt = null;
            Pants = null;
            Shoes = null;
            Belt = null;
            Accessory1 = null;
            Accessory2 = null;
            Shield = null;
        }

        /// <summary>
        /// The slot properties read and write the backing fields directly, with no check of the
        /// item's EquipSlot and no update of the player's Equipment.
        /// </summary>
        public ArmorItem Helmet
        {
            get { return _equippedHead; }
            set { _equippedHead = value; }
        }

        public ArmorItem Torso
        {
            get { return _equippedTorso; }
            set { _equippedTorso = value; }
        }

        public ArmorItem Leg
        {
            get { return _equippedLegs; }
            set { _equippedLegs = value; }
        }

        public ArmorItem Glove
        {
            get { return _equippedHands; }
            set { _equippedHands = value; }
        }

        public ArmorItem Boot
        {
            get { return _equippedBoot; }
            set { _equippedBoot = value; }
        }

        public ArmorItem Back
        {
            get { return _equippedBack; }
            set { _equippedBack = value; }
        }

        public ArmorItem Arms
        {
            get { return _equippedArms; }
            set { _equippedArms = value; }
        }

        public ArmorItem Hat
        {
            get { return _equippedHat; }
            set { _equippedHat = value; }
        }

        public ArmorItem Shirt
        {
            get { return _equippedShirt; }
            set { _equippedShirt = value; }
        }

        public ArmorItem Pants
        {
            get { return _equippedPants; }
            set { _equippedPants = value; }
        }

        public ArmorItem Shoes
        {
            get { return _equippedShoes; }
            set { _equippedShoes = value; }
        }

        public ArmorItem Belt
        {
            get { return _equippedBelt; }
            set { _equippedBelt = value; }
        }

        public Accessory Accessory1
        {
            get { return _equippedAccessory1; }
            set { _equippedAccessory1 = value; }
        }

        public Accessory Accessory2
        {
            get { return _equippedAccessory2; }
            set { _equippedAccessory2 = value; }
        }

        public Shield Shield
        {
            get { return _equippedShield; }
            set { _equippedShield = value; }
        }
    }
}
