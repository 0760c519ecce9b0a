/*
 * Adds Intensity to the ranged damage bonus on each application. It also lists the effect type for
 * display, guarded by Contains so this code never adds the type twice.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_RangedDamage : StatusEffect
    {
        public STATUS_RangedDamage(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
                                   float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Summed with any other effect that writes RangedDamageBonus.
            AffectedLivingEntity.LivingEntityStatusEffects.RangedDamageBonus += Intensity;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
