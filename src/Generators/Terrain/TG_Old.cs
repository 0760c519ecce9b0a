/*
 * Base terrain generator. It holds the seed, the map size and type, a list of rectangles already
 * taken by prefabs, and virtual steps that subclasses override to build tile arrays. The defaults
 * give plain results: Generate and GenerateHeightMap return zero-filled arrays, ProcessHeight
 * zeroes cells above each column's height, and GenerateBackground turns non-zero IDs into Tile
 * objects through TileHandler. All arrays are indexed [row, column], that is [y, x]. Once terrain
 * exists as a Map, the deposit routines place items by random sampling, rejecting spots by tile
 * shape, by occupied prefab rectangles and by distance to items on nearby chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using System.Collections.Concurrent;

namespace SignsOfLife.Generators.Terrain
{
    class TG_Old
    {

        protected int _seed;
        private readonly int _mapWidth, _mapHeight;
        private MapGenType _worldGenType;

        //Prefabs
        protected List<Rectangle> _occupiedPrefabRects = new List<Rectangle>();

        #region Properties

        public MapGenType WorldGenType { get { return _worldGenType; } set { _worldGenType = value; } }

        /// <summary>
        /// The deposit routines test rectangles in tile units against this list.
        /// IsPointPrefabOccupied divides its point by 32 before testing.
        /// </summary>
        public List<Rectangle> OccupiedPrefabRects { get { return _occupiedPrefabRects; } set { _occupiedPrefabRects = value; } }

        public int MapWidth { get { return _mapWidth; } }

        public int MapHeight { get { return _mapHeight; } }
        #endregion
        
        public TG_Old(MapGenType worldGenType, int seed, int mapWidth, int mapHeight)
        {
            _worldGenType = worldGenType;
            _seed = seed;
            _mapWidth = mapWidth;
            _mapHeight = mapHeight;
        }

        public virtual void Initialize()
        {

        }

        /// <summary>
        /// Returns 0 for every item type and tile unless a subclass overrides it.
        /// </summary>
        public virtual double GetOverlayPercent(InventoryItemType itemType, int tileX, int tileY, int blockID = -1)
        {
            return 0;
        }

        /// <summary>
        ///     Returns whether the Rectangle(in GlobalSpace) intersects with any of the World's occupied prefab spaces
        /// </summary>
        public bool IsRectPrefabOccupied(Rectangle rectToCheck)
        {
            foreach (Rectangle prefabRect in _occupiedPrefabRects)
            {
                prefabRect.Inflate(12, 12); //assume 12 pixels the minimum HP/Mining phase distance
                // Returns on the first intersecting rectangle. An empty list gives false.
                if (prefabRect.Intersects(rectToCheck))
                    return true;
            }
            return false;
        }

        /// <summary>
        ///     Returns whether the point(in GlobalSpace) is inside the rect of 1 of the World's occupied prefab spaces
        /// </summary>
        public bool IsPointPrefabOccupied(Vector2 pointToCheck)
        {
            foreach (Rectangle prefabRect in _occupiedPrefabRects)
            {
                // The point is divided by 32 before the bounds test, so a global pixel position is
                // compared against the rectangles in units of 32 pixels.
                if ((pointToCheck / 32f).IsWithinBounds(prefabRect))
                {
                    return true;
                }
            }
            return false;
        }

        public static int GetSkipTilesLighting(MapGenType mapGenType)
        {
            // NEW_EARTH and any type not listed give 100. STARTING_ASTEROID gives 300.
            switch (mapGenType)
            {
                case MapGenType.NEW_EARTH:
                    return 100;
                case MapGenType.STARTING_ASTEROID:
                    return 300;
            }
            return 100;
        }

        public virtual short[,] Generate(int seed)
        {
            // The array is sized [height, width] and every cell starts at 0.
            short[,] mapData = new short[_mapHeight, _mapWidth];

            return mapData;
        }

        public virtual int[] GenerateHeightMap(int seed)
        {
            int[] heightMap = new int[_mapWidth];

            return heightMap;
        }

        public virtual void ProcessHeight(short[,] mapData, int[] heightMap)
        {
            //Generate Air to cutoff world
            for (int i = 0; i < _mapWidth; i++)
            {
                int height = heightMap[i];
                // Rows 0 to height-1 of column i are set to 0. For example, heightMap[i] = 3
                // clears rows 0, 1 and 2 and leaves row 3 and below untouched. A height of 0 or
                // less clears nothing.
                for (int j = 0; j < height; j++)
                {
                    mapData[j, i] = 0;
                }
            }
        }

        public virtual Tile[,] GenerateBackground(short[,] tileArray)
        {
            Tile[,] map = new Tile[_mapHeight, _mapWidth];

            int id = 2;
            for (int row = 0; row < _mapHeight; row++)
            {
                for (int col = 0; col < _mapWidth; col++)
                {
                    // Cells holding 0 stay null in the result, so only non-zero IDs become tiles.
                    if (tileArray[row, col] != 0)
                    {
                        id = tileArray[row, col];
                        map[row, col] = TileHandler.GetNewTileByID(id);
                    }
                }
            }

            return map;
        }

        public virtual int[,] GenerateMapSurface(int[,] foregroundTileData)
        {
            // Returns the same array instance, unchanged.
            return foregroundTileData;
        }

        public virtual bool[,] GenerateMapSurfaceMask()
        {
            bool[,] mask = new bool[_mapHeight, _mapWidth];

            return mask;
        }

        protected double TilingNoise(Perlin perlin, double x, double y)
        {
            // Blends four samples taken at the point shifted by zero or minus one map width and
            // height. Each sample is weighted by the point's distance from the opposite edges. The
            // weights sum to width*height, hence the division. At x = 0 the terms left are
            // perlin(0, y) and perlin(0, y-H), weighted W(H-y) and Wy. At x = W the shifted terms
            // give the same two samples with the same weights, so opposite edges match and the
            // noise tiles in both directions.
            double value =
                perlin.GetValue(x, y, 0) * ((_mapWidth - x) * (_mapHeight - y)) +
                perlin.GetValue(x - _mapWidth, y, 0) * ((x) * (_mapHeight - y)) +
                perlin.GetValue(x - _mapWidth, y - _mapHeight, 0) * ((x) * (y)) +
                perlin.GetValue(x, y - _mapHeight, 0) * ((_mapWidth - x) * (y));

            value /= _mapWidth * _mapHeight;

            return value;
        }
        
        public virtual byte[,] GenerateOre(short[,] mapData, int startingY = 0)
        {
            byte[,] oreMap = new byte[_mapHeight, _mapWidth];

            //Initial the Ore Map to be all Empty
            for (int col = 0; col < _mapWidth; col++)
            {
                // Only rows from startingY down are set to OreType.NONE. Rows above startingY keep
                // the array default of 0, and mapData is never read.
                for (int row = startingY; row < _mapHeight; row++)
                {
                    oreMap[row, col] = (byte)OreType.NONE;
                }
            }

            return oreMap;
        }

        #region Artifacts

        protected bool IsRectOccupied(Rectangle rectangle)
        {
            foreach (Rectangle prefabRect in OccupiedPrefabRects)
            {
                // Only an overlap with positive area counts, so rectangles that merely share an
                // edge are not occupied. An empty list gives false.
                Rectangle intersection = Rectangle.Intersect(rectangle, prefabRect);
                if (intersection.Width > 0 && intersection.Height > 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Deposits

        /// <summary>
        /// Tries to place one limestone deposit per chunk of the whole map, where the chunk count
        /// is width times height in chunks. Each deposit is placed by random sampling. Tile IDs 300
        /// to 310 are excluded both as a starting tile and as a tile to overwrite. The chosen
        /// prefab's tiles replace solid ground at the spot, and the deposit item sits on the
        /// surface above it.
        /// </summary>
        private void GenerateLimestoneDeposits(Map map)
        {
            int totalChunks = map.NumChunksWidth * map.NumChunksHeight;
            for (int chunkIndex = 0; chunkIndex < totalChunks; chunkIndex++)
            {
                bool result = false;
                int count = 0;
                int maxcount = 1000;
                while (result == false)
                {
                    // X stays in 1 to columns-2, so column X+1 always exists. Y starts at row 50
                    // and stays at least one row above the bottom.
                    int randomStartingX = MathUtils.random.Next(1, map.GetNumCols() - 1);
                    int randomStartingY = MathUtils.random.Next(50, map.GetNumRows() - 1);
                    Tile tileToCheck = map.GetTileUnsafe(randomStartingX, randomStartingY);

                    if (!tileToCheck.IsAir())
                    {
                        if (tileToCheck.CoveringType == CoveringType.GRASS
                            || (tileToCheck.TileID >= 300 && tileToCheck.TileID <= 310))
                            continue;

                        var prefab = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.DEPOSIT_LIMESTONE) as Deposit;

                        //Tile Checking

                        Tile leftTile = map.GetTileUnsafe(randomStartingX, randomStartingY - 1);
                        Tile leftTile2Up = map.GetTileUnsafe(randomStartingX, randomStartingY - 2);
                        Tile underTile = map.GetTileUnsafe(randomStartingX + 1, randomStartingY);
                        Tile rightUp = map.GetTileUnsafe(randomStartingX + 1, randomStartingY - 1);
                        Tile rightTile2Up = map.GetTileUnsafe(randomStartingX + 1, randomStartingY - 2);
                        // The spot needs air in the two rows above column X and above column X+1,
                        // plus a solid tile at X+1 on the same row. That is a surface at least two
                        // tiles wide with two tiles of headroom.
                        bool spawnItemHere = leftTile.IsAir() && leftTile2Up.IsAir() && !underTile.IsAir() && rightUp.IsAir() && rightTile2Up.IsAir();

                        //Check item distance from nearby items. Must be X distance away from any other deposits
                        if (spawnItemHere)
                        {
                            // Only items in this chunk's NearbyItems are checked. Any Deposit
                            // whose centre lies within two tiles of the point (X*32 + 32, Y*32 -
                            // 32) rejects the spot.
                            foreach (InventoryItem item in map.GetChunkAtTile(randomStartingX, randomStartingY).NearbyItems)
                            {
                                if (item is Deposit)
                                {
                                    Vector2 testLocation = new Vector2(randomStartingX * 32 + 32, randomStartingY * 32 - 32);
                                    if (GeomUtils.isWithin(item.CurGlobalCenter.X, item.CurGlobalCenter.Y, testLocation.X, testLocation.Y, EnumUtils.TILE_SIZE * 2))
                                    {
                                        spawnItemHere = false;
                                    }
                                }
                            }
                        }

                        if (spawnItemHere)
                        {
                            TilePrefab prefabToput = Config.LimestonePrefabs[MathUtils.random.Next(Config.LimestonePrefabs.Count)];
                            Tile[,] tiles = prefabToput.GetForegroundTiles();
                            int tileWidth = prefabToput.GetWidth();
                            int tileHeight = prefabToput.GetHeight();

                            var leftMostAirCut = 0;

                            // Finds the first non-air column in the prefab's top row, so that
                            // column lands on X. If the whole top row is air, the offset stays 0.
                            for (int top = 0; top < tileWidth; top++)
                            {
                                if (!tiles[0, top].IsAir())
                                {
                                    leftMostAirCut = top;
                                    break;
                                }
                            }
                            int x = randomStartingX - leftMostAirCut;
                            int y = randomStartingY;

                            // Adds a three-tile margin on every side before testing against the
                            // occupied prefab rectangles, in tile units.
                            Rectangle prefabRect = new Rectangle(x - 3, y - 3, tileWidth + 6, tileHeight + 6);
                            if (IsRectOccupied(prefabRect))
                            {
                                continue;
                            }

                            for (int i = 0; i < tileHeight; i++)
                            {
                                for (int j = 0; j < tileWidth; j++)
                                {
                                    Tile tileAtLoc = map.GetTileUnsafe(x + j, y + i);
                                    // Prefab tiles replace only existing solid tiles outside the
                                    // 300 to 310 range. Air cells in the prefab and cells with ID
                                    // 1001 are skipped, so the map keeps what was already there.
                                    if (!tileAtLoc.IsAir() && (tileAtLoc.TileID < 300 || tileAtLoc.TileID > 310))
                                    {

                                        Tile blockToPlace = tiles[i, j];
                                        if (!blockToPlace.IsAir() && blockToPlace.TileID != 1001)
                                        {
                                            map.SetTile(x + j, y + i, TileHandler.GetNewTileByID(blockToPlace.TileID), true);
                                        }
                                    }
                                }
                            }

                            // The item's left edge is at column X and its top at row Y-2, inside
                            // the two air rows checked above.
                            prefab.X = randomStartingX * EnumUtils.TILE_SIZE;
                            prefab.Y = (randomStartingY - 2) * EnumUtils.TILE_SIZE;
                            map.ForceAddItem(prefab);
                            result = true;
                        }
                    }

                    count++;
                    // Once more than 1000 counted tries fail for one chunk, the break below also
                    // ends the loop over all remaining chunks.
                    if (count > maxcount)
                    {
                        break;
                    }
                }

                if (count > maxcount)
                {
                    break;
                }
            }
        }

        public static void DistributeFeces(Map map)
        {
            // One item per 20 chunks, by integer division: 100 chunks give 5, and fewer than 20
            // give none.
            int numberOfDeposits = map._chunks.Length / 20;

            for (int i = 0; i < numberOfDeposits; i++)
            {
                bool result = false;
                InventoryItem item = null;
                // Five equally likely cases: TURD and FECES come up one in five each, ANT_DUNG
                // three in five.
                switch (MathUtils.random.Next(5))
                {
                    case 0:
                        item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.TURD);
                        break;
                    case 1:
                        item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.FECES);
                        break;
                    case 2:
                        item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ANT_DUNG);
                        break;
                    case 3:
                        item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ANT_DUNG);
                        break;
                    case 4:
                        item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ANT_DUNG);
                        break;
                }

                // count is decremented before the check, so each item gets 9,999 tries. If all of
                // them fail, the item is not added.
                int count = 10000;
                while (result == false)
                {
                    count--;
                    if (count <= 0)
                    {
                        break;
                    }
                    int tileX = MathUtils.random.Next(map.GetNumCols());
                    int tileY = MathUtils.random.Next(map.GetNumRows());
                    int tileYOffset = tileY - 1;

                    Tile tileToCheck = map.GetTileUnsafe(tileX, tileY);
                    Tile tileOffset = SpaceGame.DummyTile;
                    // For row 0 the tile above is taken as SpaceGame.DummyTile instead of being
                    // read from the map.
                    if (tileYOffset >= 0)
                    {
                        tileOffset = map.GetTileUnsafe(tileX, tileYOffset);
                    }

                    // A spot needs a solid, non-slope tile with air directly above it.
                    if (tileToCheck.IsAir() || tileToCheck.IsSlope || !tileOffset.IsAir())
                    {
                        continue;
                    }

                    // The item is centred on the tile horizontally, with its bottom edge on the
                    // tile's top edge.
                    Vector2 testLocation = new Vector2(tileX * EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE / 2 - item.Width / 2, tileY * EnumUtils.TILE_SIZE - item.Height);
                    Vector2 testCenter = new Vector2(testLocation.X + item.Width / 2, testLocation.Y + item.Height / 2);

                    List<Chunk> nearbyChunks = map.GetChunkAndSurroundingChunks(testCenter);
                    bool pass = false;
                    // pass becomes true when a blocker is found. Any inventory item in the spot's
                    // chunk or its surrounding chunks whose centre is within 128 pixels of the
                    // item's centre rejects the spot.
                    foreach (Chunk chunk in nearbyChunks)
                    {
                        foreach (InventoryItem chunkItem in chunk.InventoryItems)
                        {
                            if (GeomUtils.isWithin(chunkItem.GetGlobalCenter(), testCenter, 128))
                            {
                                pass = true;
                                break;
                            }
                        }
                        if (pass)
                        {
                            break;
                        }
                    }

                    if (!pass)
                    {
                        result = true;
                        item.Pos = testLocation;
                        map.ForceAddItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// depositTypes and depositDepths are read in pairs by index. Each depth gives the row
        /// range for the deposit's base row, with X inclusive and Y exclusive. Limestone is handed
        /// to terrainGenerator's own GenerateLimestoneDeposits instead.
        /// </summary>
        public void DistributeDeposits(Map map, List<InventoryItemType> depositTypes, List<Vector2> depositDepths, TG_Old terrainGenerator)
        {
            int numberOfDepositTypes = depositTypes.Count;
            for (int j = 0; j < numberOfDepositTypes; j++)
            {
                int placedCount = 0;
                InventoryItemType itemType = depositTypes[j];
                Vector2 itemDepth = depositDepths[j];
                if (itemType == InventoryItemType.DEPOSIT_LIMESTONE)
                {
                    terrainGenerator.GenerateLimestoneDeposits(map);
                    continue;
                }
                // Six deposits per chunk of map width. With 16 chunks that is 96; grey stone
                // variants get 96 / 8 = 12, and saltpeter gets 1.3 times as many, truncated to
                // 124.
                int numberOfDepositsToGenerate = map.NumChunksWidth * 6;

                if (itemType == InventoryItemType.DEPOSIT_GREY_STONE ||
                    itemType == InventoryItemType.DEPOSIT_GREY_STONE_2 ||
                    itemType == InventoryItemType.DEPOSIT_GREY_STONE_3 ||
                    itemType == InventoryItemType.DEPOSIT_GREY_STONE_4 ||
                    itemType == InventoryItemType.DEPOSIT_GREY_STONE_5)
                {
                    numberOfDepositsToGenerate /= 8;
                }

                if (itemType == InventoryItemType.DEPOSIT_SALTPETER)
                {
                    numberOfDepositsToGenerate = (int)(numberOfDepositsToGenerate * 1.3f);
                }

                for (int i = 0; i < numberOfDepositsToGenerate; i++)
                {
                    bool result = false;
                    int maxCount = 30000;
                    int count = 0;
                    // One Deposit instance is created per target and reused across all its tries.
                    // Its width and height set the placement position.
                    Deposit newDeposit = InventoryItemHandler.GetNewItemByItemType(itemType) as Deposit;
                    while (result == false && count <= maxCount)
                    {
                        int centerTileX = MathUtils.random.Next(1, map.GetNumCols() - 1);
                        int centerTileY = MathUtils.random.Next((int)itemDepth.X, (int)itemDepth.Y);
                        bool cancelPlacement = true;
                        // cancelPlacement stays true only if all three tiles on row Y, in columns
                        // X-1 to X+1, are solid and non-slope. When _blockItemID is not -1, they
                        // must also have that block ID. True here means the spot passed.
                        for (int x = centerTileX - 1; x <= centerTileX + 1; x++)
                        {
                            Tile tileCheckBelowIfValid = map.GetTileUnsafe(x, centerTileY);
                            if (tileCheckBelowIfValid.IsAir() || tileCheckBelowIfValid.IsSlope ||
                                (newDeposit._blockItemID != -1 && tileCheckBelowIfValid.TileID != newDeposit._blockItemID))
                            {
                                cancelPlacement = false;
                                break;
                            }
                        }
                        if (cancelPlacement)
                        {
                            bool tileCheck = true;
                            for (int x = centerTileX - 1; x <= centerTileX + 1; x++)
                            {
                                // The three rows above those columns must all be air.
                                for (int y = centerTileY - 3; y < centerTileY; y++)
                                {
                                    int testingYPos = Math.Max(y, 0); //Incase deposit is placed next to surface(e.g spawns past world surface)
                                    Tile tileCheckForAirIfValid = map.GetTileUnsafe(x, testingYPos);
                                    if (!tileCheckForAirIfValid.IsAir())
                                    {
                                        tileCheck = false;
                                        break;
                                    }
                                }
                                if (!tileCheck)
                                {
                                    break;
                                }
                            }

                            if (tileCheck)
                            {
                                // testLocation is the deposit's top-left corner in pixels. It is
                                // centred on column X (X*32 + 16 minus half the width), with its
                                // bottom on row Y's top edge.
                                Vector2 testLocation = new Vector2(centerTileX * 32 + 16 - newDeposit.Width / 2, centerTileY * 32 - newDeposit.Height);
                                // A 4 by 4 tile rectangle starting two tiles up and two tiles left
                                // of the spot is tested against the occupied prefab rectangles.
                                Rectangle depositRect = new Rectangle(centerTileX - 2, centerTileY - 2, 4, 4);
                                if (!IsRectOccupied(depositRect))
                                {
                                    //Check item distance from nearby chunks. Must be X distance away from any other deposits
                                    List<Chunk> coreChunks = map.GetChunkAndSurroundingChunks(new Vector2(centerTileX * 32 + 16, centerTileY * 32 + 16));
                                    int blockers = 0;

                                    // Each chunk returns 1 if any deposit, tree or bush lies
                                    // within 8 tiles of testLocation, and otherwise passes on its
                                    // thread's running value. The finaliser sums these into
                                    // blockers, and any non-zero sum rejects the spot. Once Break
                                    // is seen, a chunk that stops early passes on that value and
                                    // one that finishes its scan reports 1.
                                    Func<Chunk, ParallelLoopState, int, int> futureReturn = delegate (Chunk chunk, ParallelLoopState State, int value)
                                    {
                                        if (State.ShouldExitCurrentIteration)
                                            return value;

                                        foreach (InventoryItem item in chunk.InventoryItems)
                                        {
                                            if (item is Deposit && GeomUtils.isWithin(item.CurGlobalCenter.X, item.CurGlobalCenter.Y, testLocation.X, testLocation.Y, EnumUtils.TILE_SIZE * 8))
                                            {
                                                State.Break();
                                                return 1;
                                            }
                                        }
                                        if (State.ShouldExitCurrentIteration)
                                            return value;

                                        foreach (NewTree tree in chunk.NewTrees)
                                        {
                                            if (GeomUtils.isWithin(tree._trunkBase.Center.X, tree._trunkBase.Center.Y, testLocation.X, testLocation.Y, EnumUtils.TILE_SIZE * 8))
                                            {
                                                State.Break();
                                                return 1;
                                            }
                                        }
                                        if (State.ShouldExitCurrentIteration)
                                            return value;

                                        foreach (Bush bush in chunk.Bushes)
                                        {
                                            if (GeomUtils.isWithin(bush.BaseCenter.X, bush.BaseCenter.Y, testLocation.X, testLocation.Y, EnumUtils.TILE_SIZE * 8))
                                            {
                                                State.Break();
                                                return 1;
                                            }
                                        }

                                        if (State.ShouldExitCurrentIteration)
                                            return 1;
                                        else
                                            return value;
                                    };

                                    // Each worker thread starts its running value at 0. The
                                    // finaliser runs once per thread and may run concurrently with
                                    // others, hence Interlocked.Add on blockers. ForEach returns
                                    // only after every finaliser has run, so blockers is complete
                                    // when it is read below.
                                    Parallel.ForEach(
                                        coreChunks,
                                        () => 0,
                                        futureReturn,
                                        (value) =>
                                        {
                                            Interlocked.Add(ref blockers, value);
                                        });

                                    if (blockers == 0)
                                    {
                                        result = true;
                                        // The same position as testLocation.
                                        newDeposit.X = centerTileX * 32 + 16 - newDeposit.Width / 2;
                                        newDeposit.Y = centerTileY * 32 - newDeposit.Height;
                                        map.ForceAddItem(newDeposit);
                                        placedCount++;
                                    }
                                }
                            }
                        }

                        count++;
                    }

                    // Using up 30,000 tries for one deposit stops further placements of this type
                    // only; the outer loop moves on to the next type.
                    if (count > maxCount)
                    {
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
