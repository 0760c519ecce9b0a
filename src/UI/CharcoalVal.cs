/*
 * Pairs an inventory item type with the whole number of charcoal units it counts as; it only
 * stores the two values given to its constructor.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.UI
{
    class CharcoalVal
    {
        public InventoryItemType ItemType;
        public int CharcoalEquivalent;

        public CharcoalVal(InventoryItemType itemType, int charcoalEquivalent)
        {
            ItemType = itemType;
            CharcoalEquivalent = charcoalEquivalent;
        }
    }
}
