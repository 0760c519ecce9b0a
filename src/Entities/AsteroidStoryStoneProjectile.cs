/*
 * Defines a zero-damage, gravity-affected stone. On striking terrain it plays a boulder sound,
 * breaks xenostone platform blocks near it and spawns impact particles. It has no living-entity
 * hit override and is drawn anchored at its bottom center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class AsteroidStoryStoneProjectile : Projectile
    {
        private static string _name = "Asteroid Story Stone Projectile";

        private Texture2D _texture;
        private static string _textureName = "asteroid_storyStone";
        private static string _texturePath = "SpriteSheets/prefabSpriteSheet";
        private static string _textureMapPath = "SpriteSheets/prefabSpriteSheetMap";



        public AsteroidStoryStoneProjectile(float x, float y, int width, int height, float rotation, DynamicEntity owner, StaticPrefab spOwner, float gunDamageModifier = 1.0f)
        : base(_name, x, y, width, height, owner, spOwner, gunDamageModifier)
        {
            // Speed 0 makes the rotation-derived vector contribute nothing; the stone's motion
            // comes from gravity and whatever the base set.
            _speed = 0;

            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.ASTEROID_STORY_STONE_PROJECTILE;
            NoticesGravity = true;
            MinDamage = 0;
            MaxDamage = 0;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);

            ProjectileMaterial = ProjectileMaterial.ROCK;
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            AudioHandler.PlayPositionalSoundFX("boulder_impact", collisionPoint);

            // Only the chunk that holds the struck tile is searched. If that chunk is null, no
            // blocks break, but the sound and particles still fire.
            Chunk chunk = _map.GetChunkAtTile(collidedTileLoc.X, collidedTileLoc.Y);
            if (chunk != null)
            {
                foreach (StaticPrefab sPrefab in chunk.NearbyStaticPrefabs)
                {
                    // For each SP_XenostonePlatformBlock in the chunk's NearbyStaticPrefabs,
                    // isWithin gets the stone's position, the block's center and a radius of 1024;
                    // each match is broken through DirectlyBreak.
                    if (sPrefab is SP_XenostonePlatformBlock && GeomUtils.isWithin(X, Y, sPrefab.X + (sPrefab.Width / 2), sPrefab.Y + (sPrefab.Height / 2), (1024.0f)))
                    {
                        (sPrefab as SP_XenostonePlatformBlock).DirectlyBreak();
                    }
                }

            }
            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/asteroid_boulder_impact", Pos, ParticleDepth.UNDER_LIGHTING);
        }


        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // The origin is half the sprite rect's width and its full height, so (X, Y) marks the
            // stone's bottom center rather than its middle.
            spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, 0, new Vector2((_spriteBounds.Width / 2f), _spriteBounds.Height), new Vector2(1.0f, 1.0f), SpriteEffects.None, 0f);
        }
    }
}
