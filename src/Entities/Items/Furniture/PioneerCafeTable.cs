/*
 * A table that can optionally be stood on. It sets only its sprite entry, text, stand-on flags and
 * inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class PioneerCafeTable : FurnitureItem
    {
        public PioneerCafeTable() : base("pioneer_cafe_table") 
        {
            Name = "Pioneer Cafe Table";
            Description = "A table.";
            StandOn = true;
            StandOnOptional = true;
            NewInventoryItemType = InventoryItemType.PIONEER_CAFE_TABLE;
        }
    }
}
