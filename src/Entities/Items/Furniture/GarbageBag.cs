/*
 * A minimal furniture item that sets its sprite entry, name, description and inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class GarbageBag : FurnitureItem
    {
        public GarbageBag() : base("garbage_bag") 
        {
            Name = "Garbage Bag";
            Description = "A bag of garbage.";
            NewInventoryItemType = InventoryItemType.GARBAGE_BAG;
        }
    }
}
