/*
 * Recipes enter through the constructor, AddNewRecipe or AddRecipesUnlockedBy, and each one is
 * kept both in _recipes and in the RecipeBox that lists it. Clicking a recipe line sets
 * _selectedRecipe. It also builds result previews and the tool name, and refills _heldAmounts,
 * which runs parallel to the recipe's RequiredMaterials. Every frame, Update enables the craft
 * button through CanCraft. Pressing the button runs Craft, which checks again, removes the
 * materials through the same alternative choice, adds the results and recounts. The caller must
 * check that the player entity exists before calling the counting helpers, because they read it
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Crafting;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// The hand-crafting window: the known recipes listed by category on the left, the selected
    /// recipe's materials (held/needed) and results on the right, and a button that takes the
    /// materials out of the backpack and puts the results in.
    /// </summary>
    class CraftingWindow : Container
    {
        public static List<string> AllCategories = new List<string>();

        private static string _craftingSpriteSheetPath = "SpriteSheets/Gumps/gump_craftingCompiled";
        private static string _craftingSpriteSheetMapPath = "SpriteSheets/Gumps/gump_craftingDict";
        /// <summary>
        /// These are window-local pixels for the recipe list. Its scroll column is 22 pixels wide
        /// and starts at the list's right edge, x 267.
        /// </summary>
        private static Rectangle _listBounds = new Rectangle(19, 56, 248, 330);
        /// <summary>
        /// These are window-local pixels for the details panel. The craft button is centered 48
        /// pixels left of the panel's midpoint and 16 pixels below it, at (412, 352).
        /// </summary>
        private static Rectangle _detailsBounds = new Rectangle(300, 56, 320, 280);

        /// <summary>
        /// Every known recipe, with no duplicates, because each add path checks Contains first.
        /// </summary>
        public List<Recipe> _recipes = new List<Recipe>();
        /// <summary>
        /// Recipes still marked new. A recipe loses the mark when it is selected or removed. The
        /// list is handed to RecipeBox.Draw.
        /// </summary>
        public List<Recipe> _newRecipes = new List<Recipe>();
        public Recipe _selectedRecipe;

        private RecipeBox _recipeBox;
        private GraphicalButton _craftButton;
        private GraphicalButton _scrollUpButton, _scrollDownButton;
        private SpriteFontBase _font;
        /// <summary>
        /// Holds one count per material of the selected recipe, in order. It is empty when nothing
        /// is selected or there is no player.
        /// </summary>
        private List<int> _heldAmounts = new List<int>();
        /// <summary>
        /// Holds one preview per result of the selected recipe, in order. An entry may be null when
        /// its item could not be created.
        /// </summary>
        private List<InventoryItem> _resultPreviews = new List<InventoryItem>();
        /// <summary>
        /// Stays null when no item can be created for the selected recipe's tool type; DrawDetails
        /// then leaves out the Tool line.
        /// </summary>
        private string _toolName;

        public CraftingWindow(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_crafting_new"), new Rectangle(0, 0, 640, 400))
        {
            _titleBoxStart = new Vector2(44, 15);
            _iconDisplayBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "icon_crafting");
            _font = ContentHandler.SpriteFont;
            HasOrganizeButton = false;
            HasLootAllButton = false;
            AllowShiftItems = false;
            Name = "Crafting";

            // The first two rectangles match the arrow buttons below: one at the list's top, less
            // 3, and one 18 pixels above its bottom. The other two cover the column's full height,
            // and that height less 18 at each end.
            _recipeBox = new RecipeBox(_listBounds, new Rectangle(_listBounds.Right, _listBounds.Y - 3, 22, 21), new Rectangle(_listBounds.Right, _listBounds.Bottom - 18, 22, 21),
                new Rectangle(_listBounds.Right, _listBounds.Y, 22, _listBounds.Height), new Rectangle(_listBounds.Right, _listBounds.Y + 18, 22, _listBounds.Height - 36), true);

            _scrollUpButton = new GraphicalButton(new Vector2(_listBounds.Right, _listBounds.Y - 3), _spriteSheetPath, _spriteSheetMapPath,
                "upArrow_big", "upArrow_press_big", "upArrow_hover_big", "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
            // The pairing is crossed: the up arrow calls RecipeBox.ScrollDown and the down arrow
            // calls ScrollUp. The ScrollUp and ScrollDown overrides further down use the same
            // crossing, so change both together.
            _scrollUpButton.Pressed += (s, e) => _recipeBox.ScrollDown();
            _scrollDownButton = new GraphicalButton(new Vector2(_listBounds.Right, _listBounds.Bottom - 18), _spriteSheetPath, _spriteSheetMapPath,
                "downArrow_big", "downArrow_press_big", "downArrow_hover_big", "downArrow_big", "downArrow_press_big", "downArrow_hover_big");
            _scrollDownButton.Pressed += (s, e) => _recipeBox.ScrollUp();

            // The inactive sprite is used for all three inactive states, so a disabled button
            // shows no press or hover feedback.
            _craftButton = new GraphicalButton(new Vector2(_detailsBounds.X + _detailsBounds.Width / 2 - 48, _detailsBounds.Bottom + 16), _craftingSpriteSheetPath, _craftingSpriteSheetMapPath,
                "craft_button", "craft_button_press", "craft_button_hover", "craft_button_inactive", "craft_button_inactive", "craft_button_inactive");
            _craftButton.SetLabel("Craft", Color.Cyan, Color.Gray, ContentHandler.SpriteFont);
            _craftButton.Pressed += CraftButtonPressed;

            // The minimize button sits 36 pixels in from the right edge. Its tooltip region copies
            // its bounds, so moving the button means rebuilding that region too.
            _minimizeButton = new GraphicalButton(new Vector2(Width - 36, 3), _simpleSpriteSheetPath, _simpleSpriteSheetMapPath, "button_min_simple",
                "button_min_simple_press", "button_min_simple_hover", "button_min_simple", "button_min_simple_press", "button_min_simple_hover");
            _minimizeButton.Pressed += MinimizeButtonPressed;
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            // The starting set holds the recipes that are auto-granted, not learned by scanning,
            // and visible. All others must arrive through the other add paths.
            foreach (Recipe recipe in Config.GetRecipes())
            {
                if (recipe.AutoGrant && !recipe.AcquireThroughScan && IsShown(recipe))
                    AddRecipe(recipe);
            }
        }

        private static bool IsShown(Recipe recipe)
        {
            // A recipe must have Show set. Recipes flagged HideUnlessDebug also need
            // SpaceGame.DEBUGCLEAN to be true.
            return recipe.Show && (!recipe.HideUnlessDebug || SpaceGame.DEBUGCLEAN);
        }

        //*************************************
        //  Recipes
        //*************************************
        public void AddRecipe(Recipe recipe)
        {
            // Null and already-known recipes are ignored, so granting the same recipe twice does
            // nothing.
            if (recipe == null || _recipes.Contains(recipe))
                return;
            _recipes.Add(recipe);
            // The false flag adds the recipe without the new mark.
            _recipeBox.AddRecipe(recipe, false);
        }

        /// <summary>
        /// A recipe just learned: its category opens, it is marked new and the player is told.
        /// </summary>
        public void AddNewRecipe(Recipe recipe)
        {
            // The duplicate check comes first, so the chat message and sound play only for a
            // recipe that was really added.
            if (recipe == null || _recipes.Contains(recipe))
                return;
            _recipes.Add(recipe);
            _newRecipes.Add(recipe);
            _recipeBox.AddRecipe(recipe, true);
            SpaceGame._hud.ChatLog += "\nNew recipe learned: " + recipe.Name;
            AudioHandler.PlaySoundFX("discoverytheme");
        }

        public void RemoveRecipe(Recipe recipe)
        {
            if (recipe == null)
                return;
            // The recipe is removed from all three places it can be listed.
            _recipes.Remove(recipe);
            _newRecipes.Remove(recipe);
            _recipeBox.RemoveRecipe(recipe);
            // Clearing the selection stops DrawDetails and the craft button from using the removed
            // recipe; DrawDetails returns early when nothing is selected.
            if (_selectedRecipe == recipe)
                _selectedRecipe = null;
        }

        /// <summary>
        /// Learns the recipes that are neither granted at start nor found by scanning and that
        /// use this item as a material; announce marks them new.
        /// </summary>
        public void AddRecipesUnlockedBy(InventoryItem item, bool announce)
        {
            foreach (Recipe recipe in Config.GetRecipes())
            {
                // This skips recipes handled elsewhere (auto-granted or scan-learned), hidden
                // ones, known ones, and any without materials.
                if (recipe.AutoGrant || recipe.AcquireThroughScan || !IsShown(recipe) || _recipes.Contains(recipe) || recipe.RequiredMaterials == null)
                    continue;
                // A recipe unlocks when any of its materials lists the item's type among its
                // alternatives. For example, a material accepting [A, B] is unlocked by an item of
                // type B.
                if (!recipe.RequiredMaterials.Any(m => m.InventoryItemTypes != null && m.InventoryItemTypes.Contains(item.NewInventoryItemType)))
                    continue;
                if (announce)
                    AddNewRecipe(recipe);
                else
                    AddRecipe(recipe);
            }
        }

        /// <summary>
        /// 0 sorts by priority, 1 by name, 2 by name backwards.
        /// </summary>
        public void SetSortMode(int mode)
        {
            // The box gets a copy of _recipes, so any reordering it does leaves the window's own
            // list as it was.
            _recipeBox.SetSortMode(mode, new List<Recipe>(_recipes));
        }

        public void CollapseAllCategories()
        {
            _recipeBox.CollapseAllCategories();
        }

        public void SetBasicFont(SpriteFontBase spriteFont)
        {
            // The font is stored for DrawDetails and also handed to the box, which then re-lays
            // out its lines.
            _font = spriteFont;
            _recipeBox.SetFont(spriteFont);
            _recipeBox.HandlePossibleFontChange();
        }

        public void HandlePossibleFontChange()
        {
            _recipeBox.HandlePossibleFontChange();
        }

        //*************************************
        //  Crafting
        //*************************************
        /// <summary>
        /// Recounts, for each material of the selected recipe, how many the backpack holds of the
        /// best alternative.
        /// </summary>
        public void UpdateRecipeQuantities()
        {
            // Old counts are cleared first, so counts from a previous recipe never show.
            _heldAmounts.Clear();
            if (_selectedRecipe == null || SpaceGame._playerEntity == null)
                return;
            foreach (RequiredRecipeMaterial material in _selectedRecipe.RequiredMaterials)
            {
                int best = GetChosenAlternative(material);
                // A choice of -1 happens only when a material lists no alternatives, and it is
                // shown as 0 held.
                _heldAmounts.Add(best < 0 ? 0 : CountHeld(material, best));
            }
        }

        private static int CountHeld(RequiredRecipeMaterial material, int alternative)
        {
            // BlockIDs is an optional list parallel to the alternatives. An alternative without an
            // entry is counted with block ID -1.
            int blockID = material.BlockIDs != null && material.BlockIDs.Count > alternative ? material.BlockIDs[alternative] : -1;
            // This reads SpaceGame._playerEntity without a null check, so callers must make sure a
            // player exists.
            return SpaceGame._playerEntity.GetInventory().CountMatchingItemType(material.InventoryItemTypes[alternative], blockID);
        }

        /// <summary>
        /// The first alternative the player has enough of, else the one they have most of.
        /// </summary>
        private static int GetChosenAlternative(RequiredRecipeMaterial material)
        {
            // The -1 starting values mean that, with non-negative counts, the first alternative is
            // always taken at least as a fallback.
            int chosen = -1;
            int chosenHeld = -1;
            for (int i = 0; i < material.InventoryItemTypes.Count; i++)
            {
                int held = CountHeld(material, i);
                // For example, with amounts [3, 2] and held [1, 5], alternative 0 falls short, and
                // alternative 1 is returned as soon as it is reached.
                if (held >= material.RequiredAmounts[i])
                    return i;
                // The comparison is strict, so ties keep the earlier alternative. With amounts [3,
                // 2] and held [1, 0], the result is 0.
                if (held > chosenHeld)
                {
                    chosen = i;
                    chosenHeld = held;
                }
            }
            return chosen;
        }

        private bool HasRequiredTool(Recipe recipe)
        {
            InventoryItemType tool = recipe.RequiredToolType;
            // Any of the three sentinel types means the recipe needs no tool.
            if (tool == InventoryItemType.NONE || tool == InventoryItemType.NULL || tool == InventoryItemType.NoItem)
                return true;
            if (SpaceGame._playerEntity.GetInventory().FindMatchingItem(tool) != null)
                return true;
            // Besides the backpack, a loose tool in the player's current chunk also counts. It
            // must be within grab range plus half its larger side. For example, with a range of
            // 100, a 32x48 item counts within 124.
            foreach (InventoryItem item in SpaceGame._playerEntity.CurChunk.NearbyItems)
            {
                if (item.NewInventoryItemType == tool && GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, item.CurGlobalCenter.X, item.CurGlobalCenter.Y, SpaceGame._playerEntity.GrabRange + Math.Max(item.Width, item.Height) / 2))
                    return true;
            }
            return false;
        }

        public bool CanCraft(Recipe recipe)
        {
            // The player null check comes before HasRequiredTool, which reads the player without
            // checking.
            if (recipe == null || SpaceGame._playerEntity == null || !HasRequiredTool(recipe))
                return false;
            foreach (RequiredRecipeMaterial material in recipe.RequiredMaterials)
            {
                int alternative = GetChosenAlternative(material);
                // Each material is judged on its own chosen alternative, and the recipe fails on
                // the first one that falls short.
                if (alternative < 0 || CountHeld(material, alternative) < material.RequiredAmounts[alternative])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Takes each material out of the backpack (bags inside included) and adds the results,
        /// changed where the material used names an adjusted result.
        /// </summary>
        public bool Craft(Recipe recipe)
        {
            // Checking again here stops a stale button state or a direct call from taking
            // materials for a recipe that cannot be made.
            if (!CanCraft(recipe))
                return false;
            Inventory inventory = SpaceGame._playerEntity.GetInventory();
            // The results are copied into new objects, so the changes below never touch the
            // recipe's own ResultItems.
            List<ResultRecipeItem> results = recipe.ResultItems.Select(r => new ResultRecipeItem(r.InventoryItemType, r.Amount) { _blockID = r._blockID, FluidTypeString = r.FluidTypeString }).ToList();
            foreach (RequiredRecipeMaterial material in recipe.RequiredMaterials)
            {
                // The alternative is chosen again, with the same rule CanCraft used, just before
                // that material is removed.
                int alternative = GetChosenAlternative(material);
                inventory.RecursivelyRemoveMatching(material.InventoryItemTypes[alternative], material.RequiredAmounts[alternative]);
                // An adjustment can only replace the first result. If several materials name an
                // adjustment, the last one processed wins.
                if (material.AdjustedResultItemTypes != null && material.AdjustedResultItemTypes.Count > alternative && results.Count > 0)
                {
                    InventoryItemType adjusted = material.AdjustedResultItemTypes[alternative];
                    if (adjusted != InventoryItemType.NONE && adjusted != InventoryItemType.NULL && adjusted != InventoryItemType.NoItem)
                    {
                        // The amount comes from the adjusted quantity list when it has an entry,
                        // and otherwise stays at the first result's current amount. For example,
                        // an adjusted type X with quantity 4 makes the first result 4 of X.
                        int amount = material.AdjustedResultItemQuantities != null && material.AdjustedResultItemQuantities.Count > alternative ? material.AdjustedResultItemQuantities[alternative] : results[0].Amount;
                        // The replacement is built from type and amount only; this code does not
                        // copy the block ID or fluid string onto it.
                        results[0] = new ResultRecipeItem(adjusted, amount);
                    }
                }
            }
            foreach (ResultRecipeItem result in results)
            {
                InventoryItem sample = InventoryItemHandler.GetNewItemByItemType(result.InventoryItemType);
                // Result types that cannot be created are skipped without an error.
                if (sample == null)
                    continue;
                // A stackable result becomes one item that carries the whole amount. A
                // non-stackable result becomes that many separate items. For example, 5 gives 1
                // item with Amount 5, or 5 items.
                int count = sample.Stackable ? 1 : result.Amount;
                for (int i = 0; i < count; i++)
                {
                    // The sample is reused as the first item, so only the extra copies are newly
                    // created.
                    InventoryItem item = i == 0 ? sample : InventoryItemHandler.GetNewItemByItemType(result.InventoryItemType);
                    if (sample.Stackable)
                        item.Amount = result.Amount;
                    BlockItem block = item as BlockItem;
                    // Block results get their tile data only when the result names a block ID of 0
                    // or more.
                    if (block != null && result._blockID >= 0)
                        block.SetTileDataByID(result._blockID);
                    inventory.AddItemAutoStackRandom(item, false, true);
                    // Each item added shows its own pickup popup, with its own amount.
                    NewHUD.AddPickupDisplay(item, item.Amount);
                }
            }
            AudioHandler.PlaySoundFX("inventory_rustle");
            // Counts are refreshed after the materials leave, so the details panel shows the new
            // held numbers.
            UpdateRecipeQuantities();
            return true;
        }

        private void CraftButtonPressed(object sender, EventArgs e)
        {
            // With nothing selected, Craft returns false, so pressing the button plays the error
            // sound.
            if (!Craft(_selectedRecipe))
                AudioHandler.PlaySoundFX("ui_error");
        }

        //*************************************
        //  Input
        //*************************************
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            // The base update always runs; hidden windows skip only the child updates.
            if (Hidden)
                return;
            // Mouse coordinates are made window-local, because every child here works in local
            // coordinates.
            float localX = GameInput._currentMouseState.X - X;
            float localY = GameInput._currentMouseState.Y - Y;
            _recipeBox.Update(gameTime, localX, localY);
            _scrollUpButton.Update(gameTime, localX, localY);
            _scrollDownButton.Update(gameTime, localX, localY);
            _craftButton.Update(gameTime, localX, localY);
            // This is recomputed every frame, so the button follows inventory changes. Each time,
            // it counts the inventory for every material.
            _craftButton.Active = CanCraft(_selectedRecipe);
        }

        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);
            _recipeBox.MousePressed(localMouseX, localMouseY);
            _scrollUpButton.MouseDown(localMouseX, localMouseY);
            _scrollDownButton.MouseDown(localMouseX, localMouseY);
            _craftButton.MouseDown(localMouseX, localMouseY);
            // Press events go to every child first; the clicked line is then handled.
            ChatLine line = _recipeBox.GetChatLineAtPoint(localMouseX, localMouseY);
            if (line == null)
                return;
            if (line.IsCategory)
            {
                // A category line only opens or closes its category; the selection stays as it
                // was.
                _recipeBox.ToggleCategory(line.ChatString);
                return;
            }
            _recipeBox.SelectedChatLine = line;
            _selectedRecipe = line._recipe;
            // Selecting a recipe clears its new mark.
            _newRecipes.Remove(_selectedRecipe);
            // Previews are built once on selection and are parallel to ResultItems. They feed the
            // description and the result names in DrawDetails.
            _resultPreviews = _selectedRecipe.ResultItems.Select(r => InventoryItemHandler.GetNewItemByItemType(r.InventoryItemType)).ToList();
            InventoryItem tool = InventoryItemHandler.GetNewItemByItemType(_selectedRecipe.RequiredToolType);
            // The tool item is created only for its name. If it cannot be created, the Tool line
            // is hidden.
            _toolName = tool != null ? tool.Name : null;
            UpdateRecipeQuantities();
            AudioHandler.PlaySoundFX("ui_click");
        }

        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);
            _recipeBox.MouseReleased();
            _scrollUpButton.MouseUp(localMouseX, localMouseY);
            _scrollDownButton.MouseUp(localMouseX, localMouseY);
            _craftButton.MouseUp(localMouseX, localMouseY);
        }

        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            // The list area counts as a button as well as its own buttons, so clicks anywhere on
            // the list go to the window's handlers. The base check is last.
            return _recipeBox.IsAtPoint(new Vector2(localMouseX, localMouseY)) || _recipeBox.IsButtonAtPoint(localMouseX, localMouseY)
                || _scrollUpButton.IsAtPoint(localMouseX, localMouseY) || _scrollDownButton.IsAtPoint(localMouseX, localMouseY)
                || _craftButton.IsAtPoint(localMouseX, localMouseY) || base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        /// <summary>
        /// The artwork is stretched over the whole window, so all of it is solid.
        /// </summary>
        public override bool IsAtPoint(int screenX, int screenY)
        {
            // The bounds are half-open: for X 100 and Width 640, columns 100 through 739 hit.
            return screenX >= X && screenX < X + Width && screenY >= Y && screenY < Y + Height;
        }

        public override void ScrollUp()
        {
            // This is crossed to match the arrow buttons: wheel up calls RecipeBox.ScrollDown.
            _recipeBox.ScrollDown();
        }

        public override void ScrollDown()
        {
            _recipeBox.ScrollUp();
        }

        //*************************************
        //  Drawing
        //*************************************
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            if (Hidden)
                return;
            // PointClamp samples the nearest texel, so the artwork stays pixel-sharp when
            // stretched.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            // The whole texture is stretched over the window rectangle, which is 640x400 from the
            // base constructor.
            spriteBatch.Draw(_texture, new Rectangle((int)X, (int)Y, Width, Height), Color.White);
            DrawLabel(spriteBatch, "Crafting", null, _iconDisplayBounds);
            DrawDetails(spriteBatch);
            _scrollUpButton.Draw(spriteBatch, X, Y, 1f);
            _scrollDownButton.Draw(spriteBatch, X, Y, 1f);
            _craftButton.Draw(spriteBatch, X, Y, 1f);
            if (_minimizeButton != null)
                _minimizeButton.Draw(spriteBatch, X, Y, 1f);
            spriteBatch.End();
            // The recipe list is drawn after End, outside this batch, with the new-recipe list so
            // it can mark those lines.
            _recipeBox.Draw(spriteBatch, new Vector2(X, Y), _newRecipes);
        }

        private void DrawDetails(SpriteBatch spriteBatch)
        {
            if (_selectedRecipe == null)
                return;
            float x = X + _detailsBounds.X;
            float y = Y + _detailsBounds.Y;
            // Every material, tool and result line moves the cursor down by the font height plus
            // 4.
            int lineHeight = ContentHandler.GetSpriteFontHeight(_font) + 4;
            Graphics.DrawString(spriteBatch, _selectedRecipe.Name, new Vector2((int)x, (int)y), DrawStringParams.Create(Color.Cyan, ContentHandler.SpriteFontLarge));
            y += ContentHandler.GetSpriteFontHeight(ContentHandler.SpriteFontLarge) + 6;

            InventoryItem firstResult = _resultPreviews.Count > 0 ? _resultPreviews[0] : null;
            // The recipe's override description wins; otherwise the first result preview's
            // description is used. If neither exists, the block is skipped.
            string description = _selectedRecipe.OverrideDescription ?? firstResult?.Description;
            if (!string.IsNullOrEmpty(description))
            {
                // The description is wrapped to the panel's 320-pixel width, and the cursor moves
                // by the wrapped block's measured height.
                string wrapped = StringUtils.WrapText3(_font, description, _detailsBounds.Width);
                Graphics.DrawString(spriteBatch, wrapped, new Vector2((int)x, (int)y), DrawStringParams.Create(Color.Cyan * 0.8f, _font));
                y += _font.MeasureString(wrapped).Y + 8;
            }

            Graphics.DrawString(spriteBatch, "Requires:", new Vector2((int)x, (int)y), DrawStringParams.Create(Color.Gray, _font));
            y += lineHeight;
            for (int i = 0; i < _selectedRecipe.RequiredMaterials.Count; i++)
            {
                RequiredRecipeMaterial material = _selectedRecipe.RequiredMaterials[i];
                // A -1 choice is clamped to the first alternative so the lists below can be
                // indexed.
                int alternative = Math.Max(0, GetChosenAlternative(material));
                // Held counts come from the cached _heldAmounts, not a fresh count. A missing
                // entry, for example when there is no player, shows as 0.
                int held = i < _heldAmounts.Count ? _heldAmounts[i] : 0;
                int needed = material.RequiredAmounts[alternative];
                // Names is an optional parallel list; the enum name is used when it has no entry
                // for the alternative.
                string name = material.Names != null && material.Names.Count > alternative ? material.Names[alternative] : material.InventoryItemTypes[alternative].ToString();
                // Multiplying the color by 0.5 halves every channel, alpha included. A line such
                // as 3/5 is dimmed; 5/5 is drawn at full strength.
                Color color = held >= needed ? Color.Cyan : Color.Cyan * 0.5f;
                Graphics.DrawString(spriteBatch, held + "/" + needed + "  " + name, new Vector2((int)x + 8, (int)y), DrawStringParams.Create(color, _font));
                y += lineHeight;
            }
            if (_toolName != null)
            {
                // Whether the tool is present is checked live each frame, so the Tool line
                // brightens as soon as the tool comes into reach.
                Graphics.DrawString(spriteBatch, "Tool: " + _toolName, new Vector2((int)x + 8, (int)y), DrawStringParams.Create(HasRequiredTool(_selectedRecipe) ? Color.Cyan : Color.Cyan * 0.5f, _font));
                y += lineHeight;
            }
            y += 4;
            Graphics.DrawString(spriteBatch, "Makes:", new Vector2((int)x, (int)y), DrawStringParams.Create(Color.Gray, _font));
            y += lineHeight;
            for (int i = 0; i < _selectedRecipe.ResultItems.Count; i++)
            {
                ResultRecipeItem result = _selectedRecipe.ResultItems[i];
                InventoryItem resultItem = i < _resultPreviews.Count ? _resultPreviews[i] : null;
                // The result falls back to its enum name when its preview is missing or null.
                string name = resultItem != null ? resultItem.Name : result.InventoryItemType.ToString();
                Graphics.DrawString(spriteBatch, result.Amount + " x " + name, new Vector2((int)x + 8, (int)y), DrawStringParams.Create(Color.Cyan, _font));
                y += lineHeight;
            }
        }
    }
}
