/*
 * Grey mushroom, a Fungi item: it sets only its name and inventory type, so it is eaten at 0.1.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FungiGreyMushroom : Fungi
    {
        public FungiGreyMushroom() : base("fungi_greymushroom")
        {
            Name = "Grey Mushroom";
            NewInventoryItemType = InventoryItemType.FUNGI_GREY_MUSHROOM;
        }
    }
}
