/*
 * Splits its work across two hooks. ApplyResists adds Intensity to the entity's flat fire resist.
 * ApplyEffect only lists the effect type for display, once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ResistFire : StatusEffect
    {
        public STATUS_ResistFire(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                          float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        public override void ApplyResists(GameTime gameTime)
        {
            base.ApplyResists(gameTime);

            // Writes the flat FireResist field, not FireResistPercent, which
            // STATUS_ResistFirePercent raises instead.
            AffectedLivingEntity.LivingEntityStatusEffects.FireResist += Intensity;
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
