/*
 * A furniture item that turns on custom item collisions and supplies one collision rectangle, 155
 * wide and 12 tall, at offset (23, 66).
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class ConstructionDolly : FurnitureItem
    {
        public ConstructionDolly() : base("tech_dolly")
        {
            Name = "Construction Dolly";
            Description = "A dolly for moving around items.";
            HasCustomItemCollisions = true;
            NewInventoryItemType = InventoryItemType.CONSTRUCTION_DOLLY;
            _itemCollisionRects.Add(new Microsoft.Xna.Framework.Rectangle(23, 66, 155, 12));
        }
    }
}
