using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    /// <summary>
    /// Slows the target and anchors goo strands from points on its body to the nearest solid tile.
    /// Intensity caps how many strands may exist at once.
    /// </summary>
    class STATUS_AntGoo : StatusEffect
    {
        public STATUS_AntGoo(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            // Each instance takes its own particle ID, so every goo effect drives its own
            // persistent emitter.
            _pIDAntGoo = ParticleHandler.GetNextParticleID();
        }

        int _pIDAntGoo;

        int _msToNextStrand;

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            StatusEffect.Slow(AffectedLivingEntity, .4f);
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
                ParticleHandler.TriggerManagedPersistent(_pIDAntGoo, "ParticleEffects/status_ant_goo", AffectedLivingEntity.CurGlobalCenter, ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);
            }
            // The countdown starts at 0, so the first frame tries to spawn a strand at once. Later
            // spawns come every 150 to 299 ms.
            _msToNextStrand -= gameTime.ElapsedGameTime.Milliseconds;
            if (_msToNextStrand <= 0)
            {
                _msToNextStrand = Utils.MathUtils.random.Next(150, 300);
                // The cast truncates toward zero. An intensity of 2.9 allows 2 strands, and
                // anything below 1 allows none.
                int num = (int)this.Intensity;
                int count = AffectedLivingEntity.LivingEntityStatusEffects._antGooStrands.Count;
                if (count < num)
                {
                    // This loop runs once. It exists so that break can leave the strand attempt
                    // without leaving the method.
                    for (int i = 0; i < 1; i++)
                    {
                        int count2 = AffectedLivingEntity.LivingEntityStatusEffects._antGooAttachBones.Count;
                        int index = Utils.MathUtils.random.Next(count2);
                        string text = "";
                        Rectangle rectangle;
                        Vector2 vector = Vector2.Zero;
                        // With no attach bones configured, a rigged entity falls back to a random
                        // bone. Anything else gets no strand this tick.
                        if (count2 <= 0)
                        {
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
                                // text stays empty and the offset stays zero.
                                if (riggedEntity._animationPlayer.Animations[riggedEntity._animationPlayer.CurrentAnimation].Keyframes[0].Bones.Count > index)
                                {
                                    text = riggedEntity._animationPlayer.Animations[riggedEntity._animationPlayer.CurrentAnimation].Keyframes[0].Bones[index].Name;
                                    // Next(8) yields 0..7, so each axis offset falls in -4..3.
                                    vector = new Vector2(-4 + Utils.MathUtils.random.Next(8), -4 + Utils.MathUtils.random.Next(8));
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            text = AffectedLivingEntity.LivingEntityStatusEffects._antGooAttachBones[index];
                            rectangle = AffectedLivingEntity.LivingEntityStatusEffects._antGooAttachOffsetBounds[index];
                            vector = new Vector2(rectangle.X + Utils.MathUtils.random.Next(rectangle.Width), rectangle.Y + Utils.MathUtils.random.Next(rectangle.Height));
                        }
                        Vector2 vector2 = AffectedLivingEntity.CurGlobalCenter;
                        if (AffectedLivingEntity is RiggedEntity)
                        {
                            vector2 = (AffectedLivingEntity as RiggedEntity).GetGlobalBonePosition(text, vector);
                        }
                        // The direction is pi plus or minus up to pi/4, which is a 90 degree cone
                        // around the angle pi.
                        float num2 = (float)Math.PI;
                        if (Utils.MathUtils.random.NextDouble() < 0.5)
                        {
                            num2 += (float)(Utils.MathUtils.random.NextDouble() * 3.141592653589793 / 4.0);
                        }
                        else
                        {
                            num2 -= (float)(Utils.MathUtils.random.NextDouble() * 3.141592653589793 / 4.0);
                        }
                        Vector2 vector3 = Utils.GeomUtils.angleRadToVector(num2);
                        int num3 = 20;
                        int num4 = 0;
                        bool flag = false;
                        Vector2 vector4 = vector2;
                        // This probes 20 steps of 8 units, so a strand reaches at most 160 units
                        // to a non-air tile. If no tile is hit, no strand is added.
                        while (num4 < num3)
                        {
                            vector4 += vector3 * 8f;
                            if (!AffectedLivingEntity._map.GetTileAtPoint(vector4).IsAir())
                            {
                                flag = true;
                                break;
                            }
                            num4++;
                        }
                        // The Duration > 1000 check keeps the lower bound of Next(1000, min(2500,
                        // Duration)) under its upper bound. For example, Duration 1800 gives a
                        // strand lifetime of 1000..1799 ms.
                        if (flag && Duration > 1000f)
                        {
                            AffectedLivingEntity.LivingEntityStatusEffects._antGooStrands.Add(new AntGooStrand(Utils.MathUtils.random.Next(1000, Math.Min(2500, (int)Duration)), (float)Utils.MathUtils.random.NextDouble() * 0.5f + 0.5f, text, vector, vector4));
                        }
                    }
                }
            }
        }
    }
}
