/*
 * Stores inventory items keyed by their ItemID, so lookups, removal and membership checks go by
 * ID; the sealed subclass fixes the item type to InventoryItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items
{
    sealed class InventoryItemCollection : InventoryItemCollection<InventoryItem>
    {
    }

    class InventoryItemCollection<T> : KeyedCollection<uint, T> where T : InventoryItem
    {
        /// <summary>
        /// The threshold 3 makes the base class build its lookup dictionary once more than three
        /// items are held; smaller collections find keys by scanning.
        /// </summary>
        public InventoryItemCollection() : base(new UInt32Comparer(), 3)
        {

        }

        protected override uint GetKeyForItem(T item)
        {
            // Adding a second item with an ItemID already present throws, because keys must be
            // unique.
            return item.ItemID;
        }

        [Obsolete("Remove(item) is depricated. Please use Remove(item.ItemID) instead.")]
        public new bool Remove(T item) { return base.Remove(item.ItemID); }

        [Obsolete("Contains(item) is depricated. Please use Contains(item.ItemID) instead.")]
        public new bool Contains(T item) { return base.Contains(item.ItemID); }
    }
}
