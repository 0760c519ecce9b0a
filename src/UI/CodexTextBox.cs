/*
 * Keeps a codex list of collapsible category sections inside a scrolling text box. Each category
 * owns a header line in _chatLines, and its entries follow it, kept in sorted order by their text.
 * Entries for help data, creatures, structures and datapads are inserted into their category's
 * section, and each one carries the object it was built from. Creatures, structures and datapads
 * can also create a missing category. DetermineValues does the shared bookkeeping after every
 * change: it finds each header by matching its text to a category name, then works out section
 * sizes and header visibility. Sorting switches between insertion order and alphabetical order by
 * rebuilding the list.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI;
using SignsOfLife.UI.Gumps;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.XML;

namespace SignsOfLife.UI
{
    internal class CodexTextBox : TextBox
    {
        /// <summary>
        /// Category names in the order their sections are laid out. DetermineValues depends on this
        /// order matching the order of the header lines in _chatLines.
        /// </summary>
        private List<string> _categories = new List<string>();
        /// <summary>
        /// Category names in the order they were first added.
        /// </summary>
        private List<string> _autoSortCategories = new List<string>();
        /// <summary>
        /// The same names sorted with List.Sort; used when the sort mode is 1.
        /// </summary>
        private List<string> _alphaSortCategories = new List<string>();
        /// <summary>
        /// Parallel to _categories: the index in _chatLines of each category's header line, or a
        /// placeholder 0 until DetermineValues finds that header.
        /// </summary>
        private List<int> _categoryIndexes = new List<int>();
        /// <summary>
        /// 1 selects alphabetical order; any other value keeps insertion order.
        /// </summary>
        public int _sortMode;
        public CodexTextBox(Rectangle textBounds, Rectangle scrollUpButtonBounds, Rectangle scrollDownButtonBounds, Rectangle scrollBarBounds, Rectangle scrollBounds, bool big, List<string> categories) : base(textBounds, scrollUpButtonBounds, scrollDownButtonBounds, scrollBarBounds, scrollBounds, big)
        {
            foreach(string category in categories)
            {
                AddCategory(category);
            }

            // UNKNOWN is added after the supplied categories, so it comes last in insertion order
            // until more categories are added.
            AddCategory("UNKNOWN");

            _autoSortCategories.AddRange(_categories);
            _alphaSortCategories.AddRange(_categories);

            // Only the alphabetical copy is sorted; _categories keeps the supplied order until
            // SetSortMode swaps lists.
            _alphaSortCategories.Sort();

            // One header line per category; entries are inserted beneath these later.
            foreach(string category in _categories)
            {
                AddChatLine(category, true, false, null);
            }
        }

        /// <summary>
        /// Removes every entry and rebuilds only the header lines, in the current category order;
        /// the category lists themselves are kept.
        /// </summary>
        public void Clear()
        {
            _chatLines.Clear();
            SelectedChatLine = null;

            foreach (string category in _categories)
            {
                AddChatLine(category, true, false, null);
            }
        }

        /// <summary>
        /// Rebuilds the list in the chosen order. Expand states are read by header text before the
        /// lines are cleared, then reapplied by name afterwards. Only the given living entities are
        /// re-added.
        /// </summary>
        public void SetSortMode(int sortMode, List<LivingEntity> livingEntities)
        {
            _sortMode = sortMode;

            List<string> categories = new List<string>();
            List<bool> expandStates = new List<bool>();

            // Reads the headers through _categoryIndexes, so these indexes must be current, as
            // DetermineValues leaves them.
            foreach (int index in _categoryIndexes)
            {
                ChatLine chatLine = _chatLines[index];
                categories.Add(chatLine.ChatString);
                expandStates.Add(chatLine.Expanded);
            }

            // Categories added since the last switch exist only in the current list, so both
            // orders take them before the swap.
            foreach (string category in _categories)
            {
                if (!_autoSortCategories.Contains(category))
                {
                    _autoSortCategories.Add(category);
                }
                if (!_alphaSortCategories.Contains(category))
                {
                    _alphaSortCategories.Add(category);
                }
            }
            // Sorts again because the loop above may have appended names at the end.
            _alphaSortCategories.Sort();

            if (sortMode == 1)
            {
                // Assigns the list itself, not a copy: from here on, _categories and the chosen
                // sort list are one object, so later AddCategory calls append to it directly.
                _categories = _alphaSortCategories;
            }
            else
            {
                _categories = _autoSortCategories;
            }

            _chatLines.Clear();
            // With _chatLines empty, this finds no headers and sets no section sizes; it runs
            // before the headers are re-added.
            DetermineValues();
            SelectedChatLine = null;

            int catCount = _categories.Count;
            for (int i = 0; i < catCount; i++)
            {
                string category = _categories[i];
                AddChatLine(category, true, false, null);
            }

            // Restores each saved state onto the first header with the same text. Categories that
            // were not saved keep ChatLine's default of expanded.
            int catCount2 = categories.Count;
            for (int i = 0; i < catCount2; i++)
            {
                string category = categories[i];

                foreach (ChatLine chatLine in _chatLines)
                {
                    if (chatLine.ChatString == category)
                    {
                        chatLine.Expanded = expandStates[i];
                        break;
                    }
                }
            }

            // expandWhenAdded is false, so the restored states are not overridden and each
            // creature's Hidden flag follows its header.
            foreach (LivingEntity livingEntity in livingEntities)
            {
                AddCreature(livingEntity, false);
            }
        }

        /// <summary>
        /// Inserts a help entry at its sorted place in its category's section. Unlike the other add
        /// methods, this one does not create an unknown category; the entry is appended after every
        /// existing line instead.
        /// </summary>
        public void AddHelpEntry(HelpData helpData, bool expandWhenAdded = true)
        {
            ChatLine newChatLine = new ChatLine(ContentHandler.SpriteFont, helpData._label, _textBounds.Width - _buffer);
            newChatLine._priority = 0;
            newChatLine._helpData = helpData;

            if (_categories.Contains(helpData._category))
            {
                int catIndex = _categories.IndexOf(helpData._category);
                // Header position from the last DetermineValues. The section runs from the line
                // after the header up to the next category's header or the end of the list.
                int catChatLineIndex = _categoryIndexes[catIndex];
                ChatLine catCatLine = _chatLines[catChatLineIndex];

                if (expandWhenAdded)
                {
                    catCatLine.Expanded = true;
                }

                int insertIndex2 = catChatLineIndex + 1;
                if (_categoryIndexes.Count > catIndex + 1)
                {
                    insertIndex2 = _categoryIndexes[catIndex + 1];
                }
                else
                {
                    insertIndex2 = _chatLines.Count;
                }

                int insertIndex = insertIndex2;
                // Finds the first entry whose text sorts after the label with string.Compare,
                // which is culture-sensitive; if there is none, the entry goes at the section end.
                // Example: with entries Ant and Cat and the label Bee, Bee sorts after Ant and
                // before Cat, so it takes Cat's place.
                for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                {
                    if (string.Compare(helpData._label, _chatLines[i].ChatString) < 0)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                if (expandWhenAdded)
                {
                    // Expanding also unhides every existing entry in the section; the new line is
                    // not hidden by default.
                    for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                    {
                        _chatLines[i].Hidden = false;
                    }
                }

                _chatLines.Insert(insertIndex, newChatLine);

                // When not expanding, the new entry copies the header's current state, so it does
                // not show inside a collapsed section.
                if (!expandWhenAdded)
                {
                    if (catCatLine.Expanded == true)
                    {
                        _chatLines[insertIndex].Hidden = false;
                    }
                    else
                    {
                        _chatLines[insertIndex].Hidden = true;
                    }
                }
            }
            else
            {
                _chatLines.Add(newChatLine);
            }

            // Scroll and text-height values are reset to zero before DetermineValues refreshes the
            // indexes, sizes and layout.
            _curTopPosY = 0;
            _startTextTopPosY = 0;
            _totalTextHeight = 0;

            DetermineValues();
        }

        /// <summary>
        /// Uses the same sorted insertion as AddHelpEntry, keyed by the entity's Name and
        /// BestiaryCategory. The difference is that a missing category is created first: its name
        /// is appended and its header line is added at the end of the list, so the new section
        /// comes after all the others.
        /// </summary>
        public void AddCreature(LivingEntity livingEntity, bool expandWhenAdded)
        {
            ChatLine newChatLine = new ChatLine(ContentHandler.SpriteFont, livingEntity.Name, _textBounds.Width - _buffer);
            newChatLine._priority = 0;
            newChatLine._livingEntity = livingEntity;

            if (!_categories.Contains(livingEntity.BestiaryCategory))
            {
                AddCategory(livingEntity.BestiaryCategory);
                AddChatLine(livingEntity.BestiaryCategory, true, false);
            }

            if (_categories.Contains(livingEntity.BestiaryCategory))
            {
                int catIndex = _categories.IndexOf(livingEntity.BestiaryCategory);
                int catChatLineIndex = _categoryIndexes[catIndex];
                ChatLine catCatLine = _chatLines[catChatLineIndex];

                if (expandWhenAdded)
                {
                    catCatLine.Expanded = true;
                }

                int insertIndex2 = catChatLineIndex + 1;
                if (_categoryIndexes.Count > catIndex + 1)
                {
                    insertIndex2 = _categoryIndexes[catIndex + 1];
                }
                else
                {
                    insertIndex2 = _chatLines.Count;
                }

                int insertIndex = insertIndex2;
                for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                {
                    if (string.Compare(livingEntity.Name, _chatLines[i].ChatString) < 0)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                if (expandWhenAdded)
                {
                    for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                    {
                        _chatLines[i].Hidden = false;
                    }
                }

                _chatLines.Insert(insertIndex, newChatLine);

                if (!expandWhenAdded)
                {
                    if (catCatLine.Expanded == true)
                    {
                        _chatLines[insertIndex].Hidden = false;
                    }
                    else
                    {
                        _chatLines[insertIndex].Hidden = true;
                    }
                }
            }
            else
            {
                _chatLines.Add(newChatLine);
            }

            _curTopPosY = 0;
            _startTextTopPosY = 0;
            _totalTextHeight = 0;

            // For SpriterMob entities, the animator is loaded if needed, and any override bestiary
            // animation is cached to play; other entity types skip this step.
            SpriterMob mob = livingEntity as SpriterMob;
            if (mob != null)
            {
                mob.LoadAnimatorIfNecessary();
                if(mob.OverrideBestiaryAnimation != null)
                {
                    mob.CacheAnimationToPlay(mob.OverrideBestiaryAnimation);
                }
            }

            DetermineValues();
        }

        /// <summary>
        /// Same steps as AddCreature, using the prefab's Name and CodexCategory.
        /// </summary>
        public void AddStructure(StaticPrefab staticPrefab, bool expandWhenAdded)
        {
            ChatLine newChatLine = new ChatLine(ContentHandler.SpriteFont, staticPrefab.Name, _textBounds.Width - _buffer);
            newChatLine._priority = 0;
            newChatLine._staticPrefab = staticPrefab;

            string category = staticPrefab.CodexCategory;

            if (!_categories.Contains(category))
            {
                AddCategory(category);
                AddChatLine(category, true, false);
            }

            if (_categories.Contains(category))
            {
                int catIndex = _categories.IndexOf(category);
                int catChatLineIndex = _categoryIndexes[catIndex];
                ChatLine catCatLine = _chatLines[catChatLineIndex];

                if (expandWhenAdded)
                {
                    catCatLine.Expanded = true;
                }

                int insertIndex2 = catChatLineIndex + 1;
                if (_categoryIndexes.Count > catIndex + 1)
                {
                    insertIndex2 = _categoryIndexes[catIndex + 1];
                }
                else
                {
                    insertIndex2 = _chatLines.Count;
                }

                int insertIndex = insertIndex2;
                for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                {
                    if (string.Compare(staticPrefab.Name, _chatLines[i].ChatString) < 0)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                if (expandWhenAdded)
                {
                    for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                    {
                        _chatLines[i].Hidden = false;
                    }
                }

                _chatLines.Insert(insertIndex, newChatLine);

                if (!expandWhenAdded)
                {
                    if (catCatLine.Expanded == true)
                    {
                        _chatLines[insertIndex].Hidden = false;
                    }
                    else
                    {
                        _chatLines[insertIndex].Hidden = true;
                    }
                }
            }
            else
            {
                _chatLines.Add(newChatLine);
            }

            _curTopPosY = 0;
            _startTextTopPosY = 0;
            _totalTextHeight = 0;

            DetermineValues();
        }

        /// <summary>
        /// Same steps as AddCreature, using BestiaryTitle as the entry text and BestiaryCategory as
        /// the category.
        /// </summary>
        public void AddDatapad(DatapadTextData data, bool expandWhenAdded)
        {
            ChatLine newChatLine = new ChatLine(ContentHandler.SpriteFont, data.BestiaryTitle, _textBounds.Width - _buffer);
            newChatLine._priority = 0;
            newChatLine._datapadTextData = data;

            string category = data.BestiaryCategory;

            if (!_categories.Contains(category))
            {
                AddCategory(category);
                AddChatLine(category, true, false);
            }

            if (_categories.Contains(category))
            {
                int catIndex = _categories.IndexOf(category);
                int catChatLineIndex = _categoryIndexes[catIndex];
                ChatLine catCatLine = _chatLines[catChatLineIndex];

                if (expandWhenAdded)
                {
                    catCatLine.Expanded = true;
                }

                int insertIndex2 = catChatLineIndex + 1;
                if (_categoryIndexes.Count > catIndex + 1)
                {
                    insertIndex2 = _categoryIndexes[catIndex + 1];
                }
                else
                {
                    insertIndex2 = _chatLines.Count;
                }

                int insertIndex = insertIndex2;
                for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                {
                    if (string.Compare(data.BestiaryTitle, _chatLines[i].ChatString) < 0)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                if (expandWhenAdded)
                {
                    for (int i = catChatLineIndex + 1; i < insertIndex2; i++)
                    {
                        _chatLines[i].Hidden = false;
                    }
                }

                _chatLines.Insert(insertIndex, newChatLine);

                if (!expandWhenAdded)
                {
                    if (catCatLine.Expanded == true)
                    {
                        _chatLines[insertIndex].Hidden = false;
                    }
                    else
                    {
                        _chatLines[insertIndex].Hidden = true;
                    }
                }
            }
            else
            {
                _chatLines.Add(newChatLine);
            }

            _curTopPosY = 0;
            _startTextTopPosY = 0;
            _totalTextHeight = 0;

            DetermineValues();
        }

        /// <summary>
        /// Appends the name with a placeholder header index of 0. The real index is found by
        /// DetermineValues once a line with that text exists; the DetermineValues run here happens
        /// before that header line is added.
        /// </summary>
        private void AddCategory(string categoryName)
        {
            _categories.Add(categoryName);
            _categoryIndexes.Add(0);

            DetermineValues();
        }

        /// <summary>
        /// Marks every header expanded and unhides the lines after it, up to the next line flagged
        /// IsCategory.
        /// </summary>
        public void ExpandAllCategories()
        {
            foreach (string category in _categories)
            {
                int catIndex = _categories.IndexOf(category);
                int catChatLineIndex = _categoryIndexes[catIndex];

                int listCount = _chatLines.Count;

                ChatLine catCatLine = _chatLines[catChatLineIndex];
                catCatLine.Expanded = true;
                for (int i = catChatLineIndex + 1; i < listCount; i++)
                {
                    ChatLine chatLine = _chatLines[i];
                    if (chatLine.IsCategory)
                    {
                        break;
                    }
                    else
                    {
                        if (catCatLine.Expanded == true)
                        {
                            chatLine.Hidden = false;
                        }
                        else
                        {
                            chatLine.Hidden = true;
                        }
                    }
                }
            }

            DetermineValues();
        }

        /// <summary>
        /// Mirror of ExpandAllCategories: every header is collapsed and its entries are hidden.
        /// </summary>
        public void CollapseAllCategories()
        {
            foreach (string category in _categories)
            {
                int catIndex = _categories.IndexOf(category);
                int catChatLineIndex = _categoryIndexes[catIndex];

                int listCount = _chatLines.Count;

                ChatLine catCatLine = _chatLines[catChatLineIndex];
                catCatLine.Expanded = false;
                for (int i = catChatLineIndex + 1; i < listCount; i++)
                {
                    ChatLine chatLine = _chatLines[i];
                    if (chatLine.IsCategory)
                    {
                        break;
                    }
                    else
                    {
                        if (catCatLine.Expanded == true)
                        {
                            chatLine.Hidden = false;
                        }
                        else
                        {
                            chatLine.Hidden = true;
                        }
                    }
                }
            }

            DetermineValues();
        }

        /// <summary>
        /// Flips one header's state and applies the new state to its entries; an unknown name does
        /// nothing.
        /// </summary>
        public void ToggleCategory(string categoryName)
        {
            int catIndex = _categories.IndexOf(categoryName);
            if (catIndex < 0)
            {
                return;
            }
            int catChatLineIndex = _categoryIndexes[catIndex];

            int listCount = _chatLines.Count;

            ChatLine catCatLine = _chatLines[catChatLineIndex];
            catCatLine.Expanded = !catCatLine.Expanded;
            for (int i = catChatLineIndex + 1; i < listCount; i++)
            {
                ChatLine chatLine = _chatLines[i];
                if (chatLine.IsCategory)
                {
                    break;
                }
                else
                {
                    if (catCatLine.Expanded == true)
                    {
                        chatLine.Hidden = false;
                    }
                    else
                    {
                        chatLine.Hidden = true;
                    }
                }
            }

            DetermineValues();
        }

        /// <summary>
        /// Makes two passes. First, every line whose text equals a category name sets that
        /// category's header index; if an entry shares a category's text, the later line wins.
        /// Second, each section's size is the gap to the next category's header, or to the end of
        /// the list for the last category. The cost is lines times categories.
        /// </summary>
        public override void DetermineValues()
        {
            int listCount = _chatLines.Count;
            int catCount = _categories.Count;

            for (int i = 0; i < listCount; i++)
            {
                for (int j = 0; j < catCount; j++)
                {
                    if (_chatLines[i].ChatString == _categories[j])
                    {
                        _categoryIndexes[j] = i;
                    }
                }
            }

            for (int i = 0; i < catCount; i++)
            {
                int catChatLineIndex = _categoryIndexes[i];

                // Skips indexes past the end of the list, such as the placeholder 0 while the list
                // is empty.
                if (_chatLines.Count > catChatLineIndex)
                {
                    int length = 0;
                    if (i == catCount - 1)
                    {
                        // Example: ten lines with headers at 0, 3 and 7 give sizes 2, 3 and 10 - 7
                        // - 1 = 2. ChatLine.Draw shows this size in brackets after the header
                        // text.
                        length = listCount - catChatLineIndex - 1;
                        _chatLines[catChatLineIndex]._catSize = length;
                    }
                    else
                    {
                        length = _categoryIndexes[i + 1] - catChatLineIndex - 1;
                        _chatLines[catChatLineIndex]._catSize = length;
                    }

                    // Headers of empty sections are hidden; a header becomes visible again once
                    // its section has an entry.
                    if (length <= 0)
                    {
                        _chatLines[catChatLineIndex].Hidden = true;
                    }
                    else
                    {
                        _chatLines[catChatLineIndex].Hidden = false;
                    }
                }
            }

            // The base recalculation runs last, after every header's visibility is settled.
            base.DetermineValues();
        }
    }
}
