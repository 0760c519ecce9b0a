/*
 * Lowers spell cost by subtracting Intensity from the entity's SpellCost on each application. It
 * also lists the effect for display once.
 */
using System;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_SpellCost : StatusEffect
    {
        public STATUS_SpellCost(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                       float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Subtracted, unlike most modifiers here, so a positive Intensity of 0.1 lowers the
            // stored cost by 0.1.
            AffectedLivingEntity.LivingEntityStatusEffects.SpellCost -= Intensity;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
