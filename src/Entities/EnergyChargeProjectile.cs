/*
 * Throws an energy charge that falls under half gravity and bounces off tiles instead of dying on
 * them. It glows with a light that brightens over its first second. It explodes either when it
 * bounces off a living entity or when its lifetime runs out, and both endings run the same
 * explosion, particle and sound and then mark the projectile dead. A persistent particle effect
 * follows the charge, keyed by an ID that is reserved in the constructor and passed on every
 * frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Particles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities
{
    class EnergyChargeProjectile : Projectile
    {
        private static string _name = "Energy Charge Projectile";
        private static float LIFETIME_AFTER_HIT = 3000;
        private static float LIFETIME = 20000;

        //FIELDS
        private Texture2D _itemTexture;
        private Rectangle _baseSpriteBounds;
        private float _spriteTransitionTime = 150;
        private bool _bouncing = true;
        private bool _bounce;
        private float _curSpriteTransitionTime;
        private float _overlayAlpha;
        private float _curTime;
        private float _curTimeAfterHit;
        private bool _hasHit;
        private bool _hasExploded;
        private float _rotSpeed = ((float)Math.PI * 2) * .015625f;
        private int _pIDCharge;

        private int _fuseTime;
        private float _lightPercent;

        /// <summary>
        /// Power 10 and range 4 are passed to the map's explosion on both detonation paths.
        /// </summary>
        private float _lightExplosionVal = 3;
        private float _explosionPower = 10;
        private float _explosionRange = 4;

        public EnergyChargeProjectile(float x, float y, int width, int height, float rotation, LivingEntity owner, Vector2 velocity, float gunDamageModifier) :
            base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            // With speed 0, the rotation-derived path adds nothing, so the launch velocity is
            // exactly the velocity argument.
            _speed = 0;
            Velocity = velocity;
            Vector2 path = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += path * _speed;
            NoticesGravity = true;
            ProjectileType = ProjectileType.BULLET;

            MinDamage = 4;
            MaxDamage = 4;

            _itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            _baseSpriteBounds = ContentHandler.GetItemTextureBounds("energy_glove_projectile_default");

            _pIDCharge = ParticleHandler.GetNextParticleID();

            Bounces = true;
            GravityMod = .5f;

            // Tile hits do not kill the charge, so the charge ends through LifetimeExpired when
            // this lifetime runs out.
            LifeTime = 4000;
            _diesOnCollision = false;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            // Elapsed seconds accumulate and are clamped to 1, so the light radius climbs from 0
            // to 5 over the first second; after 500 ms the radius is 2.5.
            _lightPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);
            if (_lightPercent > 1) _lightPercent = 1;
            map.NaiveLightRadiusDynamic(Pos + new Vector2(Width/2, Height/2), _lightPercent * 5);
            // A bounce off a living entity detonates the charge before the base update runs.
            // HitLivingEntity is called with a null entity and the current position.
            if (_bouncedEntity)
            {
                HitLivingEntity(null, Pos);
            }
            base.Update(map, gameTime);

            ParticleHandler.TriggerManagedPersistent(_pIDCharge, "ParticleEffects/energy_glove_fullCharge", Pos + new Vector2(Width/2, Height/2), ParticleDepth.OVER_LIGHTING);
        }

        /// <summary>
        /// While _bouncing is set, the overlay alpha ping-pongs between 0 and 1 over 150 ms each
        /// way; at 75 ms the alpha is 0.5. If _bouncing is false, the time climbs to 150 and stays
        /// there, leaving the alpha at 1.
        /// </summary>
        private void UpdateAnimation(GameTime gameTime)
        {
            if (_hasExploded) return;
            if (!_bouncing || !_bounce)
            {
                _curSpriteTransitionTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_curSpriteTransitionTime >= _spriteTransitionTime)
                {
                    _curSpriteTransitionTime = _spriteTransitionTime;
                    _bounce = true;
                }
            }
            else
            {
                _curSpriteTransitionTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_curSpriteTransitionTime <= 0)
                {
                    _curSpriteTransitionTime = 0;
                    _bounce = false;
                }
            }
            _overlayAlpha = _curSpriteTransitionTime / _spriteTransitionTime;
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            // The explosion is placed at Pos, while the particle is placed at the hitbox centre;
            // lE is null when this is reached from Update.
            _map.BetterExplosion(Pos, _explosionPower, _explosionRange, false, false, null);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/energy_glove_explosion_medium", Pos + new Vector2(Width/2, Height/2), ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("energy_glove_explosion", Pos);
            IsDead = true;
        }

        protected override void LifetimeExpired()
        {
            _map.BetterExplosion(Pos, _explosionPower, _explosionRange, false, false, null);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/energy_glove_explosion_medium", Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("energy_glove_explosion", Pos);
            IsDead = true;
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (!_hasExploded)
            {
                float xOffSet = _map.DetermineEntityLoopOffsetX(this);
                foreach (Vector4 v in this._previousPositionsRotationsAndAlpha)
                {
                    // Trail entries are drawn at 15% of their alpha and centred on the hitbox:
                    // half the width and height are added, and half the sprite bounds serve as the
                    // origin. Width/2 is integer division, so a width of 9 adds 4.
                    spriteBatch.Draw(_itemTexture, new Vector2(xOffSet + v.X, v.Y) + new Vector2(Width / 2, Height / 2), _baseSpriteBounds, Color.White * v.W * .15f, v.Z, new Vector2(_baseSpriteBounds.Width / 2, _baseSpriteBounds.Height / 2), Vector2.One, SpriteEffects.None, 0.0f);
                }
                spriteBatch.Draw(_itemTexture, Pos + new Vector2(Width/2, Height/2), _baseSpriteBounds, Color.White, _rotation, new Vector2(_baseSpriteBounds.Width / 2, _baseSpriteBounds.Height / 2), 1, SpriteEffects.None, 0.0f);
            }
        }

    }
}
