/*
 * Fires a gravity-affected metal projectile, from either a launch angle or a ready-made velocity,
 * with a persistent particle trail in flight. When it strikes a solid tile whose upper neighbour
 * is open, it irradiates that tile, but only when not connected to a remote server. Tile and
 * entity impacts both play an explosion effect. Drawing layers a faded motion trail under the
 * sprite, which is turned to face its velocity.
 */
using System;

using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SignsOfLife.Entities
{
    class EnergyEgg : Projectile
    {

        static string _name = "Energy Egg";

        static string _textureName = "buffmechington_energyegg";
        static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private Texture2D _texture;

        /// <summary>
        /// Particle ID reserved once per egg and reused by every Update call, so the persistent
        /// trail effect stays tied to this projectile.
        /// </summary>
        private int _pIDEgg;

        public EnergyEgg( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _name, x, y, width, height, owner, null, gunDamageModifier )
        {
            _speed = 9.0f;

            // Radians become degrees shifted by -90 before conversion to a direction, and the
            // scaled result is added to, not assigned over, whatever Velocity the base constructor
            // left.
            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ENERGY_EGG;
            NoticesGravity = true;

            MinDamage = 15.0f;
            MaxDamage = 15.0f;

            _texture = ContentHandler.GetTexture( _texturePath );

            _spriteBounds = ContentHandler.GetCompiledRectangle( _textureMapPath, _textureName );

            _pIDEgg = ParticleHandler.GetNextParticleID();

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public EnergyEgg( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _name, x, y, width, height, owner, null, gunDamageModifier )
        {
            Velocity = velocity;

            // Speed is derived from the given velocity, e.g. (3, 4) gives 5, so _speed stays
            // consistent with Velocity.
            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ENERGY_EGG;
            NoticesGravity = true;

            MinDamage = 15.0f;
            MaxDamage = 15.0f;

            _texture = ContentHandler.GetTexture( _texturePath );

            _spriteBounds = ContentHandler.GetCompiledRectangle( _textureMapPath, _textureName );

            _pIDEgg = ParticleHandler.GetNextParticleID();

            ProjectileMaterial = ProjectileMaterial.METAL;

            // Only this constructor sets a motion-blur length; the angle constructor keeps the
            // base value.
            _motionBlurAmount = 10;
        }

        public override void Update( Map map, GameTime gameTime )
        {
            base.Update( map, gameTime );

            ParticleHandler.TriggerManagedPersistent( _pIDEgg, "ParticleEffects/buffmechington_energyegg", Pos, ParticleDepth.OVER_LIGHTING );
        }

        public override void Collided( IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint )
        {
            base.Collided( collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint );

            // Tile changes happen only when not connected to a remote server; the explosion effect
            // at the end still plays either way.
            if ( NetworkUtils.IsConnectedToRemoteServer == false )
            {
                Tile tile = _map.GetTileUnsafe( collidedTileLoc.X, collidedTileLoc.Y );

                if ( tile.IsAir() == false )
                {

                    // Guards the upper-neighbour lookup, because GetTileUnsafe is given no other
                    // bounds check here; a hit on row 0 never irradiates.
                    if ( ( collidedTileLoc.Y - 1 >= 0 ) )
                    {
                        Tile tileBeingBuildInto = _map.GetTileUnsafe( collidedTileLoc.X, collidedTileLoc.Y - 1 );

                        if ( tileBeingBuildInto.IsAir() )
                        {
                            // The struck tile itself is irradiated, not the open one above it: a
                            // hit at (10, 4) with (10, 3) empty irradiates (10, 4) with 5000.
                            _map.GetChunkAtTile( collidedTileLoc.X, collidedTileLoc.Y ).IrradiateTile( collidedTileLoc.X, collidedTileLoc.Y, 5000 );
                        }
                    }
                }

            }

            ParticleHandler.TriggerManagedOnce("ParticleEffects/buffmechington_energyegg_explosion", Pos, ParticleDepth.OVER_LIGHTING);
        }

        public override void HitLivingEntity( LivingEntity lE, Vector2 collisionPoint )
        {
            base.HitLivingEntity( lE, collisionPoint );
            ParticleHandler.TriggerManagedOnce( "ParticleEffects/buffmechington_energyegg_explosion", Pos, ParticleDepth.OVER_LIGHTING );
        }

        public override void DrawInWorld( SpriteBatch spriteBatch )
        {
            float xOffset = _map.DetermineEntityLoopOffsetX( this );

            // Each trail entry holds position in X and Y, rotation in Z and alpha in W, and is
            // drawn twice at 35% of its alpha, once shifted back by one velocity step.
            foreach ( Vector4 blurVec in _previousPositionsRotationsAndAlpha )
            {
                spriteBatch.Draw( _texture, new Vector2( xOffset + blurVec.X, blurVec.Y ) - Velocity, _spriteBounds, Color.White * blurVec.W * 0.35f, blurVec.Z, new Vector2( Width / 2f, Height / 2f ), Vector2.One, SpriteEffects.None, 0 );
                spriteBatch.Draw( _texture, new Vector2( xOffset + blurVec.X, blurVec.Y ), _spriteBounds, Color.White * blurVec.W * 0.35f, blurVec.Z, new Vector2( Width / 2f, Height / 2f ), Vector2.One, SpriteEffects.None, 0 );
            }

            // Rotation is -atan2(vx, vy) minus about π/2, so velocity (0, 1) gives -π/2 and (1, 0)
            // gives -π; the centre origin plus the half-size position offset spins the sprite
            // about its box centre.
            spriteBatch.Draw( _texture, new Vector2( X + Width / 2, Y + Height / 2 ), _spriteBounds, Color.White, -(float)Math.Atan2( _vel.X, _vel.Y ) - 1.5707f, new Vector2( Width / 2f, Height / 2f ), new Vector2( 1.0f, 1.0f ), SpriteEffects.None, 0 );
        }
    }
}
