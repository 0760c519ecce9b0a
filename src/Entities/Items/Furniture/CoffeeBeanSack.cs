/*
 * Decorative furniture with no behaviour beyond what FurnitureItem gives, only its sprite, text
 * and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class CoffeeBeanSack : FurnitureItem
    {
        public CoffeeBeanSack() : base("coffee_bean_sack") 
        {
            Name = "Coffee Bean Sack";
            Description = "A sack of coffee beans.";
            NewInventoryItemType = InventoryItemType.COFFEE_BEAN_SACK;
        }
    }
}
