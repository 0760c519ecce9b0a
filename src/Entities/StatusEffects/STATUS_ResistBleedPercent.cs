/*
 * Splits its work across two hooks. ApplyResists adds Intensity to the bleed resist percentage.
 * ApplyEffect only lists the effect type for display, once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ResistBleedPercent : StatusEffect
    {
        public STATUS_ResistBleedPercent(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                         float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        public override void ApplyResists(GameTime gameTime)
        {
            base.ApplyResists(gameTime);

            // Added rather than assigned, so this resist combines with any other bleed resist
            // source on the entity.
            AffectedLivingEntity.LivingEntityStatusEffects.BleedResistPercent += Intensity;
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
