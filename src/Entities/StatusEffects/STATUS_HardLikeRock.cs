/*
 * Adds no behaviour of its own: each call only runs the base ApplyEffect, so an instance does
 * nothing beyond what the base class does for every effect.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_HardLikeRock : StatusEffect
    {
        public STATUS_HardLikeRock(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
        }
    }
}
