/*
 * Defines a placeable helmet rack with four item slots in a two-by-two grid. Its constructor
 * registers one item collision rectangle and one item container for each slot, and makes every
 * attachment state reuse the sprite's own bounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SignsOfLife.Entities.Items.Furniture
{
    class TechHelmetRack : Placeable
    {
        private static string _myName = "Helmet Rack";
        public TechHelmetRack() : base(_myName, "tech_helmet_rack")
        {
            Name = _myName;
            NewInventoryItemType = InventoryItemType.TECH_HELMET_RACK;

            HasCustomItemCollisions = true;
            // The four rectangles are 28 by 10 and form two columns, at x 3 and 33, and two rows,
            // at y 30 and 60.
            _itemCollisionRects.Add(new Rectangle(3, 30, 28, 10));
            _itemCollisionRects.Add(new Rectangle(33, 30, 28, 10));
            _itemCollisionRects.Add(new Rectangle(3, 60, 28, 10));
            _itemCollisionRects.Add(new Rectangle(33, 60, 28, 10));


            CanAttachBackground = true;
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;

            // Each container is 28 by 27 and ends where a collision rectangle begins: the one at
            // (3, 3) reaches y 30, and the one at (3, 33) reaches y 60.
            _itemContainers.Add(new Rectangle(3, 3, 28, 27));
            _itemContainers.Add(new Rectangle(33, 3, 28, 27));
            _itemContainers.Add(new Rectangle(3, 33, 28, 27));
            _itemContainers.Add(new Rectangle(33, 33, 28, 27));
       }
    }
}
