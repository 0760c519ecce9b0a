/*
 * Raises the entity's MeleeDamageBonus to Intensity only when Intensity is higher, so concurrent
 * effects give the largest bonus rather than a sum. It also decides which melee-damage tier is
 * listed for display.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_MeleeDamage : StatusEffect
    {
        public STATUS_MeleeDamage(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks,fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            // Bonuses of 0.1 and 0.25 active together leave 0.25.
            if (AffectedLivingEntity.LivingEntityStatusEffects.MeleeDamageBonus < Intensity)
                AffectedLivingEntity.LivingEntityStatusEffects.MeleeDamageBonus = Intensity;

            // SLIGHT is listed only if no PERCENT, MEDIUM or GREAT entry is present, and MEDIUM
            // only if no PERCENT or GREAT entry is. Any other type is listed unless PERCENT is
            // present. The order of calls matters: MEDIUM then SLIGHT lists only MEDIUM, but
            // SLIGHT then MEDIUM lists both.
            if (EffectType == StatusEffectType.SLIGHT_MELEE_DAMAGE)
            {
                if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType) &&
                    !AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(StatusEffectType.MELEE_DAMAGE_PERCENT) &&
                    !AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(StatusEffectType.MEDIUM_MELEE_DAMAGE) &&
                    !AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(StatusEffectType.GREAT_MELEE_DAMAGE))
                {
                    AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
                }
            }
            else if (EffectType == StatusEffectType.MEDIUM_MELEE_DAMAGE)
            {
                if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType) &&
                    !AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(StatusEffectType.MELEE_DAMAGE_PERCENT) &&
                    !AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(StatusEffectType.GREAT_MELEE_DAMAGE))
                {
                    AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
                }
            }
            else
            {
                if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(StatusEffectType.MELEE_DAMAGE_PERCENT) &&
                    !AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
                {
                    AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
                }
            }
        }
    }
}
