/*
 * Shows recipes as lines grouped under category header lines in _chatLines, sorted inside each
 * group by priority, name or reverse name. _categoryIndexes holds, in parallel with _categories,
 * the line index of each header and is rebuilt by DetermineValues after each change. AddRecipe
 * uses those indexes to find a group's span and insert a line; the expand, collapse and toggle
 * methods walk from a header to the next header setting Hidden. SetSortMode rebuilds the list,
 * carrying over which groups were open.
 */
using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Crafting;
using SignsOfLife.UI.Gumps;


namespace SignsOfLife.UI
{
    class RecipeBox : TextBox
    {
        /// <summary>
        /// Values of _sortMode; for any other value AddRecipe finds no earlier slot, so lines go to
        /// the end of their group.
        /// </summary>
        private const int SortPriority = 0;
        private const int SortAlpha = 1;
        private const int SortReverse = 2;

        /// <summary>
        /// After SetSortMode, _categories is one of the two lists below itself, not a copy.
        /// </summary>
        private List<string> _categories = new();
        private List<string> _autoSortCategories = new();
        private List<string> _alphaSortCategories = new();
        private List<int> _categoryIndexes = new();
        public List<Recipe> _recipes = new();
        public int _sortMode;

        public RecipeBox(Rectangle textBounds, Rectangle scrollUpButtonBounds,
            Rectangle scrollDownButtonBounds, Rectangle scrollBarBounds, Rectangle scrollBounds, bool big) :
            base(textBounds, scrollUpButtonBounds, scrollDownButtonBounds, scrollBarBounds, scrollBounds, big)
        {
            foreach (var category in CraftingWindow.AllCategories)
            {
                AddCategory(category);
            }

            // The auto list keeps the order from AllCategories; the alpha list is the same names
            // sorted.
            _autoSortCategories.AddRange(_categories);
            _alphaSortCategories.AddRange(_categories);
            _alphaSortCategories.Sort();

            foreach (string category in _categories)
            {
                AddChatLine(category, true);
            }
        }

        /// <summary>
        /// Resets to only the header lines, in the current category order, with no selection.
        /// </summary>
        public void Clear()
        {
            _chatLines.Clear();
            _recipes.Clear();

            SelectedChatLine = null;

            foreach (string category in _categories)
            {
                AddChatLine(category, true);
            }
        }

        /// <summary>
        /// Saves each header's Expanded state by name, swaps the category order, rebuilds headers,
        /// restores the states, then re-adds every recipe given. Restoring must come first because
        /// AddRecipe with expandWhenAdded false shows or hides each new line from its header's
        /// Expanded value.
        /// </summary>
        public void SetSortMode(int sortMode, List<Recipe> recipes)
        {
            _sortMode = sortMode;
            var oldCategories = new List<string>();
            var openCategories = new List<bool>();
            foreach (int index in _categoryIndexes)
            {
                ChatLine line = _chatLines[index];
                oldCategories.Add(line.ChatString);
                openCategories.Add(line.Expanded);
            }
            if (sortMode == SortAlpha)
            {
                _categories = _alphaSortCategories;
            }
            else
            {
                _categories = _autoSortCategories;
            }
            _chatLines.Clear();
            DetermineValues();
            SelectedChatLine = null;
            int max = _categories.Count;
            for (var i = 0; i < max; i++)
            {
                string category = _categories[i];
                AddChatLine(category, true);
            }

            // Matching is by header text, so a saved state applies to the first line with that
            // text.
            int max2 = oldCategories.Count;
            for (var i = 0; i < max2; i++)
            {
                string old = oldCategories[i];
                foreach (var chatLine in _chatLines)
                {
                    if (chatLine.ChatString == old)
                    {
                        chatLine.Expanded = openCategories[i];
                        break;
                    }
                }
            }

            _recipes.Clear();
            foreach (Recipe recipe in recipes)
            {
                AddRecipe(recipe, false);
            }
        }

        /// <summary>
        /// Places the recipe line inside its category's span, from the header to the next header or
        /// to the list end for the last category. A recipe with an unknown category is appended at
        /// the end. Scroll state returns to the top and DetermineValues refreshes header indexes
        /// shifted by the insert.
        /// </summary>
        public void AddRecipe(Recipe recipe, bool expandWhenAdded)
        {
            _recipes.Add(recipe);
            var chatLine = new ChatLine(ContentHandler.SpriteFont, recipe.Name, _textBounds.Width - _buffer);
            chatLine._priority = recipe.Priority;
            chatLine._recipe = recipe;

            if (_categories.Contains(recipe.Category))
            {
                int categoryIndex = _categories.IndexOf(recipe.Category);
                int categoryLineIndex = _categoryIndexes[categoryIndex];
                ChatLine categoryLine = _chatLines[categoryLineIndex];
                if (expandWhenAdded)
                {
                    categoryLine.Expanded = true;
                }

                int nextCategoryLineIndex = categoryLineIndex + 1;

                if (_categoryIndexes.Count > categoryIndex + 1)
                {
                    nextCategoryLineIndex = _categoryIndexes[categoryIndex + 1];
                }
                else
                {
                    nextCategoryLineIndex = _chatLines.Count;
                }
                // Default is the end of the group when the scan finds no place. Priority and alpha
                // modes insert before the first line ranked above the new one, so equal values go
                // after existing ones; reverse inserts before the first name that sorts lower.
                // Example in priority mode: priorities 1, 3, 5 and a new 3 give the index of the
                // 5.
                int index = nextCategoryLineIndex;

                //Determine proper index according to the sort mode
                for (int i = categoryLineIndex + 1; i < nextCategoryLineIndex; i++)
                {
                    if (_sortMode == SortPriority)
                    {
                        if (recipe.Priority >= _chatLines[i]._priority) { continue; }
                        index = i;
                        break;
                    }
                    else if (_sortMode == SortAlpha)
                    {
                        if (string.Compare(recipe.Name, _chatLines[i].ChatString) >= 0)
                        {
                            continue;
                        }
                        index = i;
                        break;
                    }
                    else if (_sortMode == SortReverse)
                    {
                        if (string.Compare(recipe.Name, _chatLines[i].ChatString) > 0)
                        {
                            index = i;
                            break;
                        }
                    }
                }

                // Runs before the insert, so it unhides only the group's existing lines.
                if (expandWhenAdded)
                {
                    for (int i = categoryLineIndex + 1; i < nextCategoryLineIndex; i++)
                    {
                        _chatLines[i].Hidden = false;
                    }
                }

                _chatLines.Insert(index, chatLine);
                // Without expandWhenAdded the new line follows the header's current Expanded
                // state.
                if (!expandWhenAdded)
                {
                    if (categoryLine.Expanded)
                    {
                        _chatLines[index].Hidden = false;
                    }
                    else
                    {
                        _chatLines[index].Hidden = true;
                    }
                }
            }
            else
            {
                _chatLines.Add(chatLine);
            }


            _curTopPosY = 0;
            _startTextTopPosY = 0;
            _totalTextHeight = 0;
            DetermineValues();
        }

        /// <summary>
        /// Removes every copy of the recipe from _recipes and every line pointing at it; walking
        /// backward keeps RemoveAt from skipping the line after a removed one.
        /// </summary>
        public void RemoveRecipe(Recipe recipe)
        {
            while (_recipes.Contains(recipe))
            {
                _recipes.Remove(recipe);
            }

            for (int i = _chatLines.Count - 1; i >= 0; i--)
            {
                if (_chatLines[i]._recipe == recipe)
                {
                    _chatLines.RemoveAt(i);
                }
            }

            _curTopPosY = 0;
            _startTextTopPosY = 0;
            _totalTextHeight = 0;
            DetermineValues();
        }

        /// <summary>
        /// Header indexes start as 0 and are filled in by DetermineValues once header lines exist.
        /// </summary>
        private void AddCategory(string categoryName)
        {
            _categories.Add(categoryName);

            _categoryIndexes.Add(0);

            DetermineValues();
        }

        /// <summary>
        /// Sets every header Expanded and unhides each line up to the next header line; the
        /// Expanded check in the loop is always true here.
        /// </summary>
        public void ExpandAllCategories()
        {
            foreach (string category in _categories)
            {
                int index = _categories.IndexOf(category);

                int categoryIndex = _categoryIndexes[index];
                int max = _chatLines.Count;

                ChatLine categoryLine = _chatLines[categoryIndex];
                categoryLine.Expanded = true;

                for (int i = categoryIndex + 1; i < max; i++)
                {
                    ChatLine chat = _chatLines[i];
                    if (chat.IsCategory)
                    {
                        break;
                    }
                    if(categoryLine.Expanded)
                    {
                        chat.Hidden = false;
                    }
                    else
                    {
                        chat.Hidden = true;
                    }
                }
            }
            DetermineValues();
        }

        /// <summary>
        /// Each header is cleared and every line up to the next header is hidden.
        /// </summary>
        public void CollapseAllCategories()
        {
            foreach (string category in _categories)
            {
                int index = _categories.IndexOf(category);

                int categoryIndex = _categoryIndexes[index];
                int max = _chatLines.Count;

                ChatLine categoryLine = _chatLines[categoryIndex];
                categoryLine.Expanded = false;

                for (int i = categoryIndex + 1; i < max; i++)
                {
                    ChatLine chat = _chatLines[i];
                    if (chat.IsCategory)
                    {
                        break;
                    }
                    if (categoryLine.Expanded)
                    {
                        chat.Hidden = false;
                    }
                    else
                    {
                        chat.Hidden = true;
                    }
                }
            }
            DetermineValues();
        }

        /// <summary>
        /// An unknown name does nothing. Otherwise it flips the header and sets each line up to the
        /// next header, or the list end, to the new state.
        /// </summary>
        public void ToggleCategory(string categoryName)
        {
            int index = _categories.IndexOf(categoryName);
            if (index < 0)
            {
                return;
            }

            int categoryIndex = _categoryIndexes[index];
            int max = _chatLines.Count;

            ChatLine categoryLine = _chatLines[categoryIndex];
            categoryLine.Expanded = !categoryLine.Expanded;

            for (int i = categoryIndex + 1; i < max; i++)
            {
                ChatLine chat = _chatLines[i];
                if (chat.IsCategory)
                {
                    break;
                }
                if (categoryLine.Expanded)
                {
                    chat.Hidden = false;
                }
                else
                {
                    chat.Hidden = true;
                }
            }

            DetermineValues();
        }

        /// <summary>
        /// Rebuilds _categoryIndexes by matching line text to category names, then stores on each
        /// header the count of lines before the next header, hiding headers whose count is 0 or
        /// less. Example: headers at 0 and 3 in five lines give sizes 2 and 1.
        /// </summary>
        public override void DetermineValues()
        {
            int chatLinesCount = _chatLines.Count;
            int categoriesCount = _categories.Count;

            for (int i = 0; i < chatLinesCount; i++)
            {
                for (int j = 0; j < categoriesCount; j++)
                {
                    if (_chatLines[i].ChatString == _categories[j])
                    {
                        _categoryIndexes[j] = i;
                    }
                }
            }

            for (int j = 0; j < categoriesCount; j++)
            {
                int categoryLineIndex = _categoryIndexes[j];

                // Skips categories whose stored index is past the list end, as happens while
                // _chatLines is empty.
                if (_chatLines.Count > categoryLineIndex)
                {
                    int catSize = 0;
                    // The last category counts every line after its header, including lines
                    // appended for unknown categories.
                    if (j == categoriesCount - 1)
                    {
                        catSize = chatLinesCount - categoryLineIndex - 1;
                        _chatLines[categoryLineIndex]._catSize = catSize;
                    }
                    else
                    {
                        // Relies on the headers lying in _chatLines in the same order as
                        // _categories.
                        catSize = _categoryIndexes[j + 1] - categoryLineIndex - 1;
                        _chatLines[categoryLineIndex]._catSize = catSize;
                    }

                    if (catSize <= 0)
                    {
                        _chatLines[categoryLineIndex].Hidden = true;
                    }
                    else
                    {
                        _chatLines[categoryLineIndex].Hidden = false;
                    }
                }
            }

            base.DetermineValues();
        }
    }
}
