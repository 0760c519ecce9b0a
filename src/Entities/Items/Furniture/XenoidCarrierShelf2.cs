/*
 * Defines a placeable shelf that can attach to a background and has three stacked item-collision
 * strips.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Furniture
{
    class XenoidCarrierShelf2 : Placeable
    {
        /// <summary>
        /// Static so the same text can go to the base constructor and then into Name.
        /// </summary>
        static string _myName = "Xenoid Carrier Shelf 2";

        public XenoidCarrierShelf2() : base(_myName, "xenoid_carrier_shelf")
        {
            Name = _myName;
            Description = "A set of shelves composed of an unknown material.";
            HasCustomItemCollisions = true;
            NewInventoryItemType = InventoryItemType.XENOID_WALL_SHELF_2;
            // The strips are 80 by 10 at x 14, with tops 38 apart at 44, 82 and 120.
            _itemCollisionRects.Add(new Rectangle(14, 44, 80, 10));
            _itemCollisionRects.Add(new Rectangle(14, 82, 80, 10));
            _itemCollisionRects.Add(new Rectangle(14, 120, 80, 10));
            CanAttachBackground = true;

            // All bounds variants reuse the sprite bounds, and the current bounds start at the
            // default.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;

            _currentBounds = _defaultBounds;
        }
    }
}
