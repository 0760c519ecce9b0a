/*
 * Furniture with no overrides, configured only through its sheet name, display name, description
 * and inventory item type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class CondimentBottle : FurnitureItem
    {
        public CondimentBottle() : base("condiment_bottle")
        {
            Name = "Condiment Bottle";
            Description = "A bottle that contains condiments of some kind.";
            NewInventoryItemType = InventoryItemType.CONDIMENT_BOTTLE;
        }
    }
}
