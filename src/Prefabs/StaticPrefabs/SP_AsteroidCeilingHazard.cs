/*
 * A ceiling hazard sprite that becomes active only while the map flag "DEVICE_STARTED" is set.
 * While active, it drops rock projectiles from fixed points at short random intervals and pushes
 * back players who cross its centre line. Each Update rebuilds two parallel lists of nearby
 * players and their sides, then compares them with the previous frame's lists to detect crossings.
 * Both Draw overloads draw the same sprite region.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    internal class SP_AsteroidCeilingHazard : SpriteStaticPrefab
    {
        /// <summary>
        /// Four-by-five grid passed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[,] { { 999, 999, 999, 999, 999 }, { 999, 999, 999, 999, 999 }, { 0, 0, 999, 0, 0 }, { 0, 0, 0, 0, 0 } };

        private int _nextDripTimeMS;
        /// <summary>
        /// Random.Next excludes the upper bound, so rocks fall every 50 to 299 ms while active.
        /// </summary>
        private int _minDripTimeMS = 50;
        private int _maxDripTimeMS = 300;

        /// <summary>
        /// Spawn points relative to the prefab's X and Y; DropRock picks one uniformly for each
        /// rock.
        /// </summary>
        private List<Vector2> _rockSpawnOffsets = new List<Vector2> { new Vector2(14, 78), new Vector2(38, 95), new Vector2(54, 87), new Vector2(69, 106), new Vector2(77, 112), new Vector2(97, 104), new Vector2(117, 83), new Vector2(133, 90), new Vector2(151, 67) };

        List<PlayerEntity> _nearbyPlayers = new List<PlayerEntity>();
        /// <summary>
        /// Parallel to _nearbyPlayers: entry i records whether player i was right of centre on the
        /// last active frame.
        /// </summary>
        List<bool> _myRights = new List<bool>();

        public SP_AsteroidCeilingHazard() : base("Asteroid Ceiling Hazard", _tileData, StaticPrefabType.ASTEROID_CEILING_HAZARD, "SpriteSheets/prefabSpriteSheet")
        {
            _currentBounds = ContentHandler.GetPrefabTextureBounds("asteroidBrown_hazard_ceiling");
            _requiresFloor = false;
            _density = 512;
            CodexCategory = "Asteroid Environmental";
        }

        public override void DropItems()
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // While the flag is false, the drip timer is frozen and the cached player lists keep
            // their last contents.
            if (Map.GetFlagValue("DEVICE_STARTED"))
            {
                List<PlayerEntity> thisFramesNearbyPlayers = new List<PlayerEntity>();
                List<bool> thisFramesRights = new List<bool>();
                // repel our nearby players
                foreach (PlayerEntity playerEntity in Map.Players)
                {
                    // determine if we got any players near this badboy
                    if (GeomUtils.isWithin(playerEntity.CurGlobalCenter, GlobalCenter, 1000) && Map.IsLineOfSight(GlobalCenter, playerEntity.CurGlobalCenter, this, false))
                    {
                        thisFramesNearbyPlayers.Add(playerEntity);

                        // determine if the player is to our right or left and cache it
                        bool isRight = false;
                        // A player exactly on the centre X counts as left.
                        if (playerEntity.CurGlobalCenter.X > GlobalCenter.X)
                        {
                            isRight = true;
                        }
                        thisFramesRights.Add(isRight);

                        // check and see if the player is crossing over
                        int oldIndex = _nearbyPlayers.IndexOf(playerEntity);
                        // Only players also seen last frame can be repelled, so one who first
                        // enters range already across the centre is not pushed.
                        if (oldIndex > -1)
                        {
                            bool wasRight = _myRights[oldIndex];

                            // if the player was right and is not, or was left and is not, repel it
                            if (!isRight && wasRight)
                            {
                                // Was right, now left: pushed back right, e.g. VelX becomes 4
                                // regardless of its previous value.
                                playerEntity.VelX = 4;
                            }
                            else if (isRight && !wasRight)
                            {
                                playerEntity.VelX = -4;
                            }
                        }
                    }
                }
                // Replacing the lists drops players who left range or line of sight, so they start
                // fresh if they return.
                _nearbyPlayers = thisFramesNearbyPlayers;
                _myRights = thisFramesRights;

                _nextDripTimeMS = _nextDripTimeMS - gameTime.ElapsedGameTime.Milliseconds;
                if (_nextDripTimeMS <= 0)
                {
                    // The timer starts at zero, so the first active frame drops a rock
                    // immediately.
                    _nextDripTimeMS = MathUtils.random.Next(_minDripTimeMS, _maxDripTimeMS);
                    DropRock();
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // Immediate mode with the shared scissor rasterizer state, drawn at the world
            // position.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);
            spriteBatch.Draw(_texture, Position, _currentBounds, Color.White);
            spriteBatch.End();
        }

        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            // Screen-space variant: draws at the given coordinates without the scissor state,
            // always tinted white.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            spriteBatch.Draw(_texture, new Vector2(screenX, screenY), _currentBounds, Color.White);
            spriteBatch.End();
        }

        private void DropRock()
        {
            // Picks an index from 0 to 8 across the nine spawn offsets.
            int spawnIndex = MathUtils.random.Next(_rockSpawnOffsets.Count);
            Vector2 spawnOffset = _rockSpawnOffsets[spawnIndex];

            // The fifth argument is a random value in [0, 2π); the owner is set both through the
            // constructor and the field.
            AsteroidCeilingHazardRock rock = new AsteroidCeilingHazardRock(X + spawnOffset.X, Y + spawnOffset.Y, 13, 20, (float)(MathUtils.random.NextDouble() * Math.PI * 2), null, this);
            rock._myOwner = this;

            EntityHandler.AddBottomProjectile(Map, rock);
        }
    }
}
