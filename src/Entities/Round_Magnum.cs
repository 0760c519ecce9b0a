/*
 * Implements a fast projectile of type ROUND_357 with a motion-blur trail; it dies one update
 * after hitting terrain or being told to die. MakeDeadOrDying and HitGround set Dying, and the
 * next Update turns that into IsDead and returns early. Otherwise Update moves it through the base
 * class, aims _rotation along the velocity and feeds the blur history that Draw renders.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities
{
    class Round_Magnum : Projectile
    {
        private static String _name = "Magnum Round";

        public Round_Magnum(float x, float y, int width, int height, float rotation, DynamicEntity owner) :
            base(_name, x, y, width, height, owner, null, 1f)
        {
            _speed = 100f;

            // The radian rotation, converted to degrees and shifted by -90, gives the firing
            // direction, which is scaled by the speed of 100.
            Vector2 unitVec = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += unitVec * _speed;

            ProjectileType = ProjectileType.ROUND_357;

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

            _rotation = (float)-Math.Atan2(_vel.X, _vel.Y) - 1.5707f;

            // 20f is passed to HandleMotionBlur, where DebugProjectile passes 30f.
            HandleMotionBlur(gameTime, 20f);
        }

        public override void MakeDeadOrDying()
        {
            Dying = true;
        }

        protected override void HitGround(IntPoint tileLoc, Vector2 collisionPoint)
        {
            base.HitGround(tileLoc, collisionPoint);
            Dying = true;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition)
        {
            var offset = _map.DetermineEntityLoopOffsetX(this);

            // 0.75f is proportional to the base height of the bullet, based on the scaling of 80 / 30.
            float alphaIter = Speed / Width * 0.75f;

            // A single blur sample is stretched over the distance moved since lastX, lastY rather
            // than scaled by speed.
            if (_previousPositionsRotationsAndAlpha.Count == 1)
                alphaIter = GeomUtils.distance(lastX, lastY, X, Y) / Width;

            foreach (Vector4 v in _previousPositionsRotationsAndAlpha)
                spriteBatch.Draw(Graphics._entitySpriteSheet, new Vector2(offset + v.X, v.Y) - screenGameFieldPosition, new Rectangle(0, 166, 5, 5), Color.White * v.W, v.Z, new Vector2(0f, Height / 2f), new Vector2(alphaIter, 0.75f), SpriteEffects.None, 0);
        }

    }
}
