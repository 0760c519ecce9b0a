/*
 * Defines 9mm ammo items. Every instance takes its damage bounds from one static Round_9mm shared
 * by the class.
 */
namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Ammo_9mm : Ammo
    {
        private static Projectile _projectileObject = new Round_9mm(0, 0, 0, 0, 0.0f, null, 1f);

        public Ammo_9mm() : base("ammo_9mm", _projectileObject)
        {
            Name = "9mm Ammo";
            Description = "Standard 9mm pistol rounds.";
            NewInventoryItemType = InventoryItemType.AMMO_9MM;
        }
    }
}
