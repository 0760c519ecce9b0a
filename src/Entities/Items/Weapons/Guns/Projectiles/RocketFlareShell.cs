/*
 * An inventory ammo item for rocket flares, built from the "ammo_flare_rocket" texture and the
 * static _projectileObject, with its display name and inventory type set on construction.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class RocketFlareShell : Ammo
    {
        private const string _itemTextureName = "ammo_flare_rocket";

        private static Projectile _projectileObject;

        public RocketFlareShell() : base(_itemTextureName, _projectileObject) {

            this.Name = "Rocket Flare Shell";
            this.NewInventoryItemType = InventoryItemType.FLARE_GUN_ROCKET_SHELL;
        }
    }
}
