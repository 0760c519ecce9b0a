/*
 * Fires a fast energy-damage shot that lights the map around itself each frame, survives up to a
 * set number of living-entity hits, and is drawn only as its motion trail, shrinking as hits
 * accumulate. HitSoFar records each hit and is read both by the hit logic, to decide survival, and
 * by drawing, to set the scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Maps;
using SignsOfLife.Utils;

using SignsOfLife.Particles;

namespace SignsOfLife.Entities
{
    class EnergySlicerBullet : Projectile
    {
        static string _name = "Energy Slicer Projectile";
        static string _textureName = "energy_slicer_bullet";
        static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private Texture2D _projectileTexture;
        private Rectangle _projectileBounds;
        private int _pIDCharge;
        private Vector2 _lastPosition;
        private Vector2 _secondToLastPosition;

        /// <summary>
        /// Number of recorded hits at which a hit stops reviving the projectile.
        /// </summary>
        public int MaxNumHits = 3;
        public List< LivingEntity > HitSoFar = new List<LivingEntity>();

        public EnergySlicerBullet( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _name, x, y, width, height, owner, null, gunDamageModifier )
        {
            _projectileTexture = ContentHandler.GetTexture( _texturePath );
            _projectileBounds = ContentHandler.GetItemTextureBounds( _textureName );

            _speed = 80.0f;
            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_9MM;
            DamageType = DamageType.ENERGY;

            MinDamage = 10.0f;
            MaxDamage = 15.0f;

            _pIDCharge = ParticleHandler.GetNextParticleID();

            // Both history fields start at the spawn position so they hold a valid value before
            // the first Update.
            _lastPosition = _secondToLastPosition = Pos;

            _motionBlurAmount = 20;

            _rotatesToVelocity = true;

            _simpleTileCollisions = true;
        }

        public override void Update( Map map, GameTime gameTime )
        {
            // The shift runs before base.Update moves the shot, so _lastPosition holds where this
            // frame began and _secondToLastPosition where the previous one began.
            _secondToLastPosition = _lastPosition;
            _lastPosition = _pos;

            base.Update( map, gameTime );

            map.NaiveLightRadiusDynamic( Pos, 3);
        }

        public override void Collided( IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint )
        {
            base.Collided( collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint );

            ParticleHandler.TriggerManagedOnce( "ParticleEffects/energy_slicer_impact_test", Pos, ParticleDepth.OVER_LIGHTING );
        }

        public override void HitLivingEntity( LivingEntity lE, Vector2 collisionPoint )
        {
            base.HitLivingEntity(lE, collisionPoint);

            HitSoFar.Add(lE);
            // Revives the shot after the base handling while fewer than MaxNumHits hits are
            // recorded: hits one and two keep it alive, and on the third whatever IsDead the base
            // left stands. Add does not check for duplicates, so repeat hits on one entity also
            // count.
            if(HitSoFar.Count < MaxNumHits)
            {
                IsDead = false;
            }

            ParticleHandler.TriggerManagedOnce( "ParticleEffects/energy_slicer_impact_test", Pos, ParticleDepth.OVER_LIGHTING );
        }

        public override void DrawInWorld( SpriteBatch spriteBatch )
        {
            // The float cast avoids integer division; with MaxNumHits 3 the factor runs 1, 0.67,
            // 0.33 and then 0 after three hits, and it scales the trail sprites rather than their
            // alpha.
            float pctAlpha = 1.0f - ((float)HitSoFar.Count / MaxNumHits);
            float xOffset = _map.DetermineEntityLoopOffsetX( this );

            foreach ( Vector4 blurVec in _previousPositionsRotationsAndAlpha )
            {
                // No sprite is drawn at the current position, and the origin at the middle of the
                // right edge makes each trail image rotate about that point.
                spriteBatch.Draw( _projectileTexture, new Vector2( xOffset + blurVec.X, blurVec.Y ), _projectileBounds, Color.White * blurVec.W * 0.35f, blurVec.Z, new Vector2( Width, Height / 2f ), Vector2.One * pctAlpha, SpriteEffects.None, 0 );
            }
        }
    }
}
