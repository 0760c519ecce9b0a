/*
 * A thrown clod of earth or rock whose name selects its `ProjectileType`. It starts with gravity
 * off, which gives it a lift effect while still and a trail effect while moving. Outside callers
 * can switch gravity on and toggle all harm and collision flags at once. Drawing layers faded
 * motion-blur copies from recorded past positions under the main sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using System;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Clod : Projectile
    {
        private Texture2D _texture;
        /// <summary>
        /// Two separate persistent particle IDs, so the lift and trail effects are each managed as
        /// their own effect.
        /// </summary>
        private int _pIDLift;
        private int _pIDTrail;

        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        public bool _active;

        public Clod(string clodName, Rectangle clodSpriteBounds, float x, float y, Vector2 velocity, LivingEntity owner)
            : base(clodName, x, y, velocity, clodSpriteBounds, owner)
        {
            // A name not listed here leaves `ProjectileType` at whatever value the base
            // constructor gave it.
            switch (clodName)
            {
                case "Dirt Clod":
                    ProjectileType = ProjectileType.DIRT_CLOD;
                    break;
                case "Grass Clod":
                    ProjectileType = ProjectileType.GRASS_CLOD;
                    break;
                case "Stone Clod":
                    ProjectileType = ProjectileType.STONE_CLOD;
                    break;
                case "Xenite Clod":
                    ProjectileType = ProjectileType.XENITE_CLOD;
                    break;
            }

            // This multiplier only matters after `EnableGravity`, because the constructor turns
            // gravity off.
            GravityMod = 0.1f;
            
            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = clodSpriteBounds;

            ProjectileMaterial = ProjectileMaterial.ROCK;

            _pIDLift = ParticleHandler.GetNextParticleID();
            _pIDTrail = ParticleHandler.GetNextParticleID(); 

            // The clod cannot hurt the entity that threw it, and it expires after 5000 ms.
            HarmsOwner = false;
            MaxLifeTime = 5000;
            LifeTime = 5000;

            NoticesGravity = false;

            _motionBlurAmount = 10;
        }

        /// <summary>
        /// Turns off harming mobs, players and items together with tile collisions, so the clod
        /// passes through everything while these flags stay off.
        /// </summary>
        public void DisableCollisions()
        {
            HarmsMobs = false;
            HarmsPlayers = false;
            HarmsItems = false;
            HasCollisions = false;
        }

        /// <summary>
        /// Restores all four flags that `DisableCollisions` clears, including harming items.
        /// </summary>
        public void EnableCollisions()
        {
            HarmsMobs = true;
            HarmsPlayers = true;
            HarmsItems = true;
            HasCollisions = true;
        }

        public void EnableGravity()
        {
            NoticesGravity = true;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);

            Vector2 trailOffset = new Vector2(X,Y);
            // Normalizing a zero velocity yields NaN, but the trail position built from it is only
            // used in the branch where `Velocity` is non-zero.
            Vector2 normal = Vector2.Normalize(Velocity);
            // The trail sits 16 pixels behind the clod along its heading. For example, velocity
            // (3,4) normalizes to (0.6,0.8), putting the trail at (X-9.6, Y-12.8).
            trailOffset = trailOffset - normal * 16;

            // Both effects stop once gravity is enabled. While gravity is off, a moving clod
            // leaves a trail and a stationary one shows the lift effect.
            if(!NoticesGravity)
            {
                if(Velocity != Vector2.Zero)
                {
                    ParticleHandler.TriggerManagedPersistent(_pIDTrail, "ParticleEffects/golem_projectileTrail_dirt", trailOffset);
                }
                else
                {
                    ParticleHandler.TriggerManagedPersistent(_pIDLift, "ParticleEffects/golem_projectileLift_dirt", Pos);
                }
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if(!IsDead)
            {
                // Past positions are stored in world coordinates, so they need the loop offset to
                // line up when the clod is drawn across the map's wrap point.
                float mapDrawOffsetX = _map.DetermineEntityLoopOffsetX(this);

                // Each entry packs position in X and Y, rotation in Z and alpha in W. Each entry
                // is drawn twice, once shifted back by one velocity step, at 20% of its stored
                // alpha.
                foreach(Vector4 vec in _previousPositionsRotationsAndAlpha)
                {
                    spriteBatch.Draw(_texture,
                                     new Vector2(mapDrawOffsetX + vec.X, vec.Y) - this.Velocity,
                                     _spriteBounds,
                                     Color.White * vec.W * 0.2f,
                                     vec.Z,
                                     new Vector2(this.Width / 2f, this.Height / 2f),
                                     Vector2.One,
                                     SpriteEffects.None,
                                     0f);

                    spriteBatch.Draw(_texture,
                                     new Vector2(mapDrawOffsetX + vec.X, vec.Y),
                                     _spriteBounds,
                                     Color.White * vec.W * 0.2f,
                                     vec.Z,
                                     new Vector2(this.Width / 2f, this.Height / 2f),
                                     Vector2.One,
                                     SpriteEffects.None,
                                     0f);
                }

                spriteBatch.Draw(_texture,
                                         Pos,
                                         _spriteBounds,
                                         Color.White,
                                         _rotation,
                                         new Vector2(this.Width / 2f, this.Height / 2f),
                                         new Vector2(1.0f, 1.0f),
                                         SpriteEffects.None,
                                         0f);
            }
        }
    }
}
