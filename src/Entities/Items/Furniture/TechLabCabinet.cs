/*
 * Defines a placeable lab cabinet that starts from its open sprite. It is optionally standable,
 * has a reinforced-steel placeable level and two custom item collision rectangles, and keeps the
 * same sprite bounds in every attachment state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SignsOfLife.Entities.Items.Furniture
{
    class TechLabCabinet : Placeable
    {
        private static string _myName = "Tech Lab Cabinet";
        public TechLabCabinet() : base(_myName, "tech_lab_cabinet_open")
        {
            Name = _myName;
            Description = "An.";
            NewInventoryItemType = InventoryItemType.TECH_LAB_CABINET;

            StandOn = true;
            StandOnOptional = true;

            HasCustomItemCollisions = true;
            PlaceableLevel = PLACEABLE_LEVEL.REINFORCED_STEEL;
            // Holds a short 26-wide rectangle at (63, 29) and a 76-wide one lower down at (10,
            // 56), both 10 high.
            _itemCollisionRects.Add(new Rectangle(63, 29, 26, 10));
            _itemCollisionRects.Add(new Rectangle(10, 56, 76, 10));


            CanAttachBackground = true;
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;

        }
    }
}
