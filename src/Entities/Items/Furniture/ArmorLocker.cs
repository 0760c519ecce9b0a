/*
 * Defines a furniture item that starts from the "tech_armorlocker_open" sprite. All of its
 * geometry is fixed in the constructor: three shelf strips where dropped items collide, and three
 * container regions that sit above them. No behaviour is overridden.
 */
using SignsOfLife.Utils;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Furniture
{
    class ArmorLocker : FurnitureItem
    {
        private Rectangle _openSpriteBounds;

        public ArmorLocker()
            : base("tech_armorlocker_open")
        {
            Name = "Armor Locker";
            Description = "A steel armor locker.";

            HasCustomItemCollisions = true;

            NewInventoryItemType = InventoryItemType.TECH_ARMOR_LOCKER;

            // Each strip is 53 wide and 10 tall at x 4. Each one starts where a container region
            // ends: 7+28=35 before 36, 49+28=77 before 78, and 85+28=113 at 113.
            _itemCollisionRects.Add(new Rectangle(4, 36, 53, 10));
            _itemCollisionRects.Add(new Rectangle(4, 78, 53, 10));
            _itemCollisionRects.Add(new Rectangle(4, 113, 53, 10));

            _openSpriteBounds = ContentHandler.GetItemTextureBounds("tech_armorlocker_open");

            _itemContainers.Add(new Rectangle(4, 7, 53, 28));
            _itemContainers.Add(new Rectangle(4, 49, 53, 28));
            _itemContainers.Add(new Rectangle(4, 85, 53, 28));
        }
    }
}
