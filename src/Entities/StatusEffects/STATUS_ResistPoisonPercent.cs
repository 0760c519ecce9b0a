/*
 * Splits its work across two hooks. ApplyResists adds Intensity to the poison resist percentage.
 * ApplyEffect only lists the effect type for display, once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ResistPoisonPercent : StatusEffect
    {
        public STATUS_ResistPoisonPercent(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                         float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        public override void ApplyResists(GameTime gameTime)
        {
            base.ApplyResists(gameTime);

            // STATUS_Poison multiplies its damage by 1 minus PoisonResistPercent. So Intensity
            // 0.25 here cuts that damage by a quarter, and a total of 1 or more stops it.
            AffectedLivingEntity.LivingEntityStatusEffects.PoisonResistPercent += Intensity;
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
