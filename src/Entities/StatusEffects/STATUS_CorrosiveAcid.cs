/*
 * Deals corrosive damage over time and shows spit particles. ApplyEffect starts one persistent
 * spit particle per emit bone of a rigged entity when the effect is not yet listed for display.
 * ApplyLast deals damage scaled by frame time. Five particle IDs are reserved at construction and
 * handed out in the order of _particleEmitBoneIDs.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_CorrosiveAcid : StatusEffect
    {
        public STATUS_CorrosiveAcid(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDReservedSpit = ParticleHandler.ReserveNextParticleIDs(5);
        }

        int[] _pIDReservedSpit;

        /// <summary>
        /// Base damage per second, multiplied by Intensity. Intensity 2 gives 20 per second, about
        /// 0.33 over a 16.7 ms frame.
        /// </summary>
        float _spitterDPS = 10f;

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(StatusEffectType.SPITTER_SPIT);
                if (AffectedLivingEntity is RiggedEntity)
                {
                    RiggedEntity riggedEntity = this.AffectedLivingEntity as RiggedEntity;
                    int emitterIndex = 0;
                    foreach (int boneID in riggedEntity._particleEmitBoneIDs)
                    {
                        // Each particle starts at the bone's origin as it is at that moment.
                        Vector2 bonePos = riggedEntity.GetGlobalBoneOrigin(boneID);
                        ParticleHandler.TriggerManagedPersistent(_pIDReservedSpit[emitterIndex], "ParticleEffects/status_spit", bonePos, ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);
                        emitterIndex++;
                    }
                }
            }
        }
        public override void ApplyLast(GameTime gameTime)
        {
            base.ApplyLast(gameTime);
            float value = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * (this._spitterDPS * this.Intensity);

            this.AffectedLivingEntity.DealDamage(value, 0f, 0f, null, DamageType.CORROSIVE, this.AffectedLivingEntity.CurGlobalCenter, null, null);
        }
    }
}
