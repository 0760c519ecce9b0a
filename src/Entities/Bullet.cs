/*
 * Implements a metal projectile that flies along its firing angle, dies when it hits terrain, and
 * asks the map for a small explosion at its position once dead. HitGround marks it dead and plays
 * a metal impact sound on dense tiles. While it lives, Draw stretches a small sprite along the
 * direction of travel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities
{
    class Bullet : Projectile
    {
        private static String _name = "Bullet";

        public Bullet(float x, float y, int width, int height, float rotation, LivingEntity owner) :
            base (_name, x, y, width, height, owner)
        {
            _speed = 30f;

            // rotation is in radians; it is converted to degrees and shifted by -90 to give a
            // direction, which is scaled by _speed and added to Velocity.
            var unitVec = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += unitVec * _speed;

            ProjectileType = ProjectileType.BULLET;
            MinDamage = 4f;
            MaxDamage = 4f;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            if (!IsDead)
                base.Update(map, gameTime);

            // Checked again after base.Update, so the explosion is also requested on the update in
            // which the bullet dies.
            if(IsDead)
                map.BetterExplosion(Pos, 10f, 6f, false);
        }

        protected override void HitGround(IntPoint tileLoc, Vector2 collisionPoint)
        {
            _isColliding = true;
            IsDead = true;

            ITile temp = _map.GetTileUnsafe(IntPointUtils.X(tileLoc), IntPointUtils.Y(tileLoc));

            if ((temp as Tile) != null)
            {
                Tile t = temp as Tile;
                // Only tiles with density above 32 play the sound, at the tile centre: tile (3,5)
                // gives (112,176), since tiles are 32 pixels.
                if (t.GetDensity() > 32)
                    AudioHandler.PlayPositionalSoundFX("ImpactMetal", new Vector2(tileLoc.X * 32 + 16, tileLoc.Y * 32 + 16), 0f);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition)
        {
            if (!IsDead)
            {
                var offset = _map.DetermineEntityLoopOffsetX(this);

                spriteBatch.Draw(Graphics._entitySpriteSheet, new Vector2(offset + X - screenGameFieldPosition.X, Y - screenGameFieldPosition.Y), new Rectangle(0, 166, 5, 5), Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width, Height / 2f), new Vector2(_speed / Width, 0.75f), SpriteEffects.None, 0);
            }
        }
    }
}
