/*
 * Sets the entity's static capacitor intensity to this effect's Intensity on each application.
 */
namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_StaticCapacitor : StatusEffect
    {
        public STATUS_StaticCapacitor(LivingEntity affectedLivingEntity, StatusEffectType effectType,
            float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            // Assignment, so with two instances the one applied last decides the value rather than
            // their sum.
            AffectedLivingEntity.LivingEntityStatusEffects.StaticCapacitorIntensity = Intensity;
        }
    }
}
