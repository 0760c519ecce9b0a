using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    /// <summary>
    /// Large shelf whose two item surfaces let dropped items rest on it instead of falling through.
    /// </summary>
    class TechShelfLarge : Placeable
    {
        static string _myName = "Tech Shelf";
        public TechShelfLarge() : base(_myName, "tech_shelf_large")
        {
            Name = _myName;
            Description = "A high quality large shelf.";
            HasCustomItemCollisions = true;

            NewInventoryItemType = InventoryItemType.TECH_SHELF_LARGE;
            PlaceableLevel = PLACEABLE_LEVEL.REINFORCED_STEEL;

            // Each rectangle is a shelf surface in sprite-local pixels, e.g. the top one spans x 9
            // to 184.
            _itemCollisionRects.Add(new Rectangle(9, 45, 175, 13));
            _itemCollisionRects.Add(new Rectangle(9, 87, 174, 9));

            // Background attachment lets the shelf hang on a wall rather than need ground below
            // it.
            CanAttachBackground = true; //do this for shelves

            _defaultBounds = _spriteBounds;

            //In the case that you use only one sprite, make sure every sprite maps to the same spot.
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;

            _currentBounds = _defaultBounds;
        }
    }
}
