/*
 * Treats two inventory items as equal when their ItemID values match, and hashes each item by that
 * ID cast to int.
 */
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items
{
    internal class InventoryItemIDComparer : IEqualityComparer<InventoryItem>
    {
        public bool Equals(InventoryItem x, InventoryItem y)
        {
            return x.ItemID == y.ItemID;
        }

        public int GetHashCode(InventoryItem obj)
        {
            return (int)obj.ItemID;
        }
    }
}
