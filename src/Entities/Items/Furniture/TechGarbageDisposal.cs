/*
 * Furniture item with the base key tech_garbage_disposal_unit, named Tech Garbage Disposal and
 * tied to the TECH_GARBAGE_DISPOSAL type.
 */
namespace SignsOfLife.Entities.Items.Furniture
{

    class TechGarbageDisposal : FurnitureItem
    {
        public TechGarbageDisposal() : base("tech_garbage_disposal_unit")
        {
            Name = "Tech Garbage Disposal";
            NewInventoryItemType = InventoryItemType.TECH_GARBAGE_DISPOSAL;
        }
    }
}
