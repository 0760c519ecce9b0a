/*
 * Adds Intensity to the entity's Vulnerability on each application and lists the effect type for
 * display once.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Vulnerability : StatusEffect
    {
        public STATUS_Vulnerability(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                    float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Summed across active instances: 0.2 and 0.3 add 0.5 to the field on each
            // application.
            AffectedLivingEntity.LivingEntityStatusEffects.Vulnerability += Intensity;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
