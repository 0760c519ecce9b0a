
namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Arrow : Ammo
    {
        public Arrow(string itemTextureName, string name) : base(itemTextureName, null) { }
    }
}
