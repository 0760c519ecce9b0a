/*
 * Runs the map passes that follow terrain generation, and keeps the per-cell lighting grid. The
 * item, tree, foliage, tunnel and background passes all read the generated tiles and the
 * highest-block data, then write entities into chunks or change tiles. Item placement records each
 * placed item's bounds in WorldGenDetails.OccupiedBounds, so later groups avoid earlier ones.
 * Lighting lives in two byte grids indexed [row, column], in cells of tile ×
 * _lightingSubdivisions. PrepareLighting must allocate both grids before any lighting call. The
 * static grid is the baseline that the reset methods copy into the dynamic grid; sun, rectangle
 * and radius lights then only raise dynamic cells.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.XML;
using SignsOfLife.Tiles;
using TileType = SignsOfLife.Tiles.TileType;
using SignsOfLife.Utils;
using System.IO.Compression;
using Steamworks;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Background;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Plants;
using SignsOfLife.Background.ParallaxMaps;
using SignsOfLife.IO;
using SignsOfLife.Entities.Items;
using SignsOfLife.States;
using Microsoft.Xna.Framework.Content;
using TerrainGeneratorShared;
using SignsOfLife.Noise;
using TerrainGeneratorShared.Items;

namespace SignsOfLife.Maps
{
    partial class Map
    {
        /// <summary>
        /// Works in three phases. First it collects random anchor tiles whose block id is in
        /// ValidBlockIDs. Next, for each item in the group, it gathers candidate positions near
        /// those anchors where CanItemGroupItemFit succeeds. Last, it places up to the target count
        /// by taking, from three random candidates, the one farthest from items already in nearby
        /// chunks.
        /// </summary>
        private void ProcessItems_BlockSurface(TerrainGeneratorShared.WorldGenDetails generatedDetails, TerrainGeneratorShared.Items.ItemGroup itemGroup)
        {
            //
            // step 1, get all possible tiles that this item group can go on
            Dictionary<string, InventoryItemType> itemIDToItemDict = new Dictionary<string, InventoryItemType>();
            List<InventoryItemType> items = new List<InventoryItemType>();
            foreach (ItemData itemInGroup in itemGroup.Items)
            {
                InventoryItemType itemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(itemInGroup.ItemUUID);
                itemIDToItemDict[itemInGroup.ItemUUID] = itemType;
                items.Add(itemType);
            }

            // Asks for WORLD_GEN_WIDTH / 2 anchors, so 2000 for a width of 4000. Failed random
            // draws use up a budget of 100000 that all anchors share, and once it reaches zero the
            // outer loop runs without sampling.
            int maxTileTries = WORLD_GEN_WIDTH / 2;
            int totalTileTries = 100000;
            List<IntPoint> validTiles = new List<IntPoint>(WORLD_GEN_WIDTH);



            int numValidTilesFound = 0;
            
            for (int tileTryIter = 0; tileTryIter < maxTileTries; tileTryIter++)
            {
                // Each outer pass keeps drawing random tiles until one matches, then breaks. Only
                // misses cost budget, and the same tile can be chosen more than once.
                while (totalTileTries > 0)
                {
                    int testTileX = MathUtils.random.Next(WORLD_GEN_WIDTH);
                    int testTileY = MathUtils.random.Next(WORLD_GEN_HEIGHT);

                    Tile testTile = GetTileVeryUnsafe(testTileX, testTileY);
                    if (itemGroup.ValidBlockIDs.Contains(testTile.TileDataID))
                    {
                        validTiles.Add(new IntPoint(testTileX, testTileY));
                        numValidTilesFound++;
                        break;
                    }

                    totalTileTries--;
                }
            }

            // From here maxTileTries holds the number of anchors found, and it bounds the random
            // index into validTiles below.
            maxTileTries = numValidTilesFound;
            if (maxTileTries == 0)
            {
                Logger.WriteLine("Warning: No valid tiles found for ItemGroup: " + itemGroup.Name);
                return;
            }

            //
            // step 2, attempt to generate the item group
            int maxDist = 20; //within the 32 container, how far/near items ought to be from each other

            int targetNumItems;
            // A Count of -1 switches to a density per world column. For example, CountPerTile 0.01
            // with a width of 4000 gives a target of 40 items.
            if (itemGroup.Count != -1)
            {
                targetNumItems = itemGroup.Count;
            }
            else
            {
                targetNumItems = (int)(itemGroup.CountPerTile * WORLD_GEN_WIDTH);
            }

            //do an initial pass, see where each item might possibly go
            Dictionary<string, Dictionary<IntPoint, Vector2>> itemUUPositionDictsByUU = new Dictionary<string, Dictionary<IntPoint, Vector2>>();
            
            int numItemsInGroup = itemGroup.Items.Count;
            for (int itemIndex = 0; itemIndex < numItemsInGroup; itemIndex++)
            {
                Dictionary<IntPoint, Vector2> itemPositionDict = new Dictionary<IntPoint, Vector2>();
                ItemData itemData = itemGroup.Items[itemIndex];
                // Dictionary.Add throws if the same UUID appears twice in one group.
                itemUUPositionDictsByUU.Add(itemData.ItemUUID, itemPositionDict);
                // This instance serves only as a size template for the fit checks. An unknown UUID
                // aborts generation with an exception.
                InventoryItem invItem = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(itemData.ItemUUID);
                if (invItem == null)
                    throw new Exception();

                // Oversamples ten times the target and splits that across the item types. A target
                // of 40 with 4 items gives 100 samples per item. Integer division gives zero
                // samples when target × 10 is smaller than the item count.
                int numSamplesRequired = (targetNumItems*10 / numItemsInGroup);
                for(int sampleIter = 0; sampleIter < numSamplesRequired; sampleIter++)
                {
                    // Each sample gets up to 5000 attempts and stops at the first fit. The offset
                    // Next(40) - 20 falls in -20..19 tiles around a random anchor.
                    int totalValidTryiesRemains = 5000;
                    while(totalValidTryiesRemains > 0)
                    {
                        IntPoint thePoint = validTiles[MathUtils.random.Next(maxTileTries)];
                        int currTileX = thePoint.X + MathUtils.random.Next(maxDist * 2) - maxDist;
                        int currTileY = thePoint.Y + MathUtils.random.Next(maxDist * 2) - maxDist;

                        // Columns wrap around the world width, but rows do not. Rows outside the
                        // map are rejected, and so is row 0, because a tile above is needed.
                        int loopedCurrTileX = MathUtils.LoopInt(WORLD_GEN_WIDTH, currTileX);
                        //if the item above isn't air continue
                        if (currTileY - 1 < 0|| currTileY >= WORLD_GEN_HEIGHT)
                        {
                            continue;
                        }

                        // Underground groups reject any row at or above the column's highest
                        // block, so items only land below the surface.
                        if (itemGroup.EnsureUnderground)
                        {
                            int highestBlockThere = GetHighestBlock(currTileX);
                            if(currTileY <= highestBlockThere)
                            {
                                continue;
                            }
                        }

                        Tile tileAtPos = GetTileVeryUnsafe(loopedCurrTileX, currTileY);
                        if (itemGroup.ValidBlockIDs.Contains(tileAtPos.TileDataID))
                        {
                            Vector2 destPos = Vector2.Zero;
                            Rectangle destRect = Rectangle.Empty;

                            // A candidate that fails to fit costs two attempts, counting the
                            // decrement after this block. A tile with the wrong block id costs
                            // one.
                            if (CanItemGroupItemFit(loopedCurrTileX, currTileY, invItem, generatedDetails, out destPos, out destRect))
                            {
                                itemPositionDict[new IntPoint(loopedCurrTileX, currTileY)] = destPos;
                                break;
                            }
                            else
                            {
                                totalValidTryiesRemains--;
                            }
                        }
                        totalValidTryiesRemains--;
                    }
                    // Stops sampling this item once it has as many distinct candidate tiles as
                    // samples requested.
                    if (itemPositionDict.Count >= numSamplesRequired)
                        break;
                }
            }


            //now we go through and choose items, trying to pick item positions that aren't close to other items...


            int totalItemTryies = targetNumItems * 100;
            // i is declared outside the loop so that the final log line reports how many items
            // were actually placed.
            int i;
            // Each placement picks an item type uniformly at random, whatever number of candidates
            // that type has.
            List<string> itemUUList = new List<string>(itemUUPositionDictsByUU.Keys);
            int numItemUUs = itemUUList.Count;

            // Ends when the target is reached, when target × 100 attempts are spent, or at the
            // break below when the chosen type has no candidates left. That break stops the whole
            // group even if other types still have positions.
            for (i = 0; i < targetNumItems && totalItemTryies > 0; i++)
            {
                totalItemTryies--;
                string itemUU = itemUUList[MathUtils.random.Next(numItemUUs)];
                InventoryItem invItem = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(itemUU);
                if (invItem == null)
                    throw new Exception();
                List<Vector2> items2 = new List<Vector2>(itemUUPositionDictsByUU[itemUU].Values);
                int items2Size = items2.Count;

                if (items2Size <= 0)
                    break;

                // Best-of-three sampling. A sample with no existing item within 500 pixels keeps
                // float.MaxValue as its nearest distance, and so beats any sample that has a
                // neighbour.
                int sampleSize = 3;
                List<Vector2> samples = new List<Vector2>();
                for (int j = 0; j < sampleSize; j++)
                {
                    //try to find an item position that isn't close to other items
                    samples.Add(items2[MathUtils.random.Next(items2Size)]);
                }
                
                float maxClosestItem = float.MinValue;
                Vector2 bestItem = Vector2.Zero;
                foreach(Vector2 sample in samples)
                {
                    float closestItem = float.MaxValue;

                    // Only the sample's chunk and the chunks around it are searched, so items
                    // farther away never count as close.
                    List<Chunk> nearbyChunks = GetChunkAndSurroundingChunks(sample);
                    foreach (Chunk chunk in nearbyChunks)
                    {
                        foreach (InventoryItem item in chunk.InventoryItems)
                        {
                            Vector2 globalCenter = item.GetGlobalCenter();
                            if (GeomUtils.isWithin(globalCenter, sample, 500))
                            {
                                float dist = GeomUtils.distance(globalCenter, sample);
                                if (dist < closestItem)
                                {
                                    closestItem = dist;
                                }
                            }
                        }
                    }

                    if (closestItem > maxClosestItem)
                    {
                        maxClosestItem = closestItem;
                        bestItem = sample;
                    }
                }

                // A chosen position of exactly Vector2.Zero is treated as no choice and throws.
                if (bestItem == Vector2.Zero)
                {
                    throw new Exception();
                }
                // items2 is a local copy. The removal that matters is from the dictionary, which
                // keeps this position from being chosen again. First removes only the earliest
                // tile whose stored position equals bestItem.
                items2.Remove(bestItem);
                itemUUPositionDictsByUU[itemUU].Remove(itemUUPositionDictsByUU[itemUU].First(kv => kv.Value == bestItem).Key);

                // The item was freshly created by the handler above, so each placement adds its
                // own instance.
                invItem.Pos = bestItem;
                ForceAddItem(invItem);

                // Recording the bounds makes IsRectOccupied reject overlaps for later groups.
                // Candidates this group has already gathered are not checked again against these
                // bounds.
                Rectangle newArea = new Rectangle((int)invItem.X, (int)invItem.Y, invItem.Width, invItem.Height);
                generatedDetails.OccupiedBounds.Add(newArea);
            }



            Logger.WriteLine("Placed a Total of " + i + " [" + itemGroup.Name + "]");
        }

        /// <summary>
        /// Yields values picked at random, with replacement, from a list snapshot of the
        /// dictionary's values. The sequence never ends, so the caller must limit it, for example
        /// with Take.
        /// </summary>
        public IEnumerable<TValue> RandomValues<TKey, TValue>(IDictionary<TKey, TValue> dict)
        {
            List<TValue> values = Enumerable.ToList(dict.Values);
            int size = dict.Count;
            while (true)
            {
                yield return values[MathUtils.random.Next(size)];
            }
        }

        /// <summary>
        /// Places the item centred horizontally on the tile, with its bottom edge at the tile's top
        /// edge. For tile (10, 20) and a 24×32 item, X = 10·Tile.WIDTH + HALFTILE_OFFSET − 12 and Y
        /// = 20·Tile.WIDTH − 32. It returns false on any failed check, and it sets destPos and
        /// destRect even when it fails.
        /// </summary>
        private bool CanItemGroupItemFit(int tileX, int tileY, InventoryItem item, TerrainGeneratorShared.WorldGenDetails generatedDetails, out Vector2 destPos, out Rectangle destRect)
        {
            //see if this tile is valid, but we need to adjust the position to center the item on the tile
            destPos = new Vector2(
                tileX * Tile.WIDTH + HALFTILE_OFFSET - item.Width/2, //x is just the center of of a tile, nothing more
                tileY * Tile.WIDTH - item.Height                     //Y is the bottom of the tile
            ); 
            destRect = new Rectangle((int)destPos.X, (int)destPos.Y, item.Width, item.Height);

            // Needs a walkable tile directly above and room for the entity at destPos before
            // scanning the floor under the item's full width.
            if (IsTileWalkable(tileX, tileY - 1) == true && CanEntityFit(item, destPos.X, destPos.Y) == true)
            {
                //then okay, we need to examine all tiles from the left most to right most and make sure they're ALL valid floor tiles...
                int leftmostTileX = (int)(destPos.X / Tile.WIDTH);
                // Using X + Width means an item whose right edge lands exactly on a tile boundary
                // also tests the next column.
                int rightmostTileX = (int)((destPos.X + item.Width) / Tile.WIDTH);
                // destPos.Y + Height equals tileY × Tile.WIDTH, so adding HALFTILE_OFFSET and
                // dividing gives back tileY, provided the offset is under one tile width. The row
                // above is topTileY.
                int bottomTileY = (int)((destPos.Y + item.Height + HALFTILE_OFFSET) / Tile.WIDTH);
                int topTileY = bottomTileY - 1;

                for (int tileIter = leftmostTileX; tileIter <= rightmostTileX; tileIter++)
                {
                    int tileIterLooped = MathUtils.LoopInt(WORLD_GEN_WIDTH, tileIter);
                    //get the tile below, if it isn't valid at all then end it
                    Tile tileBelow = GetTileVeryUnsafe(tileIterLooped, bottomTileY);

                    // Every spanned column needs a solid, non-slope floor tile and a walkable tile
                    // above it. A single failing column rejects the spot.
                    if (tileBelow.IsSlope || this.IsTileWalkable(tileIterLooped, bottomTileY) == true)
                    {
                        return false;
                    }

                    if (this.IsTileWalkable(tileIterLooped, topTileY) == false)
                    {
                        return false;
                    }
                }

                // The overlap test against earlier placements runs last, after the cheaper tile
                // checks.
                if (generatedDetails.IsRectOccupied(destRect))
                {
                    //then fail
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks a tree dead when the tile 16 pixels below the centre of its trunk base is air.
        /// Items whose AttachedTreeID matches that tree are also marked dead.
        /// </summary>
        private void ProcessTrees()
        {
            Chunk[,] chunks = GetChunks();
            int maxX = chunks.GetUpperBound(0);
            int maxY = chunks.GetUpperBound(1);
            for (int chunkIterX = chunks.GetLowerBound(0); chunkIterX <= maxX; chunkIterX++)
            {
                for (int chunkIterY = chunks.GetLowerBound(1); chunkIterY <= maxY; chunkIterY++)
                {
                    Chunk curChunk = chunks[chunkIterX, chunkIterY];

                    // The +1024 offset turns the chunk's origin into a point inside the chunk.
                    // Attached items are only looked for in that chunk and its neighbours.
                    List<Chunk> nearbyChunks = GetChunkAndSurroundingChunks(new Vector2(curChunk.X * Chunk.WIDTH + 1024, curChunk.Y * Chunk.WIDTH + 1024));

                    foreach (NewTree tree in curChunk.NewTrees)
                    {
                        Vector2 trunkOnGroundCenterOffset = tree._trunkBase.Center + new Vector2(0, 16);
                        if (GetTileAtPoint(trunkOnGroundCenterOffset).IsAir())
                        {
                            tree.IsDead = true;
                            foreach (Chunk c in nearbyChunks)
                            {
                                foreach (InventoryItem item in c.InventoryItems)
                                {
                                    if (item.AttachedTreeID == tree.ID)
                                    {
                                        item.IsDead = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void GeneratePostInsert()
        {
            // Only NEW_EARTH spawns biome content. The listed types, and any type not listed, do
            // nothing here.
            switch (MapGenType)
            {
                case MapGenType.NEW_EARTH:
                    HandleBiomeSpawning();
                    break;
                case MapGenType.STARTING_ASTEROID:
                case MapGenType.HEPHAESTUS:
                case MapGenType.PREFAB_BUILD:
                    break;
            }
        }

        

        /// <summary>
        /// Scatters 500 foliage sprites on the surface row of random columns. Columns can repeat,
        /// and each sprite goes into the chunk that contains its tile centre.
        /// </summary>
        public void GenerateTreeLine()
        {
            Texture2D treeLineFloraTexture = ContentHandler.GetTexture("Sprites/woodland_foliage_mask");
            int numTreeSpikes = 500;
            for (int i = 0; i < numTreeSpikes; i++)
            {
                int currX = MathUtils.random.Next(WORLD_GEN_WIDTH);
                int currY = GetHighestBlock(currX);
                Vector2 loc = new Vector2(currX * Tile.WIDTH + HALFTILE_OFFSET, currY * Tile.WIDTH + HALFTILE_OFFSET);
                Chunk curChunk = GetChunkAtPoint(loc);
                TreeLineFlora treeSpike = new TreeLineFlora(treeLineFloraTexture, loc);
                curChunk.TreeLineFloras.Add(treeSpike);
            }
        }

        public void HandleBiomeSpawning()
        {
            // Flora is generated before bushes, and 0.1f is passed to the bush pass.
            _biome.GenerateInitialFlora(this);
            _biome.GenerateInitialBushes(this, 0.1f);
        }

        private void GenerateAntTunnels2()
        {
            int numCols = WORLD_GEN_WIDTH;

            int numAntTunnelsPer60 = numCols / 60;

            for (int tunnelIter = 0; tunnelIter < numAntTunnelsPer60; tunnelIter++)
            {
                int colChosen = MathUtils.random.Next(numCols);
                int highestBlock = _highestBlockData[colChosen];


            }
        }

        /// <summary>
        /// Carves WORLD_GEN_WIDTH / 60 tunnels, so 66 for a width of 4000. Each starts on the
        /// surface of a random column and steps one tile width at a time. At every step it writes
        /// tile id 0 at the current tile and at a second tile one width along the perpendicular,
        /// which makes the path two tiles wide.
        /// </summary>
        private void GenerateAntTunnels()
        {
            int numCols = WORLD_GEN_WIDTH;

            int numAntTunnelsPer60 = numCols / 60;

            for (int tunnelIter = 0; tunnelIter < numAntTunnelsPer60; tunnelIter++)
            {
                int colChosen = MathUtils.random.Next(numCols);
                int highestBlock = _highestBlockData[colChosen];
                //default is straight down
                float angle = 180;

                // The first heading is tilted 15 to 30 degrees off 180, which the comment above
                // treats as straight down, to the left or to the right at random.
                float angleDelta = (float)(MathUtils.random.NextDouble() * 15 + 15);
                bool isLeft = true;
                if (MathUtils.random.NextDouble()<0.5) //flip the angle direction sometimes
                {
                    isLeft = false;
                }
                if (isLeft)
                {
                    angle += angleDelta;
                }
                else
                {
                    angle -= angleDelta;
                }

                Vector2 vec = GeomUtils.angleDegToVector(angle);
                // Rotating the heading by 90 degrees gives the sideways direction used to place
                // the second tile of each step.
                Vector2 normalDir = new Vector2(-vec.Y, vec.X);


                Vector2 currPos = new Vector2(colChosen * Tile.WIDTH + HALFTILE_OFFSET, highestBlock * Tile.WIDTH + HALFTILE_OFFSET);
                //put tunnels 2 blocks wide
                Vector2 curr2Pos = currPos + normalDir * Tile.WIDTH;

                //create two tiles to start

                IntPoint currTileLoc = new IntPoint((int)(currPos.X / Tile.WIDTH), (int)(currPos.Y / Tile.WIDTH));
                IntPoint curr2TileLoc = new IntPoint((int)(curr2Pos.X / Tile.WIDTH), (int)(curr2Pos.Y / Tile.WIDTH));

                // Snapping to the centre of the tile means each step starts from a tile centre,
                // and fractional drift is dropped.
                currPos.X = currTileLoc.X * Tile.WIDTH + HALFTILE_OFFSET;
                currPos.Y = currTileLoc.Y * Tile.WIDTH + HALFTILE_OFFSET;

                SetTileByID(currTileLoc.X, currTileLoc.Y, 0, false);
                SetTileByID(curr2TileLoc.X, curr2TileLoc.Y, 0, false);

                // Each tunnel takes 10 to 19 steps after its two starting tiles.
                int numTurns = MathUtils.random.Next(10) + 10;
                for (int i = 0; i < numTurns; i++)
                {
                    angleDelta = (float)(MathUtils.random.NextDouble() * 15 + 15);
                    // The turn used at each step is 0 to 15 degrees.
                    angleDelta = (float)(MathUtils.random.NextDouble() * 15);

                    // The turning direction keeps its side until this 25% roll flips it, so the
                    // tunnel curves steadily and then bends back.
                    if (MathUtils.random.NextDouble() < 0.25) //25% chance to decide the pattern switches directions
                    {
                        isLeft = !isLeft;
                    }
                    if (isLeft)
                    {
                        angle += angleDelta;
                    }
                    else
                    {
                        angle -= angleDelta;
                    }

                    vec = GeomUtils.angleDegToVector(angle);
                    normalDir = new Vector2(-vec.Y, vec.X);

                    //increment via this vec
                    currPos.X += vec.X * Tile.WIDTH;
                    currPos.Y += vec.Y * Tile.WIDTH;

                    curr2Pos.X = currPos.X + normalDir.X * Tile.WIDTH;
                    curr2Pos.Y = currPos.Y + normalDir.Y * Tile.WIDTH;

                    currTileLoc.X = (int)(currPos.X / Tile.WIDTH);
                    currTileLoc.Y = (int)(currPos.Y / Tile.WIDTH);

                    curr2TileLoc.X = (int)(curr2Pos.X / Tile.WIDTH);
                    curr2TileLoc.Y = (int)(curr2Pos.Y / Tile.WIDTH);

                    currPos.X = currTileLoc.X * Tile.WIDTH + HALFTILE_OFFSET;
                    currPos.Y = currTileLoc.Y * Tile.WIDTH + HALFTILE_OFFSET;

                    SetTileByID(currTileLoc.X, currTileLoc.Y, 0, false);
                    SetTileByID(curr2TileLoc.X, curr2TileLoc.Y, 0, false);
                }
            }
        }
        /// <summary>
        /// For each column, walks from the highest block to the bottom and fills
        /// _permanentBackgroundTiles with the most recent dirt, sand, stone or asteroid-rock tile
        /// seen, starting with dirt. Air and other tile types inherit the carried material. For
        /// example, dirt, dirt, air, stone, ore becomes dirt, dirt, dirt, stone, stone.
        /// </summary>
        public void GenerateBackgroundData(int[] heightMap)
        {
            MapLoadingState.AddLoadingTextLine("Processing Background", "processingbackground");
            //iterate from the highest block of each column down to the bottom and fill in the permanent background
            int numCols = WORLD_GEN_WIDTH;
            int numRows = WORLD_GEN_HEIGHT;

            for (int col = 0; col < numCols; col++)
            {
                int highestY = GetHighestBlock(col);
                int currY = highestY;

                TileType blockChoice = TileType.TILE_DIRT;

                while (currY < numRows)
                {
                    // oldBlock starts as the carried choice, so a tile that no case matches leaves
                    // the background material unchanged.
                    TileType oldBlock = blockChoice;
                    Tile tileAtThisLoc = GetTileUnsafe(col, currY);

                    // A slope only on the top row is skipped, and its background cell is left as
                    // it was.
                    if(tileAtThisLoc.IsAir() == false && tileAtThisLoc.IsSlope == true && currY == highestY)
                    {
                        currY++;
                        continue;
                    }

                    if (tileAtThisLoc.IsAir() == false)
                    {
                        switch ((TileType)tileAtThisLoc.TileID)
                        {
                            case TileType.TILE_DIRT:
                                oldBlock = TileType.TILE_DIRT;
                                blockChoice = oldBlock;
                                break;
                            case TileType.TILE_SAND:
                                oldBlock = TileType.TILE_SAND;
                                blockChoice = oldBlock;
                                break;
                            case TileType.TILE_STONE:
                                oldBlock = TileType.TILE_STONE;
                                blockChoice = oldBlock;
                                break;
                            case TileType.TILE_ASTEROID_ROCK:
                                oldBlock = TileType.TILE_ASTEROID_ROCK;
                                blockChoice = oldBlock;
                                break;
                        }
                    }

                    // Each cell gets its own new tile instance.
                    _permanentBackgroundTiles[currY, col] = TileHandler.GetNewTileByID((byte)oldBlock);
                    currY++;
                }
            }
            MapLoadingState.FinishTextLine("processingbackground");
        }

        /// <summary>
        /// CalcSunLightingOptimized overwrites this on every call.
        /// </summary>
        public int StartingLightLevel
        {
            get { return _startingLightLevel; }
            set { _startingLightLevel = value; }
        }


        

        public float LightPercent
        {
            get { return _lightPercent; }
            set { _lightPercent = value; }
        }

        public void PrepareLighting()
        {
            // Both grids are [row, column] and are allocated at twice the tile count on each axis.
            // Every other lighting method expects them to exist.
            _lightingData = new byte[WORLD_GEN_HEIGHT * 2, WORLD_GEN_WIDTH * 2];
            _staticLightingData = new byte[WORLD_GEN_HEIGHT * 2, WORLD_GEN_WIDTH * 2];
        }

        public void InitializeLighting()
        {
            SpaceGame.SetShadowQuality(Settings.ShadowQualityIndex);
        }

        

        public void AddDelayedDynamicLight(Vector2 origin, float range)
        {
            // Origins and ranges are parallel lists matched by index, so the two Add calls must
            // stay together.
            _delayedDynamicLightOrigins.Add(origin);
            _delayedDynamicLightRanges.Add(range);
        }

        /// <summary>
        /// Rows below the map block light, and rows above it pass light. Inside the map, light
        /// passes through air and through tiles flagged UpThrough or WalkThrough.
        /// </summary>
        public bool IsTileAllowLight(int tileX, int tileY)
        {
            if(tileY >= WORLD_GEN_HEIGHT)
            {
                return false;
            }
            if(tileY < 0)
            {
                return true;
            }
            Tile t = GetTileUnsafe(tileX, tileY);
            return (t.IsAir() || t.UpThrough || t.WalkThrough); 
        }

        

        public void HandleSun()
        {
            // Prefab and starting-asteroid maps are always fully lit.
            if(MapGenType == MapGenType.PREFAB_BUILD || MapGenType == MapGenType.STARTING_ASTEROID)
            {
                LightPercent = 1;
                return;
            }
            LightPercent = 0;
            foreach (CelestialObject cObj in _parallaxMap._celestialObjects)
            {
                float tempPercentage = 0;

                // Shifts each rotation by -70 degrees and then ramps. Light is full from 315
                // through 0 to 45 degrees, fades linearly over 270–315 and 45–90, and is zero from
                // 90 to 270. For example, rotation 10 gives 300 and 0.67, rotation 100 gives 30
                // and 1, and rotation 200 gives 130 and 0.
                float angle = cObj.RotationDeg - 70; //adjust so that it loops through at the end of the day instead of polarity
                if (angle < 0)
                {
                    angle += 360;
                }
                if (angle > 270)
                {
                    if (angle > 315)
                        tempPercentage = 1;
                    else
                        tempPercentage = (angle - 270) / (45);
                }
                else if (angle < 90)
                {
                    if (angle < 45)
                        tempPercentage = 1;
                    else
                        tempPercentage = 1 - (angle - 45) / (45);
                }
                if (tempPercentage < 0)
                    tempPercentage = 0;
                if (tempPercentage > 1)
                    tempPercentage = 1;

                // Each object adds its share weighted by LightValue, and the total is capped at 1.
                // The override multiplier scales the running total after each object is added.
                LightPercent += tempPercentage * cObj.LightValue;
                if (LightPercent > 1f)
                    LightPercent = 1f;

                if (SpaceGame._overrideLight)
                {
                    LightPercent *= SpaceGame._overrideLightPercent;
                }
            }
        }

        /// <summary>
        /// Casts sunlight down each lighting column around the camera. It starts at the column's
        /// highest block and lowers the intensity cell by cell according to the tile there. Each
        /// cell is raised to the new intensity but never darkened, and the column stops once
        /// intensity goes negative. The bounds come from SpaceGame._playerEntity, while the
        /// playerEntity argument is only used for the skip-tiles test.
        /// </summary>
        public void CalcSunLightingOptimized(Entity playerEntity, int screenWidth, int screenHeight, int startingLightLevel)
        {
            StartingLightLevel = startingLightLevel;
            // Floor used above the permanent surface. A starting level of 240 gives 40.
            int minLightLevel = StartingLightLevel/6;

            //
            // first, figure out what the bounds of the lighting checks will be
            int numScreenWidthTiles = (int) (screenWidth * 0.5); //some arbitrary multiplier
            int numScreenHeightTiles = (int)(screenHeight * 0.5);

            Vector2 playerCenterPos = SpaceGame._playerEntity.GetCameraCenter();

            //now the initial checks will be...
            float xStart = playerCenterPos.X - numScreenWidthTiles - Tile.WIDTH*2,
                yStart = playerCenterPos.Y - numScreenHeightTiles - Chunk.WIDTH,
                xFinish = playerCenterPos.X + numScreenWidthTiles + Tile.WIDTH * 2,
                yFinish = playerCenterPos.Y + numScreenHeightTiles + Tile.WIDTH * 2;

            float 
                xStartFloat = xStart / Tile.WIDTH,  //somehow this could save some casting time
                yStartFloat = yStart / Tile.WIDTH,
                xFinishFloat = xFinish / Tile.WIDTH,
                yFinishFloat = yFinish / Tile.WIDTH;

            // Converts pixel bounds to lighting cells: floor to a tile index, then multiply by the
            // subdivision count.
            int xStartIndex = MathUtils.fastfloor(xStartFloat)* Map._lightingSubdivisions,
            yStartIndex = MathUtils.fastfloor(yStartFloat) * Map._lightingSubdivisions,
            xFinishIndex = MathUtils.fastfloor(xFinishFloat) * Map._lightingSubdivisions,
            yFinishIndex = MathUtils.fastfloor(yFinishFloat) * Map._lightingSubdivisions;

            //at each iteration, check the column and see where the block is, then start subtracting 2 light intensity values from the start height
            //if light intensity falls to 0, calculate based somewhat off what the block is.
            //if light intensity is higher than the cell, then update cell to newer lighting intensity
            //if the lighting intensity is below XX, just quit because nothing will really affect the screen anymore
            System.DateTime stamp1 = System.DateTime.Now;
            // Five extra cells on each side. Columns past either edge wrap into the grid width.
            for (int i = xStartIndex -5; i <= xFinishIndex+5; i++)
            {
                int loopedI = i;
                if (i < 0)
                {
                    loopedI = MathUtils.LoopInt(WORLD_GEN_WIDTH * _lightingSubdivisions, i);
                }
                if (i >= WORLD_GEN_WIDTH * _lightingSubdivisions)
                {
                    loopedI = MathUtils.LoopInt(WORLD_GEN_WIDTH * _lightingSubdivisions, i);
                }

                int lightIntensity = startingLightLevel;

                int highestBlockVal = _highestBlockData[loopedI / _lightingSubdivisions];

                int skipTiles = TG_Old.GetSkipTilesLighting(MapGenType);

                // When the player's Y, in tiles, is above the row given by GetSkipTilesLighting,
                // the alternate highest-block data sets where light starts.
                if (playerEntity.Y / Tile.WIDTH  < skipTiles)
                {
                    highestBlockVal = _skipTilesHighestBlockData[loopedI / _lightingSubdivisions];
                }
                int highestPermanentBlockVal = _highestPermanentBlockData[loopedI / _lightingSubdivisions] * _lightingSubdivisions;

                int yStartOffset = 0;

                float playerYTemp = ((playerEntity.Y + (playerEntity.Height / 2f)) / Tile.WIDTH);
                yStartOffset = highestBlockVal * _lightingSubdivisions;

                for (int j = yStartOffset; j <= yFinishIndex + 5; j++)
                {
                    // Cells above the permanent-block surface gain a little light instead of
                    // losing it, and never fall below minLightLevel.
                    if (j < highestPermanentBlockVal)
                    {
                        lightIntensity+= 2/_lightingSubdivisions;
                        if (lightIntensity < minLightLevel)
                        {
                            lightIntensity = minLightLevel;
                        }
                    }
                    int loopedIIndex = loopedI/_lightingSubdivisions;
                    int jLoopedIndex = j / _lightingSubdivisions;

                    // Air, pass-through and dummy tiles cost 2 per cell. Solid tiles cost 45 to
                    // 105 by density, and unlisted densities cost 105. Each cost is divided by the
                    // subdivision count. With 2 subdivisions, density 8 costs 37 per cell, so a
                    // level of 200 lasts five cells and ends on the sixth.
                    int lightReductionVal = 2;
                    // Rows past the bottom of the map neither reduce light nor write it.
                    if (jLoopedIndex < GetNumRows())
                    {
                        Tile t = _foregroundTiles[jLoopedIndex, loopedIIndex];
                        if (!t.IsAir())
                        {
                            TileData container = Config._tileConfigArray[t.TileDataID];
                            if (jLoopedIndex < WORLD_GEN_HEIGHT 
                                && (container.UpThrough == false && container.WalkThrough == false && container.IsDummy == false))
                            {
                                switch (container.Density)
                                {
                                    case 1:
                                        lightReductionVal = 45;
                                        break;
                                    case 2:
                                        lightReductionVal = 55;
                                        break;
                                    case 4:
                                        lightReductionVal = 65;
                                        break;
                                    case 8:
                                        lightReductionVal = 75;
                                        break;
                                    case 16:
                                        lightReductionVal = 85;
                                        break;
                                    case 32:
                                        lightReductionVal = 95;
                                        break;
                                    case 64:
                                        lightReductionVal = 105;
                                        break;
                                    default:
                                        lightReductionVal = 105;
                                        break;
                                }
                            }
                        }

                        lightIntensity-=lightReductionVal/_lightingSubdivisions;
                        // Once intensity goes negative the column stops, and cells further down
                        // keep whatever they held.
                        if ((int)lightIntensity < 0)
                        {
                            lightIntensity = 0;
                            if (lightIntensity <= _lightingData[j, loopedI])
                            {
                                break;
                            }
                            _lightingData[j, loopedI] = (byte) lightIntensity;
                            break;
                        }
                        else if (lightIntensity > _lightingData[j, loopedI])
                        {
                            _lightingData[j, loopedI] = (byte) lightIntensity;
                        }
                    }
                }
            }

            System.DateTime stamp2 = System.DateTime.Now;
            System.TimeSpan timeElapsed = stamp2 - stamp1;
        }

        /// <summary>
        /// Clears the whole static grid across the subdivided map size.
        /// </summary>
        public void ResetStaticLightingFull()
        {
            int numCols = WORLD_GEN_WIDTH * _lightingSubdivisions;
            int numRows = WORLD_GEN_HEIGHT * _lightingSubdivisions;
            for (int i = 0; i < numCols; i++)
            {
                for (int j = 0; j < numRows; j++)
                {
                    _staticLightingData[j, i] = 0;
                }
            }
        }

        public void ResetDynamicLightingFull()
        {
            // Both grids are byte arrays of the same size, so Length is also the byte count that
            // BlockCopy needs.
            Buffer.BlockCopy(_staticLightingData, 0, _lightingData, 0, _staticLightingData.Length);
        }

        /// <summary>
        /// Restores static lighting into the dynamic grid only inside the camera view widened by
        /// two tiles. Columns wrap and rows outside the map are skipped. Each tile copies its full
        /// subdivisions × subdivisions block of cells.
        /// </summary>
        public void ResetLighting(Entity playerEntity)
        {
            Rectangle cameraRect = SpaceGame.GetCamera().GetCameraViewRect();
            int xStartIndex = (int)cameraRect.X / (Tile.WIDTH),
                yStartIndex = (int)cameraRect.Y / (Tile.WIDTH),
                xFinishIndex = (int)(cameraRect.X + cameraRect.Width) / (Tile.WIDTH),
                yFinishIndex = (int)(cameraRect.Y + cameraRect.Height) / (Tile.WIDTH);

            //expand the check area a little bit
            int extend = 2;
            xStartIndex -= extend;
            xFinishIndex += extend;
            yStartIndex -= extend;
            yFinishIndex += extend;

            int numRows = GetNumRows();
            for (int i = xStartIndex; i <= xFinishIndex; i++)
            {
                int loopedI = MathUtils.LoopInt(WORLD_GEN_WIDTH, i);
                for (int j = yStartIndex; j <= yFinishIndex; j++)
                {
                    int iOffset = loopedI * _lightingSubdivisions,
                        jOffset = j * _lightingSubdivisions;

                    for (int x = 0; x < _lightingSubdivisions; x++)
                    {
                        for (int y = 0; y < _lightingSubdivisions; y++)
                        {
                            if (jOffset + y >= 0 && jOffset + y < numRows * _lightingSubdivisions)
                            {
                                _lightingData[jOffset + y, iOffset + x] = _staticLightingData[jOffset + y, iOffset + x];
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Above the surface this returns the sun level directly, so LightPercent 0.5 gives 127.
        /// Below it, it reads the grid cell at the tile's top-left subcell.
        /// </summary>
        public byte GetLightLevelAtTile(int tileX, int tileY)
        {
            int highestBlock = GetHighestBlock(tileX);

            if (tileY < highestBlock)
            {
                return (byte)(LightPercent * 255);
            }
            else
            {
                int xComp = tileX * _lightingSubdivisions,
                yComp = tileY * _lightingSubdivisions;

                return GetLightLevel(xComp, yComp);
            }
        }

        /// <summary>
        /// Takes lighting-cell coordinates, not tile coordinates. X wraps around the grid width,
        /// and rows outside the grid read as 0.
        /// </summary>
        public byte GetLightLevel(int tileX, int tileY)
        {
            int loopedX = tileX;
            if (tileX < 0 || tileX >= WORLD_GEN_WIDTH * _lightingSubdivisions)
            {
                loopedX = MathUtils.LoopInt(WORLD_GEN_WIDTH * _lightingSubdivisions, tileX);
            }
            if (tileY < 0 || tileY >= WORLD_GEN_HEIGHT * _lightingSubdivisions)
            {
                return 0;
            }
            return _lightingData[tileY, loopedX];
        }

        /// <summary>
        /// Same coordinate rules as GetLightLevel. Writes to rows outside the grid are dropped.
        /// </summary>
        public void SetLightLevel(int tileX, int tileY, byte lightLevel)
        {
            int loopedX = tileX;
            if (tileX < 0 || tileX >= WORLD_GEN_WIDTH * _lightingSubdivisions)
            {
                loopedX = MathUtils.LoopInt(WORLD_GEN_WIDTH * _lightingSubdivisions, tileX);
            }
            if (tileY < 0 || tileY >= WORLD_GEN_HEIGHT * _lightingSubdivisions)
            {
                return;
            }
            _lightingData[tileY, loopedX] = lightLevel;
        }

        /// <summary>
        /// Raises every cell in the rectangle to at least minLightPercent × 255. Pixel values are
        /// truncated to whole tiles before scaling, so a rectangle narrower or shorter than one
        /// tile lights nothing.
        /// </summary>
        public void LightRectangle(Rectangle bounds, float minLightPercent)
        {
            int tileLeftI = bounds.X / Tile.WIDTH * _lightingSubdivisions,
            tileTopJ = bounds.Y / Tile.WIDTH * _lightingSubdivisions,
            numCols = bounds.Width / Tile.WIDTH * _lightingSubdivisions,
            numRows = bounds.Height / Tile.WIDTH * _lightingSubdivisions;

            int numMapCols = GetNumCols();
            for (int i = tileLeftI; i < (tileLeftI+numCols); i++)
            {
                int loopedI = MathUtils.LoopInt(numMapCols * _lightingSubdivisions, i);
                for (int j = tileTopJ; j < (tileTopJ + numRows); j++)
                {
                    //cant light tiles that dont exist silly
                    if (j < 0 || j >= GetNumRows() * _lightingSubdivisions)
                    {
                        continue;
                    }

                    byte currLight = _lightingData[j, loopedI];
                    byte wishLight = (byte)(minLightPercent * 255);

                    if (currLight < wishLight)
                    {
                        //then the current light is dimmer than this rectangle light, worth setting
                        _lightingData[j, loopedI] = wishLight;
                    }
                }
            }
        }

        /// <summary>
        /// Lights a square of ±ceil(range) cells around the cell that contains loc. Brightness
        /// falls linearly from 255 at the centre to 0 at range cells away, and cells are only ever
        /// brightened.
        /// </summary>
        public void LightRadiusSimple(Vector2 loc, float range)
        {
            int tileLocX_SubdivisionAdjusted = (int)Math.Floor(loc.X / Tile.WIDTH * _lightingSubdivisions);
            int tileLocY_SubdivisionAdjusted = (int)Math.Floor(loc.Y / Tile.WIDTH * _lightingSubdivisions);


            int mathCeilRange = (int)Math.Ceiling(range);

            for (int i = tileLocX_SubdivisionAdjusted - mathCeilRange; i <= tileLocX_SubdivisionAdjusted + mathCeilRange; i++)
            {
                for (int j = tileLocY_SubdivisionAdjusted - mathCeilRange; j <= tileLocY_SubdivisionAdjusted + mathCeilRange; j++)
                {
                    float dist = GeomUtils.distance(loc.X, loc.Y, i * Tile.WIDTH / _lightingSubdivisions + HALFTILE_OFFSET, j * Tile.WIDTH / (_lightingSubdivisions) + HALFTILE_OFFSET);
                    // With a range of 4 cells, a cell two cell-widths away gives 1 − 2/4 = 0.5,
                    // which is 127.
                    float distPercentage = 1 - (dist / (range * Tile.WIDTH / _lightingSubdivisions));
                    if (distPercentage > 1)
                    {
                        distPercentage = 1;
                    }
                    if (distPercentage < 0)
                        distPercentage = 0;
                    int lightAdjust = (int)Math.Floor(255 * distPercentage);

                    if (GetLightLevel(i, j) < lightAdjust)
                    {
                        SetLightLevel(i, j, (byte)lightAdjust);
                    }
                }
            }

        }

        



        public void NaiveLightRadiusDynamic(Vector2 origin, float range)
        {
            // Applies the ray-cast light to the dynamic grid, so it lasts until the next reset
            // copies static light back.
            NaiveLightRadius(origin, range, ref _lightingData);
        }

        /// <summary>
        /// Builds a square in cell units with half-width range × subdivisions around the origin. It
        /// casts a ray from the origin to every cell on the square's four edges, passing a per-step
        /// gradient and five times that gradient.
        /// </summary>
        private void NaiveLightRadius(Vector2 origin, float range, ref byte[,] lightingData)
        {
            // The cell size is Tile.WIDTH / _lightingSubdivisions in integer division, so the
            // origin is converted into cell units.
            double posX = origin.X / (Tile.WIDTH / _lightingSubdivisions);
            double posY = origin.Y / (Tile.WIDTH / _lightingSubdivisions);

            int xLow = (int)(posX - range * _lightingSubdivisions);
            int xHigh = (int)(posX + range * _lightingSubdivisions);
            int yLow = (int)(posY - range * _lightingSubdivisions);
            int yHigh = (int)(posY + range * _lightingSubdivisions);
            

            int rayStepSize = Tile.WIDTH / _lightingSubdivisions;
            // When Tile.WIDTH divides evenly, this is 255 / (range × subdivisions). For example,
            // range 5 with 2 subdivisions gives 25, and the five-times value is 125.
            int minGradientPerUnit = (int)(255/(range*Tile.WIDTH/ rayStepSize));
            int minGradientPerUnitoverFive = minGradientPerUnit * 5;

            // The four loops cover the top, bottom, left and right edges, so each corner cell
            // receives two rays.
            for (int i = xLow; i <= xHigh; i++)
            {
                NaiveLightRayToTile(origin, i, yLow, minGradientPerUnit, minGradientPerUnitoverFive, rayStepSize, ref lightingData);
                    
            }

            for (int i = xLow; i <= xHigh; i++)
            {
                NaiveLightRayToTile(origin, i, yHigh, minGradientPerUnit, minGradientPerUnitoverFive, rayStepSize, ref lightingData);
            }

            for (int i = yLow; i <= yHigh; i++)
            {
                NaiveLightRayToTile(origin, xLow, i, minGradientPerUnit, minGradientPerUnitoverFive, rayStepSize, ref lightingData);
            }

            for (int i = yLow; i <= yHigh; i++)
            {
                NaiveLightRayToTile(origin, xHigh, i, minGradientPerUnit, minGradientPerUnitoverFive, rayStepSize, ref lightingData);
            }
        }
    }
}
