/*
 * A flare with no trail effect and zeroes for two of Flare's numeric settings. On each collision
 * it runs an explosion on the map at its centre and shows an explosion particle. When audio is on,
 * it cuts its cue for an explosion sound.
 */
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class SonarFlare : Flare
    {
        private static string _name = "Sonar Flare";

        public SonarFlare(float x, float y, Microsoft.Xna.Framework.Vector2 velocity, LivingEntity owner) :
            base(_name, x, y, velocity, owner, null, 14000, 0, 0, true)
        {
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Microsoft.Xna.Framework.Vector2 velocityAtImpact, Microsoft.Xna.Framework.Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // This BetterExplosion call takes one more flag than RocketFlare's. Since IsDead is
            // not set here, Flare decides what happens to the flare after the hit.
            _map.BetterExplosion(this.CurGlobalCenter, 4, 3, false, false, (DynamicEntity)null);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/simple_explosion", this.CurGlobalCenter, ParticleDepth.OVER_LIGHTING);

            if (SpaceGame.AUDIO_ENABLED && this.PlayDurationSoundFX)
            {
                AudioHandler.StopCue(_cue, AudioStopOptions.Immediate);
                AudioHandler.PlayPositionalSoundFX("ExplosionTrimmed", this.CurGlobalCenter, 0f);
            }
        }
    }
}
