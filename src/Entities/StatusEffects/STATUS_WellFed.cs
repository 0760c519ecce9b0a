/*
 * Heals the entity and maximises its stamina from ApplyLast, leaving ApplyEffect to the base
 * class. It then lists WELL_FED for display once.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_WellFed : StatusEffect
    {
        public STATUS_WellFed(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
        }

        public override void ApplyLast(GameTime gameTime)
        {
            base.ApplyLast(gameTime);

            // Healing per second is Intensity times WellFedModifier: Intensity 2 with a modifier
            // of 1.5 heals 3 per second, about 0.05 in a 16 ms frame.
            Heal(AffectedLivingEntity, (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * Intensity * AffectedLivingEntity.LivingEntityStatusEffects.WellFedModifier);
            MaxStamina(AffectedLivingEntity, 100);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(StatusEffectType.WELL_FED);
            }
        }
    }
}
