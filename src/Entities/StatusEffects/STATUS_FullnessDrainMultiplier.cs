/*
 * Multiplies the entity's FullnessDrainMultiplier by Intensity on every call, so active effects
 * compound. Intensities 0.5 and 0.8 together scale it by 0.4, and an intensity of 1 changes
 * nothing.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_FullnessDrainMultiplier : StatusEffect
    {
        public STATUS_FullnessDrainMultiplier(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            AffectedLivingEntity.LivingEntityStatusEffects.FullnessDrainMultiplier *= Intensity;
        }
    }
}
