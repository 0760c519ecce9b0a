/*
 * A decorative furniture item that gives its sheet entry, name and inventory type only.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechHazmatDisposal : FurnitureItem
    {
        public TechHazmatDisposal() : base("tech_hazmat_disposal")
        {
            Name = "Hazmat Disposal";
            NewInventoryItemType = InventoryItemType.TECH_HAZMAT_DISPOSAL;
        }
    }
}
