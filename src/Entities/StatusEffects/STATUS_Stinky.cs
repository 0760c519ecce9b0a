/*
 * Lists the stinky status for display and, on every application, triggers a smell particle effect
 * at the entity's centre, drawn under the lighting layer. The particle ID is taken once in the
 * constructor. Each trigger therefore passes the entity's current centre to the same managed
 * emitter ID.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Stinky : StatusEffect
    {

        private int _pIdStinky;

        public STATUS_Stinky(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                          float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIdStinky = _pIdStinky = ParticleHandler.GetNextParticleID();
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
               AffectedLivingEntity.DisplayingStatusEffectTypes.Add(StatusEffectType.STINKY);
            }

            // This runs outside the display guard, so the particle is triggered on every
            // application, not only the first.
            ParticleHandler.TriggerManagedPersistent(_pIdStinky, "ParticleEffects/status_smelly",
                                                            AffectedLivingEntity.CurGlobalCenter,
                                                            ParticleDepth.UNDER_LIGHTING);
        }

    }
}
