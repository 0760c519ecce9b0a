/*
 * While the effect runs, drains a player's fullness at a fixed rate. While that player still has
 * fullness left, it also sets the parasite growth rate to Intensity. Non-player entities only get
 * the display entry. ApplyLast adds nothing beyond the base behaviour.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ParasitePhaseOne : StatusEffect
    {
        private int[] _pIDReservedRegen;
        public STATUS_ParasitePhaseOne(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
                                       float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }

            var playerEntity = AffectedLivingEntity as PlayerEntity;

            if (playerEntity != null)
            {
                // 100/1800 and then /100 gives 1/1800 per second, so a full bar of 1.0 empties in
                // 1800 seconds; a 1/60 s frame removes about 0.0000093.
                const float DECREASE_PER_SECOND = 100.0f / 1800.0f;
                const float DECREASE_PER_SECOND_TO_PERCENT = DECREASE_PER_SECOND / 100.0f;

                playerEntity.FullnessPercent -= (float)(gameTime.ElapsedGameTime.TotalSeconds * DECREASE_PER_SECOND_TO_PERCENT);

                if (playerEntity.FullnessPercent <= 0.0f)
                    playerEntity.FullnessPercent = 0.0f;

            }

            // Growth is set only for a player whose fullness is above zero. Once the clamp above
            // holds fullness at 0, this assignment stops being made.
            if (playerEntity != null && playerEntity.FullnessPercent > 0.0f)
            AffectedLivingEntity.LivingEntityStatusEffects.ParasiteGrowthPerSecond = Intensity;
        }

        public override void ApplyLast(GameTime gameTime)
        {
            base.ApplyLast(gameTime);

        }
    }
}
