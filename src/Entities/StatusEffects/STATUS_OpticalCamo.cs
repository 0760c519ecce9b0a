/*
 * Lists optical camouflage on the entity's display list when the effect is applied. That display
 * entry is the only change made here.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_OpticalCamo : StatusEffect
    {
        public STATUS_OpticalCamo(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
                                  float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                // The guard tests EffectType but the entry added is the fixed OPTICAL_CAMO value,
                // so the guard only sees the entry when the effect was created with that type.
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(StatusEffectType.OPTICAL_CAMO);
            }
        }
    }
}
