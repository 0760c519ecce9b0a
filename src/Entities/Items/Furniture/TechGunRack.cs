/*
 * Placeable steel gun rack that can attach to a background, with three custom horizontal collision
 * strips.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechGunRack : Placeable
    {
        private static string _myName = "Steel Gun Rack";

        public TechGunRack() : base(_myName, "tech_gun_rack")
        {
            NewInventoryItemType = InventoryItemType.TECH_GUN_RACK;
            Name = _myName;
            HasCustomItemCollisions = true;

            // Each strip is 84 by 10 pixels at x 7, sitting at y 29, 59 and 90.
            _itemCollisionRects.Add(new Rectangle(7, 29, 84, 10));
            _itemCollisionRects.Add(new Rectangle(7, 59, 84, 10));
            _itemCollisionRects.Add(new Rectangle(7, 90, 84, 10));

            CanAttachBackground = true;

            // Every attachment state reuses the sprite bounds, so attaching never changes the
            // rack's bounds.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;

            _currentBounds = _defaultBounds;
        }
    }
}
