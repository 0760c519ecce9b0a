/*
 * A flare projectile that flies with reduced gravity and ends at its first collision. On impact it
 * runs an explosion on the map at its centre and shows an explosion particle effect. When audio is
 * on, it also swaps its running cue for an explosion sound.
 */
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class RocketFlare : Flare
    {
        private static string _name = "Rocket Flare";

        public RocketFlare(float x, float y, Microsoft.Xna.Framework.Vector2 velocity, LivingEntity owner) :
            base(_name, x, y, velocity, owner, "ParticleEffects/flare_rocket", 14000, 7, 11, true)
        {
            // Gravity is scaled to 0.3, so the rocket drops more slowly than a projectile with a
            // scale of 1.
            this.GravityMod = 0.3f;
            this.ProjectileMaterial = ProjectileMaterial.METAL;
            _alertsAliens = true;
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Microsoft.Xna.Framework.Vector2 velocityAtImpact, Microsoft.Xna.Framework.Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            _map.BetterExplosion(this.CurGlobalCenter, 4, 3, false, (DynamicEntity)null);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/simple_explosion", this.CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            // Setting IsDead here ends the rocket on its first impact; SonarFlare runs the same
            // explosion but does not set IsDead itself.
            this.IsDead = true;

            if (SpaceGame.AUDIO_ENABLED && this.PlayDurationSoundFX)
            {
                // The running _cue is stopped immediately so it does not play over the explosion
                // sound.
                AudioHandler.StopCue(_cue, AudioStopOptions.Immediate);
                AudioHandler.PlayPositionalSoundFX("ExplosionTrimmed", this.CurGlobalCenter, 0f);
            }
        }
    }
}
