/*
 * Defines an energy-damage rifle shot of 25 damage launched at speed 80 from a rotation. Each
 * update records the pre-move position, moves through the base class and lights a small dynamic
 * radius at the new position. Terrain and entity impacts spawn a full-charge impact effect drawn
 * over lighting. Drawing renders only the recorded motion trail, shrunk according to how many
 * entities are listed in HitSoFar.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities {
    class EnergyRifleProjectile : Projectile {
        private static string _name = "Energy Rifle Projectile";

        //we are from SpaceGame's InventorySpriteSheet
        private static string _textureName = "energy_rifle_bullet";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private Texture2D _projectileTexture;
        private Rectangle _projectileBounds;

        private int _pIDCharge;

        private Vector2 _lastPosition;
        private Vector2 _secondToLastPosition;

        private int _shotType;

        /// <summary>
        /// Used as the divisor for the draw scale in DrawInWorld.
        /// </summary>
        public int MaxNumHits = 3;
        public List<LivingEntity> HitSoFar = new List<LivingEntity>();

        public EnergyRifleProjectile(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier, int shotType = 0)
        : base(_name, x, y, width, height, owner, null, gunDamageModifier) {
            _shotType = shotType;

            _projectileTexture = ContentHandler.GetTexture(_texturePath);
            _projectileBounds = ContentHandler.GetItemTextureBounds(_textureName);

            _speed = 80;

            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.ROUND_9MM;
            DamageType = DamageType.ENERGY;
            MinDamage = 25;
            MaxDamage = 25;

            _pIDCharge = ParticleHandler.GetNextParticleID();

            _lastPosition = _secondToLastPosition = Pos;

            _motionBlurAmount = 20;

        }


        public override void Update(Map map, GameTime gameTime) {

            // The history is shifted before base.Update moves the shot, so _lastPosition holds
            // this frame's starting position and _secondToLastPosition the previous frame's.
            _secondToLastPosition = _lastPosition;
            _lastPosition = _pos;

            base.Update(map, gameTime);

            // Called after the move so the light follows the shot's new position.
            map.NaiveLightRadiusDynamic(Pos, 3.0f);

        }
      
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/energy_rifle_fullCharge_impact", Pos, ParticleDepth.OVER_LIGHTING);

        }


        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint) {

            base.HitLivingEntity(lE, collisionPoint);

            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/energy_rifle_fullCharge_impact", Pos, ParticleDepth.OVER_LIGHTING);
        }


        public override void DrawInWorld(SpriteBatch spriteBatch) {
            // Scale is 1 while HitSoFar is empty and drops by a third per entry; e.g. 2 entries
            // give 1 - 2/3 = 1/3.
            float newScale = 1.0f - ((float)HitSoFar.Count / (float)MaxNumHits);
            float calculatedOffset = _map.DetermineEntityLoopOffsetX(this);

            foreach (Vector4 posAndRot in _previousPositionsRotationsAndAlpha) {
                // Each Vector4 holds X, Y, rotation (Z) and alpha (W). Entries are drawn at 35% of
                // their alpha and shifted by the map's loop offset, with the origin at (Width,
                // Height / 2) so the sprite's right-middle sits on the recorded point.
                spriteBatch.Draw(_projectileTexture, new Vector2(calculatedOffset + posAndRot.X, posAndRot.Y), _projectileBounds, Color.White * posAndRot.W * 0.35f, posAndRot.Z, new Vector2((float)Width, (Height / 2f)), Vector2.One * newScale, SpriteEffects.None, 0f);
            }
        }
    }
}
