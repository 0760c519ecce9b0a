/*
 * Stackable decorative plant item in the "Plants" category. It is the only item here that is not
 * fruit or fungi and sets SuckableType to NONE, which opts it out of suction.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class PottedPlant : InventoryItem
    {
        public PottedPlant() : base(0, 0, ContentHandler.GetItemTextureBounds("hephaestus_medBay_pottedPlant"))
        {
            Category = "Plants";
            Stackable = true;
            Name = "Potted Plant";
            Description = "A gorgeous potted plant.";
            SuckableType = SuckableType.NONE;
            NewInventoryItemType = InventoryItemType.POTTED_PLANT;
        }
    }
}
