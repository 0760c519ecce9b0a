/*
 * Adds Intensity to the entity's JumpHeightModifier on every call and lists the type for display
 * once. Because the value is added, concurrent jump-height effects combine.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_JumpHeight : StatusEffect
    {
        public STATUS_JumpHeight(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            AffectedLivingEntity.LivingEntityStatusEffects.JumpHeightModifier += Intensity;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
        }
    }
}
