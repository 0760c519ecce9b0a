/*
 * Implements a fast debug projectile that leaves a motion-blur trail and, on striking terrain,
 * spawns a golem that matches the tile struck. Death takes two steps: MakeDeadOrDying and
 * HitGround only set Dying, and the next Update turns that into IsDead and returns early. While
 * alive, Update moves it through the base class, points _rotation along the velocity and feeds the
 * blur history that Draw renders.
 */
using System;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using SignsOfLife.Tiles;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Network;
using SignsOfLife.Entities.Mobs.Golems;
using Microsoft.Xna.Framework.Content;
using Microsoft.CSharp;

namespace SignsOfLife.Entities
{
    class DebugProjectile : Projectile
    {
        public DebugProjectile(float x, float y, int width, int height, float rotation, DynamicEntity owner) : 
            base("DebugProjectile", x, y, width, height, owner, null, 1f)
        {
            _speed = 80;

            Vector2 unitVec = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += unitVec * _speed;

            ProjectileType = ProjectileType.ROUND_9MM;
            MinDamage = 10f;
            MaxDamage = 10f;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            if (Dying)
            {
                IsDead = true;
                return;
            }

            if (!IsDead)
                base.Update(map, gameTime);

            // Recomputed from the current velocity on each update that gets this far; 1.5707
            // approximates π/2.
            _rotation = -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f;

            HandleMotionBlur(gameTime, 30f);
        }

        public override void MakeDeadOrDying()
        {
            Dying = true;
        }

        protected override void HitGround(IntPoint tileLoc, Vector2 collisionPoint)
        {
            base.HitGround(tileLoc, collisionPoint);
            Dying = true;

            var temp = _map.GetTileUnsafe(tileLoc.X, tileLoc.Y);

            if(temp.TileData != null)
            {
                MaterialGolem m = null;

                // Tile ID 2 spawns a DirtGolem and 3 a StoneGolem; any other ID leaves m null, so
                // nothing spawns.
                switch (temp.TileID)
                {
                    case 2:
                        m = new DirtGolem();
                        break;
                    case 3:
                        m = new StoneGolem();
                        break;
                };

                if(m != null)
                {
                    // Puts the golem's bottom centre at the centre of the struck tile's top edge:
                    // tile (4,10) gives (144,320), so a golem 20 wide and 40 tall gets top-left
                    // (134,280).
                    Vector2 leftMiddlePosCenterBottom = new Vector2(tileLoc.X * 32 + 16, tileLoc.Y * 32);
                    Vector2 topLeftPos = leftMiddlePosCenterBottom - new Vector2(m.Width / 2, m.Height);
                    m.Pos = topLeftPos;

                    _map.AddMobToWorld(m, true);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition)
        {
            var offset = _map.DetermineEntityLoopOffsetX(this);

            // 0.75f is proportional to the base height of the bullet, based on the scaling of 80 / 30.
            float alphaIter = Speed / Width * 0.75f;

            // With a single blur sample, the horizontal scale comes from the distance moved since
            // lastX, lastY instead of from speed.
            if(_previousPositionsRotationsAndAlpha.Count == 1)
                alphaIter = GeomUtils.distance(lastX, lastY, X, Y) / Width;

            // Each Vector4 holds a trail position in X and Y, a rotation in Z and an alpha in W;
            // the sprite is drawn from a left-middle origin.
            foreach(Vector4 v in _previousPositionsRotationsAndAlpha)
                spriteBatch.Draw(Graphics._entitySpriteSheet, new Vector2(offset + v.X, v.Y) - screenGameFieldPosition, new Rectangle(0, 166, 5, 5), Color.White * v.W, v.Z, new Vector2(0f, Height / 2f), new Vector2(alphaIter, 0.75f), SpriteEffects.None, 0);
        }
    }
}
