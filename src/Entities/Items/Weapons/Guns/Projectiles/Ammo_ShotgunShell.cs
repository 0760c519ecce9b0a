/*
 * Defines shotgun shell ammo. Its damage bounds come from one static ShotgunPellet template shared
 * by all instances of the class.
 */
namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Ammo_ShotgunShell : Ammo
    {
        private static Projectile _projectileObject = new ShotgunPellet(0, 0, 0, 0, 0.0f, null, 0f, 1f);

        public Ammo_ShotgunShell() : base("ammo_shotgunshell", _projectileObject)
        {
            Name = "Shotgun Shells";
            Description = "Shells packed with pellets.";
            NewInventoryItemType = InventoryItemType.AMMO_SHOTGUNSHELL;
        }
    }
}
