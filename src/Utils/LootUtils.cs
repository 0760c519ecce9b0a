/*
 * Builds the item list for a drop table in two passes: the first adds guaranteed drops and sums
 * the positive weights of the rest, and the second rolls once against that sum. Drops whose
 * quantity is not positive, or whose type yields no item, are left out without notice, so the list
 * can be empty.
 */
using System.Collections.Generic;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.RiggedItems.RiggedContainers;

namespace SignsOfLife.Utils
{
    static class LootUtils
    {
        /// <summary>
        /// Every guaranteed drop, plus one of the other drops picked by RandomWeighting.
        /// </summary>
        public static IEnumerable<InventoryItem> GetRandomDrops(List<RandomGrinderDrop> drops)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            float totalWeighting = 0f;
            foreach (RandomGrinderDrop drop in drops)
            {
                if (drop.GuaranteedDrop)
                    AddDrop(items, drop);
                else if (drop.RandomWeighting > 0f)
                    totalWeighting += drop.RandomWeighting;
            }

            if (totalWeighting > 0f)
            {
                // Weights 1 and 3 give a total of 4; a roll of 2.5 fails the first drop (2.5 < 1
                // is false), becomes 1.5 and lands in the second.
                float roll = (float)MathUtils.random.NextDouble() * totalWeighting;
                foreach (RandomGrinderDrop drop in drops)
                {
                    // Skips exactly the entries left out of the total, which keeps each weight's
                    // range aligned with the roll.
                    if (drop.GuaranteedDrop || drop.RandomWeighting <= 0f)
                        continue;
                    if (roll < drop.RandomWeighting)
                    {
                        AddDrop(items, drop);
                        break;
                    }
                    roll -= drop.RandomWeighting;
                }
            }
            return items;
        }

        private static void AddDrop(List<InventoryItem> items, RandomGrinderDrop drop)
        {
            int quantity = drop.GetDropQuantity();
            if (quantity <= 0)
                return;
            InventoryItem item = InventoryItemHandler.GetNewItemByItemType(drop.InventoryItemType);
            if (item == null)
                return;
            item.Amount = quantity;
            items.Add(item);
        }
    }
}
