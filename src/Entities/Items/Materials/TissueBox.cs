/*
 * Stackable item in the "Cleaning Product" category using the "tissue_box" sprite; it sets only
 * descriptive fields and inventory type.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class TissueBox : InventoryItem
    {
        public TissueBox() : base(0, 0, ContentHandler.GetItemTextureBounds("tissue_box"))
        {
            Category = "Cleaning Product";
            Stackable = true;
            Name = "Tissue Box";
            Description = "A box of tissues.";
            NewInventoryItemType = InventoryItemType.TISSUE_BOX;
        }
    }
}
