/*
 * Tall mushroom, a Fungi item: it sets only its name and inventory type, so it is eaten at 0.1.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FungiTallMushroom : Fungi
    {
        public FungiTallMushroom() : base("fungi_mushroom_tall")
        {
            Name = "Tall Mushroom";
            NewInventoryItemType = InventoryItemType.FUNGI_TALL_MUSHROOM;
        }
    }
}
