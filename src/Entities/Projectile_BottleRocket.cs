/*
 * Fires a metal rocket that burns a 400 ms fuse and bursts when the fuse runs out, when it strikes
 * a tile, or when it hits a living entity. Each burst plays the same explosion sound and particle
 * effect at the rocket's position. A persistent trail effect follows it every frame, and drawing
 * layers a faint motion trail under the sprite, turned to face its velocity.
 */
using System;

using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Audio;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities
{
    class Projectile_BottleRocket : Projectile
    {
        static string _textureName = "firework_bottleRocket_prj";
        static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        static string _name = "Bottle Rocket";

        private Texture2D _texture;
        private int _pID;

        /// <summary>
        /// Remaining fuse in milliseconds, counted down by elapsed game time rather than by frame
        /// count.
        /// </summary>
        private float _fuseTime = 400.0f;

        public Projectile_BottleRocket( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _name, x, y, width, height, owner, null, gunDamageModifier )
        {
            _texture = ContentHandler.GetTexture( _texturePath );
            _spriteBounds = ContentHandler.GetCompiledRectangle( _textureMapPath, _textureName );

            _speed = 30.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.BOTTLEROCKET;

            ProjectileMaterial = ProjectileMaterial.METAL;

            _pID = ParticleHandler.GetNextParticleID();
        }

        /// <summary>
        /// Velocity replaces the base value outright, and _speed is its length, so a (6, 8) launch
        /// gives speed 10.
        /// </summary>
        public Projectile_BottleRocket( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _name, x, y, width, height, owner, null, gunDamageModifier )
        {
            _texture = ContentHandler.GetTexture( _texturePath );
            _spriteBounds = ContentHandler.GetCompiledRectangle( _textureMapPath, _textureName );

            Velocity = velocity;

            _speed = Velocity.Length();

            ProjectileType = ProjectileType.BOTTLEROCKET;

            ProjectileMaterial = ProjectileMaterial.METAL;

            _pID = ParticleHandler.GetNextParticleID();
        }

        public override void Update( Map map, GameTime gameTime )
        {
            base.Update( map, gameTime );

            // At a steady 60 frames per second about 16.7 ms pass per Update, so the fuse expires
            // on roughly the 24th update; the countdown runs after base.Update has already moved
            // the rocket.
            _fuseTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if(_fuseTime <= 0)
            {
                IsDead = true;

                AudioHandler.PlayPositionalSoundFX("bottle_rocket_explode", Pos, 0);

                ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_bottleRocket", Pos, ParticleDepth.OVER_LIGHTING);
            }

            // The trail effect is still triggered on the frame the fuse expires, after the burst.
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/firework_bottleRocket_trail", Pos, ParticleDepth.OVER_LIGHTING);
        }

        public override void Collided( IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint )
        {
            // Unlike HitLivingEntity, this override leaves IsDead to the base collision handling.
            base.Collided( collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint );

            AudioHandler.PlayPositionalSoundFX("bottle_rocket_explode", Pos, 0);

            ParticleHandler.TriggerManagedOnce( "ParticleEffects/firework_bottleRocket", Pos, ParticleDepth.OVER_LIGHTING );
        }

        public override void HitLivingEntity( LivingEntity lE, Vector2 collisionPoint )
        {
            base.HitLivingEntity(lE, collisionPoint);

            AudioHandler.PlayPositionalSoundFX("bottle_rocket_explode", Pos, 0);
            // Set explicitly after the base hit handling, so an entity hit always ends the rocket.
            IsDead = true;

            ParticleHandler.TriggerManagedOnce( "ParticleEffects/firework_bottleRocket", Pos, ParticleDepth.OVER_LIGHTING );
        }

        public override void DrawInWorld( SpriteBatch spriteBatch )
        {
            float xOffset = _map.DetermineEntityLoopOffsetX( this );

            foreach ( Vector4 blurVec in _previousPositionsRotationsAndAlpha )
            {
                // Trail entries carry position in X and Y, rotation in Z and alpha in W, and are
                // drawn twice at 20% alpha, the first copy shifted back one velocity step.
                spriteBatch.Draw( _texture, new Vector2( xOffset + blurVec.X, blurVec.Y ) - Velocity, _spriteBounds, Color.White * blurVec.W * 0.2f, blurVec.Z, new Vector2( Width / 2f, Height / 2f ), Vector2.One, SpriteEffects.None, 0 );
                spriteBatch.Draw( _texture, new Vector2( xOffset + blurVec.X, blurVec.Y ), _spriteBounds, Color.White * blurVec.W * 0.2f, blurVec.Z, new Vector2( Width / 2f, Height / 2f ), Vector2.One, SpriteEffects.None, 0 );
            }

            // The sprite is drawn at Pos itself with a centre origin; the rotation -atan2(vx, vy)
            // - 1.5707 turns velocity (0, 1) into -π/2.
            spriteBatch.Draw( _texture, Pos, _spriteBounds, Color.White, -(float)Math.Atan2( _vel.X, _vel.Y ) - 1.5707f, new Vector2( Width / 2f, Height / 2f ), new Vector2( 1.0f, 1.0f ), SpriteEffects.None, 0 );
        }
    }
}
