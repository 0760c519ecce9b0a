/*
 * Adds Intensity to the entity's spell damage on each application. It also lists the effect type
 * for display, guarded by Contains so this code never adds the type twice.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_SpellDamage : StatusEffect
    {
        public STATUS_SpellDamage(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
                                  float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Summed with any other effect writing SpellDamage, so 0.1 and 0.2 together add 0.3.
            AffectedLivingEntity.LivingEntityStatusEffects.SpellDamage += Intensity;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
