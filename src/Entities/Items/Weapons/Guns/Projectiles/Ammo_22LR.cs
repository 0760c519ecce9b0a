/*
 * Defines .22lr ammo items. Every instance takes its damage bounds from one static Round_22LR
 * shared by the class.
 */
namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Ammo_22LR : Ammo
    {
        private static Projectile _projectileObject = new Round_22LR(0, 0, 0, 0, 0.0f, null, 1f);

        public Ammo_22LR() : base("ammo_22lr", _projectileObject)
        {
            Name = ".22lr Ammo";
            Description = "Small .22 long rifle rounds.";
            NewInventoryItemType = InventoryItemType.AMMO_22LR;
        }
    }
}
