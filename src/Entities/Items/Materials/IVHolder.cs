/*
 * Defines the stackable IV Holder item in the Medical category, with SuckableType set to NONE.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class IVHolder : InventoryItem
    {
        public IVHolder() : base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("hephaestus_medBay_ivHolder"))
        {
            Category = "Medical";
            Stackable = true;
            Name = "IV Holder";
            Description = "A holder for intravenous fluids.";
            this.SuckableType = SuckableType.NONE;
            NewInventoryItemType = InventoryItemType.IV_HOLDER;
        }
    }
}
