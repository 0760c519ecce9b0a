/*
 * Static furniture defined only by its sprite entry, name, description text and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TeaHolder : FurnitureItem
    {
        public TeaHolder() : base("tea_holder") 
        {
            Name = "Tea Holder";
            Description = "A container used for holding tea.";
            NewInventoryItemType = InventoryItemType.TEA_HOLDER;
        }
    }
}
