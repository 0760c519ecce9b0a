/*
 * Sets the entity on fire. ApplyEffect starts ignite particles on a rigged entity once, while the
 * type is not listed for display. ApplyLast deals HEAT damage per second equal to Intensity minus
 * the entity's fire resistance. ApplyLast does not check CanIgnite, so damage does not depend on
 * the particle setup. Five particle IDs are reserved up front: Spriter mobs use all five at random
 * sprite bones, and other rigged entities use one per bone in their list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Particles;
using SignsOfLife.Spriter;
using SignsOfLife.Utils;
using SpriterDotNet;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Fire : StatusEffect
    {
        public STATUS_Fire(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDReservedIgnite = ParticleHandler.ReserveNextParticleIDs(5);
        }

        int[] _pIDReservedIgnite;

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            // Returning here also skips adding FIRE to the display list.
            if (!AffectedLivingEntity.CanIgnite())
                return;
            float num = Intensity;
            float fireResist = AffectedLivingEntity.LivingEntityStatusEffects.FireResist;
            // Resist is subtracted from a copy of Intensity to get the effective intensity.
            // If it is zero or below, no particles appear.
            num -= fireResist;
            // Intensity 3 with resistance 3 shows no particles.
            if (num <= 0)
                return;
            if (AffectedLivingEntity is RiggedEntity && !AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                RiggedEntity riggedEntity = this.AffectedLivingEntity as RiggedEntity;
                List<int> list = new List<int>();
                list.AddRange(riggedEntity._particleEmitBoneIDs);
                // Spriter mobs place each of the five particles at the bone of a random sprite in
                // the current frame data, and the same bone can be picked more than once.
                if (riggedEntity is SpriterMob)
                {
                    SpriterMob spriterMob = riggedEntity as SpriterMob;
                    MonoGameDebugAnimator spriterAnimator = spriterMob.GetAnimator();
                    SpriterRef[] boneRefs = spriterAnimator.CurrentAnimation.MainlineKeys[0].BoneRefs;
                    int num2 = _pIDReservedIgnite.Length;
                    for (int i = 0; i < num2; i++)
                    {
                        SpriterRef spriterRef = boneRefs[MathUtils.random.Next(boneRefs.Length)];
                        SpriterObject spriterObject = spriterAnimator.FrameData.SpriteData[MathUtils.random.Next(spriterAnimator.FrameData.SpriteData.Count)];
                        Vector2 spriterGlobalBonePosition = spriterMob.GetSpriterGlobalBonePosition(spriterObject.BoneName);
                        ParticleHandler.TriggerManagedPersistent(_pIDReservedIgnite[i], "ParticleEffects/status_ignited", spriterGlobalBonePosition, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
                    }
                }
                else
                {
                    // When no emit bones are configured, two random bone indices are taken from
                    // the animation's transforms, and both may be the same.
                    if (list.Count <= 0)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            list.Add(MathUtils.random.Next(riggedEntity._animationPlayer.BoneTransformations.Length));
                        }
                    }
                    int num3 = 0;
                    foreach (int bone in list)
                    {
                        Vector2 vector = riggedEntity.GetGlobalBoneOrigin(bone);
                        ParticleHandler.TriggerManagedPersistent(_pIDReservedIgnite[num3], "ParticleEffects/status_ignited", vector, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
                        num3++;
                    }
                }
                // Non-rigged entities never reach this line, so FIRE is listed only for rigged
                // ones.
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(StatusEffectType.FIRE);
            }
        }

        public override void ApplyLast(GameTime gameTime)
        {
            base.ApplyLast(gameTime);
            // Math.Max keeps damage at zero or above. Intensity 10 with resistance 4 deals 6 per
            // second, about 0.1 over a 16.7 ms frame, while resistance 12 deals nothing.
            float damage = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * Math.Max(0f, Intensity - AffectedLivingEntity.LivingEntityStatusEffects.FireResist);

            AffectedLivingEntity.DealDamage(damage, 0f, 0f, null, DamageType.HEAT, this.AffectedLivingEntity.CurGlobalCenter, null, null);
        }
    }
}
