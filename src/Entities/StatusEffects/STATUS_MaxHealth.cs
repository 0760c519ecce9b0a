/*
 * Passes Intensity to the base class's MaxHealth helper for the affected entity on every call;
 * that helper decides how the maximum changes.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_MaxHealth : StatusEffect
    {
        public STATUS_MaxHealth(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            MaxHealth(AffectedLivingEntity, Intensity);
        }
    }
}
