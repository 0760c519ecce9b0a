/*
 * Builds a world's tiles with the generator its gen type selects, then derives slopes, highest
 * blocks, background data and chunk background objects from them. Once the world is running, the
 * same class answers time-of-day checks, gives wrap-around X offsets, runs line-of-sight and ray
 * tests over tiles and prefabs, and applies explosions. It also places static prefabs, keeps
 * per-player respawner records and clears areas. Tile X values wrap through MathUtils.LoopInt over
 * WORLD_GEN_WIDTH, while a Y outside 0..WORLD_GEN_HEIGHT is treated as open or skipped. Sight,
 * rays and explosions all find tiles through GetTileLocAtPoint and share IsTileBlockingSight, so a
 * change there alters all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Flora;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.States;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using TerrainGeneratorShared.WorldGenPasses;

namespace SignsOfLife.Maps
{
    /// <summary>
    /// World generation, explosions, sight and ray tests, world-wrap offsets and respawners.
    /// </summary>
    partial class Map
    {
        // Clockwise, so each step turns a crawler a quarter turn.
        public const int DIR_UP = 0, DIR_RIGHT = 1, DIR_DOWN = 2, DIR_LEFT = 3;

        /// <summary>
        /// Folder handed to JSONHandler.LoadWorldGenDetails; every WGD_ and WGBD_ file the
        /// NEW_EARTH path can use is looked up among the keys loaded from it.
        /// </summary>
        private const string WORLD_GEN_DETAILS_PATH = "Content/JSON/WorldGen";
        /// <summary>
        /// Pixels between samples in GetRayEndPoint. The ray tests only these sample points, so a
        /// tile, prefab or creature is found only when a sample falls inside it.
        /// </summary>
        private const float RAY_STEP = 4f;

        #region Generation

        /// <summary>
        /// Fills a prepared map: the generator of the gen type makes the tiles, then slopes,
        /// surface data, grass, items, trees and the background are derived from them.
        /// </summary>
        public void Generate(MapGenType mapGenType, MapSize mapSize)
        {
            // Stored before any generator runs, so the rest of the map can tell which generator
            // built it.
            MapGenType = mapGenType;
            // A seed of 0 counts as unset and is replaced here. A seed that is already set is
            // kept, so the same seed rebuilds the same world.
            if (Seed == 0)
            {
                // Random.Next excludes the upper bound, so the new seed lies in 1..int.MaxValue-1
                // and can never be 0 again.
                Seed = MathUtils.random.Next(1, int.MaxValue);
            }

            MapLoadingState.AddLoadingTextLine("Generating Terrain", "generatingterrain", true);
            // Chunks are laid out before generation because later steps place prefabs and items
            // into them. AddStaticPrefab, for example, only adds a prefab when GetChunkAtTile
            // finds a chunk.
            CalculateChunks();

            if (mapGenType == MapGenType.NEW_EARTH)
            {
                GenerateFromWorldGenDetails();
            }
            else if (mapGenType == MapGenType.HEPHAESTUS)
            {
                // The Hephaestus generator returns int tiles in [row, col] order and does its own
                // prefab and background work, so it skips the shared generator path below.
                TG_Hephaestus hephaestus = new TG_Hephaestus(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT);
                int[,] tiles = hephaestus.Generate(Seed);
                short[,] shortTiles = new short[WORLD_GEN_HEIGHT, WORLD_GEN_WIDTH];
                for (int row = 0; row < WORLD_GEN_HEIGHT; row++)
                {
                    for (int col = 0; col < WORLD_GEN_WIDTH; col++)
                    {
                        // Each value is narrowed to short for ProcessTiles; a value outside the
                        // short range would wrap on this cast.
                        shortTiles[row, col] = (short)tiles[row, col];
                    }
                }
                // When the generator left its static _oreMap null, a fresh zero-filled byte map of
                // the same height and width is passed, so ProcessTiles always gets a full-size ore
                // map.
                ProcessTiles(shortTiles, TG_Hephaestus._oreMap ?? new byte[WORLD_GEN_HEIGHT, WORLD_GEN_WIDTH]);
                // Prefabs go in only after ProcessTiles, so they are placed onto the finished
                // tiles.
                hephaestus.GeneratePrefabs(this);
                // Background data here comes from the highest-block data rather than from a
                // generated background tile array.
                GenerateBackgroundData(_highestBlockData);
            }
            else
            {
                // Any gen type not listed here gets TG_PrefabBuild.
                switch (mapGenType)
                {
                    case MapGenType.STARTING_ASTEROID:
                        TerrainGenerator = new TG_StartingAsteroid(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT);
                        break;
                    case MapGenType.XENOID_BAUBLE:
                        TerrainGenerator = new TG_XenoidBauble(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT);
                        break;
                    default:
                        TerrainGenerator = new TG_PrefabBuild(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT);
                        break;
                }
                // The order matters: Initialize first, then the raw tiles, then the height map,
                // which ProcessHeight applies to those tiles in place. Ore is generated from the
                // tiles as they stand after that, and only then does ProcessTiles copy them into
                // the map.
                TerrainGenerator.Initialize();
                short[,] tiles = TerrainGenerator.Generate(Seed);
                int[] heightMap = TerrainGenerator.GenerateHeightMap(Seed);
                TerrainGenerator.ProcessHeight(tiles, heightMap);
                byte[,] oreMap = TerrainGenerator.GenerateOre(tiles);
                ProcessTiles(tiles, oreMap);

                Tile[,] background = TerrainGenerator.GenerateBackground(tiles);
                for (int row = 0; row < WORLD_GEN_HEIGHT; row++)
                {
                    for (int col = 0; col < WORLD_GEN_WIDTH; col++)
                    {
                        // Only background cells that have tile data and are not air are copied.
                        // Every other cell of _permanentBackgroundTiles keeps whatever it held
                        // before.
                        if (background[row, col].TileData != null && !background[row, col].IsAir())
                        {
                            _permanentBackgroundTiles[row, col] = background[row, col];
                        }
                    }
                }
                // Slopes and highest blocks are computed from the finished foreground tiles, so
                // both calls must come after ProcessTiles.
                ProcessSlopes();
                CalculateHighestBlocks();
            }

            // All three generation paths end here. Permanent highest blocks and background objects
            // are worked out once the tiles are final, and then the loading line is closed.
            CalculateHighestPermanentBlocks();
            DistributeBackgroundObjectsToChunks();
            MapLoadingState.FinishTextLine("generatingterrain");
        }

        /// <summary>
        /// NEW_EARTH: the shared terrain generator runs the passes of the WGD_ file in
        /// Content/JSON/WorldGen, and of the WGBD_ file it names for the background.
        /// </summary>
        private void GenerateFromWorldGenDetails()
        {
            // Returns every world-gen detail file in the folder, keyed by path; both the
            // foreground and the background are picked from these keys.
            Dictionary<string, TerrainGeneratorShared.WorldGenDetails> allDetails = JSONHandler.LoadWorldGenDetails(WORLD_GEN_DETAILS_PATH);
            // Matches on the file name alone, upper-cased, so "wgd_x.json" counts too. If several
            // files match, the one the dictionary enumerates first is used.
            string foregroundPath = allDetails.Keys.FirstOrDefault(k => Path.GetFileName(k).ToUpper().StartsWith("WGD_"));
            if (foregroundPath == null)
            {
                // Without a foreground file there is nothing to generate, so NEW_EARTH generation
                // stops here with an exception.
                throw new FileNotFoundException("No WGD_ world gen details in " + WORLD_GEN_DETAILS_PATH);
            }
            TerrainGeneratorShared.WorldGenDetails foreground = allDetails[foregroundPath];
            TerrainGeneratorShared.WorldGenDetails background = null;
            // The background is optional. It is found by the file name the foreground names,
            // compared without case and ignoring folders. When no key matches, background stays
            // null and the background pass below is skipped.
            if (!string.IsNullOrEmpty(foreground.BackgroundWGBDPath))
            {
                string backgroundName = Path.GetFileName(foreground.BackgroundWGBDPath);
                string backgroundPath = allDetails.Keys.FirstOrDefault(k => string.Equals(Path.GetFileName(k), backgroundName, StringComparison.OrdinalIgnoreCase));
                if (backgroundPath != null)
                {
                    background = allDetails[backgroundPath];
                }
            }

            // WorldGenDetails must be set before InitializeTerrainGenerator and before the passes
            // run.
            WorldGenDetails = foreground;
            InitializeTerrainGenerator(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT);
            // Both the terrain and the overlay passes fill arrays on the foreground details
            // object, and ProcessTiles then reads them into the map as tile IDs and overlay/ore
            // IDs.
            NewTerrainGenerator.Generate(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT, foreground);
            NewTerrainGenerator.GenerateOverlays(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT, foreground);
            ProcessTiles(foreground.TerrainTileIDs, foreground.OverlayTypeIDs);

            // The background pass needs the foreground's simplex height pass as well as a
            // background file; if either is missing, the background tiles are not processed.
            WGP_SimplexHeight heightPass = foreground.WorldGenPasses.OfType<WGP_SimplexHeight>().FirstOrDefault();
            if (background != null && heightPass != null)
            {
                // A separate TerrainGenerator instance builds the background, leaving
                // NewTerrainGenerator as the foreground set it up. ProcessBackgroundTiles gets
                // both generators' details.
                new TerrainGeneratorShared.TerrainGenerator().Generate(Seed, WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT, background, false);
                ProcessBackgroundTiles(background.TerrainTileIDs, foreground, background, NewTerrainGenerator, heightPass);
            }

            // Slopes and highest blocks come from the finished tiles. Grass is grown after them,
            // and items, the escape pod, tall grass and trees are added after that.
            ProcessSlopes();
            CalculateHighestBlocks();
            GenerateInitialGrass();

            // ItemGroups may be null; each group is placed on block surfaces in list order.
            if (foreground.ItemGroups != null)
            {
                foreach (TerrainGeneratorShared.Items.ItemGroup itemGroup in foreground.ItemGroups)
                {
                    ProcessItems_BlockSurface(foreground, itemGroup);
                }
            }

            TG_NewEarth.GenerateAndAddEscapePod(this);
            TG_NewEarth.DistributeTallGrass(this);
            GenerateTreeLine();
            ProcessTrees();
            // Temporary pass data is dropped last, once every step that reads the foreground
            // details has run.
            foreground.FlushTempData();
        }

        #endregion

        #region Time of day

        // The cycle runs night, dawn, day, dusk from _timeMS 0.
        public int DawnStartTime
        {
            // With _timeMS counting from 0, night fills 0 up to _nightDuration and dawn starts at
            // that point.
            get { return _nightDuration; }
        }

        public int DawnDuration
        {
            get { return _dawnDuration; }
        }

        public int DayStartTime
        {
            // Example: night 1000 ms and dawn 200 ms give a day start of 1200 ms.
            get { return _nightDuration + _dawnDuration; }
        }

        public bool IsDay()
        {
            // With day 3000 ms added to the example above, IsDay holds for 1200..4199.
            return _timeMS >= DayStartTime && _timeMS < DayStartTime + _dayDuration;
        }

        public bool IsNight()
        {
            // Dusk 200 ms gives night for _timeMS < 1000 or >= 4400. During dawn (1000..1199) and
            // dusk (4200..4399), IsDay and IsNight are both false.
            return _timeMS < DawnStartTime || _timeMS >= DayStartTime + _dayDuration + _duskDuration;
        }

        public void UpdateTreeBurnGraphics(GameTime gameTime)
        {
            // The list is walked backwards, so RemoveAt(i) does not shift entries that are still
            // to be visited.
            for (int i = _treeBurnGraphics.Count - 1; i >= 0; i--)
            {
                _treeBurnGraphics[i].Update(gameTime);
                // A burn graphic is dropped once its Update has faded its alpha to zero or below.
                if (_treeBurnGraphics[i].Alpha <= 0f)
                {
                    _treeBurnGraphics.RemoveAt(i);
                }
            }
        }

        #endregion

        #region World wrap

        /// <summary>
        /// The X offset (0 or one world width either way) that puts the position on the copy of
        /// the looping world nearest the camera.
        /// </summary>
        public float DetermineLoopOffsetX(Vector2 position)
        {
            // The offset is added to the position. Example with width 1000: camera X 950, position
            // X 20, dx = -930 < -500, offset +1000, which puts the drawing at X 1020 beside the
            // camera.
            float worldWidth = _worldBounds.Width;
            float dx = position.X - SpaceGame.GetCamera().Pos.X;
            // Only a difference of more than half a world width moves a position; anything within
            // half a width stays where it is.
            if (dx > worldWidth / 2f)
                return -worldWidth;
            if (dx < -worldWidth / 2f)
                return worldWidth;
            return 0f;
        }

        public float DetermineEntityLoopOffsetX(Entity entity)
        {
            return DetermineLoopOffsetX(entity.CurGlobalCenter);
        }

        public List<Chunk> GetChunkAndSurroundingChunks(Vector2 globalPoint)
        {
            // A point with no chunk gives an empty list rather than null, so callers can always
            // run foreach over the result.
            Chunk chunk = GetLoopedChunkAtPoint(globalPoint);
            if (chunk == null)
            {
                return new List<Chunk>();
            }
            return chunk.GetChunkAndSurroundingChunks();
        }

        #endregion

        #region Sight and rays

        private bool IsTileBlockingSight(int tileX, int tileY, bool platformsBlock)
        {
            // Rows above or below the map never block, so rays and sight lines pass freely outside
            // the map vertically.
            if (tileY < 0 || tileY >= WORLD_GEN_HEIGHT)
                return false;
            // X is wrapped, so tiles past either edge are read from the other side of the looping
            // world.
            Tile tile = GetTileUnsafe(MathUtils.LoopInt(WORLD_GEN_WIDTH, tileX), tileY);
            // Air, walk-through tiles and elevator shafts never block. Of the remaining tiles,
            // up-through ones block only when platformsBlock is set.
            if (tile.IsAir() || tile.WalkThrough || tile.IsElevatorShaft)
                return false;
            return platformsBlock || !tile.UpThrough;
        }

        private bool IsPrefabBlockingAt(int tileX, int tileY, StaticPrefab ignorePrefab)
        {
            // Counts only prefabs that occupy their tile and are not the ignored one, for instance
            // the prefab doing the looking.
            StaticPrefab prefab = GetStaticPrefabAtTile(MathUtils.LoopInt(WORLD_GEN_WIDTH, tileX), tileY);
            return prefab != null && prefab != ignorePrefab && prefab.OccupiesTile;
        }

        /// <summary>
        /// Walks the tiles on the segment; solid tiles, and when checkStaticPrefabs is set
        /// tile-occupying prefabs other than ignorePrefab, block the sight.
        /// </summary>
        public bool IsLineOfSight(Vector2 from, Vector2 to, StaticPrefab ignorePrefab = null, bool checkStaticPrefabs = true)
        {
            Vector2 delta = to - from;
            // The segment is sampled every half tile width. Example: a segment 5 half-tiles long
            // gives steps = 5 and six samples, both ends included.
            int steps = (int)Math.Ceiling(delta.Length() / (Tile.WIDTH / 2f));
            IntPoint lastTile = new IntPoint(int.MinValue, int.MinValue);
            for (int i = 0; i <= steps; i++)
            {
                // A zero-length segment gives steps = 0, so only the start point is tested and the
                // division by steps is never reached.
                Vector2 point = steps == 0 ? from : from + delta * (i / (float)steps);
                IntPoint tile = GetTileLocAtPoint(point);
                // Consecutive samples in the same tile are tested once. A tile reached again
                // later, after leaving it, is tested again.
                if (tile.X == lastTile.X && tile.Y == lastTile.Y)
                    continue;
                lastTile = tile;
                // Platforms never block sight, since false is passed. The start and end tiles are
                // tested too, so a point inside a solid tile has no sight.
                if (IsTileBlockingSight(tile.X, tile.Y, false))
                    return false;
                // Prefabs are tested after the tile at each sample; the first blocker of either
                // kind ends the walk.
                if (checkStaticPrefabs && IsPrefabBlockingAt(tile.X, tile.Y, ignorePrefab))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Casts a ray from start along angleRad (0 points along +X) up to maxDistance and returns
        /// where it stops: at a solid tile, or at the first living entity / static prefab hit when
        /// those are checked.
        /// </summary>
        public Vector2 GetRayEndPoint(Vector2 start, float angleRad, float maxDistance, bool checkLivingEntities, bool checkStaticPrefabs, bool platformsBlock,
            DynamicEntity ignoreEntity, out LivingEntity hitLivingEntity, StaticPrefab ignorePrefab, out StaticPrefab hitStaticPrefab)
        {
            hitLivingEntity = null;
            hitStaticPrefab = null;
            // The direction is a unit vector, so travelled is the distance from start in pixels.
            Vector2 direction = new Vector2((float)Math.Cos(angleRad), (float)Math.Sin(angleRad));

            // Creatures are gathered once, before marching: mobs from the chunks around start,
            // plus every player. Mobs in chunks further along the ray are not included.
            List<LivingEntity> candidates = new List<LivingEntity>();
            if (checkLivingEntities)
            {
                foreach (Chunk chunk in GetChunkAndSurroundingChunks(start))
                {
                    candidates.AddRange(chunk.NearbyMobs);
                }
                candidates.AddRange(Players.Cast<LivingEntity>());
            }

            Vector2 point = start;
            // Samples lie at 0, 4, 8 … pixels while travelled <= maxDistance. At each sample the
            // tile is tested first, then a prefab, then creatures, so a wall at the same sample
            // wins over a creature behind it.
            for (float travelled = 0f; travelled <= maxDistance; travelled += RAY_STEP)
            {
                point = start + direction * travelled;
                IntPoint tile = GetTileLocAtPoint(point);
                if (IsTileBlockingSight(tile.X, tile.Y, platformsBlock))
                {
                    // The sample point itself is returned, so the end lies inside the blocking
                    // tile, up to RAY_STEP pixels past its edge.
                    return point;
                }
                if (checkStaticPrefabs)
                {
                    StaticPrefab prefab = GetStaticPrefabAtTile(MathUtils.LoopInt(WORLD_GEN_WIDTH, tile.X), tile.Y);
                    if (prefab != null && prefab != ignorePrefab && prefab.OccupiesTile)
                    {
                        hitStaticPrefab = prefab;
                        return point;
                    }
                }
                foreach (LivingEntity livingEntity in candidates)
                {
                    // The ignored entity and dead creatures are never hit.
                    if (livingEntity == ignoreEntity || livingEntity.IsDead)
                        continue;
                    // A hit means the sample lies inside the creature's X..X+Width and Y..Y+Height
                    // box, with the right and bottom edges excluded.
                    if (point.X >= livingEntity.X && point.X < livingEntity.X + livingEntity.Width &&
                        point.Y >= livingEntity.Y && point.Y < livingEntity.Y + livingEntity.Height)
                    {
                        hitLivingEntity = livingEntity;
                        return point;
                    }
                }
            }
            // When nothing is hit, the exact end at maxDistance is returned, even if the last
            // sample fell short of it.
            return start + direction * maxDistance;
        }

        #endregion

        #region Explosions

        public void BetterExplosion(Vector2 center, float power, float tileRange, bool simple, DynamicEntity owner)
        {
            // Forwards with hurtOwner false, so this overload never damages the owner.
            BetterExplosion(center, power, tileRange, simple, false, owner);
        }

        /// <summary>
        /// Damages and throws back every creature and loose item within tileRange tiles, falling
        /// off with distance and blocked by walls. Unless simple, tiles whose density the
        /// remaining power exceeds are broken and dropped. The owner is only hurt when hurtOwner.
        /// </summary>
        public void BetterExplosion(Vector2 center, float power, float tileRange, bool simple = false, bool hurtOwner = false, DynamicEntity owner = null)
        {
            // The range is given in tiles and compared in pixels; a range of zero or less does
            // nothing.
            float pixelRange = tileRange * Tile.WIDTH;
            if (pixelRange <= 0f)
                return;

            // Mobs are deduplicated, since a mob can be listed by more than one of the gathered
            // chunks, and players are added too so each creature is hit once. Items are gathered
            // without that check.
            List<LivingEntity> livingEntities = new List<LivingEntity>();
            List<InventoryItem> items = new List<InventoryItem>();
            foreach (Chunk chunk in GetChunkAndSurroundingChunks(center))
            {
                foreach (LivingEntity livingEntity in chunk.NearbyMobs)
                {
                    if (!livingEntities.Contains(livingEntity))
                        livingEntities.Add(livingEntity);
                }
                foreach (InventoryItem item in chunk.InventoryItems)
                {
                    items.Add(item);
                }
            }
            foreach (PlayerEntity player in Players)
            {
                if (!livingEntities.Contains(player))
                    livingEntities.Add(player);
            }

            foreach (LivingEntity livingEntity in livingEntities)
            {
                // Dead creatures are skipped, and so is the owner unless hurtOwner is set.
                if (livingEntity.IsDead || (!hurtOwner && livingEntity == owner))
                    continue;
                Vector2 target = livingEntity.CurGlobalCenter;
                // The target is moved onto the explosion's copy of the looping world. Example with
                // width 1000: center X 10, target X 990, dx 980 > 500, offset 1000, so the target
                // X becomes -10 and the distance is 20.
                target.X -= DetermineLoopOffsetXFrom(center, target);
                float distance = Vector2.Distance(center, target);
                // Creatures out of range, or behind a solid tile, are untouched. Prefabs are
                // ignored for this sight test, so they give no cover.
                if (distance > pixelRange || !IsLineOfSight(center, target, null, false))
                    continue;
                // Linear falloff. Example: power 100, range 160 px, distance 40 gives falloff
                // 0.75, so 75 damage and a push of 75.
                float falloff = 1f - distance / pixelRange;
                livingEntity.DamagedByDirectDamage(owner, power * falloff, target, DamageType.EXPLOSION);
                Push(livingEntity, center, target, power * falloff);
            }

            foreach (InventoryItem item in items)
            {
                // Dead items, items not in the world and backdrop items are not pushed.
                if (item.IsDead || !item.IsInWorld || item.IsBackdropItem)
                    continue;
                // Items get the same linear falloff but no wrap offset and no sight test, so walls
                // do not shield them.
                Vector2 target = item.CurGlobalCenter;
                float distance = Vector2.Distance(center, target);
                if (distance > pixelRange)
                    continue;
                Push(item, center, target, power * (1f - distance / pixelRange));
            }

            if (!simple)
            {
                IntPoint centerTile = GetTileLocAtPoint(center);
                // Tiles in the square of ceil(tileRange) tiles around the center tile are visited.
                // The distance test below trims the square to a circle measured to each tile's
                // centre.
                int radius = (int)Math.Ceiling(tileRange);
                for (int x = centerTile.X - radius; x <= centerTile.X + radius; x++)
                {
                    for (int y = centerTile.Y - radius; y <= centerTile.Y + radius; y++)
                    {
                        // Rows outside the map are skipped; columns wrap below.
                        if (y < 0 || y >= WORLD_GEN_HEIGHT)
                            continue;
                        Vector2 tileCenter = new Vector2(x * Tile.WIDTH + Tile.WIDTH / 2f, y * Tile.WIDTH + Tile.WIDTH / 2f);
                        float distance = Vector2.Distance(center, tileCenter);
                        if (distance > pixelRange)
                            continue;
                        int loopedX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
                        Tile tile = GetTileUnsafe(loopedX, y);
                        if (tile.IsAir() || tile.TileData == null)
                            continue;
                        // A tile breaks when its density is at most the power left at its
                        // distance. Example: density 50 with power 100 breaks out to half the
                        // range.
                        if (tile.TileData.Density <= power * (1f - distance / pixelRange))
                        {
                            BreakAndDropTileAt(loopedX, y);
                        }
                    }
                }
            }
        }

        private float DetermineLoopOffsetXFrom(Vector2 origin, Vector2 position)
        {
            float worldWidth = _worldBounds.Width;
            // The result is subtracted from position, which is the opposite sign to
            // DetermineLoopOffsetX, where the offset is added.
            float dx = position.X - origin.X;
            if (dx > worldWidth / 2f)
                return worldWidth;
            if (dx < -worldWidth / 2f)
                return -worldWidth;
            return 0f;
        }

        private static void Push(DynamicEntity entity, Vector2 center, Vector2 target, float force)
        {
            Vector2 direction = target - center;
            // When the target sits exactly on the center, the push goes along (0, -1), because
            // normalizing a zero vector would give NaN.
            if (direction == Vector2.Zero)
                direction = -Vector2.UnitY;
            direction.Normalize();
            // The force is added to the current velocity, not set in its place, so several
            // explosions in a row add up.
            entity.VelX += direction.X * force;
            entity.VelY += direction.Y * force;
        }

        #endregion

        #region Static prefabs and respawners

        /// <summary>
        /// Places the prefab with its top-left tile at startTile in the chunk holding that tile.
        /// </summary>
        public void AddStaticPrefab(StaticPrefab staticPrefab, IntPoint startTile)
        {
            // Only X is wrapped; Y is used as given.
            int tileX = MathUtils.LoopInt(WORLD_GEN_WIDTH, startTile.X);
            // A prefab without a Guid gets a new one, while an existing Guid is kept, for instance
            // on a prefab loaded from a save.
            if (staticPrefab.Guid == Guid.Empty)
            {
                staticPrefab.Guid = Guid.NewGuid();
            }
            // The start tile is set even when no chunk is found. In that case the prefab is not
            // added to any chunk.
            staticPrefab.SetStartTile(tileX, startTile.Y);
            Chunk chunk = GetChunkAtTile(tileX, startTile.Y);
            if (chunk != null)
            {
                chunk.AddStaticPrefab(staticPrefab);
            }
        }

        public StaticPrefab GetStaticPrefabAtPoint(float globalX, float globalY, StaticPrefabType specificPrefabType = StaticPrefabType.NULL)
        {
            IntPoint tile = GetTileLocAtPoint(globalX, globalY);
            // The tile's X is wrapped before the lookup, so points past either edge find prefabs
            // on the other side.
            return GetStaticPrefabAtTile(MathUtils.LoopInt(WORLD_GEN_WIDTH, tile.X), tile.Y, specificPrefabType);
        }

        public SpriterPlant GetSpriterPlantAtPoint(Vector2 globalPoint, bool ignoreBones = true)
        {
            // Returns the first plant that reports it lies at the point, searching the point's
            // chunk and those around it in list order.
            foreach (Chunk chunk in GetChunkAndSurroundingChunks(globalPoint))
            {
                foreach (SpriterPlant plant in chunk._spriterPlants)
                {
                    if (plant.IsAtPoint(globalPoint, ignoreBones))
                        return plant;
                }
            }
            return null;
        }

        public void AddedRespawnerToMap(StaticPrefab staticPrefab)
        {
            // Keyed by prefab ID, so a later respawner with the same ID replaces the earlier one.
            _respawnersByIDDict[staticPrefab.ID] = staticPrefab;
        }

        /// <summary>
        /// Records the respawner the player last scanned; the table is also kept as
        /// "player:respawner;..." in PlayerToRespawnerGuidString for saving.
        /// </summary>
        public void SetPlayerRespawnerScan(PlayerEntity playerEntity, SP_Respawner respawner)
        {
            // The saved string is parsed before the first change. Otherwise the string rebuilt
            // below would hold only the new entry.
            LoadPlayerRespawners();
            _playerUUIDToRespawnerUUID[playerEntity.PlayerUUID] = respawner.RespawnerUUID;
            // Example: two players give "P1:R1;P2:R2". Guid's default text has no colons or
            // semicolons, so LoadPlayerRespawners can split it back apart.
            PlayerToRespawnerGuidString = string.Join(";", _playerUUIDToRespawnerUUID.Select(p => p.Key + ":" + p.Value));
        }

        public Guid GetPlayersRespawnerUUID(PlayerEntity playerEntity)
        {
            // A player with no recorded scan gets Guid.Empty.
            LoadPlayerRespawners();
            Guid respawnerUUID;
            return _playerUUIDToRespawnerUUID.TryGetValue(playerEntity.PlayerUUID, out respawnerUUID) ? respawnerUUID : Guid.Empty;
        }

        private void LoadPlayerRespawners()
        {
            // Parses only when the table is still empty and a saved string exists. Once any entry
            // is in the table, the string is never read again.
            if (_playerUUIDToRespawnerUUID.Count > 0 || string.IsNullOrEmpty(PlayerToRespawnerGuidString))
                return;
            foreach (string pair in PlayerToRespawnerGuidString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // A pair without exactly one colon, or with an unparsable Guid, is skipped without
                // error.
                string[] parts = pair.Split(':');
                Guid player, respawner;
                if (parts.Length == 2 && Guid.TryParse(parts[0], out player) && Guid.TryParse(parts[1], out respawner))
                {
                    _playerUUIDToRespawnerUUID[player] = respawner;
                }
            }
        }

        /// <summary>
        /// Empties the tiles whose centres lie in the rectangle between the two global corners,
        /// both included (/CLEAR hands the first and last tiles' centres, the world generator the
        /// first tile's corner and the corner after the last): foreground and modifiable
        /// background tiles, the static prefabs and the items over those tiles.
        /// </summary>
        public void ClearBounds(Vector2 topLeftGlobalPosition, Vector2 bottomRightGlobalPosition)
        {
            IntPoint topLeft = GetTileLocAtPoint(topLeftGlobalPosition);
            // The 16 px nudge plus the exclusive loop ends make both input styles cover the same
            // tiles, given 32 px tiles as in the rectangle below. Example with /CLEAR: last tile 4
            // has its centre at 144, and 144 + 16 = 160 lands in tile 5, which the loop excludes.
            // Example from the generator: its corner after the last tile is 160, and 160 + 16 =
            // 176 is also tile 5.
            IntPoint bottomRight = GetTileLocAtPoint(bottomRightGlobalPosition + new Vector2(16, 16));
            for (int x = topLeft.X; x < bottomRight.X; x++)
            {
                int loopedX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
                // Rows are clamped to the map and columns are wrapped, so a rectangle may run past
                // either edge.
                for (int y = Math.Max(0, topLeft.Y); y < Math.Min(WORLD_GEN_HEIGHT, bottomRight.Y); y++)
                {
                    // Any prefab over the tile is removed before the tile is set.
                    StaticPrefab prefab = GetStaticPrefabAtTile(loopedX, y);
                    if (prefab != null)
                    {
                        RemoveStaticPrefab(prefab);
                    }
                    // The foreground tile is set to ID 0. The modifiable background cell gets
                    // SpaceGame.DummyTile, and the permanent background is left as it is.
                    SetTileByID(loopedX, y, 0, false);
                    _modifiableBackgroundTiles[y, loopedX] = SpaceGame.DummyTile;
                }
            }

            // The item rectangle uses the same unwrapped tile range at 32 px per tile, so items
            // are matched by where their centres fall in it.
            Rectangle bounds = new Rectangle(topLeft.X * 32, topLeft.Y * 32,
                (bottomRight.X - topLeft.X) * 32, (bottomRight.Y - topLeft.Y) * 32);
            foreach (Chunk chunk in _chunks)
            {
                // A copy of each chunk's list is iterated, since removing items may alter the
                // chunk's own list.
                foreach (InventoryItem item in chunk.InventoryItems.ToList())
                {
                    if (bounds.Contains(item.CurGlobalCenter))
                    {
                        RemoveItemFromWorld(item);
                    }
                }
            }
        }

        #endregion
    }
}
