/*
 * Adds Intensity to the entity's throw power modifier on each application. No display entry is
 * added.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ThrowPower : StatusEffect
    {
        public STATUS_ThrowPower(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                 float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Additive, so two 0.25 effects contribute 0.5 between them.
            AffectedLivingEntity.LivingEntityStatusEffects.ThrowPowerModifier += Intensity;
        }
    }
}
