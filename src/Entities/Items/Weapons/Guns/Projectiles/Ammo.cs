using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    abstract class Ammo : InventoryItem
    {
        public Ammo(string itemTextureName, Projectile projectileObject) : base(0, 0, ContentHandler.GetItemTextureBounds(itemTextureName)) { }
    }
}
