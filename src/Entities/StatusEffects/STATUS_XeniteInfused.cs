/*
 * Sets the entity's XeniteInfused flag to true on each application. Nothing in this class sets it
 * back to false.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_XeniteInfused : StatusEffect
    {
        public STATUS_XeniteInfused(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Plain assignment, so extra stacked instances change nothing further.
            AffectedLivingEntity.LivingEntityStatusEffects.XeniteInfused = true;
        }
    }
}
