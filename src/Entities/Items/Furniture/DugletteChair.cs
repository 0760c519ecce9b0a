
/*
 * Defines a flippable furniture item whose constructor sets fixed display text and its matching
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Furniture
{
    class DugletteChair : FurnitureItem
    {
        public DugletteChair() : base("duglette_chair")
        {
            Name = "Makeshift Chair";
            Description = "A poorly constructed tiny chair";
            NewInventoryItemType = InventoryItemType.DUGLETTE_CHAIR;
            IsFlippable = true;
        }
    }
}
