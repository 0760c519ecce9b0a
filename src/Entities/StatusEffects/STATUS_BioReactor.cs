/*
 * Adds Intensity to the additive energy regeneration on every call, but only for a player whose
 * fullness is above zero. Other entities, and players at zero fullness, get nothing.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_BioReactor : StatusEffect
    {
        public STATUS_BioReactor(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {

        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            PlayerEntity playerEntity = AffectedLivingEntity as PlayerEntity;
            if (playerEntity != null && playerEntity.FullnessPercent > 0)
                playerEntity.LivingEntityStatusEffects.EnergyRegenAdditive += Intensity;
        }
    }
}
