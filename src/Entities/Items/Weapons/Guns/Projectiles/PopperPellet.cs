using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A seed pellet burst out of a popper; it arcs down under gravity.
    /// </summary>
    class PopperPellet : SheetProjectile
    {
        public PopperPellet(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Popper Pellet", "popper_pellet", x, y, velocity, owner, ProjectileType.POPPER_PELLET, ProjectileMaterial.ORGANIC, 6f, 10f)
        {
            NoticesGravity = true;
            HarmsOwner = false;
        }
    }
}
