/*
 * Splits its work across two hooks. ApplyResists adds Intensity to the entity's poison gas resist
 * percentage. ApplyEffect only lists the effect type for display, once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ResistSulfurGasPercent : StatusEffect
    {
        public STATUS_ResistSulfurGasPercent(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                             float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        public override void ApplyResists(GameTime gameTime)
        {
            base.ApplyResists(gameTime);

            // Writes PoisonGasResistPercent, separate from PoisonResistPercent, which
            // STATUS_Poison reads.
            AffectedLivingEntity.LivingEntityStatusEffects.PoisonGasResistPercent += Intensity;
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
