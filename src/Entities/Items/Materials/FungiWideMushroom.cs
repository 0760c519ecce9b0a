/*
 * Wide mushroom, a Fungi item: it sets only its name and inventory type, so it is eaten at 0.1.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FungiWideMushroom : Fungi
    {
        public FungiWideMushroom() : base("fungi_mushroom_wide")
        {
            Name = "Wide Mushroom";
            NewInventoryItemType = InventoryItemType.FUNGI_WIDE_MUSHROOM;
        }
    }
}
