/*
 * Drains a player's fullness by Intensity per second while the effect runs. Non-player entities
 * are not affected.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_TheHunger : StatusEffect
    {
        public STATUS_TheHunger(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            var playerEntity = AffectedLivingEntity as PlayerEntity;

            if (playerEntity != null)
            {
                // At Intensity 0.01 a full bar of 1.0 empties in 100 seconds. The clamp below
                // holds it at 0 instead of letting it go negative.
                playerEntity.FullnessPercent -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * Intensity;

                if (playerEntity.FullnessPercent <= 0.0f)
                    playerEntity.FullnessPercent = 0.0f;
            }
        }
    }
}
