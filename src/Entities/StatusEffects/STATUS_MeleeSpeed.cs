/*
 * Adds Intensity to the entity's MeleeSpeedMod on every call and lists the type for display once.
 * Because the value is added, several active melee-speed effects combine into one total.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_MeleeSpeed : StatusEffect
    {
        public STATUS_MeleeSpeed(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            AffectedLivingEntity.LivingEntityStatusEffects.MeleeSpeedMod += Intensity;
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
        }
    }
}
