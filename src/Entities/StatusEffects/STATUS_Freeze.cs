/*
 * Applies Slow with a factor of zero, keeps a persistent frozen particle at the entity's centre on
 * every call, and drains its own Intensity over time.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Freeze : StatusEffect
    {
        public STATUS_Freeze(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDFreeze = ParticleHandler.GetNextParticleID();
        }
        int _pIDFreeze;

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Intensity falls by 0.5 per second and is clamped at zero. Starting at 2, it reaches
            // zero after 4 seconds, whatever the Duration.
            Intensity -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 2f;
            if(Intensity <= 0f)
            {
                Intensity = 0f;
            }

            StatusEffect.Slow(AffectedLivingEntity, 0f);
            ParticleHandler.TriggerManagedPersistent(this._pIDFreeze, "ParticleEffects/status_frozen", this.AffectedLivingEntity.CurGlobalCenter, ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);
        }
    }
}
