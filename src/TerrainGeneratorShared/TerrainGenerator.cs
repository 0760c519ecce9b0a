/*
 * Builds a tile world in two phases that share one WorldGenDetails object. Generate allocates the
 * terrain grids and loads prefab data. It then hands each world-gen pass the prefabs, group copies
 * and flatness regions tied to its UUID, and fills TerrainTileIDs column by column in parallel.
 * Afterwards it seats free-standing prefabs, digs their tunnels into the grid and clears sparsely
 * supported tiles. GenerateOverlays must run after Generate, because an overlay is computed only
 * over non-empty terrain tiles, and random overlay distributions are then scattered on top. Prefab
 * placement shares OccupiedBounds and SeatedPrefabs, so the order in which prefabs are placed
 * decides which ones find room.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerrainGeneratorShared.Prefabs;
using TerrainGeneratorShared.TerrainFeatures;
using SignsOfLife.Utils;
using TerrainGeneratorShared.WorldGenPasses;

namespace TerrainGeneratorShared
{
    public class TerrainGenerator
    {
        /// <summary>
        /// Pixel size of one tile. Tile coordinates are multiplied by it to get pixel-space
        /// positions for the distance and angle math in sub-prefab placement and tunnel matching,
        /// and the half values point at a tile's center. Example: tile 105 maps to pixel 105 * 32 +
        /// 16 = 3376.
        /// </summary>
        public static int TILE_WIDTH = 32;
        public static int HALF_TILE_WIDTH = 16;
        public static int TILE_HEIGHT = 32;
        public static int HALF_TILE_HEIGHT = 16;

        /// <summary>
        /// Progress state, written before each stride of terrain or overlay generation. PercentKey
        /// names the phase and Percent is the stride index over the stride count, so with 10
        /// strides it steps 0, 0.1, ... 0.9. HasPercent is set to true there and is not cleared by
        /// this class.
        /// </summary>
        public bool HasPercent = false;
        public float Percent = 0f;
        public string PercentKey;

        public TerrainGenerator()
        {
        }

        /// <summary>
        /// Runs Initialize on every overlay pass with null prefab and flatness lists, the same call
        /// GenerateOverlays makes. A null details object makes it return without doing anything.
        /// </summary>
        public void InitializeOverlays(int seed, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails)
        {
            if (worldGenDetails == null)
            {
                return;
            }

            foreach (IWorldGenPass genPass in worldGenDetails.OverlayGenPasses)
            {
                genPass.Initialize(seed, mapWidth, mapHeight, null, null, worldGenDetails);
            }
        }

        /// <summary>
        /// Steps run in a fixed order. Grids are allocated first because passes and tunnel digging
        /// write into them, and prefabs are loaded before passes receive them. Placement and
        /// tunnels come after the pass output, so tunnels are dug into finished terrain, and
        /// smoothing runs last over the result. With generatePrefabs false, passes get empty prefab
        /// lists and nothing is placed. Grids are indexed [y, x].
        /// </summary>
        public WorldGenDetails Generate(int seed, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails, bool generatePrefabs = true)
        {
            DateTime startTime = DateTime.Now;
            worldGenDetails.TerrainTileIDs = new short[mapHeight,mapWidth];
            worldGenDetails.BackgroundTerrainTileIDs = new short[mapHeight, mapWidth];
            if (generatePrefabs)
                LoadPrefabs(worldGenDetails);
            GenerateTerrain(worldGenDetails, mapWidth, mapHeight, seed, generatePrefabs);
            if (generatePrefabs)
                GeneratePrefabs(worldGenDetails, mapWidth, mapHeight);
            Smooth(worldGenDetails, mapWidth, mapHeight);
            TimeSpan genTime = DateTime.Now - startTime;
            Console.WriteLine("Total Generation Time: "+genTime.TotalSeconds + " seconds.");
            return worldGenDetails;
        }

        /// <summary>
        /// Overlay IDs depend on TerrainTileIDs, so Generate must first have filled that grid for
        /// the same width and height. The overlay grid is recreated on every call.
        /// </summary>
        public WorldGenDetails GenerateOverlays(int seed, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails)
        {
            DateTime startTime = DateTime.Now;
            worldGenDetails.OverlayTypeIDs = new byte[mapHeight, mapWidth];
            GenerateOverlays(worldGenDetails, mapWidth, mapHeight, seed);
            TimeSpan genTime = DateTime.Now - startTime;
            Console.WriteLine("Total Overlay Generation Time: " + genTime.TotalSeconds + " seconds.");
            return worldGenDetails;
        }

        /// <summary>
        /// Loads prefab data for every top-level prefab, for its direct sub-prefabs (one level
        /// only), and for every member of every group; either list may be null. This runs before
        /// any pass is initialized or any placement is computed.
        /// </summary>
        private void LoadPrefabs(WorldGenDetails worldGenDetails)
        {
            if (worldGenDetails.Prefabs != null)
            {
                foreach (PrefabPlacementData prefabData in worldGenDetails.Prefabs)
                {
                    prefabData.LoadPrefab();
                    if (prefabData.SubPrefabs != null)
                    {
                        foreach (PrefabPlacementData subPrefabData in prefabData.SubPrefabs)
                        {
                            subPrefabData.LoadPrefab();
                        }
                    }
                }
            }
            if (worldGenDetails.PrefabGroups != null)
            {
                foreach (PrefabGroup prefabGroup in worldGenDetails.PrefabGroups)
                {
                    foreach (PrefabPlacementData prefabData in prefabGroup.PrefabPlacementDatas)
                    {
                        prefabData.LoadPrefab();
                    }
                }
            }
        }

        /// <summary>
        /// For each pass, in list order, a fresh prefab list and flatness list are built from the
        /// entries whose AttachedWGPUUID equals the pass UUID, and the pass is initialized with
        /// them. All passes are initialized before any tile is generated, because GenerateBlockAt
        /// can consult every pass for each tile.
        /// </summary>
        private void GenerateTerrain(WorldGenDetails worldGenDetails, int mapWidth, int mapHeight, int seed, bool generatePrefabs)
        {
            foreach (IWorldGenPass genPass in worldGenDetails.WorldGenPasses)
            {
                List<PrefabPlacementData> prefabDatas = new List<PrefabPlacementData>();
                if (generatePrefabs)
                {
                    if (worldGenDetails.Prefabs != null)
                    {
                        foreach (PrefabPlacementData prefabData in worldGenDetails.Prefabs)
                        {
                            if (prefabData.AttachedWGPUUID == genPass.GetUUID())
                            {
                                prefabDatas.Add(prefabData);
                            }
                        }
                    }

                    if (worldGenDetails.PrefabGroups != null)
                    {
                        foreach (PrefabGroup prefabGroup in worldGenDetails.PrefabGroups)
                        {
                            if (prefabGroup.AttachedWGPUUID == genPass.GetUUID())
                            {
                                // Copies per group member: the group's horizontal span in tiles
                                // times CountPerTile, truncated, then divided by the member count
                                // with integer division, with a minimum of one. Example:
                                // CountPerTile 0.05 and span 0.2 to 0.6 on a 1000-wide map give
                                // 0.05 * 400 = 20, so 5 copies per member for 4 members.
                                int countPer = (int)(prefabGroup.CountPerTile * ((prefabGroup.RandEndPercentX - prefabGroup.RandStartPercentX) * mapWidth)) / prefabGroup.PrefabPlacementDatas.Count;
                                if (countPer < 1)
                                {
                                    countPer = 1;
                                }
                                foreach (PrefabPlacementData prefabData in prefabGroup.PrefabPlacementDatas)
                                {
                                    for (int x = 0; x < countPer; x++)
                                    {
                                        // Each copy takes the group's random ranges instead of its
                                        // own. Copies exist only in this pass's list and are not
                                        // added to worldGenDetails.Prefabs.
                                        PrefabPlacementData clone = prefabData.Clone();
                                        clone.RandStartPercentX = prefabGroup.RandStartPercentX;
                                        clone.RandEndPercentX = prefabGroup.RandEndPercentX;
                                        clone.RandStartPercentY = prefabGroup.RandStartPercentY;
                                        clone.RandEndPercentY = prefabGroup.RandEndPercentY;
                                        prefabDatas.Add(clone);
                                    }
                                }
                            }
                        }
                    }
                }

                List<FlatnessRegion> flatnessRegions = new List<FlatnessRegion>();
                if (worldGenDetails.FlatnessRegions != null)
                {
                    foreach (FlatnessRegion flatnessRegion in worldGenDetails.FlatnessRegions)
                    {
                        if (flatnessRegion.AttachedWGPUUID == genPass.GetUUID())
                        {
                            flatnessRegions.Add(flatnessRegion);
                        }
                    }
                }

                genPass.Initialize(seed, mapWidth, mapHeight, prefabDatas, flatnessRegions, worldGenDetails);
            }

            // Columns are split into about ten strides, each generated in parallel before the next
            // begins, so progress can be updated between them. Example: width 1005 gives stride
            // 100 and ceil(10.05) = 11 strides; the last covers 1000 to 1099, and the x < mapWidth
            // check skips columns past 1004.
            int strideSize = mapWidth / 10;
            int numSize = (int)(Math.Ceiling((float)mapWidth / (float)strideSize));

            for (int i = 0; i < numSize; i++)
            {
                HasPercent = true;
                PercentKey = "generatingTerrain";
                Percent = (float)i / (float)numSize;
                GenerateTerrainStride(i * strideSize, strideSize, mapWidth, mapHeight, worldGenDetails);

            }
        }

        /// <summary>
        /// Each parallel iteration fills one whole column, so no two iterations write the same
        /// cell, while GenerateBlockAt and the passes' ProcessTile are called from several threads
        /// at once. Each worker counts its iterations locally and adds the count into
        /// totalIterations atomically when it finishes.
        /// </summary>
        private void GenerateTerrainStride(int startX, int size, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails)
        {
            Func<int, ParallelLoopState, int, int> body = (x, State, threadIterations) =>
            {
                threadIterations++;
                if (x < mapWidth)
                {
                    for (int y = 0; y < mapHeight; y++)
                    {
                        worldGenDetails.TerrainTileIDs[y, x] = GenerateBlockAt(x, y, worldGenDetails);
                    }
                }
                return threadIterations;
            };
            int totalIterations = 0;
            Action<int> final = (threadIter) =>
            {
                Interlocked.Add(ref totalIterations, threadIter);
            };
            Parallel.For(startX, startX + size, () => 0, body, final);
        }

        /// <summary>
        /// Overlay passes are initialized and every column is filled in strides the same way as
        /// terrain. The simple distributions are applied only afterwards, so their IDs overwrite
        /// whatever the passes produced at those tiles.
        /// </summary>
        private void GenerateOverlays(WorldGenDetails worldGenDetails, int mapWidth, int mapHeight, int seed)
        {
            foreach(IWorldGenPass genPass in worldGenDetails.OverlayGenPasses)
            {
                genPass.Initialize(seed, mapWidth, mapHeight, null, null, worldGenDetails);
            }

            int strideSize = mapWidth / 10;
            int numSize = (int)(Math.Ceiling((float)mapWidth / (float)strideSize));

            for (int i = 0; i < numSize; i++)
            {
                HasPercent = true;
                PercentKey = "generatingOverlays";
                Percent = (float)i / (float)numSize;
                GenerateOverlayStride(i * strideSize, strideSize, mapWidth, mapHeight, worldGenDetails);

            }

            if (worldGenDetails.SimpleOverlayDistributions != null)
            {
                foreach (TerrainGeneratorShared.Misc.SimpleOverlayDistributionDetails details in worldGenDetails.SimpleOverlayDistributions)
                {
                    // The map is counted in whole 64 by 64 tile chunks, truncated, so a dimension
                    // under 64 gives zero chunks and places nothing. Example: 1024 by 512 gives 16
                    // * 8 = 128 chunks, and CountPerChunk 3 means 384 random samples.
                    int numChunksX = mapWidth / 64;
                    int numChunksY = mapHeight / 64;

                    int numToPlace = details.CountPerChunk * numChunksY * numChunksX;
                    for (int i = 0; i < numToPlace; i++)
                    {
                        int x = MathUtils.Random.Next(mapWidth);
                        int y = MathUtils.Random.Next(mapHeight);
                        // A sample is kept with a probability that falls linearly from 1 at
                        // IdealTileY to 0 at TileRange rows away. Example: TileRange 10 and a
                        // sample 4 rows off give 1 - 0.4 = 0.6. The terrain at the tile is not
                        // checked, so empty tiles can receive an overlay.
                        int dist = Math.Abs(y - details.IdealTileY);
                        if (dist <= details.TileRange)
                        {
                            float percent = 1 - ((float)dist / (float)details.TileRange);
                            if (MathUtils.Random.NextDouble() < percent)
                            {
                                worldGenDetails.OverlayTypeIDs[y, x] = details.OverlayTypeID;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors GenerateTerrainStride, writing GenerateCoveringAt's result into one column of
        /// OverlayTypeIDs per iteration.
        /// </summary>
        private void GenerateOverlayStride(int startX, int size, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails)
        {
            Func<int, ParallelLoopState, int, int> body = (x, State, threadIterations) =>
            {
                threadIterations++;
                if (x < mapWidth)
                {
                    for (int y = 0; y < mapHeight; y++)
                    {
                        worldGenDetails.OverlayTypeIDs[y, x] = GenerateCoveringAt(x, y, worldGenDetails);
                    }
                }
                return threadIterations;
            };
            int totalIterations = 0;
            Action<int> final = (threadIter) =>
            {
                Interlocked.Add(ref totalIterations, threadIter);
            };
            Parallel.For(startX, startX + size, () => 0, body, final);
        }

        /// <summary>
        /// Seats one prefab by recording its footprint in OccupiedBounds and adding the prefab to
        /// SeatedPrefabs. Later placements test against those bounds, so earlier prefabs claim
        /// space first. A prefab that finds no free spot keeps DeterminedPlacement false and is not
        /// seated.
        /// </summary>
        private void DeterminePrefabPlacement(PrefabPlacementData prefabData, WorldGenDetails worldGenDetails, int mapWidth, int mapHeight)
        {
            // When both absolute coordinates are set (-1 marks unset), the prefab is placed as
            // given with no overlap test and no margin. The method then returns before any
            // sub-prefabs are placed.
            if(prefabData.AbsoluteTileX != -1 && prefabData.AbsoluteTileY != -1)
            {
                prefabData.WorldPlacementX = prefabData.AbsoluteTileX;
                prefabData.WorldPlacementY = prefabData.AbsoluteTileY;
                Rectangle prefabBounds = new Rectangle(prefabData.WorldPlacementX, prefabData.WorldPlacementY, prefabData.TilePrefabData.TileWidth, prefabData.TilePrefabData.TileHeight);
                worldGenDetails.OccupiedBounds.Add(prefabBounds);
                prefabData.DeterminedPlacement = true;
                worldGenDetails.SeatedPrefabs.Add(prefabData);
                return;
            }

            // Percent ranges become tile ranges by truncation, and EnsureUnderground raises the
            // lower Y bound to the surface height.
            int minTileX = (int)(prefabData.StartPercentX * mapWidth);
            int maxTileX = (int)(prefabData.EndPercentX * mapWidth);

            int minTileY = (int)(prefabData.StartPercentY * mapHeight);
            int maxTileY = (int)(prefabData.EndPercentY * mapHeight);
            if (prefabData.EnsureUnderground && minTileY < worldGenDetails.SurfaceTileHeight)
            {
                minTileY = worldGenDetails.SurfaceTileHeight;
            }

            // The upper Y bound is pulled in so the prefab fits inside the map. Example: height
            // 500, prefab height 20 and maxTileY 490 give 510 >= 500, so maxTileY becomes 481.
            // Random.Next excludes that value, so randY is at most 480 and the prefab's bottom row
            // lands at 499.
            if (maxTileY + prefabData.TilePrefabData.TileHeight >= mapHeight)
            {
                maxTileY = mapHeight - (prefabData.TilePrefabData.TileHeight - 1);
            }

            int randX = 0;
            int randY = 0;
            Rectangle rect;
            Rectangle expandedRect;
            int it = 0;
            // Random.Next excludes its upper bound, needs the lower bound not to exceed it, and
            // returns the lower bound when the two are equal. The attempt limit is the area of the
            // candidate range, so a zero-width or zero-height range allows one try.
            do
            {
                randX = MathUtils.Random.Next(minTileX, maxTileX);
                randY = MathUtils.Random.Next(minTileY, maxTileY);
                rect = new Rectangle(randX, randY, prefabData.TilePrefabData.TileWidth, prefabData.TilePrefabData.TileHeight);
                expandedRect = rect;
                // The candidate must clear a 30-tile margin around existing bounds, but only a
                // 5-tile margin is recorded. Spacing between two prefabs is therefore decided by
                // the later one's 30-tile test. Sampling repeats until a free spot is found or
                // after one try per tile of the range; in the latter case the prefab stays unplaced.
                expandedRect.Inflate(30, 30);
                rect.Inflate(5, 5);
            } while (IsRectOccupied(expandedRect, worldGenDetails.OccupiedBounds) && ++it < (maxTileX - minTileX) * (maxTileY - minTileY));
            // The last candidate is tested again, because the loop can also end by running out of
            // attempts.
            if (IsRectOccupied(expandedRect, worldGenDetails.OccupiedBounds))
            {
                return;
            }

            prefabData.WorldPlacementX = randX;
            prefabData.WorldPlacementY = randY;
            // The stored bounds are the footprint grown by 5 tiles on every side. Example: a 10 by
            // 8 prefab at (100, 50) records a 20 by 18 rectangle at (95, 45).
            worldGenDetails.OccupiedBounds.Add(rect);
            prefabData.DeterminedPlacement = true;
            worldGenDetails.SeatedPrefabs.Add(prefabData);

            // Sub-prefabs are placed right after their parent, around the parent's final position,
            // and compete for OccupiedBounds with everything placed so far.
            if (prefabData.SubPrefabs != null)
            {
                foreach (PrefabPlacementData subPrefabData in prefabData.SubPrefabs)
                {
                    DetermineSubPrefabPlacement(subPrefabData, prefabData, worldGenDetails, mapWidth, mapHeight);
                }
            }
        }

        /// <summary>
        /// Only the RANDOM grouping type places anything; for any other type the sub-prefab is left
        /// unplaced.
        /// </summary>
        private void DetermineSubPrefabPlacement(PrefabPlacementData prefabData, PrefabPlacementData parentPrefab, WorldGenDetails worldGenDetails, int mapWidth, int mapHeight)
        {
            if (parentPrefab.SubPrefabGroupingDetails.PrefabGroupingType == PrefabGroupingType.RANDOM)
            {
                DetermineSubPrefabPlacement_Random(prefabData, parentPrefab, worldGenDetails, mapWidth, mapHeight);
            }
        }

        private void DetermineSubPrefabPlacement_Random(PrefabPlacementData prefabData, PrefabPlacementData parentPrefab, WorldGenDetails worldGenDetails, int mapWidth, int mapHeight)
        {
            // Center of the parent in pixel space: its middle tile (integer halves of its size)
            // plus half a tile. Example: a parent at (100, 50) sized 10 by 6 gives tile (105, 53)
            // and pixel (3376, 1712).
            Vector2 centerPos = new Vector2((parentPrefab.WorldPlacementX + parentPrefab.TilePrefabData.TileWidth / 2) * TILE_WIDTH + HALF_TILE_WIDTH, (parentPrefab.WorldPlacementY + parentPrefab.TilePrefabData.TileHeight / 2) * TILE_HEIGHT + HALF_TILE_HEIGHT);

            SubPrefabGroupingDetails groupingDetails = parentPrefab.SubPrefabGroupingDetails;

            int minDistance = groupingDetails.GroupingRandMinTileDistance;
            int maxDistance = groupingDetails.GroupingRandMaxTileDistance;

            // The loop ends when a free spot is found or after one try per tile of the ring's
            // bounding square; in the latter case the sub-prefab stays unplaced.
            int it = 0;
            // Example of the attempt limit: with maxDistance 20 the loop allows 41 * 41 = 1681
            // tries.
            do
            {
                // Distance in tiles is drawn from minDistance up to, but not including,
                // maxDistance.
                int distance = MathUtils.Random.Next(minDistance, maxDistance);
                double angle;
                // With a direction restriction the angle is the rotation plus or minus half the
                // spread. For example, rotation 90 and spread 60 give angles between 60 and 120
                // degrees, converted to radians. Without it, any direction is possible.
                if (groupingDetails.GroupingDirectionRestriction)
                {
                    double dirRestrictionAngle = GeomUtils.DegreeToRadian(groupingDetails.GroupingDirectionRotationDegrees);
                    double spreadAngle = GeomUtils.DegreeToRadian(groupingDetails.GroupingDirectionSpreadDegrees);
                    double angleOffset = MathUtils.Random.NextDouble() * spreadAngle;
                    angle = dirRestrictionAngle + angleOffset - (spreadAngle * 0.5);
                }
                else
                {
                    angle = MathUtils.Random.NextDouble() * Math.PI * 2.0;
                }

                Vector2 aimDir = GeomUtils.angleRadToVector(angle);
                // The aim point is the center plus the direction scaled to a pixel distance,
                // divided back down to a tile. The sub-prefab's rectangle is then centered on that
                // tile by subtracting half its size.
                Vector2 prefabTileAimPos = centerPos + aimDir * (distance * TILE_WIDTH);
                int tileX = (int)(prefabTileAimPos.X / TILE_WIDTH);
                int tileY = (int)(prefabTileAimPos.Y / TILE_HEIGHT);

                int atX = tileX - prefabData.TilePrefabData.TileWidth / 2;
                int atY = tileY - prefabData.TilePrefabData.TileHeight / 2;

                Rectangle rect = new Rectangle(atX, atY, prefabData.TilePrefabData.TileWidth, prefabData.TilePrefabData.TileHeight);
                Rectangle expandedRect = rect;
                expandedRect.Inflate(30, 30);
                rect.Inflate(5, 5);
                // The same 30-tile clearance test and 5-tile recorded margin as for top-level
                // prefabs apply here, and success returns immediately.
                if (!IsRectOccupied(expandedRect, worldGenDetails.OccupiedBounds))
                {
                    prefabData.WorldPlacementX = atX;
                    prefabData.WorldPlacementY = atY;
                    worldGenDetails.OccupiedBounds.Add(rect);
                    prefabData.DeterminedPlacement = true;
                    worldGenDetails.SeatedPrefabs.Add(prefabData);

                    Console.WriteLine("Placed SubPrefab: " + prefabData.PrefabName + "(" + prefabData.WorldPlacementX + ", " + prefabData.WorldPlacementY + ") " + distance + " tiles from " + parentPrefab.PrefabName + "(" + parentPrefab.WorldPlacementX + ", " + parentPrefab.WorldPlacementY + ")");
                    return;
                }
                it++;

            } while (it < (2 * maxDistance + 1) * (2 * maxDistance + 1));
        }

        /// <summary>
        /// Runs after terrain generation. Top-level prefabs not yet placed are seated first, then
        /// copies for groups with no attached pass. Tunnels are then dug for every seated prefab,
        /// and finally parents' open tunnel ends are joined to their sub-prefabs.
        /// </summary>
        private void GeneratePrefabs(WorldGenDetails worldGenDetails, int mapWidth, int mapHeight)
        {
            if (worldGenDetails.Prefabs != null)
            {
                foreach (PrefabPlacementData prefabData in worldGenDetails.Prefabs)
                {
                    if (!prefabData.DeterminedPlacement)
                    {
                        DeterminePrefabPlacement(prefabData, worldGenDetails, mapWidth, mapHeight);
                    }
                }
            }
            if (worldGenDetails.PrefabGroups != null)
            {
                foreach (PrefabGroup prefabGroup in worldGenDetails.PrefabGroups)
                {
                    // Groups tied to a pass were already handed to that pass during
                    // GenerateTerrain, so only unattached groups are placed here, using the same
                    // per-member count as there.
                    if (prefabGroup.AttachedWGPUUID == null)
                    {
                        int countPer = (int)(prefabGroup.CountPerTile * ((prefabGroup.RandEndPercentX - prefabGroup.RandStartPercentX) * mapWidth)) / prefabGroup.PrefabPlacementDatas.Count;
                        if (countPer < 1)
                        {
                            countPer = 1;
                        }
                        foreach (PrefabPlacementData prefabData in prefabGroup.PrefabPlacementDatas)
                        {
                            for (int x = 0; x < countPer; x++)
                            {
                                // Copies take the group's ranges as their placement ranges and are
                                // seated or dropped individually. They are not added to
                                // worldGenDetails.Prefabs.
                                PrefabPlacementData clone = prefabData.Clone();
                                clone.StartPercentX = prefabGroup.RandStartPercentX;
                                clone.EndPercentX = prefabGroup.RandEndPercentX;
                                clone.StartPercentY = prefabGroup.RandStartPercentY;
                                clone.EndPercentY = prefabGroup.RandEndPercentY;
                                DeterminePrefabPlacement(clone, worldGenDetails, mapWidth, mapHeight);
                            }
                        }
                    }
                }
            }
            // SeatedPrefabs holds parents and sub-prefabs alike, so both kinds have their tunnel
            // sequences dug here. Every open end is recorded before the matching loop below reads
            // them.
            if (worldGenDetails.SeatedPrefabs != null)
            {
                List<PrefabPlacementData> subPrefabParents = new List<PrefabPlacementData>();

                foreach (PrefabPlacementData prefabData in worldGenDetails.SeatedPrefabs)
                {
                    if (prefabData.SubPrefabGroupingDetails != null)
                    {
                        subPrefabParents.Add(prefabData);
                    }

                    if (prefabData.TunnelDetailSequences != null)
                    {
                        foreach (TunnelDetailSequence detailSequence in prefabData.TunnelDetailSequences)
                        {
                            if (detailSequence.TunnelDetails != null && detailSequence.TunnelDetails.Count > 0)
                            {
                                // The first detail of a sequence starts at the prefab's placement
                                // plus the detail's offset and is dug directly. Its end is marked
                                // with a 1 by 1 occupied rectangle and becomes the start of the
                                // chain.
                                TunnelDetail startDetail = detailSequence.TunnelDetails[0];
                                int prefabCenterTileX = prefabData.WorldPlacementX + startDetail.StartCenterTileOffsetX;
                                int prefabCenterTileY = prefabData.WorldPlacementY + startDetail.StartCenterTileOffsetY;

                                IntPoint startPoint = new IntPoint(prefabCenterTileX, prefabCenterTileY);
                                IntPoint endPoint = TunnelGenerator.GetTargetTileLocation(new IntPoint(prefabCenterTileX, prefabCenterTileY), startDetail, worldGenDetails, mapWidth, mapHeight);

                                TunnelGenerator.DigTunnel(worldGenDetails.TerrainTileIDs, startPoint, endPoint, mapWidth, mapHeight, startDetail, null, worldGenDetails);
                                worldGenDetails.OccupiedBounds.Add(new Rectangle(endPoint.X, endPoint.Y, 1, 1));

                                // angle is the heading of the last dug segment and is handed on to
                                // the next detail.
                                float angle = GeomUtils.getAimAngleDeg(prefabCenterTileX, prefabCenterTileY, endPoint.X, endPoint.Y);
                                IntPoint nextStartPoint = new IntPoint(endPoint.X, endPoint.Y);

                                int sequenceCount = detailSequence.TunnelDetails.Count;
                                if (sequenceCount > 1)
                                {
                                    for (int i = 1; i < sequenceCount; i++)
                                    {
                                        TunnelDetail detail = detailSequence.TunnelDetails[i];
                                        // A detail reserved for sub-prefabs is not dug. It records
                                        // the current chain end and heading and is queued on the
                                        // prefab, and the chain does not move, so several such
                                        // details in a row share one end point.
                                        if (detail.TunnelTargetType == TunnelTargetType.AVAILABLE_SUB_PREFAB)
                                        {
                                            detail.DeterminedEndTileLocX = nextStartPoint.X;
                                            detail.DeterminedEndTileLocY = nextStartPoint.Y;
                                            detail.TunnelAngleDegrees = angle;
                                            prefabData.TunnelDetailsAvailableToSubPrefabs.Add(detail);
                                        }
                                        else
                                        {
                                            // Any other detail digs from the chain end to its
                                            // computed target and moves the chain end there. For
                                            // world or surface targets, a copy of the detail
                                            // turned to face back toward the start is passed as
                                            // the end detail.
                                            detail.TunnelAngleDegrees = angle;

                                            prefabCenterTileX = nextStartPoint.X;
                                            prefabCenterTileY = nextStartPoint.Y;

                                            startPoint = new IntPoint(prefabCenterTileX, prefabCenterTileY);
                                            endPoint = TunnelGenerator.GetTargetTileLocation(new IntPoint(prefabCenterTileX, prefabCenterTileY), detail, worldGenDetails, mapWidth, mapHeight);
                                            TunnelDetail endDetail = null;
                                            if(detail.TunnelTargetType == TunnelTargetType.WORLD_LOCATION || detail.TunnelTargetType == TunnelTargetType.SURFACE_LOCATION)
                                            {
                                                endDetail = detail.Clone();
                                                endDetail.TunnelAngleDegrees = GeomUtils.getAimAngleDeg(endPoint.X, endPoint.Y, startPoint.X, startPoint.Y);
                                            }
                                            TunnelGenerator.DigTunnel(worldGenDetails.TerrainTileIDs, startPoint, endPoint, mapWidth, mapHeight, detail, endDetail, worldGenDetails);
                                            nextStartPoint = new IntPoint(endPoint.X, endPoint.Y);

                                            detail.DeterminedEndTileLocX = nextStartPoint.X;
                                            detail.DeterminedEndTileLocY = nextStartPoint.Y;
                                            // The new heading is measured from this segment's
                                            // start to its end.
                                            angle = GeomUtils.getAimAngleDeg(prefabCenterTileX, prefabCenterTileY, endPoint.X, endPoint.Y);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Determine final tunnel to leftover tunnel communication.
                foreach (PrefabPlacementData parentPrefabData in subPrefabParents)
                {
                    SubPrefabGroupingDetails groupingDetail = parentPrefabData.SubPrefabGroupingDetails;
                    List<PrefabPlacementData> subPrefabsConnected = new List<PrefabPlacementData>();

                    // Each open end on the parent is joined to the nearest open end, by pixel
                    // distance, among its sub-prefabs that have not yet been joined.
                    foreach (TunnelDetail subAvailTunnelDetail in parentPrefabData.TunnelDetailsAvailableToSubPrefabs)
                    {
                        Vector2 availPos = new Vector2(subAvailTunnelDetail.DeterminedEndTileLocX * TILE_WIDTH + HALF_TILE_WIDTH, subAvailTunnelDetail.DeterminedEndTileLocY * TILE_HEIGHT + HALF_TILE_HEIGHT);
                        PrefabPlacementData connectedSubPrefab = null;
                        TunnelDetail connectedSubDetail = null;
                        float connectedDistance = float.MaxValue;

                        foreach (PrefabPlacementData subPrefab in parentPrefabData.SubPrefabs)
                        {
                            if (subPrefabsConnected.Contains(subPrefab))
                            {
                                continue;
                            }
                            foreach (TunnelDetail subDetail in subPrefab.TunnelDetailsAvailableToSubPrefabs)
                            {
                                Vector2 subTunDetailPos = new Vector2(subDetail.DeterminedEndTileLocX * TILE_WIDTH + HALF_TILE_WIDTH, subDetail.DeterminedEndTileLocY * TILE_HEIGHT + HALF_TILE_HEIGHT);
                                float dist = GeomUtils.distance(availPos, subTunDetailPos);
                                if (dist < connectedDistance)
                                {
                                    connectedSubPrefab = subPrefab;
                                    connectedSubDetail = subDetail;
                                    connectedDistance = dist;
                                }
                            }
                        }

                        // The chosen end is removed from its sub-prefab and that sub-prefab is
                        // skipped afterwards, so each sub-prefab joins at most once. If every
                        // sub-prefab is already joined or has no open ends, this parent end stays
                        // unconnected.
                        if (connectedSubPrefab != null)
                        {
                            connectedSubPrefab.TunnelDetailsAvailableToSubPrefabs.Remove(connectedSubDetail);
                            subPrefabsConnected.Add(connectedSubPrefab);

                            int prefabCenterTileX = subAvailTunnelDetail.DeterminedEndTileLocX;
                            int prefabCenterTileY = subAvailTunnelDetail.DeterminedEndTileLocY;

                            int subPrefabCenterTileX = connectedSubDetail.DeterminedEndTileLocX;
                            int subPrefabCenterTileY = connectedSubDetail.DeterminedEndTileLocY;

                            // The grouping's TunnelDetail object is reused for every join and
                            // overwritten with the parent end's position and heading before each
                            // dig, so after this loop it holds the last join's values.
                            TunnelDetail leftoverDetail = parentPrefabData.SubPrefabGroupingDetails.TunnelDetail;
                            leftoverDetail.DeterminedEndTileLocX = subAvailTunnelDetail.DeterminedEndTileLocX;
                            leftoverDetail.DeterminedEndTileLocY = subAvailTunnelDetail.DeterminedEndTileLocY;
                            leftoverDetail.TunnelAngleDegrees = subAvailTunnelDetail.TunnelAngleDegrees;

                            TunnelGenerator.DigTunnel(worldGenDetails.TerrainTileIDs, new IntPoint(prefabCenterTileX, prefabCenterTileY), new IntPoint(subPrefabCenterTileX, subPrefabCenterTileY), mapWidth, mapHeight, leftoverDetail, connectedSubDetail, worldGenDetails);
                        }
                    }

                    // Each joined sub-prefab's remaining open ends get a tunnel toward a target
                    // computed from LeftoverTunnelDetail. That detail is likewise overwritten
                    // before each dig and is used as both start and end detail. Sub-prefabs that
                    // were not joined get no leftover tunnels.
                    foreach (PrefabPlacementData subPrefab in subPrefabsConnected)
                    {
                        foreach (TunnelDetail subDetail in subPrefab.TunnelDetailsAvailableToSubPrefabs)
                        {
                            int subPrefabCenterTileX = subDetail.DeterminedEndTileLocX;
                            int subPrefabCenterTileY = subDetail.DeterminedEndTileLocY;

                            TunnelDetail leftoverDetail = parentPrefabData.SubPrefabGroupingDetails.LeftoverTunnelDetail;
                            leftoverDetail.DeterminedEndTileLocX = subPrefabCenterTileX;
                            leftoverDetail.DeterminedEndTileLocY = subPrefabCenterTileY;
                            leftoverDetail.TunnelAngleDegrees = subDetail.TunnelAngleDegrees;
                            IntPoint endingPoint = TunnelGenerator.GetTargetTileLocation(new IntPoint(subPrefabCenterTileX, subPrefabCenterTileY), groupingDetail.LeftoverTunnelDetail, worldGenDetails, mapWidth, mapHeight);

                            TunnelGenerator.DigTunnel(worldGenDetails.TerrainTileIDs, new IntPoint(subPrefabCenterTileX, subPrefabCenterTileY), endingPoint, mapWidth, mapHeight, leftoverDetail, leftoverDetail, worldGenDetails);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks a non-empty tile for clearing when fewer than 4 of its 8 neighbors are non-empty.
        /// Columns wrap around the map edges while rows do not, so neighbors above the top or below
        /// the bottom count as empty; a tile on row 0 has at most 5 neighbors to count. Clears are
        /// collected during the scan and applied only at the end, so every count is taken against
        /// the grid as it stood before smoothing.
        /// </summary>
        private void Smooth(WorldGenDetails worldGenDetails, int mapWidth, int mapHeight)
        {
            List<IntPoint> holesToRemove = new List<IntPoint>();
            for (int passes = 0; passes < 3; passes++)
            {
                for (int x = 0; x < mapWidth; x++)
                {
                    for (int y = 0; y < mapHeight; y++)
                    {
                        if (worldGenDetails.TerrainTileIDs[y, x] != 0)
                        {
                            int surrounders = 0;
                            for (int i = x - 1; i <= x + 1; i++)
                            {
                                // Example: with a width of 200, column -1 wraps to 199 and column
                                // 200 wraps to 0.
                                int actI = i;
                                if (actI < 0)
                                {
                                    actI = mapWidth + i;
                                }
                                if (actI >= mapWidth)
                                {
                                    actI -= mapWidth;
                                }
                                for (int j = y - 1; j <= y + 1; j++)
                                {
                                    if (i != x || j != y)
                                    {
                                        if (j < mapHeight && j >= 0)
                                        {
                                            if (worldGenDetails.TerrainTileIDs[j, actI] != 0)
                                            {
                                                surrounders++;
                                            }
                                        }
                                    }
                                }
                            }
                            if (surrounders < 4)
                            {
                                holesToRemove.Add(new IntPoint(x, y));
                            }
                        }
                    }
                }
            }

            foreach (IntPoint p in holesToRemove)
            {
                worldGenDetails.TerrainTileIDs[p.Y, p.X] = 0;
            }
        }

        /// <summary>
        /// Rectangle.Intersect returns an empty rectangle when there is no overlap, so a width
        /// above zero means the two overlap, and rectangles that only share an edge do not count.
        /// Stored rectangles are checked in turn, returning at the first overlap.
        /// </summary>
        public static bool IsRectOccupied(Rectangle bounds, List<Rectangle> occupiedBounds)
        {
            foreach (Rectangle occupiedBound in occupiedBounds)
            {
                if (Rectangle.Intersect(bounds, occupiedBound).Width > 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Utility Functions
        public short GenerateBlockAt(int tileX, int tileY, WorldGenDetails worldGenDetails, bool ignoreCaves = false)
        {
            // Passes are asked from last to first, and the first result other than -1 wins, so
            // later passes take precedence over earlier ones. When every pass returns -1, the
            // default block is used. With ignoreCaves, passes whose tile ID is 0 are skipped.
            short p = worldGenDetails.DefaultBlockID;
            for (int i = worldGenDetails.WorldGenPasses.Count - 1; i >= 0; i--)
            {
                IWorldGenPass genPass = worldGenDetails.WorldGenPasses[i];
                if (genPass.GetTileID() == 0 && ignoreCaves)
                {
                    continue;
                }
                short r = genPass.ProcessTile(tileX, tileY);
                if (r != -1)
                {
                    p = r;
                    break;
                }
            }
            return p;
        }

        /// <summary>
        /// Returns 0 for empty terrain tiles. Otherwise the last overlay pass that returns
        /// something other than -1 decides, and its short result is cast to byte.
        /// </summary>
        public byte GenerateCoveringAt(int tileX, int tileY, WorldGenDetails worldGenDetails)
        {
            byte c = 0;
            for (int i = worldGenDetails.OverlayGenPasses.Count - 1; i >= 0; i--)
            {
                if (worldGenDetails.TerrainTileIDs[tileY, tileX] != 0)
                {
                    short p = worldGenDetails.OverlayGenPasses[i].ProcessTile(tileX, tileY);
                    if (p != -1)
                    {
                        c = (byte)p;
                        break;
                    }
                }
            }
            return c;
        }

    }
}
