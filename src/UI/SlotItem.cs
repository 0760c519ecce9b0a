/*
 * Groups the inventory items that share one slot, taking the name and stackability from the first
 * item. Quantity counts the entries in the list, while GetTotalQuantity sums each item's Amount.
 * For example, three items of amount 5 give a Quantity of 3 and a total of 15.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using System.Collections.Generic;

namespace SignsOfLife.UI
{
    class SlotItem
    {
        private List<InventoryItem> _items;

        private string _name;

        private bool _stackable;

        public SlotItem(InventoryItem item)
        {
            _items = new List<InventoryItem>();

            _items.Add(item);

            _name = item.Name;

            _stackable = item.Stackable;
        }

        /// <summary>
        /// Adds the item without comparing its name or stackability with the slot's.
        /// </summary>
        public void AddItem(InventoryItem item)
        {
            _items.Add(item);
        }

        public int Quantity
        {
            get
            {
                return _items.Count;
            }
        }

        public bool Stackable
        {
            get
            {
                return _stackable;
            }
        }

        public InventoryItem CurrentItem
        {
            get
            {
                // Throws ArgumentOutOfRangeException once RemoveItem has emptied the list.
                return _items[0];
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public List<InventoryItem> Contents
        {
            get
            {
                // Returns the live list, so changes made through it change this slot.
                return _items;
            }
        }

        public void RemoveItem(InventoryItem item) {
            _items.Remove(item);
        }

        public int GetTotalQuantity() {
            int total = 0;

            foreach (var current in _items)
            {
                total += current.Amount;
            }

            return total;
        }
    }
}
