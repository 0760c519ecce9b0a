/*
 * Adds Intensity to the entity's Protection value on each application and lists the effect type
 * for display once.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Protection : StatusEffect
    {
        public STATUS_Protection(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Added rather than assigned, so protection effects active at once combine: 5 and 3
            // put 8 on top of whatever the field already holds.
            AffectedLivingEntity.LivingEntityStatusEffects.Protection += Intensity;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
