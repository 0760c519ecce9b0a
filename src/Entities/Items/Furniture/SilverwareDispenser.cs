/*
 * A furniture item with no added behaviour. It sets only its sheet entry, display name,
 * description and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class SilverwareDispenser : FurnitureItem
    {
        public SilverwareDispenser() : base("silverware_dispenser")
        {
            Name = "Silverware Dispenser";
            Description = "A device that dispenses silverware.";
            NewInventoryItemType = InventoryItemType.SILVERWARE_DISPENSER;
        }
    }
}
