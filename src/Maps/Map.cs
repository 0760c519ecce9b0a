/*
 * Holds the state of one tile map: the chunk grid, three tile layers, lighting arrays, entity and
 * prefab lists, and settings for time, clouds and events. It also provides lookup, spawn and path
 * helpers that rely on that state. A prefab lookup finds the chunk containing a tile and checks
 * only that chunk's NearbyStaticPrefabs. Decal placement turns a centred world position into a
 * tile plus a pixel offset and hands both to the chunk. Xenoid spawning is gated by the carrier
 * xenolith's state, by the xenoids already alive and by timed reservations. Pathfinding runs a
 * solver over a 75x75 tile window centred on the start tile.
 */
#region

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;
using ProjectMercury;
using ProjectMercury.Renderers;
using SignsOfLife.Background;
using SignsOfLife.Background.ParallaxMaps;
using SignsOfLife.Clicker;
using SignsOfLife.Dialogue;
using SignsOfLife.Effects;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.States;
using SignsOfLife.Tiles;
using SignsOfLife.UI;
using SignsOfLife.XML;
using TerrainGeneratorShared;
using TiledSharp;
using Color = Microsoft.Xna.Framework.Color;
using Point = System.Drawing.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using AnimatedDecal = SignsOfLife.UI.AnimatedDecal;
using SP_XenoidCarrierWarpgate = SignsOfLife.Prefabs.StaticPrefabs.SP_XenoidCarrierWarpgate;
using SignsOfLife.Utils;
#endregion

namespace SignsOfLife.Maps
{
    internal partial class Map
    {
        #region published constants

        /// <summary>
        /// Size presets counted in chunks rather than pixels; they are public static fields, not
        /// constants, so any code can reassign them at runtime.
        /// </summary>
        public static int
            SMALL_CHUNKS_WIDTH = 48,
            VERY_SMALL_CHUNKS_WIDTH = 48,
            MEDIUM_CHUNKS_WIDTH = 88,
            LARGE_CHUNKS_WIDTH = 128,
            SMALL_DEEP_CHUNKS_HEIGHT = 24,
            NORMAL_CHUNKS_HEIGHT = 24;

        private int _hostility = 1;

        private float _cloudDensity = 1f;
        public float _nextCloudDensity = 1f;

        /// <summary>
        /// The ground row is shifted by TG_NewEarth.TileOffset, so it moves whenever that generator
        /// offset changes.
        /// </summary>
        public int _groundLevelTileY = 210 + TG_NewEarth.TileOffset;

        private float _cloudSpeedPerSecond = 20f,
                      _worldRotationDegreesPerSecond = 0.001f;

        private int _dayDuration = 4000,
                    _dawnDuration = 1200,
                    _nightDuration = 4000,
                    _duskDuration = 1200;

        private List<AnimatedDecal> _animatedDecals = new List<AnimatedDecal>();

        /// <summary>
        /// Living entities keyed by an integer ID, so each ID can map to only one entity at a time.
        /// </summary>
        public Dictionary<int, LivingEntity> _livingEntityDictionary = new Dictionary<int, LivingEntity>();

        private List<ManualParticle>
                        _aboveLightingManualParticles = new List<ManualParticle>(),
                        _belowLightingManualParticles = new List<ManualParticle>();

        /// <summary>
        /// Chunks that are currently active, kept separately from chunks that are still loading.
        /// </summary>
        public List<Chunk> _activeChunks = new List<Chunk>();
        public List<Chunk> _loadingChunks = new List<Chunk>();

        public Vector2 _spawnPoint = new Vector2(0, 0);

        private List<GameEffect> _effects = new List<GameEffect>();

        private bool _updatingTime = true;

        public bool
            _berenstainUniverse = true;

        private bool _spawningEnabled = true;

        private List<DialogueBox> _dialogBoxes = new List<DialogueBox>();
        /// <summary>
        /// These ID counters all start at 1 rather than 0.
        /// </summary>
        private int _highestItemID = 1,
                    _highestLivingEntityID = 1,
                    _highestDynamicEntityID = 1,
                    _highestStaticPrefabID = 1,
                    _highestBushID = 1,
                    _highestBushTrunkID = 1,
                    _highestBushLeafClusterID = 1;

        public List<StaticPrefab> _signalPrefabs = new List<StaticPrefab>();

        public List<StaticPrefab> _teleporters = new List<StaticPrefab>();
        public List<StaticPrefab> _xenoliths = new List<StaticPrefab>();
        public List<StaticPrefab> _deploymentPods = new List<StaticPrefab>();

        public List<SP_XenoidCarrierLocalWaypoint> _carrierLocalWaypoints = new List<SP_XenoidCarrierLocalWaypoint>();
        public List<LivingEntity> _xenoids = new List<LivingEntity>();
        public InventoryItemCollection _gpsItems = new InventoryItemCollection();
        public List<Vehicle> _escapePods = new List<Vehicle>();

        public List<MagicStructure> MagicStructures = new List<MagicStructure>();

        #endregion

        private string _name, _universeName;
        /// <summary>
        /// GetChunks returns this same array instance, so callers share it and see or make changes
        /// in place.
        /// </summary>
        public Chunk[,] _chunks;
        private Rectangle _worldBounds;
        public Biome _biome;
        private int _seed, _mapId;
        private MapGenType _worldGenType;
        /// <summary>
        /// These are static, so every Map instance shares one pair of chunk counts.
        /// </summary>
        private static int _numChunksWidth, _numChunksHeight;
        private ParallaxMap _parallaxMap;
        private int[] _highestBlockData, _skipTilesHighestBlockData, _highestPermanentBlockData;

        private Guid _mapGUID = Guid.NewGuid();
        public bool SavesToDisk = true;
        public int NumXenoidNatives = 8, MaxXenoidNatives = 8;
        /// <summary>
        /// Keyed by tile position, so queuing a second change for the same tile replaces the
        /// earlier entry instead of adding another.
        /// </summary>
        public Dictionary<IntPoint, IntPoint> TileChangedQueue = new Dictionary<IntPoint, IntPoint>();
        public SpaceClicker SpaceClicker = new SpaceClicker();
        private int _timeTillEventChanceMS = 3000000;
        private float _eventChance = .5f;
        public int _timeMS;
        public bool _recentlyDrewHologram = true, _recentlyDrewShaderPlayer = true;
        private Dictionary<string, BurningTile> _burningTiles = new Dictionary<string, BurningTile>();
        private Dictionary<string, BurningTile> _burningBackgroundTiles = new Dictionary<string, BurningTile>();
        private Rectangle _defaultGravRect = new Rectangle(0, 0, 64, 256);
        public int _maxHalloweenEventTimeMS = 1200000;

        private Dictionary<int, StaticPrefab> _respawnersByIDDict = new Dictionary<int, StaticPrefab>();
        private List<TreeBurnGraphic> _treeBurnGraphics = new List<TreeBurnGraphic>();
        private Dictionary<Guid, Guid> _playerUUIDToRespawnerUUID = new Dictionary<Guid, Guid>();
        public string PlayerToRespawnerGuidString = "";

        private List<RecentPosition> _recentPositions = new List<RecentPosition>();

        private string
                       _celestialObjectsRotCSV = "",
                       _headBoneName = "man_head",
                       _pelvisBoneName = "man_pelvis";

        private int _startingLightLevel = 255;

        /// <summary>
        /// Lighting grids stored as one byte per cell, with static lighting kept apart from the
        /// per-frame data.
        /// </summary>
        private byte[,] _lightingData;
        public byte[,] _staticLightingData;
        private Color[,] _colorLightingData, _colorLightingDataStatic;

        private List<Vector2> _delayedDynamicLightOrigins = new List<Vector2>();
        private List<float> _delayedDynamicLightRanges = new List<float>();
        private int testLightRange = 50;
        private int _lightingStepAmount = 20;

        private Color
                     _blackTransparent = new Color(0, 0, 0, 0);

        private float _worldRotationDeg;
        private float _gravity;
        private List<PlayerEntity> _players = new List<PlayerEntity>();
        private bool _powerOn;

        private Texture2D
                          _tileSheet,
                          _circularGradient,
                          _compiledTileSheet,
                          _oreTileSheet;

        private static Texture2D _blackSquare, _whiteSquare;
        /// <summary>
        /// These dummy tiles are static and shared by every map; the right-to-left slope is the one
        /// marked Flipped, in both constructors.
        /// </summary>
        private static Tile _dummyTile = new Tile(TileData.DummyTileData),
                            _dummyPlatformTile = new Tile(TileData.DummyPlatformTileData),
                            _dummySlopeLeftToRightTile = new Tile(TileData.DummyPlatformSlopeLeftToRightTileData),
                            _dummySlopeRightToLeftTile = new Tile(TileData.DummyPlatformSlopeRightToLeftTileData);
        /// <summary>
        /// The three tile layers: foreground, background that can be modified, and permanent
        /// background.
        /// </summary>
        public Tile[,] _foregroundTiles, _modifiableBackgroundTiles, _permanentBackgroundTiles;

        /// <summary>
        /// Readonly, so these can be assigned only in the constructor, which creates one event per
        /// tile layer bound to this map.
        /// </summary>
        private readonly TileChangedEvent
                           _foregroundTileChanged,
                           _modifiableBackgroundTileChanged,
                           _permanentBackgroundTileChanged;

        /// <summary>
        /// A placeholder chunk; the constructor builds it at chunk (0,0) and gives it ID -1, so it
        /// can be told apart from real chunks.
        /// </summary>
        public Chunk DummyChunk;

        private bool drawShadedCorners = true;

        private List<WorldEvent> _activeWorldEvents = new List<WorldEvent>();
        private float _alienPodSpawnChance = 1f;
        public double _deviceMessageDelay = 4000;
        /// <summary>
        /// Tiles are 32 pixels square. Every pixel-to-tile conversion below relies on this value.
        /// </summary>
        private const int TILE_SIZE = 32;
        public const int TILE_WIDTH = TILE_SIZE, TILE_HEIGHT = TILE_SIZE;
        /// <summary>
        /// A chunk is 2048 pixels across, which is 64 tiles of 32 pixels, matching CHUNK_TILE_WIDTH
        /// and CHUNK_TILE_HEIGHT.
        /// </summary>
        public const int CHUNK_WIDTH = 2048, CHUNK_HEIGHT = 2048;
        public const int CHUNK_TILE_WIDTH = 64, CHUNK_TILE_HEIGHT = 64;
        private TestFluidSys _fluidSimulation;
        public InventoryItemType _tastyMushroomType, _speedyMushroomType;
        /// <summary>
        /// Quarter-turn angles in radians: index 0 is 0 degrees, 1 is 90, 2 is 180 and 3 is 270.
        /// </summary>
        private static float[] _rotations =
        {
            (float) GeomUtils.DegreeToRadian(0),
            (float) GeomUtils.DegreeToRadian(90),
            (float) GeomUtils.DegreeToRadian(180),
            (float) GeomUtils.DegreeToRadian(270)
        };
        public int WORLD_GEN_WIDTH, WORLD_GEN_HEIGHT;


        //AI Spawning
        private int _minPrayXenoidTimeDelayMS = 300000, _maxPrayXenoidTimeDelayMS = 1200000;

        private Rectangle _damageOverlay1, _damageOverlay2, _damageOverlay3, _damageOverlay4;
        public SP_CarrierXenolith _carrierXenolith;
        public SP_Generator _pioneerGenerator;
        public SP_XenoidCarrierManufacturerCore _manufacturerCore;
        public SP_XenoidCarrierWarpgate _carrierWarpgate;
        public SP_RiggedAlienPod _riggedAlienPod;
        public SP_FlowControl _flowControl;
        private static Rectangle _blackCornerBounds, _fullBlackBounds;
        public int CurTimeSinceLastEventMS, HalloweenEventTimeRemainingMS, AutumnEventTimeRemainingMS;
        public bool UpdatedOnce;
        public Weather Weather;
        public WorldGenDetails WorldGenDetails;
        public SpawnHandler MobSpawnHandler;
        /// <summary>
        /// The only types PickXenoidToSpawn can choose from, which means at most three xenoids can
        /// be alive or reserved at once through that path.
        /// </summary>
        private static List<LivingEntityType> _spawnableXenoidTypes = new List<LivingEntityType>
        {
            LivingEntityType.XENOID_SCOUT,
            LivingEntityType.XENOID_CHURL_SCRAPPER,
            LivingEntityType.XENOID_SPECIALIST
        };
        /// <summary>
        /// Size of the pathfinding window in tiles; 75 / 2 is 37 in integer math, so the start tile
        /// sits 37 tiles from the window's left and top edges.
        /// </summary>
        private static int mediumPathFindTileWidth = 75, mediumPathFindTileHeight = 75;
        public Dictionary<string, bool> _booleanFlagsDict = new Dictionary<string, bool>();

        /// <summary>
        /// Pathfinding grid cached between calls; FindTilePath builds it once and then only
        /// refreshes the wall flags.
        /// </summary>
        private MyPathNode[,] grid;

        /// <summary>
        /// Parallel lists: _reservedTimeRemainingMS[i] is the remaining time for _reservedTypes[i].
        /// ReserveXenoidType adds to both lists together to keep their indices aligned.
        /// </summary>
        private List<LivingEntityType>
                         _reservedTypes = new List<LivingEntityType>();

        private List<int>
                        _reservedTimeRemainingMS = new List<int>();

        private static string _tileTexturePath = "SpriteSheets/tileSpriteSheet", _tileTextureMapPath = "SpriteSheets/tileSpriteSheetMap";
        private const int TASTY_FUNGI_OFFSET = 123, POISON_FUNGI_OFFSET = TASTY_FUNGI_OFFSET + 1, BERENSTAIN_UNIVERSE_OFFSET = POISON_FUNGI_OFFSET;
        public static string _xenobiologistSurname = "Berenstain",
                             _engineerSurname = "Johnson",
                             _captainSurname = "Dingel",
                             _janitorSurname = "Horvath";
        private static Dictionary<int, int> _baseWidthByType = new Dictionary<int, int>();
        private IntPoint walkableCheckPoint = new IntPoint(0, 0);
        /// <summary>
        /// Reciprocals of the tile size (1/32), so a pixel coordinate can be converted to tiles by
        /// multiplying.
        /// </summary>
        public const float TILE_WIDTH_RATIO = 1f / TILE_WIDTH, TILE_HEIGHT_RATIO = 1f / TILE_HEIGHT;
        /// <summary>
        /// Tile type IDs that mobs may spawn on.
        /// </summary>
        private static List<int> _tilesMobCanSpawnOn = new List<int>{2, 14, 3, 13, 17, 21, 20, 16, 15, 19, 22};
        private static List<int> _tilesMobCanSpawnOnXenoid = new List<int>{2, 14, 3, 13, 17, 21, 20, 16, 15, 19, 22};
        public static bool OverridePowerOn = false, OverridePowerOff = false;
        private float _nextBugTime;
        private Color
            _yellowBugColor = new Color(1, .9f, .6f),
            _blueBugColor = new Color(.6f, .9f, 1);

        public List<Chunk> _chunksActivatedSinceLastSave = new List<Chunk>();

        public int _sleepingItems;

        /// <summary>
        /// Half a tile in each direction, (16,16), used to move from a tile's corner to its centre.
        /// </summary>
        public static readonly Vector2 TileCenterOffset = new Vector2(TILE_WIDTH / 2, TILE_HEIGHT / 2);

        public TG_Old TerrainGenerator;
        public TerrainGeneratorShared.TerrainGenerator NewTerrainGenerator;


        #region XENOLITH MAP FEATURE

        private int _timeTillNextAlienPodCheck;
        private int _alienDropRefractoryTimeMS;
        private bool _beenNearXenolith, _beenNearPod;
        private Cue _rumbleCue;
        private SpaceLaser _spaceLaser;
        private double _prayXenoidTimeDelayRemainingMS;
        public bool CanSpawnPrayingXenoid;

        #endregion

        public static int _lightingSubdivisions = 2;
        private const int MAX_LIGHT_SUBDIVISIONS = 2, GOOD_LIGHTING_DIVS = 2, UNGOOD_LIGHTING_DIVS = 1;

        /// <summary>
        /// HALFTILE_OFFSET is half of the 32-pixel tile.
        /// </summary>
        public const int LOOP_EXTRA_CHUNK_OFFSET = 2, HALFTILE_OFFSET = 16;

        private float _lightPercent = 0, _minLightPercent = 0;
        public static int LIGHTING_OVERDRAW_TILE_BUFFER = 2, LIGHTING_ZOOM = 1;

        public void AddQueuedEntityEnter(DynamicEntity item, Chunk chunk, bool activateChunk)
        {
        }

        /// <summary>
        /// Runs once, before the first Map is used. It flags the right-to-left dummy slope as
        /// flipped and registers the dummy tile data with Config.
        /// </summary>
        static Map()
        {
            _dummySlopeRightToLeftTile.Flipped = true;
            Config.AddTileConfig(TileData.DummyTileData);
            Config.AddTileConfig(TileData.DummyPlatformTileData);
            Config.AddTileConfig(TileData.DummyPlatformSlopeLeftToRightTileData);
            Config.AddTileConfig(TileData.DummyPlatformSlopeRightToLeftTileData);
            Config.AddTileConfig(TileData.DummyTileDataLadder);
            Config.AddTileConfig(TileData.DummyTileDataNoFringe);
            Config.AddTileConfig(TileData.DummyTileDataBlockLight);
            Config.AddTileConfig(TileData.DummyTileData);
        }

        /// <summary>
        /// LoadContent runs first so textures and sprite rectangles exist before anything else is
        /// built. The constructor then makes the dummy chunk, sets gravity to 0.45, creates one
        /// change event per tile layer and creates the Weather.
        /// </summary>
        public Map()
        {
            LoadContent();
            DummyChunk = new Chunk(this, 0, 0);
            DummyChunk.ChunkId = -1;
            _gravity = 0.45f;
            _foregroundTileChanged = new TileChangedEvent(this);
            _modifiableBackgroundTileChanged = new TileChangedEvent(this);
            _permanentBackgroundTileChanged = new TileChangedEvent(this);
            _dummySlopeRightToLeftTile.Flipped = true;
            Weather = new Weather();
        }

        public Chunk[,] GetChunks()
        {
            return _chunks;
        }

       
        /// <summary>
        /// Gets the most generic type of StaticPrefab spanning the tile in question.
        /// If you want a specific type of prefab, either iterate chunk.NearbyStaticPrefabs yourself
        /// or use the overload with a specificPrefabType. This is due to the fact that certain
        /// prefabs may be hiding behind walls and must be excluded to make the checking more relevant.
        /// </summary>
        /// <returns>StaticPrefab</returns>
        public StaticPrefab GetStaticPrefabAtTile(IntPoint tileLoc, StaticPrefabType specificPrefabType)
        {
            // Forwards to the three-argument overload, which does all of the lookup work.
            return GetStaticPrefabAtTile(tileLoc.X, tileLoc.Y, specificPrefabType);
        }
        public StaticPrefab GetStaticPrefabAtTile(IntPoint tileLoc)
        {
            // StaticPrefabType.NULL means any prefab type is accepted.
            return GetStaticPrefabAtTile(tileLoc.X, tileLoc.Y, StaticPrefabType.NULL);
        }
        public StaticPrefab GetStaticPrefabAtTile(int tileX, int tileY)
        {
            return GetStaticPrefabAtTile(tileX, tileY, StaticPrefabType.NULL);
        }

        /// <summary>
        /// Gets the most generic type of StaticPrefab spanning the tile in question.
        /// If you want a specific type of prefab, either iterate chunk.NearbyStaticPrefabs yourself
        /// or use the overload with a specificPrefabType. This is due to the fact that certain
        /// prefabs may be hiding behind walls and must be excluded to make the checking more relevant.
        /// </summary>
        /// <returns>StaticPrefab</returns>
        public StaticPrefab GetStaticPrefabAtTile(int tileX, int tileY, StaticPrefabType specificPrefabType)
        {
            // NULL acts as the "no filter" marker; any other value limits the match to that one
            // type.
            bool specificPrefabTypeUsed = specificPrefabType != StaticPrefabType.NULL;
            // Only prefabs listed on the chunk that holds the tile are checked. If no chunk is
            // found, the method returns null.
            Chunk chunk = GetChunkAtTile(tileX, tileY);
            if (chunk != null)
            {
                // Returns the first match in the chunk's list order, so when several prefabs cover
                // the tile, the one listed earlier wins.
                foreach (StaticPrefab prefab in chunk.NearbyStaticPrefabs)
                {
                    if (specificPrefabTypeUsed)//if user wants to get a specific prefabType
                    {
                        if (prefab.StaticPrefabType == specificPrefabType)//if this prefab type is correct
                        {
                            if (prefab.IsTileOccupied(tileX, tileY))//if this prefab is using the current tile
                            {
                                return prefab;
                            }
                        }
                    }
                    else
                    {
                        if (prefab.IsTileOccupied(tileX, tileY))//if this prefab is using the current tile
                        {
                            return prefab;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads textures and sprite-sheet rectangles. _blackSquare, _whiteSquare and the
        /// black-corner bounds are static, so every new Map reloads them for all instances.
        /// </summary>
        private void LoadContent()
        {
            _compiledTileSheet = ContentHandler.GetTexture("SpriteSheets/tileSpriteSheet");
            _oreTileSheet = ContentHandler.GetTexture("SpriteSheets/oreSpriteSheet");
            _circularGradient = ContentHandler.GetTexture("circularGradient");
            _tileSheet = ContentHandler.GetTexture("tilesheet");
            _blackSquare = ContentHandler.GetTexture("Sprites/blackSquare");
            _whiteSquare = ContentHandler.GetTexture("Sprites/whiteSquare");

            _damageOverlay1 = ContentHandler.GetCompiledRectangle(_tileTextureMapPath, "tileDamage1");
            _damageOverlay2 = ContentHandler.GetCompiledRectangle(_tileTextureMapPath, "tileDamage2");
            _damageOverlay3 = ContentHandler.GetCompiledRectangle(_tileTextureMapPath, "tileDamage3");
            _damageOverlay4 = ContentHandler.GetCompiledRectangle(_tileTextureMapPath, "tileDamage4");

            // The literal path here is the same as _tileTextureMapPath.
            _blackCornerBounds = ContentHandler.GetCompiledRectangle(
                "SpriteSheets/tileSpriteSheetMap",
                "blackCorner");
            _fullBlackBounds = ContentHandler.GetCompiledRectangle(
                "SpriteSheets/tileSpriteSheetMap",
                "blackCorner32");
        }

        /// <summary>
        /// Only NEW_EARTH maps create generators; for any other type, TerrainGenerator and
        /// NewTerrainGenerator are left as they were. _worldGenType and WorldGenDetails are read
        /// here, so they must be set before this call.
        /// </summary>
        public void InitializeTerrainGenerator(int seed, int mapWidth, int mapHeight)
        {
            if (_worldGenType == MapGenType.NEW_EARTH)
            {
                TerrainGenerator = new TG_NewEarth(Seed, mapWidth, mapHeight);
                NewTerrainGenerator = new TerrainGeneratorShared.TerrainGenerator();
                NewTerrainGenerator.InitializeOverlays(seed, mapWidth, mapHeight, WorldGenDetails);
            }
        }

        public Texture2D GetTileTexture()
        {
            return _compiledTileSheet;
        }

        public void PlayParticleEffectOnce(string particleEffectPath, float posX, float posY)
        {
            // Fires the effect once, drawn above the lighting layer, with no rotation and no extra
            // arguments.
            ParticleHandler.TriggerManagedOnce(
                particleEffectPath,
                new Vector2(posX, posY),
                ParticleDepth.OVER_LIGHTING,
                0,
                null,
                null,
                null);
        }
        public void AddDecal(string decalSpriteName, Vector2 globalPosition, int lifeTime)
        {
            // Uses no fade-out start time and a rotation of 0.
            AddDecal(decalSpriteName, globalPosition, lifeTime, 0, 0);
        }

        /// <summary>
        /// Stores the decal by tile plus a pixel offset. Example: the decal is centred at (100,70)
        /// and its sprite is 20x10, so its top-left is (90,65). If that point lies in tile (2,2),
        /// tilePos is (64,64) and the offset is (26,1). Halving uses integer division, so a
        /// 21-pixel-wide sprite is shifted by 10 pixels, not 10.5.
        /// </summary>
        public void AddDecal(string decalSpriteName, Vector2 globalPosition, int lifeTime, int startFadeOutTime, int rotInt)
        {
            // The chunk is chosen from the decal's centre point; if no chunk is found there,
            // nothing is added.
            Chunk chunk = GetChunkAtPoint(globalPosition);
            Rectangle bounds = ContentHandler.GetCompiledRectangle(DecalTile.DecalSpriteSheetMapPath, decalSpriteName);

            IntPoint tileLoc = GetTileLocAtPoint(globalPosition - new Vector2(bounds.Width / 2, bounds.Height / 2));

            Vector2 oldSpot = new Vector2(globalPosition.X - (bounds.Width / 2), globalPosition.Y - (bounds.Height / 2)),
                    tilePos = new Vector2(tileLoc.X * TILE_WIDTH, tileLoc.Y * TILE_HEIGHT),
                    offset = oldSpot - tilePos;

            if (chunk != null)
                chunk.AddDecal(decalSpriteName, bounds, tileLoc.X, tileLoc.Y, lifeTime, startFadeOutTime, offset, rotInt);
        }

        #region Magic Methods

        public bool CanXenoidSpawn(LivingEntityType livingEntityType)
        {
            // No xenoid of any type can spawn unless the carrier xenolith exists and its State is
            // exactly "active".
            if(_carrierXenolith==null || (_carrierXenolith.State != "active"))
            {
                //The ship MUST be working to spawn xenoids
                return false;
            }

            // Each entry in _xenoids is cast to RiggedMob by the foreach, so the list must hold
            // only RiggedMob instances or the loop throws.
            foreach (RiggedMob mob in _xenoids)
            {
                if (mob.LivingEntityType == livingEntityType)
                {
                    return false;
                }
            }

            // A type that is reserved counts as taken even if no mob of that type is alive, so
            // each type is limited to one living or reserved instance.
            foreach (LivingEntityType checkType in _reservedTypes)
            {
                if (checkType == livingEntityType)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds a new reservation, or extends an existing one so that it never gets shorter.
        /// Example: if 5000 ms remain, a call with 3000 leaves 5000, while a call with 8000 raises
        /// it to 8000.
        /// </summary>
        public void ReserveXenoidType(LivingEntityType livingEntityType, int reserveTimeMS)
        {
            int listIndex = _reservedTypes.IndexOf(livingEntityType);
            if (listIndex == -1)
            {
                _reservedTypes.Add(livingEntityType);
                _reservedTimeRemainingMS.Add(reserveTimeMS);
            }
            else
            {
                int backupTimeMS = _reservedTimeRemainingMS[listIndex];
                if (backupTimeMS < reserveTimeMS)
                {
                    backupTimeMS = reserveTimeMS;
                }

                _reservedTimeRemainingMS[listIndex] = backupTimeMS;
            }
        }

        /// <summary>
        /// Builds the set of types that are alive or reserved, removes them from the spawnable
        /// list, and picks one of the rest uniformly at random. Example: if a scout is alive and a
        /// specialist is reserved, only the churl scrapper is left. It does not check the carrier
        /// xenolith; CanXenoidSpawn does that.
        /// </summary>
        public RiggedMob PickXenoidToSpawn()
        {
            List<LivingEntityType> occupiedTypes = new List<LivingEntityType>();
            foreach (RiggedMob mob in _xenoids)
            {
                if (!occupiedTypes.Contains(mob.LivingEntityType))
                {
                    occupiedTypes.Add(mob.LivingEntityType);
                }
            }
            foreach (LivingEntityType livingEntityType in _reservedTypes)
            {
                if (!occupiedTypes.Contains(livingEntityType))
                {
                    occupiedTypes.Add(livingEntityType);
                }
            }

            List<LivingEntityType> chooseFromTypes = new List<LivingEntityType>();
            foreach (LivingEntityType type in _spawnableXenoidTypes)
            {
                if (!occupiedTypes.Contains(type))
                {
                    chooseFromTypes.Add(type);
                }
            }
            // Returns null when all three spawnable types are taken.
            if (chooseFromTypes.Count > 0)
            {
                // Next(count) returns an index from 0 to count - 1, so every remaining type has an
                // equal chance.
                LivingEntityType chosenType = chooseFromTypes[MathUtils.random.Next(chooseFromTypes.Count)];
                switch (chosenType)
                {
                    case LivingEntityType.XENOID_SCOUT:
                        XenoidScout xenoidScout = new XenoidScout();
                        // Every xenoid created here is set to armored before it is returned.
                        xenoidScout.SetArmored(true);
                        return xenoidScout;
                    case LivingEntityType.XENOID_CHURL_SCRAPPER:
                        XenoidChurlScrapper xenoidChurlScrapper = new XenoidChurlScrapper();
                        xenoidChurlScrapper.SetArmored(true);
                        return xenoidChurlScrapper;
                    case LivingEntityType.XENOID_SPECIALIST:
                        XenoidSpecialist xenoidSpecialist = new XenoidSpecialist();
                        xenoidSpecialist.SetArmored(true);
                        return xenoidSpecialist;
                }
            }

            return null;
        }

        #region Pathfinding

        /// <returns>List in reverse order of the path.</returns>
        public IntPoint[] FindTilePath(IntPoint beginTile, IntPoint endTile)
        {
            int pathFindingWidth = mediumPathFindTileWidth, pathFindingHeight = mediumPathFindTileHeight;
            int beginX = beginTile.X - pathFindingWidth / 2, beginY = beginTile.Y - pathFindingHeight / 2;
            if (grid == null)
            {
                // The first call creates each node with its local grid X and Y. Later calls reuse
                // those nodes and only recompute IsWall for the new window.
                grid = new MyPathNode[mediumPathFindTileWidth, mediumPathFindTileHeight];
                for (int i = 0; i < pathFindingWidth; i++)
                {
                    for (int j = 0; j < pathFindingHeight; j++)
                    {
                        grid[i, j] = new MyPathNode() { IsWall = !IsTileAllowLight(i + beginX, j + beginY), X = i, Y = j };
                    }
                }
            }
            else
            {
                for (int i = 0; i < pathFindingWidth; i++)
                {
                    for (int j = 0; j < pathFindingHeight; j++)
                    {
                        grid[i, j].IsWall = !IsTileAllowLight(i + beginX, j + beginY);
                    }
                }
            }

            SignsOfLife.States.MySolver<MyPathNode, object> pathfinder = new MySolver<MyPathNode, object>(grid);

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            IEnumerable<MyPathNode> path = null;
            // The end tile must land at local coordinates 1 to 74 on both axes. Otherwise no
            // search runs, path stays null and the method returns null.
            if (endTile.X - beginX > 0 && endTile.Y - beginY > 0 &&
                endTile.X - beginX < pathFindingWidth && endTile.Y - beginY < pathFindingHeight)
            {
                path = pathfinder.Search(new Point(beginTile.X - beginX, beginTile.Y - beginY),
                    new Point(endTile.X - beginX, endTile.Y - beginY), null);
            }
            stopwatch.Stop();
            // Logs the pathfinding time on every call, including calls that skip the search.
            Logger.WriteLine("Pathfinding took " + stopwatch.ElapsedMilliseconds + "ms to complete.");

            if (path == null)
            {
                return null;
            }

            // Converts each local node back to world tiles by adding the window origin back.
            // Example: local (5,7) with an origin of (63,13) becomes tile (68,20).
            int pathCount = path.Count();
            IntPoint[] outPath = new IntPoint[pathCount];
            for (int i = 0; i < pathCount; i++)
            {
                MyPathNode node = path.ElementAt(i);
                outPath[i] = new IntPoint(node.X + beginX, node.Y + beginY);
            }

            return outPath;
        }

        #endregion


        #endregion
    }
}
