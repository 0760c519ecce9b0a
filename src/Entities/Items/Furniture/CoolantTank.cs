/*
 * Furniture item with the base key coolant_tank_large, named Coolant Tank and tied to COOLANT_TANK
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Furniture
{

    class CoolantTank : FurnitureItem
    {
        public CoolantTank() : base("coolant_tank_large")
        {
            Name = "Coolant Tank";
            NewInventoryItemType = InventoryItemType.COOLANT_TANK;
        }
    }
}
