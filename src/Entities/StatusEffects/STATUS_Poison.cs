/*
 * Deals poison damage over time, scaled down by the target's poison resistance. The damage is
 * applied from ApplyLast rather than ApplyEffect.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Poison : StatusEffect
    {
        public STATUS_Poison(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
        }

        public override void ApplyLast(GameTime gameTime)
        {
            // Intensity is damage per second. A 16 ms frame at Intensity 10 gives 0.16, and a
            // PoisonResistPercent of 0.25 cuts that to 0.12. A resist of 1 or more makes damage
            // zero or negative, and the check below then skips the hit.
            float damage = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * Intensity;
            damage *= 1.0f - AffectedLivingEntity.LivingEntityStatusEffects.PoisonResistPercent;

            if (damage > 0.0f)
                AffectedLivingEntity.DealDamage(damage, 0.0f, 1.0f, null, DamageType.POISON, AffectedLivingEntity.CurGlobalCenter, null);
        }
    }
}
