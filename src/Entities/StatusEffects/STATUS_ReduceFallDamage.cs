/*
 * Lowers fall damage by setting the entity's fall damage modifier from Intensity on each
 * application.
 */
namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ReduceFallDamage : StatusEffect
    {
        public STATUS_ReduceFallDamage(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                       float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Assigned, not summed: Intensity 0.3 gives a modifier of 0.7, and with several
            // instances the last one applied wins.
            AffectedLivingEntity.LivingEntityStatusEffects.FallDamageModifier = 1.0f - Intensity;
        }
    }
}
