/*
 * A ceiling stone that starts intact and breaks on its first hit. Breaking swaps its sprite region
 * and tile data, plays a particle burst and spawns a story-stone projectile that harms neither
 * players nor mobs. SetState is where the state is applied, so bounds and tile data change
 * together. Update adds a small dynamic light 32 units below the centre every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Particles;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    internal class SP_AsteroidCeilingStoryStone : SpriteStaticPrefab
    {
        private static int[,] _tileData = new int[,] { { 999, 999 }, { 0, 999 }, { 0, 999 }, { 0, 999 } };
        /// <summary>
        /// The broken shape keeps only the top row of the intact shape.
        /// </summary>
        private static int[,] _brokenTileData = new int[,] { { 999, 999 }, { 0, 0 }, { 0, 0 }, { 0, 0 } };

        private Rectangle _intactBounds;
        private Rectangle _brokenBounds;

        /// <summary>
        /// Replaced with (55, 128) in Damage just before the projectile is spawned.
        /// </summary>
        private Vector2 _stoneProjectileSpawnOffset = new Vector2(16, 46);

        public SP_AsteroidCeilingStoryStone() : base("Asteroid Ceiling Story Stone", _tileData, StaticPrefabType.ASTEROID_CEILING_STORY_STONE, "SpriteSheets/prefabSpriteSheet")
        {
            _animationOffset.X = 0;
            _animationOffset.Y = 0;
            _cutOutBounds = false;

            _requiresFloor = false;
            // The chained assignment makes the intact region both the cached value and the current
            // one.
            _currentBounds = _intactBounds = ContentHandler.GetPrefabTextureBounds("asteroid_ceiling_storyStone_full");
            _brokenBounds = ContentHandler.GetPrefabTextureBounds("asteroid_ceiling_storyStone_broken");
            // Set directly rather than through SetState, because the bounds are already intact and
            // there may be no map yet.
            State = "intact";
            _density = 512;
            CanFlip = true;
            ReceivesMeleeCollisions = true;
            CodexCategory = "Asteroid Environmental";
        }

        /// <summary>
        /// Any state other than "intact" or "broken" still updates State and reaches the base, but
        /// leaves the bounds and tiles unchanged.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            switch (state)
            {
                case "intact":
                    _currentBounds = _intactBounds;
                    // With no map attached, only the sprite region changes; the tile data keeps
                    // its last value.
                    if (Map != null)
                        SetTileData(_tileData);
                    break;
                case "broken":
                    _currentBounds = _brokenBounds;
                    if (Map != null)
                        SetTileData(_brokenTileData);
                    break;
            }

            // Called after the local changes, with the networkUpdate flag passed through.
            base.SetState(state, networkUpdate, alternateID);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Map.NaiveLightRadiusDynamic(GlobalCenter + new Vector2(0, 32), 12);
        }

        public override void Damage(DynamicEntity entityDamager, Vector2 position, int pickPower)
        {
            // Only the first hit has any effect; later hits and the pick power are ignored.
            if(State == "intact")
            {
                // Passes true for networkUpdate, unlike the constructor, which sets the state
                // silently.
                SetState("broken", true);

                ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_wall_destroyed", new Vector2(Position.X+(Width/2), Position.Y+(Height/2)), ParticleDepth.UNDER_LIGHTING, 0);

                _stoneProjectileSpawnOffset = new Vector2(55, 128);
                AsteroidStoryStoneProjectile projectile = new AsteroidStoryStoneProjectile(X + _stoneProjectileSpawnOffset.X, Y + _stoneProjectileSpawnOffset.Y, 13, 20, 0, null, this);
                // The falling stone is harmless to players and mobs.
                projectile.HarmsPlayers = false;
                projectile.HarmsMobs = false;
                EntityHandler.AddTopProjectile(Map, projectile);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);
            spriteBatch.Draw(_texture, Position, _currentBounds, Color.White);
            spriteBatch.End();
        }

        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            spriteBatch.Draw(_texture, new Vector2(screenX, screenY), _currentBounds, Color.White);
            spriteBatch.End();
        }
    }
}
