using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Root object of PROJECTILE_ files: {"Projectile":{…}}.
    /// </summary>
    class JSONProjectileWrapper
    {
        public LoadedProjectile Projectile { get; set; }
    }
}
