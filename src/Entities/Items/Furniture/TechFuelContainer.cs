/*
 * Plain furniture that sets only its sprite entry, display name and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechFuelContainer : FurnitureItem
    {
        public TechFuelContainer() : base("tech_fuel_container")
        {
            Name = "Fuel Container";
            NewInventoryItemType = InventoryItemType.TECH_FUEL_CONTAINER;
        }
    }
}
