/*
 * Runs a station computer screen that sorts the player's research entries into four category tabs,
 * each with a scrolling row of item icons, a name with an info button, a progress bar and a
 * research button. Update first merges any new research entries from the player into the
 * categories, then updates every button and lays out the tab row and the icon row. Draw renders
 * all of it and also places the info button, the item arrows and the research button.
 * ButtonPressed changes the selected tab or item, opens the info window or closes it. Values cross
 * between the passes: icon Scale is set in Draw and read by the next layout, and the button
 * positions set in Draw are the ones Update sees on the following frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
    /// <summary>
    /// Every button is created with this screen as its owner, and ButtonPressed compares the
    /// pressed button against these fields to decide what to do.
    /// </summary>
    class CS_ResearchScreen : ComputerScreen
    {
        /// <summary>
        /// Source rectangles in the screen's texture for the research button's states.
        /// </summary>
        Rectangle _researchButtonActiveBounds;
        Rectangle _researchButtonActiveDepressedBounds;
        Rectangle _researchButtonInactiveBounds;
        Rectangle _researchButtonInactiveDepressedBounds;
        Rectangle _craftMeleeButtonBounds;
        Rectangle _craftRangedButtonBounds;
        Rectangle _craftArmorButtonBounds;
        Rectangle _craftGadgetButtonBounds;
        Rectangle _infoButtonBounds;
        Rectangle _infoButtonHover;
        Rectangle _infoButtonPress;
        /// <summary>
        /// List order is both the left-to-right display order and the index space of
        /// _selectedCategoryIndex; the constructor fills it Melee, Ranged, Armor, Gadget.
        /// </summary>
        List<CS_ResearchCategory> _categories;
        /// <summary>
        /// Stays within 0..Count-1, because the arrows wrap and the tab buttons set it from a found
        /// position.
        /// </summary>
        int _selectedCategoryIndex;
        CS_Button _categoryLeftButton;
        CS_Button _categoryRightButton;

        CS_Button _itemLeftButton;
        CS_Button _itemRightButton;
        CS_Button _infoButton;
        Rectangle _expBarOutlineBounds;
        Rectangle _expBarEndBounds;
        Rectangle _expBarMiddleBounds;
        CS_Button _researchButton;
        /// <summary>
        /// Set when the item selection wraps around, so the next layout pass snaps icons to their
        /// targets instead of sliding them across the whole row.
        /// </summary>
        bool _resetItemPositions;

        /// <summary>
        /// These are the same four objects held in _categories, kept as fields so Update can route
        /// research entries by their category string.
        /// </summary>
        CS_ResearchCategory _meleeCategory;
        CS_ResearchCategory _rangedCategory;
        CS_ResearchCategory _armorCategory;
        CS_ResearchCategory _gadgetCategory;
        public CS_ResearchScreen(int x, int y) : base("Research", x, y)
        {
            _researchButtonActiveBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("research_button_active");
            _researchButtonActiveDepressedBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("research_button_active_depressed");
            _researchButtonInactiveBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("research_button_inactive");
            _researchButtonInactiveDepressedBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("research_button_inactive_depressed");
            // Normal and hover share one rectangle, so the research button shows no hover change;
            // only a press swaps in the depressed image.
            _researchButton = new CS_Button(this, _researchButtonActiveBounds, _researchButtonActiveBounds, _researchButtonActiveDepressedBounds);
            _craftMeleeButtonBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("crafting_menu_buttonMelee");
            _craftRangedButtonBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("crafting_menu_buttonRanged");
            _craftArmorButtonBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("crafting_menu_buttonArmor");
            _craftGadgetButtonBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("crafting_menu_buttonGadgets");

            _categories = new List<CS_ResearchCategory>();

            // Tab buttons use one rectangle for all three states, so hovering or pressing a tab
            // shows no visual change.
            CS_Button meleeButton = new CS_Button(this, _craftMeleeButtonBounds, _craftMeleeButtonBounds, _craftMeleeButtonBounds);
            _meleeCategory = new CS_ResearchCategory("Melee", meleeButton);
            _categories.Add(_meleeCategory);

            CS_Button rangedButton = new CS_Button(this, _craftRangedButtonBounds, _craftRangedButtonBounds, _craftRangedButtonBounds);
            _rangedCategory = new CS_ResearchCategory("Ranged", rangedButton);
            _categories.Add(_rangedCategory);

            CS_Button armorButton = new CS_Button(this, _craftArmorButtonBounds, _craftArmorButtonBounds, _craftArmorButtonBounds);
            _armorCategory = new CS_ResearchCategory("Armor", armorButton);
            _categories.Add(_armorCategory);

            CS_Button gadgetButton = new CS_Button(this, _craftGadgetButtonBounds, _craftGadgetButtonBounds, _craftGadgetButtonBounds);
            _gadgetCategory = new CS_ResearchCategory("Gadget", gadgetButton);
            _categories.Add(_gadgetCategory);

            // Category arrows and item arrows share the arrow rectangles but are separate objects,
            // which is what lets ButtonPressed tell them apart.
            _categoryLeftButton = new CS_Button(this, _arrowLeftBounds, _arrowLeftHoverBounds, _arrowLeftPressBounds);
            _categoryRightButton = new CS_Button(this, _arrowRightBounds, _arrowRightHoverBounds, _arrowRightPressBounds);

            _itemLeftButton = new CS_Button(this, _arrowLeftBounds, _arrowLeftHoverBounds, _arrowLeftPressBounds);
            _itemRightButton = new CS_Button(this, _arrowRightBounds, _arrowRightHoverBounds, _arrowRightPressBounds);

            _infoButtonBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("analyze_button");
            _infoButtonHover = ContentHandler.GetPioneerStationPrefabTextureBounds("analyze_button_hover");
            _infoButtonPress = ContentHandler.GetPioneerStationPrefabTextureBounds("analyze_button_press");
            _infoButton = new CS_Button(this, _infoButtonBounds, _infoButtonHover, _infoButtonPress);

            _expBarOutlineBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("expBarOutline");
            _expBarEndBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("healthBarEnd");
            _expBarMiddleBounds = ContentHandler.GetPioneerStationPrefabTextureBounds("healthBarMiddle");
            // Narrows the middle piece to a single pixel column, one pixel in from its left edge;
            // Draw stretches that column horizontally to the fill width.
            _expBarMiddleBounds.X++;
            _expBarMiddleBounds.Width = 1;
        }
        public override void Update(GameTime gameTime, Map map, bool inputEnabled)
        {
            base.Update(gameTime, map, inputEnabled);

            // The flag is cleared before merging, so the merge runs once per change rather than
            // every frame; ResearchProgress.SetMatchedItem is one place that sets it.
            if (SpaceGame._playerEntity.ResearchChanged)
            {
                SpaceGame._playerEntity.ResearchChanged = false;

                foreach (KeyValuePair<string, ResearchProgress> kvp in SpaceGame._playerEntity.GetResearchProgress())
                {
                    // Routing uses ResearchData.Category, not the tab names passed to the
                    // constructor; the search below expects one of these cases to have matched.
                    string category = kvp.Value._researchData.Category;
                    CS_ResearchCategory researchCategory = null;
                    switch (category)
                    {
                        case "Melee":
                            researchCategory = _meleeCategory;
                            break;

                        case "Ranged":
                            researchCategory = _rangedCategory;
                            break;

                        case "Armor":
                            researchCategory = _armorCategory;
                            break;

                        case "Gadgets":
                            researchCategory = _gadgetCategory;
                            break;
                    }

                    // Entries are compared by research key, so one added in an earlier merge is
                    // skipped and each key appears at most once in a category.
                    bool found = false;
                    foreach (ResearchProgress rp in researchCategory.AllResearchProgress)
                    {
                        if (rp._researchData._key == kvp.Value._researchData._key)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        researchCategory.AddResearchProgress(kvp.Value);
                    }
                }
            }

            // While an info window is open it takes this frame's input and every other control
            // gets inputEnabled false, so clicks do not reach buttons behind the window.
            if (_infoWindow != null)
            {
                _infoWindow.Update(gameTime, map, inputEnabled);
                inputEnabled = false;
            }

            _categoryLeftButton.Update(gameTime, map, inputEnabled);
            _categoryRightButton.Update(gameTime, map, inputEnabled);

            _itemLeftButton.Update(gameTime, map, inputEnabled);
            _itemRightButton.Update(gameTime, map, inputEnabled);

            _researchButton.Update(gameTime, map, inputEnabled);

            _infoButton.Update(gameTime, map, inputEnabled);

            foreach (CS_ResearchCategory category in _categories)
            {
                category.Button.Update(gameTime, map, inputEnabled);
            }

            // Layout is recomputed every frame from the current selection; only the icons'
            // animated X carries over between frames.
            HandleCategoryButtons();

            HandleDisplayItems(gameTime);
        }

        /// <summary>
        /// Puts the tabs in one row under the title, centering the selected tab and chaining the
        /// others outward with _buffer gaps. Example with X 100, Width 400, tab width 40 and
        /// _buffer 8: the selected DestX is 100 + 200 - 20 = 280, the tab before it gets 280 - 8 -
        /// 40 = 232 and the tab after it 280 + 40 + 8 = 328. Tabs receive DestX, while the arrows
        /// receive X directly, three buffers in from each edge.
        /// </summary>
        void HandleCategoryButtons()
        {
            int cumulativeHeight = Y + TitleBounds.Height + _buffer;

            CS_Button selectedButton = _categories[_selectedCategoryIndex].Button;
            selectedButton.DestX = X + Width / 2 - selectedButton.Width / 2;
            selectedButton.Y = cumulativeHeight;

            CS_Button previousButton = selectedButton;
            for (int i = _selectedCategoryIndex - 1; i >= 0; --i)
            {
                CS_Button button = _categories[i].Button;
                button.DestX = previousButton.DestX - _buffer - button.Width;
                button.Y = cumulativeHeight;

                previousButton = button;
            }

            _categoryLeftButton.X = X + _buffer * 3;
            _categoryLeftButton.Y = cumulativeHeight;

            previousButton = selectedButton;
            for (int i = _selectedCategoryIndex + 1; i < _categories.Count; ++i)
            {
                CS_Button button = _categories[i].Button;
                button.DestX = previousButton.DestX + previousButton.Width + _buffer;
                button.Y = cumulativeHeight;

                previousButton = button;
            }

            // The offset subtracts the left arrow's width, so the two arrows mirror each other
            // only when both have the same width.
            _categoryRightButton.X = X + Width - _buffer * 3 - _categoryLeftButton.Width;
            _categoryRightButton.Y = cumulativeHeight;
        }

        /// <summary>
        /// Lays out the selected category's icons in a row below the tabs and moves each icon's
        /// drawn X toward its target. Targets go into LocalX and are chained like the tabs: the
        /// selected icon centered, its neighbors placed outward by their scaled widths plus
        /// _buffer. Scale is assigned in Draw, so the spacing here uses the scale from the last
        /// Draw.
        /// </summary>
        void HandleDisplayItems(GameTime gameTime)
        {
            CS_ResearchCategory category = _categories[_selectedCategoryIndex];
            // Must give the same row top as the matching line in Draw, which stacks the name, bar
            // and research button under the icons from it.
            int cumulativeHeight = Y + TitleBounds.Height + _buffer + category.Button.Height + _buffer * 2;

            List<ResearchProgress> items = category.AllResearchProgress;
            if (items.Count == 0)
            {
                return;
            }
            // Pulls a selection past the end back to the last entry; the empty case has already
            // returned, so the result is never negative.
            if (items.Count <= category.SelectedIndex)
            {
                category.SelectedIndex = items.Count - 1;
            }

            InventoryItem selectedItem = items[category.SelectedIndex]._item;
            selectedItem.LocalX = X + Width / 2 - (int)(selectedItem.Width * selectedItem.Scale) / 2;
            selectedItem.Y = cumulativeHeight + 32 - (int)(selectedItem.Height * selectedItem.Scale) / 2;

            InventoryItem previousItem = selectedItem;
            for (int i = category.SelectedIndex - 1; i >= 0; --i)
            {
                InventoryItem item = items[i]._item;
                item.LocalX = previousItem.LocalX - _buffer - (int)(item.Width * item.Scale);
                item.Y = cumulativeHeight + 32 - (int)(item.Height * item.Scale) / 2;

                previousItem = item;
            }
            previousItem = selectedItem;
            for (int i = category.SelectedIndex + 1; i < items.Count; ++i)
            {
                InventoryItem item = items[i]._item;
                item.LocalX = previousItem.LocalX + (int)(previousItem.Width * previousItem.Scale) + _buffer;
                item.Y = cumulativeHeight + 32 - (int)(item.Height * item.Scale) / 2;

                previousItem = item;
            }

            // The flag is read once and cleared, so snapping lasts for exactly one pass.
            bool forceX = false;
            if (_resetItemPositions)
            {
                _resetItemPositions = false;
                forceX = true;
            }

            foreach (ResearchProgress researchProgress in items)
            {
                InventoryItem item = researchProgress._item;
                // A LocalX of 0 counts as no target yet and an X of 0 as never placed; a
                // never-placed icon jumps straight to its target instead of sliding in from 0.
                if (item.LocalX != 0)
                {
                    if (item.X == 0)
                    {
                        item.X = item.LocalX;
                    }
                    else
                    {
                        if (forceX)
                        {
                            _resetItemPositions = false;
                            item.X = item.LocalX;
                        }
                        else
                        {
                            // Moves at 160 pixels per second of game time: at 60 frames per second
                            // ElapsedGameTime is about 16.7 ms, so move is about 2.67 pixels. When
                            // the remaining gap is within one step the icon snaps to the target,
                            // which keeps it from overshooting and oscillating.
                            float move = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 160.0f;
                            if (Math.Abs(item.LocalX - item.X) <= move)
                            {
                                item.X = item.LocalX;
                            }
                            else
                            {
                                if (item.LocalX < item.X)
                                {
                                    item.X = item.X - move;
                                }
                                else if (item.LocalX > item.X)
                                {
                                    item.X = item.X + move;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws only when the screen's rectangle overlaps the camera's view. The previous scissor
        /// rectangle is saved and put back at the end, so drawing after this screen is not limited
        /// to its bounds.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            Rectangle bounds = new Rectangle(X, Y, Width, Height);
            Rectangle intersection = SpaceGame.GetCamera().GetScreenIntersection(bounds);
            if (intersection.Width > 0 && intersection.Height > 0)
            {
                Rectangle scissor = spriteBatch.GraphicsDevice.ScissorRectangle;
                spriteBatch.GraphicsDevice.ScissorRectangle = bounds;

                Graphics.DrawString(spriteBatch, Title, new Vector2(_titleBounds.X, _titleBounds.Y),
                DrawStringParams.Create(
                    false,
                    Color.White,
                    ContentHandler.SpriteFontLarge, ""));

                CS_ResearchCategory category = _categories[_selectedCategoryIndex];
                int cumulativeHeight = Y + TitleBounds.Height + _buffer + category.Button.Height + _buffer * 2;

                int count = _categories.Count;
                for (int i = 0; i < count; ++i)
                {
                    category = _categories[i];
                    category.Button.Draw(_texture, spriteBatch);

                    if (i == _selectedCategoryIndex)
                    {
                        // Only the selected category's icons are drawn, although every tab button
                        // is.
                        foreach (ResearchProgress researchProgress in category.AllResearchProgress)
                        {
                            InventoryItem item = researchProgress._item;
                            // Fits each icon into a 64 by 64 box without enlarging it, keeping its
                            // aspect ratio by taking the smaller shrink factor. A 128 by 96 icon
                            // gives xScale 0.5 and yScale about 0.667, so scale 0.5 draws it at 64
                            // by 48; a 32 by 32 icon stays at 1.
                            float xScale = 1;
                            float yScale = 1;
                            float scale = 1;
                            if (item.Width > 64)
                            {
                                xScale = 64f / ((float)item.Width);
                            }
                            if (item.Height > 64)
                            {
                                yScale = 64f / ((float)item.Height);
                            }
                            scale = xScale;
                            if (yScale < xScale)
                            {
                                scale = yScale;
                            }
                            item.Scale = scale;
                            // Converts the top-left X and Y used by the layout into the icon's
                            // center point, adding half of the scaled size.
                            item.DrawScreenCentered(spriteBatch, item.X + item.Width / 2 * item.Scale, item.Y + item.Height / 2 * item.Scale, scale, 1, 0);
                        }
                    }
                }

                _categoryLeftButton.Draw(_texture, spriteBatch);
                _categoryRightButton.Draw(_texture, spriteBatch);

                // Item arrows are drawn only when there is more than one entry to scroll through.
                if (_categories[_selectedCategoryIndex].AllResearchProgress.Count > 1)
                {
                    _itemLeftButton.Draw(_texture, spriteBatch);
                    _itemRightButton.Draw(_texture, spriteBatch);
                }

                CS_ResearchCategory selectedCategory = _categories[_selectedCategoryIndex];
                // Highlight boxes pad their target by 4 pixels on every side, so a 40 by 20 tab
                // gets a 48 by 28 box that starts 4 pixels up and to the left.
                Rectangle catButtonDestRect = new Rectangle((int)(selectedCategory.Button.X - 4), (int)(selectedCategory.Button.Y - 4), selectedCategory.Button.Width + 8, selectedCategory.Button.Height + 8);
                DrawSelectedBox(spriteBatch, catButtonDestRect.X, catButtonDestRect.Y, catButtonDestRect.Width, catButtonDestRect.Height);

                if (selectedCategory.AllResearchProgress.Count > 0)
                {
                    // Relies on HandleDisplayItems having clamped SelectedIndex into range during
                    // Update.
                    InventoryItem itemToCraft = selectedCategory.AllResearchProgress[selectedCategory.SelectedIndex]._item;
                    Rectangle itemDestRect = new Rectangle((int)(itemToCraft.X - 4), (int)(itemToCraft.Y - 4), (int)(itemToCraft.Width * itemToCraft.Scale) + 8, (int)(itemToCraft.Height * itemToCraft.Scale) + 8);
                    DrawSelectedBox(spriteBatch, itemDestRect.X, itemDestRect.Y, itemDestRect.Width, itemDestRect.Height);

                    Vector2 itemNameSize = ContentHandler.SpriteFontLarge.MeasureString(itemToCraft.Name);
                    // The name line sits below the 64-pixel icon row plus one buffer. Adding half
                    // the text height makes this value the text's vertical middle, and the buttons
                    // below subtract that half again to line up with the text's top.
                    int itemHeightExtra = cumulativeHeight + 64 + _buffer + (int)(itemNameSize.Y / 2);

                    Graphics.DrawString(spriteBatch, itemToCraft.Name, new Vector2(X + Width / 2, itemHeightExtra),
                    DrawStringParams.Create(
                        true,
                        Color.White,
                        ContentHandler.SpriteFontLarge, ""));

                    // The info button follows the right end of the centered name, so it moves with
                    // the name's width.
                    _infoButton.X = X + Width / 2 + itemNameSize.X / 2 + _buffer;
                    _infoButton.Y = itemHeightExtra - itemNameSize.Y / 2;

                    _infoButton.Draw(_texture, spriteBatch);

                    // The item arrows sit a fixed 130 pixels either side of center, the right one
                    // shifted further by the info button's width and a buffer.
                    _itemLeftButton.X = X + Width / 2 - 130 - _buffer - _itemLeftButton.Width;
                    _itemLeftButton.Y = itemHeightExtra - itemNameSize.Y / 2 - _buffer;
                    _itemRightButton.X = X + Width / 2 + 130 + _buffer + _infoButton.Width + _buffer;
                    _itemRightButton.Y = itemHeightExtra - itemNameSize.Y / 2 - _buffer;

                    // Centered under the name, one buffer below the bottom of the text.
                    Vector2 barPosition = new Vector2(X + Width / 2 - _expBarOutlineBounds.Width / 2, itemHeightExtra + itemNameSize.Y / 2 + _buffer);
                    spriteBatch.Draw(_texture, barPosition, _expBarOutlineBounds, Color.White);

                    // The bar is built from a flipped end cap on the left, the one-pixel middle
                    // column stretched to fillWidth, and an unflipped cap on the right.
                    float healthPercent = 1;
                    spriteBatch.Draw(_texture, barPosition,
                        _expBarEndBounds, Color.White, 0f, Vector2.Zero, Vector2.One,
                        SpriteEffects.FlipHorizontally, // Horizontal flip
                        0f);

                    // With healthPercent 1 the fill spans the outline minus both caps: a 200-pixel
                    // outline with 4-pixel caps gives fillWidth 192, and the right cap starts at
                    // 196. If the fill would be zero or negative, only the right cap is drawn,
                    // directly after the left one.
                    int fillWidth = (int)(_expBarOutlineBounds.Width * healthPercent) - _expBarEndBounds.Width * 2;
                    if (fillWidth > 0)
                    {
                        spriteBatch.Draw(_texture, barPosition + new Vector2(_expBarEndBounds.Width, 0),
                            _expBarMiddleBounds, Color.White, 0f, Vector2.Zero, new Vector2(fillWidth, 1),
                            SpriteEffects.None,
                            0f);

                        spriteBatch.Draw(_texture, barPosition + new Vector2(_expBarEndBounds.Width + fillWidth, 0),
                            _expBarEndBounds, Color.White, 0f, Vector2.Zero, Vector2.One,
                            SpriteEffects.None,
                            0f);
                    }
                    else
                    {
                        spriteBatch.Draw(_texture, barPosition + new Vector2(_expBarEndBounds.Width, 0),
                            _expBarEndBounds, Color.White, 0f, Vector2.Zero, Vector2.One,
                            SpriteEffects.None,
                            0f);
                    }

                    string text = "Progress: 50 / 100 Cycles";
                    Vector2 textSize = ContentHandler.SpriteFontLarge.MeasureString(text);

                    // Centers the text on the bar by offsetting half the bar's size minus half the
                    // text's size.
                    Graphics.DrawString(spriteBatch, text, barPosition + new Vector2(_expBarOutlineBounds.Width / 2 - textSize.X / 2,
                        _expBarOutlineBounds.Height / 2 - textSize.Y / 2),
                        DrawStringParams.Create(
                            false,
                            Color.White,
                            ContentHandler.SpriteFontLarge, ""));

                    // Centered one buffer below the bar, so it moves down when the name's font
                    // height changes.
                    _researchButton.X = X + Width / 2 - _researchButton.Width / 2;
                    _researchButton.Y = barPosition.Y + _expBarOutlineBounds.Height + _buffer;
                    _researchButton.Draw(_texture, spriteBatch);
                }

                // The info window is drawn last, still inside this screen's scissor rectangle, so
                // it covers everything else on the screen.
                DrawInfoWindow(spriteBatch);
                spriteBatch.GraphicsDevice.ScissorRectangle = scissor;
            }
        }
        /// <summary>
        /// Tab buttons are checked first and return on a match; after that at most one branch acts
        /// on a press, and the info window's close button is tested only when no screen control
        /// matched.
        /// </summary>
        public override void ButtonPressed(CS_Button button)
        {
            int count = _categories.Count;
            for (int i = 0; i < count; ++i)
            {
                if (_categories[i].Button == button)
                {
                    _selectedCategoryIndex = i;
                    return;
                }
            }

            if (button == _categoryLeftButton)
            {
                // Arrows wrap: with four tabs, left from 0 goes to 3 and right from 3 goes to 0.
                --_selectedCategoryIndex;
                if (_selectedCategoryIndex < 0)
                {
                    _selectedCategoryIndex = _categories.Count - 1;
                }
            }
            else if (button == _categoryRightButton)
            {
                ++_selectedCategoryIndex;
                if (_selectedCategoryIndex > _categories.Count - 1)
                {
                    _selectedCategoryIndex = 0;
                }
            }
            else if (button == _itemLeftButton)
            {
                CS_ResearchCategory category = _categories[_selectedCategoryIndex];
                // Wrapping from the first entry to the last sets _resetItemPositions so the icons
                // snap rather than slide the whole row; Math.Max keeps the index at 0 in an empty
                // category.
                --category.SelectedIndex;
                if (category.SelectedIndex < 0)
                {
                    category.SelectedIndex = Math.Max(0, category.AllResearchProgress.Count - 1);
                    _resetItemPositions = true;
                }
            }
            else if (button == _itemRightButton)
            {
                CS_ResearchCategory category = _categories[_selectedCategoryIndex];
                ++category.SelectedIndex;
                // In an empty category the index goes from 0 to 1 and wraps straight back to 0.
                if (category.SelectedIndex >= category.AllResearchProgress.Count)
                {
                    _resetItemPositions = true;
                    category.SelectedIndex = 0;
                }
            }
            else if (button == _infoButton)
            {
                CS_ResearchCategory category = _categories[_selectedCategoryIndex];
                // Opens a window with the selected item's description, and only when the category
                // has entries.
                if (category.AllResearchProgress.Count > 0)
                {
                    InventoryItem researchItem = category.AllResearchProgress[category.SelectedIndex]._item;

                    AddInfoWindow(new CS_InfoWindow(this, researchItem.Description));
                }
            }
            else if (_infoWindow != null)
            {
                if (_infoWindow._closeButton == button)
                {
                    // Clearing the field closes the window; Update stops handing it input once it
                    // is null.
                    _infoWindow = null;
                }
            }
        }
    }
}
