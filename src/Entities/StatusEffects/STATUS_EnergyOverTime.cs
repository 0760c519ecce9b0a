/*
 * Charges the entity with energy in proportion to elapsed time, treating Intensity as energy per
 * second, and lists the type for display once.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_EnergyOverTime : StatusEffect
    {
        public STATUS_EnergyOverTime(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            // Intensity 5 over a 16 ms frame charges 0.08.
            float energyAmoutToCharge = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * Intensity;
            Charge(AffectedLivingEntity, energyAmoutToCharge);
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(StatusEffectType.ENERGY_OVER_TIME);
            }
        }
    }
}
