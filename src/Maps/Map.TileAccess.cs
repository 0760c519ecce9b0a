/*
 * Reads and writes the map's tile grids and hosts spawning and search helpers built on them.
 * Foreground tiles live in _foregroundTiles, indexed [row, column], with columns wrapped by
 * MathUtils.LoopInt and rows bounds-checked. SetTile is the main write path: it stores the tile,
 * clears covering on the tile in row y + 1, refreshes the highest-block cache, and flags the 3x3
 * neighbourhood for recalculation. When not connected to a remote server, it also runs the server
 * and client change handlers and can broadcast the change to peers. GenerateInitialGrass reads
 * _highestBlockData, so CalculateHighestBlocks has to fill it first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using SignsOfLife;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Particles;
using SignsOfLife.Flora;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.XML;
using SignsOfLife.Types;
using SignsOfLife.Entities;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

using Lidgren.Network;
using Steamworks;
using SignsOfLife.Network;

namespace SignsOfLife.Maps
{
    internal partial class Map
    {
        /// <summary>
        /// Builds both background layers column by column. A band of backgroundHeight rows starting
        /// at the surface altitude is filled from the terrain generator, with a nonzero
        /// BackgroundTerrainTileIDs entry taking priority. Rows below the band take only nonzero
        /// pre-set background IDs and positive permanent IDs from mapArray. Rows above the altitude
        /// are left untouched. Example: altitude 120 gives a generated band over rows 120..169, and
        /// array-driven tiles from row 170 down.
        /// </summary>
        private void ProcessBackgroundTiles(short[,] mapArray, TerrainGeneratorShared.WorldGenDetails foregroundWGD, TerrainGeneratorShared.WorldGenDetails backgroundWGD,
            TerrainGeneratorShared.TerrainGenerator terrainGenerator, TerrainGeneratorShared.WorldGenPasses.WGP_SimplexHeight heightPass)
        {
            int numCols = this.WORLD_GEN_WIDTH, numRows = this.WORLD_GEN_HEIGHT;
            int backgroundHeight = 50;

            for (int i = 0; i < numCols; i++)
            {
                // Topmost surface row for this column according to the simplex height pass; the
                // band below it is measured from here.
                int altitude = heightPass.CalculateHighestTileYAtX(i);
                int backgroundStartHeight = altitude + backgroundHeight;

                for (int j = altitude; j < backgroundStartHeight; j++)
                {
                    short tileID = terrainGenerator.GenerateBlockAt(i, j, foregroundWGD, true);
                    // A nonzero pre-set background ID overrides the generated block, so zero means
                    // "no override" here.
                    if (foregroundWGD.BackgroundTerrainTileIDs[j, i] != 0)
                    {
                        tileID = foregroundWGD.BackgroundTerrainTileIDs[j, i];
                    }
                    TileData tileData = Config.GetTileConfigData(tileID);
                    this._modifiableBackgroundTiles[j, i] = new Tile(tileData);
                }

                // Below the generated band, modifiable background tiles are set only where an ID
                // was pre-assigned, so other cells keep whatever they held before.
                for (int j = backgroundStartHeight; j < numRows; j++)
                {
                    short tileID = foregroundWGD.BackgroundTerrainTileIDs[j, i];
                    if(tileID != 0)
                    {
                        TileData tileData = Config.GetTileConfigData(tileID);
                        this._modifiableBackgroundTiles[j, i] = new Tile(tileData);
                    }

                    // Permanent background is read from mapArray only in this lower region; values
                    // of zero or less leave the cell unset.
                    short permanentBGTileID = mapArray[j, i];
                    if (permanentBGTileID > 0)
                    {
                        TileData tileData = Config.GetTileConfigData(permanentBGTileID);
                        this._permanentBackgroundTiles[j, i] = new Tile(tileData);
                    }
                }
            }
        }

        /// <summary>
        /// Returns neighbours in the order left, right, row y + 1, row y - 1, so the list holds two
        /// to four tiles. Left and right always exist because columns wrap against mapWidth.
        /// Vertical neighbours are added only when their tests pass: the upper one needs tileY - 1
        /// &gt; 0, so for tileY = 1 the row-0 tile is not added.
        /// </summary>
        public List<Tile> GetNeighborTiles(int tileX, int tileY, Tile[,] tileData, int mapWidth, int mapHeight)
        {
            List<Tile> neighborTiles = new List<Tile>();
            Tile tile;

            int leftX = MathUtils.LoopInt(mapWidth, (tileX-1)), rightX = MathUtils.LoopInt(mapWidth, (tileX+1));

            tile = tileData[tileY, leftX];
            neighborTiles.Add(tile);

            tile = tileData[tileY, rightX];
            neighborTiles.Add(tile);

            if ((tileY + 1) < mapHeight)
            {
                tile = tileData[tileY + 1, tileX];
                neighborTiles.Add(tile);
            }

            if ((tileY - 1) > 0)
            {
                tile = tileData[tileY - 1, tileX];
                neighborTiles.Add(tile);
            }

            return neighborTiles;
        }

        /// <summary>
        /// Fills two per-column caches with the first row, scanning downward, whose tile is neither
        /// walkable nor light-passing. _highestBlockData is searched from skipTilesLighting down to
        /// the bottom. If no such tile exists in a column, its entry keeps its previous value.
        /// _skipTilesHighestBlockData is searched only in rows above skipTilesLighting and defaults
        /// to skipTilesLighting. Example: with a skip of 10, a solid tile at row 4 stores 4, and no
        /// solid tile stores 10.
        /// </summary>
        public void CalculateHighestBlocks()
        {
            int numCols = this.WORLD_GEN_WIDTH, numRows = this.WORLD_GEN_HEIGHT;

            int skipTilesLighting = TG_Old.GetSkipTilesLighting(this.MapGenType);

            for (int x = 0; x < numCols; x++)
            {
                for (int y = skipTilesLighting; y < numRows; y++)
                {
                    if (!this.IsTileWalkable(x, y) && !this.IsTileAllowLight(x, y))
                    {
                        _highestBlockData[x] = y;
                        break;
                    }
                }
            }

            for (int x = 0; x < numCols; x++)
            {
                // Default written before the search so a column with no blocking tile above the
                // skip row records the skip row itself.
                _skipTilesHighestBlockData[x] = skipTilesLighting;

                for (int y = 0; y < skipTilesLighting; y++)
                {
                    if (!this.IsTileWalkable(x, y) && !this.IsTileAllowLight(x, y))
                    {
                        _skipTilesHighestBlockData[x] = y;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores, per column, the first non-air permanent background row found scanning downward.
        /// A column with no such tile leaves its entry unchanged.
        /// </summary>
        public void CalculateHighestPermanentBlocks()
        {
            int numCols = this.WORLD_GEN_WIDTH, numRows = this.WORLD_GEN_HEIGHT;

            for (int x = 0; x < numCols; x++)
            {
                int y = 0;
                for (y = 0; y < numRows; y++)
                {
                    Tile tile = _permanentBackgroundTiles[y, x];
                    if (!tile.IsAir())
                    {
                        _highestPermanentBlockData[x] = y;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Puts a grass covering on each column's surface tile, using the row cached in
        /// _highestBlockData. Only tiles with ID 2 or 50 are covered. The tile is stored back into
        /// the grid after its CoveringType changes.
        /// </summary>
        public void GenerateInitialGrass()
        {
            int numCols = this.WORLD_GEN_WIDTH, numRows = this.WORLD_GEN_HEIGHT;

            for (int i = 0; i < numCols; i++)
            {
                int tileY = _highestBlockData[i];
                Tile tile = _foregroundTiles[tileY, i];
                if (!tile.IsAir())
                {
                    if (tile.TileID == 2 || tile.TileID == 50)
                    {
                        tile.CoveringType = CoveringType.GRASS;
                        _foregroundTiles[tileY, i] = tile;
                    }
                }
            }

        }

        /// <summary>
        /// Only static prefabs listed near the tile's chunk, and flagged OccupiesTile, are
        /// consulted. A tile whose chunk cannot be found counts as unoccupied.
        /// </summary>
        public bool IsTileOccupied(int tileX, int tileY)
        {
            Chunk chunk = GetChunkAtTile(tileX, tileY);
            if (chunk == null)
                return false;

            // Check static prefabs
            foreach (StaticPrefab staticPrefab in chunk.NearbyStaticPrefabs)
            {
                if (staticPrefab.OccupiesTile && staticPrefab.IsTileOccupied(tileX, tileY))
                    return true;
            }
            
            return false;
        }

        public int GetNumCols()
        {
            return WORLD_GEN_WIDTH;
        }

        public int GetNumRows()
        {
            return WORLD_GEN_HEIGHT;
        }

        /// <summary>
        /// Linear nearest-plant search over the position's chunk and its surrounding chunks only.
        /// It returns null when they hold no plants. Because the comparison is strict, the first
        /// plant found wins a tie.
        /// </summary>
        public SpriterPlant GetNearestFlora(float posX, float posY)
        {
            Vector2 target = new Vector2(posX, posY);

            float minDistance = float.MaxValue;
            SpriterPlant nearestPlant = null;

            List<Chunk> chunkAndSurrounding = GetChunkAndSurroundingChunks(new Vector2(posX, posY));
            foreach (Chunk chunk in chunkAndSurrounding)
            {
                for (int i = 0; i < chunk._spriterPlants.Count; i++)
                {
                    SpriterPlant sPlant = chunk._spriterPlants[i];
                    float distance = GeomUtils.distance(target, sPlant.Position);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestPlant = sPlant;
                    }
                }
            }

            return nearestPlant;
        }

        /// <summary>
        /// Matches static prefabs by the type resolved from structureID and by distance from their
        /// GlobalCenter. Only the location's chunk and its surrounding chunks are searched, so a
        /// large pixelRange cannot reach beyond them.
        /// </summary>
        public List<StaticPrefab> GetNearbyStructures(Vector2 location, string structureID, float pixelRange)
        {
            StaticPrefabType structureType = StaticPrefab.GetPrefabType(structureID);
            List<StaticPrefab> nearbyOutposts = new List<StaticPrefab>();

            List<Chunk> chunkAndSurrounding = GetChunkAndSurroundingChunks(location);
            foreach (Chunk c in chunkAndSurrounding)
            {
                foreach (StaticPrefab sp in c.StaticPrefabs)
                {
                    if (sp.StaticPrefabType == structureType && GeomUtils.isWithin(location, sp.GlobalCenter, pixelRange))
                        nearbyOutposts.Add(sp);
                }
            }

            return nearbyOutposts;
        }

        /// <summary>
        /// A null ID yields 20. Any other ID is hashed into the integer type ID used as the cache
        /// key by the overload below.
        /// </summary>
        public int GetFloraBaseWidth(string floraStringID)
        {
            if (floraStringID == null)
                return 20;

            int floraTypeID = StringUtils.GetHashedIntFromString(floraStringID);
            return this.GetFloraBaseWidth(floraTypeID);
        }

        /// <summary>
        /// Caches stump base widths per flora type. On a cache miss, TryGetValue leaves baseWidth
        /// at 0, the key check confirms the miss, and the width is read from the loaded flora and
        /// cached. A key that is present is returned as stored, even when its value is zero or
        /// negative.
        /// </summary>
        public int GetFloraBaseWidth(int floraTypeID)
        {
            int baseWidth = -1;
            _baseWidthByType.TryGetValue(floraTypeID, out baseWidth);
            if (baseWidth <= 0 && !_baseWidthByType.ContainsKey(floraTypeID))
            {
                SpriterPlant newPlant = Config.GetExistingLoadedFlora(floraTypeID);
                _baseWidthByType.Add(floraTypeID, newPlant.StumpBaseWidth);
                return newPlant.StumpBaseWidth;
            }
            return baseWidth;
        }

        /// <summary>
        /// The string must name a LivingEntityType member; Enum.TryParse is case-sensitive by
        /// default and also accepts numeric strings. Returns null when the parsed type is NULL or
        /// when CreateNew returns null.
        /// </summary>
        public LivingEntity SpawnCreature(string creatureStringID)
        {
            LivingEntity entity = null;
            LivingEntityType livingEntityType = LivingEntityType.NULL;
            bool successfulParse = Enum.TryParse(creatureStringID, out livingEntityType);
            if (livingEntityType != LivingEntityType.NULL)
            {
                LivingEntity newEntity = LivingEntity.CreateNew(livingEntityType);
                if (newEntity != null)
                {
                    return newEntity;
                }
            }
            return entity;
        }

        /// <summary>
        /// Resolves a projectile name in two steps. Data-defined projectiles are looked up by the
        /// hashed string. Otherwise the name is parsed as a ProjectileType and the enum value is
        /// passed as the type ID. Both paths share the integer overload, so hashed IDs and enum
        /// values feed the same lookup. Returns null when neither step matches.
        /// </summary>
        public Projectile CreateProjectile(string projectileStringID, float posX, float posY, float velX, float velY)
        {
            bool successfulParse;
            int projectileTypeID = StringUtils.GetHashedIntFromString(projectileStringID);
            if (Config._dataProjectileByTypeID.ContainsKey(projectileTypeID))
            {
                return this.CreateProjectile(projectileTypeID, posX, posY, velX, velY);
            }
            else
            {
                ProjectileType projectileType = ProjectileType.ARROW;   // Default to arrow, of course
                successfulParse = Enum.TryParse(projectileStringID, out projectileType);
                if (successfulParse)
                {
                    return this.CreateProjectile((int)projectileType, posX, posY, velX, velY);
                }
            }

            return null;
        }

        /// <summary>
        /// A data-loaded projectile from Config takes precedence and only receives position and
        /// velocity. Otherwise the ID is cast to ProjectileType and a built-in class is
        /// constructed, most of them with a 5 by 5 size and a 1f final argument. IDs with no
        /// matching case return null.
        /// </summary>
        public Projectile CreateProjectile(int projectileTypeID, float posX, float posY, float velX, float velY)
        {
            SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles.LoadedProjectile newLoadedProjectile = Config.GetNewLoadedProjectile(projectileTypeID);
            if (newLoadedProjectile != null)
            {
                newLoadedProjectile.Pos = new Vector2(posX, posY);
                newLoadedProjectile.Velocity = new Vector2(velX, velY);
                return newLoadedProjectile;
            }
            else
            {
                Vector2 pos = new Vector2(posX, posY);
                Vector2 velocity = new Vector2(velX, velY);
                ProjectileType projectileType = (ProjectileType)projectileTypeID;
                switch (projectileType)
                {
                    case ProjectileType.PUPA_SPIT:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.PupaSpit(pos.X, pos.Y, velocity, null);
                    case ProjectileType.SHOTGUN_PELLET:
                        return new ShotgunPellet(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_9MM:
                        return new Round_9mm(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_9MM_HIGHVELOCITY:
                        return new Round_9mmHighVelocity(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    // All clod types share one factory that receives the projectile type and
                    // builds the matching clod.
                    case ProjectileType.DIRT_CLOD:
                        return MaterialGolem.GetNewClod(projectileType, pos, velocity, null);
                    case ProjectileType.GRASS_CLOD:
                        return MaterialGolem.GetNewClod(projectileType, pos, velocity, null);
                    case ProjectileType.STONE_CLOD:
                        return MaterialGolem.GetNewClod(projectileType, pos, velocity, null);
                    case ProjectileType.XENITE_CLOD:
                        return MaterialGolem.GetNewClod(projectileType, pos, velocity, null);
                    case ProjectileType.XENITE_LOBBER_PROJECTILE:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.XeniteLobberProjectile(pos.X, pos.Y, velocity, null);
                    case ProjectileType.CRAWLER_DART:
                        return new CrawlerDart(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_357:
                        return new Round_357(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_308:
                        return new Round_308(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_556:
                        return new Round_556(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_45ACP:
                        return new Round_45ACP(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_22LR:
                        return new Round_22LR(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ROUND_700:
                        return new Round_700(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ANT_GOO_DRIP:
                        return new AntGooDrip(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ANT_QUEEN_SPIT_GLOB:
                        return new AntQueenSpitGlob(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.BANGSNAP:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.Bangsnap(pos.X, pos.Y, velocity, null);
                    case ProjectileType.BLOW_DART:
                        return new SignsOfLife.Entities.DugletteBlowDart(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.BOTTLEROCKET:
                        return new Projectile_BottleRocket(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.ENERGY_EGG:
                        return new EnergyEgg(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.SAP_FLARE:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.SapFlare(pos.X, pos.Y, velocity, null);
                    case ProjectileType.AMBER_FLARE:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.AmberFlare(pos.X, pos.Y, velocity, null);
                    case ProjectileType.GAUSS_SLUG:
                        return new GaussSlug(pos.X, pos.Y, 5, 5, velocity, null, 1f);
                    case ProjectileType.LAUNCHER_GRENADE:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.LauncherGrenade(pos.X, pos.Y, velocity, null);
                    case ProjectileType.ROCKET:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.Rocket(pos.X, pos.Y, velocity, null);
                    case ProjectileType.POPPER_PELLET:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.PopperPellet(pos.X, pos.Y, velocity, null);
                    case ProjectileType.SPORE_POISON:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.SporePoison(pos.X, pos.Y, velocity, null);
                    case ProjectileType.XENOSTONE_BOULDER_EXPLOSIVE:
                        return new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.XenostoneBoulderExplosive(pos.X, pos.Y, velocity, null);
                    default:
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the host creates flora; on any other peer this returns null without side effects.
        /// The plant gets randomized type values when it has a FloraType. It then starts growing at
        /// growthPercent, is added to the world, and is sent to peers. Returns null when no flora
        /// is loaded under floraStringID.
        /// </summary>
        public SpriterPlant CreateFlora(string floraStringID, float posX, float posY, float growthPercent = 0.0f)
        {
            if (!NetworkUtils.IsHost)
                return null;

            SpriterPlant newPlant = Config.GetNewLoadedFloraByUniqueID(floraStringID);
            if (newPlant != null)
            {
                if (newPlant.FloraType != null)
                    newPlant.SetFloraTypeValuesRandomly();

                newPlant.Position = new Vector2(posX, posY);
                newPlant.StartGrowing(growthPercent);
                AddSpriterPlantToWorld(newPlant, true);

                SteamNetworkServer.SendFloraToPeers(newPlant);
            }
            return newPlant;
        }

        /// <summary>
        /// Finds a living entity within pixelRange of position, optionally requiring line of sight.
        /// Mobs come only from the NearbyMobs of the chunk at position, while players come from the
        /// full Players list. Both searches are skipped when no chunk is found there, and the
        /// result is then null. With random set, every qualifying candidate is collected and one is
        /// picked uniformly. Otherwise the closest one is kept.
        /// </summary>
        public LivingEntity FindTarget(Vector2 position, float pixelRange, bool requireLOS, bool findMobs, bool findPlayers, bool random, LivingEntity ignoreEntity = null)
        {
            LivingEntity threat = null;
            float minDistance = float.MaxValue;

            Chunk chunk = GetChunkAtPoint(position);

            List<LivingEntity> validMobs = null;
            if (random)
            {
                // The candidate list exists only in random mode; the non-random path tracks the
                // nearest entity instead.
                validMobs = new List<LivingEntity>();
            }

            if (chunk != null)
            {
                if (findMobs)
                {
                    foreach (LivingEntity l in chunk.NearbyMobs)
                    {
                        // ignoreEntity is only compared against mobs, never against players.
                        if (l != ignoreEntity)
                        {
                            if (GeomUtils.isWithin(position, l.CurGlobalCenter, pixelRange))
                            {
                                // The range test runs before the line-of-sight test, so LOS is
                                // evaluated only for entities already in range.
                                bool hasLOS = (requireLOS) ? this.IsLineOfSight(position, l.CurGlobalCenter) : true;
                                if (hasLOS)
                                {
                                    if (random)
                                    {
                                        validMobs.Add(l);
                                    }
                                    else
                                    {
                                        float distance = GeomUtils.distance(position, l.CurGlobalCenter);
                                        if (distance < minDistance)
                                        {
                                            threat = l;
                                            minDistance = distance;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (findPlayers)
                {
                    for (int i = 0; i < this.Players.Count; i++)
                    {
                        PlayerEntity l = Players[i];
                        if (GeomUtils.isWithin(position, l.CurGlobalCenter, pixelRange))
                        {
                            bool hasLOS = (requireLOS) ? this.IsLineOfSight(position, l.CurGlobalCenter) : true;
                            if (hasLOS)
                            {
                                if (random)
                                {
                                    validMobs.Add(l);
                                }
                                else
                                {
                                    float distance = GeomUtils.distance(position, l.CurGlobalCenter);
                                    if (distance < minDistance)
                                    {
                                        threat = l;
                                        minDistance = distance;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // In random mode with no candidates this falls through and returns threat, which is
            // still null.
            if (random && validMobs.Count > 0)
            {
                int index = MathUtils.random.Next(validMobs.Count);
                return validMobs[index];
            }

            return threat;
        }

        public SpriterFX PlaySpriterFX(string uniqueIDString, DynamicEntity target)
        {
            return ParticleHandler.PlaySpriterFX(this, uniqueIDString, target);
        }

        /// <summary>
        /// The row is bounds-checked and the column wrapped before reading the tile. Air tiles are
        /// left alone. The change goes through SetTile with notifyNetwork set, so neighbour flags,
        /// chunk notifications and peer broadcasts all happen. The unwrapped tileX is passed on,
        /// and SetTile wraps it again.
        /// </summary>
        public void SetCoveringType(int tileX, int tileY, byte coveringTypeID)
        {
            int individualTileX = MathUtils.LoopInt(this.GetNumCols(), tileX);
            if (tileY < 0 || tileY >= this.GetNumRows())
            {
                return;
            }

            CoveringType materialType = CoveringType.GetMaterialTypeByID(coveringTypeID);
            Tile tile = this.GetTileUnsafe(individualTileX, tileY);

            if (!tile.IsAir())
            {
                tile.CoveringType = materialType;
                this.SetTile(tileX, tileY, tile, notifyNetwork: true);
            }
        }

        /// <summary>
        /// True only for a non-air tile whose covering is something other than CoveringType.NULL;
        /// out-of-range rows return false.
        /// </summary>
        public bool IsCoveringType(int tileX, int tileY)
        {
            int individualTileX = MathUtils.LoopInt(this.GetNumCols(), tileX);
            if (tileY < 0 || tileY >= this.GetNumRows())
            {
                return false;
            }

            Tile tile = this.GetTileUnsafe(individualTileX, tileY);
            if (!tile.IsAir() && tile.CoveringType != CoveringType.NULL)
            {
                return true;
            }

            return false;
        }

        public Rectangle GetWorldBounds()
        {
            return _worldBounds;
        }

        /// <summary>
        /// Air reports 0, whatever TileID the air tile carries.
        /// </summary>
        public int GetTileID(int tX, int tY)
        {
            Tile t = this.GetTileUnsafe(tX, tY);
            if (t.IsAir())
            {
                return 0;
            }

            return t.TileID;
        }

        /// <summary>
        /// Wraps the column and returns SpaceGame.DummyTile for rows outside the map.
        /// </summary>
        public Tile GetTileUnsafe(int tX, int tY)
        {
            return this.GetLoopedTileUnsafe(tX, tY);
        }

        /// <summary>
        /// No wrapping and no bounds check; coordinates outside the array throw
        /// IndexOutOfRangeException.
        /// </summary>
        public Tile GetTileVeryUnsafe(int tX, int tY)
        {
            return _foregroundTiles[tY, tX];
        }

        /// <summary>
        /// Despite its name, this behaves exactly like GetTileUnsafe, since both delegate to
        /// GetLoopedTileUnsafe.
        /// </summary>
        public Tile GetTileSafe(int tX, int tY)
        {
            return this.GetLoopedTileUnsafe(tX, tY);
        }

        /// <summary>
        /// Like GetLoopedTileUnsafe, but it also checks the wrapped column and returns
        /// SpaceGame.DummyTile if it falls outside the range tested.
        /// </summary>
        public Tile GetLoopedTileSafe(int tX, int tY)
        {
            if (tY < 0 || tY >= WORLD_GEN_HEIGHT)
            {
                return SpaceGame.DummyTile;
            }

            int loopedX = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tX);
            if (loopedX < 0 || loopedX > this.GetNumCols())
            {
                return SpaceGame.DummyTile;
            }
            
            return _foregroundTiles[tY, loopedX];
        }

        public Tile GetLoopedTileUnsafe(int tX, int tY)
        {
            if (tY < 0 || tY >= WORLD_GEN_HEIGHT)
            {
                return SpaceGame.DummyTile;
            }
            
            return _foregroundTiles[tY, MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tX)];
        }

        /// <summary>
        /// Direct array access with no wrapping or bounds check, unlike the foreground getters.
        /// </summary>
        public Tile GetPermanentBackgroundTile(int tX, int tY)
        {
            return _permanentBackgroundTiles[tY, tX];
        }

        public Tile GetModifiableBackgroundTileUnsafe(int tX, int tY)
        {
            return this.GetLoopedModifiableBackgroundTileUnsafe(tX, tY);
        }

        /// <summary>
        /// Wraps the column but does not check the row, so an out-of-range tY throws.
        /// </summary>
        public Tile GetLoopedModifiableBackgroundTileUnsafe(int tX, int tY)
        {
            return _modifiableBackgroundTiles[tY, MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tX)];
        }

        /// <summary>
        /// Convenience overload: not flipped, rotation 0, and the defaults of health 4 and covering
        /// ID 0.
        /// </summary>
        public void SetTileByID(int x, int y, int tileID, bool notifyNetwork)
        {
            this.SetTileByID(x, y, tileID, isFlipped: false, rotByte: 0, notifyNetwork: notifyNetwork);
        }

        /// <summary>
        /// A new tile from TileHandler is configured and then stored through SetTile. An air tile
        /// is replaced by SpaceGame.DummyTile, so the grid never holds a freshly created air tile
        /// here.
        /// </summary>
        public void SetTileByID(int x, int y, int tileID, bool isFlipped, byte rotByte, bool notifyNetwork, byte health = 4, byte coveringTypeValue = 0)
        {
            Tile t = TileHandler.GetNewTileByID(tileID);

            if (t.IsAir())
            {
                this.SetTile(x, y, SpaceGame.DummyTile, notifyNetwork);
            }
            else
            {
                t.Flipped = isFlipped;
                t.RotByte = rotByte;
                t.Health = health;
                t.CoveringType = CoveringType.GetMaterialTypeByID(coveringTypeValue);

                this.SetTile(x, y, t, notifyNetwork);
            }
        }

        /// <summary>
        /// Central foreground write. Rows outside the map are ignored silently, with no
        /// notifications or network traffic. The column is wrapped once and the wrapped value is
        /// used for the grid, chunk, caches and handlers. The raw x is still passed to the
        /// variation-index clears at the end.
        /// </summary>
        public void SetTile(int x, int y, Tile newTile, bool notifyNetwork)
        {
            if (y < 0 || y >= WORLD_GEN_HEIGHT)
            {
                return;
            }

            int tileX = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, x);

            // The previous tile is captured before the write so the change handlers receive both
            // the old and the new tile.
            Tile oldTile = this.GetTileUnsafe(tileX, y); // We want the correct one from the start

            if (newTile.IsAir())
            {
                // Air is stored as the shared DummyTile rather than the tile that was passed in.
                _foregroundTiles[y, tileX] = SpaceGame.DummyTile;
            }
            else
            {
                _foregroundTiles[y, tileX] = newTile;

                // The neighbour in row y + 1 loses a grass covering. A planted-dirt covering is
                // also removed and any seed planted on that row is released.
                if ((y + 1) < WORLD_GEN_HEIGHT)
                {
                    Tile above = this.GetNeighborTile(y, tileX, TileNeighbor.Bottom, false);
                    if (!above.IsAir())
                    {
                        if (above.CoveringType == CoveringType.GRASS)
                        {
                            above.CoveringType = CoveringType.NULL;
                        }
                        else if (above.CoveringType == CoveringType.DIRT_PLANTED)
                        {
                            above.CoveringType = CoveringType.NULL;
                            this.ReleasePlantedSeedOnTile(tileX, y + 1);
                        }
                    }
                }
            }

            Chunk chunk = GetChunkAtTile(tileX, y);

            // Removing a tile kills larval eggs attached to it. Rotated eggs are additionally
            // flagged IsDead right away.
            if (newTile.IsAir())
            {
                foreach (LivingEntity l in chunk.NearbyMobs)
                {
                    if (l is LarvalEgg && l.AttachedTileX == tileX && l.AttachedTileY == y)
                    {
                        l.Die();
                        LarvalEgg egg = l as LarvalEgg;
                        if (egg != null && egg._isRotated)
                        {
                            l.IsDead = true;
                        }
                    }
                }
            }

            // The highest-block cache only needs recomputing when the change is at or above the
            // cached surface row. Example: with the surface cached at row 40, a change at row 35
            // triggers a recompute and a change at row 60 does not.
            if (y <= _highestBlockData[tileX])
            {
                CalculateHighestBlock(tileX);
            }

            GetChunkAtTile(tileX, y).TileChanged(tileX, y);

            ForegroundTileChanged.NotifySubscribers(tileX, y, newTile);

            // The host or a single-player session runs the server handler, optionally broadcasts
            // to peers, then runs the client handler. A client connected to a remote server skips
            // all three.
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                TileHandler.ServerChangedBlock(this, tileX, y, oldTile, newTile);

                if (notifyNetwork)
                {
                    SteamNetworkServer.SendTileChangeToPeers(SpaceGame._playerEntity, tileX, y, newTile, true);
                }

                TileHandler.ClientChangedBlock(this, tileX, y, oldTile, newTile);
            }

            // Flags every non-air tile in the surrounding 3x3 block, including the changed tile,
            // to recalculate its tile and overlay graphics. Columns wrap, and rows outside the map
            // are skipped. Each flagged tile is stored back into the grid.
            int numCols = this.GetNumCols(), numRows = this.GetNumRows();
            int leftX = tileX - 1, rightX = tileX + 1;
            int topY = y - 1, bottomY = y + 1;

            for (int otherX = leftX; otherX <= rightX; otherX++)
            {
                int loopedX = MathUtils.LoopInt(numCols, otherX);

                for (int otherY = topY; otherY <= bottomY; otherY++)
                {
                    if (otherY < 0 || otherY >= numRows)
                    {
                        continue;
                    }

                    Tile tile = this.GetTileUnsafe(loopedX, otherY);

                    if (!tile.IsAir())
                    {
                        tile.CalcTile = tile.CalcOverlay = true;
                        _foregroundTiles[otherY, loopedX] = tile;
                    }
                }
            }


            this.ClearCoveringVariationIndex(x, y);
            this.ClearFringeVariationIndex(x, y);

            // Marks the chunk's cached compressed byte data as stale after the tile change.
            chunk.DirtyCompressedByteData();

        }

        /// <summary>
        /// Tiles are 32 pixels wide. A seed is released when its centre lies strictly inside the
        /// column's pixel span and within 16 pixels of the point at the column's half-tile offset
        /// on the top edge of row tileY. Example: tileX = 3 requires a centre X between 96 and 128.
        /// Matching seeds get _planted set to 2.
        /// </summary>
        public void ReleasePlantedSeedOnTile(int tileX, int tileY)
        {
            Chunk chunk = GetChunkAtTile(tileX, tileY);
            foreach (SignsOfLife.Entities.Items.InventoryItem i in chunk.NearbyItems)
            {
                if (i is SignsOfLife.Entities.Items.Consumables.Seed)
                {
                    SignsOfLife.Entities.Items.Consumables.Seed seed = i as SignsOfLife.Entities.Items.Consumables.Seed;
                    if (seed.CurGlobalCenter.X > (tileX * 32) &&
                        seed.CurGlobalCenter.X < (tileX * 32 + 32) &&
                        GeomUtils.isWithin(seed.CurGlobalCenter.X, seed.CurGlobalCenter.Y, (float)(tileX * 32 + HALFTILE_OFFSET), (float)(tileY * 32), 16f))
                    {
                        seed._planted = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same geometry as ReleasePlantedSeedOnTile, applied to each bush's BaseCenter.
        /// Only the host or a single-player session acts, broadcasting the break, breaking the bush
        /// and removing it from the map; a remote client does nothing here.
        /// </summary>
        public void ReleaseBushOnTile(int tileX, int tileY)
        {
            Chunk chunk = this.GetChunkAtTile(tileX, tileY);
            foreach (SignsOfLife.Flora.Bush b in chunk.NearbyBushes)
            {
                if (b.BaseCenter.X > (tileX * 32) && b.BaseCenter.X < (tileX * 32 + 32) &&
                    GeomUtils.isWithin(b.BaseCenter.X, b.BaseCenter.Y, (float)(tileX * 32 + HALFTILE_OFFSET), (float)(tileY * 32), 16f))
                {
                    if (!NetworkUtils.IsConnectedToRemoteServer)
                    {
                        SteamNetworkServer.SendBushBreakToPeers(b);
                        b.Break();
                        chunk._map.RemoveBush(b, true);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the column but does not check the row. It skips every side effect of SetTile: no
        /// neighbour flags, highest-block update, handlers or network traffic. Only the chunk's
        /// compressed data is marked stale.
        /// </summary>
        public void SetTileSafe(int x, int y, Tile newTile)
        {
            int tileX = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, x);
            _foregroundTiles[y, tileX] = newTile;
            this.GetChunkAtTile(x, y).DirtyCompressedByteData();
        }

        /// <summary>
        /// Writes with no wrapping or bounds check. Like SetTileSafe, it only marks the chunk's
        /// compressed data dirty.
        /// </summary>
        public void SetTileUnsafe(int x, int y, Tile newTile)
        {
            _foregroundTiles[y, x] = newTile;

            this.GetChunkAtTile(x, y).DirtyCompressedByteData();
        }

        /// <summary>
        /// Configures a new background tile like SetTileByID does. Unlike the foreground version,
        /// an air tile is passed on as created rather than swapped for DummyTile.
        /// </summary>
        public void SetModifiableBackgroundTileByID(int x, int y, int tileID, bool isFlipped, byte rotByte, bool notifyNetwork, byte health = 4, byte coveringTypeValue = 0)
        {
            Tile t = TileHandler.GetNewTileByID(tileID);
            if (!t.IsAir())
            {
                t.Flipped = isFlipped;
                t.RotByte = rotByte;
                t.Health = health;
                t.CoveringType = CoveringType.GetMaterialTypeByID(coveringTypeValue);
            }
            this.SetModifiableBackgroundTile(x, y, t, notifyNetwork);
        }       

    }
}
