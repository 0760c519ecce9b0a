/*
 * Sets up and queries one world map's tile and chunk state. Prepare sizes the three tile layers
 * and the height tables from a chunk count, with 64 tiles per chunk and 32 pixels per tile.
 * CalculateChunks builds the chunk grid, and only after that can InitializeChunks, the chunk
 * lookups and DistributeBackgroundObjectsToChunks index it. Initialize sets the per-map choices
 * from Seed: lighting, fluid system, parallax background, fungi type and NPC surnames.
 * ProcessTiles fills the foreground from generated ID and ore arrays, and ProcessSlopes then
 * reshapes that same array. The rest registers and unregisters mobs, bushes, plants and static
 * prefabs with their chunks and ID dictionaries, and stores named boolean flags.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background;
using SignsOfLife.Background.ParallaxMaps;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Flora;
using SignsOfLife.IO;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
 
namespace SignsOfLife.Maps
{
    partial class Map
    {
        #region Public Functions

        /// <summary>
        /// find the closest AGIS panel to a point
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public Entities.Items.Furniture.AGISPanel FindClosestAGISPanel(Vector2 location)
        {
            //first find the chunk for this location, since we only want to find ones
            //that are nearby
            Chunk chunk = GetChunkAtPoint(location);
            // The search covers only the NearbyItems list of the chunk that holds location. A
            // point outside every chunk gets null.
            if (chunk != null)
            {
                //cast to hold the result
                Entities.Items.Furniture.AGISPanel panel = null;
                // Starting at float.MaxValue means any panel that passes the line-of-sight test
                // replaces the empty result.
                float curClosestDistSqr = float.MaxValue;

                foreach (var nearbyItem in chunk.NearbyItems)
                {
                    if (nearbyItem is Entities.Items.Furniture.AGISPanel)
                    {
                        float distSqr = GeomUtils.distance(nearbyItem.CurGlobalCenter.X, nearbyItem.CurGlobalCenter.Y, location.X, location.Y);
                        // A panel must beat the current best distance and must also be in line of
                        // sight. A nearer panel that is blocked is skipped and the loop goes on,
                        // so the result is the nearest visible panel, not the nearest one overall.
                        if (panel == null || distSqr < curClosestDistSqr)
                        {
                            //check if we have line of sight to this panel
                            if (this.IsLineOfSight(location, nearbyItem.CurGlobalCenter) == true)
                            {
                                panel = nearbyItem as Entities.Items.Furniture.AGISPanel;
                                curClosestDistSqr = distSqr;
                            }
                        }
                    }
                }

                // This is still null when the list holds no AGIS panel that passed the
                // line-of-sight test.
                return panel;
            }
            return null;
        }

        #region Generation functions
        /// <summary>
        /// Derives every size from the chunk count at 64 tiles per chunk. For example, 4 by 2
        /// chunks gives 256 by 128 tiles. This must run before CalculateChunks, which reads
        /// WORLD_GEN_WIDTH and WORLD_GEN_HEIGHT.
        /// </summary>
        public void Prepare(int numChunksWidth, int numChunksHeight)
        {
            NumChunksWidth = numChunksWidth;
            NumChunksHeight = numChunksHeight;
            WORLD_GEN_WIDTH = NumChunksWidth * 64;
            WORLD_GEN_HEIGHT = NumChunksHeight * 64;

            // All three layers are indexed [tileY, tileX] and share one size, so a single
            // coordinate pair addresses the same cell in each layer.
            _foregroundTiles = new Tile[WORLD_GEN_HEIGHT, WORLD_GEN_WIDTH];
            _modifiableBackgroundTiles = new Tile[WORLD_GEN_HEIGHT, WORLD_GEN_WIDTH];
            _permanentBackgroundTiles = new Tile[WORLD_GEN_HEIGHT, WORLD_GEN_WIDTH];

            // Each of these height tables has one entry per tile column.
            _highestBlockData = new int[WORLD_GEN_WIDTH];
            _skipTilesHighestBlockData = new int[WORLD_GEN_WIDTH];
            _highestPermanentBlockData = new int[WORLD_GEN_WIDTH];

            // World bounds are in pixels at 32 per tile. With 256 by 128 tiles this is 8192 by
            // 4096 pixels, and one chunk spans 64 * 32 = 2048 pixels, the divisor used by the
            // point lookups below.
            _worldBounds = new Rectangle(
                0,
                0,
                WORLD_GEN_WIDTH * 32,
                WORLD_GEN_HEIGHT * 32);

            // Lighting preparation comes after the tile arrays and bounds are allocated.
            PrepareLighting();

            // Every Prepare call starts a fresh default biome, so background objects from an
            // earlier biome are dropped.
            _biome = new Biome("default");
        }

        /*ALL THESE INIT FUNCTIONS NEED TO BE CALLED IN THE CORRECT ORDER!!!*/
        public void Initialize()
        {
            // Lighting is initialized first, before the fluid system and the parallax map are
            // created with this map.
            InitializeLighting();
            // When water is disabled, FluidSimulation is not assigned here and keeps whatever
            // value it already had.
            if (SpaceGame.WaterEnabled)
            {
                FluidSimulation = new TestFluidSys(this);
            }

            // XENOID_BAUBLE reuses the asteroid parallax, and any type not listed falls back to
            // the Hephaestus one.
            switch (MapGenType)
            {
                case MapGenType.NEW_EARTH:
                    ParallaxMap = new PM_NewEarth(this);
                    break;
                case MapGenType.STARTING_ASTEROID:
                    ParallaxMap = new PM_Asteroid(this);
                    break;
                case MapGenType.HEPHAESTUS:
                    ParallaxMap = new PM_Hephaestus(this);
                    break;
                case MapGenType.PREFAB_BUILD:
                    ParallaxMap = new PM_PrefabBuild(this);
                    break;
                case MapGenType.XENOID_BAUBLE:
                    ParallaxMap = new PM_Asteroid(this);
                    break;
                default:
                    ParallaxMap = new PM_Hephaestus(this);
                    break;
            }

            // Both picks seed their own Random with Seed plus a fixed offset. The same world seed
            // therefore gives the same fungi type and block naming every time Initialize runs.
            _tastyMushroomType = PickSeededRandomFungiType(TASTY_FUNGI_OFFSET);
            _berenstainUniverse = PickSeededBerenstainUniverse(124);

            //OK, lets do some random surname picking for some specific NPCs
            List<string> tempSurnamesList = new List<string>();
            // The names are copied into a new list so the removals below never change
            // Config.CommonSurnames.
            tempSurnamesList.AddRange(Config.CommonSurnames);
            // Four distinct picks are made, so at least four names are required. With three or
            // fewer, none of the four surname fields is assigned here.
            if (Config.CommonSurnames.Count > 3)
            {
                // Seeding with Seed makes the four surnames repeat for the same world.
                Random surnameRandom = new Random(Seed);
                int index1 = surnameRandom.Next(tempSurnamesList.Count);
                _xenobiologistSurname = tempSurnamesList[index1];
                // Each chosen name is removed, so no two of the four NPCs can share a surname.
                // Each later Next call draws from the shrunken count.
                tempSurnamesList.RemoveAt(index1);

                int index2 = surnameRandom.Next(tempSurnamesList.Count);
                _engineerSurname = tempSurnamesList[index2];
                tempSurnamesList.RemoveAt(index2);

                int index3 = surnameRandom.Next(tempSurnamesList.Count);
                _captainSurname = tempSurnamesList[index3];
                tempSurnamesList.RemoveAt(index3);

                int index4 = surnameRandom.Next(tempSurnamesList.Count);
                _janitorSurname = tempSurnamesList[index4];
                tempSurnamesList.RemoveAt(index4);
            }

            //initialize world events
            InitializeWorldEvents();
        }

        /// <summary>
        /// Next(4) yields 0 to 3, so the result is one of the first four fungi types in the switch.
        /// The choice is fixed by Seed plus seedOffset.
        /// </summary>
        private InventoryItemType PickSeededRandomFungiType(int seedOffset)
        {
            Random rand = new Random(Seed + seedOffset);
            int rng = rand.Next(4);
            switch (rng)
            {
                case 0: return InventoryItemType.FUNGI_GREY_MUSHROOM;
                case 1: return InventoryItemType.FUNGI_SHORT_MUSHROOM;
                case 2: return InventoryItemType.FUNGI_SPOREPOD;
                case 3: return InventoryItemType.FUNGI_TALL_MUSHROOM;
                case 4: return InventoryItemType.FUNGI_TRUFFLE;
                case 5: return InventoryItemType.FUNGI_WIDE_MUSHROOM;
                default: return InventoryItemType.NULL;
            }
        }

        /// <summary>
        /// NextDouble returns a value in [0, 1), so values below 0.5 give true on about half of all
        /// seeds. The answer is fixed for a given Seed plus seedOffset.
        /// </summary>
        private bool PickSeededBerenstainUniverse(int seedOffset)
        {
            Random rand = new Random(Seed + seedOffset);
            double val = rand.NextDouble();
            //50% chance for berenston named blocks!
            if (val < 0.5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Distributes the background objects of the biome to the different chunks and adds them
        /// as entities there
        /// </summary>
        public void DistributeBackgroundObjectsToChunks()
        {
            // _chunks is indexed directly, so CalculateChunks must have run first. Each object
            // goes to the chunk in its CurChunkLoc.
            foreach (BackgroundObject backObj in _biome.BackgroundObjects)
            {
                IntPoint chunkLoc = backObj.CurChunkLoc;

                // An object with a negative chunk row or column is left out of every chunk.
                if (chunkLoc.Y >= 0 && chunkLoc.X >= 0)
                {
                    _chunks[chunkLoc.Y, chunkLoc.X].AddStaticEntity(backObj);
                }
            }
        }

        /// <summary>
        /// Builds a rows-by-columns grid sized from the pixel extent of the world. Any chunks
        /// created earlier are replaced.
        /// </summary>
        public void CalculateChunks()
        {
            // Pixel width divided by the 2048-pixel chunk span and rounded up. For example, 256
            // tiles * 32 = 8192 pixels, and 8192 / 2048 = 4 columns. Because Prepare makes the
            // width a multiple of 64 tiles, this equals NumChunksWidth.
            int width = (int)Math.Ceiling(((WORLD_GEN_WIDTH * 32) / 2048f));
            int height = (int)Math.Ceiling(((WORLD_GEN_HEIGHT * 32) / 2048f));
            _chunks = new Chunk[height, width];

            // Here y walks columns (up to width) and x walks rows (up to height). Storing at [x,
            // y] therefore keeps the grid indexed [row, column], the layout the getters use.
            for (int y = 0; y < width; y++)
            {
                for (int x = 0; x < height; x++)
                {
                    Chunk chunk = new Chunk(this, y, x);
                    _chunks[x, y] = chunk;
                }
            }
        }

        public void InitializeChunks()
        {
            // These loops are bounded by NumChunksWidth and NumChunksHeight rather than by the
            // array dimensions. They match the array only when CalculateChunks ran after the
            // Prepare that set those counts.
            for (int y = 0; y < NumChunksWidth; y++)
            {
                for (int x = 0; x < NumChunksHeight; x++)
                {
                    _chunks[x, y].Initialize();
                }
            }
            //estimate what entities exist in surrounding chunks too, for better line of sight
            for (int y = 0; y < NumChunksWidth; y++)
            {
                // This is a separate second pass so that every chunk's Initialize has finished
                // before any chunk collects the entities of its surrounding chunks.
                for (int x = 0; x < NumChunksHeight; x++)
                {
                    _chunks[x, y].CalculateEntitiesInSurroundingChunks();
                }
            }
        }

        #endregion

        #region Chunk-related operations
        /// <summary>
        /// This lookup is bounds-checked against the real grid dimensions and does not wrap. Any
        /// column or row outside the grid returns null.
        /// </summary>
        public Chunk GetChunk(int chunkX, int chunkY)
        {
            if (chunkY >= 0 && chunkY < GetChunkRows() && chunkX >= 0 && chunkX < GetChunkCols())
            {
                return _chunks[chunkY, chunkX];
            }
            return null;
        }

        /// <summary>
        /// Will return the chunk at the given unsafe coordinate
        /// (out of bounds access will throw an exception if you do it incorrectly.
        /// Thus it is 'unsafe')
        /// </summary>
        /// <param name="chunkX"></param>
        /// <param name="chunkY"></param>
        /// <returns></returns>
        public Chunk GetChunkUnsafe(int chunkX, int chunkY)
        {
            return _chunks[chunkY, chunkX];
        }

        /// <summary>
        /// Only X is passed through LoopFloat with the world's pixel width before it is divided
        /// into chunks. Y is not adjusted, so a point above or below the world returns null.
        /// </summary>
        public Chunk GetChunkAtPoint(Vector2 loc)
        {
            // Floor rather than a cast keeps negative values rounding down. For example, X = 5000
            // gives floor(5000 / 2048) = 2.
            int xLoc = (int)Math.Floor(MathUtils.LoopFloat(_worldBounds.Width, loc.X) / 2048f);
            int yLoc = (int)Math.Floor(loc.Y / 2048f);

            if (yLoc >= 0 && yLoc < GetChunkRows() && xLoc >= 0 && xLoc < GetChunkCols())
            {
                return _chunks[yLoc, xLoc];
            }
            return null;
        }

        /// <summary>
        /// Unlike GetChunkAtPoint, this looping is applied to the chunk column index against
        /// NumChunksWidth, after the division, not to the pixel X.
        /// </summary>
        public Chunk GetLoopedChunkAtPoint(Vector2 loc)
        {
            int xLoc = MathUtils.LoopInt(NumChunksWidth, (int)Math.Floor(loc.X / 2048f));
            int yLoc = (int)Math.Floor(loc.Y / 2048f);

            if (yLoc >= 0 && yLoc < GetChunkRows() && xLoc >= 0 && xLoc < GetChunkCols())
            {
                return _chunks[yLoc, xLoc];
            }
            return null;
        }

        /// <summary>
        /// This method is static, so it reads the static _numChunksWidth field. That field is
        /// shared by every Map and is set through NumChunksWidth.
        /// </summary>
        public static IntPoint GetChunkCoordsAtPoint(Vector2 loc)
        {
            int xLoc = MathUtils.LoopInt(_numChunksWidth, (int)Math.Floor(loc.X / 2048f));
            // The row is not range-checked, so the returned Y can be negative or past the last
            // chunk row.
            int yLoc = (int)Math.Floor(loc.Y / 2048f);
            return new IntPoint(xLoc, yLoc);
        }

        /// <summary>
        /// Converts tile coordinates to a chunk at 64 tiles per chunk. For example, tile (130, 70)
        /// lies in column 2 and row 1. Integer division truncates toward zero.
        /// </summary>
        public Chunk GetChunkAtTile(int tileX, int tileY)
        {
            int chunkX = tileX / 64;
            int loopedChunkX = MathUtils.LoopInt(NumChunksWidth, chunkX);
            int chunkY = tileY / 64;

            // Rows outside 0 to NumChunksHeight - 1 get null.
            if (chunkY < 0 || chunkY >= NumChunksHeight)
            {
                return null;
            }
            if (chunkX < 0 || chunkX >= NumChunksWidth)
            {
                return null;
            }
            return _chunks[chunkY, loopedChunkX];
        }

        /// <summary>
        /// Only structures whose CanRightClick is true are tested. The first match in
        /// MagicStructures order is returned, and null is returned when none matches.
        /// </summary>
        public Entities.MagicStructures.MagicStructure GetMagicStructureAtPoint(float globalX, float globalY)
        {
            foreach (Entities.MagicStructures.MagicStructure magStruct in MagicStructures)
            {
                if (magStruct.CanRightClick && magStruct.IsAtPoint(new Vector2(globalX, globalY)))
                {
                    return magStruct;
                }
            }
            return null;
        }
        #endregion

        #region Tile-related operations
        /// <summary>
        /// The valid range is 0 to WORLD_GEN_WIDTH - 1 and 0 to WORLD_GEN_HEIGHT - 1, in tile units
        /// rather than pixels. Horizontal wrapping is not applied.
        /// </summary>
        public bool IsTileLocWithinBounds(int tileX, int tileY)
        {
            if (tileX < 0 || tileX >= WORLD_GEN_WIDTH || tileY < 0 || tileY >= WORLD_GEN_HEIGHT)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Flag-related operations
        /// <summary>
        /// A missing key reads as false and is not added, so reading a flag never grows the
        /// dictionary.
        /// </summary>
        public bool GetFlagValue(string key)
        {
            bool flagValue;
            if (_booleanFlagsDict.ContainsKey(key))
            {
                flagValue = _booleanFlagsDict[key];
            }
            else
            {
                //don't arbitrarily add the flags all over the place in the key value list/database
                return false;
            }
            return flagValue;
        }

        /// <summary>
        /// Adds or overwrites the flag, so each key holds at most one value.
        /// </summary>
        public void SetFlagValue(string key, bool flag)
        {
            if (_booleanFlagsDict.ContainsKey(key))
            {
                _booleanFlagsDict[key] = flag;
            }
            else
            {
                _booleanFlagsDict.Add(key, flag);
            }
        }

        /// <summary>
        /// Writes entries as key|value pairs separated by commas, for example
        /// "door_open|True,alarm|False". An empty dictionary gives an empty string.
        /// </summary>
        public string SerializeBooleanFlags()
        {
            StringBuilder builder = new StringBuilder();
            // A Dictionary enumerates its Keys and Values collections in the same order, which
            // keeps index i of both lists on the same entry.
            List<string> keyList = new List<string>(_booleanFlagsDict.Keys);
            List<bool> flagList = new List<bool>(_booleanFlagsDict.Values);
            int numFlags = keyList.Count;
            for (int i = 0; i < numFlags; i++)
            {
                builder.Append(keyList[i]);
                builder.Append("|");
                // bool.ToString produces "True" or "False". Keys are written without escaping, so
                // the separators stay unambiguous only while no key contains '|' or ','.
                builder.Append(flagList[i].ToString());

                // The separator is left off the last entry, so there is no trailing comma.
                if (i < numFlags - 1)
                {
                    builder.Append(",");
                }
            }
            return builder.ToString();
        }

        #endregion
        /// <summary>
        /// Both dimension getters read _chunks directly, so they throw if called before
        /// CalculateChunks has created the grid.
        /// </summary>
        public int GetChunkCols()
        {
            return _chunks.GetLength(1);
        }

        public int GetChunkRows()
        {
            return _chunks.GetLength(0);
        }

        public int MapId
        {
            get { return _mapId; }
            set { _mapId = value; }
        }

        public TestFluidSys FluidSimulation
        {
            get { return _fluidSimulation; }
            set { _fluidSimulation = value; }
        }

        public ShaderMapRenderer ForegroundMapRenderer { get; set; }

        public ShaderMapRenderer ModifiableBackgroundMapRenderer { get; set; }

        public ShaderMapRenderer PermanentBackgroundMapRenderer { get; set; }

        public int TimeMS
        {
            get { return _timeMS; }
            set { _timeMS = value; }
        }

        public MapGenType MapGenType
        {
            get { return _worldGenType; }
            set { _worldGenType = value; }
        }

        /// <summary>
        /// 0 turns creature spawning off; higher values are harsher worlds.
        /// </summary>
        public int Hostility
        {
            get { return _hostility; }
            set { _hostility = value; }
        }

        public bool SpawningEnabled
        {
            get { return _spawningEnabled; }
            set { _spawningEnabled = value; }
        }

        public bool UpdatingTime
        {
            get { return _updatingTime; }
            set { _updatingTime = value; }
        }

        public string CelestialObjectsRotCSV
        {
            get { return _celestialObjectsRotCSV; }
            set { _celestialObjectsRotCSV = value; }
        }

        public TileChangedEvent ForegroundTileChanged
        {
            get { return _foregroundTileChanged; }
        }

        public TileChangedEvent ModifiableBackgroundTileChanged
        {
            get { return _modifiableBackgroundTileChanged; }
        }

        public TileChangedEvent PermanentBackgroundTileChanged
        {
            get { return _permanentBackgroundTileChanged; }
        }

        /// <summary>
        /// World position of the screen's top-left corner.
        /// </summary>
        public Vector2 _screenGameFieldPosition
        {
            // This is recomputed from the camera view on every read, so it always matches the
            // current camera position rather than a stored value.
            get
            {
                Rectangle view = SpaceGame.GetCamera().GetCameraViewRect();
                return new Vector2(view.X, view.Y);
            }
        }

        /// <summary>
        /// The backing field is static, so setting this on any map changes the width seen by every
        /// Map and by GetChunkCoordsAtPoint.
        /// </summary>
        public int NumChunksWidth
        {
            get { return _numChunksWidth; }
            set { _numChunksWidth = value; }
        }

        public int NumChunksHeight
        {
            get { return _numChunksHeight; }
            set { _numChunksHeight = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string UniverseName
        {
            get { return _universeName; }
            set { _universeName = value; }
        }

        public int Seed
        {
            get { return _seed; }
            set { _seed = value; }
        }

        public float CloudDensity
        {
            get { return _cloudDensity; }
            set { _cloudDensity = value; }
        }

        public int GroundLevelTileY
        {
            get { return _groundLevelTileY; }
            set { _groundLevelTileY = value; }
        }

        public Guid MapGuid
        {
            get { return _mapGUID; }
            set { _mapGUID = value; }
        }

        public ParallaxMap ParallaxMap
        {
            get { return _parallaxMap; }
            set { _parallaxMap = value; }
        }

        public float CloudSpeedPerSecond
        {
            get { return _cloudSpeedPerSecond; }
            set { _cloudSpeedPerSecond = value; }
        }

        public float WorldRotationDeg
        {
            get { return _worldRotationDeg; }
            set { _worldRotationDeg = value; }
        }

        public float WorldRotationDegreesPerSecond
        {
            get { return _worldRotationDegreesPerSecond; }
            set { _worldRotationDegreesPerSecond = value; }
        }

        public List<ManualParticle> AboveLightingManualParticles
        {
            get { return _aboveLightingManualParticles; }
            set { _aboveLightingManualParticles = value; }
        }

        public List<ManualParticle> BelowLightingManualParticles
        {
            get { return _belowLightingManualParticles; }
            set { _belowLightingManualParticles = value; }
        }

        public List<Chunk> ActiveChunks
        {
            get { return _activeChunks; }
            set { _activeChunks = value; }
        }

        public List<Effects.GameEffect> Effects
        {
            get { return _effects; }
            set { _effects = value; }
        }

        /// <summary>
        /// Registers a mob in this map's ID dictionary and in the static registry shared by all
        /// maps, replacing any earlier entry under the same ID. Xenoids are also tracked in their
        /// own list.
        /// </summary>
        public void AddMobToWorld(LivingEntity livingEntity, bool insertIntoDatabase, bool addActiveChunk = false)
        {
            if (livingEntity == null)
            {
                return;
            }
            // When asked, SaveHandler stamps the entity's ID first, so the dictionary keys below
            // use that ID.
            if (insertIntoDatabase)
            {
                SaveHandler.ApplyLivingEntityID(livingEntity);
            }
            // AddedToMap runs before the dictionaries are updated, so the entity is attached to
            // the map even if the duplicate check below throws.
            livingEntity.AddedToMap(this, addActiveChunk);
            // When the ID is already registered, the entity is detached from its current chunk and
            // the old entry is dropped before the fresh registration below.
            if (_livingEntityDictionary.ContainsKey(livingEntity.LivingEntityID))
            {
                // For this one type a repeated ID is treated as fatal. It is logged and an
                // exception is thrown instead of being replaced.
                if (livingEntity.LivingEntityType == LivingEntityType.BUFFMECHINGTON_MK2)
                {
                    //here we detect if it was removed or not
                    Logger.WriteLine("Bm2 Removed During Add because of matching ID: " + livingEntity.LivingEntityID);
                    throw new Exception("Bm2 Removed During Add because of matching ID: " + livingEntity.LivingEntityID);
                }

                if (livingEntity != null && livingEntity.CurChunk != null)
                {
                    livingEntity.CurChunk.RemoveMobFromChunk(livingEntity);
                }

                _livingEntityDictionary.Remove(livingEntity.LivingEntityID);
            }
            if (_livingEntityDictionary.ContainsKey(livingEntity.LivingEntityID))
            {
                _livingEntityDictionary.Remove(livingEntity.LivingEntityID);
            }

            // The static registry is cleared for this ID as well, so the two Add calls below
            // cannot hit a duplicate key.
            if (LivingEntity._livingEntityByID.ContainsKey(livingEntity.LivingEntityID))
            {
                LivingEntity._livingEntityByID.Remove(livingEntity.LivingEntityID);
            }

            _livingEntityDictionary.Add(livingEntity.LivingEntityID, livingEntity);
            LivingEntity._livingEntityByID.Add(livingEntity.LivingEntityID, livingEntity);

            // The Contains check keeps each xenoid in the list once, even when the same entity is
            // added more than once.
            if (livingEntity is Entities.NPCs.Aliens.Xenoid && !_xenoids.Contains(livingEntity))
            {
                _xenoids.Add(livingEntity);
            }
        }

        public void RemoveMob(LivingEntity livingEntity)
        {
            // CurChunk must be set, or this line throws. CleanUp runs before the entity leaves its
            // chunk and the map dictionaries.
            livingEntity.CleanUp();
            livingEntity.CurChunk.RemoveMobFromChunk(livingEntity);
            if (_livingEntityDictionary.ContainsKey(livingEntity.LivingEntityID))
            {
                _livingEntityDictionary.Remove(livingEntity.LivingEntityID);
            }
            if (_xenoids.Contains(livingEntity))
            {
                _xenoids.Remove(livingEntity);
            }
        }

        /// <summary>
        /// The chunk comes from the bush's BaseCenter. A bush whose base lies outside every chunk
        /// is neither added nor given IDs.
        /// </summary>
        public void AddBushToWorld(Bush bush, bool insertIntoDatabase)
        {
            Chunk chunk = GetChunkAtPoint(bush.BaseCenter);
            if (chunk != null)
            {
                if (insertIntoDatabase)
                {
                    // The bush, its trunk and every leaf cluster each get an ID from SaveHandler,
                    // and only when insertIntoDatabase is set.
                    SaveHandler.ApplyBushID(bush);
                    SaveHandler.ApplyBushTrunkID(bush.Trunk);
                    foreach (BushLeafCluster cluster in bush.LeafClusters)
                    {
                        SaveHandler.ApplyBushLeafClusterID(cluster);
                    }
                }
                bush.CurChunk = chunk;
                chunk.AddBush(bush);
            }
        }

        /// <summary>
        /// Only items in NearbyItems of the bush's own chunk are searched for attachments. Every
        /// item attached to this bush is unpinned: it stops floating and its bush ID becomes -1.
        /// </summary>
        public void RemoveBush(Bush bush, bool dropItems)
        {
            //first make sure you remove items anchored to a bush
            foreach (InventoryItem item in bush.CurChunk.NearbyItems)
            {
                if(item.AttachedBushID == bush.ID)
                {
                    // Without dropItems the attached items are also marked dead. With it they stay
                    // and simply fall free.
                    if (!dropItems)
                    {
                        item.IsDead = true;
                    }
                    item.Floating = false;
                    item.AttachedBushID = -1;
                }
            }
            bush.CurChunk.RemoveBush(bush);
        }

        /// <summary>
        /// The chunk is chosen from Position. If no chunk holds that point, the plant is not added
        /// and gets no ID.
        /// </summary>
        public void AddSpriterPlantToWorld(SpriterPlant spriterPlant, bool insertIntoDatabase)
        {
            Chunk chunk = GetChunkAtPoint(spriterPlant.Position);
            if (chunk != null)
            {
                if (insertIntoDatabase)
                {
                    SaveHandler.ApplySpriterPlantID(spriterPlant);
                }
                spriterPlant.CurChunk = chunk;
                chunk.AddSpriterPlant(spriterPlant);
            }
        }

        /// <summary>
        /// Takes a Bush and does exactly what RemoveBush does: it detaches or kills items attached
        /// by bush ID in the bush's chunk, then removes the bush from that chunk.
        /// </summary>
        public void RemoveSpriterPlant(Bush bush, bool dropItems)
        {
            //first make sure you remove items anchored to a bush
            foreach (InventoryItem item in bush.CurChunk.NearbyItems)
            {
                if (item.AttachedBushID == bush.ID)
                {
                    if (!dropItems)
                    {
                        item.IsDead = true;
                    }
                    item.Floating = false;
                    item.AttachedBushID = -1;
                }
            }
            bush.CurChunk.RemoveBush(bush);
        }

        public void RemoveStaticPrefab(Prefabs.StaticPrefabs.StaticPrefab staticPrefab)
        {
            // The host sends the removal to peers before the null check below, so the send happens
            // even for a null argument.
            if (NetworkUtils.IsHost)
            {
                SteamNetworkServer.SendRemoveStaticPrefabToPeers(staticPrefab);
            }

            //remove if this static prefab was being burned by the Wrist Laser
            foreach (PlayerEntity playerEnt in Players)
            {
                // Every player's wrist laser that targets this prefab is cleared, so no laser
                // keeps a reference to the removed prefab.
                if (playerEnt._wristLaser._curBurningStaticPrefab == staticPrefab)
                {
                    playerEnt._wristLaser._curBurningStaticPrefab = null;
                }
            }

            if (staticPrefab != null)
            {
                // The prefab is marked dead and cleaned up before it leaves its chunk. It is then
                // dropped from the respawner dictionary, where Remove on an absent ID does
                // nothing.
                staticPrefab._isDead = true;
                staticPrefab.CleanUp();

                if (staticPrefab.CurChunk != null)
                {
                    staticPrefab.CurChunk.RemoveStaticPrefab(staticPrefab);
                }

                _respawnersByIDDict.Remove(staticPrefab.ID);
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Builds foreground tiles from generated arrays indexed [row, column], with mapArray
        /// holding tile IDs and oreMap holding ore IDs. Both must be at least WORLD_GEN_HEIGHT by
        /// WORLD_GEN_WIDTH.
        /// </summary>
        public void ProcessTiles(short[,] mapArray, byte[,] oreMap)
        {
            int width = WORLD_GEN_WIDTH;
            int height = WORLD_GEN_HEIGHT;

            for (int column = 0; column < width; column++)
            {
                for (int row = 0; row < height; row++)
                {
                    int tileID = mapArray[row, column];
                    // IDs of zero or below create no tile, so that cell of _foregroundTiles keeps
                    // its existing value.
                    if (tileID > 0)
                    {
                        // ID 1 is always stored as tile 2. For example, a cell holding 1 is built
                        // from the config data for ID 2.
                        if (tileID == 1)
                        {
                            tileID = 2;
                        }

                        TileData tileData = Config.GetTileConfigData(tileID);
                        // When the config data has ID 300, the tile is built without an ore
                        // overlay. Every other tile takes its overlay material from the same cell
                        // of oreMap.
                        if (tileData.ID == 300)
                        {
                            TileData data = tileData;
                            Tile newTile = new Tile(data);
                            _foregroundTiles[row, column] = newTile;
                        }
                        else
                        {
                            _foregroundTiles[row, column] = new Tile(tileData);
                            _foregroundTiles[row, column].OverlayType = OverlayType.GetMaterialTypeByID(oreMap[row, column]);
                        }
                        // HandleOverlay runs for every tile created here, including ID 300 tiles
                        // that got no overlay type.
                        _foregroundTiles[row, column].HandleOverlay();
                    }
                }
            }
        }

        /// <summary>
        /// Shapes slopes into the foreground in three stages. First, air cells are filled where two
        /// solid neighbours share a slope ID. Next, exposed edge tiles are turned into oriented
        /// slopes. Last, slopes that are too enclosed are swapped for their matching variant.
        /// Columns wrap horizontally through LoopInt, and rows do not.
        /// </summary>
        private void ProcessSlopes()
        {
            int mapWidth = WORLD_GEN_WIDTH;
            int mapHeight = WORLD_GEN_HEIGHT;

            //we now test lowering the amount of slope passes to 1 for all worlds
            int numPasses = 1;
            //this should lower the slope count by up to 50%
            for (int passIndex = 0; passIndex < numPasses; passIndex++)
            {
                //first we want to find the highest block at each column to 
                //reduce the number of tiles to check
                Func<int, ParallelLoopState, int, int> highestBlockFunc = (x, State, threadIterations) =>
                {
                    // threadIterations is a per-worker counter that Parallel.For passes from one
                    // column to the next on the same worker.
                    threadIterations++;
                    GetHighestBlock(x);
                    // Each column is scanned top to bottom, and only air cells can receive a new
                    // slope.
                    for (int y = 0; y < mapHeight; y++)
                    {
                        //Current spot is air, check the neighbors
                        if (_foregroundTiles[y, x].IsAir())
                        {
                            //Block on the right side (for topright slope)
                            if (y + 1 < mapHeight)
                            {
                                // Despite its name, tilesRight is the tile below (row y + 1).
                                // block2 is the tile to the right in the same row, with the column
                                // wrapping at the map edge.
                                Tile tilesRight = _foregroundTiles[y + 1, x];
                                Tile block2 = _foregroundTiles[y, MathUtils.LoopInt(mapWidth, x + 1)];
                                // A slope is placed only when both neighbours are solid and not
                                // slopes and share a NaturalSlopeTileID other than -1. For
                                // example, two dirt blocks with the same slope ID below and to the
                                // right turn this air cell into that slope.
                                if (!tilesRight.IsAir() &&
                                    !tilesRight.IsSlope &&
                                    !block2.IsAir() &&
                                    !block2.IsSlope &&
                                    (tilesRight.TileData.NaturalSlopeTileID == block2.TileData.NaturalSlopeTileID &&
                                    tilesRight.TileData.NaturalSlopeTileID != -1))
                                {
                                    // This case leaves the RotByte that GetNewTileByID gives. The
                                    // three checks that follow set RotByte 1, 2 and 3.
                                    _foregroundTiles[y, x] = TileHandler.GetNewTileByID(tilesRight.NaturalSlopeTileID);
                                }
                            }

                            //Block on the left side (for topleft slope)
                            if (y + 1 < mapHeight)
                            {
                                // As above, tilesLeft is also the tile below. Only block2 changes,
                                // to the wrapped left neighbour.
                                Tile tilesLeft = _foregroundTiles[y + 1, x];
                                Tile block2 = _foregroundTiles[y, MathUtils.LoopInt(mapWidth, x - 1)];
                                if (!tilesLeft.IsAir() &&
                                    !tilesLeft.IsSlope &&
                                    !block2.IsAir() &&
                                    !block2.IsSlope &&
                                    (tilesLeft.TileData.NaturalSlopeTileID == block2.TileData.NaturalSlopeTileID &&
                                    tilesLeft.TileData.NaturalSlopeTileID != -1))
                                {
                                    // These checks are not exclusive. When several match, the
                                    // later one overwrites the slope and rotation set by the
                                    // earlier one.
                                    _foregroundTiles[y, x] = TileHandler.GetNewTileByID(tilesLeft.NaturalSlopeTileID);
                                    _foregroundTiles[y, x].RotByte = 1;
                                }
                            }

                            //block above on the left (for bottomleft slope)
                            if (y - 1 >= 0)
                            {
                                // For the two bottom cases the reference tile is the one above
                                // (row y - 1), paired with the left or right neighbour.
                                Tile tilesAbove = _foregroundTiles[y - 1, x];
                                Tile block2 = _foregroundTiles[y, MathUtils.LoopInt(mapWidth, x - 1)];
                                if (!tilesAbove.IsAir() && !tilesAbove.IsSlope &&
                                    !block2.IsAir() &&
                                    !block2.IsSlope &&
                                    (tilesAbove.TileData.NaturalSlopeTileID == block2.TileData.NaturalSlopeTileID &&
                                    tilesAbove.TileData.NaturalSlopeTileID != -1))
                                {
                                    _foregroundTiles[y, x] = TileHandler.GetNewTileByID(tilesAbove.NaturalSlopeTileID);
                                    _foregroundTiles[y, x].RotByte = 2;
                                }
                            }

                            //block above on the right (for bottomright slop)
                            if (y - 1 >= 0)
                            {
                                Tile tilesAbove = _foregroundTiles[y - 1, x];
                                Tile block2 = _foregroundTiles[y, MathUtils.LoopInt(mapWidth, x + 1)];
                                if (!tilesAbove.IsAir() && !tilesAbove.IsSlope &&
                                    !block2.IsAir() &&
                                    !block2.IsSlope &&
                                    (tilesAbove.TileData.NaturalSlopeTileID == block2.TileData.NaturalSlopeTileID &&
                                    tilesAbove.TileData.NaturalSlopeTileID != -1))
                                {
                                    _foregroundTiles[y, x] = TileHandler.GetNewTileByID(tilesAbove.NaturalSlopeTileID);
                                    _foregroundTiles[y, x].RotByte = 3;
                                }
                            }
                        }
                    }

                    return threadIterations;
                };

                // Each worker's counter starts at 0. The same initializer is reused for the second
                // parallel stage.
                Func<int> highestBlockLocalFunc = () => { return 0; };
                int highestBlockTotalIterations = 0;
                // Each worker's count is added atomically into the shared total when that worker
                // finishes.
                Action<int> highestBlockFinalAction = (threadIter) => { Interlocked.Add(ref highestBlockTotalIterations, threadIter); };

                // Columns run in parallel with one iteration per column.
                Parallel.For(0, mapWidth, highestBlockLocalFunc, highestBlockFunc, highestBlockFinalAction);

                //make all valid slopes have borders based on their surrounding slope types.
                Func<int, ParallelLoopState, int, int> slopeFuncLambda = (x, State, threadIterations) =>
                {
                    threadIterations++;
                    // The column is wrapped into range, and the neighbour and above and below
                    // reads use it.
                    int currentWidthPosition = MathUtils.LoopInt(mapWidth, x);

                    for (int y = 0; y < mapHeight; y++)
                    {
                        //we found a slope
                        Tile curTile = _foregroundTiles[y, currentWidthPosition];
                        TileData tileData = curTile.TileData;
                        if (tileData != null)
                        {
                            // Only solid non-slope tiles with a usable NaturalSlopeTileID (not 0
                            // and not -1) can become slopes here.
                            if (!tileData.IsSlope && tileData.NaturalSlopeTileID != 0 && tileData.NaturalSlopeTileID != -1)
                            {
                                int leftOfSlope = MathUtils.LoopInt(mapWidth, currentWidthPosition - 1);
                                int rightOfSlope = MathUtils.LoopInt(mapWidth, currentWidthPosition + 1);

                                Tile leftSlopeMatcher = _foregroundTiles[y, leftOfSlope];
                                Tile rightSlopeMatcher = _foregroundTiles[y, rightOfSlope];

                                bool abovePresent = y - 1 >= 0;
                                bool belowPresent = y + 1 < mapHeight;
                                // When there is no row above or below, the missing neighbour
                                // defaults to the tile itself, and the checks below treat it like
                                // that tile.
                                Tile tileAbove = _foregroundTiles[y, x];
                                Tile tileBelow = _foregroundTiles[y, x];

                                if (abovePresent)
                                {
                                    tileAbove = _foregroundTiles[y - 1, currentWidthPosition];
                                }
                                if (belowPresent)
                                {
                                    tileBelow = _foregroundTiles[y + 1, currentWidthPosition];
                                }
                                

                                //bottom left slope
                                if (!leftSlopeMatcher.IsAir() &&
                                    rightSlopeMatcher.IsAir() &&
                                    (abovePresent && !tileAbove.IsAir()) &&
                                    tileBelow.IsAir())
                                {
                                    Tile bTopLeftSlope = TileHandler.GetNewTileByID(curTile.NaturalSlopeTileID);
                                    bTopLeftSlope.RotByte = 2;
                                    _foregroundTiles[y, x] = bTopLeftSlope;

                                    // Where the slope sits at or above the highest block in the
                                    // column, the modifiable background there is replaced with the
                                    // dummy tile.
                                    int highestBlock = GetHighestBlock(x);
                                    if (y <= highestBlock)
                                    {
                                        //clear out the background here so you dont have overlap issues
                                        _modifiableBackgroundTiles[y, x] = SpaceGame.DummyTile;
                                    }
                                }

                                //there's a block on the right side of this slope...flip it to have a slope on the left side
                                if (!rightSlopeMatcher.IsAir() &&
                                    leftSlopeMatcher.IsAir() &&
                                    (abovePresent && !tileAbove.IsAir()) &&
                                    tileBelow.IsAir())
                                {
                                    Tile newSlopeTile = TileHandler.GetNewTileByID(curTile.NaturalSlopeTileID);
                                    newSlopeTile.RotByte = 3;
                                    _foregroundTiles[y, x] = newSlopeTile;

                                    int highestBlock = GetHighestBlock(x);
                                    if (y <= highestBlock)
                                    {
                                        //clear out the background here so you dont have overlap issues
                                        _modifiableBackgroundTiles[y, x] = SpaceGame.DummyTile;
                                    }
                                }

                                //top right slope
                                if (!rightSlopeMatcher.IsAir() &&
                                    leftSlopeMatcher.IsAir() &&
                                    (belowPresent && !tileBelow.IsAir()) &&
                                    tileAbove.IsAir())
                                {
                                    Tile bTopRightSlope = TileHandler.GetNewTileByID(curTile.NaturalSlopeTileID);
                                    bTopRightSlope.RotByte = 0;
                                    _foregroundTiles[y, x] = bTopRightSlope;

                                    int highestBlock = GetHighestBlock(x);
                                    if (y <= highestBlock)
                                    {
                                        //clear out the background here so you dont have overlap issues
                                        _modifiableBackgroundTiles[y, x] = SpaceGame.DummyTile;
                                    }
                                }
                                //there's a block on the left side of this slope...
                                //flip it to have a slope on the right side
                                if (!leftSlopeMatcher.IsAir() &&
                                    rightSlopeMatcher.IsAir() &&
                                    (belowPresent && !tileBelow.IsAir()) &&
                                    tileAbove.IsAir())
                                {
                                    Tile newSlopeTile = TileHandler.GetNewTileByID(curTile.NaturalSlopeTileID);
                                    newSlopeTile.RotByte = 1;
                                    _foregroundTiles[y, x] = newSlopeTile;

                                    int highestBlock = GetHighestBlock(x);
                                    if (y <= highestBlock)
                                    {
                                        //clear out the background here so you dont have overlap issues
                                        _modifiableBackgroundTiles[y, x] = SpaceGame.DummyTile;
                                    }
                                }
                            }
                        }
                    }

                    return threadIterations;
                };

                // The shared total is reset so the slope stage's counts are summed from zero.
                highestBlockTotalIterations = 0;
                Action<int> slopeFinalAction = (threadIter) => { Interlocked.Add(ref highestBlockTotalIterations, threadIter); };

                Parallel.For(0, mapWidth, highestBlockLocalFunc, slopeFuncLambda, slopeFinalAction);

                //Ok, so we need to tweak on the slope types here.
                //Why?  Well, holes in game are a pain, and when a slope gets in a place
                //of an odd shape, it looks like its creating a hole where there isn't.
                // So to deal with this, we are going to see if every slope that is only accessble
                //from two sides (opposites), compared to our dummy block. If so, replace it with a slope that 
                //has internal box clipping based off of what it originally was.
                List<IntPoint> replacementSlopeList = new List<IntPoint>();
                // This stage runs sequentially. Positions are collected first and replaced
                // afterwards, so a swap cannot change the neighbour tests for tiles checked later.
                for (int column = 0; column < mapWidth; column++)
                {
                    int currentWidthPosition = MathUtils.LoopInt(mapWidth, column);
                    for (int row = 0; row < mapHeight; row++)
                    {
                        //we found a slope
                        Tile curTile = _foregroundTiles[row, currentWidthPosition];
                        if (curTile.IsSlope)
                        {
                            int leftOfSlope = MathUtils.LoopInt(mapWidth, currentWidthPosition - 1);
                            int rightOfSlope = MathUtils.LoopInt(mapWidth, currentWidthPosition + 1);
                            
                            Tile leftSlopeMatcher = _foregroundTiles[row, leftOfSlope];
                            Tile rightSlopeMatcher = _foregroundTiles[row, rightOfSlope];

                            bool abovePresent = row - 1 >= 0;
                            bool belowPresent = row + 1 < mapHeight;
                            // As in the parallel stage, a missing row above or below leaves the
                            // neighbour as the tile itself.
                            Tile tileAbove = _foregroundTiles[row, column];
                            Tile tileBelow = _foregroundTiles[row, column];

                            if (abovePresent)
                            {
                                tileAbove = _foregroundTiles[row - 1, currentWidthPosition];
                            }
                            if (belowPresent)
                            {
                                tileBelow = _foregroundTiles[row + 1, currentWidthPosition];
                            }

                            bool replaceSlope = false;

                            // Each orientation has sides that should be open. The slope is marked
                            // when any of them is solid. For example, RotByte 0 is marked when the
                            // tile to its left or the tile above is not air.
                            switch (curTile.RotByte)
                            {
                                //topright slope
                                case 0:
                                    if ((!leftSlopeMatcher.IsAir()) ||
                                        (abovePresent && !tileAbove.IsAir()))
                                    {
                                        replacementSlopeList.Add(new IntPoint(column, row));
                                        replaceSlope = true;
                                    }
                                    break;
                                //toplefts slope
                                case 1:
                                    if ((!rightSlopeMatcher.IsAir()) ||
                                        (abovePresent && !tileAbove.IsAir()))
                                    {
                                        replacementSlopeList.Add(new IntPoint(column, row));
                                        replaceSlope = true;
                                    }
                                    break;
                                //bottomleft slope
                                case 2:
                                    if ((!rightSlopeMatcher.IsAir()) ||
                                        (belowPresent && !tileBelow.IsAir()))
                                    {
                                        replacementSlopeList.Add(new IntPoint(column, row));
                                        replaceSlope = true;
                                    }
                                    break;
                                //bottomright slope
                                case 3:
                                    if ((!leftSlopeMatcher.IsAir()) ||
                                        (belowPresent && !tileBelow.IsAir()))
                                    {
                                        replacementSlopeList.Add(new IntPoint(column, row));
                                        replaceSlope = true;
                                    }
                                    break;
                            }

                            //check the surrounding tiles, to make sure there really isn't too much empty space
                            if (!replaceSlope)
                            {
                                // A slope that passed its orientation test is still marked when
                                // any neighbour from GetNeighborTiles is also a slope. One slope
                                // neighbour is enough, so the loop stops there.
                                foreach (Tile neigborTile in GetNeighborTiles(column, row, _foregroundTiles, mapWidth, mapHeight))
                                {
                                    if (neigborTile.IsSlope)
                                    {
                                        replacementSlopeList.Add(new IntPoint(column, row));
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }

                //now lets go through and switch out the slope for one of the variants
                foreach (IntPoint replacementLoc in replacementSlopeList)
                {
                    // IntPoint holds (column, row), so Y indexes the row and X the column.
                    Tile curTile = _foregroundTiles[replacementLoc.Y, replacementLoc.X];
                    
                    // A slope with no matching variant (0 or -1) is left as it is.
                    if (curTile.SlopeMatchingTileID != 0 && curTile.SlopeMatchingTileID != -1)
                    {
                        Tile replacementSlope = TileHandler.GetNewTileByID(curTile.SlopeMatchingTileID);
                        //now replace in the slope map
                        _foregroundTiles[replacementLoc.Y, replacementLoc.X] = replacementSlope;
                    }
                }
            }
        }
        #endregion
    }
}
