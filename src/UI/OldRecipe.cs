/*
 * Holds a crafting recipe as parallel lists of component names and required amounts, plus a result
 * name and count. AddComponent appends to both lists together so index i matches in each, which
 * Matches relies on when checking inventory items against every component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.UI
{
    class OldRecipe
    {
        private List<string> _componentNames = new List<string>();
        private List<int> _componentAmounts = new List<int>();
        private string _resultName;
        private int _resultNum;

        private string _category;

        public void AddComponent(string name, int num)
        {
            _componentNames.Add(name);
            _componentAmounts.Add(num);
        }

        public void SetResult(string name, int num)
        {
            _resultName = name;
            _resultNum = num;
        }

        public string GetResultName()
        {
            return _resultName;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller alter this recipe.
        /// </summary>
        public List<string> getComponentNames()
        {
            return _componentNames;
        }
        public List<int> getComponentNums()
        {
            return _componentAmounts;
        }
        public int getResultNum()
        {
            return _resultNum;
        }

        /// <summary>
        /// Each list entry counts once per matching name. A component listed twice is checked twice
        /// against the same total, not summed. Example: needing 3 of a name with two matching items
        /// gives 2 &lt; 3, so false.
        /// </summary>
        public bool Matches(List<InventoryItem> items)
        {
            for (int a = _componentNames.Count, i = 0; i < a; i++)
            {
                string itemName = _componentNames[i];
                int itemAmount = _componentAmounts[i];

                int count = items.Count(item => item.Name == itemName);
                if (count < itemAmount)
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Checks if a given <see cref="InventoryItem"/> name is needed for this recipe.
        /// </summary>
        public bool RequiresItem(InventoryItem item)
        {
            return _componentNames.Any(name => name == item.Name);
        }
        /// <summary>
        /// Counts component entries with that name, not required amounts.
        /// </summary>
        public int RequiresNumItem(InventoryItem item)
        {
            return _componentNames.Count(name => name == item.Name);
        }
    }
}
