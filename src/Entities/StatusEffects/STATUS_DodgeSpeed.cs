/*
 * Adds Intensity to the entity's DodgeSpeedMod on every call and lists the type for display once.
 * Because the value is added, several active dodge-speed effects combine into one total.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_DodgeSpeed : StatusEffect
    {
        public STATUS_DodgeSpeed(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            AffectedLivingEntity.LivingEntityStatusEffects.DodgeSpeedMod += Intensity;
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
        }
    }
}
