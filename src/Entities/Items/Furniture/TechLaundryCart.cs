/*
 * Furniture with no description or behaviour: just its sprite entry, name and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechLaundryCart : FurnitureItem
    {
        public TechLaundryCart() : base("tech_laundry_cart")
        {
            Name = "Laundry Cart";
            NewInventoryItemType = InventoryItemType.TECH_LAUNDRY_CART;
        }
    }
}
