using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A stone thrown up by a leaper's butt slam; it falls back down on whoever is near.
    /// </summary>
    class ProjectileStone : SheetProjectile
    {
        public ProjectileStone(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Stone", "stone_projectile", x, y, velocity, owner, ProjectileType.STONE, ProjectileMaterial.ROCK, 5f, 9f)
        {
            NoticesGravity = true;
            HarmsOwner = false;
        }
    }
}
