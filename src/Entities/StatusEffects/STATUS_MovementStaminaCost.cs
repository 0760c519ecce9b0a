/*
 * Passes Intensity to the base class's MovementStaminaCost helper for the affected entity on every
 * call; that helper decides how the movement cost changes.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_MovementStaminaCost : StatusEffect
    {
        public STATUS_MovementStaminaCost(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            MovementStaminaCost(AffectedLivingEntity, Intensity);
        }
    }
}
