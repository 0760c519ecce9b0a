/*
 * Raises the entity's Vulnerability by Intensity, reduced by its poison resistance, and lists the
 * type for display once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Spriter;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_DuglettePoison : StatusEffect
    {
        public STATUS_DuglettePoison(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            // Resistance acts as a fraction. Intensity 0.2 with 25% resistance adds 0.2 × 0.75 =
            // 0.15, and a resistance of 1 cancels the effect.
            AffectedLivingEntity.LivingEntityStatusEffects.Vulnerability += this.Intensity * (1f - AffectedLivingEntity.LivingEntityStatusEffects.PoisonResistPercent);
        }
    }
}
