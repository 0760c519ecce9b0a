/*
 * Adds Intensity to MeleeDamagePercent on every call, so concurrent effects sum, unlike the flat
 * bonus, which keeps the largest. Once this type is listed, the melee-damage tiers applied after
 * it are not listed.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_MeleeDamagePercent : StatusEffect
    {
        public STATUS_MeleeDamagePercent(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            AffectedLivingEntity.LivingEntityStatusEffects.MeleeDamagePercent += Intensity;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
