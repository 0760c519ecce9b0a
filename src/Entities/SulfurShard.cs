/*
 * Fires a sulfur shard that deals 30 to 40 damage. Each time it hits a tile, it drops a sulfur
 * inventory item at its position through the map's server-only add. It reuses the 9 mm round
 * projectile type and draws a doubled motion trail plus a head sprite rotated to its velocity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using SignsOfLife.Entities.Items;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities
{
    class SulfurShard : Projectile
    {
        private static string _name = "Sulfur Shard"; // Name of item (literal).

        private static string _textureName = "sulfur_polyp_shard"; // Name of the item sprite in SpriteSheet.
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet"; // Used for loading up icon, sourced from Content Directory.
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap"; // Used for getting the bounding boxes for the Inventory Item sprites.

        private Texture2D _texture;

        public SulfurShard(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _speed = 20;

            Vector2 lookDirection = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            // The shard moves at speed 20 along the rotation shifted by 90 degrees, added to the
            // base velocity.
            this.Velocity += lookDirection * _speed;

            this.ProjectileType = ProjectileType.ROUND_9MM;

            MinDamage = 30;
            MaxDamage = 40;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
        }

        public override void Update(SignsOfLife.Maps.Map map, GameTime gameTime)
        {
            // Update adds nothing beyond the base step.
            base.Update(map, gameTime);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            // In this case we play with the map instancing directly. This should never be multithreaded. Make a subclass or stop this insanity if that ever occurs.

            InventoryItem newBullet = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.SULPHUR);
            // The dropped item takes the shard's position after the base collision handling has
            // run.
            newBullet.X = this.Pos.X;
            newBullet.Y = this.Pos.Y;

            // The item goes straight into this shard's map, once per Collided call.
            _map.ServerOnlyAddItem(newBullet);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float xOffset = _map.DetermineEntityLoopOffsetX(this);

            // Each trail entry is drawn twice at 20 percent of its alpha, centered on the sprite:
            // once at its stored point and once shifted back by the current velocity.
            foreach (Vector4 v in _previousPositionsRotationsAndAlpha)
            {
                spriteBatch.Draw(_texture, new Vector2(xOffset + v.X, v.Y) - this.Velocity, _spriteBounds, Color.White * v.W * 0.2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
                spriteBatch.Draw(_texture, new Vector2(xOffset + v.X, v.Y), _spriteBounds, Color.White * v.W * 0.2f, v.Z, new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
            }

            // The head angle is Atan2 with X before Y, negated and turned back a further π/2;
            // velocity (0, 1) gives −π/2.
            spriteBatch.Draw(_texture, _pos, _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1, 1), SpriteEffects.None, 0f);
        }
    }
}
