/*
 * Fills a map with a biome's scenery and starting plant life, and draws the chunk-held parts of it
 * near the player. The generator methods sample random columns and take the top surface tile from
 * GetHighestBlock. They reject spots whose tile ID is wrong or that sit too close to existing
 * trees, bushes, plants, prefabs or items. Background grass and foliage go into this instance's
 * _backgroundObjects list, which Reset clears before rebuilding the grass; bushes, trees, flora,
 * ground scatter and items are handed to the map and its chunks. The constructor must run first,
 * because it loads the biome config and the shared texture the grass sprites use. Most randomness
 * comes from the shared MathUtils.random; only the first foliage pass also draws from a generator
 * seeded with map.Seed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Maps;
using SignsOfLife.XML;
using SignsOfLife.Entities;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Plants;
using SignsOfLife.Types;
using SignsOfLife.Tiles;
using SignsOfLife.Entities.Items;
using SignsOfLife.Flora;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Network;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Background
{
    /**
     * Set of background objects belonging to a single biome.
     * Handles loading and arrangement of background objects.
     */
    class Biome
    {
        /// <summary>
        /// Name given to the constructor.
        /// </summary>
        private string _name;

        /// <summary>
        /// Background objects built by the grass and foliage generators. Reset empties this list,
        /// and the BackgroundObjects property hands out or replaces this same list.
        /// </summary>
        private List<BackgroundObject> _backgroundObjects = new List<BackgroundObject>();

        /// <summary>
        /// Static, so each Biome that is constructed overwrites it for every instance;
        /// GenerateBackgroundGrass draws its strips from whichever texture was loaded last.
        /// </summary>
        public static Texture2D _backgroundObjectsTexture;

        /// <summary>
        /// Config entry loaded by biome name in the constructor.
        /// </summary>
        public BiomeData _biomeData;

        /// <summary>
        /// Flora IDs seeded by GenerateInitialFlora. Each entry first gets three seeding passes,
        /// and then entries are picked uniformly by list index for the extra flora.
        /// </summary>
        List<string> _treeUniqueIDs = new List<string>() {
            "sol.apple_tree",
            "sol.orange_tree",
            "sol.peach_tree",
            "sol.sweety_tree",
            "sol.juicy_tree",
            "sol.bloo_bush",
            "sol.delicious_bush",
            "sol.bana_bush",
            "sol.cotton_fruiting",
            "sol.jiggly_tree",
            "sol.bustnut_bush",
            "sol.buttnut_tree",
            "sol.hard_nut_tree",
            "sol.spray_nut_fruiting",
            "sol.hard_nut_tree",
            "sol.podfruit_tree",
            "sol.corn_fruiting"
        };

        /// <summary>
        /// The config must be loaded before the texture, because the texture path is read from the
        /// loaded biome data.
        /// </summary>
        public Biome(string biomeName)
        {
            _name = biomeName;
            _biomeData = Config.GetBiomeConfigData(biomeName);
            _backgroundObjectsTexture = ContentHandler.GetTexture(_biomeData.BackgroundObjectsTexturePath);
        }

        // Update
        public void Update(GameTime gameTime)
        {

        }

        // Reset
        public void Reset(Map map)
        {
            // Foliage added by GenerateBackgroundFoliage is dropped along with everything else, so
            // only grass remains after a reset unless a foliage pass runs again.
            _backgroundObjects.Clear();

            // Generate background grass
            GenerateBackgroundGrass(map);
        }

        // Draw
        public void DrawStaticBackgroundObjects(SpriteBatch spriteBatch, Map map)
        {
            // Only chunks near the player entity are visited, so the player must exist before
            // drawing. Within each chunk, static entities are submitted before that chunk's ground
            // scatter in the same batch.
            foreach (Chunk chunk in SpaceGame._playerEntity.NearbyChunks)
            {
                // Chunk static entities
                foreach (Entity staticEntity in chunk.StaticEntities)
                {
                    staticEntity.DrawInWorld(spriteBatch);
                }

                // Chunk background scatter
                foreach (BackgroundObject scatter in chunk.GroundScatter)
                {
                    scatter.DrawInWorld(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Walks the same nearby chunks as the static pass, so it also depends on the player
        /// entity's chunk list rather than on a map.
        /// </summary>
        public void DrawTreeLine(SpriteBatch spriteBatch)
        {
            foreach(Chunk chunk in SpaceGame._playerEntity.NearbyChunks)
            {
                foreach(TreeLineFlora treeLineFlora in chunk.TreeLineFloras)
                {
                    treeLineFlora.Draw(spriteBatch);
                }
            }
        }

        // Bushes
        public void PlantBush(Map map, Vector2 baseCenter, int bushID, int health, int remainingFreeGrowTime, int initialFreeFruits)
        {
            // Builds a bush of the given type at baseCenter: health picks the trunk size, and leaf
            // clusters are placed on the trunk's limb tips. The bush is then added to the map and
            // sent to peers. Nothing is placed when no chunk holds the point or the bush data
            // entry is null.
            if(map.GetChunkAtPoint(baseCenter) == null)
            {
                return;
            }

            BushData bushData = BiomeHandler.BushDataDict[bushID];
            if(bushData == null)
            {
                return;
            }

            // get Trunk data
            BushTrunkData trunkData;
            // Health 0, 1 and 2 pick a random small, medium or large trunk variant, and any other
            // value falls back to small. The chosen list must not be empty, since Next(0) returns
            // 0 and indexing an empty list throws.
            switch (health)
            {
                case 0:
                    trunkData = bushData._smallTrunkDatas[MathUtils.random.Next(bushData._smallTrunkDatas.Count)];
                    break;
                case 1:
                    trunkData = bushData._mediumTrunkDatas[MathUtils.random.Next(bushData._mediumTrunkDatas.Count)];
                    break;
                case 2:
                    trunkData = bushData._largeTrunkDatas[MathUtils.random.Next(bushData._largeTrunkDatas.Count)];
                    break;
                default:
                    trunkData = bushData._smallTrunkDatas[MathUtils.random.Next(bushData._smallTrunkDatas.Count)];
                    break;
            }

            // get leaf cluster data
            BushLeafClusterData leafClusterData = null;
            // Bush types with no leaf cluster data get a bare trunk: leafClusterData stays null
            // and the whole leaf step below is skipped.
            if (bushData._leafClusterDatas.Count > 0)
            {
                leafClusterData = bushData._leafClusterDatas[MathUtils.random.Next(0, bushData._leafClusterDatas.Count)];
            }

            // Trunk
            BushTrunkData trunkDat = trunkData;
            // Half the trunks are mirrored, and the same flag mirrors every limb tip position
            // further down.
            bool trunkFlip = false;
            if (MathUtils.random.NextDouble() < 0.5)
            {
                trunkFlip = true;
            }
            Vector2 trunkPos = new Vector2((int)(baseCenter.X - (trunkDat.SpriteBounds.Width / 2)), (int)(baseCenter.Y - trunkDat.SpriteBounds.Height));
            if (trunkFlip)
            {
                float baseWidth = trunkDat.BaseEndX - trunkDat.BaseStartX;
                // Places the trunk so the midpoint of its base strip sits on baseCenter.X; when
                // mirrored, the base starts at Width - BaseEndX. Example: Width 48, BaseStartX 10,
                // BaseEndX 30 and baseCenter.X 100 give a base width of 20 and X = 100 - 18 - 10 =
                // 72. The mirrored base then covers 90 to 110, centered on 100.
                trunkPos = new Vector2((int)(baseCenter.X - (trunkDat.SpriteBounds.Width - trunkDat.BaseEndX) - baseWidth / 2), (int)(baseCenter.Y - trunkDat.SpriteBounds.Height));
            }
            else
            {
                float baseWidth = trunkDat.BaseEndX - trunkDat.BaseStartX;
                // Unmirrored form of the same alignment: with BaseStartX 10, BaseEndX 30 and
                // baseCenter.X 100, X = 100 - 10 - 10 = 80, so the base covers 90 to 110. Y puts
                // the sprite's bottom edge on baseCenter.Y.
                trunkPos = new Vector2((int)(baseCenter.X - trunkDat.BaseStartX - baseWidth / 2), (int)(baseCenter.Y - trunkDat.SpriteBounds.Height));
            }
            BushTrunk trunk = new BushTrunk(trunkDat, trunkPos, trunkFlip);


            // limb tips
            BushLeafClusterData leafDat = leafClusterData;
            List<BushLeafCluster> leafClusters = new List<BushLeafCluster>();
            if (leafDat != null)
            {
                // optional
                int numOptionalTips = trunkDat.OptionalLimbTips.Count;
                // Random.Next(n) returns 0 to n-1, so the count falls between Min and Max-1, and
                // equals Min when the two are equal. Example: Min 2 and Max 5 give 2, 3 or 4
                // clusters. The trunk must list at least that many optional tips, because the
                // shuffled list is indexed up to count-1.
                int numLeafClusters = MathUtils.random.Next(trunkDat.MaxOptionalLeafClusters - trunkDat.MinOptionalLeafClusters) + trunkDat.MinOptionalLeafClusters;
                List<IntPoint> tempTips = new List<IntPoint>();
                tempTips.AddRange(trunkDat.OptionalLimbTips);
                // The tips are copied into tempTips before shuffling, so the shuffle never
                // reorders the list held by trunkDat.
                List<IntPoint> randomsOptionalTips = CollectionUtils.Randomize(tempTips);
                for (int i = 0; i < numLeafClusters; i++)
                {
                    IntPoint tip = randomsOptionalTips[i];

                    Vector2 leafClusterPos;
                    if (!trunkFlip)
                    {
                        leafClusterPos = new Vector2(trunk.Position.X + tip.X, trunk.Position.Y + tip.Y);
                    }
                    else
                    {
                        // On a mirrored trunk the tip's X is reflected across the sprite width, so
                        // clusters follow the flipped limbs.
                        leafClusterPos = new Vector2(trunk.Position.X + trunkDat.SpriteBounds.Width - tip.X, trunk.Position.Y + tip.Y);
                    }
                    // Each offset is uniform from -Dev/2 to +Dev/2; with TipDeviationX 8, a
                    // cluster shifts up to 4 pixels either way.
                    float devX = (float)(MathUtils.random.NextDouble() * trunkDat.TipDeviationX - trunkDat.TipDeviationX / 2.0f);
                    float devY = (float)(MathUtils.random.NextDouble() * trunkDat.TipDeviationY - trunkDat.TipDeviationY / 2.0f);
                    leafClusterPos.X += devX;
                    leafClusterPos.Y += devY;
                    // Scale is uniform between MinScale and MaxScale and is then reduced for
                    // weaker bushes: health 0 halves it and health 1 keeps three quarters. For
                    // example, 1.2 becomes 0.6 at health 0.
                    float scale = (float)MathUtils.random.NextDouble() * (leafDat.MaxScale - leafDat.MinScale) + leafDat.MinScale;
                    switch (health)
                    {
                        case 0:
                            scale *= 0.5f;
                            break;
                        case 1:
                            scale *= 0.75f;
                            break;
                        case 2:
                            scale *= 1.0f;
                            break;
                        default:
                            scale *= 1.0f;
                            break;
                    }

                    bool leafFlip = false;
                    if (MathUtils.random.NextDouble() < 0.5)
                    {
                        leafFlip = true;
                    }

                    // RandAngle is a full spread in degrees centered on zero, converted to
                    // radians: RandAngle 30 gives a tilt between -15 and +15 degrees.
                    float angle = (float)GeomUtils.DegreeToRadian((float)MathUtils.random.NextDouble() * leafDat.RandAngle - leafDat.RandAngle / 2.0f);

                    BushLeafCluster leafCluster = new BushLeafCluster(leafDat, leafClusterPos, scale, leafFlip, angle);
                    leafClusters.Add(leafCluster);
                }

                // required
                int numRequiredTips = trunkDat.RequiredLimbTips.Count;
                // Counted the same way as the optional tips (Min to Max-1), now over
                // RequiredLimbTips. Unlike the optional clusters, these keep their unscaled size
                // at every health value.
                int numRequiredLeafClusters = MathUtils.random.Next(trunkDat.MaxRequiredLeafClusters - trunkDat.MinRequiredLeafClusters) + trunkDat.MinRequiredLeafClusters;
                List<IntPoint> reqTempTips = new List<IntPoint>();
                reqTempTips.AddRange(trunkDat.RequiredLimbTips);
                List<IntPoint> requiredsOptionalTips = CollectionUtils.Randomize(reqTempTips);
                for (int i = 0; i < numRequiredLeafClusters; i++)
                {
                    IntPoint tip = requiredsOptionalTips[i];

                    Vector2 leafClusterPos;
                    if (!trunkFlip)
                    {
                        leafClusterPos = new Vector2(trunk.Position.X + tip.X, trunk.Position.Y + tip.Y);
                    }
                    else
                    {
                        leafClusterPos = new Vector2(trunk.Position.X + trunkDat.SpriteBounds.Width - tip.X, trunk.Position.Y + tip.Y);
                    }
                    float devX = (float)(MathUtils.random.NextDouble() * trunkDat.TipDeviationX - trunkDat.TipDeviationX / 2.0f);
                    float devY = (float)(MathUtils.random.NextDouble() * trunkDat.TipDeviationY - trunkDat.TipDeviationY / 2.0f);
                    leafClusterPos.X += devX;
                    leafClusterPos.Y += devY;
                    float scale = (float)MathUtils.random.NextDouble() * (leafDat.MaxScale - leafDat.MinScale) + leafDat.MinScale;

                    bool leafFlip = false;
                    if (MathUtils.random.NextDouble() < 0.5)
                    {
                        leafFlip = true;
                    }

                    float angle = (float)GeomUtils.DegreeToRadian((float)MathUtils.random.NextDouble() * leafDat.RandAngle - leafDat.RandAngle / 2.0f);

                    BushLeafCluster leafCluster = new BushLeafCluster(leafDat, leafClusterPos, scale, leafFlip, angle);
                    leafClusters.Add(leafCluster);
                }

                // shuffle
                leafClusters = CollectionUtils.Randomize(leafClusters);
            }


            Bush bush = Bush.BushConstructor(trunkDat, map, baseCenter, trunk, leafClusters);
            // initialFreeFruits is the starting count. When remainingFreeGrowTime is positive, the
            // block below replaces it with the number of whole fruit intervals in that time,
            // capped at 10. Example: 250 remaining with 60 per fruit gives 4.
            bush._freeFruits = initialFreeFruits;
            if (remainingFreeGrowTime > 0)
            {
                int potentialFruits = remainingFreeGrowTime / Bush.GetTimeToNextFruit();
                if (potentialFruits > bush._freeFruits)
                {
                    bush._freeFruits = potentialFruits;
                }

                if (potentialFruits > 10)
                {
                    potentialFruits = 10;
                }
                bush._freeFruits = potentialFruits;
            }

            // Set after the fruit count, using the same remaining time that was converted into
            // fruit above.
            bush.SetGrowTimeRemaining(remainingFreeGrowTime);

            // The bush is registered with the map before it is broadcast, so peers receive a bush
            // that already exists locally.
            map.AddBushToWorld(bush, true);
            SteamNetworkServer.SendBushToPeers(bush);
        }

        // Ground scatter
        public void SpawnGroundScatterOnTile(Map map, BiomeData biomeData, string type, double chance, int tileX, int tileY)
        {
            // chance is the spawn probability: NextDouble lies in 0 to 1, so 0.5 spawns about half
            // the time and 1.0 always spawns.
            if (MathUtils.random.NextDouble() > chance)
            {
                return;
            }

            // Picks one object type from the biome's scatter list for this type key, weighted by
            // each entry's weight.
            BackgroundObjectType backgroundObjectType = WeightedRandomization.Choose(
                biomeData.GetGroundScatterTypeList(type).Cast<IWeighted>().ToList(), MathUtils.random) as BackgroundObjectType;

            bool flip = false;
            if(MathUtils.random.NextDouble() < 0.5)
            {
                flip = true;
            }

            // Puts the sprite's base strip at a random spot fully inside the 32-pixel tile.
            // Example: BaseStartX 4, BaseEndX 20 and tileX 10 give a base width of 16, so the base
            // starts at 320 plus 0 to 16, and subtracting 4 turns that into the sprite's left
            // edge. Mirrored sprites subtract Width - BaseEndX instead.
            float baseWidth = backgroundObjectType.BaseEndX - backgroundObjectType.BaseStartX;
            float globalX = 0;
            if (flip)
            {
                globalX = ((float)MathUtils.random.NextDouble() * (32 - baseWidth) + tileX * 32) - (backgroundObjectType.SpriteBounds.Width - backgroundObjectType.BaseEndX);
            }
            else
            {
                globalX = ((float)MathUtils.random.NextDouble() * (32 - baseWidth) + tileX * 32) - backgroundObjectType.BaseStartX;
            }

            // Y rests the sprite's bottom on the top edge of row tileY, so tileY is the tile the
            // scatter stands on.
            BackgroundObject scatter = new GroundScatterObject(
                map,
                globalX,
                tileY * 32 - backgroundObjectType.SpriteBounds.Height,
                biomeData.BackgroundObjectsTexture,
                backgroundObjectType.SpriteBounds,
                flip,
                backgroundObjectType.ImageName);
            // Tile coordinates are stored alongside the pixel position.
            scatter.TileX = tileX;
            scatter.TileY = tileY;

            // Scatter whose center lies left of zero or past the map's right edge is dropped.
            // Otherwise it is stored in the chunk that owns the tile, which is where
            // DrawStaticBackgroundObjects reads it.
            if (scatter.GetGlobalCenter().X < map.GetNumCols() * Tile.TileSize && scatter.GetGlobalCenter().X >= 0)
            {
                map.GetChunkAtTile(tileX, tileY).AddGroundScatter(scatter);
            }
        }



        /// <summary>
        /// Returns the same list instance. Assigning replaces the list that the generators append
        /// to and Reset clears.
        /// </summary>
        public List<BackgroundObject> BackgroundObjects
        {
            get { return _backgroundObjects; }
            set
            {
                _backgroundObjects = value;
            }
        }

        // Generators
        public void GenerateInitialTrees(Map map, float density)
        {
            // Aims for floor(cols * density) trees; for example, 400 columns at density 0.05 give
            // 20.
            int cols = map.GetNumCols();
            int numTrees = (int)Math.Floor(cols * density);
            for (int i = 0; i < numTrees; i++)
            {
                // Get a random point
                int x = MathUtils.random.Next(0, cols);
                // The column's topmost block is the candidate spot. A column whose top tile is not
                // ID 2 uses up a tree slot without a retry.
                int y = map.GetHighestBlock(x);
                if (map.GetTileUnsafe(x, y).TileID != 2) // Don't place trees underground rn, just on grass
                {
                    continue;
                }

                Vector2 loc = new Vector2(x * Tile.TileSize + Tile.TileSize / 2, y * Tile.TileSize);


                // Don't spawn if there's another tree nearby
                bool flag = false;
                // Looks in the chunk at loc and its neighbors for a trunk base within 75 pixels.
                // The inner break only leaves the tree loop, so the flag is tested again to leave
                // the chunk loop.
                foreach (Chunk chunk in map.GetChunkAndSurroundingChunks(loc))
                {
                    foreach(NewTree tree in chunk.NewTrees)
                    {
                        if (GeomUtils.isWithin(tree._trunkBase.Center.X, tree._trunkBase.Center.Y, loc.X, loc.Y, 75f))
                        {
                            flag = true;
                            break;
                        }
                    }

                    if (flag)
                    {
                        break;
                    }
                }

                if (flag)
                {
                    // A crowded spot, like a large tree without room below, undoes the increment.
                    // Such spots do not count toward numTrees, and another column is sampled.
                    i--;
                    continue;
                }

                // Generate tree at that point
                TreeSize size = TreeSize.SMALL;
                // Next(3) returns 0, 1 or 2, so small, medium and large trees have equal odds.
                int sizeChoice = MathUtils.random.Next(3);
                switch (sizeChoice)
                {
                    case 0:
                        size = TreeSize.SMALL;
                        break;
                    case 1:
                        size = TreeSize.MEDIUM;
                        break;
                    case 2:
                        size = TreeSize.LARGE;
                        break;
                }

                // Make sure that there is space for the tree
                // If the tree size is large, need to check three tiles instead
                bool checkedPossible = true;
                if (size == TreeSize.LARGE)
                {
                    // A large tree needs its column and both neighbors inside the map. Each of the
                    // three needs a tile at row y that is not walkable and a walkable tile at row
                    // y-1.
                    for (int cx = x - 1; cx <= x + 1; cx++)
                    {
                        if (cx < 0 || cx >= map.GetNumCols())
                        {
                            checkedPossible = false;
                            break;
                        }

                        if (map.IsTileWalkable(cx, y))
                        {
                            checkedPossible = false;
                            break;
                        }

                        if (!map.IsTileWalkable(cx, y - 1))
                        {
                            checkedPossible = false;
                            break;
                        }
                    }
                }

                if (!checkedPossible)
                {
                    i--;
                    continue;
                }

                // Other checks
                if (!map._permanentBackgroundTiles[y - 1, x].IsAir()) // If there's a prefab background tile, or also a natural tree, don't spawn
                {
                    // Unlike the crowding and room checks, this rejection uses up the slot.
                    continue;
                }

                // Seems okay, add
                // Randomly choose type
                List<TreeData> treeDatas = BiomeHandler.TreeDataDict.Values.ToList();
                // Tree data is picked uniformly from all entries. Any wood type string other than
                // the two handled leaves the species as RUBBER.
                int treeTypeChoice = MathUtils.random.Next(treeDatas.Count);
                TreeData treeData = treeDatas[treeTypeChoice];
                TreeSpecies ts = TreeSpecies.RUBBER;
                switch (treeData._woodTypeString)
                {
                    case "woodland":
                        ts = TreeSpecies.WOOD;
                        break;
                    case "rubber":
                        ts = TreeSpecies.RUBBER;
                        break;
                }

                // Grow, fruit and sap timers are drawn from each entry's min and max before
                // Generate builds the tree at loc in the chosen size. Every seeded tree starts
                // with 10 free fruits.
                NewTree newTree = new NewTree(ts, treeData);
                newTree.SetGrowTimeSeconds(treeData._minGrowSeconds, treeData._maxGrowSeconds);
                newTree.SetGrowFruitTimeSeconds(treeData._minGrowFruitSeconds, treeData._maxGrowFruitSeconds);
                newTree.SetGrowSapTimeSeconds(treeData._minGrowSapSeconds, treeData._maxGrowSapSeconds);
                newTree._freeFruits = 10;
                newTree.Generate(map, loc, size);

                // Add in a chunk at this location
                map.GetChunkAtPoint(loc).AddTree(newTree);

                // Increment it's lastUpdated ticks, so that it doesn't grow when you get there
                newTree._lastUpdateTicks = DateTime.Now.Ticks;
            }

        }

        public void GenerateInitialBushes(Map map, float density)
        {
            // The bush count is a seventh of floor(cols * density); for example, 700 columns at
            // 0.1 give 70, then 10 bushes.
            int cols = map.GetNumCols();
            int numTrees = (int)Math.Floor(cols * density);
            numTrees /= 7;

            bool superValid = false;
            int maxTries = 20;

            int currentTries = 0;

            for (int i = 0; i < numTrees; i++)
            {
                currentTries = 0;
                superValid = false;
                // Each bush gets up to 20 rejected positions before its slot is given up.
                // Non-grass columns also add to the try count.
                while (!superValid && currentTries < maxTries)
                {
                    // Get a random point
                    int x = MathUtils.random.Next(0, cols);
                    int y = map.GetHighestBlock(x);
                    if (map.GetTileUnsafe(x, y).TileID != 2) // Don't place trees underground rn, just on grass
                    {
                        currentTries++;
                        continue;
                    }

                    // loc is the horizontal center of the column at the top edge of its surface
                    // tile, the point the bush grows up from.
                    Vector2 loc = new Vector2(x * Tile.TileSize + Tile.TileSize / 2, y * Tile.TileSize);


                    // Don't spawn if there's another tree or object nearby
                    bool flag = false;
                    // Spacing is checked in three passes per chunk, each with its own radius: tall
                    // static entities, other bushes within 100 pixels, and trees within 150
                    // pixels. Any hit counts as one failed try.
                    List<Chunk> loadedChunks = map.GetChunkAndSurroundingChunks(loc);
                    foreach (Chunk chunk in loadedChunks)
                    {
                        // Big background objects (trees, etc)
                        foreach(BackgroundObject backgroundObject in chunk.StaticEntities)
                        {
                            // Static entities 21 pixels tall or less never block a bush. For
                            // taller ones, the test point is the bottom center and the radius is
                            // half the scaled width plus 50, so a 64-pixel-wide object at scale 1
                            // blocks anything within 82 pixels.
                            if(backgroundObject.Height <= 21)
                            {
                                continue;
                            }

                            Vector2 center = new Vector2(backgroundObject.X + backgroundObject.Width * backgroundObject.Scale / 2, backgroundObject.Y + backgroundObject.Height * backgroundObject.Scale);
                            if (GeomUtils.isWithin(center.X, center.Y, loc.X, loc.Y, backgroundObject.Width * backgroundObject.Scale / 2 + 50f))
                            {
                                flag = true;
                                break;
                            }
                        }

                        if (flag)
                        {
                            break;
                        }

                        // Bushes
                        foreach (Bush bush in chunk.Bushes)
                        {
                            if (GeomUtils.isWithin(bush.BaseCenter.X, bush.BaseCenter.Y, loc.X, loc.Y, 100f))
                            {
                                flag = true;
                                break;
                            }
                        }

                        if (flag)
                        {
                            break;
                        }

                        // new trees
                        foreach (NewTree tree in chunk.NewTrees)
                        {
                            if (GeomUtils.isWithin(tree._trunkBase.Center.X, tree._trunkBase.Center.Y, loc.X, loc.Y, 150f))
                            {
                                flag = true;
                                break;
                            }
                        }

                        if (flag)
                        {
                            break;
                        }
                    }

                    if (flag)
                    {
                        currentTries++;
                        continue;
                    }

                    // Get the bush type
                    int type = -1;
                    while (true)
                    {
                        // Picks a random key from the bush table. Key 3 is accepted only half the
                        // time and is otherwise redrawn, so it comes up about half as often as
                        // each other key.
                        type = BiomeHandler.BushDataDict.ElementAt(MathUtils.random.Next(0, BiomeHandler.BushDataDict.Count)).Key;
                        if (type == 3)
                        {
                            if (MathUtils.random.NextDouble() < 0.5)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (type != -1)
                    {
                        // Each bush gets a random health of 0 to 2, no stored grow time and 5 free
                        // fruits; with zero grow time, PlantBush keeps those 5.
                        PlantBush(map, loc, type, MathUtils.random.Next(0, 3), 0, 5); // not the biggest bush size since otherwise would get too many bushes spawned
                        superValid = true;
                    }
                }
            }
        }


        public void GenerateInitialFlora(Map map)
        {
            int cols = map.GetNumCols();
            // The extra flora count is 4% of the columns, floored; for example, 500 columns give
            // 20.
            int numTrees = (int)Math.Floor(cols * 0.04f);
            int maxTries = 40;
            int initialTreesPerType = 3;

            // Each listed ID first gets three GenerateTree calls with up to 40 attempts each. A
            // call that runs out of attempts places nothing, and its result is ignored.
            foreach (string uniqueID in _treeUniqueIDs)
            {
                for (int j = 0; j < initialTreesPerType; j++)
                {
                    GenerateTree(map, uniqueID, maxTries);
                }
            }

            // The random extra flora added afterwards get only 20 attempts each.
            maxTries = 20;

            for (int i = 0; i < numTrees; i++)
            {
                // IDs for the extra plants are picked uniformly by list index.
                int treeIndex = MathUtils.random.Next(_treeUniqueIDs.Count);
                string uniqueTreeID = _treeUniqueIDs[treeIndex];
                GenerateTree(map, uniqueTreeID, maxTries);
            }
        }

        /// <summary>
        /// Tries random surface columns until one passes, then creates the flora there and returns
        /// true; it returns false once numTries attempts are used. It checks spacing only against
        /// spriter plants and static prefabs, not against trees or bushes.
        /// </summary>
        private bool GenerateTree(Map map, string uniqueTreeID, int numTries)
        {
            int cols = map.GetNumCols();
            // The loop counter goes up when a spot is rejected for crowding. A non-grass
            // column also uses up a try.
            for (int i = 0; i < numTries; )
            {
                // Get a random point
                int x = MathUtils.random.Next(0, cols);
                int y = map.GetHighestBlock(x);
                if (map.GetTileUnsafe(x, y).TileID != 2) // Don't place trees underground rn, just on grass
                {
                    i++;
                    continue;
                }

                Vector2 loc = new Vector2(x * Tile.TileSize + Tile.TileSize / 2, y * Tile.TileSize);


                // Don't spawn if there's another tree or object nearby
                bool flag = false;
                List<Chunk> loadedChunks = map.GetChunkAndSurroundingChunks(loc);
                foreach (Chunk chunk in loadedChunks)
                {
                    // spriter plants
                    foreach (SpriterPlant spriterPlant in chunk._spriterPlants)
                    {
                        // A spot within 150 pixels of any spriter plant's position is rejected.
                        if (GeomUtils.isWithin(spriterPlant.Position.X, spriterPlant.Position.Y, loc.X, loc.Y, 150f))
                        {
                            flag = true;
                            break;
                        }
                    }

                    if (flag)
                    {
                        break;
                    }

                    // prefabs
                    foreach(StaticPrefab prefab in chunk.StaticPrefabs)
                    {
                        float maxSide = prefab.Width;
                        if(prefab.Height > maxSide)
                        {
                            maxSide = prefab.Height;
                        }

                        // The keep-out radius is the prefab's larger side plus four tile widths,
                        // measured from the prefab's center. A prefab 96 wide and 64 tall blocks
                        // points within 96 plus four tiles.
                        float checkR = maxSide + Tile.TileSize * 4;
                        if(GeomUtils.isWithin(loc, prefab.GlobalCenter, checkR))
                        {
                            flag = true;
                            break;
                        }
                    }

                    if (flag)
                    {
                        break;
                    }
                }

                if (flag)
                {
                    i++;
                    continue;
                }

                int variation = MathUtils.random.Next(5);
                // The flora is created at loc, then given a fruit fill and a map-dependent scale
                // before the method reports success.
                SpriterPlant personalFlora = map.CreateFlora(uniqueTreeID, loc.X, loc.Y, 1);
                personalFlora.FillFruits(100);
                personalFlora.CalcScale(map);
                return true;
            }

            return false;
        }

        public void GenerateBackgroundFoliage(Map map)
        {
            // The map-seeded generator drives cluster item counts and positions inside each
            // cluster. The cluster choice, flips and offsets still come from the shared
            // MathUtils.random.
            Random random = new Random(map.Seed);


            int cols = map.GetNumCols();
            // Make background objects at the highest point by using random points
            BiomeData biomeData = BiomeHandler.GetBiomeDataByBiomeType(BiomeType.WOODLAND);
            BiomeData desertBiomeData = BiomeHandler.GetBiomeDataByBiomeType(BiomeType.DESERT);


            // Go down the map in random intervals and place foliage objects
            float x = 0;
            // Walks the map left to right in steps of each chosen cluster's width, centering the
            // cluster on the column under its midpoint. The walk stops once that center column is
            // past the last column.
            while (x < cols * Tile.TileSize)
            {
                BackgroundObjectCluster backgroundObjectCluster = WeightedRandomization.Choose(biomeData.BackgroundObjectClusters.Cast<IWeighted>().ToList(), MathUtils.random) as BackgroundObjectCluster;

                int tileXPlace = (int)((x + backgroundObjectCluster.ClusterWidth / 2) / Tile.TileSize);
                if (tileXPlace >= cols)
                {
                    break;
                }
                int highestBlock = map.GetHighestBlock(tileXPlace);

                // We keep track of the highest block at each location. 
                // That way, we can look left and right at the end to see if any other blocks
                // at that height have the same background as us and can extend a potential grass patch
                int numTiles = (int)(backgroundObjectCluster.ClusterWidth / Tile.TileSize);
                int startTile = tileXPlace - numTiles / 2;
                int endTile = tileXPlace + numTiles / 2;

                // Define the random count of background objects in the group
                int clusterItemCount = random.Next(backgroundObjectCluster.ClusterMinCount, backgroundObjectCluster.ClusterMaxCount);
                int j = 0;

                // Each attempt raises j and lowers tries together, so a cluster makes at most the
                // smaller of its item count and 20 attempts, whether or not anything is placed.
                int tries = 20;
                while (j < clusterItemCount)
                {
                    BiomeData biomeLoaded = biomeData;
                    BackgroundObjectCluster backgroundObjectClusterChosen = backgroundObjectCluster;

                    // Get a random position within the cluster
                    tileXPlace = random.Next(startTile, endTile);
                    highestBlock = map.GetHighestBlock(tileXPlace);
                    int i = tileXPlace;


                    // Get the highest block, to get the closest background block location from the top
                    if (i < map.GetNumCols())
                    {
                        // Air tops and tile ID 2 keep the woodland data. Tile 13 switches to
                        // desert data with a uniformly picked desert cluster. Any other top tile
                        // ends placement for this whole cluster.
                        Tile topBlock = map.GetTileUnsafe(i, highestBlock);

                        // Some specific cases
                        if (topBlock.IsAir()) // If it's air must be a crystal or something
                        {
                        }
                        else if (topBlock.TileID == 13)
                        {
                            biomeLoaded = desertBiomeData;
                            backgroundObjectClusterChosen = biomeLoaded.BackgroundObjectClusters[MathUtils.random.Next(biomeLoaded.BackgroundObjectClusters.Count)];
                        }
                        else if (topBlock.TileID == 2)
                        {

                        }
                        else
                        {
                            j = clusterItemCount;
                            continue;
                        }

                        // Loop from the start of the cluster
                        while (i - 1 > 0)
                        {
                            // Extends the run leftward while the background tile to the left
                            // exists, the background tile above-left is air, and the foreground
                            // tile to the left has the top block's ID. i ends at the leftmost
                            // matching column and stops at column 1.
                            Tile tileLeft = map.getNeighborBackgroundTile(i, highestBlock, TileNeighbor.Left);
                            if (tileLeft.IsAir())
                            {
                                break;
                            }

                            Tile tileLeftTop = map.getNeighborBackgroundTile(i, highestBlock, TileNeighbor.TopLeft);
                            // If we are the top block
                            if (!tileLeftTop.IsAir())
                            {
                                break;
                            }

                            // Make sure that the actual block is the same type
                            Tile tileLeftActual = map.GetTileUnsafe(i - 1, highestBlock);

                            if (tileLeftActual.IsAir())
                            {
                                break;
                            }

                            if (tileLeftActual.TileID != topBlock.TileID)
                            {
                                break;
                            }

                            i--;
                        }

                        int j2;
                        // Same test to the right: j2 ends at the last matching column and never
                        // passes cols-1.
                        for (j2 = tileXPlace; j2 + 1 < cols; j2++)
                        {
                            Tile tileRight = map.getNeighborBackgroundTile(j2, highestBlock, TileNeighbor.Right);
                            if (tileRight.IsAir())
                            {
                                break;
                            }

                            Tile tileRightTop = map.getNeighborBackgroundTile(j2, highestBlock, TileNeighbor.TopRight);
                            // If we are the top block
                            if (!tileRightTop.IsAir())
                            {
                                break;
                            }

                            // Make sure that the actual block is the same type
                            Tile tileRightActual = map.GetTileUnsafe(j2 + 1, highestBlock);
                            if (tileRightActual.IsAir())
                            {
                                break;
                            }

                            if (tileRightActual.TileID != topBlock.TileID)
                            {
                                break;
                            }
                        }

                        // Get the width available
                        int width = (j2 - i) * Tile.TileSize;
                        // width runs from the left edge of column i to the left edge of column j2,
                        // so i = 10 and j2 = 13 give three tile widths. A null result skips
                        // placement for this attempt.
                        BackgroundObjectType back = BiomeHandler.FindFittingBackgroundObject(biomeLoaded, backgroundObjectClusterChosen, width, topBlock);
                        if (back != null)
                        {
                            bool flip = false;
                            if (MathUtils.random.NextDouble() < 0.5)
                            {
                                flip = true;
                            }


                            // The scale is BiomeHandler._lastScale, read right after the lookup.
                            // backWidth is the base strip's width at that scale.
                            float backScale = BiomeHandler._lastScale;
                            float backWidth = (back.BaseEndX - back.BaseStartX) * backScale;

                            float realX = 0;
                            if (flip)
                            {
                                // Uses the same base-inside-the-span placement as ground scatter,
                                // with scaled offsets. The base's left end lands at a random point
                                // from i*TileSize to i*TileSize + width - backWidth, and the
                                // sprite origin is then shifted back by the scaled base offset,
                                // mirrored when flipped.
                                realX = ((float)MathUtils.random.NextDouble() * (width - backWidth) + i * Tile.TileSize) - (back.SpriteBounds.Width - back.BaseEndX) * backScale;
                            }
                            else
                            {
                                realX = ((float)MathUtils.random.NextDouble() * (width - backWidth) + i * Tile.TileSize) - back.BaseStartX * backScale;
                            }

                            // Y stands the scaled sprite on the top edge of surface row
                            // highestBlock.
                            BackgroundObject background = new BackgroundObject(map, realX, highestBlock * Tile.TileSize - back.SpriteBounds.Height * backScale, biomeLoaded.BackgroundObjectsTexture, back.SpriteBounds, backScale, flip, back.ImageName);
                            if (background.GetGlobalCenter().X < map.GetNumCols() * Tile.TileSize && background.GetGlobalCenter().X >= 0)
                            {
                                // Rejects the object when its bottom center lies within 100 pixels
                                // of any object already in _backgroundObjects, including grass
                                // added earlier.
                                Vector2 backgroundCenter = new Vector2(background.Pos.X + background.Width * background.Scale / 2, background.Pos.Y + background.Height * background.Scale);
                                bool flag = true;
                                foreach (BackgroundObject back2 in _backgroundObjects)
                                {
                                    if (GeomUtils.isWithin(backgroundCenter.X, backgroundCenter.Y, back2.X + back2.Width * back2.Scale / 2, back2.Y + back2.Height * back2.Scale, 100f))
                                    {
                                        flag = false;
                                        break;
                                    }
                                }

                                if (flag)
                                {
                                    _backgroundObjects.Add(background);
                                }

                            }
                        }

                        tries--;
                        j++;
                        if (tries <= 0)
                        {
                            break;
                        }
                    }

                }


                x += backgroundObjectCluster.ClusterWidth;
            }
        }


        /// <summary>
        /// Makes cols attempts, each at a random column, with no spacing check between objects. The
        /// object is chosen only by tile and width, since no biome or cluster is passed, and its
        /// texture is looked up in Config by image name instead of a biome texture.
        /// </summary>
        public void GenerateBackgroundFoliage2(Map map)
        {
            int cols = map.GetNumCols();
            for (int j = 0; j < cols; j++)
            {
                // highestBlock2 holds a column index; GetHighestBlock turns it into the row of
                // that column's top block.
                int highestBlock2 = MathUtils.random.Next(cols);
                int highestBlock = map.GetHighestBlock(highestBlock2);

                // We keep track of the highest block at each location. 
                // That way, we can look left and right at the end to see if any other blocks
                // at that height have the same background as us and can extend a potential grass patch
                int i = highestBlock2;
                Tile topBlock = map.GetTileUnsafe(i, highestBlock);
                // Except on the starting asteroid, columns topped by tile 13 are kept only a
                // quarter of the time, and each skip still uses up one iteration.
                if (map.MapGenType != MapGenType.STARTING_ASTEROID)
                {
                    if (!topBlock.IsAir() && topBlock.TileID == 13)
                    {
                        if (MathUtils.random.NextDouble() > 0.25)
                        {
                            continue;
                        }
                    }
                }

                // Same left and right run scan as in GenerateBackgroundFoliage, starting from the
                // sampled column.
                while (i - 1 > 0)
                {
                    Tile tileLeft = map.getNeighborBackgroundTile(i, highestBlock, TileNeighbor.Left);
                    if (tileLeft.IsAir())
                    {
                        break;
                    }

                    Tile tileLeftTop = map.getNeighborBackgroundTile(i, highestBlock, TileNeighbor.TopLeft);
                    // If we are the top block
                    if (!tileLeftTop.IsAir())
                    {
                        break;
                    }

                    // Make sure that the actual block is the same type
                    Tile tileLeftActual = map.GetTileUnsafe(i - 1, highestBlock);

                    if (tileLeftActual.IsAir())
                    {
                        break;
                    }

                    if (tileLeftActual.TileID != topBlock.TileID)
                    {
                        break;
                    }

                    i--;
                }

                int j2;
                for (j2 = highestBlock2; j2 + 1 < cols; j2++)
                {
                    Tile tileRight = map.getNeighborBackgroundTile(j2, highestBlock, TileNeighbor.Right);
                    if (tileRight.IsAir())
                    {
                        break;
                    }

                    Tile tileRightTop = map.getNeighborBackgroundTile(j2, highestBlock, TileNeighbor.TopRight);
                    // If we are the top block
                    if (!tileRightTop.IsAir())
                    {
                        break;
                    }

                    // Make sure that the actual block is the same type
                    Tile tileRightActual = map.GetTileUnsafe(j2 + 1, highestBlock);
                    if (tileRightActual.IsAir())
                    {
                        break;
                    }

                    if (tileRightActual.TileID != topBlock.TileID)
                    {
                        break;
                    }
                }

                // Get the width available
                int width = (j2 - i) * Tile.TileSize;
                BackgroundObjectType back = BiomeHandler.FindFittingBackgroundObject(null, null, width, topBlock);
                if (back != null)
                {
                    bool flip = false;
                    if (MathUtils.random.NextDouble() < 0.5)
                    {
                        flip = true;
                    }


                    float backScale = BiomeHandler._lastScale;
                    float backWidth = (back.BaseEndX - back.BaseStartX) * backScale;

                    float realX = 0;
                    if (flip)
                    {
                        realX = ((float)MathUtils.random.NextDouble() * (width - backWidth) + i * Tile.TileSize) - (back.SpriteBounds.Width - back.BaseEndX) * backScale;
                    }
                    else
                    {
                        realX = ((float)MathUtils.random.NextDouble() * (width - backWidth) + i * Tile.TileSize) - back.BaseStartX * backScale;
                    }

                    // The texture comes from Config's name-to-texture table keyed by the object's
                    // ImageName.
                    BackgroundObject background = new BackgroundObject(map, realX, highestBlock * Tile.TileSize - back.SpriteBounds.Height * backScale, Config._backgroundObjectName2Texture[back.ImageName], back.SpriteBounds, backScale, flip, back.ImageName);

                    if (background.GetGlobalCenter().X < map.GetNumCols() * Tile.TileSize && background.GetGlobalCenter().X >= 0)
                    {
                        // The only condition here is that the center lies within the map width;
                        // nearby objects do not block placement.
                        _backgroundObjects.Add(background);
                    }
                }
            }
        }

        /// <summary>
        /// Scans columns left to right and covers runs of same-height ID 2 tops with grass strips.
        /// Every four consecutive columns get one _woodlandGrass128 strip. A run ended by a
        /// non-grass column leaves a _woodlandGrass32 or _woodlandGrass64 strip for its last one or
        /// two uncovered columns.
        /// </summary>
        public void GenerateBackgroundGrass(Map map)
        {
            // grassLength counts the current run's columns not yet covered by a strip.
            // lastFoundBlock holds the previous column's top row, which a run must match to
            // continue.
            int grassLength = 0;
            int lastFoundBlock = 0;
            bool waitingForGrassPatch = false;

            for (int i = 0; i < map.GetNumCols(); i++)
            {
                int highestBlock = map.GetHighestBlock(i);
                Tile tile = map.GetTileUnsafe(i, highestBlock);
                bool flip = false;
                if (MathUtils.random.NextDouble() < 0.5)
                {
                    flip = true;
                }

                // Some specific cases
                if (tile.TileID == 2)
                {
                    if (!waitingForGrassPatch)
                    {
                        grassLength = 1;
                        waitingForGrassPatch = true;
                    }
                    else if (highestBlock != lastFoundBlock) // If the tile is at a different height
                    {
                        // A height change restarts the count at this column, and columns counted
                        // at the old height get no strip.
                        grassLength = 1;
                    }
                    else // We are continuing the patch
                    {
                        grassLength++;

                        // Test the limits
                        if (grassLength == 4)
                        {
                            // Example: grass at one height in columns 5 to 8 reaches length 4 at i
                            // = 8, so the strip starts at column i - 3 = 5 and stands on row
                            // highestBlock. The count returns to 0 while the patch stays open, so
                            // the next column starts a new group of four.
                            BackgroundObject backgroundObject = new BackgroundObject(map, (i - 3) * Tile.TileSize, highestBlock * Tile.TileSize - Graphics._woodlandGrass128.Height, _backgroundObjectsTexture, Graphics._woodlandGrass128, 1, flip, "woodland_grass_parallax128");
                            _backgroundObjects.Add(backgroundObject);
                            grassLength = 0;
                        }
                    }
                }

                // Past the limits
                // We know we're not a patch continue. 
                else
                {
                    // Make the background image for the previous grass patch
                    if (waitingForGrassPatch)
                    {
                        BackgroundObject backgroundObject;
                        // Only leftover lengths 1 and 2 get a strip here, placed back from the
                        // current column and standing on lastFoundBlock, the height of the run
                        // that just ended. Other lengths add nothing.
                        switch (grassLength)
                        {
                            case 1:
                                backgroundObject = new BackgroundObject(map, (i - 1) * Tile.TileSize, lastFoundBlock * Tile.TileSize - Graphics._woodlandGrass32.Height, _backgroundObjectsTexture, Graphics._woodlandGrass32, 1, flip, "woodland_grass_parallax32");
                                _backgroundObjects.Add(backgroundObject);
                                break;
                            case 2:
                                backgroundObject = new BackgroundObject(map, (i - 2) * Tile.TileSize, lastFoundBlock * Tile.TileSize - Graphics._woodlandGrass64.Height, _backgroundObjectsTexture, Graphics._woodlandGrass64, 1, flip, "woodland_grass_parallax64");
                                _backgroundObjects.Add(backgroundObject);
                                break;
                        }

                        grassLength = 0;
                        waitingForGrassPatch = false;
                    }
                }

                // Updated on every column, grass or not, so the next column compares against this
                // one's height.
                lastFoundBlock = highestBlock;
            }
        }

        /// <summary>
        /// Gives every tile with ID 2, GRASS covering and air directly above, at any depth, a 50%
        /// chance of one woodland grass scatter object. Here y walks columns and x2 walks rows, so
        /// both GetTileUnsafe and SpawnGroundScatterOnTile receive the column first. Row 0 is
        /// skipped because it has no tile above it.
        /// </summary>
        public void GenerateInitialGroundScatter(Map map)
        {
            int cols = map.GetNumCols();
            int rows = map.GetNumRows();
            BiomeData biomeData = BiomeHandler.GetBiomeDataByBiomeType(BiomeType.WOODLAND);
            for (int y = 0; y < cols; y++)
            {
                for (int x2 = 0; x2 < rows; x2++)
                {
                    Tile tile = map.GetTileUnsafe(y, x2);
                    if (x2 - 1 >= 0)
                    {
                        Tile tileAbove = map.GetTileUnsafe(y, x2 - 1);
                        if (tileAbove.IsAir())
                        {
                            if (!tile.IsAir() && tile.TileID == 2)
                            {
                                if (tile.CoveringType == CoveringType.GRASS)
                                {
                                    SpawnGroundScatterOnTile(map, biomeData, "grass", 0.5, y, x2);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Ground scatter item generation
        public void GenerateItemGroundScatter(Map map, TG_Old terrainGenerator)
        {
            // Counts scale with map size in whole 64-tile blocks, by integer division. A map 256
            // columns by 128 rows gives multipliers 4 and 2, so 20 surface rocks, 16 herbs and
            // 1024 stone-rock samples; maps under 64 columns get no surface rocks or herbs.
            int baseItemCaps = 5;

            int sizeMultiplierX = map.GetNumCols() / 64;
            int sizeMultiplierY = map.GetNumRows() / 64;

            int numItems = baseItemCaps * sizeMultiplierX;
            // The 10000-try budget is shared by all surface rocks. Once it is spent, each
            // remaining rock is still created, but its loop exits at once and the rock is never
            // added.
            int tries = 10000;

            // Spawn surface rocks
            for (int i = 0; i < numItems; i++)
            {
                InventoryItem item = InventoryItemHandler.GetNewItemByItemType(GetRandomRockType());

                bool flag = false;
                while (!flag)
                {
                    tries--;
                    if (tries <= 0)
                    {
                        break;
                    }

                    // Each try picks a random pixel X across the map width and rests the rock's
                    // bottom on the top block of that column.
                    float xpos = (float)MathUtils.random.NextDouble() * (map.GetNumCols() * Tile.TileSize);
                    int tileX = (int)(xpos / 32);
                    int bottomtile = map.GetHighestBlock(tileX);
                    item.X = xpos;
                    item.Y = bottomtile * Tile.TileSize - item.Height;
                    // The prefab test probes half a tile below the rock's bottom center, inside
                    // the block it rests on. After that, any item within four tiles of the rock's
                    // center in the surrounding chunks rejects the spot.
                    Vector2 center = new Vector2(item.X + item.Width / 2, item.Y + item.Height / 2);

                    // Check not against a prefab, don't wanna spawn items inside of them
                    if (terrainGenerator.IsPointPrefabOccupied(new Vector2(item.X + item.Width / 2, item.Y + item.Height + Tile.TileSize / 2)))
                    {
                        continue;
                    }

                    // Check not against too many objects
                    bool item_flag = false;
                    foreach (Chunk chunk in map.GetChunkAndSurroundingChunks(center))
                    {
                        foreach (InventoryItem inventoryItem in chunk.InventoryItems)
                        {
                            Vector2 center2 = new Vector2(inventoryItem.X + inventoryItem.Width / 2, inventoryItem.Y + inventoryItem.Height / 2);
                            if (GeomUtils.isWithin(center2, center, Tile.TileSize * 4))
                            {
                                item_flag = true;
                                break;
                            }
                        }

                        if (item_flag)
                        {
                            break;
                        }
                    }

                    if (item_flag)
                    {
                        continue;
                    }

                    // Passes all the tests, spawn here
                    map.ForceAddItem(item);
                    flag = true;
                }
            }

            // Spawn herbs at top
            int numHerbs = 4 * sizeMultiplierX;
            for (int i = 0; i < numHerbs; i++)
            {
                // Each herb gets a single try: if the column's top tile is not ID 2 or 1110, that
                // herb is lost. Catalyst and remedial herbs have even odds, and the herb rests on
                // the top block with no spacing or prefab check.
                float xpos = (float)MathUtils.random.NextDouble() * (map.GetNumCols() * Tile.TileSize);
                int tileX = (int)(xpos / 32);
                int bottomtile = map.GetHighestBlock(tileX);
                Tile tile = map.GetTileUnsafe(tileX, bottomtile);
                if (tile.TileID != 2 && tile.TileID != 1110)
                {
                    continue;
                }

                // decide type
                InventoryItemType herbType = InventoryItemType.HERB_CATALYST;
                if (MathUtils.random.NextDouble() < 0.5)
                {
                    herbType = InventoryItemType.HERB_REMEDIAL;
                }

                if (herbType == InventoryItemType.NULL)
                {
                    continue;
                }

                InventoryItem item = InventoryItemHandler.GetNewItemByItemType(herbType);
                item.X = xpos;
                item.Y = bottomtile * Tile.TileSize - item.Height;
                map.ForceAddItem(item);
            }

            // Spawn a bunch of rocks on stone tiles that have air above them
            int numBGRocks = 128 * sizeMultiplierX * sizeMultiplierY;
            // Samples random tiles anywhere in the map, and only a tile with ID 3 below row 0 and
            // air directly above gets a rock, centered on the tile and resting on its top edge.
            // Failed samples are not retried, so numBGRocks is an upper bound.
            for (int i = 0; i < numBGRocks; i++)
            {
                int tileX = MathUtils.random.Next(map.GetNumCols());
                int tileY = MathUtils.random.Next(map.GetNumRows());

                Tile tile = map.GetTileUnsafe(tileX, tileY);
                if (tile.IsAir() || tile.TileID != 3)
                {
                    continue;
                }

                if (tileY - 1 < 0)
                {
                    continue;
                }

                Tile above = map.GetTileUnsafe(tileX, tileY - 1);
                if (!above.IsAir())
                {
                    continue;
                }

                // decide type
                InventoryItemType rockType = GetRandomRockType();
                if (rockType == InventoryItemType.NULL)
                {
                    continue;
                }

                InventoryItem item = InventoryItemHandler.GetNewItemByItemType(rockType);
                item.X = tileX * Tile.TileSize + Tile.TileSize / 2 - item.Width / 2;
                item.Y = tileY * Tile.TileSize - item.Height;
                map.ForceAddItem(item);
            }
        }

        private InventoryItemType GetRandomRockType()
        {
            // Next(2) returns 0 or 1, so grey rock and flint each come up half the time.
            switch (MathUtils.random.Next(2))
            {
                case 0:
                    return InventoryItemType.GREY_ROCK;
                case 1:
                    return InventoryItemType.FLINT;
                default:
                    return InventoryItemType.NULL;
            }
        }

    }
}
