/*
 * Base for burning flares, which live as projectiles with a lifetime in milliseconds. Each update
 * while alive, a flare lights a radius picked at random between its min and max and keeps its
 * trail particle going under a fixed ID. It also records its last eight positions with fading
 * alpha and starts its sound cue once. An alerting flare sends nearby xenoids after the firer on
 * the first update that finds a firer and a chunk. Collisions slow the flare and stop its fall
 * rather than killing it, and the cue is stopped when it dies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A burning flare: it flies under gravity, comes to rest where it lands and burns for its
    /// lifetime, lighting the area with a flickering radius, trailing its particle effect and
    /// hissing while it burns. Flares that alert aliens draw nearby xenoids to whoever fired them.
    /// </summary>
    abstract class Flare : Projectile
    {
        /// <summary>
        /// ALERT_RANGE is in world units. TRAIL_SAMPLES caps how many past positions are kept.
        /// </summary>
        private const float ALERT_RANGE = 800f;
        private const int TRAIL_SAMPLES = 8;

        protected bool _alertsAliens;
        protected Cue _cue;
        public bool PlayDurationSoundFX;
        protected List<Vector4> _previousPositionsRotationsAndAlpha = new List<Vector4>();

        private Texture2D _flareTexture;
        private string _trailParticlePath;
        private int _pIDTrail;
        private int _lightRadiusMin;
        private int _lightRadiusMax;
        /// <summary>
        /// Set as soon as an alert runs, so each flare alerts at most once.
        /// </summary>
        private bool _alerted;

        public Flare(string name, float x, float y, Vector2 velocity, LivingEntity owner, string trailParticlePath, int lifeTimeMS, int lightRadiusMin, int lightRadiusMax, bool playDurationSoundFX)
            : base(name, x, y, velocity, ContentHandler.GetCompiledRectangle("SpriteSheets/InventorySpriteSheetMap", "flare_lit"), owner)
        {
            _flareTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            _trailParticlePath = trailParticlePath;
            _pIDTrail = ParticleHandler.GetNextParticleID();
            _lightRadiusMin = lightRadiusMin;
            _lightRadiusMax = lightRadiusMax;
            PlayDurationSoundFX = playDurationSoundFX;
            MaxLifeTime = lifeTimeMS;
            LifeTime = lifeTimeMS;
            NoticesGravity = true;
            // Because of this, hitting a tile does not kill the flare; it burns until its lifetime
            // runs out or it is killed another way.
            _diesOnCollision = false;
            ProjectileType = ProjectileType.FLARE;
            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
            // StopSound clears _cue, so calling it here and again in MakeDeadOrDying does nothing
            // the second time.
            if (IsDead)
            {
                StopSound();
                return;
            }

            if (_lightRadiusMax > 0)
            {
                float flicker = (float)MathUtils.random.NextDouble();
                // A new random flicker is rolled every frame. For example, min 3, max 7 and a roll
                // of 0.5 give a radius of 5. A max of 0 turns the light off.
                map.NaiveLightRadiusDynamic(CurGlobalCenter, _lightRadiusMin + (_lightRadiusMax - _lightRadiusMin) * flicker);
            }
            if (_trailParticlePath != null)
            {
                // The particle ID taken in the constructor is reused on every frame.
                ParticleHandler.TriggerManagedPersistent(_pIDTrail, _trailParticlePath, CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            }

            // The newest sample goes to the front. X and Y hold the position, Z the rotation
            // worked out from velocity, and W the alpha set below.
            _previousPositionsRotationsAndAlpha.Insert(0, new Vector4(Pos.X, Pos.Y, -(float)Math.Atan2(VelX, VelY) - MathHelper.PiOver2, 1f));
            if (_previousPositionsRotationsAndAlpha.Count > TRAIL_SAMPLES)
                _previousPositionsRotationsAndAlpha.RemoveAt(TRAIL_SAMPLES);
            for (int i = 0; i < _previousPositionsRotationsAndAlpha.Count; i++)
            {
                Vector4 sample = _previousPositionsRotationsAndAlpha[i];
                // Alpha fades linearly with age: index 0 gets 1, index 4 gets 0.5 and index 7 gets
                // 0.125. A ninth sample has already been removed above.
                sample.W = 1f - i / (float)TRAIL_SAMPLES;
                _previousPositionsRotationsAndAlpha[i] = sample;
            }

            // A null _cue means no sound is playing, so the cue starts once. It is cleared only
            // when stopped, and after death Update returns early, so it never restarts.
            if (PlayDurationSoundFX && _cue == null && SpaceGame.AUDIO_ENABLED)
            {
                _cue = AudioHandler.PlayPositionalSoundFX("FlareActive", CurGlobalCenter, 0f);
            }
            if (_alertsAliens && !_alerted)
            {
                AlertAliens(map);
            }
        }

        /// <summary>Xenoids within range turn on whoever fired the flare.</summary>
        private void AlertAliens(Map map)
        {
            LivingEntity firer = Owner as LivingEntity;
            Chunk chunk = map.GetChunkAtPoint(CurGlobalCenter);
            // Without a living firer or a chunk under the flare, _alerted stays false and the
            // alert is tried again on later updates.
            if (firer == null || chunk == null)
                return;
            _alerted = true;
            // Only xenoids already in the chunk's nearby list and within 800 units are affected.
            // Any that come into range later are not, because _alerted is already set.
            foreach (LivingEntity mob in chunk.NearbyMobs)
            {
                if (mob is Xenoid && GeomUtils.isWithin(mob.CurGlobalCenter, CurGlobalCenter, ALERT_RANGE))
                {
                    mob.PissedOffBy(firer);
                }
            }
        }

        /// <summary>A flare that hits the ground stops there and burns on.</summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // Every collision keeps 30% of the horizontal speed, so 10 becomes 3 and then 0.9.
            // Only a BOTTOM collision zeroes the vertical speed; other sides leave it to gravity.
            VelX *= 0.3f;
            if (collidedSide == BoxSide.BOTTOM)
                VelY = 0f;
        }

        public override void MakeDeadOrDying()
        {
            base.MakeDeadOrDying();
            StopSound();
        }

        private void StopSound()
        {
            if (_cue != null)
            {
                AudioHandler.StopCue(_cue, AudioStopOptions.Immediate);
                _cue = null;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // The map's loop offset is added to X. Since the origin is at half the sprite size,
            // the sprite is centered on that point and rotated by _rotation.
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            spriteBatch.Draw(_flareTexture, new Vector2(offsetX + X, Y), _spriteBounds, Color.White, _rotation,
                new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
        }
    }
}
