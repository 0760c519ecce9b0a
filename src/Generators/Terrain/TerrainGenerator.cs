/*
 * Base class for map generators. It stores the map size, seed, generation type and a list of
 * rectangles already taken by prefabs, and offers virtual steps (tiles, height map, height
 * carving, background, surface, surface mask, ore) that subclasses override; most defaults return
 * empty arrays of the map size. All grids are indexed [row, column], that is [y, x]. Static
 * helpers then fill a built Map with items: DistributeDeposits places each requested deposit type
 * within a row range and sends limestone to a prefab-stamping routine, and DistributeFeces
 * scatters dung on exposed ground. Each placement loop samples random tiles, tests them, and gives
 * up after a fixed number of tries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LibNoise;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Deposits;
using SignsOfLife.Entities.Plants;
using SignsOfLife.Flora;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Generators.Terrain
{
    class TerrainGenerator
    {
        public static int SkipTilesLighting = 0;
        protected readonly int _mapHeight;
        protected readonly int _mapWidth;
        protected int _seed;
        protected MapGenType _worldGenType;
        /// <summary>
        /// Subclasses add the footprints of pasted prefabs here; the setter replaces the list
        /// reference itself.
        /// </summary>
        protected List<Rectangle> _occupiedPrefabRects = new List<Rectangle>();

        public TerrainGenerator(MapGenType worldGenType, int seed, int mapWidth, int mapHeight)
        {
            this._worldGenType = worldGenType;
            this._seed = seed;
            this._mapWidth = mapWidth;
            this._mapHeight = mapHeight;
        }

        public MapGenType WorldGenType
        {
            get { return _worldGenType; }
            set { _worldGenType = value; }
        }

        public List<Rectangle> OccupiedPrefabRects
        {
            get { return _occupiedPrefabRects; }
            set { _occupiedPrefabRects = value; }
        }

        public int MapWidth
        {
            get { return _mapWidth; }
        }

        public int MapHeight
        {
            get { return _mapHeight; }
        }

        /// <summary>
        /// Default returns an all-zero height-by-width grid; the seed argument is not read here.
        /// </summary>
        public virtual int[,] Generate(int seed)
        {
            int[,] tileArray = new int[_mapHeight, _mapWidth];

            return tileArray;
        }

        /// <summary>
        /// Zero heights make ProcessHeight clear nothing.
        /// </summary>
        public virtual int[] GenerateHeightMap(int seed)
        {
            int[] heightMap = new int[_mapWidth];
            return heightMap;
        }

        /// <summary>
        /// heightMap[col] counts the rows cleared to 0 from the top of each column; heightMap[3] =
        /// 10 clears rows 0 to 9 of column 3. A height above the map height throws
        /// IndexOutOfRangeException.
        /// </summary>
        public virtual void ProcessHeight(int[,] mapData, int[] heightMap)
        {
            for (int col = 0; col < _mapWidth; col++)
            {
                int freeTerrainHeight = heightMap[col];
                for (int row = 0; row < freeTerrainHeight; row++)
                {
                    mapData[row, col] = 0;
                }
            }
        }

        /// <summary>
        /// Fills the background only where the foreground is non-zero, using the same tile ID; zero
        /// cells stay default (air) tiles.
        /// </summary>
        public virtual Tile[,] GenerateBackground(int[,] tileArray)
        {
            // The background uses the same data array.
            Tile[,] background = new Tile[_mapHeight, _mapWidth];
            int backgroundTileID = 2;

            for (int row = 0; row < _mapHeight; row++)
            {
                for (int col = 0; col < _mapWidth; col++)
                {
                    if (tileArray[row, col] != 0)
                    {
                        backgroundTileID = tileArray[row, col];
                        background[row, col] = TileHandler.GetNewTileByID(backgroundTileID);
                    }
                }
            }
            return background;
        }

        /// <summary>
        /// Returns the same array instance it was given.
        /// </summary>
        public virtual int[,] GenerateMapSurface(int[,] foregroundTileData)
        {
            return foregroundTileData;
        }

        /// <summary>
        /// A mask with every cell false.
        /// </summary>
        public virtual bool[,] GenerateMapSurfaceMask()
        {
            bool[,] mask = new bool[_mapHeight, _mapWidth];

            return mask;
        }

        /// <summary>
        /// Blends four Perlin samples, each shifted by the map size, with bilinear weights
        /// (W-x)(H-y), x(H-y), xy and (W-x)y. These weights add up to W*H, so the division
        /// normalises the result, and opposite edges meet. At (0, 0) only the first term counts,
        /// giving perlin(0,0); at (W, 0) only the second term counts, giving perlin(W-W, 0), which
        /// is the same value. x and y are expected in [0, W] and [0, H].
        /// </summary>
        protected double TilingNoise(Perlin perlin, double x, double y)
        {
            double value = perlin.GetValue(x, y, 0) * (_mapWidth - x) * (_mapHeight - y) +
                           perlin.GetValue(x - _mapWidth, y, 0) * x * (_mapHeight - y) +
                           perlin.GetValue(x - _mapWidth, y - _mapHeight, 0) * x * y +
                           perlin.GetValue(x, y - _mapHeight, 0) * (_mapWidth - x) * y;
            value /= _mapWidth * _mapHeight;
            return value;
        }

        /// <summary>
        /// Default ore grid is all zero and ignores mapData.
        /// </summary>
        public virtual byte[,] GenerateOre(int[,] mapData)
        {
            var testArray = new byte[_mapHeight, _mapWidth];

            // Initialize to zero
            for (int col = 0; col < _mapWidth; col++)
            {
                for (int row = 0; row < _mapHeight; row++)
                    testArray[row, col] = 0;
            }
            return testArray;
        }

        /// <summary>
        /// Tries to place one limestone deposit per chunk, NumChunksWidth * NumChunksHeight in
        /// total. Each try samples a column in [1, cols-2] and a row in [50, rows-2], looking for a
        /// ledge. If one deposit uses more than 1000 tries, the outer break ends the whole routine,
        /// so no later deposits are placed.
        /// </summary>
        private static void GenerateLimestoneDeposits(Map map)
        {
            int numDeposits = map.NumChunksWidth*map.NumChunksHeight;
            for (int i = 0; i < numDeposits; i++)
            {
                // Selects a random tile that is exposed to the air, waits until it's found one
                bool foundPlace = false;
                int fail_safe = 0;
                int max_iterations = 1000;
                while (!foundPlace)
                {
                    int x = MathUtils.random.Next(1, map.GetNumCols() - 1);
                    int y = MathUtils.random.Next(50, map.GetNumRows() - 1); // Don't place them near the surface
                    Tile tileHorz = map.GetTileUnsafe(x, y);
                    if (!tileHorz.IsAir())
                    {
                        if (tileHorz.CoveringType == CoveringType.GRASS || (tileHorz.TileID >= 300 && tileHorz.TileID <= 310))
                            continue;

                        var deposit = InventoryItemHandler.GetNewItemByItemType(
                            InventoryItemType.DEPOSIT_LIMESTONE) as Deposit;

                        // Needs a flat two-wide ledge: (x, y) and (x+1, y) solid, and the two
                        // tiles above each of them air.
                        if (map.GetTileUnsafe(x, y - 1).IsAir() && map.GetTileUnsafe(x, y - 2).IsAir() &&
                            !map.GetTileUnsafe(x + 1, y).IsAir() && map.GetTileUnsafe(x + 1, y - 1).IsAir() &&
                            map.GetTileUnsafe(x + 1, y - 2).IsAir())
                        {
                            /*
                             * #|
                             * #|
                             * #|
                            */
                            // This means right facing. (at least in 3x3 region)
                            // Check for not too close to other deposits.
                            bool farFromOtherDeposits = true;
                            // Spacing is checked only against deposits in the chunk holding (x,
                            // y), within 64 px of the pixel point (x*32+32, y*32-32); for tile
                            // (10, 60) that point is (352, 1888).
                            foreach (InventoryItem curItem in map.GetChunkAtTile(x, y).NearbyItems)
                            {
                                if (curItem is Deposit)
                                {
                                    var depositPoint = new Vector2(x*32 + 32, y * 32 - 32);
                                    if (GeomUtils.isWithin(curItem.CurGlobalCenter.X, curItem.CurGlobalCenter.Y, depositPoint.X,
                                        depositPoint.Y, 32*2))
                                        farFromOtherDeposits = false;
                                }
                            }


                            if (farFromOtherDeposits)
                            {
                                // One prefab is picked at random from Config.LimestonePrefabs for
                                // each placement.
                                TilePrefab depositTilePrefab = Config.LimestonePrefabs[
                                    MathUtils.random.Next(Config.LimestonePrefabs.Count)];
                                Tile[,] tiles = depositTilePrefab.GetForegroundTiles();
                                int prefabWidth = depositTilePrefab.GetWidth();
                                int prefabHeight = depositTilePrefab.GetHeight();

                                // Calculate leftmost column that isn't empty space.
                                int left = 0;
                                // Finds the first non-air column in the prefab's top row; if that
                                // whole row is air, left stays 0.
                                for (int j = 0; j < prefabWidth; j++)
                                    if (!tiles[0, j].IsAir())
                                    {
                                        left = j;
                                        break;
                                    }

                                // Aligns the prefab so its first solid top tile lands on x; with
                                // left = 2 and x = 40, stamping starts at column 38.
                                int prefabStartX = x - left; // num tiles from left to first tile.
                                int prefabStartY = y;

                                // Prefab rows extend downward from the ledge row y.
                                for (int j = 0; j < prefabHeight; j++)
                                    for (int k = 0; k < prefabWidth; k++)
                                    {
                                        Tile mapTile = map.GetTileUnsafe(prefabStartX + k, prefabStartY + j);

                                        // Only replace existing tiles, and don't overwrite other deposits
                                        if (mapTile.IsAir() ||
                                            (mapTile.TileID >= 300 && mapTile.TileID <= 310)) continue;

                                        Tile tile = tiles[j, k];

                                        // Prefab cells that are air or have tile ID 1001 leave the
                                        // map tile as it is.
                                        if (!tile.IsAir() && tile.TileID != 1001)
                                            map.SetTile(prefabStartX + k, prefabStartY + j,
                                                TileHandler.GetNewTileByID(tile.TileID),
                                                true);
                                    }

                                // The deposit item sits at pixel (x*32, (y-2)*32), two tiles above
                                // the ledge row, in the 32-pixel tile grid used throughout.
                                deposit.X = x*32;
                                deposit.Y = (y - 2)*32;
                                map.ForceAddItem(deposit);
                                foundPlace = true;
                            }
                        }
                    }

                    fail_safe++;
                    if (fail_safe > max_iterations)
                        break;
                }
                // Leaving here ends the routine, not just the current deposit.
                if (fail_safe > max_iterations)
                    break;
            }
        }

        /// <summary>
        /// Places map._chunks.Length / 20 items, using integer division, so a map with fewer than
        /// 20 chunks gets none. Each item gets at most 9,999 position samples, because curFail is
        /// increased before the check against 10000. An item that finds no spot is dropped without
        /// ending the loop.
        /// </summary>
        public static void DistributeFeces(Map map)
        {
            /* This algorithm is simple to prevent heavy calculation on generation */
            int numItems = map._chunks.Length/20;
            for (int i = 0; i < numItems; i++)
            {
                bool occupiedSpotFound = false;
                InventoryItem curItem = null;
                // Next(5) gives 0 to 4: 0 is TURD, 1 is FECES, and 2 to 4 are ANT_DUNG, so ant
                // dung has a 3-in-5 chance.
                int randomItem = MathUtils.random.Next(5);
                switch (randomItem)
                {
                    case 0:
                        curItem =
                            InventoryItemHandler.GetNewItemByItemType(InventoryItemType.TURD);
                        break;
                    case 1:
                        curItem =
                            InventoryItemHandler.GetNewItemByItemType(InventoryItemType.FECES);
                        break;
                    case 2:
                        curItem =
                            InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ANT_DUNG);
                        break;
                    case 3:
                        curItem =
                            InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ANT_DUNG);
                        break;
                    case 4:
                        curItem =
                            InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ANT_DUNG);
                        break;
                }
                int FAIL_SAFE = 10000;
                int curFail = 0;
                while (!occupiedSpotFound)
                {
                    curFail++;
                    if (curFail >= FAIL_SAFE) break;

                    int x = MathUtils.random.Next(map.GetNumCols());
                    int y = MathUtils.random.Next(map.GetNumRows());
                    int yPrev = y - 1;

                    Tile tile = map.GetTileUnsafe(x, y);
                    // Row 0 has no tile above it, so SpaceGame.DummyTile is tested in its place.
                    Tile tilePrev = SpaceGame.DummyTile;
                    if (yPrev >= 0)
                        tilePrev = map.GetTileUnsafe(x, yPrev);

                    // Make sure we have a tile.
                    if (tile.IsAir() || tile.IsSlope || !tilePrev.IsAir()) continue;

                    // The item is centred horizontally on the tile, with its bottom on the tile's
                    // top edge. For tile (5, 40) and a 20x10 item, the top-left is (160+16-10,
                    // 1280-10) = (166, 1270).
                    Vector2 topLeft = new Vector2(x*32 + 16 - curItem.Width/2,
                        y*32 - curItem.Height);
                    var center = new Vector2(topLeft.X + curItem.Width/2, topLeft.Y + curItem.Height/2);

                    // Check if item is going to spawn in other items
                    List<Chunk> surroundingChunks = map.GetChunkAndSurroundingChunks(center);
                    var intersectsPreviousEntity = false;
                    foreach (Chunk curChunk in surroundingChunks)
                        foreach (InventoryItem invItem in curChunk.InventoryItems)
                        {
                            if (GeomUtils.isWithin(invItem.GetGlobalCenter(), center, 4*32))
                            {
                                intersectsPreviousEntity = true;
                            }
                            if (intersectsPreviousEntity)
                                break;
                        }
                    if (!intersectsPreviousEntity)
                    {
                        occupiedSpotFound = true;
                        curItem.Pos = topLeft;
                        map.ForceAddItem(curItem);
                    }
                }
            }
        }

        #region Deposit/Item Distributions

        /// <summary>
        /// depositTypes and depositDepths are matched by index. Limestone goes to
        /// GenerateLimestoneDeposits, which ignores the row range. Every other type gets
        /// NumChunksWidth * 6 deposits, divided by 8 for the grey stone variants and multiplied by
        /// 1.3 for saltpeter. With 20 chunks across, that is 120, 15 and 156.
        /// </summary>
        public static void DistributeDeposits(Map map, List<InventoryItemType> depositTypes,
            List<Vector2> depositDepths)
        {
            int numDepositTypes = depositTypes.Count;
            for (int i = 0; i < numDepositTypes; i++)
            {
                int numDepositsPlaced = 0;
                InventoryItemType depositType = depositTypes[i];
                Vector2 depositDepthRange = depositDepths[i]; // Stored as depths in blocks from surface.

                switch (depositType)
                {
                    case InventoryItemType.DEPOSIT_LIMESTONE:
                    {
                        GenerateLimestoneDeposits(map);
                        break;
                    }
                    default:
                    {
                        int numDeposits = map.NumChunksWidth*6;

                        switch (depositType)
                        {
                            case InventoryItemType.DEPOSIT_GREY_STONE:
                            case InventoryItemType.DEPOSIT_GREY_STONE_2:
                            case InventoryItemType.DEPOSIT_GREY_STONE_3:
                            case InventoryItemType.DEPOSIT_GREY_STONE_4:
                            case InventoryItemType.DEPOSIT_GREY_STONE_5:
                                numDeposits /= 8;
                                break;
                            default:
                                break;
                        }

                        if (depositType == InventoryItemType.DEPOSIT_SALTPETER)
                        {
                            // The cast truncates, so 120 * 1.3 gives 156.
                            numDeposits = (int) (numDeposits*1.3f);
                        }

                        for (int j = 0; j < numDeposits; j++)
                        {
                            // Selects a random patch of with the block type
                            bool foundPlace = false;
                            int fail_safe = 0;
                            const int max_iterations = 30000;
                            // A single Deposit instance is created per deposit and reused across
                            // all its tries.
                            Deposit newAddition =
                                InventoryItemHandler.GetNewItemByItemType(depositType) as Deposit;
                            while (!foundPlace)
                            {
                                int x = MathUtils.random.Next(1, map.GetNumCols() - 1);
                                // X is the inclusive and Y the exclusive bound passed to
                                // Random.Next, so the row is drawn from [X, Y).
                                int y = MathUtils.random.Next((int) depositDepthRange.X, (int) depositDepthRange.Y);

                                bool possibleSpot = true;
                                // All three tiles from x-1 to x+1 at row y must be solid and not
                                // slopes; when _blockItemID is not -1, each must also have that
                                // tile ID.
                                for (int k = x - 1; k <= x + 1; k++)
                                {
                                    // Check if bottom is underground.
                                    Tile horz1 = map.GetTileUnsafe(k, y);
                                    if (horz1.IsAir() || horz1.IsSlope ||
                                        (newAddition._blockItemID != -1 && horz1.TileID != newAddition._blockItemID))
                                    {
                                        possibleSpot = false;
                                        break;
                                    }
                                }

                                if (possibleSpot)
                                {
                                    // Check if entire overworld region 3x3, 3 deep is clear.
                                    bool aboveSurfaceOK = true;
                                    // The 3x3 block over rows y-3 to y-1 must be air. Math.Max
                                    // clamps negative rows to 0, so for y = 1 row 0 is tested
                                    // three times.
                                    for (int k = x - 1; k <= x + 1; k++)
                                    {
                                        for (int l = y - 3; l < y; l++)
                                        {
                                            // This makes sure it goes to a minimum of 0.
                                            int tileRow = Math.Max(l, 0);
                                            if (!map.GetTileUnsafe(k, tileRow).IsAir())
                                            {
                                                aboveSurfaceOK = false;
                                                break;
                                            }
                                        }
                                        if (!aboveSurfaceOK)
                                            break;
                                    }
                                    if (aboveSurfaceOK)
                                    {
                                        // Below does topleft by getting center and subtracting width and height.
                                        var centerPoint = new Vector2(x*32+16 - newAddition.Width/2,
                                            y*32 - newAddition.Height);

                                        List<Chunk> chunks = map.GetChunkAndSurroundingChunks(
                                            new Vector2(x*32 + 16, y*32 + 16));
                                        // Per-chunk test run by Parallel.ForEach with a
                                        // thread-local count starting at 0. It returns 1 when a
                                        // deposit, a tree trunk base or a bush base lies within
                                        // 256 px, and calls Break. The ShouldExitCurrentIteration
                                        // checks end an iteration early once a break is pending.
                                        // The chunk that found a blocker already returned 1, so
                                        // the final total is still non-zero.
                                        Func<Chunk, ParallelLoopState, int, int> funcBody = (chunk, State, value) =>
                                        {
                                            if (State.ShouldExitCurrentIteration) return value;

                                            foreach (InventoryItem item in chunk.InventoryItems)
                                            {
                                                if (item is Deposit)
                                                {
                                                    if (GeomUtils.isWithin(item.CurGlobalCenter.X,
                                                        item.CurGlobalCenter.Y, centerPoint.X, centerPoint.Y, 8*32))
                                                    {
                                                        State.Break();
                                                        return 1;
                                                    }
                                                }
                                            }

                                            if (State.ShouldExitCurrentIteration) return value;

                                            foreach (NewTree tree in chunk.NewTrees)
                                                if (GeomUtils.isWithin(tree._trunkBase.Center.X,
                                                    tree._trunkBase.Center.Y,
                                                    centerPoint.X, centerPoint.Y, 8*32))
                                                {
                                                    State.Break();
                                                    return 1;
                                                }

                                            if (State.ShouldExitCurrentIteration) return value;
                                            foreach (Bush bush in chunk.Bushes)
                                            {
                                                if (GeomUtils.isWithin(bush.BaseCenter.X, bush.BaseCenter.Y,
                                                    centerPoint.X, centerPoint.Y, 8*32))
                                                {
                                                    State.Break();
                                                    return 1;
                                                }
                                            }

                                            if (State.ShouldExitCurrentIteration) return 1;
                                            return value;
                                        };

                                        // Counts number of blockers.
                                        int blockers = 0;
                                        // The localFinally delegate can run on several threads at
                                        // once, so the per-thread counts are summed with
                                        // Interlocked.Add.
                                        Action<int> aggregator = value => Interlocked.Add(ref blockers, value);
                                        Parallel.ForEach(chunks, () => 0, funcBody, aggregator);
                                        // A spot is taken only when no chunk reported a blocker; X
                                        // and Y use the same tile-centred, bottom-on-ground
                                        // placement as centerPoint.
                                        if (blockers == 0)
                                        {
                                            // Set this spot
                                            foundPlace = true;
                                            newAddition.X = x*32 + 16 - newAddition.Width/2;
                                            newAddition.Y = y*32 - newAddition.Height;

                                            map.ForceAddItem(newAddition);
                                            numDepositsPlaced++;
                                        }
                                    }
                                }

                                fail_safe++;
                                if (fail_safe > max_iterations)
                                    break;
                            }
                            if (fail_safe > max_iterations)
                                break;
                        }
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
