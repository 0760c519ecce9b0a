/*
 * Defines a steel weapon rack furniture item with a single custom item collision strip that runs
 * its full 128-pixel width.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechWeaponRack : FurnitureItem
    {
        public TechWeaponRack() : base("tech_weapon_rack")
        {
            NewInventoryItemType = InventoryItemType.TECH_WEAPON_RACK;
            Name = "Steel Weapon Rack";
            HasCustomItemCollisions = true;
            _itemCollisionRects.Add(new Rectangle(0,58,128,6));
            
        }
    }
}
