/*
 * Short mushroom, a Fungi item: it sets only its name and inventory type, so it is eaten at 0.1.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FungiShortMushroom : Fungi
    {
        public FungiShortMushroom() : base("fungi_mushroom_short")
        {
            Name = "Short Mushroom";
            NewInventoryItemType = InventoryItemType.FUNGI_SHORT_MUSHROOM;
        }
    }
}
