/*
 * Passes Intensity to the base class's MeleeStaminaCost helper for the affected entity on every
 * call; that helper decides how the cost changes.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_MeleeStaminaCost : StatusEffect
    {
        public STATUS_MeleeStaminaCost(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            MeleeStaminaCost(AffectedLivingEntity, Intensity);
        }
    }
}
