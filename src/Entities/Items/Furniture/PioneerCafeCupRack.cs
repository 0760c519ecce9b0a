/*
 * A placeable cup rack at the reinforced-steel placeable level that can attach to the background.
 * Its item collisions are three shelf strips, each 104 wide and 10 tall, 20 pixels apart from y 33
 * down. Its one sprite rectangle is passed to SetAllSprites.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class PioneerCafeCupRack : Placeable
    {
        static string _myName = "Pioneer Cafe Cup Rack";
        public PioneerCafeCupRack() : base(_myName, "pioneer_cafe_cup_rack")
        {
            Name = _myName;
            Description = "A rack for holding cups";
            HasCustomItemCollisions = true;

            NewInventoryItemType = InventoryItemType.PIONEER_CAFE_CUP_RACK;
            PlaceableLevel = PLACEABLE_LEVEL.REINFORCED_STEEL;
            _itemCollisionRects.Add(new Rectangle(28, 33, 104, 10));
            _itemCollisionRects.Add(new Rectangle(28, 53, 104, 10));
            _itemCollisionRects.Add(new Rectangle(28, 73, 104, 10));

            // Without this flag, the rack would not be able to attach to the background.
            CanAttachBackground = true;

            SetAllSprites(_spriteBounds);

        }
    }
}
