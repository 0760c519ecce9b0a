/*
 * While the effect runs, keeps the affected entity's health at no less than a quarter of its
 * maximum. For rigged entities it also starts a respawn particle effect at each of the rig's
 * particle emit bones. Five particle IDs are reserved once in the constructor and reused on every
 * trigger.
 */
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Respawn : StatusEffect
    {
        private int[] _pIDReservedRespawn;

        public STATUS_Respawn(LivingEntity affectedLivingEntity, StatusEffectType effectType,
            float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDReservedRespawn = ParticleHandler.ReserveNextParticleIDs(5);
        }

        protected override void ApplyEffect(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            // The floor is MaxHealth/4: with MaxHealth 200, health 30 is raised to 50 and health
            // 80 is left alone.
            float amtToAdjust = AffectedLivingEntity.MaxHealth / 4.0f;
            if (AffectedLivingEntity.Health < amtToAdjust) AffectedLivingEntity.Health = amtToAdjust;

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType) && AffectedLivingEntity is RiggedEntity)
            {
                RiggedEntity rig = (RiggedEntity)AffectedLivingEntity;
                int i = 0;
                foreach (int boneID in rig._particleEmitBoneIDs)
                {
                    var pos = rig.GetGlobalBoneOrigin(boneID);

                    // The bone at position n uses reserved ID n, so the loop relies on the rig
                    // listing no more than five emit bones.
                    ParticleHandler.TriggerManagedPersistent(_pIDReservedRespawn[i], "ParticleEffects/status_respawn",
                                                             pos, ParticleDepth.OVER_LIGHTING);
                    i++;
                }
            }
        }
    }
}
