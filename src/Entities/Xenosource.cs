/*
 * Places a stationary xenosource pickup that plays a spawn animation, switches to idle after 1000
 * ms, and has a lifetime of 15000. Update zeroes velocity and disables gravity every frame before
 * the base step. The first living entity to touch it, other than the five listed protoxenoid
 * types, receives a XENOLITH status effect. That touch also starts a 3500 ms despawn during which
 * the pickup fades and shrinks before being marked dead. It deals zero damage and draws through
 * its own animation player with the camera transform.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Prefabs.StaticPrefabs;
using System;
using Demina;
using Newtonsoft.Json;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class Xenosource : Projectile
    {
        private static string _name = "Xenosource"; // Name of item (literal).
        /// <summary>
        /// Set once the pickup first collides with a tile.
        /// </summary>
        public bool _hitGround;

        /// <summary>
        /// The despawn countdown is in milliseconds; zero means no despawn has started.
        /// </summary>
        private int _removeTimeRemaining;

        private AnimationPlayer _animationPlayer;

        private int _timeTillIdle = 1000;
        private float _scale = 1f;

        /// <summary>
        /// Latches after the first qualifying touch, so the status effect and despawn start only
        /// once.
        /// </summary>
        private bool hit = false;

        public Xenosource(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _speed = 0;

            this.ProjectileType = ProjectileType.CRAWLER_DART;

            _animationPlayer = new AnimationPlayer();
            _animationPlayer.AddAnimation("spawn", ContentHandler.GetAnimation("Animations/Xenoid/xenosource_pickup/xenosource_pickup_spawn"));
            _animationPlayer.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Xenoid/xenosource_pickup/xenosource_pickup_idle"));
            _animationPlayer.AddAnimation("despawn", ContentHandler.GetAnimation("Animations/Xenoid/xenosource_pickup/xenosource_pickup_despawn"));

            _animationPlayer.StartAnimation("spawn", false);

            MinDamage = 0;
            MaxDamage = 0;

            MaxLifeTime = 15000;
            LifeTime = 15000;

            _ignoreLivingEntityTypes.Add(LivingEntityType.PROTOXENOID_CRAB);
            _ignoreLivingEntityTypes.Add(LivingEntityType.PROTOXENOID_HOUND);
            _ignoreLivingEntityTypes.Add(LivingEntityType.PROTOXENOID_POD);
            _ignoreLivingEntityTypes.Add(LivingEntityType.PROTOXENOID_ROTAMOID);
            _ignoreLivingEntityTypes.Add(LivingEntityType.PROTOXENOID_SLUG);

            this.ProjectileMaterial = ProjectileMaterial.METAL; // Default.
            // HarmsOwner stays false from construction until the first tile collision switches it
            // on.
            HarmsOwner = false;
            Bounces = true;
            _ownSpriteBatch = true;
        }

        public override void Update(SignsOfLife.Maps.Map map, GameTime gameTime)
        {
            _animationPlayer.Update(gameTime);

            if (_timeTillIdle > 0)
            {
                // This counts down elapsed milliseconds, and the idle transition, blended over
                // 0.25, fires only on the frame the counter first reaches zero or below.
                _timeTillIdle -= gameTime.ElapsedGameTime.Milliseconds;
                if (_timeTillIdle <= 0)
                {
                    _animationPlayer.TransitionToAnimation("idle", 0.25f);
                }
            }

            if (_removeTimeRemaining > 0)
            {
                _removeTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
                if (_removeTimeRemaining <= 0)
                {
                    // Returning here skips the base update on the frame the pickup dies.
                    this.IsDead = true;
                    return;
                }

                // Scale fades linearly with the countdown, so 1750 ms left gives 0.5; DrawInWorld
                // applies it to both tint and size.
                _scale = _removeTimeRemaining / 3500f;
            }

            this.VelX = 0;
            this.VelY = 0;

            NoticesGravity = false;

            base.Update(map, gameTime);
        }

        protected override void LifetimeExpired()
        {
            // Expiry only plays a break particle effect.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/generic_break", this.Pos, ParticleDepth.UNDER_LIGHTING);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            HarmsOwner = true;
            // A collision clears the colliding flag, records the landing and halts the pickup in
            // place.
            _isColliding = false;
            _hitGround = true;
            this.VelX = 0;
            this.VelY = 0;
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            // Base handling runs first, even for ignored types and repeat touches.
            base.HitLivingEntity(lE, collisionPoint);

            if (hit || _ignoreLivingEntityTypes.Contains(lE.LivingEntityType))
                return;

            hit = true;
            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenosource_pickup", this.Pos, ParticleDepth.OVER_LIGHTING);
            _animationPlayer.StartAnimation("despawn", true);
            _removeTimeRemaining = 3500;

            lE.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.XENOLITH, lE, 1000, 1, false, false));
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float xOffset = _map.DetermineEntityLoopOffsetX(this);

            // The drawing includes the animation offsets and the loop offset, and passes the
            // camera transformation because this entity uses its own sprite batch.
            _animationPlayer.Draw(spriteBatch, new Vector2(xOffset + X + _animationOffsetX, Y + _animationOffsetY), false, false, 0f, Color.White * _scale, new Vector2(_scale), SpaceGame.GetCamera().get_transformation());
        }
    }
}
