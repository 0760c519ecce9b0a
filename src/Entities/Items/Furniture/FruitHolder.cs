/*
 * Furniture with custom item collisions made of three tiers.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class FruitHolder : FurnitureItem
    {
        public FruitHolder() : base("fruit_holder") 
        {
            Name = "Fruit Holder";
            Description = "A set of trays for holding various fruits.";
            HasCustomItemCollisions = true;
            NewInventoryItemType = InventoryItemType.FRUIT_HOLDER;
            // The tiers get wider lower down: 22, 30 and 40 pixels wide at y 17, 43 and 75. Each
            // tier is 10 tall and starts further left so they share roughly one centre.
            _itemCollisionRects.Add(new Microsoft.Xna.Framework.Rectangle(16, 17, 22, 10));
            _itemCollisionRects.Add(new Microsoft.Xna.Framework.Rectangle(12, 43, 30, 10));
            _itemCollisionRects.Add(new Microsoft.Xna.Framework.Rectangle(7, 75, 40, 10));
        }
    }
}
