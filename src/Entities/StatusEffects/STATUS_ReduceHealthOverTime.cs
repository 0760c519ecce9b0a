/*
 * Adds Intensity to the entity's health regeneration reduction on each application. Nothing is
 * added to the display list.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ReduceHealthOverTime : StatusEffect
    {
        public STATUS_ReduceHealthOverTime(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                           float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Additive, so two instances at 0.2 contribute 0.4 together.
            AffectedLivingEntity.LivingEntityStatusEffects.HealthRegenReduction += Intensity;
        }
    }
}
