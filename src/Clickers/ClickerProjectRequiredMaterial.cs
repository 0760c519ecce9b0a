/*
 * Pairs one inventory item type with the quantity a project requires.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Clickers
{
    class ClickerProjectRequiredMaterial
    {
        public InventoryItemType InventoryItemType;
        public int RequiredQuantity;
    }
}
