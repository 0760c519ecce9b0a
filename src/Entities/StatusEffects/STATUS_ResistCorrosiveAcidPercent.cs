/*
 * Splits its work across two hooks. ApplyResists adds Intensity to the corrosive resist
 * percentage. ApplyEffect only lists the effect type for display, once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ResistCorrosiveAcidPercent : StatusEffect
    {
        public STATUS_ResistCorrosiveAcidPercent(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                         float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        public override void ApplyResists(GameTime gameTime)
        {
            base.ApplyResists(gameTime);

            // Summed with other corrosive resist sources on the entity rather than replacing them.
            AffectedLivingEntity.LivingEntityStatusEffects.CorrosiveResistPercent += Intensity;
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
