/*
 * Defines an armor-piercing gauss slug of 50 damage that can pass through up to three distinct
 * living entities. Each update feeds the motion-blur trail before moving through the base class.
 * On a hit, entities already in HitSoFar are skipped, and IsDead is reset after the base hit until
 * the limit is reached. Drawing renders only the blurred trail, which shrinks with each entity
 * hit.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class GaussSlug : Projectile
    {
        private static string _name = "Gauss Slug Projectile";

        //we are from SpaceGame's InventorySpriteSheet
        private static string _textureName = "sphere_bot_slug_hot";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private Texture2D _projectileTexture;
        private Rectangle _projectileBounds;

        private Vector2 _lastPosition;
        private Vector2 _secondToLastPosition;

        public int MaxNumHits = 3;
        public List<LivingEntity> HitSoFar = new List<LivingEntity>();

        public GaussSlug(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier = 1.0f)
        : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _projectileTexture = ContentHandler.GetTexture(_texturePath);
            _projectileBounds = ContentHandler.GetItemTextureBounds(_textureName);

            _speed = 120;

            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.GAUSS_SLUG;
            MinDamage = 50;
            MaxDamage = 50;

            ArmorPiercingPercent = 0.5f;

            _lastPosition = _secondToLastPosition = Pos;

            // Rotation is fixed once from the launch velocity; velocity (0, 120) gives atan2(0,
            // 120) = 0 and a rotation of -1.5707.
            _rotation = -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f;

            _motionBlurAmount = 20;
        }

        public GaussSlug(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _projectileTexture = ContentHandler.GetTexture(_texturePath);
            _projectileBounds = ContentHandler.GetItemTextureBounds(_textureName);

            Velocity = velocity;

            // _speed is derived from the supplied velocity's length instead of a fixed 120.
            _speed = Velocity.Length();

            ProjectileType = ProjectileType.GAUSS_SLUG;
            MinDamage = 50;
            MaxDamage = 50;

            ArmorPiercingPercent = 0.5f;

            _secondToLastPosition = _lastPosition = Pos;

            _rotation = -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f;
        }


        public override void Update(Map map, GameTime gameTime)
        {
            // Runs before both the position-history shift and base.Update.
            HandleMotionBlur(gameTime, 20);

            _secondToLastPosition = _lastPosition;
            _lastPosition = _pos;

            base.Update(map, gameTime);

        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
        }


        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {

            //make sure we don't hit the same enemy twice!
            if (HitSoFar.Contains(lE))
            { return; }

            base.HitLivingEntity(lE, collisionPoint);

            bool dampenPenetration = false;
            // A hit on a player whose _justHitRig flag is set stops penetration, whatever the
            // count.
            if (lE is PlayerEntity pE && pE._justHitRig)
            {
                dampenPenetration = true;
            }
            // Recorded after the base hit, so later overlaps with the same entity return early at
            // the check above.
            HitSoFar.Add(lE);

            // Resetting IsDead after the base hit keeps the slug flying. The first and second hits
            // leave Count at 1 and 2, below 3, while the third makes Count 3 and the reset is
            // skipped.
            if (!dampenPenetration && HitSoFar.Count < MaxNumHits)
            {
                IsDead = false;
            }
        }


        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Scale shrinks with hits: 0 hits give 1, one hit gives 2/3 and two hits give 1/3.
            float newScale = 1.0f - ((float)HitSoFar.Count / (float)MaxNumHits);
            float calculatedOffset = _map.DetermineEntityLoopOffsetX(this);

            foreach (Vector4 posAndRot in _previousPositionsRotationsAndAlpha)
            {
                // Trail entries are drawn at half their stored alpha (W), with rotation Z and the
                // origin at (Width, Height / 2).
                spriteBatch.Draw(_projectileTexture, new Vector2(calculatedOffset + posAndRot.X, posAndRot.Y), _projectileBounds, Color.White * posAndRot.W * 0.5f, posAndRot.Z, new Vector2((float)Width, (Height / 2f)), Vector2.One * newScale, SpriteEffects.None, 0f);
            }
        }
    }
}
