/*
 * Sets the entity's ChargeOnStep to Intensity on every call. Because the value is assigned, not
 * added, the last such effect applied each round wins.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ChargeOnStep : StatusEffect
    {
        public STATUS_ChargeOnStep(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            AffectedLivingEntity.LivingEntityStatusEffects.ChargeOnStep = Intensity;
        }
    }
}
