/*
 * A static furniture piece that sets its sprite-sheet name, label, description text and inventory
 * type, and nothing more.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class CoffeeGrinder : FurnitureItem
    {
        public CoffeeGrinder() : base("coffee_grinder") 
        {
            Name = "Coffee Grinder";
            Description = "A device used to ground coffee for human consuption.";
            NewInventoryItemType = InventoryItemType.COFFEE_GRINDER;
        }
    }
}
