/*
 * Runs the window for a generator object with three single-item slots: core, capacitor and
 * stabilizer. Each slot accepts two item types, but power-on needs the first item in every slot to
 * be the intact type (beryllium sphere, hypercapacitor, stabilizer plate) and the prefab to be in
 * state "unpowered". Pressing the switch then sets the prefab to "powerUp". Update runs the same
 * per-slot test to fade a coloured overlay in or out, and Draw stacks the background, the additive
 * overlays, then items and buttons. Dropped items go to the slot under their centre, and the
 * slot's old item goes back to the player's inventory. Slot items can only be taken out while the
 * prefab is "unpowered".
 */
using SignsOfLife.UI.Gumps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Entities.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI
{
    class GUMP_PioneerGenerator : PrefabGump
    {
        /// <summary>
        /// The slot rectangles are in window-local pixels, the same space as item LocalX/LocalY.
        /// </summary>
        public SubContainer _coreSC;
        public SubContainer _capacitorSC;
        public SubContainer _stabilizerSC;
        protected GraphicalButton _powerButton;
        public StaticPrefab _staticPrefab;
        /// <summary>
        /// Holds the slots in the order core, capacitor, stabilizer; placing and drop checks walk
        /// this list and stop at the first slot that matches.
        /// </summary>
        protected List<SubContainer> _itemSubContainers = new List<SubContainer>();
        private static string spriteSheetPath = "SpriteSheets/Gumps/gump_pioneer_generatorCompiled";
        private static string spriteSheetMapPath = "SpriteSheets/Gumps/gump_pioneer_generatorDict";
        /// <summary>
        /// Static, so every instance shares one sheet texture; each constructor assigns it again.
        /// </summary>
        private static Texture2D _uiTexture;

        private Rectangle _coreOverlayBounds;
        private Rectangle _capacitorOverlayBounds;
        private Rectangle _stabilizerOverlayBounds;

        /// <summary>
        /// Pixel offsets from the window's X,Y where each overlay is drawn; Draw does not scale
        /// them.
        /// </summary>
        private Vector2 _coreOverlayOffset = new Vector2(141, 126);
        private Vector2 _capacitorOverlayOffset = new Vector2(273, 48);
        private Vector2 _stabilizerOverlayOffset = new Vector2(72, 280);

        private bool _showCoreOverlay = false;
        private bool _showCapacitorOverlay = false;
        private bool _showStabilizerOverlay = false;

        /// <summary>
        /// Each alpha stays in 0..1 and moves by elapsed seconds, so a full fade in or out takes
        /// one second.
        /// </summary>
        private float _coreOverlayAlpha = 0f;
        private float _capacitorOverlayAlpha = 0f;
        private float _stabilizerOverlayAlpha = 0f;

        public GUMP_PioneerGenerator(StaticPrefab staticPrefab) : base(0, 0, ContentHandler.GetTexture("Sprites/Gumps/gump_pioneer_generator"))
        {
            _staticPrefab = staticPrefab;
            // Item bounds cover the whole window sprite.
            _itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);
            _minimizeButton = new GraphicalButton(new Vector2(372, 12), spriteSheetPath, spriteSheetMapPath, "button_min_simple", "button_min_simple_press", "button_min_simple_hover", "button_min_simple", "button_min_simple_press", "button_min_simple_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;
            // The close tooltip uses the button's position and size as they are at construction.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            _coreSC = new SubContainer(new Rectangle(163, 188, 125, 151));
            _coreSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
            _coreSC.SingleItem = true;
            _coreSC.ValidItemTypes = new List<InventoryItemType>() { InventoryItemType.BERYLLIUM_SPHERE };
            // The second accepted type is looked up by UUID; it can sit in the slot, but CanTurnOn
            // and the overlay only count the BERYLLIUM_SPHERE type.
            _coreSC.ValidItemTypes.Add(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.ruined_beryllium_sphere"));

            _capacitorSC = new SubContainer(new Rectangle(290,143, 106, 139));
            _capacitorSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
            _capacitorSC.SingleItem = true;
            // A non-zero override places the slot's item at this fixed point instead of centring
            // it; the core slot has none, so its item is centred.
            _capacitorSC._overrideOffsetPosition = new Vector2(319, 179);
            _capacitorSC.ValidItemTypes = new List<InventoryItemType>() { InventoryItemType.HYPERCAPACITOR };
            _capacitorSC.ValidItemTypes.Add(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.blown_hypercapacitor"));

            _stabilizerSC = new SubContainer(new Rectangle(177, 340, 99, 99));
            _stabilizerSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
            _stabilizerSC.SingleItem = true;
            _stabilizerSC._overrideOffsetPosition = new Vector2(189, 363);
            _stabilizerSC.ValidItemTypes = new List<InventoryItemType>() { InventoryItemType.STABILIZER_PLATE };
            _stabilizerSC.ValidItemTypes.Add(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.corroded_stabilizer_plate"));
            
            _itemSubContainers.Add(_coreSC);
            _itemSubContainers.Add(_capacitorSC);
            _itemSubContainers.Add(_stabilizerSC);

            // The switch uses off-switch art for its first three frame names and on-switch art for
            // its last three.
            _powerButton = new GraphicalButton(new Vector2(384f, 274f), spriteSheetPath, spriteSheetMapPath, "offSwitchCombined", "offSwitchCombined", "offSwitchCombined", "onSwitchCombined", "onSwitchCombined", "onSwitchCombined");
            _powerButton.Pressed += PowerButtonPressed;
            CanBeSimple = false;

            // Source rectangles in the shared sheet: green for core, blue for capacitor, red for
            // stabilizer.
            _coreOverlayBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, "gump_pioneer_generator_confirmationOverlay_green");
            _capacitorOverlayBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, "gump_pioneer_generator_confirmationOverlay_blue");
            _stabilizerOverlayBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, "gump_pioneer_generator_confirmationOverlay_red");

            _uiTexture = ContentHandler.GetTexture(spriteSheetPath);
        }

        /// <summary>
        /// Reports the switch's Active flag, not the prefab's state; TakeButtonActions and
        /// SetActive set that flag.
        /// </summary>
        public bool IsPowered()
        {
            return _powerButton.Active;
        }

        /// <summary>
        /// Does nothing unless the prefab is "unpowered" and all three intact items are in place.
        /// It changes only the prefab state, not the button's Active flag.
        /// </summary>
        protected void PowerButtonPressed(object sender, EventArgs e)
        {
            if (_staticPrefab.State == "unpowered" && CanTurnOn())
            {
                _staticPrefab.SetState("powerUp");
            }
        }

        /// <summary>
        /// Only the first item of each slot is checked. An empty slot, or one holding the second
        /// accepted type, returns false.
        /// </summary>
        public bool CanTurnOn()
        {
            if (_coreSC.Contents.Count > 0 && _coreSC.Contents[0].NewInventoryItemType == InventoryItemType.BERYLLIUM_SPHERE)
            {
                if (_capacitorSC.Contents.Count > 0 && _capacitorSC.Contents[0].NewInventoryItemType == InventoryItemType.HYPERCAPACITOR)
                {
                    if (_stabilizerSC.Contents.Count > 0 && _stabilizerSC.Contents[0].NewInventoryItemType == InventoryItemType.STABILIZER_PLATE)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The base update and the button update run first. Then the overlay flags are set again
        /// from the slots each frame.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            UpdateGUMPButtons(gameTime);

            // These three tests are the same as those in CanTurnOn, so all three overlays fade in
            // only when power-on is possible.
            if (_coreSC.Contents.Count > 0 && _coreSC.Contents[0].NewInventoryItemType == InventoryItemType.BERYLLIUM_SPHERE)
            {
                _showCoreOverlay = true;
            }
            else
            {
                _showCoreOverlay = false;
            }

            if (_capacitorSC.Contents.Count > 0 && _capacitorSC.Contents[0].NewInventoryItemType == InventoryItemType.HYPERCAPACITOR)
            {
                _showCapacitorOverlay = true;
            }
            else
            {
                _showCapacitorOverlay = false;
            }

            if (_stabilizerSC.Contents.Count > 0 && _stabilizerSC.Contents[0].NewInventoryItemType == InventoryItemType.STABILIZER_PLATE)
            {
                _showStabilizerOverlay = true;
            }
            else
            {
                _showStabilizerOverlay = false;
            }

            if (_showCoreOverlay)
            {
                if (_coreOverlayAlpha < 1)
                {
                    // Example: a 16.7 ms frame adds about 0.0167, so roughly 60 frames take the
                    // alpha from 0 to 1; the clamp below stops it at exactly 1.
                    _coreOverlayAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
                    if (_coreOverlayAlpha > 1)
                    {
                        _coreOverlayAlpha = 1;
                    }
                }
            }
            else
            {
                if (_coreOverlayAlpha > 0)
                {
                    // Fades out at the same rate, and the clamp stops it at 0 so Draw's "> 0"
                    // check turns the overlay off.
                    _coreOverlayAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
                    if (_coreOverlayAlpha < 0)
                    {
                        _coreOverlayAlpha = 0;
                    }
                }
            }

            if (_showCapacitorOverlay)
            {
                if (_capacitorOverlayAlpha < 1)
                {
                    _capacitorOverlayAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
                    if (_capacitorOverlayAlpha > 1)
                    {
                        _capacitorOverlayAlpha = 1;
                    }
                }
            }
            else
            {
                if (_capacitorOverlayAlpha > 0)
                {
                    _capacitorOverlayAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
                    if (_capacitorOverlayAlpha < 0)
                    {
                        _capacitorOverlayAlpha = 0;
                    }
                }
            }

            if (_showStabilizerOverlay)
            {
                if (_stabilizerOverlayAlpha < 1)
                {
                    _stabilizerOverlayAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
                    if (_stabilizerOverlayAlpha > 1)
                    {
                        _stabilizerOverlayAlpha = 1;
                    }
                }
            }
            else
            {
                if (_stabilizerOverlayAlpha > 0)
                {
                    _stabilizerOverlayAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
                    if (_stabilizerOverlayAlpha < 0)
                    {
                        _stabilizerOverlayAlpha = 0;
                    }
                }
            }
        }

        /// <summary>
        /// After the base removal, every reference to the item is also removed from each slot's
        /// list. The loops run backwards so RemoveAt does not skip the next entry.
        /// </summary>
        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);

            for (int i = _coreSC.Contents.Count - 1; i >= 0; i--)            
            {
                if (_coreSC.Contents[i] == item)
                {
                    _coreSC.Contents.RemoveAt(i);
                }
            }

            for (int i = _capacitorSC.Contents.Count - 1; i >= 0; i--)
            {
                if (_capacitorSC.Contents[i] == item)
                {
                    _capacitorSC.Contents.RemoveAt(i);
                }
            }

            for (int i = _stabilizerSC.Contents.Count - 1; i >= 0; i--)
            {
                if (_stabilizerSC.Contents[i] == item)
                {
                    _stabilizerSC.Contents.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Draws in three batches: the scaled background with point sampling, then the overlays
        /// (only if any is visible), then the items and buttons. The item passed in is not drawn.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, 0, Vector2.Zero, UIELEMENT_SCALE_VECTOR, SpriteEffects.None, 0);
            spriteBatch.End();

            if (_coreOverlayAlpha > 0 || _capacitorOverlayAlpha > 0 || _stabilizerOverlayAlpha > 0)
            {
                // With additive blending, Color.White * alpha scales how much light is added, so
                // an alpha of 0.5 adds half the overlay's brightness.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, null);

                if (_coreOverlayAlpha > 0)
                {
                    spriteBatch.Draw(_uiTexture, new Vector2(X + _coreOverlayOffset.X, Y + _coreOverlayOffset.Y), _coreOverlayBounds, Color.White * _coreOverlayAlpha);
                }

                if (_capacitorOverlayAlpha > 0)
                {
                    spriteBatch.Draw(_uiTexture, new Vector2(X + _capacitorOverlayOffset.X, Y + _capacitorOverlayOffset.Y), _capacitorOverlayBounds, Color.White * _capacitorOverlayAlpha);
                }

                if (_stabilizerOverlayAlpha > 0)
                {
                    spriteBatch.Draw(_uiTexture, new Vector2(X + _stabilizerOverlayOffset.X, Y + _stabilizerOverlayOffset.Y), _stabilizerOverlayBounds, Color.White * _stabilizerOverlayAlpha);
                }

                spriteBatch.End();
            }
            

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
            
            foreach (InventoryItem i in _contents)
            {
                // A null filter shows every item; otherwise only items whose Category equals it
                // are drawn.
                if (_filterString == null || _filterString == i.Category)
                {
                    if (i != item)
                    {
                        i.DrawInGridlessContainer(spriteBatch, this, Color.White, Color.White);
                    }
                }
            }         

            // Buttons are drawn after the items, so they appear on top.
            DrawGUMPButtons(spriteBatch);          

            if (_minimizeButton != null)
            {
                _minimizeButton.Draw(spriteBatch, X, Y, 1f);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Virtual hook so subclasses can update more buttons; by default only the power switch
        /// gets the window's position.
        /// </summary>
        protected virtual void UpdateGUMPButtons(GameTime gameTime)
        {
            _powerButton.UpdateNew(gameTime, X, Y);
        }

        protected virtual void DrawGUMPButtons(SpriteBatch spriteBatch)
        {
            _powerButton.Draw(spriteBatch, X, Y, 1);
        }
                
        /// <summary>
        /// Sets only the switch's Active flag; ReceivedPressedButton sends here, so a subclass
        /// override affects both.
        /// </summary>
        public virtual void TakeButtonActions(bool on)
        {
            _powerButton.Active = on;
        }

        public override void ReceivedPressedButton(bool on)
        {
            TakeButtonActions(on);
        }

        /// <summary>
        /// Picks the slot by the item's centre. The test rectangle's left and top edges move out by
        /// half the item's size, but its right and bottom edges stay where they are. Example: a
        /// 32×32 item at LocalX 150 has centre 166, and the core's test range is 147..288, so it
        /// matches.
        /// </summary>
        public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
        {
            item.LocalX = localX;
            item.LocalY = localY;

            foreach (SubContainer i in _itemSubContainers)
            {
                if (IsWithinBounds(item.LocalX + item.Width / 2, item.LocalY + item.Height / 2, new Rectangle(i.Bounds.X - item.Width / 2, i.Bounds.Y - item.Height / 2, i.Bounds.Width + item.Width / 2, i.Bounds.Height + item.Height / 2)))
                {
                    if (i.SingleItem == true)
                    {
                        // A single-item slot gives up its current items first. RemoveItem also
                        // clears them from the slot lists, and each item then goes to a random
                        // spot in the player's inventory.
                        if (i.Contents.Count > 0)
                        {
                            // Copied to a separate list because RemoveItem changes i.Contents,
                            // which is being walked.
                            List<InventoryItem> itemsToRemove = new List<InventoryItem>();

                            foreach (InventoryItem j in i.Contents)
                            {
                                itemsToRemove.Add(j);
                            }

                            foreach (InventoryItem j in itemsToRemove)
                            {
                                RemoveItem(j);
                                SpaceGame._playerEntity.GetInventory().AddItemRandom(j);
                            }
                        }

                        if (i._overrideOffsetPosition != Vector2.Zero)
                        {
                            item.LocalX = (int)i._overrideOffsetPosition.X;
                            item.LocalY = (int)i._overrideOffsetPosition.Y;
                        }
                        else
                        {
                            // Centres the item in the slot. Example: a 32×32 item in the core slot
                            // gets 163+62-16 = 209 and 188+75-16 = 247.
                            item.LocalX = i.Bounds.X + (i.Bounds.Width / 2) - item.Width / 2;
                            item.LocalY = i.Bounds.Y + (i.Bounds.Height / 2) - item.Height / 2;
                        }
                    }

                    // Hands the item to MoveWithinBounds with this slot. The break stops at the
                    // first matching slot; an item outside every slot keeps the drop position set
                    // above.
                    MoveWithinBounds(item, i.Bounds, i);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the mouse point, made window-local, against each slot's unexpanded bounds. Outside
        /// every slot the drop is refused.
        /// </summary>
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            float localMouseX = mouseX - X;
            float localMouseY = mouseY - Y;

            foreach (SubContainer i in _itemSubContainers)
            {
                if (IsWithinBounds(localMouseX, localMouseY, i.Bounds))
                {
                    // A filled single-item slot allows the swap only while its occupant can be
                    // picked up, which means the prefab is "unpowered".
                    return i.CanDropAt(item) && (!i.SingleItem || i.Contents.Count == 0 || CanPickUp(i.Contents[0]));
                }
            }

            return false;
        }

        /// <summary>
        /// Uses strict comparisons, so points on the window's edges count as outside.
        /// </summary>
        public bool IsAtPoint(float localMouseX, float localMouseY)
        {
            if (localMouseX > X && localMouseY > Y)
            {
                if (localMouseX < X + Width && localMouseY < Y + Height)
                {
                    return true;
                }
            }

            return false;
        }

        public override void GrabbedItem(InventoryItem item)
        {
            // Calls RemoveItem on every slot, so the grabbed item leaves whichever slot held it.
            foreach (SubContainer i in _itemSubContainers)
            {
                i.RemoveItem(item);
            }
        }

        public override bool CanPickUp(InventoryItem item)
        {
            // Any state other than "unpowered", including "powerUp", locks the items in the
            // window.
            if (_staticPrefab.State == "unpowered")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// All four comparisons are strict. For example, a point with x equal to bounds.X returns
        /// false, as does one on the right or bottom edge.
        /// </summary>
        private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX > bounds.X)
            {
                if (mouseX < bounds.X + bounds.Width)
                {
                    if (mouseY > bounds.Y)
                    {
                        if (mouseY < bounds.Y + bounds.Height)
                        {
                            return true;
                        }
                    }                    
                }
            }

            return false;
        }

        /// <summary>
        /// Does the same as TakeButtonActions, but cannot be overridden.
        /// </summary>
        public void SetActive(bool active)
        {
            _powerButton.Active = active;
        }
    }
}
