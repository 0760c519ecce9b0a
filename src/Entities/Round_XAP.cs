/*
 * Fires a fast metal XAP round, aimed from a rotation at speed 100 and drawn from the inventory
 * sprite sheet with a motion trail. Update records the integer position before the base step, and
 * DrawInWorld stretches the trail copies in proportion to speed and draws a rotated head sprite on
 * top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities
{
    class Round_XAP : Projectile
    {
        private static string _name = "XAP Round"; // Name of item (literal).

        private static string _textureName = "xenite_alloy_pistol_primary"; // Name of the item sprite in SpriteSheet.
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet"; // Used for loading up icon, sourced from Content Directory.
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap"; // Used for getting the bounding boxes for the Inventory Item sprites.

        private Texture2D _texture;

        public Round_XAP(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _speed = 100;

            Vector2 lookDirection = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            // The direction is the rotation in degrees shifted by 90, scaled by 100 and added to
            // the velocity the base constructor left.
            this.Velocity += lookDirection * _speed;

            this.ProjectileType = ProjectileType.ROUND_XAP;
            this.ProjectileMaterial = ProjectileMaterial.METAL; // Default.

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);

            _motionBlurAmount = 20;
        }

        public override void Update(SignsOfLife.Maps.Map map, GameTime gameTime)
        {
            // The position from before movement is truncated to ints and stored before base.Update
            // moves the round.
            lastX = (int)_pos.X;
            lastY = (int)_pos.Y;
            base.Update(map, gameTime);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float xOffset = _map.DetermineEntityLoopOffsetX(this);
            // The trail stretch grows with speed and shrinks with width; Speed 100 and Width 10
            // give 2.5.
            float xScale = Speed / Width * 0.25f;

            // The pivot at (Width, Height / 2) anchors each stretched copy at its stored point
            // rather than centering it there; both trail and head are flipped horizontally.
            foreach (Vector4 v in _previousPositionsRotationsAndAlpha)
                spriteBatch.Draw(_texture, new Vector2(xOffset + v.X, v.Y), _spriteBounds, Color.White * v.W * 0.1f, v.Z, new Vector2(Width, Height / 2f), new Vector2(xScale, 1), SpriteEffects.FlipHorizontally, 0);

            spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1, 1), SpriteEffects.FlipHorizontally, 0);
        }
    }
}
