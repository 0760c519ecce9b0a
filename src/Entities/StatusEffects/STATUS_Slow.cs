/*
 * Slows the affected entity on every application. When the effect type is not yet on the display
 * list, it adds the type there. For a rigged entity with emit bones, it also fires a slow particle
 * effect at one randomly chosen bone.
 */
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Slow : StatusEffect
    {
        private int _pIDSlow;

        public STATUS_Slow(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDSlow = ParticleHandler.GetNextParticleID();
        }

        protected override void ApplyEffect(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Slowing runs before the display check and does not depend on it, so it happens on
            // every application.
            Slow(AffectedLivingEntity, Intensity);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                if (AffectedLivingEntity is RiggedEntity)
                {
                    RiggedEntity rigEntity = (RiggedEntity)AffectedLivingEntity;
                    // A rig with no emit bones gets no particle but still receives the display
                    // entry below, as do entities that are not rigged.
                    if (rigEntity._particleEmitBoneIDs.Count > 0)
                    {
                        int randIndex = MathUtils.random.Next(0, rigEntity._particleEmitBoneIDs.Count);
                        int boneID = rigEntity._particleEmitBoneIDs[randIndex];
                        // Jitters the spawn point by -10 up to just under +10 on each axis; a bone
                        // at (100, 50) spawns somewhere from (90, 40) to nearly (110, 60).
                        Vector2 pos = rigEntity.GetGlobalBoneOrigin(boneID) + new Vector2(
                            (float)(MathUtils.random.NextDouble() * 20 - 10),
                            (float)(MathUtils.random.NextDouble() * 20 - 10));


                        ParticleHandler.TriggerManagedPersistent(_pIDSlow, "ParticleEffects/status_pupa_spit",
                            pos, ParticleDepth.OVER_LIGHTING);

                    }
                }
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }
    }
}
