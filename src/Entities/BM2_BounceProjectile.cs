/*
 * Bouncing fragment projectile that ricochets off tiles under half gravity and explodes only on
 * touching a living entity or when its lifetime ends; ShootBalls in BM2_BombProjectile creates
 * three at a time. Update repeats the bomb's per-frame work (lifetime, persistent particle,
 * ramping light, spin by horizontal direction) and also records motion blur before the base
 * update. Collided replaces the base collision handling with its own velocity reflection and an
 * impact particle. Both detonation paths run a map explosion, a particle burst and a sound, then
 * mark the projectile dead, without spawning anything further.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.IO;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class BM2_BounceProjectile : Projectile
    {

        private Texture2D _itemTexture;
        private bool _bounce;
        private float _spriteTransitionTime = 150;
        private float _curSpriteTransitionTime;
        private float _overlayAlpha;
        private bool _bouncing = true;
        private float _curTime;
        private float _rotSpeed = 0.09817477f;
        private float _curTimeAfterHit;
        private bool _hasHit;
        private Rectangle _baseSpriteBounds;
        private bool _hasExploded;
        private int _pIDCharge;
        private static String _name = "BM2 Bounce Projectile";
        private float _lightExplosionVal = 3;
        private float _explosionPower = 10;
        private float _explosionRange = 4;
        private int _fuseTime;
        private float _lightPercent;
        private static float LIFETIME_AFTER_HIT = 3000;
        private static float LIFETIME = 20000;
        
        public BM2_BounceProjectile(float x, float y, int width, int height, float rotation, LivingEntity owner, Vector2 velocity, float gunDamageModifier = 1.0f)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _speed = 0;
            Velocity = velocity;
            // _speed is zero, so the motion is exactly the velocity handed in by the spawner.
            Vector2 dir = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90d);
            Velocity += dir * _speed;
            NoticesGravity = true;
            ProjectileType = ProjectileType.BULLET;
            this.MinDamage = 4;
            this.MaxDamage = 4;
            _itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            _baseSpriteBounds = ContentHandler.GetItemTextureBounds("bm_bounce");
            _pIDCharge = ParticleHandler.GetNextParticleID();
            this.Bounces = true;
            // Twice the bomb's gravity factor, so fragments drop back sooner.
            this.GravityMod = 0.5f;

            // Longer-lived than the bomb's 6000, so a fragment can keep bouncing well after the
            // bomb is gone.
            this.LifeTime = 16000;
            this.HarmsItems = false;
            this._ignoreLivingEntityTypes.Add(LivingEntityType.PIONEER_GARAGE_UTILITY_ARM);
        }

        public override void Update(Maps.Map map, GameTime gameTime)
        {
            HandleLifetime(gameTime);
            ParticleHandler.TriggerManagedPersistent(_pIDCharge, "ParticleEffects/bm_mk2_bounce_projectile",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);

            _lightPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);
            if (_lightPercent > 1f)
            {
                _lightPercent = 1f;
            }
            map.NaiveLightRadiusDynamic(Pos + new Vector2(Width / 2, Height / 2),
                _lightPercent * 5f);

            // An inherited bounced-entity flag turns into an entity hit with a null entity, as in
            // the bomb.
            if (this._bouncedEntity)
            {
                HitLivingEntity(null, Pos);
            }
            // Spins at 25 radians per second toward the horizontal direction; VelX of 0 spins
            // negatively.
            if (this.VelX > 0)
            {
                this._rotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d)*25f;
            }
            else
            {
                this._rotation -= (float) (gameTime.ElapsedGameTime.TotalMilliseconds/1000d)*25f;
            }
            // Records motion blur with amount 30 before the base moves the projectile; DrawInWorld
            // draws _previousPositionsRotationsAndAlpha as the trail.
            HandleMotionBlur(gameTime, 30f);
            base.Update(map, gameTime);
        }

        /// <summary>
        /// The same 150 ms ping-pong of _overlayAlpha as in the bomb.
        /// </summary>
        private void UpdateAnimation(GameTime gameTime)
        {
            if (_hasExploded)
            {
                return;
            }
            if (!_bouncing || !_bounce)
            {
                _curSpriteTransitionTime += (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
                if (_curSpriteTransitionTime >= _spriteTransitionTime)
                {
                    _curSpriteTransitionTime = _spriteTransitionTime;
                    _bounce = true;
                }
            }
            else
            {
                _curSpriteTransitionTime -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
                if (_curSpriteTransitionTime <= 0)
                {
                    _curSpriteTransitionTime = 0;
                    _bounce = false;
                }
            }
            _overlayAlpha = _curSpriteTransitionTime / _spriteTransitionTime;

        }

        /// <summary>
        /// base.Collided is never called here, so the base reaction to tiles is replaced entirely
        /// by the reflection below, and a tile never detonates a fragment.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact,
            Vector2 collisionPoint)
        {
            // NONE exits before the impact particle. Side hits reflect only the axis that was hit:
            // an impact velocity of (6, 3) on LEFT sets VelX to -6 and leaves VelY as it is.
            switch (collidedSide)
            {
                case BoxSide.NONE:
                    return;
                case BoxSide.LEFT:
                case BoxSide.RIGHT:
                    VelX = -velocityAtImpact.X;
                    
                    break;
                case BoxSide.TOP:
                    VelY = -velocityAtImpact.Y;
                    break;
                case BoxSide.BOTTOM:
                    // A BOTTOM hit ignores the impact speed and always sets VelY to -8, so every
                    // bounce from that side starts again with the same vertical speed.
                    VelY = -8;
                    break;
            }
            // The impact particle is placed at Pos, not at the centre point used by the other
            // effects.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_bounce_projectile_ground_impact",
                Pos, ParticleDepth.OVER_LIGHTING);
        }

        /// <summary>
        /// Detonates with the bounce-explosion particle and the lobber explosion sound, then dies
        /// without spawning anything.
        /// </summary>
        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            _map.BetterExplosion(this.Pos, _explosionPower, _explosionRange, Settings.EnergyWeaponsBreakBlocks == 0);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_bounce_projectile_explosion",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("xenoid_lobber_explode", Pos, 0f);
            this.IsDead = true;
        }

        /// <summary>
        /// The same detonation as an entity hit, minus the base hit handling.
        /// </summary>
        protected override void LifetimeExpired()
        {
            _map.BetterExplosion(this.Pos, _explosionPower, _explosionRange, Settings.EnergyWeaponsBreakBlocks == 0);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_bounce_projectile_explosion",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("xenoid_lobber_explode", Pos, 0f);
            this.IsDead = true;
        }
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (this._hasExploded)
            {
                return;
            }

            // The loop offset shifts only the trail copies; the live sprite below is drawn at Pos.
            var xOffset = _map.DetermineEntityLoopOffsetX(this);

            foreach (var position_rotation_alpha in this._previousPositionsRotationsAndAlpha)
            {
                spriteBatch.Draw(_itemTexture, new Vector2(xOffset + position_rotation_alpha.X, position_rotation_alpha.Y),
                                _baseSpriteBounds, Color.White * position_rotation_alpha.W * 0.15f, position_rotation_alpha.Z,
                                new Vector2(_baseSpriteBounds.Width / 2, _baseSpriteBounds.Height / 2), Vector2.One, SpriteEffects.None, 0f);
            }


            spriteBatch.Draw(_itemTexture, Pos,
                            _baseSpriteBounds, Color.White, _rotation,
                            new Vector2(_baseSpriteBounds.Width / 2, _baseSpriteBounds.Height / 2), 1, SpriteEffects.None, 0f);
        }
    }
}
