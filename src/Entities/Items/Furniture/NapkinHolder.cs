/*
 * Plain furniture that sets only its sprite name, display name, description and inventory item
 * type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class NapkinHolder : FurnitureItem
    {
        public NapkinHolder() : base("napkin_holder")
        {
            Name = "Napkin Holder";
            Description = "A container that holds napkins.";
            NewInventoryItemType = InventoryItemType.NAPKIN_HOLDER;
        }
    }
}
