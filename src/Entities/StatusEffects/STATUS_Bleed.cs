/*
 * Makes the entity bleed. ApplyEffect randomly spawns blood particles at the affected bone or
 * offset point and lists the type for display. ApplyLast deals BLEED damage in proportion to
 * elapsed time. The spawn point comes from the base class's _affectedBoneName and _affectedOffset.
 * Entities that are neither rigged nor sprite-animated spawn particles at the zero vector.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Bleed : StatusEffect
    {
        public STATUS_Bleed(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // The chance per call is Intensity/30. Intensity 15 gives a 50% chance on each call,
            // and 30 or more spawns a particle on every call.
            float spawnChance = Intensity / 30f;
            if (MathUtils.random.NextDouble() < spawnChance)
            {
                Vector2 spawnPos = Vector2.Zero;

                if (AffectedLivingEntity is RiggedEntity)
                {
                    RiggedEntity riggedEntity = this.AffectedLivingEntity as RiggedEntity;
                    spawnPos = riggedEntity.GetGlobalBonePosition(_affectedBoneName, _affectedOffset);
                }
                else
                {
                    // The centre computed below is never used. The spawn point is the centre plus
                    // the offset, rotated by the entity's rotation.
                    if (AffectedLivingEntity is SpriteAnimatedDynamicEntity)
                    {
                        SpriteAnimatedDynamicEntity spriteAnimatedDynamicEntity = this.AffectedLivingEntity as SpriteAnimatedDynamicEntity;
                        Vector2 center = new Vector2(spriteAnimatedDynamicEntity.X + spriteAnimatedDynamicEntity.Width * 0.5f, spriteAnimatedDynamicEntity.Y + (float)spriteAnimatedDynamicEntity.Height * 0.5f);
                        spawnPos = GeomUtils.rotatePoint(this.AffectedLivingEntity.CurGlobalCenter + this._affectedOffset, this.AffectedLivingEntity.CurGlobalCenter, this.AffectedLivingEntity.Rotation);
                    }
                }

                float speed = AffectedLivingEntity.Velocity.Length();
                float velocityAngle = GeomUtils.DirectionVector2AngleRad(new Vector2(0f, 1f) + AffectedLivingEntity.Velocity);
                float angle = (float)Math.PI;
                // The speed is fixed at 1. The measured velocity and velocityAngle do not affect
                // the particle.
                speed = 1f;
                float angleSpread = (float)Math.PI / 4f;
                // Adds a uniform spread of ±π/4 around π.
                angle += (float)((MathUtils.random.NextDouble() * (double)angleSpread * 2.0) - (double)angleSpread);
                BloodParticle particle = new BloodParticle(this.AffectedLivingEntity, spawnPos, GeomUtils.angleRadToVector(angle) * speed, this.AffectedLivingEntity.BloodColor);
                // Random starting rotation between 0 and 2π.
                particle._rotation = (float)(MathUtils.random.NextDouble() * 6.283185307179586);

                // Particles go into the map's below-lighting manual list rather than through
                // ParticleHandler, so this effect holds no ID for them.
                this.AffectedLivingEntity._map.BelowLightingManualParticles.Add(particle);
            }

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            }
        }

        public override void ApplyLast(GameTime gameTime)
        {
            base.ApplyLast(gameTime);

            // Intensity is damage per second scaled by frame time. Intensity 6 over a 16 ms frame
            // deals 0.096.
            float damage = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * Intensity;

            AffectedLivingEntity.DealDamage(damage, 0f, 1f, null, DamageType.BLEED, this.AffectedLivingEntity.CurGlobalCenter, null, null);
        }
    }
}
