/*
 * Defines high velocity 9mm ammo. It uses the same Round_9mm class as plain 9mm, but its static
 * template is built with 1.25 instead of 1 as the last argument.
 */
namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Ammo_9mmHighVelocity : Ammo
    {
        private static Projectile _projectileObject = new Round_9mm(0, 0, 0, 0, 0.0f, null, 1.25f);

        public Ammo_9mmHighVelocity() : base("ammo_9mm_highvelocity", _projectileObject)
        {
            Name = "9mm High Velocity Ammo";
            Description = "9mm rounds loaded with extra propellant for a faster, harder-hitting shot.";
            NewInventoryItemType = InventoryItemType.AMMO_9MM_HIGHVELOCITY;
        }
    }
}
