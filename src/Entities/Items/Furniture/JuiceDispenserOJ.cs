/*
 * Furniture that adds only its sprite-sheet name, display name, description and inventory type to
 * the base.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class JuiceDispenserOJ : FurnitureItem
    {
        public JuiceDispenserOJ() : base("juice_dispenser_oj")
        {
            Name = "Orange Juice Dispenser";
            Description = "A dispenser for orange juice.";
            NewInventoryItemType = InventoryItemType.DISPENSER_JUICE_OJ;
        }
    }
}
