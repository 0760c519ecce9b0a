/*
 * Defines the rifle ammo item, giving the base Ammo class a texture name and a shared Round_556
 * projectile, then setting its name, description and inventory type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    internal class Ammo_Rifle : Ammo
    {
        /// <summary>
        /// Static, so one projectile object is built once and handed to every Ammo_Rifle instance.
        /// </summary>
        private static Projectile _projectileObject = new Round_556(0f, 0f, 0, 0, 0f, null, 1f);

        private const string _itemTextureName = "ammo_rifle";

        public Ammo_Rifle() : base(_itemTextureName, _projectileObject)
        {
            this.Name = "5.56 Ammo";
            this.Description = "基础步枪弹药。";
            NewInventoryItemType = InventoryItemType.AMMO_RIFLE;
        }
    }
}
