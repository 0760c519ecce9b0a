/*
 * Raises ranged accuracy by adding Intensity to AccuracyModifier on each application. No display
 * entry is added.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_RangedAccuracy : StatusEffect
    {
        public STATUS_RangedAccuracy(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                     float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Additive, so stacked accuracy effects sum their intensities.
            AffectedLivingEntity.LivingEntityStatusEffects.AccuracyModifier += Intensity;
        }
    }
}
