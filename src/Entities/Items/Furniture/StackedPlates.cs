/*
 * Plain furniture configured only with a sprite entry, name, description and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class StackedPlates : FurnitureItem
    {
        public StackedPlates() : base("stacked_plates")
        {
            Name = "Stacked Plates";
            Description = "Stacked Plates.";
            NewInventoryItemType = InventoryItemType.STACKED_PLATES;
       }
    }
}
