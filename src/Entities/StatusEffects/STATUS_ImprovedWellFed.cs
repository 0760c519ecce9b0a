/*
 * Adds Intensity to the entity's WellFedModifier on every call, so several active effects of this
 * kind sum into one modifier.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ImprovedWellFed : StatusEffect
    {
        public STATUS_ImprovedWellFed(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            AffectedLivingEntity.LivingEntityStatusEffects.WellFedModifier += Intensity;
        }
    }
}
