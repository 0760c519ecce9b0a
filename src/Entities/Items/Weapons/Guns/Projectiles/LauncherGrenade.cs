using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A grenade from the grenade launcher: it bounces along and explodes when its fuse runs out or
    /// when it strikes a creature.
    /// </summary>
    class LauncherGrenade : SheetProjectile
    {
        public LauncherGrenade(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Launcher Grenade", "launcher_grenade", x, y, velocity, owner, ProjectileType.LAUNCHER_GRENADE, ProjectileMaterial.METAL, 10f, 15f, 50f)
        {
            NoticesGravity = true;
            Bounces = true;
            _diesOnCollision = false;
            MaxLifeTime = LifeTime = 2500;
        }
    }
}
