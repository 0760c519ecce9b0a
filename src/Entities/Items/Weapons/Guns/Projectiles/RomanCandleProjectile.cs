/*
 * A firework ball built on Flare whose trail and burst particle effects are both chosen by the
 * caller. It draws an ember sprite from the inventory sprite sheet, along with faint ghost copies
 * taken from the position history it inherits. On collision it fires its burst effect at its
 * position.
 */
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Audio;
using Demina;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class RomanCandleProjectile : Flare
    {
        private Texture2D _texture;
        private string _explodeParticlePath;
        private static string _textureName = "firework_romanCandle_ember";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private static string _name = "Roman Candle Ball";

        /// <summary>
        /// The trail path goes to Flare; the burst path is kept for Collided.
        /// </summary>
        public RomanCandleProjectile(float x, float y, Vector2 velocity, LivingEntity owner, string trailParticlePath, string explodeParticlePath) :
            base(_name, x, y, velocity, owner, trailParticlePath, 6000, 4, 8, false)
        {
            _explodeParticlePath = explodeParticlePath;
            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
            _alertsAliens = true;
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Microsoft.Xna.Framework.Vector2 velocityAtImpact, Microsoft.Xna.Framework.Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            ParticleHandler.TriggerManagedOnce(_explodeParticlePath, this.Pos, ParticleDepth.OVER_LIGHTING);
        }      

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float diff = _map.DetermineEntityLoopOffsetX(this);
            // Each Vector4 holds an earlier X, Y, rotation (Z) and alpha (W). Every entry draws
            // two ghosts at 20% of that alpha: one at the stored point and one pulled back by the
            // current Velocity. Both are shifted by the X offset from DetermineEntityLoopOffsetX.
            foreach (Vector4 data in _previousPositionsRotationsAndAlpha)
            {
                spriteBatch.Draw(_texture, new Vector2(diff + data.X, data.Y) - Velocity, _spriteBounds, Color.White * data.W * 0.2f, data.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0);
                spriteBatch.Draw(_texture, new Vector2(diff + data.X, data.Y), _spriteBounds, Color.White * data.W * 0.2f, data.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0);
            }
            // The rotation follows the velocity. For (1, 0), Atan2 gives pi/2, so the angle is
            // about -pi; for (0, 1), it is about -pi/2.
            spriteBatch.Draw(_texture, Pos, _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1, 1), SpriteEffects.None, 0);
        }
    }
}
