/*
 * Fires a straight-flying spike, drawn from the inventory sprite sheet, that deals a fixed 15
 * damage. It plays an impact particle after the base Projectile handles a hit, whether the hit is
 * on a tile or on a living entity. Drawing adds a fading trail built from the positions the base
 * class records.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities
{
    class CrawlerShieldProjectile : Projectile
    {

        private static String _name = "Crawler Shield Projectile";

        private static string _textureName = "crawler_shield_primarySpike";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private Texture2D _texture;
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        /// <summary>
        /// Creates a new Crawler Shield projectile
        /// </summary>
        public CrawlerShieldProjectile(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier = 1f)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            this._speed = 40;
            // The rotation is converted to degrees and shifted by -90 before becoming a direction,
            // so an input of 0 radians yields the vector for -90 degrees; this is scaled by 40 and
            // added to the base velocity.
            Vector2 path = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            this.Velocity += path * _speed;
            this.ProjectileType = ProjectileType.CRAWLER_SHIELD_PROJECTILE;

            this.MinDamage = 15;
            this.MaxDamage = 15;
            _texture = ContentHandler.GetTexture(_texturePath);
            // The source rectangle is looked up by name in the sheet's map, so the name and the
            // map path must match the content.
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
           
        }

        /// <summary>
        /// Updates this projectile.
        /// </summary>
        public override void Update(Maps.Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            
            base.Update(map, gameTime);
        }

        public override void Collided(Utils.IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/crawler_shield_primarySpikeImpact", this.Pos, ParticleDepth.UNDER_LIGHTING);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/crawler_shield_primarySpikeImpact", this.Pos, ParticleDepth.UNDER_LIGHTING);
        }


        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Nothing is drawn once the projectile is dead or dying.
            if (!IsDead && !Dying)
            {

               
                float xOffSet = _map.DetermineEntityLoopOffsetX(this);
                // Each entry holds position in X and Y, rotation in Z and alpha in W. Each is
                // drawn twice, once one velocity step behind, at a fifth of its stored alpha.
                foreach (Vector4 v in this._previousPositionsRotationsAndAlpha)
                    {

                        spriteBatch.Draw(_texture, new Vector2(xOffSet + v.X, v.Y) - Velocity, _spriteBounds, Color.White * v.W * .2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0.0f);
                        spriteBatch.Draw(_texture, new Vector2(xOffSet + v.X, v.Y), _spriteBounds, Color.White * v.W * .2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0.0f);
                    }
                    // The head is drawn at full colour and rotated from the current velocity,
                    // centred on half the width and height.
                    spriteBatch.Draw(_texture, this.Pos, _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1, 1), SpriteEffects.None, 0.0f);
                
            }
        }
        
    }
}
