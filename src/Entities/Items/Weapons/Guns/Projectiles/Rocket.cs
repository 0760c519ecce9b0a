/*
 * Fires a metal rocket that ignores gravity and trails smoke. It explodes with radius 60 when it
 * hits a tile, and through SheetProjectile it also explodes when it strikes a creature or its
 * lifetime runs out.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A rocket from the rocket launcher: it flies straight without dropping, trailing smoke, and
    /// explodes on whatever it hits.
    /// </summary>
    class Rocket : SheetProjectile
    {
        private int _pIDTrail = ParticleHandler.GetNextParticleID();

        public Rocket(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Rocket", "rocket", x, y, velocity, owner, ProjectileType.ROCKET, ProjectileMaterial.METAL, 20f, 30f, 60f)
        {
            NoticesGravity = false;
            // Sets a lifetime of 6000, after which the inherited expiry handling explodes it.
            MaxLifeTime = LifeTime = 6000;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
            if (!IsDead)
                ParticleHandler.TriggerManagedPersistent(_pIDTrail, "ParticleEffects/rocket_trail", Pos, ParticleDepth.OVER_LIGHTING);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // Explode runs at most once, so a rocket that collides more than once still blows up a
            // single time.
            Explode();
        }
    }
}
