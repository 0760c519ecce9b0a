/*
 * Fast energy bullet fired along a rotation angle at speed 80 that deals a fixed 15 energy damage
 * and lights a small radius around itself each frame. The shot type picks between normal and
 * full-charge impact particles, on tile collisions and on entity hits alike, after the base
 * handling has run. HitSoFar and MaxNumHits feed the draw step, which shrinks the blur trail as
 * more entities are recorded; the bullet is drawn only through that trail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class EnergyPistolProjectile : Projectile
    {
        private Texture2D _projectileTexture;
        private Rectangle _projectileBounds;
        private int _pIDCharge;
        /// <summary>
        /// Positions from one and two frames back, shifted at the start of each Update before the
        /// base moves the projectile.
        /// </summary>
        private Vector2 _lastPosition;
        private Vector2 _secondToLastPosition;
        private int _shotType;
        private static String _name = "Energy Pistol Projectile";
        private static String _textureName = "energy_pistol_bullet";
        private static String _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static String _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        /// <summary>
        /// Divisor for the trail scale in DrawInWorld.
        /// </summary>
        public int MaxNumHits = 3;

        /// <summary>
        /// Entities recorded as hit; their count against MaxNumHits sets the trail scale.
        /// </summary>
        public List<LivingEntity> HitSoFar = new List<LivingEntity>();

        public EnergyPistolProjectile(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier, int shotType)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            this._shotType = shotType;

            this._projectileTexture = ContentHandler.GetTexture(_texturePath);
            this._projectileBounds = ContentHandler.GetItemTextureBounds(_textureName);

            this._speed = 80;
            // Rotation is in radians; 90 degrees are subtracted before it becomes a direction
            // vector, and 80 times that direction is added to the current Velocity.
            Vector2 dir = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90d);
            Velocity += dir * _speed;
            this.ProjectileType = ProjectileType.ROUND_9MM;
            this.DamageType = DamageType.ENERGY;
            this.MinDamage = 15;
            this.MaxDamage = 15;
            _pIDCharge = ParticleHandler.GetNextParticleID();

            // Both history slots start at the spawn position.
            this._lastPosition = this._secondToLastPosition = Pos;

            this._motionBlurAmount = 20;

            this._simpleTileCollisions = true;

            this._rotatesToVelocity = true;
        }

        public override void Update(Maps.Map map, GameTime gameTime)
        {
            this._secondToLastPosition = this._lastPosition;
            this._lastPosition = this._pos;
            base.Update(map, gameTime);
            // The light of radius 3 is placed after the base update, at the position the bullet
            // has just moved to.
            map.NaiveLightRadiusDynamic(Pos, 3);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact,
            Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // Shot type 0 is the normal shot; any other value gets the full-charge impact effect.
            if (this._shotType == 0)
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/energy_pistol_normal_impact",
                    Pos, ParticleDepth.OVER_LIGHTING);
            }
            else
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/energy_pistol_fullCharge_impact",
                    Pos, ParticleDepth.OVER_LIGHTING);
            }
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            if (this._shotType == 0)
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/energy_pistol_normal_impact",
                    Pos, ParticleDepth.OVER_LIGHTING);
            }
            else
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/energy_pistol_fullCharge_impact",
                    Pos, ParticleDepth.OVER_LIGHTING);
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Falls linearly with hits: 0 hits give 1, 1 hit about 0.67 and 3 hits 0. It is used
            // as the draw scale, so the trail shrinks to nothing at MaxNumHits, and more hits than
            // that give a negative scale.
            float alpha = 1f - (((float) this.HitSoFar.Count) / (float) this.MaxNumHits);

            var xOffset = _map.DetermineEntityLoopOffsetX(this);

            foreach (var position_rotation_alpha in this._previousPositionsRotationsAndAlpha)
            {
                // Entries are drawn at 35% of their stored fade, with the origin at x = Width, y =
                // Height/2 of the source rectangle as the pivot.
                spriteBatch.Draw(_projectileTexture,
                    new Vector2(xOffset + position_rotation_alpha.X, position_rotation_alpha.Y),
                    _projectileBounds, Color.White * position_rotation_alpha.W * 0.35f,
                    position_rotation_alpha.Z,
                    new Vector2((float)this.Width, ((float)this.Height)/2f ),
                    Vector2.One*alpha,
                    SpriteEffects.None, 0f);
            }
        }
    }
}
