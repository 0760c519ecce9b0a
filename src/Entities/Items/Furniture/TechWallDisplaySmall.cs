/*
 * Defines a placeable small wall display that can attach to a background, with its name,
 * description and inventory type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SignsOfLife.Entities.Items.Furniture
{
    class TechWallDisplaySmall : Placeable
    {
        private static string _myName = "Small Wall Display";
        public TechWallDisplaySmall() : base(_myName, "wall_display_small")
        {
            Name = _myName;
            Description = "An.";
            NewInventoryItemType = InventoryItemType.TECH_WALL_DISPLAY_SMALL;

            CanAttachBackground = true;
            // All four attachment bounds and the starting current bounds are the sprite bounds, so
            // no attachment state changes its size.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;
        }
    }
}
