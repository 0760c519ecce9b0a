/*
 * Defines a placeable shelf with a reinforced-steel placeable level, two custom item collision
 * rectangles and two item containers. Every attachment state keeps the sprite bounds, so attaching
 * it to a background leaves its bounds unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SignsOfLife.Entities.Items.Furniture
{
    class TechShelf : Placeable
    {
        private static string _myName = "Tech Shelf";
        public TechShelf() : base(_myName, "tech_shelf")
        {
            Name = _myName;
            Description = "An.";
            NewInventoryItemType = InventoryItemType.TECH_SHELF;
            PlaceableLevel = PLACEABLE_LEVEL.REINFORCED_STEEL;
            HasCustomItemCollisions = true;
            _itemCollisionRects.Add(new Rectangle(5, 22, 54, 10));
            _itemCollisionRects.Add(new Rectangle(5, 59, 54, 10));


            CanAttachBackground = true;
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;

            // The first container spans y 3 to 23, overlapping the collision rectangle that starts
            // at y 22 by one row. The second spans y 30 to 44, which is well above the rectangle
            // at y 59.
            _itemContainers.Add(new Rectangle(14, 3, 36, 20));
            _itemContainers.Add(new Rectangle(14, 30, 36, 14));

        }
    }
}
