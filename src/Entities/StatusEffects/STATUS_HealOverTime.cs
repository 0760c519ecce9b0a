/*
 * Heals the entity over time, with ApplyLast treating Intensity as health per second. On the first
 * call, while the type is not listed for display, it starts a regeneration particle at each emit
 * bone of a rigged entity. Five particle IDs are reserved at construction and used in emit-bone
 * order.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_HealOverTime : StatusEffect
    {
        public STATUS_HealOverTime(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDReservedRegen = ParticleHandler.ReserveNextParticleIDs(5);
        }

        int[] _pIDReservedRegen;

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
                // When ShowParticles is false, the type is still listed for display; only the
                // particles are skipped.
                if (ShowParticles && AffectedLivingEntity is RiggedEntity)
                {
                    RiggedEntity riggedEntity = this.AffectedLivingEntity as RiggedEntity;
                    int emitterIndex = 0;
                    foreach (int boneID in riggedEntity._particleEmitBoneIDs)
                    {
                        Vector2 bonePos = riggedEntity.GetGlobalBoneOrigin(boneID);
                        ParticleHandler.TriggerManagedPersistent(_pIDReservedRegen[emitterIndex], "ParticleEffects/status_regeneration", bonePos, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
                        emitterIndex++;
                    }
                }
            }
        }

        public override void ApplyLast(GameTime gameTime)
        {
            base.ApplyLast(gameTime);
            // Intensity 3 over a 16 ms frame heals 0.048.
            Heal(AffectedLivingEntity, (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * Intensity);
        }
    }
}
