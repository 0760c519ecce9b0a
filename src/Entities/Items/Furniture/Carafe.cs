/*
 * Simple furniture: a sprite-sheet entry plus name, description and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class Carafe : FurnitureItem
    {
        public Carafe() : base("carafe")
        {
            Name = "Carafe";
            Description = "A carafe.";
            NewInventoryItemType = InventoryItemType.CARAFE;
        }
    }
}
