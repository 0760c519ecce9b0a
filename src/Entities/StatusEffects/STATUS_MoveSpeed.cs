/*
 * Speeds up the affected entity on every application by passing Intensity to the inherited Speed
 * helper. It also shows a haste particle trail. The particle ID is taken once in the constructor
 * and reused, so each trigger drives the same managed persistent emitter.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_MoveSpeed : StatusEffect
    {
        private int _pIDHaste;

        public STATUS_MoveSpeed(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDHaste = ParticleHandler.GetNextParticleID();
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            Speed(AffectedLivingEntity, Intensity);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);

                // The trail only starts when horizontal speed is above 4 in either direction: a
                // VelX of -5 qualifies, 3 does not. It also has to be on the same application that
                // first lists the effect type.
                if (Math.Abs(AffectedLivingEntity.VelX) > 4.0f)
                    ParticleHandler.TriggerManagedPersistent(_pIDHaste, "ParticleEffects/status_haste",
                                                AffectedLivingEntity.CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            }
        }
    }
}
