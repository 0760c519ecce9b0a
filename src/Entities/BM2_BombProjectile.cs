/*
 * Lobbed bomb projectile that glows, spins toward its horizontal direction and falls with
 * GravityMod 0.25, then detonates on a tile collision, on touching a living entity, or when its
 * lifetime runs out. Each of those three paths runs the same sequence: a map explosion with this
 * projectile's power and range, an explosion particle effect and a positional sound, followed by
 * ShootBalls, which adds three BM2_BounceProjectile instances to the top projectile list. Update
 * feeds a persistent charge particle and a growing light each frame before handing movement to the
 * base Projectile. DrawInWorld paints faded trail copies and then the main sprite, rotated about
 * its centre.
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
    class BM2_BombProjectile : Projectile
    {

        private Texture2D _itemTexture;
        private bool _bounce;
        /// <summary>
        /// Length in milliseconds of one overlay fade in UpdateAnimation; _curSpriteTransitionTime
        /// moves between 0 and this value.
        /// </summary>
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
        /// <summary>
        /// Particle ID reserved once in the constructor, so every Update passes the same ID to
        /// TriggerManagedPersistent.
        /// </summary>
        private int _pIDCharge;
        private static String _name = "BM2 Bomb Projectile";
        private float _lightExplosionVal = 3;
        /// <summary>
        /// Power and range are passed unchanged to BetterExplosion by all three detonation paths.
        /// </summary>
        private float _explosionPower = 10;
        private float _explosionRange = 4;
        private int _fuseTime;
        /// <summary>
        /// Grows from 0 to 1 over the first second and scales the light radius.
        /// </summary>
        private float _lightPercent;
        private static float LIFETIME_AFTER_HIT = 3000;
        private static float LIFETIME = 20000;
        
        public BM2_BombProjectile(float x, float y, int width, int height, float rotation, LivingEntity owner, Vector2 velocity, float gunDamageModifier = 1.0f)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _speed = 0;
            Velocity = velocity;
            // With _speed set to zero, the rotation-derived direction adds nothing, so the
            // starting motion is exactly the velocity argument and the rotation argument has no
            // effect on it.
            Vector2 dir = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90d);
            Velocity += dir * _speed;
            NoticesGravity = true;
            ProjectileType = ProjectileType.BULLET;
            this.MinDamage = 4;
            this.MaxDamage = 4;
            _itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            _baseSpriteBounds = ContentHandler.GetItemTextureBounds("bm_bigBall");
            _pIDCharge = ParticleHandler.GetNextParticleID();
            this.Bounces = true;
            this.GravityMod = 0.25f;

            // Lifetime value for the base class; LifetimeExpired below is this class's detonation
            // path for when it runs out.
            this.LifeTime = 6000;
            this.HarmsItems = false;
            this._ignoreLivingEntityTypes.Add(LivingEntityType.PIONEER_GARAGE_UTILITY_ARM);

            // The sprite does not align with its velocity; Update spins it by hand instead.
            this._rotatesToVelocity = false;
        }

        public override void Update(Maps.Map map, GameTime gameTime)
        {
            // Lifetime is advanced before any other work this frame.
            HandleLifetime(gameTime);
            ParticleHandler.TriggerManagedPersistent(_pIDCharge, "ParticleEffects/bm_mk2_bigBall_fullCharge",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);

            // Elapsed seconds are added and capped at 1, so the light radius _lightPercent * 5
            // reaches 5 one second after spawn; at 500 ms it is 2.5.
            _lightPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);
            if (_lightPercent > 1f)
            {
                _lightPercent = 1f;
            }
            map.NaiveLightRadiusDynamic(Pos + new Vector2(Width / 2, Height / 2),
                _lightPercent * 5f);

            // _bouncedEntity is an inherited flag; when it is set the bomb handles it as an entity
            // hit, passing null as the entity and its own position as the contact point.
            if (this._bouncedEntity)
            {
                HitLivingEntity(null, Pos);
            }

            // Spins at 25 radians per second, with the sign chosen by horizontal direction; at 60
            // frames per second that is about 0.42 rad per frame, and a VelX of exactly 0 takes
            // the negative branch.
            if (this.VelX > 0)
            {
                this._rotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 25f;
            }
            else
            {
                this._rotation -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 25f;
            }
            // Base movement runs only after this frame's light and spin are set.
            base.Update(map, gameTime);
        }

        /// <summary>
        /// Ping-pongs _curSpriteTransitionTime between 0 and 150 ms and turns it into
        /// _overlayAlpha: while _bounce is false the time climbs to 150 and flips _bounce to true,
        /// then it falls back to 0 and flips it to false. At 75 ms the alpha is 0.5. Since
        /// _bouncing stays true in this class, _bounce alone picks the direction.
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

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact,
            Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // The last argument to BetterExplosion is true only when
            // Settings.EnergyWeaponsBreakBlocks is 0; the base collision handling has already run
            // at this point.
            _map.BetterExplosion(this.Pos, _explosionPower, _explosionRange, Settings.EnergyWeaponsBreakBlocks == 0);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_bigBall_explosion",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("bm_mk2_bigBall_explosion", Pos, 0f);
            ShootBalls();
        }

        /// <summary>
        /// Spawns three bounce projectiles at the bomb's position, each with its own random angle
        /// and speed.
        /// </summary>
        private void ShootBalls()
        {
            var numBallsToShoot = 3;
            float rotToShootAround = 0;

            for (int i = 0; i < numBallsToShoot; i++)
            {
                var rangeRad = (float) Math.PI/2;
                float newRot = (float)(MathUtils.random.NextDouble() * rangeRad);
                // The angle is rotToShootAround minus π/4 plus a random value in [0, π/2), so
                // around 0 the directions fall in [-π/4, π/4); the speed is 5 plus a random value
                // in [0, 10). Random draws of 0.5 and 0.2 give angle 0 and speed 7.
                Vector2 vecToShootBalls = GeomUtils.angleRadToVector(rotToShootAround - rangeRad/2f + newRot) * (5 + (float)(MathUtils.random.NextDouble() * 10));
                // Owner as LivingEntity gives null when the owner is some other entity type; the
                // passed rotation 0 has no effect, because the ball's constructor multiplies
                // direction by a zero speed.
                Projectile bm2Ball = new BM2_BounceProjectile(Pos.X, Pos.Y, 1, 1, 0, Owner as LivingEntity, vecToShootBalls, 1f);
                // Appended to the end of the top list with this bomb's map.
                EntityHandler.AddTopProjectile(_map, bm2Ball);

            }
        }

        /// <summary>
        /// lE is null when Update calls this for a bounced entity; base hit handling runs first,
        /// then detonation, death and the spawned balls.
        /// </summary>
        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            _map.BetterExplosion(this.Pos, _explosionPower, _explosionRange, Settings.EnergyWeaponsBreakBlocks == 0);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_bigBall_explosion",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("bm_mk2_bigBall_explosion", Pos, 0f);
            this.IsDead = true;
            ShootBalls();
        }

        /// <summary>
        /// The same detonation as an entity hit, without the base hit handling.
        /// </summary>
        protected override void LifetimeExpired()
        {
            _map.BetterExplosion(this.Pos, _explosionPower, _explosionRange, Settings.EnergyWeaponsBreakBlocks == 0);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_bigBall_explosion",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("bm_mk2_bigBall_explosion", Pos, 0f);
            this.IsDead = true;
            ShootBalls();
        }
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (this._hasExploded)
            {
                return;
            }

            var xOffset = _map.DetermineEntityLoopOffsetX(this);

            
            foreach (var position_rotation_alpha in this._previousPositionsRotationsAndAlpha)
            {
                // Each trail entry holds its position in X and Y, its rotation in Z and its fade
                // in W; it is drawn at 15% of that fade, with the map loop offset added to X only.
                spriteBatch.Draw(_itemTexture, new Vector2(xOffset + position_rotation_alpha.X, position_rotation_alpha.Y),
                                _baseSpriteBounds, Color.White * position_rotation_alpha.W * 0.15f, position_rotation_alpha.Z,
                                new Vector2(_baseSpriteBounds.Width / 2, _baseSpriteBounds.Height / 2), Vector2.One, SpriteEffects.None, 0f);
            }


            // The live sprite is drawn at Pos without the loop offset, pivoting on the centre of
            // the source rectangle by _rotation.
            spriteBatch.Draw(_itemTexture, Pos,
                            _baseSpriteBounds, Color.White, _rotation,
                            new Vector2(_baseSpriteBounds.Width / 2, _baseSpriteBounds.Height / 2), 1, SpriteEffects.None, 0f);
        }
    }
}
