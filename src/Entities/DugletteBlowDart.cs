/*
 * Fires a metal blow dart, aimed either by a rotation or by a ready velocity, that ignores the
 * Duglette family and pierces armour fully but can still glance off it. A struck living entity is
 * made to bleed when it can bleed and is a rigged entity. Damage is left at whatever the base
 * Projectile sets. Drawing renders a faded trail and the head without checking whether the dart is
 * dead.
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
    class DugletteBlowDart : Projectile
    {

        private static String _projectileName = "Blow Dart";

        private static string _textureName = "dart_blowpipe";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private Texture2D _texture;
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        /// <summary>
        /// Creates a new Dart projectile
        /// </summary>
        public DugletteBlowDart(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_projectileName, x, y, width, height, owner, null, gunDamageModifier)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            this._speed = 40;
            // The rotation is converted to degrees and shifted by -90 before becoming a direction,
            // which is scaled by 40 and added to the base velocity.
            Vector2 path = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            this.Velocity += path * _speed;
            this.ProjectileType = ProjectileType.BLOW_DART;
            this.ProjectileMaterial = ProjectileMaterial.METAL;
            this.HarmsMobs = true;
            this._ignoreFamily = DynamicEntityType.Duglette;
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
            this.ArmorPiercingFlat = 1f;
            this.ArmorPiercingPercent = 1f;
            // This dart may glance off armour even though both piercing values are 1.
            this.GlancesOffArmor = true;
            this._motionBlurAmount = 10;
        }
        /// <summary>
        /// Creates a new Dart projectile with the given velocity
        /// </summary>
        public DugletteBlowDart(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1f)
            : base(_projectileName, x, y, width, height, owner, null, gunDamageModifier)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            this.Velocity = velocity;
            // The speed is read back from the given velocity, e.g. (0, 25) gives 25.
            this._speed = Velocity.Length();

            this.ProjectileType = ProjectileType.BLOW_DART;
            this.ProjectileMaterial = ProjectileMaterial.METAL;
            this.HarmsMobs = true;
            this._ignoreFamily = DynamicEntityType.Duglette;
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
            this.ArmorPiercingFlat = 1f;
            this.ArmorPiercingPercent = 1f;
            this.GlancesOffArmor = true;
            this._motionBlurAmount = 10;
        }
        /// <summary>
        /// Updates this Dart
        /// </summary>
        public override void Update(Maps.Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(map, gameTime);
        }

        public override void ApplyEffects(LivingEntity lE, Vector2 collisionPoint, Bone bone)
        {
            // Both checks must pass: the target must report CanBleed and also be a RiggedEntity,
            // since InflictBleed takes a rigged entity and the bone that was hit. Any other target
            // gets no effect here.
            if (lE.CanBleed)
            {
                RiggedEntity rE = lE as RiggedEntity;
                if (rE != null)
                {
                    // The impact point and bone are passed on together with the fixed values 30000
                    // and 0.6.
                    SignsOfLife.Entities.StatusEffects.StatusEffect.InflictBleed(rE, collisionPoint, bone, 30000f, 0.6f);
                }
            }
        }

        public override void Collided(Utils.IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
           
                
                float xOffSet = _map.DetermineEntityLoopOffsetX(this);
                // Each trail entry stores position (X, Y), rotation (Z) and alpha (W). It is drawn
                // twice, one velocity step apart, at 20% of its alpha and shifted by the map's
                // loop offset.
                foreach (Vector4 v in this._previousPositionsRotationsAndAlpha)
                {

                    spriteBatch.Draw(_texture, new Vector2(xOffSet + v.X, v.Y) - Velocity, _spriteBounds, Color.White * v.W * .2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(_texture, new Vector2(xOffSet + v.X, v.Y), _spriteBounds, Color.White * v.W * .2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0.0f);
                }
                // The head is drawn at full colour, rotated by -atan2(x, y) minus about π/2, so a
                // dart falling straight down at velocity (0, 40) is drawn at about -π/2.
                spriteBatch.Draw(_texture, this.Pos, _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1, 1), SpriteEffects.None, 0.0f);

            
        }
        
    }
}
