/*
 * Fires a metal dart that flies straight, ignores the Duglette family and deals 1 damage with full
 * armour piercing. Its main effect is in ApplyEffects: a player it hits is knocked out, holstered
 * and downed, the game state is put to sleep, and a scanning drone that fired it is sent back.
 * Other living entities get only the base hit. Drawing matches the other darts, with a faded trail
 * behind the head.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Particles;
using SignsOfLife.States;

namespace SignsOfLife.Entities
{
    class DroneTranqDart : Projectile
    {

        private static String _projectileName = "Blow Dart";

        private static string _textureName = "dart_blowpipe";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private Texture2D _texture;
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        /// <summary>
        /// Creates a new Dart projectile
        /// </summary>
        public DroneTranqDart(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_projectileName, x, y, width, height, owner, null, gunDamageModifier)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            this._speed = 40;
            // The rotation is shifted by -90 degrees before becoming a direction, which is scaled
            // by 40 and added to the base velocity.
            Vector2 path = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            this.Velocity += path * _speed;
            this.ProjectileType = ProjectileType.BLOW_DART;
            this.ProjectileMaterial = ProjectileMaterial.METAL;
            this.HarmsMobs = true;
            this._ignoreFamily = DynamicEntityType.Duglette;
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
            // Both piercing values are 1 and glancing is switched off, so armour neither reduces
            // nor deflects this dart as far as these settings go.
            this.ArmorPiercingFlat = 1f;
            this.ArmorPiercingPercent = 1f;
            this.GlancesOffArmor = false;
            this.MinDamage = 1;
            this.MaxDamage = 1;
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
            // Only players get the knockout, and the type test keeps the cast below from yielding
            // null.
            if (lE is PlayerEntity)
            {
                PlayerEntity pE = lE as PlayerEntity;
                // These steps set the knockout pose and hold it: the override timeout and the
                // disrupt time both use 18000, and the head-match time copies the disrupt time, so
                // all three run for the same span.
                pE._animationPlayer.TransitionToAnimation("knockout", 0.1f);
                pE.holster();
                pE._playingOverrideAnimation = true;
                pE._overrideTimeout = 18000;
                    pE.Downed = true;
                pE.DisruptTime = 18000;
                pE._headMatchAnimationTime = pE.DisruptTime;
                // Sleep starts only when the current state is a GameState; in any other state the
                // player is still downed, but no sleep begins.
                if (SpaceGame.GetState() is GameState)
                {
                    GameState gs = SpaceGame.GetState() as GameState;
                    gs.StartSleep(true);
                    gs._sleepAction = "moveToScreen";
                }

                // The cast gives null for any other owner, so only a drone owner is told to
                // return.
                ScanningDrone sd = Owner as ScanningDrone;
                if (sd != null)
                {
                    sd.ReturnToBase = true;
                }
                

            }
        }

        public override void Collided(Utils.IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // The dart stops drawing once it is dead.
            if (!IsDead)
            {

                float xOffSet = _map.DetermineEntityLoopOffsetX(this);
                foreach (Vector4 v in this._previousPositionsRotationsAndAlpha)
                {

                    spriteBatch.Draw(_texture, new Vector2(xOffSet + v.X, v.Y) - Velocity, _spriteBounds, Color.White * v.W * .2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(_texture, new Vector2(xOffSet + v.X, v.Y), _spriteBounds, Color.White * v.W * .2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0.0f);
                }
                spriteBatch.Draw(_texture, this.Pos, _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1, 1), SpriteEffects.None, 0.0f);

            }
        }
        
    }
}
