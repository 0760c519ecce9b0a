/*
 * Decorative furniture that sets only its sheet name, display text and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class SugarBowl : FurnitureItem
    {
        public SugarBowl() : base("sugar_bowl")
        {
            Name = "Sugar Bowl";
            Description = "A bowl of sugar.";
            NewInventoryItemType = InventoryItemType.SUGAR_BOWL;
        }
    }
}
