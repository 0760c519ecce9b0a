/*
 * Charges the entity's alien energy at Intensity per minute and lists the effect for display once.
 */
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_XeniteEnergyRegen : StatusEffect
    {
        public STATUS_XeniteEnergyRegen(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                 float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Dividing seconds by 60 makes Intensity a per-minute rate: Intensity 30 gives 0.5 per
            // second, about 0.008 in a 16 ms frame.
            ChargeAlienEnergy(AffectedLivingEntity, (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 60.0f * Intensity);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
