
/*
 * Defines a flippable furniture item with a fixed name, description and inventory type.
 */
namespace SignsOfLife.Entities.Items.Furniture
{
    class AmmunitionPress : FurnitureItem
    {
        public AmmunitionPress() : base("reloading_press")
        {
            Name = "Ammunition Press";
            Description = "A tool used when dismantling ammo into it's constituent parts.";
            IsFlippable = true;
            // Links this item to its own inventory item type.
            NewInventoryItemType = InventoryItemType.AMMUNITION_PRESS;
        }
    }
}
