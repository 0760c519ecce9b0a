/*
 * Spore pod, a Fungi item: it sets only its name and inventory type, so it is eaten at 0.1.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FungiSporepod : Fungi
    {
        public FungiSporepod() : base("fungi_sporepod")
        {
            Name = "Spore Pod";
            NewInventoryItemType = InventoryItemType.FUNGI_SPOREPOD;
        }
    }
}
