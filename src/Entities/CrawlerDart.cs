/*
 * Fires a crawler's dart that flies under the base Projectile physics and turns its animated
 * sprite to face its velocity while airborne. On its first tile hit it backs off, freezes in place
 * and plays a deploy animation. Both constructors set the same damage, lifetime, ignored crawler
 * types and animations. The velocity-based one also turns off dying on collision, rotating to
 * velocity and motion blur; the rotation-based one leaves these at their base values. Update and
 * Collided share _hitGround: once Collided sets it, Update stops re-aiming, so the angle stored at
 * impact is kept.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities
{
    class CrawlerDart : Projectile
    {

        /// <summary>
        /// Set by Collided on the first tile hit and never cleared here; while it is false, Update
        /// recomputes the rotation from velocity every frame.
        /// </summary>
        public bool _hitGround;

        

        private static String _name = "Crawler Dart";
        private AnimationPlayer _animationPlayer;

        /// <summary>
        /// Creates a new Dart projectile
        /// </summary>
        public CrawlerDart(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            // The rotation, in radians, becomes a direction scaled by 40. It is added to whatever
            // velocity the base constructor set rather than replacing it.
            this._speed = 40;
            Vector2 path = GeomUtils.angleRadToVector(rotation);
            this.Velocity += path * _speed;
            this.ProjectileType = ProjectileType.CRAWLER_DART;
            _animationPlayer = new AnimationPlayer();
            _animationPlayer.AddAnimation("default", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/CrawlerDart/crawler_dart_default"));
            _animationPlayer.AddAnimation("deploy", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/CrawlerDart/crawler_dart_deploy"));
            _animationPlayer.StartAnimation("default", false);

            this.MinDamage = 20;
            this.MaxDamage = 20;     
            this.MaxLifeTime = 15000;
            this.LifeTime = 15000;
            // Hits on these four crawler kinds are ignored.
            this._ignoreLivingEntityTypes.Add(LivingEntityType.CRAWLER);
            this._ignoreLivingEntityTypes.Add(LivingEntityType.CRAWLER_MEDUSA);
            this._ignoreLivingEntityTypes.Add(LivingEntityType.CRAWLER_POD);
            this._ignoreLivingEntityTypes.Add(LivingEntityType.DART_CRAWLER);
            this.ProjectileMaterial = ProjectileMaterial.ORGANIC;
            this.HarmsOwner = false;
        }

        /// <summary>
        /// Creates a new Dart projectile with the given velocity
        /// </summary>
        public CrawlerDart(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1f)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            this.Velocity = velocity;
            // The speed is read back from the given velocity, e.g. (30, 40) gives 50.
            this._speed = Velocity.Length();
            this.ProjectileType = ProjectileType.CRAWLER_DART;
            _animationPlayer = new AnimationPlayer();
            _animationPlayer.AddAnimation("default", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/CrawlerDart/crawler_dart_default"));
            _animationPlayer.AddAnimation("deploy", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/CrawlerDart/crawler_dart_deploy"));
            _animationPlayer.StartAnimation("default", false);

            this.MinDamage = 20;
            this.MaxDamage = 20;
            this.MaxLifeTime = 15000;
            this.LifeTime = 15000;
            this._ignoreLivingEntityTypes.Add(LivingEntityType.CRAWLER);
            this._ignoreLivingEntityTypes.Add(LivingEntityType.CRAWLER_MEDUSA);
            this._ignoreLivingEntityTypes.Add(LivingEntityType.CRAWLER_POD);
            this._ignoreLivingEntityTypes.Add(LivingEntityType.DART_CRAWLER);
            this.ProjectileMaterial = ProjectileMaterial.ORGANIC;
            this.HarmsOwner = false;
            this._diesOnCollision = false;
            this._rotatesToVelocity = false;
            this._hasMotionBlur = false;
        }

        /// <summary>
        /// Updates this Dart
        /// </summary>
        public override void Update(Maps.Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            _animationPlayer.Update(gameTime);
            base.Update(map, gameTime);

            if (!_hitGround)
            {
                // The angle is -atan2(x, y) minus about π/2; for a dart moving right, velocity
                // (40, 0), atan2 is π/2 and the rotation comes out near -π.
                _rotation = -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f;
            }
            
        }


        protected override void LifetimeExpired()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/generic_break", Pos, ParticleDepth.UNDER_LIGHTING);
        }

        public override void Collided(Utils.IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // Once landed, the dart may also harm the entity that fired it.
            this.HarmsOwner = true;
            _isColliding = false;
            _hitGround = true;
            // The direction must be taken before the velocity is cleared below; the dart is then
            // pulled 8 units back along its flight line, so a dart moving right shifts 8 units
            // left.
            Vector2 dir = Vector2.Normalize(Velocity);
            X -= dir.X * 8;
            Y -= dir.Y * 8;
            // The angle is fixed from the impact velocity before that velocity is zeroed, because
            // Update no longer refreshes it after _hitGround is set.
            _rotation = -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f;
            VelX = 0; VelY = 0;
            _animationPlayer.StartAnimation("deploy", false);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/generic_break", this.Pos, ParticleDepth.UNDER_LIGHTING);
        }


        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // The map's horizontal loop offset is added so the sprite lands in the right place on
            // a map that wraps in X.
            float xOffSet = _map.DetermineEntityLoopOffsetX(this);
            _animationPlayer.Draw(ref spriteBatch, Color.White, new Vector2(xOffSet + X + _animationOffsetX, Y + _animationOffsetY), _rotation);
        }
        
    }
}
