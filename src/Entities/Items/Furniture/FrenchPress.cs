/*
 * Plain furniture that only sets the French press sprite entry, text fields and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class FrenchPress : FurnitureItem
    {
        public FrenchPress() : base("french_press") 
        {
            Name = "French Press";
            Description = "A french press for making delicious coffee.";
            NewInventoryItemType = InventoryItemType.FRENCH_PRESS;
        }
    }
}
