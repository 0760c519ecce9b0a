/*
 * Calls Calm(100f) on the entity on every call while the effect is active. The fixed 100 ignores
 * Intensity, so instances differ only in how long they last.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Calm : StatusEffect
    {
        public STATUS_Calm(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            AffectedLivingEntity.Calm(100f);
        }
    }
}
