/*
 * Stackable construction item, an oil container using the "oil_bin" sprite; it sets only
 * descriptive fields and its inventory type.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class TechOilContainer : InventoryItem
    {
        public TechOilContainer() : base(0, 0, ContentHandler.GetItemTextureBounds("oil_bin"))
        {
            Category = "Construction";
            Stackable = true;
            Name = "Oil Container";
            Description = "A container for storing oil.";
            NewInventoryItemType = InventoryItemType.TECH_OIL_CONTAINER;
        }
    }
}
