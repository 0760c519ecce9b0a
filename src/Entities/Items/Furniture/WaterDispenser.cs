/*
 * A non-interactive dispenser that configures only its sheet entry, name, description and
 * inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class WaterDispenser : FurnitureItem
    {
        public WaterDispenser() : base("water_dispenser")
        {
            Name = "Water Dispenser";
            Description = "A dispenser for water.";
            NewInventoryItemType = InventoryItemType.DISPENSER_WATER;
        }
    }
}
