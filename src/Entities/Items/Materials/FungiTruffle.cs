/*
 * Truffle, a Fungi item: it sets only its name and inventory type, so it is eaten at 0.1.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FungiTruffle : Fungi
    {
        public FungiTruffle() : base("fungi_truffle")
        {
            Name = "Truffle";
            NewInventoryItemType = InventoryItemType.FUNGI_TRUFFLE;
        }
    }
}
