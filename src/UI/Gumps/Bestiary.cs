/*
 * Runs the codex window: lists of discovered creatures, structures and datapads, with a picture
 * and text for the picked entry. Each category has a main and a search list box, kept in one
 * dictionary under names like "Creatures" and "CreaturesSearch". SetUpBox picks the active one,
 * and that choice steers every update, draw and mouse call. The Add methods record each creature
 * type, structure type or datapad ID once. DrawSubjectTexture renders the picked subject into an
 * off-screen target that Draw scales into the display area, and Filter queues search matches that
 * Update moves into the search box in batches.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Enemies;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Blueprints;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Containers;
using SignsOfLife.XML;
using System;
using System.Collections.Generic;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// Extends Container, so hiding, tooltip regions, heading labels and the base mouse handling
    /// come from the base class. The overrides below pass update, draw and input on to the codex's
    /// own buttons, list boxes and text panes.
    /// </summary>
    internal class Bestiary : Container
    {
        /// <summary>
        /// Builds the window from fixed pixel layouts. The base gets the 676 by 411 frame from the
        /// bestiary texture, and everything else is placed in window-local pixels, many shifted
        /// right by _shittyOffset. It loads the slices used by DrawBoxWithBackground, builds the
        /// list boxes and category buttons through Reset, then creates the remaining buttons and
        /// leaves the window hidden.
        /// </summary>
        public Bestiary(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/bestiary"), new Rectangle(0, 0, 676, 411))
        {
            this._datapadGUMPTexture = ContentHandler.GetTexture("Sprites/Gumps/bestiary_datapad");
            PresentationParameters presentationParameters = SpaceGame.GetGraphicsDevice().PresentationParameters;
            // The subject render target is 512 by 512 with no mipmaps and no depth buffer.
            // DrawSubjectTexture centres creatures and structures in it, and Draw scales it about
            // its own centre.
            this._creatureRenderTarget = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), 512, 512, false, SurfaceFormat.Color, DepthFormat.None);
            this._titleBoxStart = new Vector2(44f, 15f);
            this._iconDisplayBounds = ContentHandler.GetCompiledRectangle(UIElement._simpleSpriteSheetMapPath, "icon_codex");
            // With _shittyOffset at 77, the details text area starts at x 374, y 229 and is 264 by
            // 163, under the picture area. Its scroll parts sit in a 22-pixel strip at x 638 to
            // its right.
            this._detailsTextBox = new TextBox(new Rectangle(297 + Bestiary._shittyOffset, 229, 264, 163), new Rectangle(561 + Bestiary._shittyOffset, 226, 22, 21), new Rectangle(561 + Bestiary._shittyOffset, 374, 22, 21), new Rectangle(561 + Bestiary._shittyOffset, 227, 22, 169), new Rectangle(561 + Bestiary._shittyOffset, 247, 22, 127), true);
            // The datapad pane uses the same column but starts at y 92 and is 300 tall, covering
            // the space that holds the picture for the other two categories; Draw shows no subject
            // picture while datapads are active.
            this._datapadTextBox = new TextBox(new Rectangle(297 + Bestiary._shittyOffset, 92, 264, 300), new Rectangle(561 + Bestiary._shittyOffset, 89, 22, 21), new Rectangle(561 + Bestiary._shittyOffset, 374, 22, 21), new Rectangle(561 + Bestiary._shittyOffset, 89, 22, 306), new Rectangle(561 + Bestiary._shittyOffset, 110, 22, 264), true);
            // Line height is taken from the measured height of a sample string in the current
            // sprite font.
            this._textLineHeight = (int)ContentHandler.SpriteFont.MeasureString("Butts").Y;
            this._UITexture = ContentHandler.GetTexture(Bestiary._compiledTexturePath);
            this._backgroundTopLeftCornerBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundTopLeftCorner");
            this._backgroundTopRightCornerBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundTopRightCorner");
            this._backgroundBottomLeftCornerBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundBottomLeftCorner");
            this._backgroundBottomRightCornerBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundBottomRightCorner");
            this._backgroundLeftVertBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundLeftVert");
            // Edge slices are trimmed by one pixel at each end along the axis they are stretched
            // on. DrawBoxWithBackground passes the target length in pixels as the scale factor, so
            // the drawn length matches the target only when the trimmed slice is one pixel long on
            // that axis.
            this._backgroundLeftVertBounds.Y++;
            this._backgroundLeftVertBounds.Height -= 2;
            this._backgroundRightVertBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundRightVert");
            this._backgroundRightVertBounds.Y++;
            this._backgroundRightVertBounds.Height -= 2;
            this._backgroundTopHorizBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundTopHoriz");
            this._backgroundTopHorizBounds.X++;
            this._backgroundTopHorizBounds.Width -= 2;
            this._backgroundBottomHorizBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundBottomHoriz");
            this._backgroundBottomHorizBounds.X++;
            this._backgroundBottomHorizBounds.Width -= 2;
            // The fill slice is trimmed on both axes because DrawBoxWithBackground stretches it
            // both ways.
            this._backgroundSquareBounds = ContentHandler.GetCompiledRectangle(Bestiary._textureMapPath, "backgroundSquare");
            this._backgroundSquareBounds.X++;
            this._backgroundSquareBounds.Width -= 2;
            this._backgroundSquareBounds.Y++;
            this._backgroundSquareBounds.Height -= 2;
            // Reset must run before the minimize, collapse-all and expand-all tooltip regions are
            // added below, because it clears _tooltipRegions. It also creates the six list boxes
            // and three category buttons and selects the creature list, so _listTextBox is set
            // from here on.
            this.Reset();
            this._buttonGlowBounds = ContentHandler.GetCompiledRectangle(Bestiary._spriteSheetMapPath, "crafting_menu_bigbuttons_glow");
            this._buttonSpecularBounds = ContentHandler.GetCompiledRectangle(Bestiary._spriteSheetMapPath, "crafting_menu_bigbuttons_specular");
            this._buttonHoverShineBounds = ContentHandler.GetCompiledRectangle(Bestiary._spriteSheetMapPath, "crafting_menu_bigbuttons_hoverShine");
            this._buttonAdditiveSelectedOverlay = ContentHandler.GetCompiledRectangle(Bestiary._spriteSheetMapPath, "crafting_menu_bigbuttons_additiveSelectedOverlay");
            this._buttonAdditiveHoverOverlay = ContentHandler.GetCompiledRectangle(Bestiary._spriteSheetMapPath, "crafting_menu_bigbuttons_additiveHoverOverlay");
            // The codex sprite sheet lives in a static field, so each new instance loads it again
            // into the one slot that every instance draws from.
            Bestiary._uiTexture = ContentHandler.GetTexture(Bestiary._spriteSheetPath);
            // The list, details and datapad arrow pairs share their sprite names and differ only
            // in position. Positions are window-local, since Update and the mouse handlers pass
            // local mouse coordinates and Draw passes the window origin.
            this._scrollUpButton = new GraphicalButton(new Vector2((float)Bestiary._scrollUpBounds.X, (float)Bestiary._scrollUpBounds.Y), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "upArrow_big", "upArrow_press_big", "upArrow_hover_big", "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
            this._scrollDownButton = new GraphicalButton(new Vector2((float)Bestiary._scrollDownBounds.X, (float)Bestiary._scrollDownBounds.Y), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "downArrow_big", "downArrow_press_big", "downArrow_hover_big", "downArrow_big", "downArrow_press_big", "downArrow_hover_big");
            this._detailsScrollUpButton = new GraphicalButton(new Vector2((float)Bestiary._detailsScrollUpBounds.X, (float)Bestiary._detailsScrollUpBounds.Y), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "upArrow_big", "upArrow_press_big", "upArrow_hover_big", "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
            this._detailsScrollDownButton = new GraphicalButton(new Vector2((float)Bestiary._detailsScrollDownBounds.X, (float)Bestiary._detailsScrollDownBounds.Y), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "downArrow_big", "downArrow_press_big", "downArrow_hover_big", "downArrow_big", "downArrow_press_big", "downArrow_hover_big");
            this._datapadScrollUpButton = new GraphicalButton(new Vector2((float)Bestiary._datapadScrollUpBounds.X, (float)Bestiary._datapadScrollUpBounds.Y), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "upArrow_big", "upArrow_press_big", "upArrow_hover_big", "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
            this._datapadScrollDownButton = new GraphicalButton(new Vector2((float)Bestiary._datapadScrollDownBounds.X, (float)Bestiary._datapadScrollDownBounds.Y), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "downArrow_big", "downArrow_press_big", "downArrow_hover_big", "downArrow_big", "downArrow_press_big", "downArrow_hover_big");
            // The minimize button sits at x 625 (548 + 77), y 3, uses the shared simple sprite
            // sheet at UI scale, and calls MinimizeButtonPressed when pressed.
            this._minimizeButton = new GraphicalButton(new Vector2((float)(548 + Bestiary._shittyOffset), 3f), UIElement._simpleSpriteSheetPath, UIElement._simpleSpriteSheetMapPath, "button_min_simple", "button_min_simple_press", "button_min_simple_hover", "button_min_simple", "button_min_simple_press", "button_min_simple_hover", UIElement.UIELEMENT_SCALE_VECTOR);
            this._minimizeButton.Pressed += new ButtonPressedHandler(this.MinimizeButtonPressed);
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle((int)this._minimizeButton.X, (int)this._minimizeButton.Y, this._minimizeButton.Width, this._minimizeButton.Height), TooltipRegionType.MENU_CLOSE));
            // The window starts hidden, with organize, loot-all and shift-moving of items turned
            // off.
            this.Hidden = true;
            this.HasOrganizeButton = false;
            this.HasLootAllButton = false;
            this.AllowShiftItems = false;
            Rectangle compiledRectangle = ContentHandler.GetCompiledRectangle(Bestiary._spriteSheetMapPath, "collapseAll");
            // The collapse-all and expand-all buttons sit in a row after the "Codex" heading. The
            // first starts 8 pixels right of the heading width measured with the codex icon, and
            // the second 8 pixels after the first. Both are centred vertically on the middle of
            // the title box. For example, with a heading width of 100 the collapse button starts
            // at x 152 (44 + 100 + 8).
            int headingWidth = this.GetHeadingWidth("Codex", null, this._iconDisplayBounds);
            Vector2 buttonPos = new Vector2(this._titleBoxStart.X + (float)headingWidth + 8f, this._titleBoxStart.Y + (float)(this._titleBoxMidBounds.Height / 2));
            this._collapseAllButton = new GraphicalButton(new Vector2(buttonPos.X, buttonPos.Y - (float)(compiledRectangle.Height / 2)), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "collapseAll", "collapseAll_press", "collapseAll_hover", "collapseAll", "collapseAll_press", "collapseAll_hover");
            this._collapseAllButton.Pressed += new ButtonPressedHandler(this.CollapseAllButtonPressed);
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle((int)this._collapseAllButton.X, (int)this._collapseAllButton.Y, this._collapseAllButton.Width, this._collapseAllButton.Height), TooltipRegionType.COLLAPSE_ALL));
            buttonPos.X += (float)(compiledRectangle.Width + 8);
            compiledRectangle = ContentHandler.GetCompiledRectangle(Bestiary._spriteSheetMapPath, "expandAll");
            this._expandAllButton = new GraphicalButton(new Vector2(buttonPos.X, buttonPos.Y - (float)(compiledRectangle.Height / 2)), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, "expandAll", "expandAll_press", "expandAll_hover", "expandAll", "expandAll_press", "expandAll_hover");
            this._expandAllButton.Pressed += new ButtonPressedHandler(this.ExpandAllButtonPressed);
            this._tooltipRegions.Add(new TooltipRegion(new Rectangle((int)this._expandAllButton.X, (int)this._expandAllButton.Y, this._expandAllButton.Width, this._expandAllButton.Height), TooltipRegionType.EXPAND_ALL));
            // The holo grid covers the subject display area plus a 16-pixel margin on every side:
            // it starts at window X plus 356 and Y plus 74 and is 319 by 162. Update moves it with
            // the window each frame.
            this._displayHoloGrid = new HoloGridSquare((float)this.X + (float)this._creatureDisplayBounds.X - 16f, (float)this.Y + (float)this._creatureDisplayBounds.Y - 16f, this._creatureDisplayBounds.Width + 32, this._creatureDisplayBounds.Height + 32, 16f, 2f, 0.25f, 1f);
        }

        /// <summary>
        /// Returns the structure picked in the structures list, or null before any has been picked.
        /// </summary>
        public StaticPrefab GetDisplayingStructure()
        {
            return this._displayingStructure;
        }

        /// <summary>
        /// The main list and the search list of a category both count as that category, so starting
        /// a search does not change which pane, background texture or picture is drawn.
        /// </summary>
        public bool IsDrawingDatapad()
        {
            return this._activeBoxName == "Datapads" || this._activeBoxName == "DatapadsSearch";
        }

        /// <summary>
        /// True for both creature lists; Update, Draw and MousePressed use it to decide whether the
        /// picked creature is animated, pictured and selectable.
        /// </summary>
        public bool IsDrawingCreatures()
        {
            return this._activeBoxName == "Creatures" || this._activeBoxName == "CreaturesSearch";
        }

        /// <summary>
        /// True for both structure lists; used in the same places as the creature check.
        /// </summary>
        public bool IsDrawingStructures()
        {
            return this._activeBoxName == "Structures" || this._activeBoxName == "StructuresSearch";
        }

        /// <summary>
        /// Returns null instead of throwing when the name has no list box.
        /// </summary>
        private CodexTextBox GetTextBoxByCategory(string category)
        {
            if (this._listBoxByCategoryDict.ContainsKey(category))
            {
                return this._listBoxByCategoryDict[category];
            }
            return null;
        }

        /// <summary>
        /// Creates a list box for a name and registers it. A name already present yields null and
        /// leaves the existing box in place. Every list box shares one area at x 75, y 91, 270 wide
        /// and 300 tall, plus the shared list scroll arrows, so only the active one is visible at a
        /// time.
        /// </summary>
        private CodexTextBox AddCategoryTextBox(string categoryName, List<string> categories)
        {
            if (!this._listBoxByCategoryDict.ContainsKey(categoryName))
            {
                CodexTextBox codexTextBox = new CodexTextBox(new Rectangle(75, 91, 193 + Bestiary._shittyOffset, 300), Bestiary._scrollUpBounds, Bestiary._scrollDownBounds, new Rectangle(267 + Bestiary._shittyOffset, 89, 22, 306), new Rectangle(267 + Bestiary._shittyOffset, 110, 22, 264), true, categories);
                this._listBoxByCategoryDict.Add(categoryName, codexTextBox);
                return codexTextBox;
            }
            return null;
        }

        /// <summary>
        /// Creates one of the three category buttons in the left column. Each button goes 55 pixels
        /// below the previous one, starting at _shineOffset, so Creatures, Structures and Datapads
        /// sit at y 54, 109 and 164 when added in that order to an empty list. For any other name
        /// the sprite names stay empty.
        /// </summary>
        private void AddCategoryButton(string categoryName)
        {
            string buttonName = "";
            string hoverName = "";
            string pressedName = "";
            string text = categoryName;
            if (text != null)
            {
                if (!(text == "Creatures"))
                {
                    if (!(text == "Structures"))
                    {
                        if (text == "Datapads")
                        {
                            buttonName = "codex_buttonData";
                            hoverName = "codex_buttonData";
                            pressedName = "codex_buttonData";
                        }
                    }
                    else
                    {
                        buttonName = "codex_buttonStructures";
                        hoverName = "codex_buttonStructures";
                        pressedName = "codex_buttonStructures";
                    }
                }
                else
                {
                    buttonName = "codex_buttonCreatures";
                    hoverName = "codex_buttonCreatures";
                    pressedName = "codex_buttonCreatures";
                }
            }
            // The same sprite name is used for the normal, pressed and hover states; Draw shows
            // selection and hover with the additive overlays instead.
            GraphicalButton graphicalButton = new GraphicalButton(new Vector2(this._shineOffset.X, this._shineOffset.Y + (float)(this._categoryButtons.Count * 55)), Bestiary._spriteSheetPath, Bestiary._spriteSheetMapPath, buttonName, pressedName, hoverName, buttonName, pressedName, hoverName);
            int tooltipWidth = 48;
            int tooltipHeight = 48;
            // The tooltip region is a fixed 48 by 48 square at the button's top-left corner, not
            // the button's own size.
            Rectangle scaledRectangle = new Rectangle((int)graphicalButton.X, (int)graphicalButton.Y, tooltipWidth, tooltipHeight);
            TooltipRegion item = null;
            // The button name is also the dictionary key of its list box; Update uses it to decide
            // which button is marked selected.
            graphicalButton.Name = categoryName;
            if (categoryName != null)
            {
                if (!(categoryName == "Creatures"))
                {
                    if (!(categoryName == "Structures"))
                    {
                        if (categoryName == "Datapads")
                        {
                            graphicalButton.Pressed += new ButtonPressedHandler(this.CategoryDatapadsPressed);
                            item = new TooltipRegion(scaledRectangle, TooltipRegionType.CRAFTING_SORT_EQUIPMENT);
                        }
                    }
                    else
                    {
                        graphicalButton.Pressed += new ButtonPressedHandler(this.CategoryStructuresPressed);
                        item = new TooltipRegion(scaledRectangle, TooltipRegionType.CRAFTING_SORT_RANGED);
                    }
                }
                else
                {
                    graphicalButton.Pressed += new ButtonPressedHandler(this.CategoryCreaturesPressed);
                    item = new TooltipRegion(scaledRectangle, TooltipRegionType.CRAFTING_SORT_MELEE);
                }
            }
            this._tooltipRegions.Add(item);
            this._categoryButtons.Add(graphicalButton);
        }

        /// <summary>
        /// Each category handler switches to the main list of that category, leaving any search
        /// results in their own box.
        /// </summary>
        private void CategoryCreaturesPressed(object sender, EventArgs e)
        {
            this.SetUpBox("Creatures");
        }

        private void CategoryStructuresPressed(object sender, EventArgs e)
        {
            this.SetUpBox("Structures");
        }

        private void CategoryDatapadsPressed(object sender, EventArgs e)
        {
            this.SetUpBox("Datapads");
        }

        public LivingEntity LivingEntityHandler { get; private set; }

        /// <summary>
        /// Makes a named list box active. The name must be one of the six keys made in Reset, or
        /// the dictionary indexer throws KeyNotFoundException. _activeBoxName is written only here,
        /// so every IsDrawing check follows the last call.
        /// </summary>
        private void SetUpBox(string name)
        {
            this._listTextBox = this._listBoxByCategoryDict[name];
            this._activeBoxName = name;
        }

        /// <summary>
        /// Tries each creature type value from 0 to 499. A value is added when it is not in the
        /// exclusion list and LivingEntity.CreateNew builds an instance for it. That trial instance
        /// is dropped, and AddCreature builds its own. Entries go in visible, with an empty drop
        /// list.
        /// </summary>
        public void AddAllCreatures()
        {
            for (int i = 0; i < 500; i++)
            {
                LivingEntityType livingEntityType = (LivingEntityType)i;
                if (!this._excludeCodexCreatureTypes.Contains(livingEntityType) && LivingEntity.CreateNew(livingEntityType) != null)
                {
                    this.AddCreature(livingEntityType, new List<InventoryItemType>(), false);
                }
            }
        }

        /// <summary>
        /// Same sweep over structure type values 0 to 499, skipping excluded types and values for
        /// which no prefab is made. AddStructure then skips types already scanned.
        /// </summary>
        public void AddAllStructures()
        {
            for (int i = 0; i < 500; i++)
            {
                StaticPrefabType staticPrefabType = (StaticPrefabType)i;
                if (!this._excludeCodexStructureTypes.Contains(staticPrefabType))
                {
                    StaticPrefab newStaticPrefabByStaticPrefabType = StaticPrefab.GetNewStaticPrefabByStaticPrefabType(staticPrefabType);
                    if (newStaticPrefabByStaticPrefabType != null)
                    {
                        this.AddStructure(newStaticPrefabByStaticPrefabType);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the shared creature records and this window's codex state, then rebuilds the six
        /// list boxes, the three category buttons with their tooltip regions, and selects the
        /// creature list. _creatureDatas is static, so this also empties the records seen by every
        /// other Bestiary instance. Clearing _categoryButtons first is what puts the new buttons
        /// back at the top of the column.
        /// </summary>
        public void Reset()
        {
            if (Bestiary._creatureDatas != null)
            {
                Bestiary._creatureDatas.Clear();
            }
            if (this._listBoxByCategoryDict != null)
            {
                // Each old box is cleared, then the dictionary is emptied, so the
                // AddCategoryTextBox calls below make new boxes rather than returning null for
                // names already present.
                using (Dictionary<string, CodexTextBox>.ValueCollection.Enumerator enumerator = this._listBoxByCategoryDict.Values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.Clear();
                    }
                }
                this._listBoxByCategoryDict.Clear();
            }
            // This also removes tooltip regions the constructor added. When Reset is called again
            // later, the minimize, collapse-all and expand-all regions are not added back.
            if (this._tooltipRegions != null)
            {
                this._tooltipRegions.Clear();
            }
            if (this._categoryButtons != null)
            {
                this._categoryButtons.Clear();
            }
            if (this._scannedPrefabTypes != null)
            {
                this._scannedPrefabTypes.Clear();
            }
            if (this._downloadedDatapadIDs != null)
            {
                this._downloadedDatapadIDs.Clear();
            }
            // Each search box is given the same category list as its main box.
            this._creaturesTextBox = this.AddCategoryTextBox("Creatures", Bestiary.AllCategories);
            this._creaturesSearchTextBox = this.AddCategoryTextBox("CreaturesSearch", Bestiary.AllCategories);
            this._structuresTextBox = this.AddCategoryTextBox("Structures", Bestiary.AllStructureCategories);
            this._structuresSearchTextBox = this.AddCategoryTextBox("StructuresSearch", Bestiary.AllStructureCategories);
            this._datapadsTextBox = this.AddCategoryTextBox("Datapads", Bestiary.AllDatapadCategories);
            this._datapadsSearchTextBox = this.AddCategoryTextBox("DatapadsSearch", Bestiary.AllDatapadCategories);
            this.AddCategoryButton("Creatures");
            this.AddCategoryButton("Structures");
            this.AddCategoryButton("Datapads");
            this.SetUpBox("Creatures");
        }

        /// <summary>
        /// Returns the live shared list, not a copy; changes made through it affect every instance.
        /// </summary>
        public List<CodexCreatureData> GetCreatureData()
        {
            return Bestiary._creatureDatas;
        }

        /// <summary>
        /// Records a structure type once. Null is ignored. A type already in the scanned list
        /// returns early, so a second prefab of that type neither adds a line nor gets
        /// PrepareForCodex. The prefab passed in is handed to the structures list box.
        /// </summary>
        public void AddStructure(StaticPrefab staticPrefab)
        {
            if (staticPrefab == null)
            {
                return;
            }
            foreach (StaticPrefabType staticPrefabType in this.GetScannedStructures())
            {
                if (staticPrefabType == staticPrefab.StaticPrefabType)
                {
                    return;
                }
            }
            this.InsertScannedStructure(staticPrefab);
            this.GetTextBoxByCategory("Structures").AddStructure(staticPrefab, true);
            staticPrefab.PrepareForCodex();
        }

        /// <summary>
        /// Records a datapad by its text ID once. The text listed comes from Config by that ID, not
        /// from the datapad object.
        /// </summary>
        public void AddDatapad(Datapad datapad)
        {
            foreach (int downloadedID in this.GetDownloadedDatapads())
            {
                if (downloadedID == datapad.GetTextID())
                {
                    return;
                }
            }
            this.InsertDownloadedDatapad(datapad.GetTextID());
            this.GetTextBoxByCategory("Datapads").AddDatapad(Config.GetDatapadTextDataByID(datapad.GetTextID()), true);
        }

        /// <summary>
        /// Same as the overload above for text data already in hand, deduplicated on its _id.
        /// </summary>
        public void AddDatapad(DatapadTextData datapadData)
        {
            foreach (int downloadedID in this.GetDownloadedDatapads())
            {
                if (downloadedID == datapadData._id)
                {
                    return;
                }
            }
            this.InsertDownloadedDatapad(datapadData._id);
            this.GetTextBoxByCategory("Datapads").AddDatapad(datapadData, true);
        }

        /// <summary>
        /// Keeps _scannedPrefabTypes free of duplicates. Calling it on its own marks a type as
        /// scanned without adding a list line, which makes AddStructure skip that type afterwards.
        /// </summary>
        public void InsertScannedStructure(StaticPrefab prefab)
        {
            if (!this._scannedPrefabTypes.Contains(prefab.StaticPrefabType))
            {
                this._scannedPrefabTypes.Add(prefab.StaticPrefabType);
            }
        }

        public List<StaticPrefabType> GetScannedStructures()
        {
            return this._scannedPrefabTypes;
        }

        /// <summary>
        /// Keeps _downloadedDatapadIDs free of duplicates. As with structures, an ID inserted here
        /// alone makes both AddDatapad overloads skip it.
        /// </summary>
        public void InsertDownloadedDatapad(int datapadID)
        {
            if (!this._downloadedDatapadIDs.Contains(datapadID))
            {
                this._downloadedDatapadIDs.Add(datapadID);
            }
        }

        public List<int> GetDownloadedDatapads()
        {
            return this._downloadedDatapadIDs;
        }

        /// <summary>
        /// Adds or updates a creature record. An existing record first has its hidden flag
        /// overwritten. Visible creatures go through AddCreatureHelper, which adds a list line and
        /// a record if no line exists yet. Hidden ones get a new record with no entity and no list
        /// line, which is how AddDropIfNew keeps drops of creatures not yet listed. For example, a
        /// drop from an unlisted type stores a hidden record holding that drop; a later visible
        /// AddCreature marks it visible and creates the list line.
        /// </summary>
        public void AddCreature(LivingEntityType livingEntityType, List<InventoryItemType> drops, bool hidden = false)
        {
            CodexCreatureData codexCreatureData = this.GetCodexCreatureData(livingEntityType);
            if (codexCreatureData != null)
            {
                codexCreatureData._hidden = hidden;
            }
            if (!hidden)
            {
                this.AddCreatureHelper(livingEntityType, drops, hidden);
                return;
            }
            Bestiary._creatureDatas.Add(new CodexCreatureData(livingEntityType, null, drops, hidden));
        }

        /// <summary>
        /// Merges the given drops into every record of this type when the list is non-empty. It
        /// then adds a list line and a record only if the creatures list box has no line for the
        /// type. Presence is checked against the list lines, not the records, so a type known only
        /// through a hidden record still gets its line here.
        /// </summary>
        private void AddCreatureHelper(LivingEntityType livingEntityType, List<InventoryItemType> drops, bool hidden = false)
        {
            bool alreadyListed = false;
            for (int i = Bestiary._creatureDatas.Count - 1; i >= 0; i--)
            {
                if (Bestiary._creatureDatas[i]._livingEntityType == livingEntityType && drops.Count > 0)
                {
                    Bestiary._creatureDatas[i]._drops.AddRange(drops);
                }
            }
            CodexTextBox textBoxByCategory = this.GetTextBoxByCategory("Creatures");
            foreach (ChatLine chatLine in textBoxByCategory.ChatLines)
            {
                if (chatLine._livingEntity != null && chatLine._livingEntity.LivingEntityType == livingEntityType)
                {
                    alreadyListed = true;
                    break;
                }
            }
            if (!alreadyListed)
            {
                // The entity built here is kept in _livingEntities and handed to the list box;
                // MousePressed later takes the picked line's entity as the displayed subject. A
                // type that CreateNew cannot build is skipped with nothing added.
                LivingEntity livingEntity = LivingEntity.CreateNew(livingEntityType);
                if (livingEntity == null)
                {
                    return;
                }
                // Each new subject is flipped and given the current map. Crawl mobs have
                // MovingLeft cleared, and test bots with a turret base animation player start
                // their "deploy" animation.
                livingEntity.IsFlipped = true;
                this._livingEntities.Add(livingEntity);
                textBoxByCategory.AddCreature(livingEntity, true);
                livingEntity._map = SpaceGame._map;
                if (livingEntity is CrawlMob)
                {
                    (livingEntity as CrawlMob).MovingLeft = false;
                }
                if (livingEntity is TestBot)
                {
                    TestBot testBot2 = livingEntity as TestBot;
                    if (testBot2._turretBaseAnimationPlayer != null)
                    {
                        testBot2._turretBaseAnimationPlayer.StartAnimation("deploy", true);
                    }
                }
                if (drops == null)
                {
                    drops = new List<InventoryItemType>();
                }
                CodexCreatureData item = new CodexCreatureData(livingEntityType, livingEntity, drops, hidden);
                Bestiary._creatureDatas.Add(item);
            }
        }

        /// <summary>
        /// Adds one drop item to a creature's record if it is not already there. When that creature
        /// is the one on display in the creature view, the details text is rebuilt at once so the
        /// new drop shows. An unknown creature type gets a hidden record holding only this drop,
        /// with no list line.
        /// </summary>
        public void AddDropIfNew(LivingEntityType livingEntityType, InventoryItemType itemType)
        {
            CodexCreatureData codexCreatureData = this.GetCodexCreatureData(livingEntityType);
            if (codexCreatureData != null)
            {
                using (List<InventoryItemType>.Enumerator enumerator = codexCreatureData._drops.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current == itemType)
                        {
                            return;
                        }
                    }
                }
                codexCreatureData._drops.Add(itemType);
                if (this.IsDrawingCreatures() && this._displayingCreature != null && this._displayingCreature.LivingEntityType == livingEntityType)
                {
                    this.UpdateDescription(this._displayingCreature.LivingEntityType);
                    return;
                }
            }
            else
            {
                List<InventoryItemType> drops = new List<InventoryItemType>
                {
                    itemType
                };
                this.AddCreature(livingEntityType, drops, true);
            }
        }

        /// <summary>
        /// Rebuilds the details text for the displayed creature. It adds the analysis description,
        /// and if ShowBestiaryDrops is set, a blank line, a "Drops:" heading and one "- name" line
        /// per drop, or "Unknown" when none are recorded. Text and drops are read through
        /// _displayingCreature, so it must be set before this is called. Each drop name comes from
        /// a new item made for that type.
        /// </summary>
        public void UpdateDescription(LivingEntityType livingEntityType)
        {
            CodexCreatureData codexCreatureData = this.GetCodexCreatureData(this._displayingCreature.LivingEntityType);
            this._detailsTextBox.Clear();
            this._detailsTextBox.AddChatLine(this._displayingCreature.GetAGISAnalyzeDescription(), ContentHandler.SpriteFont);
            if (this._displayingCreature.ShowBestiaryDrops)
            {
                this._detailsTextBox.AddChatLine("", ContentHandler.SpriteFont);
                this._detailsTextBox.AddChatLine("Drops:", ContentHandler.SpriteFont);
                int count = codexCreatureData._drops.Count;
                if (count <= 0)
                {
                    this._detailsTextBox.AddChatLine("Unknown", ContentHandler.SpriteFont);
                    return;
                }
                for (int i = 0; i < count; i++)
                {
                    InventoryItem newItemByItemType = InventoryItemHandler.GetNewItemByItemType(codexCreatureData._drops[i]);
                    this._detailsTextBox.AddChatLine("- " + newItemByItemType.Name, ContentHandler.SpriteFont);
                }
            }
        }

        /// <summary>
        /// Replaces the details text with the structure's description.
        /// </summary>
        public void UpdateDescription(StaticPrefab staticPrefab)
        {
            this._detailsTextBox.Clear();
            this._detailsTextBox.AddChatLine(staticPrefab.Description, ContentHandler.SpriteFont);
        }

        /// <summary>
        /// Replaces the datapad pane's text with the datapad text, trimmed of leading and trailing
        /// whitespace.
        /// </summary>
        public void UpdateDescription(DatapadTextData data)
        {
            this._datapadTextBox.Clear();
            this._datapadTextBox.AddChatLine(data._text.Trim(), ContentHandler.SpriteFont);
        }

        /// <summary>
        /// Applies a new font to every list box, including inactive and search boxes, and to both
        /// text panes, then calls each one's font-change handler.
        /// </summary>
        public void SetBasicFont(SpriteFontBase spriteFont)
        {
            foreach (CodexTextBox codexTextBox in this._listBoxByCategoryDict.Values)
            {
                codexTextBox.SetFont(spriteFont);
                codexTextBox.HandlePossibleFontChange();
            }
            this._detailsTextBox.SetFont(spriteFont);
            this._detailsTextBox.HandlePossibleFontChange();
            this._datapadTextBox.SetFont(spriteFont);
            this._datapadTextBox.HandlePossibleFontChange();
        }

        /// <summary>
        /// Covers only the active list box and the details pane. The other list boxes and the
        /// datapad pane are not passed the call.
        /// </summary>
        public void HandlePossibleFontChange()
        {
            this._listTextBox.HandlePossibleFontChange();
            this._detailsTextBox.HandlePossibleFontChange();
        }

        /// <summary>
        /// Per-frame logic. The holo grid is moved and animated even while the window is hidden;
        /// the rest needs it visible. Mouse positions are turned into window-local coordinates once
        /// and handed to every child. Only the right-hand pane of the current category is updated,
        /// the displayed subject's animations advance, and pending search results are added in
        /// batches.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);
            this._displayHoloGrid._x = this.X + (float)this._creatureDisplayBounds.X - 16f;
            this._displayHoloGrid._y = this.Y + (float)this._creatureDisplayBounds.Y - 16f;
            this._displayHoloGrid.Update(gameTime);
            if (this.Hidden)
            {
                return;
            }
            float localMouseX = (float)GameInput._currentMouseState.X - this.X;
            float localMouseY = (float)GameInput._currentMouseState.Y - this.Y;
            // A button is marked selected when its name maps to the active list box. While a
            // search box is active no button name maps to it, so none is marked here.
            foreach (GraphicalButton graphicalButton in this._categoryButtons)
            {
                if (graphicalButton.Name != null)
                {
                    graphicalButton.Update(gameTime, localMouseX, localMouseY);
                    CodexTextBox codexTextBox = null;
                    if (this._listBoxByCategoryDict.ContainsKey(graphicalButton.Name))
                    {
                        codexTextBox = this._listBoxByCategoryDict[graphicalButton.Name];
                    }
                    if (codexTextBox == this._listTextBox)
                    {
                        graphicalButton._selected = true;
                    }
                }
            }
            this._expandAllButton.Update(gameTime, localMouseX, localMouseY);
            this._collapseAllButton.Update(gameTime, localMouseX, localMouseY);
            // A click means pressed this frame after not pressed last frame. Every click drops
            // search focus, and a click strictly inside _searchBoxLocalRect gives it back. With
            // the rect at 71, 53, 295 by 32, local x must lie between 71 and 366 and y between 53
            // and 85, ends excluded.
            if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed && GameInput._oldMouseState.LeftButton != ButtonState.Pressed)
            {
                this.SearchHasFocus = false;
                if (localMouseX > (float)Bestiary._searchBoxLocalRect.X && localMouseX < (float)(Bestiary._searchBoxLocalRect.X + Bestiary._searchBoxLocalRect.Width) && localMouseY > (float)Bestiary._searchBoxLocalRect.Y && localMouseY < (float)(Bestiary._searchBoxLocalRect.Y + Bestiary._searchBoxLocalRect.Height))
                {
                    this.SearchHasFocus = true;
                }
            }
            // Turning the scroll wheel also drops focus, including a turn in the same frame as a
            // click in the box, since this check runs after it.
            if (GameInput._currentMouseState.ScrollWheelValue != GameInput._oldMouseState.ScrollWheelValue)
            {
                this.SearchHasFocus = false;
            }
            this._listTextBox.Update(gameTime, localMouseX, localMouseY);
            if (this.IsDrawingDatapad())
            {
                this._datapadTextBox.Update(gameTime, localMouseX, localMouseY);
                this._datapadScrollUpButton.Update(gameTime, localMouseX, localMouseY);
                this._datapadScrollDownButton.Update(gameTime, localMouseX, localMouseY);
            }
            else
            {
                this._detailsTextBox.Update(gameTime, localMouseX, localMouseY);
                this._detailsScrollUpButton.Update(gameTime, localMouseX, localMouseY);
                this._detailsScrollDownButton.Update(gameTime, localMouseX, localMouseY);
            }
            this._scrollUpButton.Update(gameTime, localMouseX, localMouseY);
            this._scrollDownButton.Update(gameTime, localMouseX, localMouseY);
            // The displayed creature is parked at 0,0 while it animates. DrawSubjectTexture moves
            // it to the centre of the render target before drawing.
            if (this.IsDrawingCreatures())
            {
                if (this._displayingCreature != null)
                {
                    this._displayingCreature.X = 0f;
                    this._displayingCreature.Y = 0f;
                    // A subject that is both a RiggedEntity and a SpriterMob gets both calls.
                    RiggedEntity riggedEntity = this._displayingCreature as RiggedEntity;
                    if (riggedEntity != null)
                    {
                        riggedEntity.UpdateAnimations(gameTime);
                    }
                    SpriterMob spriterMob = this._displayingCreature as SpriterMob;
                    if (spriterMob != null)
                    {
                        spriterMob.HandleCachedAnimations();
                    }
                }
            }
            else if (this.IsDrawingStructures() && this._displayingStructure != null)
            {
                this._displayingStructure.UpdateAnimations(gameTime);
            }
            // Search results still queued from an earlier Filter call are added here, up to
            // MAX_ADD_ENTITIES_PER_FRAME per category per frame. Each such call also re-selects
            // that category's search box.
            if (this._queuedAddCreatures.Count > 0)
            {
                this.ContinueFilteringCreatures();
            }
            if (this._queuedAddStructures.Count > 0)
            {
                this.ContinueFilteringStructures();
            }
            if (this._queuedAddDatapads.Count > 0)
            {
                this.ContinueFilteringDatapads();
            }
        }

        /// <summary>
        /// Moves up to MAX_ADD_ENTITIES_PER_FRAME creatures from the end of the queue into the
        /// search box, removing each from the queue, then makes the search box active. Working from
        /// the end keeps the descending index valid after each RemoveAt. For example, 45 matches go
        /// in as 20, 20 and 5 over the Filter call and the next two updates. Items reach the box in
        /// reverse of their order in the queue.
        /// </summary>
        private void ContinueFilteringCreatures()
        {
            int queuedCount = this._queuedAddCreatures.Count;
            int addedCount = 0;
            for (int i = queuedCount - 1; i >= 0; i--)
            {
                LivingEntity item = this._queuedAddCreatures[i];
                this._queuedAddCreatures.RemoveAt(i);
                this._creaturesSearchTextBox.AddCreature(item, true);
                addedCount++;
                if (addedCount >= this.MAX_ADD_ENTITIES_PER_FRAME)
                {
                    break;
                }
            }
            this.SetUpBox("CreaturesSearch");
        }

        /// <summary>
        /// Routes a search string to the active category. The search variants count as their
        /// category, so refining a search stays in the same category. Nothing happens if no
        /// category matches.
        /// </summary>
        public void Filter(string filter)
        {
            if (this.IsDrawingCreatures())
            {
                this.FilterCreatures(filter);
                return;
            }
            if (this.IsDrawingStructures())
            {
                this.FilterStructures(filter);
                return;
            }
            if (this.IsDrawingDatapad())
            {
                this.FilterDatapads(filter);
            }
        }

        /// <summary>
        /// Rebuilds the creature search from scratch. The search box and queue are emptied, then
        /// every line of the main list with an entity whose name contains the filter is queued;
        /// ToUpper on both sides makes the match ignore case. The first batch is added at once and
        /// the search box made active, and Update adds the rest. An empty filter queues nothing and
        /// still switches to the empty search box.
        /// </summary>
        public void FilterCreatures(string filter)
        {
            this._creaturesSearchTextBox.Clear();
            this._queuedAddCreatures.Clear();
            if (filter.Length > 0)
            {
                string upper = filter.ToUpper();
                using (List<ChatLine>.Enumerator enumerator = this._creaturesTextBox.ChatLines.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ChatLine chatLine = enumerator.Current;
                        if (chatLine._livingEntity != null && chatLine._livingEntity.Name.ToUpper().Contains(upper))
                        {
                            this._queuedAddCreatures.Add(chatLine._livingEntity);
                        }
                    }
                }
            }
            this.ContinueFilteringCreatures();
            this.SetUpBox("CreaturesSearch");
        }

        /// <summary>
        /// Same as FilterCreatures, matching structure names on lines that carry a prefab.
        /// </summary>
        public void FilterStructures(string filter)
        {
            this._structuresSearchTextBox.Clear();
            this._queuedAddStructures.Clear();
            if (filter.Length > 0)
            {
                string upper = filter.ToUpper();
                using (List<ChatLine>.Enumerator enumerator = this._structuresTextBox.ChatLines.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ChatLine chatLine = enumerator.Current;
                        if (chatLine._staticPrefab != null && chatLine._staticPrefab.Name.ToUpper().Contains(upper))
                        {
                            this._queuedAddStructures.Add(chatLine._staticPrefab);
                        }
                    }
                }
            }
            this.ContinueFilteringStructures();
            this.SetUpBox("StructuresSearch");
        }

        /// <summary>
        /// Same again for datapads, matched against BestiaryTitle, which is also the title shown
        /// when a datapad is picked.
        /// </summary>
        public void FilterDatapads(string filter)
        {
            this._datapadsSearchTextBox.Clear();
            this._queuedAddDatapads.Clear();
            if (filter.Length > 0)
            {
                string upper = filter.ToUpper();
                using (List<ChatLine>.Enumerator enumerator = this._datapadsTextBox.ChatLines.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ChatLine chatLine = enumerator.Current;
                        if (chatLine._datapadTextData != null && chatLine._datapadTextData.BestiaryTitle.ToUpper().Contains(upper))
                        {
                            this._queuedAddDatapads.Add(chatLine._datapadTextData);
                        }
                    }
                }
            }
            this.ContinueFilteringDatapads();
            this.SetUpBox("DatapadsSearch");
        }

        /// <summary>
        /// Same batching as ContinueFilteringCreatures, for structures.
        /// </summary>
        private void ContinueFilteringStructures()
        {
            int queuedCount = this._queuedAddStructures.Count;
            int addedCount = 0;
            for (int i = queuedCount - 1; i >= 0; i--)
            {
                StaticPrefab item = this._queuedAddStructures[i];
                this._queuedAddStructures.RemoveAt(i);
                this._structuresSearchTextBox.AddStructure(item, true);
                addedCount++;
                if (addedCount >= this.MAX_ADD_ENTITIES_PER_FRAME)
                {
                    break;
                }
            }
            this.SetUpBox("StructuresSearch");
        }

        /// <summary>
        /// Same batching as ContinueFilteringCreatures, for datapads.
        /// </summary>
        private void ContinueFilteringDatapads()
        {
            int queuedCount = this._queuedAddDatapads.Count;
            int addedCount = 0;
            for (int i = queuedCount - 1; i >= 0; i--)
            {
                DatapadTextData item = this._queuedAddDatapads[i];
                this._queuedAddDatapads.RemoveAt(i);
                this._datapadsSearchTextBox.AddDatapad(item, true);
                addedCount++;
                if (addedCount >= this.MAX_ADD_ENTITIES_PER_FRAME)
                {
                    break;
                }
            }
            this.SetUpBox("DatapadsSearch");
        }

        /// <summary>
        /// Draws a stretchable panel from the hud sprite sheet at screen position x, y with the
        /// given size. The fill goes first so edges and corners are drawn over it. Corners keep
        /// their own size, the top and bottom edges stretch across the width left between the
        /// corners, and the side edges down the height left. For example, a 295-wide box with
        /// 4-pixel corners stretches the fill and horizontal edges by 287. Sizes smaller than the
        /// corners give negative scales.
        /// </summary>
        private void DrawBoxWithBackground(SpriteBatch spriteBatch, int x, int y, int width, int height)
        {
            spriteBatch.Draw(this._UITexture, new Vector2((float)(x + this._backgroundTopLeftCornerBounds.Width), (float)(y + this._backgroundTopLeftCornerBounds.Height)), new Rectangle?(this._backgroundSquareBounds), Color.White, 0f, Vector2.Zero, new Vector2((float)(width - this._backgroundTopLeftCornerBounds.Width - this._backgroundTopRightCornerBounds.Width), (float)(height - this._backgroundTopLeftCornerBounds.Height - this._backgroundBottomLeftCornerBounds.Height)), SpriteEffects.None, 0f);
            spriteBatch.Draw(this._UITexture, new Vector2((float)x, (float)y), new Rectangle?(this._backgroundTopLeftCornerBounds), Color.White);
            spriteBatch.Draw(this._UITexture, new Vector2((float)(x + width - this._backgroundTopRightCornerBounds.Width), (float)y), new Rectangle?(this._backgroundTopRightCornerBounds), Color.White);
            spriteBatch.Draw(this._UITexture, new Vector2((float)x, (float)(y + height - this._backgroundBottomLeftCornerBounds.Height)), new Rectangle?(this._backgroundBottomLeftCornerBounds), Color.White);
            spriteBatch.Draw(this._UITexture, new Vector2((float)(x + width - this._backgroundBottomRightCornerBounds.Width), (float)(y + height - this._backgroundBottomRightCornerBounds.Height)), new Rectangle?(this._backgroundBottomRightCornerBounds), Color.White);
            spriteBatch.Draw(this._UITexture, new Vector2((float)(x + this._backgroundTopLeftCornerBounds.Width), (float)y), new Rectangle?(this._backgroundTopHorizBounds), Color.White, 0f, Vector2.Zero, new Vector2((float)(width - this._backgroundTopLeftCornerBounds.Width - this._backgroundTopRightCornerBounds.Width), 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(this._UITexture, new Vector2((float)(x + this._backgroundTopLeftCornerBounds.Width), (float)(y + height - this._backgroundBottomHorizBounds.Height)), new Rectangle?(this._backgroundBottomHorizBounds), Color.White, 0f, Vector2.Zero, new Vector2((float)(width - this._backgroundTopLeftCornerBounds.Width - this._backgroundTopRightCornerBounds.Width), 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(this._UITexture, new Vector2((float)x, (float)(y + this._backgroundTopLeftCornerBounds.Height)), new Rectangle?(this._backgroundLeftVertBounds), Color.White, 0f, Vector2.Zero, new Vector2(1f, (float)(height - this._backgroundTopLeftCornerBounds.Height - this._backgroundBottomLeftCornerBounds.Height)), SpriteEffects.None, 0f);
            spriteBatch.Draw(this._UITexture, new Vector2((float)(x + width - this._backgroundRightVertBounds.Width), (float)(y + this._backgroundTopLeftCornerBounds.Height)), new Rectangle?(this._backgroundRightVertBounds), Color.White, 0f, Vector2.Zero, new Vector2(1f, (float)(height - this._backgroundTopLeftCornerBounds.Height - this._backgroundBottomLeftCornerBounds.Height)), SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws the window in several SpriteBatch passes: the frame, the search and title boxes
        /// with their text; the list and text boxes, drawn with no batch open; buttons, labels and
        /// the category column; the subject picture in an immediate, clipped pass; and additive
        /// overlays on selected or hovered category buttons. The picture is the render target as
        /// DrawSubjectTexture last left it.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            if (this.Hidden)
            {
                return;
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
            if (this.IsDrawingDatapad())
            {
                // Datapad mode swaps in its own background texture, using the same source
                // rectangle.
                spriteBatch.Draw(this._datapadGUMPTexture, new Vector2(this.X, this.Y), new Rectangle?(this._spriteBounds), Color.White);
            }
            else
            {
                spriteBatch.Draw(this._texture, new Vector2(this.X, this.Y), new Rectangle?(this._spriteBounds), Color.White);
            }
            this.DrawBoxWithBackground(spriteBatch, (int)this.X + Bestiary._searchBoxLocalRect.X, (int)this.Y + Bestiary._searchBoxLocalRect.Y, Bestiary._searchBoxLocalRect.Width, Bestiary._searchBoxLocalRect.Height);
            this.DrawBoxWithBackground(spriteBatch, (int)this.X + Bestiary._titleBoxLocalRect.X, (int)this.Y + Bestiary._titleBoxLocalRect.Y, Bestiary._titleBoxLocalRect.Width, Bestiary._titleBoxLocalRect.Height);
            int fontHeight = ContentHandler.GetSpriteFontHeight(ContentHandler.SpriteFont);
            // Title and search text sit 5 pixels in from each box's left side and are centred
            // vertically using half the font height.
            Graphics.DrawString(spriteBatch, this._titleString, new Vector2((float)(5 + this.X) + (float)Bestiary._titleBoxLocalRect.X, this.Y + (float)Bestiary._titleBoxLocalRect.Y + (float)(Bestiary._titleBoxLocalRect.Height / 2) - (float)(fontHeight / 2)), DrawStringParams.Create(Color.Cyan, ContentHandler.SpriteFont, false, ""));
            string searchText = this._searchString;
            // An empty search string shows the "Search" hint in cyan at half alpha. The caret "|"
            // is appended while the box has focus and the hud's blink timer is positive.
            if (searchText.Length <= 0)
            {
                Graphics.DrawString(spriteBatch, "Search", new Vector2((float)(5 + this.X) + (float)Bestiary._searchBoxLocalRect.X, this.Y + (float)Bestiary._searchBoxLocalRect.Y + (float)(Bestiary._searchBoxLocalRect.Height / 2) - (float)(fontHeight / 2)), DrawStringParams.Create(Color.Cyan * 0.5f, ContentHandler.SpriteFont, false, ""));
            }
            if (this.SearchHasFocus && SpaceGame._hud._lineThingVisibleTime > 0)
            {
                searchText += "|";
            }
            Graphics.DrawString(spriteBatch, searchText, new Vector2((float)(5 + this.X) + (float)Bestiary._searchBoxLocalRect.X, this.Y + (float)Bestiary._searchBoxLocalRect.Y + (float)(Bestiary._searchBoxLocalRect.Height / 2) - (float)(fontHeight / 2)), DrawStringParams.Create(Color.Cyan, ContentHandler.SpriteFont, false, ""));
            // The batch is closed before the list and text boxes draw and opened again after them.
            spriteBatch.End();
            this._listTextBox.Draw(spriteBatch, new Vector2(this.X, this.Y), null);
            if (this.IsDrawingDatapad())
            {
                this._datapadTextBox.Draw(spriteBatch, new Vector2(this.X, this.Y), null);
            }
            else
            {
                this._detailsTextBox.Draw(spriteBatch, new Vector2(this.X, this.Y), null);
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
            this._scrollUpButton.Draw(spriteBatch, this.X, this.Y, 1f);
            this._scrollDownButton.Draw(spriteBatch, this.X, this.Y, 1f);
            if (this.IsDrawingDatapad())
            {
                this._datapadScrollUpButton.Draw(spriteBatch, this.X, this.Y, 1f);
                this._datapadScrollDownButton.Draw(spriteBatch, this.X, this.Y, 1f);
            }
            else
            {
                this._detailsScrollUpButton.Draw(spriteBatch, this.X, this.Y, 1f);
                this._detailsScrollDownButton.Draw(spriteBatch, this.X, this.Y, 1f);
            }
            this._expandAllButton.Draw(spriteBatch, this.X, this.Y, 1f);
            this._collapseAllButton.Draw(spriteBatch, this.X, this.Y, 1f);
            if (this._minimizeButton != null)
            {
                this._minimizeButton.Draw(spriteBatch, this.X, this.Y, 1f);
            }
            this.DrawLabels(spriteBatch);
            this.DrawLabel(spriteBatch, "Codex", null, this._iconDisplayBounds);
            // The glow sprite is drawn under the category buttons and the specular sprite over
            // them, 2 pixels down and right.
            spriteBatch.Draw(Bestiary._uiTexture, new Vector2(this.X + this._shineOffset.X, this.Y + this._shineOffset.Y), new Rectangle?(this._buttonGlowBounds), Color.White);
            foreach (GraphicalButton graphicalButton in this._categoryButtons)
            {
                graphicalButton.Draw(spriteBatch, this.X, this.Y, 1f);
            }
            spriteBatch.Draw(Bestiary._uiTexture, new Vector2(this.X + this._shineOffset.X + 2f, this.Y + this._shineOffset.Y + 2f), new Rectangle?(this._buttonSpecularBounds), Color.White);
            spriteBatch.End();
            if (this.IsDrawingCreatures())
            {
                if (this._displayingCreature != null)
                {
                    Matrix identity = Matrix.Identity;
                    // Immediate sort mode with the scissor rasterizer state sends each draw as it
                    // is made. So the scissor set just before applies to the grid and the picture,
                    // and the old scissor can be restored before End. The clip is the display area
                    // intersected with the current scissor, so the picture stays inside both.
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, new Matrix?(identity));
                    Rectangle savedScissor = SpaceGame.GetGraphicsDevice().ScissorRectangle;
                    Rectangle displayScissor = Rectangle.Intersect(savedScissor, new Rectangle((int)(this.X + (float)this._creatureDisplayBounds.X), (int)(this.Y + (float)this._creatureDisplayBounds.Y), this._creatureDisplayBounds.Width, this._creatureDisplayBounds.Height));
                    SpaceGame.GetGraphicsDevice().ScissorRectangle = displayScissor;
                    this._displayHoloGrid.Draw(spriteBatch, false);
                    Rectangle subjectSize = Rectangle.Empty;
                    subjectSize.Width = this._displayingCreature.Width;
                    subjectSize.Height = this._displayingCreature.Height;
                    float scale = 1f;
                    Vector2 offset = Vector2.Zero;
                    if (this._displayingCreature.DoOverrideBestiaryScale)
                    {
                        scale = this._displayingCreature.OverrideBestiaryScale;
                    }
                    if (this._displayingCreature.DoOverrideBestiaryOffset)
                    {
                        offset = this._displayingCreature.OverrideBestiaryOffset;
                    }
                    if (Bestiary.DoOverrideScale)
                    {
                        scale = Bestiary.OverrideScale;
                    }
                    if (Bestiary.DoOverrideOffset)
                    {
                        offset = Bestiary.OverrideOffset;
                    }
                    // The render target is drawn with its centre (256, 256) as origin at the
                    // centre of the display area, window X plus 515 and Y plus 155, so scaling
                    // keeps the subject centred. Scale and offset start at 1 and zero, are
                    // replaced by the creature's own overrides, and the static Bestiary overrides
                    // win over both.
                    Vector2 position = new Vector2((float)(this.X + (float)this._creatureDisplayBounds.X + (float)(this._creatureDisplayBounds.Width / 2)), (float)(this.Y + (float)this._creatureDisplayBounds.Y + (float)(this._creatureDisplayBounds.Height / 2)));
                    SpriteEffects spriteEffects = SpriteEffects.None;
                    // BestiaryFlip mirrors the whole render target horizontally.
                    if (this._displayingCreature.BestiaryFlip)
                    {
                        spriteEffects = SpriteEffects.FlipHorizontally;
                    }
                    spriteBatch.Draw(this._creatureRenderTarget, position + offset, new Rectangle?(this._creatureRenderTarget.Bounds), Color.White, 0f, new Vector2((float)(this._creatureRenderTarget.Width / 2), (float)(this._creatureRenderTarget.Height / 2)), scale, spriteEffects, 0f);
                    SpaceGame.GetGraphicsDevice().ScissorRectangle = savedScissor;
                    spriteBatch.End();
                }
            }
            else if (this.IsDrawingStructures() && this._displayingStructure != null)
            {
                Matrix identity = Matrix.Identity;
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, new Matrix?(identity));
                Rectangle savedScissor = SpaceGame.GetGraphicsDevice().ScissorRectangle;
                Rectangle displayScissor = Rectangle.Intersect(savedScissor, new Rectangle((int)(this.X + (float)this._creatureDisplayBounds.X), (int)(this.Y + (float)this._creatureDisplayBounds.Y), this._creatureDisplayBounds.Width, this._creatureDisplayBounds.Height));
                SpaceGame.GetGraphicsDevice().ScissorRectangle = displayScissor;
                this._displayHoloGrid.Draw(spriteBatch, false);
                Rectangle subjectSize = Rectangle.Empty;
                subjectSize.Width = this._displayingStructure.Width;
                subjectSize.Height = this._displayingStructure.Height;
                float scale = 1f;
                Vector2 offset = Vector2.Zero;
                // Structures are shrunk to fit. When the longer side of the structure exceeds the
                // shorter side of the display area (130, of 287 by 130), the scale becomes their
                // ratio. A 260 by 100 structure is drawn at 0.5, while one of 100 by 80 stays at
                // 1. Per-structure and then static overrides replace this scale.
                int subjectLongSide = subjectSize.Width;
                if (subjectSize.Height > subjectLongSide)
                {
                    subjectLongSide = subjectSize.Height;
                }
                int displayShortSide = this._creatureDisplayBounds.Width;
                if (this._creatureDisplayBounds.Height < displayShortSide)
                {
                    displayShortSide = this._creatureDisplayBounds.Height;
                }
                if (subjectLongSide > displayShortSide)
                {
                    scale = (float)displayShortSide / (float)subjectLongSide;
                }
                if (this._displayingStructure.DoOverrideBestiaryScale)
                {
                    scale = this._displayingStructure.OverrideBestiaryScale;
                }
                if (this._displayingStructure.DoOverrideBestiaryOffset)
                {
                    offset = this._displayingStructure.OverrideBestiaryOffset;
                }
                if (Bestiary.DoOverrideScale)
                {
                    scale = Bestiary.OverrideScale;
                }
                if (Bestiary.DoOverrideOffset)
                {
                    offset = Bestiary.OverrideOffset;
                }
                Vector2 position = new Vector2((float)(this.X + (float)this._creatureDisplayBounds.X + (float)(this._creatureDisplayBounds.Width / 2)), (float)(this.Y + (float)this._creatureDisplayBounds.Y + (float)(this._creatureDisplayBounds.Height / 2)));
                SpriteEffects effects = SpriteEffects.None;
                spriteBatch.Draw(this._creatureRenderTarget, position + offset, new Rectangle?(this._creatureRenderTarget.Bounds), Color.White, 0f, new Vector2((float)(this._creatureRenderTarget.Width / 2), (float)(this._creatureRenderTarget.Height / 2)), scale, effects, 0f);
                SpaceGame.GetGraphicsDevice().ScissorRectangle = savedScissor;
                spriteBatch.End();
            }
            // Overlays are drawn additively, in a batch per button. A selected button gets the
            // selected overlay moved 12 pixels up and left; a hovered button that is not selected
            // gets the hover overlay moved 1 pixel right. Selection wins when both hold.
            foreach (GraphicalButton categoryButton in this._categoryButtons)
            {
                if (categoryButton._selected || categoryButton._hovering)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, null);
                    Rectangle additiveOverlay = Rectangle.Empty;
                    int overlayOffsetX = 0;
                    int overlayOffsetY = 0;
                    if (categoryButton._selected)
                    {
                        overlayOffsetX = (overlayOffsetY = -12);
                        additiveOverlay = this._buttonAdditiveSelectedOverlay;
                    }
                    else if (categoryButton._hovering)
                    {
                        additiveOverlay = this._buttonAdditiveHoverOverlay;
                        overlayOffsetX = 1;
                        overlayOffsetY = 0;
                    }
                    spriteBatch.Draw(Bestiary._uiTexture, new Vector2(this.X + categoryButton.X + (float)overlayOffsetX, this.Y + categoryButton.Y + (float)overlayOffsetY), new Rectangle?(additiveOverlay), Color.White);
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Renders the picked creature or structure into the 512 by 512 target, centred on a
        /// transparent background, then restores the back buffer. It opens its own batches, so it
        /// must be called while no batch is open, and before Draw for the picture to be current.
        /// Datapad mode returns before the render target is touched.
        /// </summary>
        public void DrawSubjectTexture(SpriteBatch spriteBatch)
        {
            if (!this.IsDrawingCreatures() && !this.IsDrawingStructures())
            {
                return;
            }
            SpaceGame.GetGraphicsDevice().SetRenderTarget(this._creatureRenderTarget);
            SpaceGame.GetGraphicsDevice().Clear(Color.Transparent);
            if (this._displayingCreature != null && this.IsDrawingCreatures())
            {
                // The creature takes the player's map while it is drawn.
                this._displayingCreature._map = SpaceGame._playerEntity._map;
                if (this._displayingCreature is RiggedEntity)
                {
                    // Centring uses the subject's size: a 64 by 40 creature is placed at 224, 236,
                    // so its middle lands on 256, 256.
                    this._displayingCreature.X = (float)(this._creatureRenderTarget.Width / 2 - this._displayingCreature.Width / 2);
                    this._displayingCreature.Y = (float)(this._creatureRenderTarget.Height / 2 - this._displayingCreature.Height / 2);
                    this._displayingCreature.DisplayPos = this._displayingCreature.Pos;
                    // The camera transformation is forced to identity so DrawInWorld draws in
                    // render-target pixels rather than in the world view, and it is switched back
                    // off right after. Rigged entities draw with no batch opened here, while other
                    // creatures get a deferred batch around the call.
                    SpaceGame.GetCamera().DoOverrideTransformation = true;
                    SpaceGame.GetCamera().OverrideTransformation = Matrix.Identity;
                    this._displayingCreature.DrawInWorld(spriteBatch);
                    SpaceGame.GetCamera().DoOverrideTransformation = false;
                }
                else
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                    this._displayingCreature.X = (float)(this._creatureRenderTarget.Width / 2 - this._displayingCreature.Width / 2);
                    this._displayingCreature.Y = (float)(this._creatureRenderTarget.Height / 2 - this._displayingCreature.Height / 2);
                    this._displayingCreature.DisplayPos = this._displayingCreature.Pos;
                    SpaceGame.GetCamera().DoOverrideTransformation = true;
                    SpaceGame.GetCamera().OverrideTransformation = Matrix.Identity;
                    this._displayingCreature.DrawInWorld(spriteBatch);
                    SpaceGame.GetCamera().DoOverrideTransformation = false;
                    spriteBatch.End();
                }
            }
            else if (this._displayingStructure != null && this.IsDrawingStructures())
            {
                this._displayingStructure.X = (float)(this._creatureRenderTarget.Width / 2 - this._displayingStructure.Width / 2);
                this._displayingStructure.Y = (float)(this._creatureRenderTarget.Height / 2 - this._displayingStructure.Height / 2);
                // Structures that draw through a sprite batch get one here. The others run their
                // over-tile, main and over passes in that order with an identity matrix and no
                // batch opened here.
                if (this._displayingStructure.DrawsInSpriteBatch)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                    this._displayingStructure.DrawInSpriteBatch(spriteBatch, Matrix.Identity);
                    spriteBatch.End();
                }
                else
                {
                    this._displayingStructure.DrawOverTiles(spriteBatch, Matrix.Identity);
                    this._displayingStructure.Draw(spriteBatch, Matrix.Identity);
                    this._displayingStructure.DrawOver(spriteBatch, Matrix.Identity);
                }
            }
            // Null sends drawing back to the back buffer for the rest of the frame.
            SpaceGame.GetGraphicsDevice().SetRenderTarget(null);
        }

        /// <summary>
        /// Linear search returning the first record for the type, or null. Later records of the
        /// same type are not reached.
        /// </summary>
        public CodexCreatureData GetCodexCreatureData(LivingEntityType livingEntityType)
        {
            foreach (CodexCreatureData codexCreatureData in Bestiary._creatureDatas)
            {
                if (codexCreatureData._livingEntityType == livingEntityType)
                {
                    return codexCreatureData;
                }
            }
            return null;
        }

        private void ExpandAllButtonPressed(object sender, EventArgs e)
        {
            this.ExpandAllCategories();
        }

        private void CollapseAllButtonPressed(object sender, EventArgs e)
        {
            this.CollapseAllCategories();
        }

        /// <summary>
        /// Passes the move to the active list, the right-hand pane and arrows of the current
        /// category, the list arrows, the collapse and expand buttons and every category button.
        /// The inactive pane's arrows get nothing.
        /// </summary>
        public override void MouseMove(float localMouseX, float localMouseY)
        {
            base.MouseMove(localMouseX, localMouseY);
            this._listTextBox.MouseMove(localMouseX, localMouseY);
            if (this.IsDrawingDatapad())
            {
                this._datapadTextBox.MouseMove(localMouseX, localMouseY);
                this._datapadScrollUpButton.MouseMove(localMouseX, localMouseY);
                this._datapadScrollDownButton.MouseMove(localMouseX, localMouseY);
            }
            else
            {
                this._detailsTextBox.MouseMove(localMouseX, localMouseY);
                this._detailsScrollUpButton.MouseMove(localMouseX, localMouseY);
                this._detailsScrollDownButton.MouseMove(localMouseX, localMouseY);
            }
            this._scrollUpButton.MouseMove(localMouseX, localMouseY);
            this._scrollDownButton.MouseMove(localMouseX, localMouseY);
            this._expandAllButton.MouseMove(localMouseX, localMouseY);
            this._collapseAllButton.MouseMove(localMouseX, localMouseY);
            foreach (GraphicalButton graphicalButton in this._categoryButtons)
            {
                graphicalButton.MouseMove(localMouseX, localMouseY);
            }
        }

        /// <summary>
        /// Passes the press on the same way as MouseMove, then acts on the list line under the
        /// cursor. A category heading line is toggled open or closed and nothing more happens. Any
        /// other line becomes selected and, if it differs from what is shown, becomes the displayed
        /// creature, datapad or structure, with the details text and title updated.
        /// </summary>
        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);
            this._listTextBox.MousePressed(localMouseX, localMouseY);
            if (this.IsDrawingDatapad())
            {
                this._datapadTextBox.MousePressed(localMouseX, localMouseY);
                this._datapadScrollUpButton.MouseDown(localMouseX, localMouseY);
                this._datapadScrollDownButton.MouseDown(localMouseX, localMouseY);
            }
            else
            {
                this._detailsTextBox.MousePressed(localMouseX, localMouseY);
                this._detailsScrollUpButton.MouseDown(localMouseX, localMouseY);
                this._detailsScrollDownButton.MouseDown(localMouseX, localMouseY);
            }
            this._scrollUpButton.MouseDown(localMouseX, localMouseY);
            this._scrollDownButton.MouseDown(localMouseX, localMouseY);
            this._expandAllButton.MouseDown(localMouseX, localMouseY);
            this._collapseAllButton.MouseDown(localMouseX, localMouseY);
            foreach (GraphicalButton graphicalButton in this._categoryButtons)
            {
                graphicalButton.MouseDown(localMouseX, localMouseY);
            }
            ChatLine chatLineAtPoint = this._listTextBox.GetChatLineAtPoint(localMouseX, localMouseY);
            if (chatLineAtPoint != null)
            {
                if (chatLineAtPoint.IsCategory)
                {
                    this._listTextBox.ToggleCategory(chatLineAtPoint.ChatString);
                    return;
                }
                this._listTextBox.SelectedChatLine = chatLineAtPoint;
                if (this.IsDrawingCreatures())
                {
                    // Clicking the creature already shown changes nothing more. A new one resets
                    // _creatureDisplayOffset and starts the creature's bestiary animation when its
                    // animation player has one by that name.
                    if (this._displayingCreature != this._listTextBox.SelectedChatLine._livingEntity)
                    {
                        this._creatureDisplayOffset = Vector2.Zero;
                        this._displayingCreature = this._listTextBox.SelectedChatLine._livingEntity;
                        this.UpdateDescription(this._displayingCreature.LivingEntityType);
                        this._titleString = this._displayingCreature.Name;
                        RiggedEntity riggedEntity = this._displayingCreature as RiggedEntity;
                        if (riggedEntity != null && riggedEntity._animationPlayer.Animations.ContainsKey(riggedEntity._bestiaryAnimation))
                        {
                            riggedEntity._animationPlayer.StartAnimation(riggedEntity._bestiaryAnimation, false);
                            return;
                        }
                    }
                }
                else if (this.IsDrawingDatapad())
                {
                    // Datapads are compared by ID. _displayingDatapadID starts at -1, so the first
                    // datapad picked counts as new unless its ID is -1.
                    if (this._displayingDatapadID != this._listTextBox.SelectedChatLine._datapadTextData._id)
                    {
                        this._displayingDatapadID = this._listTextBox.SelectedChatLine._datapadTextData._id;
                        this.UpdateDescription(this._listTextBox.SelectedChatLine._datapadTextData);
                        this._titleString = this._listTextBox.SelectedChatLine._datapadTextData.BestiaryTitle;
                        return;
                    }
                }
                else if (this.IsDrawingStructures() && this._displayingStructure != this._listTextBox.SelectedChatLine._staticPrefab)
                {
                    this._displayingStructure = this._listTextBox.SelectedChatLine._staticPrefab;
                    this.UpdateDescription(this._displayingStructure);
                    this._titleString = this._displayingStructure.Name;
                }
            }
        }

        /// <summary>
        /// Releases the same set of children that MouseMove reaches; only the pane of the current
        /// category gets the release.
        /// </summary>
        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);
            this._listTextBox.MouseReleased();
            if (this.IsDrawingDatapad())
            {
                this._datapadTextBox.MouseReleased();
                this._datapadScrollUpButton.MouseUp(localMouseX, localMouseY);
                this._datapadScrollDownButton.MouseUp(localMouseX, localMouseY);
            }
            else
            {
                this._detailsTextBox.MouseReleased();
                this._detailsScrollUpButton.MouseUp(localMouseX, localMouseY);
                this._detailsScrollDownButton.MouseUp(localMouseX, localMouseY);
            }
            this._scrollUpButton.MouseUp(localMouseX, localMouseY);
            this._scrollDownButton.MouseUp(localMouseX, localMouseY);
            this._expandAllButton.MouseUp(localMouseX, localMouseY);
            this._collapseAllButton.MouseUp(localMouseX, localMouseY);
            foreach (GraphicalButton graphicalButton in this._categoryButtons)
            {
                graphicalButton.MouseUp(localMouseX, localMouseY);
            }
        }

        /// <summary>
        /// Reports whether the point is over anything interactive: a list-box control, the active
        /// pane and its arrows, the list arrows, the collapse and expand buttons, any list line,
        /// any category button, or whatever the base class counts. Checks stop at the first hit.
        /// </summary>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (this._listTextBox.IsButtonAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (this.IsDrawingDatapad())
            {
                if (this._datapadTextBox.IsButtonAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
                if (this._datapadScrollUpButton.IsAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
                if (this._datapadScrollDownButton.IsAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
            }
            else
            {
                if (this._detailsTextBox.IsButtonAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
                if (this._detailsScrollUpButton.IsAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
                if (this._detailsScrollDownButton.IsAtPoint(localMouseX, localMouseY))
                {
                    return true;
                }
            }
            return this._scrollUpButton.IsAtPoint(localMouseX, localMouseY) || this._scrollDownButton.IsAtPoint(localMouseX, localMouseY) || this._expandAllButton.IsAtPoint(localMouseX, localMouseY) || this._collapseAllButton.IsAtPoint(localMouseX, localMouseY) || this._listTextBox.GetChatLineAtPoint(localMouseX, localMouseY) != null || this._categoryButtons.Exists((GraphicalButton e) => e.IsAtPoint(localMouseX, localMouseY)) || base.IsButtonAtPoint(localMouseX, localMouseY);
        }

        /// <summary>
        /// Expand and collapse act only on the active list box, which is a search box while search
        /// results are shown.
        /// </summary>
        public void ExpandAllCategories()
        {
            this._listTextBox.ExpandAllCategories();
        }

        public void CollapseAllCategories()
        {
            this._listTextBox.CollapseAllCategories();
        }

        /// <summary>
        /// Horizontal shift added to most right-side positions, in window-local pixels. Static
        /// field initializers run in textual order, so this must stay above the static rectangles
        /// that add it; moved below them, they would be built with 0.
        /// </summary>
        private static int _shittyOffset = 77;

        private static Texture2D _uiTexture;

        private static string _spriteSheetPath = "SpriteSheets/Gumps/codexCompiled";

        private static string _spriteSheetMapPath = "SpriteSheets/Gumps/codexDict";

        private Rectangle _backgroundBottomHorizBounds;

        private Rectangle _backgroundBottomLeftCornerBounds;

        private Rectangle _backgroundBottomRightCornerBounds;

        private Rectangle _backgroundLeftVertBounds;

        private Rectangle _backgroundRightVertBounds;

        private Rectangle _backgroundSquareBounds;

        private Rectangle _backgroundTopHorizBounds;

        private Rectangle _backgroundTopLeftCornerBounds;

        private Rectangle _backgroundTopRightCornerBounds;

        /// <summary>
        /// Title box at x 371 (294 + 77), y 53, 289 by 32; Draw fills it with a panel and the title
        /// string.
        /// </summary>
        private static Rectangle _titleBoxLocalRect = new Rectangle(294 + Bestiary._shittyOffset, 53, 289, 32);

        /// <summary>
        /// Item display area starting at x 484 (407 + 77); _itemDisplayCenter is taken from it.
        /// </summary>
        private static Rectangle _itemDisplayBounds = new Rectangle(407 + Bestiary._shittyOffset, 56, 137, 144);

        /// <summary>
        /// List scroll arrows at x 341, with the up arrow at y 86 and the down arrow at y 371,
        /// beside the list area.
        /// </summary>
        private static Rectangle _scrollUpBounds = new Rectangle(264 + Bestiary._shittyOffset, 86, 22, 22);

        private static Rectangle _scrollDownBounds = new Rectangle(264 + Bestiary._shittyOffset, 371, 22, 22);

        /// <summary>
        /// Details pane arrows at x 635, between y 223 and 371, beside the details text.
        /// </summary>
        private static Rectangle _detailsScrollUpBounds = new Rectangle(558 + Bestiary._shittyOffset, 223, 22, 22);

        private static Rectangle _detailsScrollDownBounds = new Rectangle(558 + Bestiary._shittyOffset, 371, 22, 22);

        /// <summary>
        /// Datapad pane arrows share the x of the details arrows but start higher, at y 86,
        /// matching the taller datapad pane.
        /// </summary>
        private static Rectangle _datapadScrollUpBounds = new Rectangle(558 + Bestiary._shittyOffset, 86, 22, 22);

        private static Rectangle _datapadScrollDownBounds = new Rectangle(558 + Bestiary._shittyOffset, 371, 22, 22);

        private static Vector2 _minimizePos = new Vector2((float)(680 + Bestiary._shittyOffset), 28f);

        private int _chatLineIndex;

        /// <summary>
        /// The list box currently shown and taking input; SetUpBox sets it to a value from
        /// _listBoxByCategoryDict.
        /// </summary>
        public CodexTextBox _listTextBox;

        private GraphicalButton _scrollDownButton;

        private GraphicalButton _scrollUpButton;

        private GraphicalButton _detailsScrollDownButton;

        private GraphicalButton _detailsScrollUpButton;

        private GraphicalButton _datapadScrollDownButton;

        private GraphicalButton _datapadScrollUpButton;

        private static string _textureMapPath = "SpriteSheets/hudSpriteSheetMap";

        private static string _compiledTexturePath = "SpriteSheets/hudSpriteSheet";

        /// <summary>
        /// Creature records, shared by every Bestiary instance because the field is static. It can
        /// hold more than one record per type, since hidden adds do not check for one; lookups use
        /// the first.
        /// </summary>
        private static List<CodexCreatureData> _creatureDatas = new List<CodexCreatureData>();

        private CodexTextBox _creaturesTextBox;

        private CodexTextBox _creaturesSearchTextBox;

        /// <summary>
        /// Category headings given to both creature list boxes.
        /// </summary>
        public static List<string> AllCategories = new List<string>();

        /// <summary>
        /// Every creature instance made by AddCreatureHelper for the list.
        /// </summary>
        private List<LivingEntity> _livingEntities = new List<LivingEntity>();

        private CodexTextBox _structuresTextBox;

        private CodexTextBox _structuresSearchTextBox;

        /// <summary>
        /// Both structure list boxes group under the single "Structure" category.
        /// </summary>
        public static List<string> AllStructureCategories = new List<string>
        {
            "Structure"
        };

        private CodexTextBox _datapadsTextBox;

        private CodexTextBox _datapadsSearchTextBox;

        /// <summary>
        /// Category headings given to both datapad list boxes.
        /// </summary>
        public static List<string> AllDatapadCategories = new List<string>();

        public Recipe _selectedRecipe;

        public List<Recipe> _recipes = new List<Recipe>();
        private int _textLineHeight;
        /// <summary>
        /// Text shown in the title box; set to the picked subject's name or the datapad's title.
        /// </summary>
        public string _titleString = "";

        /// <summary>
        /// Search text drawn in the search box; results change only when Filter is called with a
        /// string.
        /// </summary>
        public string _searchString = "";

        private static List<LivingEntityType> _allLivingEntityTypes = new List<LivingEntityType>
        {
            LivingEntityType.ANT,
            LivingEntityType.ANT_EGG,
            LivingEntityType.ANT_EGG_VOLATILE,
            LivingEntityType.ANT_LARVA,
            LivingEntityType.ANT_QUEEN,
            LivingEntityType.ANT_VOLATILE,
            LivingEntityType.BUFFMECHINGTON,
            LivingEntityType.CHICKEN,
            LivingEntityType.CLEANING_BOT,
            LivingEntityType.CRAWLER,
            LivingEntityType.CRAWLER_EYE,
            LivingEntityType.CRAWLER_MEDUSA,
            LivingEntityType.CRAWLER_POD,
            LivingEntityType.CRAWLER_WALL,
            LivingEntityType.CRICKET_DRONE,
            LivingEntityType.CRYSTAL_NUG,
            LivingEntityType.DART_CRAWLER,
            LivingEntityType.DUGLETTE,
            LivingEntityType.DUGLETTE_ARBOREAL,
            LivingEntityType.DUGLETTE_DARK,
            LivingEntityType.DUGLETTE_GRASS,
            LivingEntityType.DUGLETTE_TANK,
            LivingEntityType.DUGLETTE_TORTOISE,
            LivingEntityType.EXPLOSIVE_CHICKEN,
            LivingEntityType.FLANCER,
            LivingEntityType.FLASH_BEETLE,
            LivingEntityType.FLYER,
            LivingEntityType.GEOGUY,
            LivingEntityType.GHOST,
            LivingEntityType.GOAT,
            LivingEntityType.GOLEM_DIRT,
            LivingEntityType.GOLEM_GRASS,
            LivingEntityType.GOLEM_STONE,
            LivingEntityType.GOLEM_XENITE,
            LivingEntityType.GRONDAY,
            LivingEntityType.HOG,
            LivingEntityType.IGNEOUS_BOULDER,
            LivingEntityType.IMPALER,
            LivingEntityType.KANGIT,
            LivingEntityType.LARVAL_EGG,
            LivingEntityType.LEAPER,
            LivingEntityType.MEDUSA_SPIKE,
            LivingEntityType.NECTAR_GRUB,
            LivingEntityType.NEW_SHEEP,
            LivingEntityType.PARASITIC_FLAGELLA,
            LivingEntityType.PINDLEBAG,
            LivingEntityType.PIONEER_MAINTENANCE_WORKER,
            LivingEntityType.POPPER,
            LivingEntityType.PUMPKIN_SNAKE,
            LivingEntityType.PUNCHER,
            LivingEntityType.PUPA,
            LivingEntityType.SOLDIER_ANT,
            LivingEntityType.SPITTER,
            LivingEntityType.SPRINGTAIL,
            LivingEntityType.STEEL_SPIDER_BOT,
            LivingEntityType.SULFUR_POLYP,
            LivingEntityType.TUNNEL_TORTOISE_JUVENILE,
            LivingEntityType.XENITE_REMNANT,
            LivingEntityType.XENOID_CHURL,
            LivingEntityType.XENOID_CHURL_SCRAPPER,
            LivingEntityType.XENOID_SCOUT,
            LivingEntityType.XENOSTONE_COLOSSUS,
            LivingEntityType.XENOID_SPECIALIST,
            LivingEntityType.XENOID_SPECIALIST_ARMORED,
            LivingEntityType.PROTOXENOID_SLUG,
            LivingEntityType.PROTOXENOID_CRAB,
            LivingEntityType.PROTOXENOID_HOUND,
            LivingEntityType.PROTOXENOID_POD,
            LivingEntityType.PROTOXENOID_ROTAMOID,
            LivingEntityType.NPC_HUMAN,
            LivingEntityType.SCANNING_DRONE,
            LivingEntityType.BILLY,
            LivingEntityType.ASTEROID_MITE,
            LivingEntityType.SPITTER_MALE,
            LivingEntityType.TEST_BOT,
            LivingEntityType.TEST_BOT_GAUSS,
            LivingEntityType.TEST_BOT_BOMB,
            LivingEntityType.TEST_BOT_TESLA,
            LivingEntityType.TEST_BOT_HOOKSHOT,
            LivingEntityType.TEST_BOT_KINETIC,
            LivingEntityType.MONSTRALORP,
            LivingEntityType.MECHINGTON_BROOD,
            LivingEntityType.BUFFMECHINGTON_MK2,
            LivingEntityType.DEAD_HAHN,
            LivingEntityType.MECHINGTON_EGG,
            LivingEntityType.XENOID,
            LivingEntityType.POD_FRUIT
        };

        /// <summary>
        /// Centre of _itemDisplayBounds using integer halves: (484 + 68, 56 + 72), which is (552,
        /// 128).
        /// </summary>
        private Vector2 _itemDisplayCenter = new Vector2((float)(Bestiary._itemDisplayBounds.X + Bestiary._itemDisplayBounds.Width / 2), (float)(Bestiary._itemDisplayBounds.Y + Bestiary._itemDisplayBounds.Height / 2));

        private Texture2D _UITexture;

        /// <summary>
        /// True while the search box has focus. Update sets it from clicks and the scroll wheel,
        /// and Draw shows the caret only while it is set.
        /// </summary>
        public bool SearchHasFocus;

        private Rectangle _blockBounds;

        /// <summary>
        /// Text pane for creature and structure descriptions, shown whenever datapads are not
        /// active.
        /// </summary>
        public TextBox _detailsTextBox;

        /// <summary>
        /// Text pane for datapad text, shown and updated only while datapads are active.
        /// </summary>
        public TextBox _datapadTextBox;

        /// <summary>
        /// Creature whose picture and details are shown. Only MousePressed sets it, when a creature
        /// line is picked; it is null until then.
        /// </summary>
        private LivingEntity _displayingCreature;

        /// <summary>
        /// Structure whose picture and description are shown; set by picking a structure line.
        /// </summary>
        private StaticPrefab _displayingStructure;

        /// <summary>
        /// Static scale and offset that, when their flags are set, replace the per-subject scale
        /// and offset for every picture drawn by any instance.
        /// </summary>
        public static float OverrideScale = 1f;

        public static bool DoOverrideScale = false;

        public static Vector2 OverrideOffset = new Vector2(0f, 0f);

        public static bool DoOverrideOffset = false;

        /// <summary>
        /// ID of the datapad being shown; -1 until one is picked.
        /// </summary>
        private int _displayingDatapadID = -1;

        /// <summary>
        /// Subject display area in window-local pixels, not shifted by _shittyOffset. It sets the
        /// scissor clip, the holo grid area and the picture centre.
        /// </summary>
        private Rectangle _creatureDisplayBounds = new Rectangle(372, 90, 287, 130);

        private Vector2 _creatureDisplayOffset = new Vector2(0f, 0f);

        /// <summary>
        /// One target reused for both creatures and structures; its contents are whatever
        /// DrawSubjectTexture last drew.
        /// </summary>
        private RenderTarget2D _creatureRenderTarget;

        private GraphicalButton _collapseAllButton;

        private GraphicalButton _expandAllButton;

        private Rectangle _buttonGlowBounds;

        private Rectangle _buttonSpecularBounds;

        private Rectangle _buttonHoverShineBounds;

        /// <summary>
        /// Category buttons in the order they were added, which sets their vertical slot in the
        /// column.
        /// </summary>
        private List<GraphicalButton> _categoryButtons = new List<GraphicalButton>();

        /// <summary>
        /// Six list boxes keyed by category name and search variant; category button names index
        /// into it.
        /// </summary>
        public Dictionary<string, CodexTextBox> _listBoxByCategoryDict = new Dictionary<string, CodexTextBox>();

        private Rectangle _buttonAdditiveSelectedOverlay;

        private Rectangle _buttonAdditiveHoverOverlay;

        /// <summary>
        /// Grid drawn behind the subject picture, clipped to the display area.
        /// </summary>
        private HoloGridSquare _displayHoloGrid;

        private Texture2D _datapadGUMPTexture;

        /// <summary>
        /// Structure types already recorded; AddStructure checks it so each type is added once.
        /// </summary>
        private List<StaticPrefabType> _scannedPrefabTypes = new List<StaticPrefabType>();

        /// <summary>
        /// Datapad text IDs already recorded; both AddDatapad overloads check it.
        /// </summary>
        private List<int> _downloadedDatapadIDs = new List<int>();

        /// <summary>
        /// Name of the active list box, read by the IsDrawing checks.
        /// </summary>
        private string _activeBoxName;

        /// <summary>
        /// Upper limit on how many search results one ContinueFiltering call moves into a search
        /// box.
        /// </summary>
        private int MAX_ADD_ENTITIES_PER_FRAME = 20;

        /// <summary>
        /// Creature search matches not yet added; Update drains it in batches.
        /// </summary>
        private List<LivingEntity> _queuedAddCreatures = new List<LivingEntity>();

        private List<StaticPrefab> _queuedAddStructures = new List<StaticPrefab>();

        private List<DatapadTextData> _queuedAddDatapads = new List<DatapadTextData>();

        /// <summary>
        /// Top-left of the category button column and of the glow sprite drawn behind it.
        /// </summary>
        private Vector2 _shineOffset = new Vector2(17f, 54f);

        /// <summary>
        /// Creature types that AddAllCreatures skips.
        /// </summary>
        private List<LivingEntityType> _excludeCodexCreatureTypes = new List<LivingEntityType>
        {
            LivingEntityType.GREYGUY,
            LivingEntityType.JUNGLEPALM
        };

        /// <summary>
        /// Structure types that AddAllStructures skips.
        /// </summary>
        private List<StaticPrefabType> _excludeCodexStructureTypes = new List<StaticPrefabType>
        {
            StaticPrefabType.XENOID_CARRIER_FUEL_STALK_0,
            StaticPrefabType.XENOID_CARRIER_FUEL_STALK_1,
            StaticPrefabType.XENOID_CARRIER_FUEL_STALK_2,
            StaticPrefabType.XENOID_CARRIER_FUEL_STALK_3,
            StaticPrefabType.XENOID_CARRIER_FUEL_STALK_4
        };

        /// <summary>
        /// Search box in window-local pixels, not shifted by _shittyOffset. It is used both for the
        /// focus hit test in Update and for drawing the box and its text.
        /// </summary>
        private static Rectangle _searchBoxLocalRect = new Rectangle(71, 53, 295, 32);
    }
}
