/*
 * A plain furniture piece with its own sheet entry, name, description and inventory type, and no
 * overridden behaviour.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class GarbageBags : FurnitureItem
    {
        public GarbageBags() : base("garbage_bags") 
        {
            Name = "Garbage Bags";
            Description = "Surprisingly enough, these are bags of garbage.";
            NewInventoryItemType = InventoryItemType.GARBAGE_BAGS;
        }
    }
}
