/*
 * Tops up a player's fullness and lists the effect for display. Both happen in one branch, which
 * runs only on applications where the effect type is not already on the display list. Non-player
 * entities only get the display entry.
 */
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.StatusEffects
{
    class Status_RidiculouslyFull : StatusEffect
    {
        private int[] _pIDReservedRegen;

        public Status_RidiculouslyFull(LivingEntity affectedLivingEntity, StatusEffectType effectType,
            float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDReservedRegen = ParticleHandler.ReserveNextParticleIDs(5);
        }

        protected override void ApplyEffect(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);

                var playerEntity = AffectedLivingEntity as PlayerEntity;
                if (playerEntity != null)
                {
                    // Intensity is fullness per second: a 16 ms frame at Intensity 0.5 adds 0.008.
                    // The result is capped at 1.0.
                    playerEntity.FullnessPercent += (float)(gameTime.ElapsedGameTime.TotalSeconds * Intensity);

                    if (playerEntity.FullnessPercent > 1.0f)
                        playerEntity.FullnessPercent = 1.0f;
                }
            }
        }

    }
}
