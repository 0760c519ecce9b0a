/*
 * Crafting window that lists blueprints in a scrolling text box, previews the selected blueprint's
 * result prefab and shows each required material with a have/need count. Clicking a blueprint line
 * matches it by name, rebuilds the preview and the placeholder material items through
 * SelectedBlueprint, then recounts stock through UpdateRecipeQuantities, which also sets whether
 * the build button is active. The counts come from the player's inventory plus nearby work tables
 * and sit in a list parallel to the blueprint's materials, which Draw and MeetsRequirements read
 * by index. Pressing build starts placing a fresh copy of the prefab, carrying over the preview's
 * flip state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Crafting;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Containers;
using SignsOfLife.XML;
using System.Collections.Generic;
using SignsOfLife.Utils;
using SignsOfLife.Entities;

namespace SignsOfLife.UI
{
    class BuildWindow : Container
    {
        /// <summary>
        /// Every graphical button in the window draws from this sprite sheet and its name map.
        /// </summary>
        private static string _spriteSheetPath = "SpriteSheets/Gumps/gump_craftingCompiled";
        private static string _spriteSheetMapPath = "SpriteSheets/Gumps/gump_craftingDict";

        private const int bullshitOffset = 50;

        /// <summary>
        /// Public, so it can be set from outside; Update then notices the missing preview and
        /// rebuilds it.
        /// </summary>
        public Blueprint _selectedBlueprint;
        /// <summary>
        /// Preview instance only, shown in the display area; building creates a separate prefab and
        /// copies just its Flipped value.
        /// </summary>
        public StaticPrefab _resultStaticPrefab;

        private List<SubContainer> _itemSubContainers = new List<SubContainer>();

        private FontStashSharp.SpriteFontBase _spriteFont;
        private int _textLineHeight;

        public TextBox _blueprintTextBox;
        private Rectangle _recipeBounds = new Rectangle(8, 106, 132, 250);

        private GraphicalButton _buildButton;
        private GraphicalButton _scrollUpButton;
        private GraphicalButton _scrollDownButton;

        private GraphicalButton _analyzeButton;
        private GraphicalButton _flipButton;

        private Vector2 _itemNameCenter = new Vector2(336, 42);
        private Vector2 _itemDisplayCenter = new Vector2(361, 135);

        public List<Blueprint> _blueprints = new List<Blueprint>();

        private Rectangle _minimizeButtonBounds = new Rectangle(438, 33, 16, 16);

        /// <summary>
        /// Placeholder items added to this container to show each required material; index i
        /// matches RequiredMaterials[i].
        /// </summary>
        private List<InventoryItem> _requiredItems = new List<InventoryItem>();
        /// <summary>
        /// Count of matching items the player can reach for each material, indexed the same way;
        /// all zeros until UpdateRecipeQuantities runs.
        /// </summary>
        private List<int> _numMatchingItems = new List<int>();
        /// <summary>
        /// Materials are laid out in one row from this center, 36 pixels apart; the third material
        /// (i = 2) is centered at x = 287 + 72 = 359.
        /// </summary>
        private Vector2 _firstRequiredMaterialCenter = new Vector2(287, 241);
        private int _spaceBetweenMaterials = 36;

        /// <summary>
        /// Window-local Y of the count text drawn under the material row.
        /// </summary>
        private int _materialQuantityY = 254;

        public BuildWindow(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_build_new"), new Microsoft.Xna.Framework.Rectangle(0, 0, 466, 320))
        {
            _spriteFont = ContentHandler.SpriteFont;
            // Height of one line of text, measured from a sample string in the current font.
            _textLineHeight = (int)_spriteFont.MeasureString("Butts").Y;

            this._blueprintTextBox = new TextBox(new Rectangle(8, 56, 232, 256),
                                                 new Rectangle(240, 55, 16, 16),  //upbutt
                                                 new Rectangle(240, 297, 16, 16), //downbutt
                                                 new Rectangle(240, 55, 16, 258),
                                                 new Rectangle(240, 71, 16, 226),
                                                 false);

            // The two 18 by 18 corner regions only carry decorative tooltips.
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle(6, 32, 18, 18), TooltipRegionType.DECORATIVE));
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle(442, 32, 18, 18), TooltipRegionType.DECORATIVE));

            this._buildButton = new GraphicalButton(new Vector2(262, 273),
                                                    _spriteSheetPath,
                                                    _spriteSheetMapPath,
                                                    "BUILD_inactive",
                                                    "BUILD_inactive_depressed",
                                                    "BUILD_active",
                                                    "BUILD_active_depressed");
            
            this._scrollUpButton = new GraphicalButton(new Vector2(236, 51),
                                                       _spriteSheetPath,
                                                       _spriteSheetMapPath,
                                                       "upArrow",
                                                       "upArrow_press",
                                                       "upArrow_hover",
                                                       "upArrow",
                                                       "upArrow_press",
                                                       "upArrow_hover");

            this._scrollDownButton = new GraphicalButton(new Vector2(236, 293),
                                                         _spriteSheetPath,
                                                         _spriteSheetMapPath,
                                                         "downArrow",
                                                         "downArrow_press",
                                                         "downArrow_hover",
                                                         "downArrow",
                                                         "downArrow_press",
                                                         "downArrow_hover");

            this._minimizeButton = new GraphicalButton(
                new Vector2(416, 27),
                _spriteSheetPath,
                _spriteSheetMapPath,
                "menu_min",
                "menu_min_press",
                "menu_min_hover",
                "menu_min",
                "menu_min_press",
                "menu_min_hover");
            this._minimizeButton.Pressed += MinimizeButtonPressed;
            // The tooltip region is built from the minimize button's own position and size.
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height),
                                                        TooltipRegionType.MENU_CLOSE));

            this._analyzeButton = new GraphicalButton(new Vector2(27, 31),
                                                        _spriteSheetPath,
                                                        _spriteSheetMapPath,
                                                        "analyze_button",
                                                        "analyze_button_press",
                                                        "analyze_button_hover",
                                                        "analyze_button",
                                                        "analyze_button_press",
                                                        "analyze_button_hover");
            this._analyzeButton.Pressed += AnalyzeButtonPressed;

            this._flipButton = new GraphicalButton(new Vector2(265, 57),
                                                    _spriteSheetPath,
                                                    _spriteSheetMapPath,
                                                    "flipIcon",
                                                    "flipIcon_press",
                                                    "flipIcon_hover",
                                                    "analyze_button",
                                                    "flipIcon_press",
                                                    "flipIcon_hover");
            this._flipButton.Pressed += FlipButtonPressed;

            this._buildButton.Pressed += BuildButtonPressed;

            // Starts hidden, and the container's organize, loot-all and shift-item features are
            // turned off, so the placeholder material items cannot be sorted, looted or
            // shift-moved through them.
            this.Hidden = true;
            this.HasOrganizeButton = false;
            this.HasLootAllButton = false;
            this.AllowShiftItems = false;
        }

        public void HandlePossibleFontChange()
        {
            this._blueprintTextBox.HandlePossibleFontChange();
        }

        /// <summary>
        /// Switches game input into tool-targeting mode; the window itself does nothing more here.
        /// </summary>
        private void AnalyzeButtonPressed(object sender, System.EventArgs e)
        {
            GameInput.SetTargetType(GameInput.TargetType.TOOL_TARGET);
        }

        /// <summary>
        /// Flips only the preview; BuildButtonPressed copies its Flipped value to the prefab that
        /// gets placed.
        /// </summary>
        private void FlipButtonPressed(object sender, System.EventArgs e)
        {
            if(_resultStaticPrefab != null && _resultStaticPrefab.CanFlip)
            {
                _resultStaticPrefab.Flip();
            }
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            // The base update runs even while hidden; only the window's own controls are skipped.
            base.Update(gameTime, hud);

            if (this.Hidden)
            {
                return;
            }

            //local mouse coordinates
            float localMouseX = GameInput._currentMouseState.X - this.X;
            // Controls work in window-local coordinates, so the window's screen position is
            // subtracted from the mouse position.
            float localMouseY = GameInput._currentMouseState.Y - this.Y;

            //update from selection
            if(_selectedBlueprint != null)
            {
                // A selected blueprint with no preview means SelectedBlueprint has not run for it,
                // so the preview and placeholders are rebuilt here once.
                if(_resultStaticPrefab == null)
                {
                    SelectedBlueprint();
                }
            }

            this._blueprintTextBox.Update(gameTime, localMouseX, localMouseY);
            this._buildButton.Update(gameTime, localMouseX, localMouseY);
            this._scrollUpButton.Update(gameTime, localMouseX, localMouseY);
            this._scrollDownButton.Update(gameTime, localMouseX, localMouseY);
            this._analyzeButton.Update(gameTime, localMouseX, localMouseY);
            // The flip button is only live for a flippable preview; Draw, MouseMove, MousePressed,
            // MouseUp and IsButtonAtPoint apply the same check.
            if (_resultStaticPrefab != null && _resultStaticPrefab.CanFlip)
            {
                this._flipButton.Update(gameTime, localMouseX, localMouseY);
            }
        }

        /// <summary>
        /// Creates a new preview for the selected blueprint, centers it on _itemDisplayCenter, then
        /// replaces the placeholder material items; _selectedBlueprint must not be null.
        /// </summary>
        private void SelectedBlueprint()
        {
            StaticPrefabType staticPrefabType = _selectedBlueprint.ResultStaticPrefab.StaticPrefabType;
            _resultStaticPrefab = StaticPrefabHandler.GetNewStaticPrefabByStaticPrefabType(staticPrefabType);
            // Centering example: a 64 pixel wide prefab gets X = 361 - 32 = 329.
            _resultStaticPrefab.X = (int)(_itemDisplayCenter.X - _resultStaticPrefab.Width / 2);
            _resultStaticPrefab.Y = (int)(_itemDisplayCenter.Y - _resultStaticPrefab.Height / 2);

            //remove required items
            foreach (InventoryItem item in _requiredItems)
            {
                // Old placeholders are removed first so items from a previous blueprint do not
                // stay in the container.
                this.RemoveItem(item, true);
            }
            _requiredItems.Clear();
            _numMatchingItems.Clear();

            //populate required items
            int arrayLength = _selectedBlueprint.RequiredMaterials.Count;
            // Each material adds one placeholder and one zero count at the same index, keeping
            // both lists aligned with RequiredMaterials.
            for (int i = 0; i < arrayLength; ++i)
            {
                // Only the first accepted item type of a material is shown.
                InventoryItem newItem = InventoryItemHandler.GetNewItemByItemType(_selectedBlueprint.RequiredMaterials[i].InventoryItemTypes[0]);
                // A block item is given the material's first BlockIDs entry as its tile.
                if(newItem is BlockItem)
                {
                    (newItem as BlockItem).SetTileDataByID(_selectedBlueprint.RequiredMaterials[i].BlockIDs[0]);
                }
                _requiredItems.Add(newItem);
                _numMatchingItems.Add(0);
                
                // Example: a 32 by 32 item at i = 1 lands at local (287 + 36 - 16, 241 - 16) =
                // (307, 225).
                int localXforNewItem = (int)(_firstRequiredMaterialCenter.X + (i * _spaceBetweenMaterials) - (newItem.Width / 2));
                int localYforNewItem = (int)(_firstRequiredMaterialCenter.Y - (newItem.Height / 2));

                newItem.LocalX = localXforNewItem;
                newItem.LocalY = localYforNewItem;
                
                this.AddItem(newItem);
            }
        }

        /// <summary>
        /// Draws the base contents, then the text box, count strings and buttons in one sprite
        /// batch, then the scaled preview and the description in separate batches; the early return
        /// after base.Draw keeps a hidden window from drawing its own parts.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            if(this.Hidden)
            {
                return;
            }

            this._blueprintTextBox.Draw(spriteBatch, new Vector2(this.X, this.Y));

            //draw required materials quantity strings
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
            if (this._selectedBlueprint != null)
            {
                List<RequiredRecipeMaterial> requiredMaterialsList = this._selectedBlueprint.RequiredMaterials;

                int arrayLength = requiredMaterialsList.Count;
                for (int i = 0; i < arrayLength; ++i)
                {
                    RequiredRecipeMaterial curMaterial = requiredMaterialsList[i];
                    // Counts are read by material index, so this relies on SelectedBlueprint
                    // having filled _numMatchingItems for the same blueprint.
                    int numMatchingItems = _numMatchingItems[i];

                    // Only the first required amount is compared and shown.
                    int requiredAmount = curMaterial.RequiredAmounts[0];
                    
                    Color drawColor = Color.Cyan;
                    float multiplier = 1f;

                    //dim the count when there is not enough of the required item
                    if(numMatchingItems < requiredAmount)
                    {
                        // Multiplying the color by 0.65 darkens the cyan, so 3/5 draws dimmer than
                        // 5/5.
                        multiplier = .65f;
                    }

                    //draw the counts of each material
                    FontStashSharp.SpriteFontBase fontToUse = ContentHandler.SpriteFont;
                    // The large font is swapped for the medium one; other fonts are used as set.
                    if(fontToUse == ContentHandler.SpriteFontLarge)
                    {
                        fontToUse = ContentHandler.SpriteFontMedium;
                    }

                    string toDraw = numMatchingItems + "/" + requiredAmount;
                    // With the medium font the separator is "|" and the text is moved up 3 pixels.
                    if(fontToUse == ContentHandler.SpriteFontMedium)
                    {
                        toDraw = numMatchingItems + "|" + requiredAmount;
                    }


                    Vector2 curStringSize = fontToUse.MeasureString(toDraw);

                    int weirdLocalYOffset = 0;
                    if(fontToUse == ContentHandler.SpriteFontMedium)
                    {
                        weirdLocalYOffset = -3;
                    }

                    // The text is centered horizontally over its material, on the same x as the
                    // placeholder item.
                    Graphics.DrawString(spriteBatch,
                                        toDraw,
                                        new Vector2((int)(this.X + _firstRequiredMaterialCenter.X + (i * _spaceBetweenMaterials) - curStringSize.X / 2),
                                                    (int)(this.Y + _materialQuantityY + weirdLocalYOffset)),
                                        DrawStringParams.Create(false, drawColor * multiplier, fontToUse, "")); 
                }
            }

            this._buildButton.Draw(spriteBatch, this.X, this.Y);

            this._scrollUpButton.Draw(spriteBatch, this.X, this.Y);

            this._scrollDownButton.Draw(spriteBatch, this.X, this.Y);

            this._analyzeButton.Draw(spriteBatch, this.X, this.Y);

            if(_resultStaticPrefab != null && _resultStaticPrefab.CanFlip)
            {
                this._flipButton.Draw(spriteBatch, this.X, this.Y);
            }

            if(_minimizeButton != null)
            {
                this._minimizeButton.Draw(spriteBatch, this.X, this.Y);
            }
            // The batch ends before the preview is drawn, since the preview's Draw is given its
            // own scale matrix.
            spriteBatch.End();

            //Draw the result StaticPrefab
            if (_resultStaticPrefab != null)
            {
                // Scale examples: width 200 gives 180 / 200 = 0.9; height 240 gives 120 / 240 =
                // 0.5. When both limits are exceeded, the height rule runs last and its factor is
                // the one used.
                float scaleFactor = 1f;
                if(_resultStaticPrefab.Width > 160)
                {
                    scaleFactor = 180f / _resultStaticPrefab.Width;
                }
                if(_resultStaticPrefab.Height > 120)
                {
                    scaleFactor = 120f / _resultStaticPrefab.Height;
                }

                Matrix matrix = (Matrix.Identity * Matrix.CreateScale(scaleFactor));

                // Coordinates are divided by scaleFactor because the matrix scales them again,
                // which leaves the scaled prefab centered on _itemDisplayCenter; with scale 0.5
                // and height 240, the screen top Y + 135 - 60 is passed as twice that value.
                _resultStaticPrefab.Draw(spriteBatch, (this.X + _itemDisplayCenter.X - (_resultStaticPrefab.Width * scaleFactor) / 2) / scaleFactor, (this.Y + _itemDisplayCenter.Y - (_resultStaticPrefab.Height * scaleFactor) / 2) / scaleFactor, Color.White, matrix);

                //draw result static prefab description when result not null
                if(_selectedBlueprint != null)
                {
                    if(_selectedBlueprint.Description != null)
                    {
                        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
                        // Wrapped at 190 pixels, then centered on the display center with its
                        // bottom edge 65 pixels below it, rounded to whole pixels.
                        string wrappedText = StringUtils.WrapText3(ContentHandler.SpriteFont, _selectedBlueprint.Description, (190));
                        Vector2 textVec = ContentHandler.SpriteFont.MeasureString(wrappedText);
                        Vector2 drawLocation = new Vector2(X, Y) + _itemDisplayCenter + new Vector2(-textVec.X / 2, 65 - textVec.Y);
                        drawLocation.X = (int)(drawLocation.X);
                        drawLocation.Y = (int)(drawLocation.Y);
                        Graphics.DrawString(spriteBatch, wrappedText, drawLocation, DrawStringParams.Create(false, Color.Cyan, null, ""));
                        spriteBatch.End();
                    }
                }
            }
        }

        /// <summary>
        /// Checks MeetsRequirements on the stored counts rather than reading the button's Active
        /// flag; debug mode passes regardless.
        /// </summary>
        private void BuildButtonPressed(object sender, System.EventArgs e)
        {
            if(_selectedBlueprint != null && MeetsRequirements())
            {
                StaticPrefab resultPrefab = StaticPrefabHandler.GetNewStaticPrefabByStaticPrefabType(_selectedBlueprint.ResultStaticPrefab.StaticPrefabType);

                if (_resultStaticPrefab != null && resultPrefab != null)
                {
                    // Only the Flipped state carries over from the preview.
                    resultPrefab.Flipped = _resultStaticPrefab.Flipped;
                }

                if (resultPrefab != null)
                {
                    // Hands the new prefab to input for placement, then calls Print with the
                    // player; when the factory returns null nothing is placed and a line is
                    // logged.
                    GameInput.StartPlacingPrefab(resultPrefab);
                    resultPrefab.Print(SpaceGame._playerEntity);
                }
                else
                {
                    Logger.WriteLine("NULL SP");
                }
            }
        }

        /// <summary>
        /// The blueprint text box gets no mouse moves here, unlike presses and releases.
        /// </summary>
        public override void MouseMove(float localMouseX, float localMouseY)
        {
            base.MouseMove(localMouseX, localMouseY);

            this._buildButton.MouseMove(localMouseX, localMouseY);

            this._scrollUpButton.MouseMove(localMouseX, localMouseY);

            this._scrollDownButton.MouseMove(localMouseX, localMouseY);

            this._analyzeButton.MouseMove(localMouseX, localMouseY);

            if (_resultStaticPrefab != null && _resultStaticPrefab.CanFlip)
            {
                this._flipButton.MouseMove(localMouseX, localMouseY);
            }
        }

        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);

            this._blueprintTextBox.MousePressed(localMouseX, localMouseY);

            this._buildButton.MouseDown(localMouseX, localMouseY);

            this._scrollUpButton.MouseDown(localMouseX, localMouseY);

            this._scrollDownButton.MouseDown(localMouseX, localMouseY);

            this._analyzeButton.MouseDown(localMouseX, localMouseY);

            if (_resultStaticPrefab != null && _resultStaticPrefab.CanFlip)
            {
                this._flipButton.MouseDown(localMouseX, localMouseY);
            }

            //check for click on blueprint, set if clicked
            ChatLine selectedChatLine = this._blueprintTextBox.GetChatLineAtPoint(localMouseX, localMouseY);
            // A clicked line is marked selected even if no blueprint name matches it.
            if (selectedChatLine != null)
            {
                this._blueprintTextBox.SelectedChatLine = selectedChatLine;
                foreach (Blueprint blueprint in this._blueprints)
                {
                    // Lines match blueprints by exact name and the first match wins, so duplicate
                    // names resolve to the earlier blueprint.
                    if (selectedChatLine.ChatString == blueprint.Name)
                    {
                        this._selectedBlueprint = blueprint;
                        // Clearing the preview makes SelectedBlueprint build a new one; the
                        // recount then fills in real counts and sets the build button.
                        this._resultStaticPrefab = null;
                        SelectedBlueprint();
                        this.UpdateRecipeQuantities();
                        break;
                    }
                }
            }
        }

        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);

            this._blueprintTextBox.MouseReleased();

            this._buildButton.MouseUp(localMouseX, localMouseY);

            this._scrollUpButton.MouseUp(localMouseX, localMouseY);

            this._scrollDownButton.MouseUp(localMouseX, localMouseY);

            this._analyzeButton.MouseUp(localMouseX, localMouseY);

            if (_resultStaticPrefab != null && _resultStaticPrefab.CanFlip)
            {
                this._flipButton.MouseUp(localMouseX, localMouseY);
            }
        }

        /// <summary>
        /// In debug mode the text box gets false in place of blueprint.Hidden for every blueprint.
        /// </summary>
        public void AddBlueprint(Blueprint blueprint)
        {
            this._blueprints.Add(blueprint);
            if (GameInput.DebugOpen)
            {
                this._blueprintTextBox.AddChatLine(blueprint.Name, false, false);
            }
            else
            {
                this._blueprintTextBox.AddChatLine(blueprint.Name, false, blueprint.Hidden);
            }
        }

        /// <summary>
        /// Clears the listed lines and re-adds every blueprint from Config through AddBlueprint,
        /// which also appends each one to _blueprints.
        /// </summary>
        public void Reset()
        {
            this._blueprintTextBox.Clear();

            foreach (Blueprint blueprint in SignsOfLife.XML.Config.GetBlueprints())
			{
                this.AddBlueprint(blueprint);
			}
        }

        /// <summary>
        /// Compares the given point with the window's position and size, excluding the edges.
        /// </summary>
        public bool IsAtPoint(float localMouseX, float localMouseY)
        {
            if (localMouseX > this.X && localMouseY > this.Y && localMouseX < this.X + this.Width && localMouseY < this.Y + this.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checked in order: any listed blueprint line counts as a button, and the base container
        /// decides last.
        /// </summary>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (this._blueprintTextBox.IsButtonAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (this._buildButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (this._analyzeButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_resultStaticPrefab != null && _resultStaticPrefab.CanFlip && this._flipButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (this._blueprintTextBox.GetChatLineAtPoint(localMouseX, localMouseY) != null)
            {
                return true;
            }

            return base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        /// <summary>
        /// Ignores localX, localY and adjustPosition: the item is removed at itemIndex and added
        /// back to the contents.
        /// </summary>
        public override void moveItem(InventoryItem item, int localX, int localY, bool adjustPosition, int itemIndex = -1)
        {
            this.RemoveFromContentsSafe(item, itemIndex);
            this.AddToContentsSafe(item);
        }

        /// <summary>
        /// True only strictly inside the bounds; a point on an edge returns false.
        /// </summary>
        private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
        {
            if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recounts each material of the selected blueprint, then sets the build button's Active
        /// flag from MeetsRequirements, which also runs when nothing is selected.
        /// </summary>
        public void UpdateRecipeQuantities()
        {
            //if a blueprint is selected, update established recipe quantities to the player's current stock
            if (_selectedBlueprint != null)
            {
                List<RequiredRecipeMaterial> requiredMaterialsList = this._selectedBlueprint.RequiredMaterials;

                int arrayLength = requiredMaterialsList.Count;
                for (int i = 0; i < arrayLength; ++i)
                {
                    RequiredRecipeMaterial curMaterial = requiredMaterialsList[i];
                    // Starts from the player's inventory count for the material's first item type
                    // and block ID.
                    int numMatchingItems = SpaceGame._playerEntity.GetInventory().CountMatchingItemType(curMaterial.InventoryItemTypes[0], curMaterial.BlockIDs[0]);

                    foreach (InventoryItem item in SpaceGame._playerEntity.CurChunk.NearbyItems)
                    {
                        // Adds the stock of each work table in the player's chunk list of nearby
                        // items that is within reach.
                        if (item is WorkTable)
                        {
                            float biggestDim;

                            // Reach is GrabRange plus half the table's larger side, measured
                            // center to center; a 96 by 48 table adds 48 pixels.
                            if (item.Width > item.Height)
                            {
                                biggestDim = item.Width;
                            }
                            else
                            {
                                biggestDim = item.Height;
                            }

                            if (Utils.GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, item.CurGlobalCenter.X, item.CurGlobalCenter.Y, SpaceGame._playerEntity.GrabRange + biggestDim / 2))
                            {
                                int numMatchingItemsInWorkTable = (item as WorkTable).GetContainerUI().CountMatchingItemType(curMaterial.InventoryItemTypes[0], curMaterial.BlockIDs[0]);
                                numMatchingItems += numMatchingItemsInWorkTable;
                            }
                        }
                    }

                    //update the used materials in the build window required materials list
                    _numMatchingItems[i] = numMatchingItems;
                }
            }
            
            // With no blueprint selected this is false unless debug mode is open.
            this._buildButton.Active = MeetsRequirements();
        }

        public bool MeetsRequirements()
        {
            // Debug mode always allows building, even with no blueprint selected.
            if (GameInput.DebugOpen)
            {
                return true;
            }

            if(_selectedBlueprint != null)
            {
                //check the required materials
                int arrayLength = _selectedBlueprint.RequiredMaterials.Count;
                for (int i = 0; i < arrayLength; ++i)
                {
                    RequiredRecipeMaterial requiredMaterial = _selectedBlueprint.RequiredMaterials[i];

                    // Every material needs at least its first required amount; a blueprint with no
                    // materials passes.
                    if(_numMatchingItems[i] < requiredMaterial.RequiredAmounts[0])
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
