
/*
 * Defines a furniture item that cannot be flipped and can be stood on, with fixed display text.
 */
namespace SignsOfLife.Entities.Items.Furniture
{
    class DugletteTable : FurnitureItem
    {
        public DugletteTable() : base("duglette_table")
        {
            Name = "Makeshift Table";
            Description = "A poorly constructed tiny table";
            NewInventoryItemType = InventoryItemType.DUGLETTE_TABLE;
            StandOn = true;
            // Standing on it is also marked optional.
            StandOnOptional = true;
            IsFlippable = false;
        }
    }
}
