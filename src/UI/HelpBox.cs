/*
 * Shows a collapsible help list in which each category is a header row in _chatLines, followed by
 * its help entries and creatures, kept in alphabetical order. _categoryIndexes records where each
 * header sits, and every insert or toggle relies on it to find a category's block. DetermineValues
 * rebuilds those positions, counts each block and hides empty headers, so each mutating method
 * calls it once its change is done. SetSortMode rebuilds the headers in alphabetical or defined
 * order, keeps each category's expanded state, and re-adds creatures from a caller-supplied list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using log4net;
using FontStashSharp;
using SignsOfLife.Entities;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.UI
{
    internal class HelpBox : TextBox
    {
        /// <summary>
        /// The current display order of category names; after SetSortMode this is the same list
        /// object as _autoSortCategories or _alphaSortCategories.
        /// </summary>
        private List<string> _categories = new List<string>();
        private List<string> _autoSortCategories = new List<string>();
        private List<string> _alphaSortCategories = new List<string>();
        /// <summary>
        /// Parallel to _categories: entry x is the _chatLines position of category x's header row,
        /// refreshed by DetermineValues.
        /// </summary>
        private List<int> _categoryIndexes = new List<int>();
        /// <summary>
        /// 1 means alphabetical category order; any other value means the defined order.
        /// </summary>
        public int _sortMode;

        public HelpBox(Rectangle textBounds, Rectangle scrollUpButtonBounds, Rectangle scrollDownButtonBounds, Rectangle scrollBarBounds, Rectangle scrollBounds, bool big)
            : base(textBounds, scrollUpButtonBounds, scrollDownButtonBounds, scrollBarBounds, scrollBounds, big)
        {
            foreach (string cat in GUMP_HelpMenu.AllCategories)
            {
                AddCategory(cat);
            }

            // Appended after every menu category, so in the defined order "UNKNOWN" is the last
            // header.
            AddCategory("UNKNOWN");

            // Both orderings are copied only after every category has been added; the alphabetical
            // copy uses the default string sort.
            _autoSortCategories.AddRange(_categories);
            _alphaSortCategories.AddRange(_categories);
            _alphaSortCategories.Sort();

            foreach (string category in _categories)
            {
                // Headers are appended in _categories order, which DetermineValues depends on when
                // it measures a block as the gap to the next category's header.
                AddChatLine(category, true, false);
            }
        }

        /// <summary>
        /// Drops every entry and creature and leaves only the empty category headers.
        /// </summary>
        public void Clear()
        {
            _chatLines.Clear();
            SelectedChatLine = null;
            foreach (string category in _categories)
            {
                AddChatLine(category, true, false);
            }
        }

        //Rebuilds the box with the desired category order
        //Will not affect any other part of the code unless that code depends on category indexes
        public void SetSortMode(int sortMode, List<LivingEntity> livingEntities)
        {
            _sortMode = sortMode;

            //Temporarily store some values so we can reapply them
            List<string> tempCateogryName = new List<string>();
            List<bool> tempExpanded = new List<bool>();
            foreach (var index in _categoryIndexes)
            {
                var cat = _chatLines[index];
                tempCateogryName.Add(cat.ChatString);
                tempExpanded.Add(cat.Expanded);
            }

            //Reapply order
            if (sortMode == 1)
            {
                //Set the alphabet order
                _categories = _alphaSortCategories;
            } else
            {
                //Set the function defined order   
                _categories = _autoSortCategories;
            }

            //Refresh the order and clear everything (living entities will need to be readded)
            _chatLines.Clear();
            DetermineValues();
            SelectedChatLine = null;

            //Reapply categories
            int categoryCount = _categories.Count;
            for (int i = 0; i < categoryCount; i++)
            {
                string cat = _categories[i];
                AddChatLine(cat, true, false);
            }

            //Reapply category expanded state
            int tempCount = tempCateogryName.Count;
            for (int i = 0; i < tempCount; i++)
            {
                string name = tempCateogryName[i];
                foreach (var cat in _chatLines)
                {
                    if (cat.ChatString == name)
                    {
                        cat.Expanded = tempExpanded[i];
                        break;
                    }
                }
            }

            //Readd creatures
            foreach (LivingEntity livingEntity in livingEntities)
            {
                AddCreature(livingEntity, false);
            }
        }

        /// <summary>
        /// Inserts a help row into its category's block in label order; a label with no matching
        /// category is appended at the end of the list.
        /// </summary>
        public void AddHelpEntry(HelpData helpData, bool expandWhenAdded = true)
        {
            ChatLine chatLine = new ChatLine(ContentHandler.SpriteFont, helpData._label, _textBounds.Width - _buffer);
            chatLine._priority = 0;
            chatLine._helpData = helpData;

            if (_categories.Contains(helpData._category))
            {
                int categoryIdex = _categories.IndexOf(helpData._category);
                int categoryLocation = _categoryIndexes[categoryIdex];

                ChatLine category = _chatLines[categoryLocation];
                if (expandWhenAdded)
                {
                    category.Expanded = true;
                }

                // The block runs from just after this header to the next category's header, or to
                // the end of the list for the last category.
                int endOfCategoryLocation = categoryLocation + 1;
                if (_categoryIndexes.Count > categoryIdex + 1)
                {
                    endOfCategoryLocation = _categoryIndexes[categoryIdex + 1];
                }
                else
                {
                    endOfCategoryLocation = _chatLines.Count;
                }

                //find the spot alphabetically
                int insertLoc = endOfCategoryLocation;

                for (int i = categoryLocation + 1; i < endOfCategoryLocation; i++)
                {
                    if (string.Compare(helpData._label, _chatLines[i].ChatString) < 0)
                    {
                        insertLoc = i;
                        break;
                    }
                }
                // Expanding reveals every row already in the block, not only the new one.
                if (expandWhenAdded)
                {
                    //make whole cateogory unhidden
                    for (int i = categoryLocation + 1; i < endOfCategoryLocation; i++)
                    {
                        _chatLines[i].Hidden = false;
                    }
                }

                _chatLines.Insert(insertLoc, chatLine);
                // When not expanding, the new row's visibility follows its header: shown if
                // expanded, hidden if collapsed.
                if (!expandWhenAdded)
                {
                    if (category.Expanded)
                    {
                        _chatLines[insertLoc].Hidden = false;
                    }
                    else
                    {
                        _chatLines[insertLoc].Hidden = true;
                    }
                }
            }
            else
            {
                // The row lands after the last header's block, so DetermineValues counts it in the
                // last category's size.
                _chatLines.Add(chatLine);
            }

            // The scroll and height state is zeroed before DetermineValues runs for the new row
            // count.
            _curTopPosY = 0;
            _startTextTopPosY = 0;
            _totalTextHeight = 0;

            DetermineValues();
        }

        /// <summary>
        /// Works like AddHelpEntry, but uses the creature's name as the label and its
        /// BestiaryCategory as the category.
        /// </summary>
        public void AddCreature(LivingEntity livingEntity, bool expandWhenAdded)
        {
            ChatLine chatLine = new ChatLine(ContentHandler.SpriteFont, livingEntity.Name, _textBounds.Width - _buffer);
            chatLine._priority = 0;
            chatLine._livingEntity = livingEntity;

            if (_categories.Contains(livingEntity.BestiaryCategory))
            {
                int categoryIdex = _categories.IndexOf(livingEntity.BestiaryCategory);
                int categoryLocation = _categoryIndexes[categoryIdex];

                ChatLine category = _chatLines[categoryLocation];
                if (expandWhenAdded)
                {
                    category.Expanded = true;
                }

                int endOfCategoryLocation = categoryLocation +1 ;
                if (_categoryIndexes.Count > categoryIdex + 1)
                {
                    endOfCategoryLocation = _categoryIndexes[categoryIdex + 1];
                }
                else
                {
                    endOfCategoryLocation = _chatLines.Count;
                }

                //find the spot alphabetically
                int insertLoc = endOfCategoryLocation;

                for (int i = categoryLocation+1; i < endOfCategoryLocation; i++)
                {
                    if (string.Compare(livingEntity.Name, _chatLines[i].ChatString) < 0)
                    {
                        insertLoc = i;
                        break;
                    }
                }
                if (expandWhenAdded)
                {
                    //make whole cateogory unhidden
                    for (int i = categoryLocation + 1; i < endOfCategoryLocation; i++)
                    {
                        _chatLines[i].Hidden = false;
                    }
                }
                
                _chatLines.Insert(insertLoc, chatLine);
                if (!expandWhenAdded)
                {
                    if (category.Expanded)
                    {
                        _chatLines[insertLoc].Hidden = false;
                    }
                    else
                    {
                        _chatLines[insertLoc].Hidden = true;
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
        /// Reserves a slot in _categoryIndexes with placeholder 0; the real position is set by
        /// DetermineValues once the header row exists.
        /// </summary>
        private void AddCategory(string categoryName)
        {
            _categories.Add(categoryName);
            _categoryIndexes.Add(0);

            DetermineValues();
        }

        /// <summary>
        /// Expands every header and reveals each row up to the next row flagged IsCategory.
        /// </summary>
        public void ExpandAllCategories()
        {
            foreach (string category in _categories)
            {
                int catIdex = _categories.IndexOf(category);

                int categoryLocation = _categoryIndexes[catIdex];

                int allChatLocation = _chatLines.Count;

                ChatLine cat = _chatLines[categoryLocation];
                cat.Expanded = true;

                for (int i = categoryLocation + 1; i < allChatLocation; i++)
                {
                    ChatLine chatLine = _chatLines[i];
                    if (chatLine.IsCategory)
                    {
                        break;
                    }

                    if (cat.Expanded) { chatLine.Hidden = false; } else { chatLine.Hidden = true; }
                }
            }

            DetermineValues();
        }

        /// <summary>
        /// Mirror of ExpandAllCategories: collapses every header and hides the rows under it.
        /// </summary>
        public void CollapseAllCategories()
        {
            foreach (string category in _categories)
            {
                int catIdex = _categories.IndexOf(category);

                int categoryLocation = _categoryIndexes[catIdex];

                int allChatLocation = _chatLines.Count;

                ChatLine cat = _chatLines[categoryLocation];
                cat.Expanded = false;

                for (int i = categoryLocation + 1; i < allChatLocation; i++)
                {
                    ChatLine chatLine = _chatLines[i];
                    if (chatLine.IsCategory)
                    {
                        break;
                    }

                    if (cat.Expanded) { chatLine.Hidden = false; } else { chatLine.Hidden = true; }
                }
            }

            DetermineValues();
        }

        /// <summary>
        /// An unknown name returns with nothing changed; otherwise flips the header and sets each
        /// row up to the next category row to match.
        /// </summary>
        public void ToggleCategory(string categoryName)
        {
            int catIdex = _categories.IndexOf(categoryName);
            if (catIdex < 0)
            {
                return;
            }

            int categoryLocation = _categoryIndexes[catIdex];

            int allChatLocation = _chatLines.Count;

            ChatLine cat = _chatLines[categoryLocation];
            cat.Expanded = !cat.Expanded;

            for (int i = categoryLocation + 1; i < allChatLocation; i++)
            {
                ChatLine chatLine = _chatLines[i];
                if (chatLine.IsCategory)
                {
                    break;
                }

                if (cat.Expanded) { chatLine.Hidden = false; } else { chatLine.Hidden = true; }
            }

            DetermineValues();
        }

        /// <summary>
        /// Rebuilds header positions, then block sizes and header visibility, before the base class
        /// recalculates.
        /// </summary>
        public override void DetermineValues()
        {
            int allChatCount = _chatLines.Count;
            int catCount = _categories.Count;
            for (int i = 0; i < allChatCount; i++)
            {
                for (int x = 0; x < catCount; x++)
                {
                    // A header is found by comparing the row's text with each category name.
                    if (_chatLines[i].ChatString == _categories[x])
                    {
                        _categoryIndexes[x] = i;
                    }
                }
            }

            for (int i = 0; i < catCount; i++)
            {
                int catIdex = _categoryIndexes[i];
                if (_chatLines.Count > catIdex)
                {
                    int chatSize = 0;
                    // The size is the count of rows between a header and the next one; for
                    // example, headers at 0 and 4 give 3 rows for the first category, and the last
                    // category counts up to the end of the list.
                    if (i == catCount - 1)
                    {
                        chatSize = allChatCount - catIdex - 1;
                        _chatLines[catIdex]._catSize = chatSize;
                    }
                    else
                    {
                        chatSize = _categoryIndexes[i + 1] - catIdex - 1;
                        _chatLines[catIdex]._catSize = chatSize;
                    }
                    // An empty category hides its own header, so headers only appear once
                    // something has been added under them.
                    if (chatSize <= 0)
                    {
                        _chatLines[catIdex].Hidden = true;
                    }
                    else
                    {
                        _chatLines[catIdex].Hidden = false;
                    }
                }
            }

            base.DetermineValues();
        }
    }

}
