/*
 * Adds Intensity to the entity's soul drain modifier on each application, summing with other
 * instances. No display entry is added.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_SoulDrain : StatusEffect
    {
        public STATUS_SoulDrain(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Two instances at 0.1 together add 0.2 to the modifier on each application.
            AffectedLivingEntity.LivingEntityStatusEffects.SoulDrainMod += Intensity;
        }
    }
}
