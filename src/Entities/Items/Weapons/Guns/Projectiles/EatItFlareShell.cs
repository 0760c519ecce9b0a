/*
 * Inventory ammo item for the special flare shell. It passes its texture and static projectile
 * field to `Ammo`, then sets its display name and inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class EatItFlareShell : Ammo
    {
        private const string _itemTextureName = "ammo_flare_eatit";
        private static Projectile _projectileObject;

        public EatItFlareShell()
            :base(_itemTextureName, _projectileObject)
        {
            Name = "Special Flare Shell";
            NewInventoryItemType = InventoryItemType.EAT_IT_FLARE_SHELL;
        }
    }
}
