/*
 * Slows the entity and, while it is active, adds goo strands that tie a point on the entity to
 * nearby solid tiles, up to a count set by Intensity. On each call it starts the persistent goo
 * particle once, while the type is not yet listed for display. It also counts down a 150–299 ms
 * timer, and when the timer runs out it tries to add one strand. A strand starts at a bone
 * position plus a small offset, taken from the entity's attach-bone list or from a random
 * animation bone. Its end is found by stepping from that start toward a random angle near π until
 * a tile that is not air is hit. Strands are kept in the entity's _antGooStrands list, not in this
 * instance.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_AntGoo : StatusEffect
    {
        public STATUS_AntGoo(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            // One particle ID is reserved per instance, so the persistent goo effect is always
            // triggered under the same ID.
            _pIDAntGoo = ParticleHandler.GetNextParticleID();
        }

        int _pIDAntGoo;

        /// <summary>
        /// Countdown in milliseconds to the next strand attempt. It starts at zero, so the first
        /// call already makes an attempt.
        /// </summary>
        int _msToNextStrand;

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            // The slow is applied again on every call with a fixed 0.4 that does not depend on
            // Intensity.
            StatusEffect.Slow(AffectedLivingEntity, .4f);
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
                ParticleHandler.TriggerManagedPersistent(_pIDAntGoo, "ParticleEffects/status_ant_goo", AffectedLivingEntity.CurGlobalCenter, ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);
            }
            _msToNextStrand -= gameTime.ElapsedGameTime.Milliseconds;
            if (_msToNextStrand <= 0)
            {
                // Next(150, 300) gives 150–299 ms. The timer is reset whether or not a strand ends
                // up being added.
                _msToNextStrand = Utils.MathUtils.random.Next(150, 300);
                // Intensity is truncated to a strand cap: 3.7 allows at most three strands. The
                // count is read from the entity's list, so any strand already in that list counts
                // toward the cap.
                int maxStrands = (int)this.Intensity;
                int count = AffectedLivingEntity.LivingEntityStatusEffects._antGooStrands.Count;
                if (count < maxStrands)
                {
                    // The body runs once. The break and return inside it end the attempt without
                    // adding a strand.
                    for (int i = 0; i < 1; i++)
                    {
                        int attachBoneCount = AffectedLivingEntity.LivingEntityStatusEffects._antGooAttachBones.Count;
                        // When the attach list is empty, Next(0) returns 0, and the index is
                        // replaced in the branch below.
                        int index = Utils.MathUtils.random.Next(attachBoneCount);
                        string boneName = "";
                        Rectangle offsetBounds;
                        Vector2 boneOffset = Vector2.Zero;
                        if (attachBoneCount <= 0)
                        {
                            // Without configured attach bones, only rigged entities can get a
                            // strand; other entities skip this attempt.
                            if (!(AffectedLivingEntity is RiggedEntity))
                            {
                                break;
                            }
                            RiggedEntity riggedEntity = AffectedLivingEntity as RiggedEntity;
                            if (riggedEntity._animationPlayer.BoneTransformations != null)
                            {
                                index = Utils.MathUtils.random.Next(riggedEntity._animationPlayer.BoneTransformations.Length);
                                // The random index comes from BoneTransformations but is checked
                                // against the first keyframe's bone list. When the check fails,
                                // boneName stays empty and the offset stays zero.
                                if (riggedEntity._animationPlayer.Animations[riggedEntity._animationPlayer.CurrentAnimation].Keyframes[0].Bones.Count > index)
                                {
                                    boneName = riggedEntity._animationPlayer.Animations[riggedEntity._animationPlayer.CurrentAnimation].Keyframes[0].Bones[index].Name;
                                    // Next(8) gives 0–7, so each axis offset falls in the range -4
                                    // to 3.
                                    boneOffset = new Vector2(-4 + Utils.MathUtils.random.Next(8), -4 + Utils.MathUtils.random.Next(8));
                                }
                            }
                            else
                            {
                                // If there are no bone transforms, ApplyEffect is left entirely.
                                // The timer has already been reset, so the next try waits for it
                                // to run out again.
                                return;
                            }
                        }
                        else
                        {
                            boneName = AffectedLivingEntity.LivingEntityStatusEffects._antGooAttachBones[index];
                            // Offset bounds are matched to bones by index, so both lists must keep
                            // the same length and order.
                            offsetBounds = AffectedLivingEntity.LivingEntityStatusEffects._antGooAttachOffsetBounds[index];
                            // The offset is a random point inside the bounds. For example, bounds
                            // (-2, -6, 4, 12) give X in -2..1 and Y in -6..5.
                            boneOffset = new Vector2(offsetBounds.X + Utils.MathUtils.random.Next(offsetBounds.Width), offsetBounds.Y + Utils.MathUtils.random.Next(offsetBounds.Height));
                        }
                        // Entities that are not rigged start the strand at their centre.
                        Vector2 strandStart = AffectedLivingEntity.CurGlobalCenter;
                        if (AffectedLivingEntity is RiggedEntity)
                        {
                            strandStart = (AffectedLivingEntity as RiggedEntity).GetGlobalBonePosition(boneName, boneOffset);
                        }
                        // The angle starts at π and is moved up to π/4 either way, so probing
                        // heads within a 90-degree cone around π.
                        float angle = (float)Math.PI;
                        if (Utils.MathUtils.random.NextDouble() < 0.5)
                        {
                            angle += (float)(Utils.MathUtils.random.NextDouble() * 3.141592653589793 / 4.0);
                        }
                        else
                        {
                            angle -= (float)(Utils.MathUtils.random.NextDouble() * 3.141592653589793 / 4.0);
                        }
                        Vector2 direction = Utils.GeomUtils.angleRadToVector(angle);
                        // Twenty steps of 8 units probe at most 160 units from the start. If every
                        // sampled tile is air, no strand is added.
                        int maxProbeSteps = 20;
                        int probeStep = 0;
                        bool hitSolid = false;
                        Vector2 probePos = strandStart;
                        while (probeStep < maxProbeSteps)
                        {
                            probePos += direction * 8f;
                            if (!AffectedLivingEntity._map.GetTileAtPoint(probePos).IsAir())
                            {
                                hitSolid = true;
                                break;
                            }
                            probeStep++;
                        }
                        // A strand is added only if the effect has more than 1000 ms left. Its
                        // lifetime comes from Next(1000, min(2500, Duration)); for example,
                        // Duration 1800 gives 1000–1799 ms. The second argument is a random value
                        // in 0.5–1.0, and probePos, the first solid point hit, becomes the anchor.
                        if (hitSolid && Duration > 1000f)
                        {
                            AffectedLivingEntity.LivingEntityStatusEffects._antGooStrands.Add(new AntGooStrand(Utils.MathUtils.random.Next(1000, Math.Min(2500, (int)Duration)), (float)Utils.MathUtils.random.NextDouble() * 0.5f + 0.5f, boneName, boneOffset, probePos));
                        }
                    }
                }
            }
        }
    }
}
