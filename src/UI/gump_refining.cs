/*
 * Runs a fuel-burning refining container as a gump with sub-container slots for primary material,
 * additive, fuel, result and an optional firestarter. Each frame, Update burns fuel, matches the
 * slot contents against Config.SmeltingRecipes, and advances the current recipe's progress. When a
 * recipe completes, its inputs are removed and the result is merged into or added to the result
 * slot. Burning a fuel item can also add charcoal to the result slot. HandlePassedTime applies a
 * whole span of elapsed time in one call. A client connected to a remote server does not change
 * fuel or recipe state itself; the server side broadcasts item amounts and recipe starts to peers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.States;
using SignsOfLife.UI.Menus;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.XML;
using System;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Network;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Entities.Items.HeldItems.Consumables;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI
{
    class GUMP_Refining  : PrefabGump
    {
        private static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        /// <summary>
        /// Static, so every instance's constructor reloads this same shared texture.
        /// </summary>
        private static Texture2D _uiTexture;
        /// <summary>
        /// Starts as an empty zero-sized sub-container, so CompleteCurRecipe and RemoveItem can
        /// walk it without null checks; GetMatchingRecipe additionally tests it for null.
        /// </summary>
        protected SubContainer _additiveSC = new SubContainer(new Rectangle(0, 0, 0, 0));
        /// <summary>
        /// Like _fuelSC, _resultSC and _refineButton, this is used without null checks, so it has
        /// to be assigned before Update or Draw runs.
        /// </summary>
        protected SubContainer _primaryMaterialSC;
        protected SubContainer _fuelSC;
        protected SubContainer _resultSC;
        /// <summary>
        /// May be null: IsFirestarterValid then treats the firestarter requirement as met, and
        /// RemoveItem skips it.
        /// </summary>
        protected SubContainer _firestarterSC;
        /// <summary>
        /// Walked in list order by HandleItemAddedToSubContainer, CanDropAt and GrabbedItem; for
        /// placement and dropping, the first slot whose bounds contain the point wins.
        /// </summary>
        protected List<SubContainer> _itemSubContainers = new List<SubContainer>();
        protected GraphicalButton _refineButton;
        protected GraphicalButton _dowseButton;
        protected Texture2D _spritesTexture;
        protected Rectangle _fuelIndicatorTopBounds;
        protected Rectangle _fuelIndicatorMiddleBounds;
        /// <summary>
        /// Set in the constructor to a one-pixel-high strip of the smelting progress bar sprite,
        /// one pixel below its top.
        /// </summary>
        private Rectangle _progressIndicatorMiddleBounds;


        private Color _textColor = new Color(255, 102, 0);

        /// <summary>
        /// True while fuel is lit; recipe progress only advances while it is set, and
        /// UpdateBurningRecipe cancels the running recipe once it is cleared.
        /// </summary>
        public bool _burningFuel = false;
        protected float _fuelDrainRatePerSecond = 0.01f;
        /// <summary>
        /// Set to a fuel item's FuelValue by ConsumeFuel, or to 4 by Activate. Each frame drains
        /// elapsed seconds × _fuelDrainRatePerSecond, so a FuelValue of 1 lasts 1 / 0.01 = 100
        /// seconds of frames; HandlePassedTime instead subtracts the speed-scaled seconds directly.
        /// </summary>
        public float _fuelRemaining = 0;
        /// <summary>
        /// Value of the current fuel load when it started; it is sent to peers along with recipe
        /// starts.
        /// </summary>
        public float _curFuelMax = 0;

        protected SmeltingRecipe _curRecipe = null;
        /// <summary>
        /// Seconds of progress on _curRecipe, compared against _totalProgressTime; _progressPercent
        /// is their ratio and ranges from 0 to 1.
        /// </summary>
        protected float _curProgressTime = 0;
        protected float _totalProgressTime = 0;
        public float _progressPercent = 0;

        protected Vector2 _indicatorStartPosition = new Vector2(47, 173);

        protected bool _hasAdditiveSlot = false;
        private bool _checkRecipes = false;
        private bool _droppedByPlayer = false;
        private double _timeSinceDropped = 0;
        /// <summary>
        /// Chosen in CompleteCurRecipe from the first glaze ingredient in the additive slot. It
        /// lets glaze ingredients count as the additive and decides which consumable result stack
        /// the output merges into.
        /// </summary>
        private GlazeType _glazeType = GlazeType.NULL;
        /// <summary>
        /// Multiplies recipe progress per frame, and in HandlePassedTime it scales the fuel drain
        /// as well.
        /// </summary>
        protected float _speedMod = 1f;

        public bool CanItemInteractWithMe = true;

        /// <summary>
        /// Charcoal units put into the result slot when one fuel item of the listed type is burned,
        /// for example 6 for a LOG; types not in this list give no charcoal.
        /// </summary>
        private static List<CharcoalVal> CHARCOAL_VALUES = new List<CharcoalVal>()
        {
            new CharcoalVal (InventoryItemType.STICK, 1),
            new CharcoalVal (InventoryItemType.WOOD_BOARD, 3),
            new CharcoalVal (InventoryItemType.RUBBER_WOOD_BOARD, 3),
            new CharcoalVal (InventoryItemType.LOG, 6),
            new CharcoalVal (InventoryItemType.RUBBER_LOG, 6)
        };

        public GUMP_Refining(string gumpTexturePath) : base (0, 0, ContentHandler.GetTexture(gumpTexturePath))
        {
            // Item bounds cover the whole gump sprite, with its origin at the gump's top-left.
            _itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);
            _uiTexture = ContentHandler.GetTexture(_spriteSheetPath);

            _progressIndicatorMiddleBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/Gumps/gump_refinement_smeltMap", "smelting_progress_bar");
            _progressIndicatorMiddleBounds.Y += 1;
            _progressIndicatorMiddleBounds.Height = 1;
        }

        /// <summary>
        /// Catches up on a span of time in one call. Each loop pass either finishes the current
        /// recipe using part of the time, or spends all remaining time as partial progress. For
        /// example, with total 10, progress 4, 15 seconds passed and _speedMod 1, completion takes
        /// 6 seconds and leaves 9. If the fuel does not cover those 6 seconds, the next fuel unit
        /// is burned first. The next recipe then starts at 0 and gets 9 seconds of partial
        /// progress.
        /// </summary>
        public void HandlePassedTime(TimeSpan timeSpan)
        {
            // A client attached to a remote server leaves this simulation to the server.
            if (NetworkUtils.IsConnectedToRemoteServer)
                return;

            if (!_burningFuel)
                return;


            int refineTest = 0;
            // Scaled by _speedMod, and this scaled value is also what this method drains from the
            // fuel.
            double passedSeconds = timeSpan.TotalSeconds * _speedMod;

            if (_burningFuel)
            {
                // The match is refreshed before the loop and after every pass, because completing
                // a recipe consumes inputs and may change or end the match.
                _curRecipe = GetMatchingRecipe();
                while (_curRecipe != null && passedSeconds > 0)
                {
                    float timeToCompleteRecipe = (_totalProgressTime - _curProgressTime);
                    if (passedSeconds > timeToCompleteRecipe)
                    {
                        passedSeconds -= timeToCompleteRecipe;

                        // If the current fuel does not cover the rest of the recipe, it counts as
                        // used up. ConsumeFuel then burns one new unit, which refills
                        // _fuelRemaining to that item's full FuelValue.
                        if (_fuelRemaining > timeToCompleteRecipe)
                        {
                            _fuelRemaining -= timeToCompleteRecipe;
                        }
                        else
                        {
                            _fuelRemaining = 0;
                            InventoryItem fuelItem = ConsumeFuel();
                            GiveCharcoal(fuelItem);
                        }


                        // If no further fuel item existed, _fuelRemaining stays at zero, the
                        // recipe is not completed and the catch-up stops.
                        if (_fuelRemaining > 0)
                        {
                            CompleteCurRecipe();
                            refineTest++;

                            // Starting the next recipe resets _curProgressTime and
                            // _totalProgressTime for the following pass.
                            SmeltingRecipe nextRecipe = GetMatchingRecipe();
                            if (nextRecipe != null)
                            {
                                StartRecipe(nextRecipe);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Remaining time is too short to finish, so it becomes partial progress
                        // and fuel drain. Zeroing passedSeconds then ends the loop.
                        _curProgressTime += (float)passedSeconds;

                        _fuelRemaining -= (float)passedSeconds;
                        if (_fuelRemaining <= 0)
                        {
                            InventoryItem fuelItem = ConsumeFuel();
                            GiveCharcoal(fuelItem);
                        }

                        passedSeconds = 0;
                    }

                    _curRecipe = GetMatchingRecipe();
                }
            }
        }

        /// <summary>
        /// Looks up the first CHARCOAL_VALUES entry for the burned item's type. It adds that many
        /// units to the first CHARCOAL stack already in the result slot and tells peers the new
        /// amount. With no such stack, it creates a new charcoal item at a random spot inside the
        /// result slot. The slot must be at least as large as the item, because Random.Next rejects
        /// a maximum below its minimum.
        /// </summary>
        protected virtual void GiveCharcoal(InventoryItem fuelItem)
        {
            if (fuelItem == null)
                return;

            int charcoalMakerXPGain = 0;
            foreach (CharcoalVal charcoalValues in CHARCOAL_VALUES)
            {
                if (charcoalValues.ItemType == (fuelItem.NewInventoryItemType))
                {
                    charcoalMakerXPGain = charcoalValues.CharcoalEquivalent;
                    break;
                }
            }

            if (charcoalMakerXPGain > 0)
            {
                bool givenItem = false;
                foreach (InventoryItem item in _resultSC.Contents)
                {
                    if (item.NewInventoryItemType == InventoryItemType.CHARCOAL)
                    {
                        item.Amount += charcoalMakerXPGain;
                        SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                        givenItem = true;
                        break;
                    }
                }

                if (!givenItem)
                {
                    InventoryItem charcoal = new MaterialCharcoal();
                    charcoal.Amount = charcoalMakerXPGain;
                    charcoal.LocalX = MathUtils.random.Next(_resultSC.X, _resultSC.X + _resultSC.Width - charcoal.Width);
                    charcoal.LocalY = MathUtils.random.Next(_resultSC.Y, _resultSC.Y + _resultSC.Height - charcoal.Height);

                    // The new item is registered with the gump and then with the result slot;
                    // RemoveItem undoes both.
                    AddItem(charcoal);
                    _resultSC.AddItem(charcoal);
                }
            }
        }

        /// <summary>
        /// Order matters here. Fuel is drained before recipe progress, so a fire that goes out this
        /// frame makes UpdateBurningRecipe drop the recipe in the same frame. The match is computed
        /// once and shared with UpdateBurningRecipe, so any change in slot contents that alters the
        /// match cancels the running recipe.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);

            // A pending Activate is only applied when no recipe is running. It lights the fire
            // without consuming a fuel item and starts any matching recipe.
            if (_reactivate && _curRecipe == null)
            {
                _reactivate = false;
                _burningFuel = true;
                SmeltingRecipe recipe = GetMatchingRecipe();
                if (recipe != null)
                {
                    StartRecipe(recipe);
                }
            }

            UpdateGUMPButtons(gameTime);

            // Recomputed every frame so the button follows changes in the fuel slot, the
            // firestarter slot and world placement.
            _refineButton.Active = CanActivate();

            UpdateBurningFuel(gameTime);

            SmeltingRecipe matchingRecipe = GetMatchingRecipe();
            // _checkRecipes is raised by the host when items land in the slots. While it is set,
            // an idle gump starts any matching recipe.
            if (_checkRecipes && _curRecipe == null && matchingRecipe != null)
            {
                StartRecipe(matchingRecipe);
            }

            UpdateBurningRecipe(gameTime, matchingRecipe);
        }

        /// <summary>
        /// True only when the fuel slot holds an item with FuelValue above 0, the firestarter check
        /// passes, and the physical item is placed in the world. Fuel already burning in
        /// _fuelRemaining is not considered.
        /// </summary>
        public bool CanActivate()
        {
            bool canActivate = false;

            bool validFuel = false;
            if (_fuelSC.Contents.Count > 0)
            {
                foreach (InventoryItem item in _fuelSC.Contents)
                {
                    if (item.FuelValue > 0)
                    {
                        validFuel = true;
                        break;
                    }
                }
            }

            if (validFuel)
            {
                if (IsFirestarterValid())
                {
                    canActivate = true;
                }
            }

            if (canActivate && GetPhysicalItem().IsInWorld)
                return true;

            return false;
        }

        public bool IsFirestarterValid()
        {
            if (_firestarterSC == null)
                return true;

            // Only the first item in the slot is checked, and it must be of type FIRESTARTER.
            if (_firestarterSC.Contents.Count > 0)
            {
                if (_firestarterSC.Contents[0].NewInventoryItemType == InventoryItemType.FIRESTARTER)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Drains fuel by real frame time at _fuelDrainRatePerSecond. When the load runs out, it
        /// burns the next fuel unit and gives its charcoal.
        /// </summary>
        public virtual void UpdateBurningFuel(GameTime gameTime)
        {
            if (_burningFuel)
            {
                _fuelRemaining -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _fuelDrainRatePerSecond;
                if (_fuelRemaining <= 0)
                {
                    InventoryItem fuelItem = ConsumeFuel();
                    if (fuelItem != null)
                    {
                        GiveCharcoal(fuelItem);
                    }

                    // ConsumeFuel refills _fuelRemaining when it finds burnable fuel. A value
                    // still at or below 0 means nothing was burned (no fuel, or a remote client
                    // where ConsumeFuel returns null), so the fire goes out and Exausted runs
                    // once.
                    if (_fuelRemaining <= 0)
                    {
                        _burningFuel = false;
                        Exausted();
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses, called from UpdateBurningFuel at the moment burning stops for
        /// lack of fuel.
        /// </summary>
        protected virtual void Exausted()
        {
        }

        /// <summary>
        /// Cancels the running recipe, with all progress reset to 0, if the slot contents now match
        /// a different recipe or none, or if the fire is out. Otherwise it adds speed-scaled frame
        /// time. On reaching the total, progress is clamped, the recipe completes and the next
        /// match starts. If nothing further matches, _curRecipe stays set with the bar at 1 until a
        /// later frame finds the match changed and clears it.
        /// </summary>
        public virtual void UpdateBurningRecipe(GameTime gameTime, SmeltingRecipe matchingRecipe)
        {
            if (_curRecipe != null)
            {
                if (matchingRecipe != _curRecipe)
                {
                    _curRecipe = null;
                    _curProgressTime = 0;
                    _totalProgressTime = 0;
                    _progressPercent = 0;
                    return;
                }

                if (!_burningFuel)
                {
                    _curRecipe = null;
                    _curProgressTime = 0;
                    _totalProgressTime = 0;
                    _progressPercent = 0;
                    return;
                }

                _curProgressTime += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _speedMod;
                if (_curProgressTime >= _totalProgressTime)
                {
                    _curProgressTime = _totalProgressTime;
                    CompleteCurRecipe();

                    SmeltingRecipe nextRecipe = GetMatchingRecipe();
                    if (nextRecipe != null)
                    {
                        StartRecipe(nextRecipe);
                    }
                }

                // For example, 2.5 of 5 seconds gives 0.5.
                _progressPercent = (float)_curProgressTime / (float)_totalProgressTime;
            }
        }

        /// <summary>
        /// Removes up to requiredRemoveAmount units of the given type, newest items first, and
        /// returns the units still owed (0 when fully covered). With canGlaze set and a glaze type
        /// chosen (not NULL), any ingredient of that glaze type counts as a match too.
        /// </summary>
        int RemoveMaterialFromSubContainer(InventoryItemType requiredItemType, int requiredRemoveAmount, SubContainer subContainer, bool canGlaze)
        {
            // Walks backwards so removing an item does not shift the indices still to be visited.
            // The newest items are used first.
            for (int i = subContainer.Contents.Count - 1; i >= 0; i--)
            {
                InventoryItem item = subContainer.Contents[i];
                GlazeType itemGlazeType = Consumable.GetGlazeTypeOfIngredient(item.NewInventoryItemType);

                if (item.NewInventoryItemType == requiredItemType || (canGlaze && _glazeType != GlazeType.NULL && itemGlazeType == _glazeType))
                {
                    // A stack larger than the debt is reduced. A stack equal to or smaller than
                    // the debt is removed completely. For example, owing 5 against stacks of 3
                    // (newest) and 4: the 3 is removed, leaving 2 owed, and the 4 becomes 2,
                    // leaving 0 owed.
                    if (item.Amount > requiredRemoveAmount)
                    {
                        item.Amount -= requiredRemoveAmount;
                        SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                        requiredRemoveAmount = 0;
                    }
                    else
                    {
                        requiredRemoveAmount -= item.Amount;
                        // The item is dropped from the gump, from the global item dictionary and
                        // from this slot.
                        RemoveItem(item);
                        InventoryItem.RemoveInventoryItemFromDictionaryRecursively(item);
                        subContainer.RemoveItem(item);
                    }
                }

                if (requiredRemoveAmount <= 0)
                    break;
            }

            return requiredRemoveAmount;
        }

        /// <summary>
        /// Only the server side consumes inputs and produces output. The required material is taken
        /// from the primary slot first, with any shortfall taken from the additive slot. The
        /// additive is taken the same way, in the opposite slot order. The result then joins a
        /// compatible stack in the result slot or is created as a new item.
        /// </summary>
        protected virtual void CompleteCurRecipe()
        {
            if (NetworkUtils.IsClient)
                return;

            int requiredRemoveAmount = _curRecipe._requiredMaterialQuantity;
            int requiredAdditiveAdmount = _curRecipe._additiveMaterialQuantity;

            requiredRemoveAmount = RemoveMaterialFromSubContainer(_curRecipe._requiredMaterial, requiredRemoveAmount, _primaryMaterialSC, false);
            requiredRemoveAmount = RemoveMaterialFromSubContainer(_curRecipe._requiredMaterial, requiredRemoveAmount, _additiveSC, false);

            bool canGlaze = _curRecipe.CanGlaze;
            // Reset on each completion so an earlier glaze does not carry over. The glaze is
            // picked after the primary material is removed but before the additive is, so the
            // glaze ingredient is still present when scanned.
            _glazeType = GlazeType.NULL;
            foreach (InventoryItem item in _additiveSC.Contents)
            {
                GlazeType recipeGlazeType = Consumable.GetGlazeTypeOfIngredient(item.NewInventoryItemType);
                if (recipeGlazeType != GlazeType.NULL)
                {
                    _glazeType = recipeGlazeType;
                    // A glaze ingredient found in the additive slot overrides the recipe's
                    // additive quantity, so exactly one unit is consumed.
                    requiredAdditiveAdmount = 1;
                    break;
                }
            }
            
            requiredAdditiveAdmount = RemoveMaterialFromSubContainer(_curRecipe._additiveMaterial, requiredAdditiveAdmount, _additiveSC, canGlaze);
            requiredAdditiveAdmount = RemoveMaterialFromSubContainer(_curRecipe._additiveMaterial, requiredAdditiveAdmount, _primaryMaterialSC, canGlaze);

            bool givenItem = false;
            // Consumables merge only into a stack with the same glaze, with NULL matching NULL.
            // Block items merge only into a stack with the same tile ID. Any other result merges
            // into the first stack of the result type.
            foreach (InventoryItem item in _resultSC.Contents)
            {
                if (item.NewInventoryItemType == _curRecipe._result)
                {
                    Consumable consumable = item as Consumable;
                    if (consumable != null)
                    {
                        if (consumable.GlazeType != _glazeType)
                            continue;

                        item.Amount += _curRecipe._resultQuantity;
                        SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                        givenItem = true;
                        break;
                    }

                    if (item is BlockItem)
                    {
                        if ((item as BlockItem).TileData.ID != _curRecipe._resultBlockID)
                            continue;

                        item.Amount += _curRecipe._resultQuantity;
                        SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                        givenItem = true;
                        break;
                    }

                    item.Amount += _curRecipe._resultQuantity;
                    SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                    givenItem = true;
                    break;
                }
            }

            if (!givenItem)
            {
                // No compatible stack exists, so a fresh item is created with the recipe's
                // quantity, glaze and block tile. It is placed at a random point inside the result
                // slot, which must be at least as large as the item.
                InventoryItem resultItem = InventoryItemHandler.GetNewItemByItemType(_curRecipe._result);
                resultItem.Amount = _curRecipe._resultQuantity;

                Consumable consumable = resultItem as Consumable;
                if (consumable != null)
                {
                    if (_glazeType != GlazeType.NULL)
                    {
                        consumable.SetGlaze(_glazeType);
                    }
                }

                if (resultItem is BlockItem)
                {
                    (resultItem as BlockItem).SetTileDataByID(_curRecipe._resultBlockID);
                }


                resultItem.LocalX = MathUtils.random.Next(_resultSC.X, _resultSC.X + _resultSC.Width - resultItem.Width);
                resultItem.LocalY = MathUtils.random.Next(_resultSC.Y, _resultSC.Y + _resultSC.Height - resultItem.Height);
                
                AddItem(resultItem);
                _resultSC.AddItem(resultItem);
            }
        }

        /// <summary>
        /// After the base removal, the item is purged by reference from every slot's Contents list
        /// directly. This keeps slot lists consistent with the gump, including the optional
        /// firestarter slot.
        /// </summary>
        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);

            for (int i = _primaryMaterialSC.Contents.Count - 1; i >= 0; i--)
            {
                if (_primaryMaterialSC.Contents[i] == item)
                    _primaryMaterialSC.Contents.RemoveAt(i);
            }

            for (int i = _additiveSC.Contents.Count - 1; i >= 0; i--)
            {
                if (_additiveSC.Contents[i] == item)
                    _additiveSC.Contents.RemoveAt(i);
            }

            for (int i = _resultSC.Contents.Count - 1; i >= 0; i--)
            {
                if (_resultSC.Contents[i] == item)
                    _resultSC.Contents.RemoveAt(i);
            }

            for (int i = _fuelSC.Contents.Count - 1; i >= 0; i--)
            {
                if (_fuelSC.Contents[i] == item)
                    _fuelSC.Contents.RemoveAt(i);
            }
            if (_firestarterSC != null)
            {
                for (int i = _firestarterSC.Contents.Count - 1; i >= 0; i--)
                {
                    if (_firestarterSC.Contents[i] == item)
                        _firestarterSC.Contents.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Opens its own SpriteBatch pass for the buttons. XNA throws if Begin is called on a batch
        /// that is already begun, so the base draw must have ended any pass on this batch first.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            spriteBatch.Begin();
            DrawGUMPButtons(spriteBatch);
            if (_minimizeButton != null)
                _minimizeButton.Draw(spriteBatch, X, Y);
            spriteBatch.End();
        }

        /// <summary>
        /// The refine button only takes input while this gump is listed in the hud's
        /// _tempUIElements.
        /// </summary>
        protected virtual void UpdateGUMPButtons(GameTime gameTime)
        {
            if (SpaceGame._hud._tempUIElements.Contains(this))
            {
                _refineButton.UpdateNew(gameTime, X, Y);
            }
        }

        protected virtual void DrawGUMPButtons(SpriteBatch spriteBatch)
        {
            _refineButton.Draw(spriteBatch, X, Y);
        }

        /// <summary>
        /// Grants 4 fuel units without consuming an item; at 0.01 per second this is 400 seconds of
        /// frame time. The fire is actually lit by Update once no recipe is running.
        /// </summary>
        public void Activate()
        {
            _reactivate = true;

            _fuelRemaining = 4;
            _curFuelMax = 4;
        }

        /// <summary>
        /// Set by Activate and cleared by Update when it lights the fire.
        /// </summary>
        bool _reactivate = false;

        /// <summary>
        /// Requires the item type to match and the stack to hold at least the required quantity.
        /// For BLOCK_ITEM, the block's tile ID must also match, which assumes such items are
        /// BlockItem instances.
        /// </summary>
        private bool DoesItemMatchRecipeComponent(InventoryItem item, InventoryItemType requiredMaterial, int requiredMaterialQuantity, int requiredMaterialBlockID)
        {
            if (item.NewInventoryItemType == requiredMaterial && item.Amount >= requiredMaterialQuantity)
            {
                if (requiredMaterial == InventoryItemType.BLOCK_ITEM)
                {
                    if (((item as BlockItem).TileData.ID == requiredMaterialBlockID))
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks recipes in Config order, skipping smelter-only recipes unless the physical item
        /// is a SMELTING_FURNACE. The required material may sit in either slot, with the additive
        /// in the other slot. A recipe needing an additive is returned as soon as both parts are
        /// found. Among recipes without an additive, only the first match is remembered and
        /// returned at the end. For example, with [plain A, additive B] both matching, B wins.
        /// </summary>
        protected SmeltingRecipe GetMatchingRecipe()
        {
            SmeltingRecipe matchingRecipe = null;

            foreach (SmeltingRecipe smeltingRecipe in Config.SmeltingRecipes)
            {
                if (smeltingRecipe.RequiresSmelter && (GetPhysicalItem().NewInventoryItemType != InventoryItemType.SMELTING_FURNACE))
                    continue;

                foreach (InventoryItem item in _primaryMaterialSC.Contents)
                {
                    if (DoesItemMatchRecipeComponent(item, smeltingRecipe._requiredMaterial, smeltingRecipe._requiredMaterialQuantity, smeltingRecipe._requiredMaterialBlockID))
                    {
                        if (smeltingRecipe._additiveMaterial != InventoryItemType.NONE)
                        {
                            if (_additiveSC != null)
                            {
                                foreach (InventoryItem additive in _additiveSC.Contents)
                                {
                                    if (DoesItemMatchRecipeComponent(additive, smeltingRecipe._additiveMaterial, smeltingRecipe._additiveMaterialQuantity, -1))
                                        return smeltingRecipe;
                                }
                            }
                        }
                        else
                        {
                            if (matchingRecipe == null)
                            {
                                matchingRecipe = smeltingRecipe;
                            }
                        }
                    }
                }
                if (_additiveSC != null)
                {
                    foreach (InventoryItem item in _additiveSC.Contents)
                    {
                        if (DoesItemMatchRecipeComponent(item, smeltingRecipe._requiredMaterial, smeltingRecipe._requiredMaterialQuantity, smeltingRecipe._requiredMaterialBlockID))
                        {
                            if (smeltingRecipe._additiveMaterial != InventoryItemType.NONE)
                            {
                                foreach (InventoryItem primary in _primaryMaterialSC.Contents)
                                {
                                    if (DoesItemMatchRecipeComponent(primary, smeltingRecipe._additiveMaterial, smeltingRecipe._additiveMaterialQuantity, -1))
                                        return smeltingRecipe;
                                }
                            }
                            else
                            {
                                if (matchingRecipe == null)
                                {
                                    matchingRecipe = smeltingRecipe;
                                }
                            }
                        }
                    }
                }
            }


            return matchingRecipe;
        }

        /// <summary>
        /// Needs a firestarter as the first item in its slot, plus either fuel left or a burnable
        /// fuel item; otherwise the player gets a prompt. The action runs locally, and a remote
        /// client also sends the press to the server.
        /// </summary>
        protected virtual void RefineButtonPressed(object sender, EventArgs e)
        {
            if (_firestarterSC.Contents.Count > 0 && _firestarterSC.Contents[0].NewInventoryItemType == InventoryItemType.FIRESTARTER)
            {
                if (_fuelRemaining > 0 || IsFuelValid())
                {
                    TakeButtonActions(true);

                    if (NetworkUtils.IsConnectedToRemoteServer)
                    {
                        SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, true);
                    }
                }
                else
                {
                    (SpaceGame.GetState() as GameState).AddPromptMenu(new PromptMenu("You will need some kind of fuel to use this."));
                }
            }
            else
            {
                (SpaceGame.GetState() as GameState).AddPromptMenu(new PromptMenu("You will need to put a firestarter in the utility slot in order to use this."));
            }
        }

        /// <summary>
        /// Only clears _burningFuel. UpdateBurningRecipe then cancels the running recipe on the
        /// next frame, while the leftover _fuelRemaining is kept.
        /// </summary>
        protected virtual void DowseButtonPressed(object sender, EventArgs e)
        {
            TakeButtonActions(false);

            if (NetworkUtils.IsConnectedToRemoteServer)
            {
                SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, false);
            }
        }

        /// <summary>
        /// Turning on only works with the item placed in the world. It resumes leftover fuel or
        /// burns one new fuel unit, and then starts the recipe matched beforehand. If fuel was
        /// already burning, this restarts the current recipe's progress from 0.
        /// </summary>
        public virtual void TakeButtonActions(bool on)
        {
            if (on)
            {
                if (GetPhysicalItem().IsInWorld)
                {
                    SmeltingRecipe matchingRecipe = GetMatchingRecipe();

                    if (!_burningFuel)
                    {
                        if (_fuelRemaining > 0)
                        {
                            _burningFuel = true;
                        }
                        else
                        {
                            if (IsFuelValid())
                            {
                                InventoryItem fuelItem = ConsumeFuel();
                                GiveCharcoal(fuelItem);
                            }
                        }
                    }

                    if (_burningFuel)
                    {
                        if (matchingRecipe != null)
                        {
                            StartRecipe(matchingRecipe);
                        }
                    }
                }
                else
                {
                    if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                    {
                        SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_PUFFY, "You need to drag that from your inventory into the world. It probably isn't a good idea to use a smelter while its inside your backpack...", 1);
                    }
                }
            }
            else
            {
                _burningFuel = false;
            }
        }

        public override void ReceivedPressedButton(bool on)
        {
            TakeButtonActions(on);
        }

        /// <summary>
        /// A client connected to a remote server ignores local calls but accepts starts received
        /// from the network. Only the side that is not such a client broadcasts the start with the
        /// fuel state.
        /// </summary>
        public void StartRecipe(SmeltingRecipe matchingRecipe, bool fromNetwork = false)
        {
            if (!fromNetwork)
            {
                if (NetworkUtils.IsConnectedToRemoteServer)
                    return;
            }

            _curRecipe = matchingRecipe;
            _curProgressTime = 0;
            _totalProgressTime = _curRecipe._processingTime;

            if (GetPhysicalItem() is SmeltingFurnace)
            {
                // A SmeltingFurnace works twice as fast; for example, a processing time of 10
                // becomes 5.
                _totalProgressTime /= 2;
            }

            _progressPercent = 0;

            if (NetworkUtils.IsConnectedToRemoteServer)
                return;

            SteamNetworkServer.SendRefinerStartRecipeToPeers(GetPhysicalItem(), this, matchingRecipe._id, _burningFuel, _fuelRemaining, _curFuelMax);
        }

        /// <summary>
        /// True if any fuel slot item has a FuelValue above 0, regardless of amount or position.
        /// </summary>
        public bool IsFuelValid()
        {
            foreach (InventoryItem item in _fuelSC.Contents)
            {
                if (item.FuelValue > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Burns one unit of the newest burnable item, reducing its stack or removing it when it is
        /// the last unit. It refills _fuelRemaining and _curFuelMax from that item's FuelValue and
        /// lights the fire. The burned item is returned so GiveCharcoal can convert it; null means
        /// nothing was burned.
        /// </summary>
        protected InventoryItem ConsumeFuel()
        {
            if (NetworkUtils.IsConnectedToRemoteServer)
                return null;

            for (int i = _fuelSC.Contents.Count - 1; i >= 0; i--)
            {
                InventoryItem item = _fuelSC.Contents[i];

                if (item.FuelValue > 0)
                {
                    if (item.Amount > 1)
                    {
                        item.Amount -= 1;
                        SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                    }
                    else
                    {
                        _fuelSC.RemoveItem(item);
                        RemoveItem(item);
                        InventoryItem.RemoveInventoryItemFromDictionaryRecursively(item);
                    }

                    _fuelRemaining = item.FuelValue;
                    _curFuelMax = _fuelRemaining;
                    _burningFuel = true;
                    return item;
                }
            }

            return null;
        }

        public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
        {
            item.LocalX = localX;
            item.LocalY = localY;

            foreach (SubContainer cont in _itemSubContainers)
            {
                // Tests the item's centre against the slot bounds extended by half the item size
                // to the left and top; the right and bottom edges stay unchanged. For example,
                // with a slot at X 100 and width 40, a 20-wide item at 85 has its centre at 95,
                // inside 90–140.
                if (IsWithinBounds(item.LocalX + item.Width / 2, item.LocalY + item.Height / 2, new Rectangle(cont.Bounds.X - item.Width / 2, cont.Bounds.Y - item.Height / 2, cont.Bounds.Width + item.Width / 2, cont.Bounds.Height + item.Height / 2)))
                {
                    // A single-item slot sends its current contents to the player's inventory and
                    // centres the new item in the slot.
                    if (cont.SingleItem)
                    {
                        if (cont.Contents.Count > 0)
                        {
                            List<InventoryItem> removeItems = new List<InventoryItem>();
                            foreach (InventoryItem cItem in cont.Contents)
                            {
                                removeItems.Add(cItem);
                            }
                            foreach (InventoryItem rItem in removeItems)
                            {
                                RemoveItem(rItem);
                                SpaceGame._playerEntity.GetInventory().AddItemRandom(rItem, false);
                            }
                        }
                        item.LocalX = cont.Bounds.X + cont.Bounds.Width / 2 - item.Width / 2;
                        item.LocalY = cont.Bounds.Y + cont.Bounds.Height / 2 - item.Height / 2;
                    }

                    // Only the host flags a recipe check, and only for an idle gump. An additive
                    // drop always qualifies; a primary drop qualifies only while fuel is burning.
                    if (NetworkUtils.IsHost)
                    {
                        if ((_burningFuel && cont == _primaryMaterialSC) || cont == _additiveSC)
                        {
                            if (_curRecipe == null)
                                _checkRecipes = true;
                        }
                    }

                    MoveWithinBounds(item, cont.Bounds, cont);
                    return;
                }
            }
        }

        /// <summary>
        /// Converts screen coordinates to gump-local ones. The first slot containing the point
        /// decides, and points outside every slot refuse the drop.
        /// </summary>
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            float localMouseX = (mouseX - this.X);
            float localMouseY = (mouseY - this.Y);

            foreach (SubContainer cont in _itemSubContainers)
            {
                if (IsWithinBounds(localMouseX, localMouseY, cont.Bounds))
                {
                    return cont.CanDropAt(item);
                }
            }

            return false;
        }

        /// <summary>
        /// The arguments are compared with the gump's own X, Y and size, so they must be in the
        /// same coordinate space. Edge points count as outside.
        /// </summary>
        public bool IsAtPoint(float localMouseX, float localMouseY)
        {
            if (localMouseX > X && localMouseY > Y && localMouseX < X + Width && localMouseY < Y + Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Detaches the grabbed item from every slot through SubContainer.RemoveItem.
        /// </summary>
        public override void GrabbedItem(InventoryItem item)
        {
            foreach (SubContainer cont in _itemSubContainers)
            {
                cont.RemoveItem(item);
            }
        }

        /// <summary>
        /// Uses strict comparisons, so a point exactly on an edge is outside.
        /// </summary>
        private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
            {
                return true;
            }
            return false;
        }
    }
}
