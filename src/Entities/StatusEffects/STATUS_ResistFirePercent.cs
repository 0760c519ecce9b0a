/*
 * Splits its work across two hooks. ApplyResists adds Intensity to the fire resist percentage.
 * ApplyEffect only lists the effect type for display, once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ResistFirePercent : StatusEffect
    {
        public STATUS_ResistFirePercent(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                          float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        public override void ApplyResists(GameTime gameTime)
        {
            base.ApplyResists(gameTime);

            // Writes FireResistPercent, separate from the flat FireResist used by
            // STATUS_ResistFire; it is summed with other sources.
            AffectedLivingEntity.LivingEntityStatusEffects.FireResistPercent += Intensity;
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
