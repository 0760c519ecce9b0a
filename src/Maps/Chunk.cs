/*
 * Simulates and stores one 64-by-64-tile block of the map. It owns the items, mobs, plants,
 * bushes, trees, prefabs, decals, tile effects and static lights found there, updates them each
 * frame, and saves or loads them. Update runs the contents in a fixed order and counts down
 * DeactivateDelay. While the chunk is still active, Update then rebuilds the Nearby lists as
 * unions over the 3x3 block from GetChunkAndSurroundingChunks, and growth, prefab and item lookups
 * read those lists instead of scanning the map. Static sets and methods collect the light sources
 * touched by tile changes so they can be cleaned and recalculated in separate passes. Tiles are
 * packed into a Zip-compressed binary blob that stays cached until DirtyCompressedByteData is
 * called, while entities travel as XML fragments, '#'-joined strings or SQLite rows, and hosts
 * push item, flora and tile-effect changes to peers on timers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background;
using SignsOfLife.Cutscenes;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.Deposits;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Entities.Items.RiggedItems;
using SignsOfLife.Entities.Plants;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Flora;
using SignsOfLife.IO;
using SignsOfLife.Network;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Spriter;
using SignsOfLife.States;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using Microsoft.Data.Sqlite;
using BushTrunkData = SignsOfLife.XML.BushTrunkData;
using BushLeafClusterData = SignsOfLife.XML.BushLeafClusterData;

namespace SignsOfLife.Maps
{
    internal class Chunk
    {
        /// <summary>
        /// Chunk width in pixels: 64 tiles of Tile.WIDTH each. The tile loops in this class use the
        /// same 64 as a count of tiles, so chunk X covers tile columns X*64 through X*64+63, and
        /// chunk Y covers rows Y*64 through Y*64+63.
        /// </summary>
        public const int WIDTH = 64 * Tile.WIDTH;

        /// <summary>
        /// Cleared by DeactivateChunk once _deactivateDelay runs out; nothing in this class sets it
        /// back to true, so reactivation has to come through the IsActive setter.
        /// </summary>
        private bool _active = false;
        /// <summary>
        /// Key used to select this chunk's rows from the inventoryItems table in
        /// DeSerializeInventoryItemsDB.
        /// </summary>
        private int _chunkId;

        private bool _attemptToSpawnMobThisUpdate = false;
        private float _curTrySpawnTime;
        /// <summary>
        /// Milliseconds left before Update deactivates the chunk. Update subtracts each frame's
        /// elapsed milliseconds, and nothing in this class raises the value, so the chunk stays
        /// active only while code outside keeps setting DeactivateDelay to a positive number.
        /// </summary>
        private int _deactivateDelay = 0;
        /// <summary>
        /// Value of SpaceGame._curTime at the previous Update, in ticks, as the TicksPerMillisecond
        /// division in HandlePassedTime shows. Zero means no Update has run yet, so the first call
        /// reports no passed time to the prefabs.
        /// </summary>
        protected long _lastUpdateTime;

        /// <summary>
        /// Not read anywhere in this class; the countdown that Update actually uses is the
        /// per-instance DeactivateDelay.
        /// </summary>
        public static int DEACTIVATE_CHUNK_DELAY_MS = 5000;

        private List<DecalTile> _decalTiles = new List<DecalTile>();
        private List<DynamicEntity> _dynamicEntities = new List<DynamicEntity>();
        /// <summary>
        /// Elevators appear both here and in _inventoryItems. UpdateInventoryItems skips them for
        /// movement and physics, and UpdateElevators updates them instead, so each elevator is
        /// updated once per frame only if UpdateElevators is called.
        /// </summary>
        private InventoryItemCollection _elevators = new InventoryItemCollection();

        private List<FlamingTile> _flamingTiles = new List<FlamingTile>();
        /// <summary>
        /// Pixel rectangles of the shafts of every grav lift prefab in this chunk. They are rebuilt
        /// by UpdateGravLiftRects and tested by IsGravLiftAtPoint, and are only as current as the
        /// last rebuild.
        /// </summary>
        public List<Rectangle> _gravLiftRects = new List<Rectangle>();
        private List<BackgroundObject> _groundScatterObjects = new List<BackgroundObject>();

        private int _lowerLimitMinorMobs;


        public Map _map;
        private int _mapId;
        private float _maxTrySpawnTime;
        private float _minTrySpawnTime;
        public RenderTarget2D MinimapRT;

        public bool[] MinimapBoolArray = null;
        private InventoryItemCollection _inventoryItems = new InventoryItemCollection();

        private List<IrradiatedTile> _irradiatedTiles = new List<IrradiatedTile>();
        public InventoryItemCollection _backdropItems = new InventoryItemCollection();
        /// <summary>
        /// Items with custom collisions or that can be stood on, grouped by their truncated Y in
        /// ascending order. UpdateInventoryItems builds a fresh dictionary each call and assigns it
        /// in one step, so ItemColliders readers see either the old index or the new one, never a
        /// half-built one.
        /// </summary>
        private SortedDictionary<int, InventoryItemCollection> _itemColliders = new SortedDictionary<int, InventoryItemCollection>();

        //mobs
        private double _maxTimeBetweenMobSpawns = 100000;
        private double _minTimeBetweenMobSpawns = 10000;
        private List<LivingEntity> _mobs = new List<LivingEntity>();

        private List<Bush> _nearbyBushes = new List<Bush>();
        /// <summary>
        /// This chunk and its up to eight neighbours, set by Initialize. Each Nearby list below is
        /// the union of one per-chunk list over these chunks, and the light routines scan this same
        /// set.
        /// </summary>
        private List<Chunk> _nearbyChunks = new List<Chunk>();
        private List<DynamicEntity> _nearbyDynamicEntities = new List<DynamicEntity>();

        /// <summary>
        /// Snapshot of NearbyWorkTablesInRange taken at the start of each
        /// CalculateEntitiesInSurroundingChunks, so the previous and the current set of reachable
        /// work tables can be compared.
        /// </summary>
        public readonly List<WorkTable> _lastNearbyWorkTablesInRange = new List<WorkTable>();

        private List<InventoryItem> _nearbyItems = new List<InventoryItem>();
        private List<LivingEntity> _nearbyMobs = new List<LivingEntity>();
        private List<NewTree> _nearbyNewTrees = new List<NewTree>();

        private List<StaticPrefab> _nearbyStaticPrefabs = new List<StaticPrefab>();
        /// <summary>
        /// Union of the _workTablesInRange lists of every chunk in NearbyChunks, as of the last
        /// cache rebuild.
        /// </summary>
        public readonly List<WorkTable> NearbyWorkTablesInRange = new List<WorkTable>();
        private List<SpriterPlant> _nearbySpriterPlants = new List<SpriterPlant>();
        public List<NewTree> _newTrees = new List<NewTree>();

        /// <summary>
        /// Guards the entity lists during most additions and removals and while the serialize
        /// methods enumerate them. The per-frame update loops read the lists without taking it, and
        /// the tile-effect lists are never locked.
        /// </summary>
        public object LockObject = new object();
        private double _spawnMobTime = 5000;
        /// <summary>
        /// Cached output of EncodeCompressed. GetCompressedTileData returns it unchanged until
        /// DirtyCompressedByteData sets it back to null, so stale bytes are served if tiles change
        /// without that call.
        /// </summary>
        private byte[] _latestCompressedByteArray = null;
        private List<Entity> _staticEntities = new List<Entity>();

        private List<StaticPrefab> _staticPrefabs = new List<StaticPrefab>();

        private List<Bush> _bushes = new List<Bush>();

        public List<SpriterPlant> _spriterPlants = new List<SpriterPlant>();
        /// <summary>
        /// Host-only countdown in milliseconds to the next batch send of RecentlyMovedItems. It is
        /// reset to 100 each time it expires, whether or not any item moved.
        /// </summary>
        public int _timeTillNextMovedUpdate = 1000;
        /// <summary>
        /// Host-only countdown to a full item position sync. The constructor and every resync draw
        /// it from 4000 to 4999 ms, which spreads the full syncs of different chunks over time
        /// instead of sending them all on one frame.
        /// </summary>
        public int _timeTillNextSync = 5000;

        private List<TreeLineFlora> _treeLineFloras = new List<TreeLineFlora>();

        /// <summary>
        /// Work tables of this chunk whose center lies within the player's grab range. Each
        /// UpdateInventoryItems clears and refills it, and CalculateEntitiesInSurroundingChunks
        /// merges it into the neighbourhood-wide list.
        /// </summary>
        private readonly List<WorkTable> _workTablesInRange = new List<WorkTable>();

        private int _x;
        private int _y;
        /// <summary>
        /// Static, so every chunk shares one counter: each UpdateInventoryItems call of any chunk
        /// takes one tick from it. While it is above zero, UpdateMobs zeroes each mob's vertical
        /// speed and skips gravity. With five active chunks updating every frame, the 50 ticks last
        /// ten frames.
        /// </summary>
        private static int _physicsTicksRemaining = 50;

        /// <summary>
        /// Host-only countdown to the next SendFloraUpdatesToPeers. It starts at zero, so the first
        /// UpdateSpriterPlants on a host sends at once; after that it is redrawn from 1000 to 1999
        /// ms.
        /// </summary>
        private int _timeTillNextFloraSync = 0;
        private List<CorrodedTile> _corrodedTiles = new List<CorrodedTile>();

        private double _curTimeBetweenMobSpawns = 5000;
        /// <summary>
        /// Milliseconds until the next TryGrowRoots attempt, redrawn from 100 to 499 after each
        /// attempt.
        /// </summary>
        private int _rootGrowTimeRemaining = 0;
        private int _upperLimitNearbyMinorMobs;
        private int _upperLimitMinorMobs;
        /// <summary>
        /// Pooled per-tile variation data. It is present only between
        /// PrepareChunkedAdditionalTileData and ClearChunkedAdditionalTileData, and the variation
        /// getters below return 0 while it is null.
        /// </summary>
        private ChunkedAdditionalTileData _chunkedAdditionalTileData;

        /// <summary>
        /// Static sets of light sources, stored as self-keyed dictionaries so each source appears
        /// once however many tile changes touch it. CompileLightSourcesToUpdate fills both sets,
        /// CleanLightSources drains _lightSourcesToClean, and TileChangedAction drains
        /// _lightSourcesToUpdate; being static, they collect work from every chunk and map.
        /// </summary>
        public static Dictionary<NewStaticLightSource, NewStaticLightSource> _lightSourcesToClean = new Dictionary<NewStaticLightSource, NewStaticLightSource>();
        public static Dictionary<NewStaticLightSource, NewStaticLightSource> _lightSourcesToUpdate = new Dictionary<NewStaticLightSource, NewStaticLightSource>();

        /// <summary>
        /// Light sources registered with this chunk. The light routines find overlaps by scanning
        /// this list on every chunk of a NearbyChunks block, so a light only meets lights
        /// registered within that 3x3 block.
        /// </summary>
        public List<NewStaticLightSource> _newStaticLightSources = new List<NewStaticLightSource>();
        /// <summary>
        /// Mobs handed to this chunk that have not finished loading. HandleQueuedAddMob moves each
        /// one into _mobs once IsLoaded reports true, and NewSerializeLivingEntities saves them
        /// together with the active mobs.
        /// </summary>
        private List<LivingEntity> _queuedAddMobs = new List<LivingEntity>();

        /// <summary>
        /// Host-only set of items whose position changed since the last batch. It is sent to peers
        /// in one message when _timeTillNextMovedUpdate expires and then cleared; membership is
        /// checked by ItemID, so an item that moves every frame is listed once per batch.
        /// </summary>
        private readonly InventoryItemCollection RecentlyMovedItems = new InventoryItemCollection();
        private int WATER_MULT = 8;
        private List<HologramDecoy> _nearbyDecoys = new List<HologramDecoy>();


        /// <summary>
        /// Hologram decoys of this chunk, kept alongside _inventoryItems and gathered into
        /// NearbyDecoys by CalculateEntitiesInSurroundingChunks.
        /// </summary>
        private InventoryItemCollection<HologramDecoy> _decoys = new InventoryItemCollection<HologramDecoy>();
        /// <summary>
        /// Stores the map and the chunk's grid coordinates. The random first sync delay keeps
        /// chunks created at the same moment from all sending full item syncs on the same frame.
        /// </summary>
        public Chunk(Map map, int chunkX, int chunkY)
        {
            _map = map;
            _x = chunkX;
            _y = chunkY;
            _timeTillNextSync = MathUtils.random.Next(4000, 5000);
        }

        /// <summary>
        /// Passes CleanUp to every inventory item of the chunk; mobs, plants, prefabs and lights
        /// are not touched here.
        /// </summary>
        public void CleanUp()
        {
            foreach (InventoryItem inventoryItem in _inventoryItems)
            {
                inventoryItem.CleanUp();
            }
        }

        /// <summary>
        /// Returns the pooled data by marking it not in use and drops the reference. It must follow
        /// PrepareChunkedAdditionalTileData, because the field is dereferenced here without a null
        /// check.
        /// </summary>
        public void ClearChunkedAdditionalTileData()
        {
            _chunkedAdditionalTileData.InUse = false;
            this._chunkedAdditionalTileData = null;
        }

        /// <summary>
        /// Takes pooled variation data for this chunk's grid coordinates from
        /// ChunkedAdditionalTileData; it is given back through ClearChunkedAdditionalTileData.
        /// </summary>
        public void PrepareChunkedAdditionalTileData()
        {
            this._chunkedAdditionalTileData = ChunkedAdditionalTileData.GetPooledData(this.X, this.Y);
        }

        /// <summary>
        /// Returns a byte from 0 to the number of variations of coveringType - 1
        /// </summary>
        public byte GetCoveringVariationIndex(CoveringType coveringType, int tileX, int tileY)
        {
            // Without prepared data every tile draws variation 0.
            if (this._chunkedAdditionalTileData == null)
            {
                return 0;
            }

            // Passes the covering's variation count, which the pooled data uses as the bound for
            // the index it stores or returns for this tile.
            return this._chunkedAdditionalTileData.GetCoveringVariationIndex(tileX, tileY, coveringType.GetNumVariations());
        }

        /// <summary>
        /// Resets the tile's stored covering variation in the pooled data; this is a no-op while no
        /// data is prepared.
        /// </summary>
        public void ClearCoveringVariationIndex(int tileX, int tileY)
        {
            if (this._chunkedAdditionalTileData == null)
            {
                return;
            }

            this._chunkedAdditionalTileData.ClearCoveringVariationIndex(tileX, tileY);
        }

        /// <summary>
        /// Returns a byte from 0 to tileData.FringeCenterSpriteBounds.Length - 1
        /// </summary>
        public byte GetFringeVariationIndex(TileData tileData, int tileX, int tileY)
        {
            if (this._chunkedAdditionalTileData == null)
            {
                return 0;
            }

            // A missing tile config, or one without fringe sprites, also falls back to variation
            // 0, so the pooled data is only asked when there is a real number of fringe variations
            // to bound the index.
            if (tileData == null)
            {
                return 0;
            }

            if (tileData.FringeCenterSpriteBounds == null)
            {
                return 0;
            }

            // The LINQ Count of the sprite bounds becomes the bound passed to the pooled data.
            return this._chunkedAdditionalTileData.GetFringeVariationIndex(tileX, tileY, tileData.FringeCenterSpriteBounds.Count());
        }

        public void ClearFringeVariationIndex(int tileX, int tileY)
        {
            if (this._chunkedAdditionalTileData == null)
            {
                return;
            }

            this._chunkedAdditionalTileData.ClearFringeVariationIndex(tileX, tileY);
        }

        /// <summary>
        /// Linear search over NearbyStaticPrefabs, so only prefabs in this chunk and its neighbours
        /// as of the last CalculateEntitiesInSurroundingChunks are considered. It returns null when
        /// no prefab has the requested type, and on equal distances the first one found is kept
        /// because the comparison is strict.
        /// </summary>
        public StaticPrefab GetNearestPrefab(Vector2 location, StaticPrefabType staticPrefabType)
        {
            float minDistance = float.MaxValue;
            StaticPrefab nearestPrefab = null;
            foreach (StaticPrefab staticPrefab in this.NearbyStaticPrefabs)
            {
                if (staticPrefab.StaticPrefabType == staticPrefabType)
                {
                    float curDistance = GeomUtils.distance(staticPrefab.GlobalCenter, location);
                    if (nearestPrefab == null || curDistance < minDistance)
                    {
                        nearestPrefab = staticPrefab;
                        minDistance = curDistance;
                    }
                }
            }

            return nearestPrefab;
        }

        /// <summary>
        /// Registers the tree in the global ID dictionary, replacing any earlier tree with the same
        /// ID so the most recent object wins, then appends it to this chunk under the lock. The
        /// chunk list itself is not checked for duplicates.
        /// </summary>
        public void AddTree(NewTree newTree)
        {
            if (NewTree._treeByIDDict.ContainsKey(newTree.ID))
            {
                NewTree._treeByIDDict.Remove(newTree.ID);
            }
            NewTree._treeByIDDict.Add(newTree.ID, newTree);
            lock (this.LockObject)
            {
                this._newTrees.Add(newTree);
            }
            newTree.Map = this._map;
        }

        /// <summary>
        /// Same registration rule as AddTree: the newest bush with a given ID replaces the
        /// dictionary entry, and the bush is appended to this chunk under the lock.
        /// </summary>
        public void AddBush(Bush bush)
        {
            if (Bush._bushByIDDict.ContainsKey(bush.ID))
            {
                Bush._bushByIDDict.Remove(bush.ID);
            }
            Bush._bushByIDDict.Add(bush.ID, bush);
            lock (this.LockObject)
            {
                this._bushes.Add(bush);
            }
            bush.Map = this._map;
        }

        /// <summary>
        /// Besides the ID registration, the plant is tied to the map, its scale is computed and its
        /// AddedToWorld hook runs before it joins _spriterPlants, so the plant is fully set up by
        /// the time UpdateSpriterPlants or SerializeFlora can see it in the list.
        /// </summary>
        public void AddSpriterPlant(SpriterPlant spriterPlant)
        {
            if (SpriterPlant._plantByIDDict.ContainsKey(spriterPlant.ID))
            {
                SpriterPlant._plantByIDDict.Remove(spriterPlant.ID);
            }
            SpriterPlant._plantByIDDict.Add(spriterPlant.ID, spriterPlant);
            spriterPlant.Map = this._map;
            spriterPlant.CalcScale(this._map);
            spriterPlant.AddedToWorld();

            lock (this.LockObject)
            {
                this._spriterPlants.Add(spriterPlant);
            }
        }

        /// <summary>
        /// Splits a decal into one DecalTile per covered tile, starting at tile (startDecalX,
        /// startDecalY). Each DecalTile is built from the decal origin and its column and row
        /// offset i and j inside the decal, plus the shared lifetime, fade-out time and pixel
        /// offset.
        /// </summary>
        public void AddDecal(string decalSpriteName, Rectangle decalBounds, int startDecalX, int startDecalY, int lifeTimeMS, int startFadeOutTimeMS, Vector2 offset, int rotInt)
        {
            // Tile counts truncate: bounds 3*TILE_SIZE-1 pixels wide with zero offset give 2
            // columns, so a partial last column or row gets no decal tile. A negative offset
            // shrinks the counts the same way.
            int decalWidthInTiles = (int) ((decalBounds.Width + offset.X)/EnumUtils.TILE_SIZE);
            int decalHeightInTiles = (int) ((decalBounds.Height + offset.Y)/EnumUtils.TILE_SIZE);

            for (int i = 0; i < decalWidthInTiles; i++)
            {
                for (int j = 0; j < decalHeightInTiles; j++)
                {
                    //indexes are tile coordinates
                    IntPoint point = new IntPoint(startDecalX + i, startDecalY + j);
                    // Rows outside the map are dropped, while columns are wrapped below, since the
                    // map's columns are treated as a loop.
                    if ((point.Y < 0) || (point.Y >= this._map.GetNumRows()))
                    {
                        continue;
                    }

                    // LoopInt maps the column into the map's width, so a decal crossing the right
                    // edge continues at the left edge.
                    point.X = MathUtils.LoopInt(this._map.GetNumCols(), point.X);
                    Tile backgroundTile = this._map.GetModifiableBackgroundTileUnsafe(point.X, point.Y);
                    Tile permanentBackgroundTile = this._map.GetPermanentBackgroundTile(point.X, point.Y);

                    // A decal part is only kept where either the modifiable or the permanent
                    // background has a tile to draw on.
                    if ((backgroundTile.IsAir()) && (permanentBackgroundTile.IsAir()))
                    {
                        continue;
                    }

                    DecalTile decalTile = new DecalTile(decalSpriteName, startDecalX, startDecalY, i, j, lifeTimeMS, startFadeOutTimeMS, offset);
                    float rot = 0;
                    // rotInt counts quarter turns: 1 gives PiOver2, 2 gives Pi and 3 gives 1.5 Pi.
                    // 0 and any other value leave the rotation at 0.
                    switch (rotInt)
                    {
                        case 1:
                            rot = MathHelper.PiOver2;
                            break;
                        case 2:
                            rot = MathHelper.Pi;
                            break;
                        case 3:
                            rot = MathHelper.Pi*1.5f;
                            break;
                        case 0:
                            rot = 0;
                            break;
                    }

                    decalTile.SetRotation(rot);
                    lock (this.LockObject)
                    {
                        this._decalTiles.Add(decalTile);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every decal part on the given global tile, not only the first one. The loop
        /// walks backwards so RemoveAt does not shift entries that are still to be visited; the
        /// lock is taken per element, and the starting count is read outside it.
        /// </summary>
        public void RemoveDecalTile(int globalTileX, int globalTileY)
        {
            for (int i = this._decalTiles.Count - 1; i >= 0; i--)
            {
                lock (this.LockObject)
                {
                    DecalTile decal = this._decalTiles[i];
                    if ((decal.GlobalTileX == globalTileX) && (decal.GlobalTileY == globalTileY))
                    {
                        this._decalTiles.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the 3x3 neighbourhood once through _map.GetChunk, so it has to run after the
        /// map holds all of its chunks. The Nearby caches and the light routines depend on this
        /// list.
        /// </summary>
        public void Initialize()
        {
            this.NearbyChunks = this.GetChunkAndSurroundingChunks();
        }

        /// <summary>
        /// Tells each prefab how many milliseconds passed since this chunk's previous Update. For
        /// example, with _curTime 5,000,000 ticks after the last update, passedTime is 500 ms. Time
        /// during which the chunk was not updated is included, since _lastUpdateTime is only set
        /// here.
        /// </summary>
        private void HandlePassedTime(GameTime gameTime)
        {
            long curTime = SpaceGame._curTime;
            // The first Update only records the time, because there is nothing to measure against
            // yet.
            if (this._lastUpdateTime != 0L)
            {
                int passedTime = (int) ((curTime - this._lastUpdateTime)/TimeSpan.TicksPerMillisecond);
                foreach (StaticPrefab staticPrefab in this.StaticPrefabs)
                {
                    staticPrefab.TimePassed(passedTime);
                }
            }
            this._lastUpdateTime = curTime;
        }

        /// <summary>
        /// Runs one frame for the chunk in a fixed order: prefab catch-up time, spawning, queued
        /// mobs, plants, items, mobs, prefabs, bushes, tree lines, trees, tile effects and lights.
        /// Items run before mobs, so the shared physics warm-up counter is already decremented when
        /// mobs check it. The Nearby caches are rebuilt at the end, so the loops of this frame see
        /// the caches built on the previous frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            this.HandlePassedTime(gameTime);


            // Spawning is only tried on maps with positive hostility and while
            // SpaceGame._overrideLight is off.
            if ((this._map.Hostility > 0) && (!SpaceGame._overrideLight))
            {
                this.HandleSpawning(gameTime);
            }
            // Mobs queued by MoveMobToChunk that have finished loading join _mobs here, before
            // UpdateMobs runs in the same frame.
            this.HandleQueuedAddMob();

            SpaceGame.GetTimingProfiler().StartTiming("Flora Update", "Misc");
            this.UpdateSpriterPlants(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("Flora Update");

            SpaceGame.GetTimingProfiler().StartTiming("Item Update", "Misc");
            this.UpdateInventoryItems(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("Item Update");
            SpaceGame.GetTimingProfiler().StartTiming("Mob Update", "Misc");
            this.UpdateMobs(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("Mob Update");

            SpaceGame.GetTimingProfiler().StartTiming("Structure Update", "Misc");
            this.UpdateStaticPrefabs(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("Structure Update");

            SpaceGame.GetTimingProfiler().StartTiming("Bush Update", "Misc");
            this.UpdateBushes(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("Bush Update");

            SpaceGame.GetTimingProfiler().StartTiming("TreeLine Update", "Misc");
            this.UpdateTreeLineFloras(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("TreeLine Update");

            SpaceGame.GetTimingProfiler().StartTiming("GrowingPlants Update", "Misc");
            this.UpdateGrowingPlants(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("GrowingPlants Update");

            SpaceGame.GetTimingProfiler().StartTiming("Tile Effect Update", "Misc");
            this.UpdateFlamingTiles(gameTime);
            this.UpdateIrradiatedTiles(gameTime);
            this.UpdateCorrodedTiles(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("Tile Effect Update");

            SpaceGame.GetTimingProfiler().StartTiming("Static Light Update", "Misc");
            foreach (NewStaticLightSource staticLight in this._newStaticLightSources)
            {
                staticLight.Update(gameTime);
            }
            SpaceGame.GetTimingProfiler().FinishTiming("Static Light Update");

            // Once the delay reaches zero the chunk deactivates and skips the cache rebuild on
            // this frame.
            this._deactivateDelay -= gameTime.ElapsedGameTime.Milliseconds;
            if (this._deactivateDelay <= 0)
            {
                this.DeactivateChunk();
            }
            else
            {
                this.CalculateEntitiesInSurroundingChunks();
            }
        }


        /// <summary>
        /// Only registers the light with this chunk. Its lighting data is produced by the light's
        /// own calculation and transfer calls, not here.
        /// </summary>
        public void AddNewStaticLightSource(NewStaticLightSource newStaticLightSource)
        {
            this._newStaticLightSources.Add(newStaticLightSource);
        }

        /// <summary>
        /// Takes a light out of the map's lighting. Its data is cleared and transferred with the
        /// flag false, it leaves _newStaticLightSources, and then every light overlapping it in
        /// NearbyChunks transfers its data again with the flag true. The removal happens before the
        /// overlap search, and GetIntersectingLightSources also skips the removed light itself.
        /// </summary>
        public void RemoveNewStaticLightSource(NewStaticLightSource removedStaticLightSource)
        {
            removedStaticLightSource.ClearLightingData();
            removedStaticLightSource.TransferLightingData(this._map._staticLightingData, false);
            this._newStaticLightSources.Remove(removedStaticLightSource);

            List<NewStaticLightSource> intersectingLightSources = this.GetIntersectingLightSources(removedStaticLightSource);

            foreach (NewStaticLightSource intersectingLightSource in intersectingLightSources)
            {
                intersectingLightSource.TransferLightingData(this._map._staticLightingData, true);
            }
        }

        /// <summary>
        /// Queues lighting work for a changed tile without doing it. Lights in the 3x3 chunks
        /// around the tile whose rectangle overlaps the tile go into both static sets, and lights
        /// that overlap one of those go into the update set only. For example, if light A covers
        /// the tile and light B overlaps A but not the tile, A is cleaned and recalculated while B
        /// is only recalculated.
        /// </summary>
        public static void CompileLightSourcesToUpdate(Map map, int tileX, int tileY)
        {
            Chunk chunk = map.GetChunkAtTile(tileX, tileY);

            // A tile with no chunk queues nothing.
            if (chunk == null)
            {
                return;
            }
            // The tile's pixel rectangle. Intersect of two rectangles that only touch has zero
            // width or height, so lights that merely border the tile are skipped.
            Rectangle tileRect = new Rectangle(tileX*EnumUtils.TILE_SIZE, tileY*EnumUtils.TILE_SIZE, EnumUtils.TILE_SIZE, EnumUtils.TILE_SIZE);

            List<NewStaticLightSource> lightSourcesToCheckForIntersection = new List<NewStaticLightSource>();

            //get all light sources that intersect the tile
            foreach (Chunk nearbyChunk in chunk.NearbyChunks)
            {
                foreach (NewStaticLightSource staticLightSource in nearbyChunk._newStaticLightSources)
                {
                    Rectangle intersection = Rectangle.Intersect(tileRect, staticLightSource.GlobalRect);
                    if ((intersection.Width <= 0) || (intersection.Height <= 0))
                    {
                        continue;
                    }
                    lightSourcesToCheckForIntersection.Add(staticLightSource);
                }
            }

            //add the lightSources to the list of light sources to update
            foreach (NewStaticLightSource staticLightSource in lightSourcesToCheckForIntersection)
            {
                Chunk._lightSourcesToUpdate[staticLightSource] = staticLightSource;
                Chunk._lightSourcesToClean[staticLightSource] = staticLightSource;

            }
            //we get all light sources whose bounds intersect the bounds of currently intersected light source
            foreach (NewStaticLightSource staticLightSource in lightSourcesToCheckForIntersection)
            {
                // The neighbours of each light are searched around the chunk holding that light's
                // center, which may differ from the changed tile's chunk when a light is large.
                Chunk chunk2 = SpaceGame._playerEntity._map.GetChunkAtPoint(staticLightSource.CurGlobalCenter);

                if (chunk2 == null)
                {
                    continue;
                }
                foreach (Chunk nearbyChunk in chunk2.NearbyChunks)
                {
                    foreach (NewStaticLightSource nearbyLightSource in nearbyChunk._newStaticLightSources)
                    {
                        if (nearbyLightSource == staticLightSource)
                        {
                            continue;
                        }

                        Rectangle intersection = Rectangle.Intersect(nearbyLightSource.GlobalRect, staticLightSource.GlobalRect);
                        if ((intersection.Width <= 0) || (intersection.Height <= 0))
                        {
                            continue;
                        }
                        Chunk._lightSourcesToUpdate[nearbyLightSource] = nearbyLightSource;
                    }
                }
            }
        }

        /// <summary>
        /// Recalculates every queued light once and empties the set. A light queued by several tile
        /// changes is recalculated a single time, because each source is a single dictionary key.
        /// </summary>
        public static void TileChangedAction()
        {
            int numLightSourcesToUpdate = 0;
            foreach (NewStaticLightSource staticLightSource in Chunk._lightSourcesToUpdate.Values)
            {
                numLightSourcesToUpdate++;
                staticLightSource.CalculateLightingData();
            }
            Chunk._lightSourcesToUpdate.Clear();
        }

        /// <summary>
        /// Works only on the static clean set filled by CompileLightSourcesToUpdate, writes into
        /// the given map's lighting data, and empties the set when done.
        /// </summary>
        public static void CleanLightSources(Map map)
        {
            foreach (NewStaticLightSource staticLightSource in Chunk._lightSourcesToClean.Values)
            {
                staticLightSource.ClearLightingData();
            }
            //we apply two loops, first we remove lighting data for all relevant light sources
            //then we apply lighting data for all relevant light sources
            //we necessarily need to remove all the lighting data before we apply
            //or else we might end up removing lighting data we added
            foreach (NewStaticLightSource staticLightSource in Chunk._lightSourcesToClean.Values)
            {
                staticLightSource.TransferLightingData(map._staticLightingData, false);
            }
            Chunk._lightSourcesToClean.Clear();
        }

        /// <summary>
        /// Records the tile in the map's change queue; keying the queue by the point collapses
        /// repeated changes of one tile into one entry until the queue is processed.
        /// </summary>
        public void TileChanged(int tileX, int tileY)
        {
            IntPoint tileLoc = new IntPoint(tileX, tileY);
            this._map.TileChangedQueue[tileLoc] = tileLoc;
        }


        /// <summary>
        /// Returns the lights from this chunk's 3x3 neighbourhood whose rectangles overlap the
        /// given light by a positive area, leaving out the light itself. Only NearbyChunks are
        /// scanned, so lights registered further away are not returned.
        /// </summary>
        public List<NewStaticLightSource> GetIntersectingLightSources(NewStaticLightSource lightSourceToCheckAgainst)
        {
            List<NewStaticLightSource> lightSourcesToCheckForIntersection = new List<NewStaticLightSource>();

            foreach (Chunk chunk in this.NearbyChunks)
            {
                foreach (NewStaticLightSource staticLightSource in chunk._newStaticLightSources)
                {
                    if (staticLightSource == lightSourceToCheckAgainst)
                    {
                        continue;
                    }
                    Rectangle intersection = Rectangle.Intersect(lightSourceToCheckAgainst.GlobalRect, staticLightSource.GlobalRect);
                    if ((intersection.Width <= 0) || (intersection.Height <= 0))
                    {
                        continue;
                    }
                    lightSourcesToCheckForIntersection.Add(staticLightSource);
                }
            }
            return lightSourcesToCheckForIntersection;
        }

        /// <summary>
        /// Updates plants from the end of the list, so RemoveAt on a dead plant leaves the earlier
        /// indexes valid for the rest of the loop.
        /// </summary>
        public void UpdateSpriterPlants(GameTime gameTime)
        {
            for (int i = this._spriterPlants.Count - 1; i >= 0; i--)
            {
                SpriterPlant spriterPlant = this._spriterPlants[i];
                spriterPlant.Update(gameTime);
                if (spriterPlant.IsDead)
                {
                    // The ID entry is removed only if it still refers to this very plant; a newer
                    // plant registered under the same ID keeps its entry.
                    if (SpriterPlant._plantByIDDict.ContainsKey(spriterPlant.ID))
                    {
                        SpriterPlant plant = SpriterPlant._plantByIDDict[spriterPlant.ID];
                        if (spriterPlant == plant)
                        {
                            SpriterPlant._plantByIDDict.Remove(spriterPlant.ID);
                        }
                    }

                    spriterPlant.RemovedFromWorld();
                    lock (this.LockObject)
                    {
                        this._spriterPlants.RemoveAt(i);
                    }

                    // Hosts tell peers to drop the dead plant as well.
                    if (NetworkUtils.IsHost)
                    {
                        SteamNetworkServer.SendFloraRemoveToPeers(spriterPlant.ID);
                    }
                }
            }
            // Hosts also push a flora snapshot of this chunk every 1000 to 1999 ms, with the
            // interval redrawn each time.
            if (NetworkUtils.IsHost)
            {
                this._timeTillNextFloraSync -= SpaceGame._curGameTime.ElapsedGameTime.Milliseconds;
                if (this._timeTillNextFloraSync <= 0)
                {
                    this._timeTillNextFloraSync = MathUtils.random.Next(1000, 2000);
                    SteamNetworkServer.SendFloraUpdatesToPeers(this);
                }
            }
        }

        /// <summary>
        /// Same rules as UpdateSpriterPlants, applied to trees: a backward walk, removal of dead
        /// trees under the lock, and the ID entry cleared only when it still refers to this tree.
        /// No network message is sent here.
        /// </summary>
        public void UpdateGrowingPlants(GameTime gameTime)
        {
            for (int i = this.NewTrees.Count - 1; i >= 0; i--)
            {
                NewTree newTree = this.NewTrees[i];
                newTree.Update(gameTime);
                if (newTree.IsDead)
                {
                    if (NewTree._treeByIDDict.ContainsKey(newTree.ID))
                    {
                        NewTree tree = NewTree._treeByIDDict[newTree.ID];
                        if (newTree == tree)
                        {
                            NewTree._treeByIDDict.Remove(newTree.ID);
                        }
                    }

                    lock (this.LockObject)
                    {
                        this.NewTrees.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Updates every tree line flora; unlike trees and plants, none are removed here.
        /// </summary>
        private void UpdateTreeLineFloras(GameTime gameTime)
        {
            foreach (TreeLineFlora treeLineFlora in this._treeLineFloras)
            {
                treeLineFlora.Update(gameTime);
            }
        }

        /// <summary>
        /// Burn effects are updated and dropped once dead, walking backwards so removals do not
        /// skip entries. The irradiated and corroded tile lists below use the same pattern.
        /// </summary>
        public void UpdateFlamingTiles(GameTime gameTime)
        {
            for (int i = this._flamingTiles.Count - 1; i >= 0; i--)
            {
                FlamingTile flamingTile = this._flamingTiles[i];
                flamingTile.Update(gameTime);
                if (flamingTile.IsDead)
                {
                    this._flamingTiles.RemoveAt(i);
                }
            }
        }

        public void UpdateIrradiatedTiles(GameTime gameTime)
        {
            for (int i = this._irradiatedTiles.Count - 1; i >= 0; i--)
            {
                IrradiatedTile irradiatedTile = this._irradiatedTiles[i];
                irradiatedTile.Update(gameTime);
                if (irradiatedTile.IsDead)
                {
                    this._irradiatedTiles.RemoveAt(i);
                }
            }
        }

        public void UpdateCorrodedTiles(GameTime gameTime)
        {
            for (int i = this._corrodedTiles.Count - 1; i >= 0; i--)
            {
                CorrodedTile corrodedTile = this._corrodedTiles[i];
                corrodedTile.Update(gameTime);
                if (corrodedTile.IsDead)
                {
                    this._corrodedTiles.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Allows at most one flame per tile, and a tile that is already burning keeps its existing
        /// lifetime. The flame is added locally in every case, but only a machine not connected to
        /// a remote server tells peers, with intensity 1.
        /// </summary>
        public void IgniteTile(int tileX, int tileY, int lifeTimeMS)
        {
            if (this.IsTileIgnited(tileX, tileY))
            {
                return;
            }
            this._flamingTiles.Add(new FlamingTile(this._map, tileX, tileY, lifeTimeMS));
            if (NetworkUtils.IsConnectedToRemoteServer)
            {
                return;
            }
            SteamNetworkServer.SendTilePropertyToPeers(tileX, tileY, TileProperty.FIRE, lifeTimeMS, 1f);
        }

        /// <summary>
        /// Linear scan of _flamingTiles by tile coordinates.
        /// </summary>
        public bool IsTileIgnited(int tileX, int tileY)
        {
            foreach (FlamingTile flamingTile in this._flamingTiles)
            {
                if ((flamingTile._tileX == tileX) && (flamingTile._tileY == tileY))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rules as IgniteTile, for radiation: one effect per tile, added locally in every
        /// case and sent to peers only when not connected to a remote server.
        /// </summary>
        public void IrradiateTile(int tileX, int tileY, int lifeTimeMS)
        {
            if (this.IsTileIrradiated(tileX, tileY))
            {
                return;
            }
            this._irradiatedTiles.Add(new IrradiatedTile(this._map, tileX, tileY, lifeTimeMS));
            if (NetworkUtils.IsConnectedToRemoteServer)
            {
                return;
            }
            SteamNetworkServer.SendTilePropertyToPeers(tileX, tileY, TileProperty.RADIATION, lifeTimeMS, 1f);
        }

        public bool IsTileIrradiated(int tileX, int tileY)
        {
            foreach (IrradiatedTile irradiatedTile in this._irradiatedTiles)
            {
                if ((irradiatedTile._tileX == tileX) && (irradiatedTile._tileY == tileY))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only a machine not connected to a remote server corrodes tiles; clients add nothing. Air
        /// tiles and tiles with density above 8 are immune. A tile that is already corroding keeps
        /// its lifetime and gains the new intensity, so two hits of 0.5 leave an intensity of 1.0.
        /// </summary>
        public void CorrodeTile(int tileX, int tileY, int lifeTimeMS, float intensity)
        {
            if (NetworkUtils.IsConnectedToRemoteServer)
            {
                return;
            }
            Tile tile = _map.GetTileUnsafe(tileX, tileY);
            if (tile.IsAir())
            {
                return;
            }
            if (tile.GetDensity() > 8)
            {
                return;
            }
            // The density at the time of the first hit is stored with the new effect.
            float density = tile.GetDensity();
            CorrodedTile corrodedTile = GetCorrodedTile(tileX, tileY);
            if (corrodedTile == null)
            {
                _corrodedTiles.Add(new CorrodedTile(_map, tileX, tileY, lifeTimeMS, density, intensity));
            }
            else
            {
                corrodedTile._intensity += intensity;
            }
        }

        public CorrodedTile GetCorrodedTile(int tileX, int tileY)
        {
            foreach (CorrodedTile corrodedTile in _corrodedTiles)
            {
                if (corrodedTile._tileX == tileX && corrodedTile._tileY == tileY)
                {
                    return corrodedTile;
                }
            }
            return null;
        }

        /// <summary>
        /// Random growth on the tiles of this chunk, run only where the machine is not a client of
        /// a remote server. Grass grows on every map; fungi and roots are skipped on the
        /// HEPHAESTUS, STARTING_ASTEROID and PREFAB_BUILD map types.
        /// </summary>
        public void UpdateTileActions(GameTime gameTime)
        {
            if (NetworkUtils.IsConnectedToRemoteServer)
            {
                return;
            }
            GrowGrass(gameTime);

            if (_map.MapGenType != MapGenType.HEPHAESTUS && _map.MapGenType != MapGenType.STARTING_ASTEROID && _map.MapGenType != MapGenType.PREFAB_BUILD)
            {
                GrowFungi();
                _rootGrowTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
                if (_rootGrowTimeRemaining <= 0)
                {
                    // After an attempt the next one comes 100 to 499 ms later, so roots are tried
                    // a few times per second at most.
                    _rootGrowTimeRemaining = MathUtils.random.Next(100, 500);
                    TryGrowRoots(1);
                }
            }
        }

        //ADD GRASS TO STONE
        private void GrowGrass(GameTime gameTime)
        {
            // Makes one try per call at a random tile of the chunk. A solid tile with ID 2 or 1110
            // that is not yet grass, has air above it, has light above 128 and has grass somewhere
            // in its 3x3 neighbourhood becomes grass. A tile with one of those IDs that is already
            // grass may instead seed an herb above it.
            for (int numtimes = 0; numtimes < 1; numtimes++)
            {
                // Tile coordinates of the chunk's top-left tile. Next's upper bound is exclusive,
                // so randX ranges over the 64 columns from numCols to numCols+63, and randY
                // likewise over the rows.
                int numCols = this.X*64;
                int numRows = this.Y*64;
                int randX = MathUtils.random.Next(numCols, numCols + 64);
                int randY = MathUtils.random.Next(numRows, numRows + 64);

                int lightLevel = this._map.GetLightLevelAtTile(randX, randY);
                Tile tile = this._map.GetTileUnsafe(randX, randY);
                if (!tile.IsAir())
                {
                    if (tile.TileID == 2 || tile.TileID == 1110 )
                    {
                        if (tile.CoveringType != CoveringType.GRASS)
                        {
                            // Row 0 has no tile above it, so it cannot pass the check and is
                            // skipped.
                            if (randY - 1 < 0)
                            {
                                continue;
                            }
                            Tile topTile = this._map.GetTileUnsafe(randX, randY - 1);

                            if (topTile.IsAir() && this._map.GetLightLevelAtTile(randX, randY) > 128)
                            {
                                // The 3x3 scan stops as soon as one grass neighbour is found; rows
                                // above the map are skipped.
                                bool canGrowGrass = false;
                                for (int j = randX - 1; j <= randX + 1 && !canGrowGrass; j++)
                                {
                                    for (int k = randY - 1; k <= randY + 1 && !canGrowGrass; k++)
                                    {
                                        if (k < 0)
                                        {
                                            continue;
                                        }
                                        Tile neighborTile = this._map.GetTileUnsafe(j, k);
                                        if (!neighborTile.IsAir() && neighborTile.CoveringType == CoveringType.GRASS)
                                        {
                                            canGrowGrass = true;
                                        }
                                    }
                                }
                                if (canGrowGrass)
                                {
                                    // The covering is set and written back through SetTile, and
                                    // continue then skips the herb step, so a tile that turned to
                                    // grass in this call does not also sprout.
                                    tile.CoveringType = CoveringType.GRASS;
                                    this._map.SetTile(randX, randY, tile, true);
                                    continue;
                                }
                            }
                        }
                    }
                }

                if (!tile.IsAir())
                {
                    if (tile.TileID == 2 || tile.TileID == 1110)
                    {
                        if (tile.CoveringType == CoveringType.GRASS)
                        {
                            // Catalyst and remedial herbs are equally likely.
                            if (MathUtils.random.NextDouble() < 0.5)
                            {
                                TryGrowHerb(gameTime, InventoryItemType.HERB_CATALYST, randX, randY);
                            }
                            else
                            {
                                TryGrowHerb(gameTime, InventoryItemType.HERB_REMEDIAL, randX, randY);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grows an herb item on top of a grass tile with a chance scaled to frame time: the chance
        /// is the elapsed seconds divided by 10, so a 16.7 ms frame gives about 0.17 percent. The
        /// tile above must be air, and no catalyst or remedial herb in NearbyItems may pass the
        /// isWithin check of 32*32 around the tile center.
        /// </summary>
        private void TryGrowHerb(GameTime gameTime, InventoryItemType itemType, int tileX, int tileY)
        {
            float chanceToGrow = (float) (gameTime.ElapsedGameTime.TotalMilliseconds/1000.0)/10f;
            if (MathUtils.random.NextDouble() < chanceToGrow)
            {
                if ((tileY - 1) >= 0)
                {
                    if (this._map.GetTileUnsafe(tileX, tileY - 1).IsAir())
                    {
                        float growCheckDist = 32*32;

                        Vector2 pos = new Vector2((float) tileX*EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE/2f, (float) tileY*EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE/2f);
                        // NearbyItems of the tile's chunk covers that chunk and its neighbours as
                        // of its last cache rebuild.
                        Chunk chunk = this._map.GetChunkAtTile(tileX, tileY);
                        if (chunk != null)
                        {
                            bool grow = true;

                            foreach (InventoryItem inventoryItem in chunk.NearbyItems)
                            {
                                if ((inventoryItem.NewInventoryItemType == InventoryItemType.HERB_CATALYST) || (inventoryItem.NewInventoryItemType == InventoryItemType.HERB_REMEDIAL))
                                {
                                    if (GeomUtils.isWithin(pos.X, pos.Y, inventoryItem.CurGlobalCenter.X, inventoryItem.CurGlobalCenter.Y, growCheckDist))
                                    {
                                        grow = false;
                                        break;
                                    }
                                }
                            }

                            if (grow)
                            {
                                // The new item is centered on the tile with its bottom on the
                                // tile's top edge, and is added through ServerOnlyAddItem.
                                InventoryItem newItem = InventoryItemHandler.GetNewItemByItemType(itemType);
                                newItem.X = tileX*EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE/2 - newItem.Width/2;
                                newItem.Y = tileY*EnumUtils.TILE_SIZE - newItem.Height;

                                this._map.ServerOnlyAddItem(newItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes one try per call at a random tile of the chunk. The tile must be air, have a row
        /// below it inside the map, stand on a tile with ID 2, have a light level below 128 and lie
        /// at a row greater than GetHighestBlock for its column. It then has to pass a 5 percent
        /// roll, after which a random one of six fungi is placed on the floor tile.
        /// </summary>
        private void GrowFungi()
        {
            for (int numtimes = 0; numtimes < 1; numtimes++)
            {
                int numCols = this.X*64;
                int numRows = this.Y*64;
                int randX = MathUtils.random.Next(numCols, numCols + 64);
                int randY = MathUtils.random.Next(numRows, numRows + 64);

                int lightLevel = this._map.GetLightLevelAtTile(randX, randY);
                Tile tile = this._map.GetTileUnsafe(randX, randY);
                if (tile.IsAir() && randY + 1 < this._map.GetNumRows())
                {
                    Tile floorTile = this._map.GetTileUnsafe(randX, randY + 1);

                    if (!floorTile.IsAir() && floorTile.TileID == 2)
                    {
                        if ((lightLevel < 128) && (randY > this._map.GetHighestBlock(randX)))
                        {
                            if (MathUtils.random.NextDouble() < 0.05)
                            {
                                bool grow = true;

                                int itemCount = 0;
                                // Scans this chunk's cached NearbyItems. Any fungus within 20 of
                                // the target center blocks growth, and so does a count above 24.
                                // The loop breaks at the first close fungus, so the count is only
                                // complete when none is close, which is the only case where the
                                // count matters.
                                foreach (InventoryItem nearbyItem in this._nearbyItems)
                                {
                                    if (nearbyItem is Fungi)
                                    {
                                        itemCount++;
                                        if (GeomUtils.isWithin(nearbyItem.CurGlobalCenter.X, nearbyItem.CurGlobalCenter.Y, randX*EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE/2f, randY*EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE/2f, 20))
                                        {
                                            grow = false;
                                            break;
                                        }
                                    }
                                }
                                // With 25 or more fungi counted, no more grow here.
                                if (itemCount > 24)
                                {
                                    grow = false;
                                }
                                if (grow)
                                {
                                    Fungi fungiFungus = null;
                                    switch (MathUtils.random.Next(6))
                                    {
                                        case 0:
                                            fungiFungus = new FungiGreyMushroom();
                                            break;
                                        case 1:
                                            fungiFungus = new FungiShortMushroom();
                                            break;
                                        case 2:
                                            fungiFungus = new FungiTallMushroom();
                                            break;
                                        case 3:
                                            fungiFungus = new FungiWideMushroom();
                                            break;
                                        case 4:
                                            fungiFungus = new FungiSporepod();
                                            break;
                                        case 5:
                                            fungiFungus = new FungiTruffle();
                                            break;
                                    }

                                    if (fungiFungus != null)
                                    {
                                        // Centered on the tile, with the fungus bottom on the top
                                        // edge of the floor row randY+1.
                                        fungiFungus.X = randX*EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE/2 - fungiFungus.Width/2;
                                        fungiFungus.Y = (randY + 1)*EnumUtils.TILE_SIZE - fungiFungus.Height;

                                        _map.ServerOnlyAddItem(fungiFungus);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places a tile with ID 601 at a random spot of the chunk that is empty both in front and
        /// in the modifiable background and that hangs under a tile with ID 2. The 7x7 window
        /// around the spot must lie fully inside the map and hold at most one tile with ID 601; for
        /// example, one such tile nearby still allows growth, while a second one stops it.
        /// </summary>
        private void TryGrowRoots(int attempts)
        {
            for (int i = 0; i < attempts; i++)
            {
                int numCols = this.X*64;
                int numRows = this.Y*64;
                int randX = MathUtils.random.Next(numCols, numCols + 64);
                int randY = MathUtils.random.Next(numRows, numRows + 64);

                Tile tile = this._map.GetTileUnsafe(randX, randY);
                // The background array is indexed row first.
                Tile backgroundTile = this._map._modifiableBackgroundTiles[randY, randX];
                if (tile.IsAir() && backgroundTile.IsAir())
                {
                    if ((randY - 1) >= 0)
                    {
                        Tile topTile = this._map.GetTileUnsafe(randX, randY - 1);
                        if (!topTile.IsAir())
                        {
                            if (topTile.TileID == 2)
                            {
                                int lookDist = 3;
                                int maxAllowedRoots = 1;
                                if (((randX - lookDist) >= 0) && ((randX + lookDist) < this._map.GetNumCols()))
                                {
                                    if (((randY - lookDist) >= 0) && ((randY + lookDist) < this._map.GetNumRows()))
                                    {
                                        int numRootsNearby = 0;
                                        for (int j = randX - lookDist; j <= randX + lookDist; j++)
                                        {
                                            for (int k = randY - lookDist; k <= randY + lookDist; k++)
                                            {
                                                Tile nearbyTile = this._map.GetTileUnsafe(j, k);
                                                if (!nearbyTile.IsAir())
                                                {
                                                    if (nearbyTile.TileID == 601)
                                                    {
                                                        numRootsNearby++;
                                                        // Counting stops once the limit is passed; both
                                                        // loops break, so the rest of the window is not
                                                        // read.
                                                        if (numRootsNearby > maxAllowedRoots)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            if (numRootsNearby > maxAllowedRoots)
                                            {
                                                break;
                                            }
                                        }

                                        if (numRootsNearby <= maxAllowedRoots)
                                        {
                                            this._map.SetTile(randX, randY, TileHandler.GetNewTileByID(601), true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void HandleSpawning(GameTime gameTime)
        {
        }

        private void HandleTrimMobs()
        {
            if (this.Mobs.Count > this._upperLimitMinorMobs)
            {
                LivingEntity mobToTrim = null;
                long earliestLastSeen = 0;
                foreach (LivingEntity mob in this.Mobs)
                {
                    if (mob._important || mob.ProtectedFromDespawn)
                    {
                        mob.LastSeen = SpaceGame._curTime;
                        continue;
                    }

                    if (mobToTrim == null)
                    {
                        if ((SpaceGame._curTime - mob.LastSeen) > TimeSpan.TicksPerSecond*10)
                        {
                            mobToTrim = mob;
                            earliestLastSeen = mob.LastSeen;
                        }
                    }
                    else
                    {
                        if (((SpaceGame._curTime - mob.LastSeen) > TimeSpan.TicksPerSecond*10) && (mob.LastSeen < earliestLastSeen))
                        {
                            mobToTrim = mob;
                            earliestLastSeen = mob.LastSeen;
                        }
                    }
                }

                if (mobToTrim != null)
                {
                    if (mobToTrim.LivingEntityType == LivingEntityType.BUFFMECHINGTON_MK2)
                    {
                        Logger.WriteLine("Tried to Trim BM2");
                        throw new Exception("Tried to trim BM2");
                    }
                    this._map.RemoveMob(mobToTrim);
                }
            }
        }

        private void AttemptSpawnMob(LivingEntity livingEntity, int attempts)
        {
            if ((livingEntity is Flyer) && (MathUtils.random.NextDouble() < 0.6f))
            {
                return;
            }
            bool successfullySpawned = false;
            for (int i = 0; i < attempts; i++)
            {
                if (successfullySpawned)
                {
                    break;
                }

                float spawnLocX = (this.X*2048) + ((float) MathUtils.random.NextDouble()*2048 - livingEntity.Width);
                float spawnLocY = (this.Y*2048) + ((float) MathUtils.random.NextDouble()*2048 - livingEntity.Height);
                bool success = true;
                if ((livingEntity is Flyer) == true)
                {
                    success = false;
                    IntPoint tileLoc = Map.GetTileLocAtPoint(this.X*2048, this.Y*2048);
                    Tile tileTopLeft = this._map.GetTileUnsafe(tileLoc.X, tileLoc.Y);
                    IntPoint tileLocBottomRight = Map.GetTileLocAtPoint(this.X*2048 + 2048 - 1, this.Y*2048 + 2048 - 1);
                    Tile tileBotRight = this._map.GetTileUnsafe(tileLocBottomRight.X, tileLocBottomRight.Y);

                    IntPoint tileLoc2 = Map.GetTileLocAtPoint(this.X*2048, this.Y*2048 + 2048 - 1);
                    Tile tileBotLeft = this._map.GetTileUnsafe(tileLoc2.X, tileLoc2.Y);
                    IntPoint tileLocTopRight = Map.GetTileLocAtPoint(this.X*2048 + 2048 - 1, this.Y*2048);
                    Tile tileTopRight = this._map.GetTileUnsafe(tileLocTopRight.X, tileLocTopRight.Y);
                    if (tileTopLeft.IsAir() && tileBotRight.IsAir() && tileBotLeft.IsAir() && tileTopRight.IsAir())
                    {
                        break;
                    }

                    if (this._map.CanEntityFitPrecise(livingEntity, new Vector2(spawnLocX, spawnLocY)))
                    {
                        success = true;
                        livingEntity.X = spawnLocX;
                        livingEntity.Y = spawnLocY;

                        //invalid scenarios
                        foreach (IntPoint touchLoc in this._map.GetTileLocsEntityIsTouching(livingEntity))
                        {
                            if (((touchLoc.X < 0) || (touchLoc.X >= this._map.GetNumCols())) || ((touchLoc.Y < 0) || (touchLoc.Y >= this._map.GetNumRows())))
                            {
                                success = false;
                                break;
                            }

                            if (this._map.IsBackgroundTileAllowSpawnMob(touchLoc.X, touchLoc.Y) == false)
                            {
                                success = false;
                                break;
                            }
                        }

                        //prefab bounds
                        Vector2 entityCenterPoint = new Vector2(livingEntity.X + livingEntity.Width/2, livingEntity.Y + livingEntity.Height/2);
                        Chunk chunk = this._map.GetChunkAtPoint(entityCenterPoint);
                        if (chunk != null)
                        {
                            foreach (StaticPrefab staticPrefab in chunk.NearbyStaticPrefabs)
                            {
                                if (staticPrefab.IsWithinSimpleBounds(entityCenterPoint, 0))
                                {
                                    success = false;
                                    break;
                                }
                            }
                        }

                        if (success == false)
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    success = false;

                    //attempt to find a valid tile to spawn on
                    IntPoint tileLoc = Map.GetTileLocAtPoint(spawnLocX, spawnLocY);
                    Tile tile = this._map.GetTileUnsafe(tileLoc.X, tileLoc.Y);

                    if (tile.IsAir())
                    {
                        continue;
                    }
                    success = true;
                    livingEntity.X = tileLoc.X*EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE/2 - livingEntity.Width/2;
                    livingEntity.Y = tileLoc.Y*EnumUtils.TILE_SIZE - livingEntity.Height;

                    if (livingEntity.LivingEntityType == LivingEntityType.CRYSTAL_NUG)
                    {
                        Deposit nearestDeposit = null;
                        float nearestDepositSquareDist = float.MaxValue;
                        foreach (InventoryItem invItem in this.NearbyItems)
                        {
                            int itemID = (int) invItem.NewInventoryItemType;
                            if ((itemID >= 22025) && (itemID < 22040))
                            {
                                //mineral
                                float dist = GeomUtils.distance(new Vector2(livingEntity.X, livingEntity.Y), invItem.CurGlobalCenter);
                                if (nearestDeposit == null || dist < nearestDepositSquareDist)
                                {
                                    nearestDepositSquareDist = dist;
                                    nearestDeposit = invItem as Deposit;
                                }
                            }
                        }
                        //nearest deposit should equal the nearest mineral deposit
                        if (nearestDeposit == null)
                        {
                            continue;
                        }
                        if (nearestDepositSquareDist >= 500f)
                        {
                            continue;
                        }
                        {
                            int numCrystalNugsNearby = 0;
                            foreach (LivingEntity mob in this.NearbyMobs)
                            {
                                if (mob.LivingEntityType != LivingEntityType.CRYSTAL_NUG)
                                {
                                    continue;
                                }
                                if (GeomUtils.isWithin(mob.CurGlobalCenter, nearestDeposit.CurGlobalCenter, 1000f))
                                {
                                    numCrystalNugsNearby++;
                                }
                            }
                            if (numCrystalNugsNearby >= 3)
                            {
                                continue;
                            }

                            livingEntity.X = nearestDeposit.X + (nearestDeposit.Width/2) - livingEntity.Width;
                            livingEntity.Y = nearestDeposit.Y + (nearestDeposit.Height) - livingEntity.Height;

                            if (this._map.CanEntityFitPrecise(livingEntity, new Vector2(livingEntity.X, livingEntity.Y)) == false)
                            {
                                continue;
                            }
                        }
                    }
                    else if (this._map.CanEntityFitPrecise(livingEntity, new Vector2(livingEntity.X, livingEntity.Y)) == false)
                    {
                        continue;
                    }
                    else if (livingEntity.LivingEntityType == LivingEntityType.IMPALER || livingEntity.LivingEntityType == LivingEntityType.PINDLEBAG)
                    {
                        while ((livingEntity.Y >= 0) && (this._map.CanEntityFitPrecise(livingEntity, new Vector2(livingEntity.X, livingEntity.Y))))
                        {
                            livingEntity.Y--;
                        }
                        if (livingEntity.Y >= 0)
                        {
                            livingEntity.Y++;
                            Tile topTile = this._map.GetTileAtPoint(new Vector2(livingEntity.X + livingEntity.Width/2, livingEntity.Y - 16));
                            if ((!topTile.IsAir()) && topTile.UpThrough)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if ((livingEntity.LivingEntityType == LivingEntityType.PUPA) || (livingEntity.LivingEntityType == LivingEntityType.LARVAL_EGG))
                    {
                        Pupa pup = null;
                        LarvalEgg larvalEgg = null;
                        if (livingEntity is Pupa)
                        {
                            pup = livingEntity as Pupa;
                        }
                        else if (livingEntity is LarvalEgg)
                        {
                            larvalEgg = livingEntity as LarvalEgg;
                        }
                        if (MathUtils.random.NextDouble() < 0.5f)
                        {
                            livingEntity.IsFlipped = !livingEntity.IsFlipped;
                        }
                        if (MathUtils.random.NextDouble() < 0.5f)
                        {
                            //std
                            if (livingEntity is Pupa)
                            {
                                pup.Hang();
                            }
                            else if (livingEntity is LarvalEgg)
                            {
                                larvalEgg.Hang();
                            }
                            while ((livingEntity.Y >= 0) && (this._map.CanEntityFitPrecise(livingEntity, new Vector2(livingEntity.X, livingEntity.Y))))
                            {
                                livingEntity.Y--;
                            }
                            if (livingEntity.Y >= 0)
                            {
                                livingEntity.Y++;
                                Tile topTile = this._map.GetTileAtPoint(new Vector2(livingEntity.X + livingEntity.Width/2, livingEntity.Y - 16));
                                if (topTile.IsAir() || (topTile.CoveringType != CoveringType.LARVAL_OVERLAY) || (topTile.IsSlope))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if ((tile.CoveringType != CoveringType.LARVAL_OVERLAY) || (tile.IsSlope))
                            {
                                continue;
                            }
                        }
                    }

                    IntPoint centerTileLoc = Map.GetTileLocAtPoint(new Vector2(livingEntity.X + livingEntity.Width/2, livingEntity.Y + livingEntity.Height/2));
                    centerTileLoc.X = MathUtils.LoopInt(this._map.GetNumCols(), centerTileLoc.X);
                    if ((centerTileLoc.Y < 0) || (centerTileLoc.Y >= this._map.GetNumRows()))
                    {
                        continue;
                    }

                    if (this._map.MapGenType != MapGenType.STARTING_ASTEROID)
                    {
                        Tile backgroundTile = this._map.GetModifiableBackgroundTileUnsafe(centerTileLoc.X, centerTileLoc.Y);
                        if (!backgroundTile.IsAir())
                        {
                            continue;
                        }
                    }
                    if ((this._map.IsTileOccupied(centerTileLoc.X, centerTileLoc.Y)) ||
                        ((this._map.GetHighestBlock(centerTileLoc.X) != centerTileLoc.Y)
                         && ((this._map.GetLightLevelAtTile(centerTileLoc.X, centerTileLoc.Y) > 128) && (!livingEntity.SpawnsInLight))))
                    {
                        continue;
                    }

                    IntPoint tileLocEntityCenterFeet = Map.GetTileLocAtPoint(new Vector2(livingEntity.X + livingEntity.Width/2, livingEntity.Y + livingEntity.Height + 5));
                    tileLocEntityCenterFeet.X = MathUtils.LoopInt(this._map.GetNumCols(), tileLocEntityCenterFeet.X);
                    if ((tileLocEntityCenterFeet.Y < 0) || (tileLocEntityCenterFeet.Y >= this._map.GetNumRows()))
                    {
                        continue;
                    }

                    if (livingEntity.LivingEntityType == LivingEntityType.ASTEROID_MITE)
                    {
                        //snap below
                        while (this._map.CanEntityFitPrecise(livingEntity, livingEntity.Pos))
                        {
                            livingEntity.Y += 5;
                        }
                        if (livingEntity.Y >= (this._map.GetNumRows()*32))
                        {
                            continue;
                        }
                        livingEntity.Y -= 5;

                        Tile tile32BelowEnt = this._map.GetTileUnsafe(centerTileLoc.X, (int) (((livingEntity.Y + livingEntity.Height + 16))/EnumUtils.TILE_SIZE));

                        if (tile32BelowEnt.IsAir() || (!this._map.IsTileAllowSpawnMobOnXenoid(tileLocEntityCenterFeet.X, tileLocEntityCenterFeet.Y)))
                        {
                            continue;
                        }
                        Console.WriteLine("Allow");
                    }
                    else if ((!(livingEntity is Pindlebag)) && (!(livingEntity is Pupa)) && (!(livingEntity is LarvalEgg)) && (!(livingEntity is Impaler)))
                    {
                        if (!this._map.GetTileUnsafe(centerTileLoc.X, centerTileLoc.Y).IsAir() || !_map.IsTileAllowSpawnMobOn(tileLocEntityCenterFeet.X, tileLocEntityCenterFeet.Y))
                        {
                            continue;
                        }
                    }
                }

                int spawnPreventRadius = 150;
                if (livingEntity.DynamicEntityType == DynamicEntityType.Duglette)
                {
                    foreach (Chunk nearbyChunk in this._map.ActiveChunks)
                    {
                        foreach (StaticPrefab staticPrefab in nearbyChunk.StaticPrefabs)
                        {
                            if ((staticPrefab.StaticPrefabType == StaticPrefabType.ESCAPE_POD) || (staticPrefab.StaticPrefabType == StaticPrefabType.ESCAPE_POD_NEW))
                            {
                                if (GeomUtils.isWithin(staticPrefab.GlobalCenter, livingEntity.GetGlobalCenter(), spawnPreventRadius*EnumUtils.TILE_SIZE))
                                {
                                    Console.WriteLine("Prevented Duglette");
                                    return;
                                }
                            }
                        }
                    }

                    GameState gameState = SpaceGame.GetState() as GameState;
                    if (gameState != null)
                    {
                        Cutscene curCutscene = gameState.GetCurCutscene();
                        if (curCutscene != null)
                        {
                            if ((curCutscene is CS_Intro) || (curCutscene is CS_HephaestusEscapePod))
                            {
                                Console.WriteLine("Prevented Duglette");
                                return;
                            }
                        }
                    }
                }

                if (success)
                {
                    bool playerNearby = false;
                    foreach (PlayerEntity player in this._map.Players)
                    {
                        if (((((livingEntity.X + livingEntity.Width) > (player.CurGlobalCenter.X - SpaceGame.SCREEN_WIDTH/2)) &&
                              (livingEntity.X < (player.CurGlobalCenter.X + SpaceGame.SCREEN_WIDTH/2))) &&
                             ((livingEntity.Y + livingEntity.Height) > (player.CurGlobalCenter.Y - SpaceGame.SCREEN_HEIGHT/2))) &&
                            (livingEntity.Y < (player.CurGlobalCenter.Y + SpaceGame.SCREEN_HEIGHT/2)))
                        {
                            playerNearby = true;
                            break;
                        }
                    }

                    if ((livingEntity.X != 0) || (livingEntity.Y != 0))
                    {
                        if (playerNearby == false)
                        {
                            bool turretNearby = false;
                            foreach (InventoryItem nearbyItem in this.NearbyItems)
                            {
                                if (nearbyItem is TurretSteel)
                                {
                                    if (GeomUtils.isWithin(nearbyItem.CurGlobalCenter.X, nearbyItem.CurGlobalCenter.Y, livingEntity.X + livingEntity.Width/2,
                                                           livingEntity.Y + livingEntity.Height/2,
                                                           800f))
                                    {
                                        if (
                                            this._map.IsLineOfSight(nearbyItem.CurGlobalCenter,
                                                                    new Vector2(livingEntity.X + livingEntity.Width/2, livingEntity.Y + livingEntity.Height/2), null, false))
                                        {
                                            turretNearby = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!turretNearby)
                            {
                                this._attemptToSpawnMobThisUpdate = false;
                                this._curTimeBetweenMobSpawns = this._minTimeBetweenMobSpawns + (MathUtils.random.NextDouble()*(this._maxTimeBetweenMobSpawns - this._minTimeBetweenMobSpawns));
                                this._spawnMobTime = this._curTimeBetweenMobSpawns;

                                this._map.AddMobToWorld(livingEntity, true, false);
                                successfullySpawned = true;
                                livingEntity.LastSeen = SpaceGame._curTime;
                            }
                        }
                    }
                }
            }

            if (!successfullySpawned)
            {
                //mob was not successfully spawned, clean up it's sprite data
                livingEntity.CleanUp();
            }
        }

        /// <summary>
        /// Only clears IsActive; the chunk keeps all of its contents.
        /// </summary>
        private void DeactivateChunk()
        {
            this.IsActive = false;
        }

        /// <summary>
        /// Update entities (mobs, items)
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateMobs(GameTime gameTime)
        {
            // Walks the mobs from the end, so mobs inserted at index 0 by HandleQueuedAddMob are
            // updated last, and removals during the loop do not disturb the indexes still to be
            // visited.
            for (int i = this._mobs.Count - 1; i >= 0; i--)
            {
                LivingEntity entity = this._mobs[i];
                // A mob whose CanUpdate is false skips physics, logic and the dead check for this
                // frame.
                if (entity.CanUpdate() == true)
                {
                    // During the shared warm-up counted by _physicsTicksRemaining, vertical speed
                    // is zeroed every frame and gravity is not applied.
                    if (_physicsTicksRemaining > 0)
                    {
                        entity.VelY = 0;
                    }
                    if (entity.IgnoreGravityThisUpdate == false)
                    {
                        // Gravity is also skipped for mobs flagged IgnoreGravityThisUpdate and for
                        // living mobs in the FLYING state; a dead flyer falls.
                        if (!((entity.MovementState == MovementState.FLYING) && (entity.IsDead == false)))
                        {
                            if (_physicsTicksRemaining <= 0)
                            {
                                Physics.ApplyGravity(entity, entity._gravityMod);
                            }
                        }
                    }
                    // The flag lasts one frame and is cleared before Update runs, so whatever
                    // Update sets applies to the next frame.
                    entity.IgnoreGravityThisUpdate = false;
                    entity.Update(gameTime, this._map);
                    // Friction runs after Update. Flying mobs that are neither dying nor dead get
                    // 2D friction, and all other mobs get ordinary friction.
                    if (entity._ignoreFriction == false)
                    {
                        if ((entity.MovementState == MovementState.FLYING) && (entity.Dying == false) && (entity.IsDead == false))
                        {
                            Physics.Apply2DFriction(entity);
                        }
                        else
                        {
                            Physics.ApplyFriction(entity);
                        }
                    }

                    // Dead mobs are removed through the map and dropped from the global ID
                    // dictionary in the same frame.
                    if (entity.IsDead)
                    {
                        if (entity.LivingEntityType == LivingEntityType.BUFFMECHINGTON_MK2)
                        {
                            Logger.WriteLine("BM2 Died");
                        }

                        this._map.RemoveMob(entity);
                        LivingEntity._livingEntityByID.Remove(entity.LivingEntityID);
                    }
                }
            }
        }

        /// <summary>
        /// Elevators, which UpdateInventoryItems skips for movement, are updated here. The
        /// per-frame gravity and collision flags are reset only if the elevator is still in
        /// _elevators after its Update.
        /// </summary>
        public void UpdateElevators(GameTime gameTime)
        {
            for (int i = this._elevators.Count - 1; i >= 0; i--)
            {
                InventoryItem item = this._elevators[i];
                item.Update(gameTime, this._map);
                if (this._elevators.Contains(item.ItemID))
                {
                    item._ignoreGravityThisUpdate = false;
                    item._ignoreCollisionsThisUpdate = false;
                }
            }
        }

        /// <summary>
        /// Runs every item except elevators and removes items that died, left the world or moved to
        /// another chunk. It also rebuilds the collider index and the list of work tables in the
        /// player's reach, and on a host drives item network sync. Each call takes one tick from
        /// the shared physics warm-up counter.
        /// </summary>
        private void UpdateInventoryItems(GameTime gameTime)
        {
            if (_physicsTicksRemaining > 0)
            {
                _physicsTicksRemaining--;
            }

            // The count is taken once and the index is checked against the live count at each
            // step, because an item's Update can remove items from this chunk.
            int count = this._inventoryItems.Count;
            SortedDictionary<int, InventoryItemCollection> newItemColliders = new SortedDictionary<int, InventoryItemCollection>();
            this._workTablesInRange.Clear();
            for (int i = count - 1; i >= 0; i--)
            {
                if (i >= this._inventoryItems.Count)
                {
                    break;
                }

                InventoryItem item = this._inventoryItems[i];
                if ((item is Elevator) == false)
                {
                    // Position before Update, compared afterwards to detect movement for the
                    // host's moved-items batch.
                    Vector2 originalPos = item.Pos;
                    item.Update(gameTime, this._map);
                    // Items dropped by mobs that still have lifetime left count it down and are
                    // marked dead when it runs out; they are then removed further down in this
                    // same pass.
                    if (item._mobDropped)
                    {
                        if (item._lifeTimeRemaining > 0)
                        {
                            item._lifeTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;

                            if (item._lifeTimeRemaining <= 0)
                            {
                                Logger.WriteLine("Removing InventoryItem dropped by Mob, Item: " + item.Name);
                                item.IsDead = true;
                            }
                        }
                    }


                    if (NetworkUtils.IsHost)
                    {
                        if ((originalPos.X != item.Pos.X) || (originalPos.Y != item.Pos.Y))
                        {
                            if (!this.RecentlyMovedItems.Contains(item.ItemID))
                            {
                                this.RecentlyMovedItems.Add(item);
                            }
                        }
                    }

                    // An item whose CurChunk is no longer this chunk is taken out of this chunk's
                    // lists and skips the rest of the loop, including the dead check and the
                    // collider and work-table steps.
                    if (!ReferenceEquals(item.CurChunk, this))
                    {
                        this.RemoveItem(item, i);
                        continue;
                    }
                    // Ground friction and the reset of the one-frame gravity and collision flags
                    // happen after Update, so flags set during Update take effect on the next
                    // frame.
                    if (item.IsOnGround())
                    {
                        Physics.ApplyFriction(item);
                    }
                    item._ignoreGravityThisUpdate = false;
                    item._ignoreCollisionsThisUpdate = false;
                }

                // Elevators also reach this check, so dead elevators are removed here as well.
                if ((item.IsDead) || (!item.IsInWorld))
                {
                    this.RemoveItem(item, i);
                    // On a host, an item whose death should be networked is reported to peers as
                    // picked up by the local player entity.
                    if ((NetworkUtils.IsHost) && (item.UpdateNetworkDeath))
                    {
                        SteamNetworkServer.SendPlayerPickedUpItemToPeers(SpaceGame._playerEntity, item);
                    }
                }
                else
                {
                    // Items are grouped by truncated Y: items at Y 100.2 and 100.9 share key 100,
                    // and the SortedDictionary keeps the keys ascending.
                    if (item.HasCustomItemCollisions || item.StandOn)
                    {
                        InventoryItemCollection curItems;
                        newItemColliders.TryGetValue((int) item.Y, out curItems);
                        if (curItems != null)
                        {
                            curItems.Add(item);
                        }
                        else
                        {
                            int newY = (int) item.Y;
                            while (newItemColliders.ContainsKey(newY))
                            {
                                newY++;
                            }
                            newItemColliders.Add(newY, new InventoryItemCollection() {item});
                        }
                    }
                    // A work table is in range when the player's grab range plus half of the
                    // table's larger side reaches its center; a 64 by 32 table adds 32 to the grab
                    // range.
                    if (item is WorkTable)
                    {
                        float range;
                        if (item.Width > item.Height)
                        {
                            range = item.Width;
                        }
                        else
                        {
                            range = item.Height;
                        }
                        if (GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, item.CurGlobalCenter, SpaceGame._playerEntity.GrabRange + range/2f))
                        {
                            this._workTablesInRange.Add(item as WorkTable);
                        }
                    }
                }
            }
            // The new collider index replaces the old one in a single assignment.
            this._itemColliders = newItemColliders;

            // Host networking: moved items go out in one batch every 100 ms, full positions every
            // 4 to 5 seconds, and every item then runs its own server sync step.
            if (NetworkUtils.IsHost)
            {
                this._timeTillNextMovedUpdate -= gameTime.ElapsedGameTime.Milliseconds;
                if (this._timeTillNextMovedUpdate <= 0)
                {
                    // The 100 ms interval restarts whenever it expires, even when there is nothing
                    // to send.
                    this._timeTillNextMovedUpdate = 100;
                    if (this.RecentlyMovedItems.Count > 0)
                    {
                        Logger.Echo("Sending " + this.RecentlyMovedItems.Count + " items");
                        SteamNetworkServer.SendRecentlyMovedItemsToPeers(this, this.RecentlyMovedItems.ToList());
                        this.RecentlyMovedItems.Clear();
                    }
                }

                this._timeTillNextSync -= gameTime.ElapsedGameTime.Milliseconds;
                if (this._timeTillNextSync <= 0)
                {
                    this._timeTillNextSync = MathUtils.random.Next(4000, 5000);
                    SteamNetworkServer.SendItemPositionsToPeers(this);
                }

                // Runs after all item updates of this frame, walking from the end of the list.
                for (int i = this._inventoryItems.Count - 1; i >= 0; i--)
                {
                    this._inventoryItems[i].HandleNetworkingServerSynchronization(gameTime);
                }
            }
        }

        private void UpdateDynamicEntities(GameTime gameTime)
        {
            for (int i = this.DynamicEntities.Count - 1; i >= 0; i--)
            {
                DynamicEntity dynamicEntity = this.DynamicEntities[i];
                if ((dynamicEntity is EscapePod) == false)
                {
                    continue;
                }

                Physics.ApplyGravity(dynamicEntity, 1.0f);
                if (dynamicEntity.IsOnGround())
                {
                    Physics.ApplyFriction(dynamicEntity);
                }
                dynamicEntity.Update(gameTime, this._map);
            }
        }

        /// <summary>
        /// Walks prefabs from the end because dead ones are removed through the map during the
        /// loop. Update runs on every machine, while ServerUpdate runs only when not connected to a
        /// remote server.
        /// </summary>
        private void UpdateStaticPrefabs(GameTime gameTime)
        {
            for (int i = this.StaticPrefabs.Count - 1; i >= 0; i--)
            {
                StaticPrefab staticPrefab = this.StaticPrefabs[i];
                staticPrefab.Update(gameTime);
                if (!NetworkUtils.IsConnectedToRemoteServer)
                {
                    staticPrefab.ServerUpdate(gameTime);
                }
                if (staticPrefab._isDead)
                {
                    this._map.RemoveStaticPrefab(staticPrefab);
                }
            }
        }

        /// <summary>
        /// Bushes are updated with foreach, so a bush's Update must not add or remove bushes of
        /// this chunk; a List changed during foreach throws InvalidOperationException.
        /// </summary>
        private void UpdateBushes(GameTime gameTime)
        {
            foreach (Bush bush in this._bushes)
            {
                bush.Update(gameTime);
            }
        }

        /// <summary>
        /// Hands a mob to this chunk under the lock. A mob already present or queued is ignored;
        /// otherwise its animator is loaded if needed and the mob is queued, and HandleQueuedAddMob
        /// then runs at once, so a mob that is already loaded joins _mobs immediately.
        /// </summary>
        public void MoveMobToChunk(LivingEntity livingEntity)
        {
            lock (this.LockObject)
            {
                if ((this._mobs.Contains(livingEntity)) || (this._queuedAddMobs.Contains(livingEntity)))
                {
                    return;
                }
                livingEntity.LoadAnimatorIfNecessary();
                this._queuedAddMobs.Add(livingEntity);
                this.HandleQueuedAddMob();
            }
        }

        /// <summary>
        /// Returns the live queue, not a copy.
        /// </summary>
        public List<LivingEntity> GetQueuedMobs()
        {
            return this._queuedAddMobs;
        }

        /// <summary>
        /// Moves loaded mobs from the queue to _mobs, walking backwards so RemoveAt leaves the
        /// unvisited entries in place. DUGLETTE_TORTOISE mobs go to the front of _mobs and every
        /// other type to the end. Mobs that are not yet loaded stay queued and are retried on the
        /// next call.
        /// </summary>
        public void HandleQueuedAddMob()
        {
            for (int i = this._queuedAddMobs.Count - 1; i >= 0; i--)
            {
                LivingEntity livingEntity = this._queuedAddMobs[i];
                if (livingEntity.IsLoaded())
                {
                    if (livingEntity.LivingEntityType == LivingEntityType.DUGLETTE_TORTOISE)
                    {
                        this._mobs.Insert(0, livingEntity);
                    }
                    else
                    {
                        this._mobs.Add(livingEntity);
                    }
                    this._queuedAddMobs.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes the mob under the lock; a mob that is not in _mobs is left alone, and the queue
        /// is not touched.
        /// </summary>
        public void RemoveMobFromChunk(LivingEntity livingEntity)
        {
            lock (this.LockObject)
            {
                if (this._mobs.Contains(livingEntity))
                {
                    this._mobs.Remove(livingEntity);
                }
            }
        }

        /// <summary>
        /// Puts an item into this chunk's world state. It marks the item as in the world, calls its
        /// placement hook, records its tile and chunk, may attach it to a plant bone, replaces any
        /// stored item with the same ItemID, and files it into at most one side list by kind.
        /// </summary>
        public void AddItem(InventoryItem item)
        {
            Vector2 itemCenter = item.GetGlobalCenter();
            item.IsInWorld = true;
            item.PlacedInWorld(this._map);
            // CurTile comes from CurGlobalCenter, which is read after PlacedInWorld has run.
            item.CurTile = Map.GetTileLocAtPoint(item.CurGlobalCenter);
            item.CurChunk = this;
            item._map = this._map;
            item.IsInWorld = true;

            if (item is Placeable)
            {
                Placeable placeable = item as Placeable;
                // An item that can attach to trees is attached to the first nearby plant with a
                // tappable bone at the item's center; the loop stops at the first match.
                if (placeable.CanAttachTree)
                {
                    Vector2 pos = new Vector2(item.X + item.Width/2, item.Y + item.Height/2);
                    foreach (SpriterPlant nearbySpriterPlant in this.NearbySpriterPlants)
                    {
                        SpriterBoneData spriterBoneData = nearbySpriterPlant.GetTappableBoneDataAtPoint(pos);
                        if (spriterBoneData != null)
                        {
                            nearbySpriterPlant.AttachDynamicEntityToSpriterBone(item, spriterBoneData);
                            break;
                        }
                    }
                }
            }

            lock (this.LockObject)
            {
                // An item with the same ItemID is removed first, so re-adding an item replaces the
                // stored entry instead of listing it twice.
                if (this._inventoryItems.Contains(item.ItemID))
                {
                    this._inventoryItems.Remove(item.ItemID);
                }

                this._inventoryItems.Add(item);
            }

            // The side lists are checked in the order elevator, tracked GPS types, decoy,
            // backdrop, and an item matching an earlier one is not checked against the later ones.
            // The GPS list belongs to the map, not the chunk.
            if (item is Elevator)
            {
                if (!this._elevators.Contains(item.ItemID))
                {
                    this._elevators.Add(item);
                }
            }
            else if (item.NewInventoryItemType == InventoryItemType.SDS_PACKAGE ||
                     item.NewInventoryItemType == InventoryItemType.DEPOSIT_ANT_WASTE_STORYLINE ||
                     item.NewInventoryItemType == InventoryItemType.SATELLITE_RELAY_SIGNAL_DECODER ||
                     item.NewInventoryItemType == InventoryItemType.DROPPED_BACKPACK)
            {
                if (!this._map._gpsItems.Contains(item.ItemID))
                {
                    this._map._gpsItems.Add(item);
                }
            }
            else if (item is HologramDecoy)
            {
                if (!this._decoys.Contains(item.ItemID))
                {
                    this._decoys.Add((HologramDecoy) item);
                }
            }
            else if (item.IsBackdropItem)
            {
                if (!this._backdropItems.Contains(item.ItemID))
                {
                    this._backdropItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Full removal of an item. A container first closes its UI, the item and its contents
        /// leave the global ID dictionary, the item is marked out of the world and its removal hook
        /// runs, it leaves this chunk's lists, and the HUD closes its details if that item was
        /// selected.
        /// </summary>
        public void RemoveItemFromWorld(InventoryItem item)
        {
            if (item is ContainerItem)
            {
                ContainerItem containerItem = item as ContainerItem;
                containerItem.GetContainerUI().Close(SpaceGame._hud, true);
            }
            InventoryItem.RemoveInventoryItemFromDictionaryRecursively(item);
            item.IsInWorld = false;
            item.RemovedFromWorld(this._map);
            this.RemoveItem(item, -1);
            SpaceGame._hud.CloseDetailsIfItemIdSelected(item.ItemID);
        }

        /// <summary>
        /// Removes an item from the map's GPS list and from this chunk's decoys, backdrops, items
        /// and elevators. lastIndex is a fast path: when it is in range and that slot holds this
        /// exact object, RemoveAt is used; otherwise the item is removed by ItemID, so -1 always
        /// takes the ID path.
        /// </summary>
        public void RemoveItem(InventoryItem item, int lastIndex = -1)
        {
            if (this._map._gpsItems.Contains(item.ItemID))
            {
                this._map._gpsItems.Remove(item.ItemID);
            }
            if (this._decoys.Contains(item.ItemID))
            {
                this._decoys.Remove(item.ItemID);
            }
            if (this._backdropItems.Contains(item.ItemID))
            {
                this._backdropItems.Remove(item.ItemID);
            }

            lock (this.LockObject)
            {
                if ((lastIndex >= 0) && (lastIndex < this._inventoryItems.Count) && ReferenceEquals(this._inventoryItems[lastIndex], item))
                {
                    this._inventoryItems.RemoveAt(lastIndex);
                }
                else
                {
                    this._inventoryItems.Remove(item.ItemID);
                }
            }
            this._elevators.Remove(item.ItemID);
        }

        public void AddDynamicEntity(DynamicEntity dynamicEntity)
        {
            this.AddDynamicEntityWithoutUpdating(dynamicEntity);
        }

        /// <summary>
        /// Puts an entity into this chunk and takes it out of its previous chunk. When the previous
        /// chunk is this one, the entity is removed and then added back, and the Contains check
        /// keeps it from being listed twice.
        /// </summary>
        public void AddDynamicEntityWithoutUpdating(DynamicEntity dynamicEntity)
        {
            dynamicEntity.PlacedInWorld(this._map);
            if (dynamicEntity.CurChunk != null)
            {
                dynamicEntity.CurChunk.RemoveDynamicEntity(dynamicEntity);
            }
            if (!this._dynamicEntities.Contains(dynamicEntity))
            {
                this._dynamicEntities.Add(dynamicEntity);
            }
            dynamicEntity.CurChunk = this;
            dynamicEntity._map = this._map;
        }

        /// <summary>
        /// Runs the entity's removal hook, then drops it from this chunk's list.
        /// </summary>
        public void RemoveDynamicEntityFromWorld(DynamicEntity dynamicEntity)
        {
            dynamicEntity.RemovedFromWorld(this._map);
            this.RemoveDynamicEntity(dynamicEntity);
        }

        public void RemoveDynamicEntity(DynamicEntity dynamicEntity)
        {
            this._dynamicEntities.Remove(dynamicEntity);
        }

        /// <summary>
        /// Adds the entity without a duplicate check and points it at this chunk and map.
        /// </summary>
        public void AddStaticEntity(Entity entity)
        {
            lock (this.LockObject)
            {
                this._staticEntities.Add(entity);
            }
            entity.CurChunk = this;
            entity._map = this._map;
        }

        public void AddGroundScatter(BackgroundObject groundScatterObject)
        {
            lock (this.LockObject)
            {
                this._groundScatterObjects.Add(groundScatterObject);
            }
            groundScatterObject.CurChunk = this;
            groundScatterObject._map = this._map;
        }

        /// <summary>
        /// Adds a prefab to this chunk and registers it with the map by type. The global ID
        /// dictionary keeps the first prefab with a given ID, unlike trees, bushes and plants,
        /// where the newest one wins. Singleton roles such as the generator or the warpgate are
        /// taken by the last prefab added. AddedToMap runs last, after every registration.
        /// </summary>
        public void AddStaticPrefab(StaticPrefab staticPrefab)
        {
            lock (this.LockObject)
            {
                this.StaticPrefabs.Add(staticPrefab);
            }
            staticPrefab.SetChunk(this);

            if (!StaticPrefab._staticPrefabByIDDict.ContainsKey(staticPrefab.ID))
            {
                StaticPrefab._staticPrefabByIDDict.Add(staticPrefab.ID, staticPrefab);
            }

            // Respawners and both kinds of escape pod are all registered as respawn points.
            if (staticPrefab is SP_Respawner)
            {
                this._map.AddedRespawnerToMap(staticPrefab);
            }
            if (staticPrefab is SP_EscapePod)
            {
                this._map.AddedRespawnerToMap(staticPrefab);
            }
            if (staticPrefab is SP_EscapePodNew)
            {
                this._map.AddedRespawnerToMap(staticPrefab);
            }

            if (staticPrefab is SP_PioneerCommAntenna)
            {
                this._map._signalPrefabs.Add(staticPrefab);
            }
            if (staticPrefab is SP_Teleporter)
            {
                this._map._teleporters.Add(staticPrefab);
            }
            if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOLITH)
            {
                this._map._xenoliths.Add(staticPrefab);
            }

            if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOID_DEPLOYMENT_POD)
            {
                this._map._deploymentPods.Add(staticPrefab);
            }
            if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_XENOLITH)
            {
                _map._carrierXenolith = staticPrefab as SP_CarrierXenolith;
            }

            if (staticPrefab.StaticPrefabType == StaticPrefabType.GENERATOR)
            {
                _map._pioneerGenerator = staticPrefab as SP_Generator;
            }
            if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOID_MANUFACTURER_CORE)
            {
                _map._manufacturerCore = staticPrefab as SP_XenoidCarrierManufacturerCore;
            }
            if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_WARPGATE)
            {
                this._map._carrierWarpgate = staticPrefab as SP_XenoidCarrierWarpgate;
            }
            if (staticPrefab.StaticPrefabType == StaticPrefabType.RIGGED_ALIEN_POD)
            {
                this._map._riggedAlienPod = staticPrefab as SP_RiggedAlienPod;
            }
            if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_FLOW_CONTROL)
            {
                this._map._flowControl = staticPrefab as SP_FlowControl;
            }
            if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_LOCAL_WAYPOINT)
            {
                this._map._carrierLocalWaypoints.Add(staticPrefab as SP_XenoidCarrierLocalWaypoint);
            }
            staticPrefab.AddedToMap();
        }

        /// <summary>
        /// Drops the bush's ID entry whatever object it refers to, then removes the bush from the
        /// list under the lock.
        /// </summary>
        public void RemoveBush(Bush bush)
        {
            if (Bush._bushByIDDict.ContainsKey(bush.ID))
            {
                Bush._bushByIDDict.Remove(bush.ID);
            }
            lock (this.LockObject)
            {
                this._bushes.Remove(bush);
            }
        }

        /// <summary>
        /// Runs the plant's removal hook before unregistering it and taking it out of the list.
        /// </summary>
        public void RemoveSpriterPlant(SpriterPlant spriterPlant)
        {
            spriterPlant.RemovedFromWorld();
            if (SpriterPlant._plantByIDDict.ContainsKey(spriterPlant.ID))
            {
                SpriterPlant._plantByIDDict.Remove(spriterPlant.ID);
            }
            lock (this.LockObject)
            {
                this._spriterPlants.Remove(spriterPlant);
            }
        }

        /// <summary>
        /// Reverses the map registrations that AddStaticPrefab made in the map's lists and
        /// singleton fields.
        /// </summary>
        public void RemoveStaticPrefab(StaticPrefab staticPrefab)
        {
            lock (this.LockObject)
            {
                this._staticPrefabs.Remove(staticPrefab);
            }
            if (this._map._signalPrefabs.Contains(staticPrefab))
            {
                this._map._signalPrefabs.Remove(staticPrefab);
            }
            if (this._map._xenoliths.Contains(staticPrefab))
            {
                this._map._xenoliths.Remove(staticPrefab);
            }
            if (this._map._deploymentPods.Contains(staticPrefab))
            {
                this._map._deploymentPods.Remove(staticPrefab);
            }
            if (this._map._carrierXenolith == staticPrefab)
            {
                this._map._carrierXenolith = null;
            }

            if (this._map._pioneerGenerator == staticPrefab)
            {
                this._map._pioneerGenerator = null;
                // Only the host announces the loss of power; other machines just clear the field.
                if (NetworkUtils.IsHost)
                {
                    SteamNetworkServer.SendSetMapPoweredToPeers(false);
                }
            }

            if (this._map._flowControl == staticPrefab)
            {
                this._map._flowControl = null;
            }
            if (this._map._manufacturerCore == staticPrefab)
            {
                this._map._manufacturerCore = null;
            }
            if (this._map._carrierWarpgate == staticPrefab)
            {
                this._map._carrierWarpgate = null;
            }
            if (this._map._riggedAlienPod == staticPrefab)
            {
                this._map._riggedAlienPod = null;
            }

            if (this._map._carrierLocalWaypoints.Contains<StaticPrefab>(staticPrefab))
            {
                this._map._carrierLocalWaypoints.Remove(staticPrefab as SP_XenoidCarrierLocalWaypoint);
            }

            if (this._map._teleporters.Contains(staticPrefab))
            {
                this._map._teleporters.Remove(staticPrefab);
            }
        }

        public void RemoveGroundScatter(BackgroundObject groundScatterObject)
        {
            lock (this.LockObject)
            {
                this._groundScatterObjects.Remove(groundScatterObject);
            }
        }

        /// <summary>
        /// Linear lookup of ground scatter by tile; returns the first match or null.
        /// </summary>
        public BackgroundObject GetGroundScatterAtTile(int tileX, int tileY)
        {
            foreach (BackgroundObject groundScatterObject in this._groundScatterObjects)
            {
                if ((groundScatterObject.TileX == tileX) && (groundScatterObject.TileY == tileY))
                {
                    return groundScatterObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds every Nearby list as the union of the matching per-chunk lists over
        /// NearbyChunks, this chunk included. The lists hold the same object references, so they
        /// fall behind as soon as any of those chunks changes and stay that way until the next
        /// rebuild.
        /// </summary>
        public void CalculateEntitiesInSurroundingChunks()
        {
            this.NearbyItems.Clear();
            this.NearbyMobs.Clear();
            this.NearbyDynamicEntities.Clear();
            this.NearbyStaticPrefabs.Clear();
            this.NearbyBushes.Clear();
            this.NearbyNewTrees.Clear();
            this.NearbyDecoys.Clear();
            this.NearbySpriterPlants.Clear();

            this._lastNearbyWorkTablesInRange.Clear();
            // Copied before the clear, so the set from the previous rebuild stays available after
            // this one.
            this._lastNearbyWorkTablesInRange.AddRange(this.NearbyWorkTablesInRange);
            this.NearbyWorkTablesInRange.Clear();

            foreach (Chunk chunk in this.NearbyChunks)
            {
                this.AddNearbyItems(chunk);
                this.NearbyDecoys.AddRange(chunk._decoys);
                this.NearbyMobs.AddRange(chunk.Mobs);
                this.AddNearbyDynamicEntities(chunk);
                this.NearbyStaticPrefabs.AddRange(chunk.StaticPrefabs);
                this.NearbyBushes.AddRange(chunk.Bushes);
                this.NearbyNewTrees.AddRange(chunk.NewTrees);
                // Each chunk contributes the work tables its own last UpdateInventoryItems found
                // within reach.
                this.NearbyWorkTablesInRange.AddRange(chunk._workTablesInRange);
                this.NearbySpriterPlants.AddRange(chunk._spriterPlants);
            }
        }

        private void AddNearbyDynamicEntities(Chunk chunk)
        {
            this.NearbyDynamicEntities.AddRange(chunk.DynamicEntities);
        }

        private void AddNearbyItems(Chunk chunk)
        {
            this.NearbyItems.AddRange(chunk.InventoryItems);
        }

        /// <summary>
        /// Returns the chunks from X-1 to X+1 and from Y-1 to Y+1, column by column. Columns wrap
        /// around the map width while rows are clamped, so a chunk in the top or bottom row gets
        /// six chunks instead of nine. For example, on a map eight chunks wide, chunk X 0 takes
        /// columns 7, 0 and 1.
        /// </summary>
        public List<Chunk> GetChunkAndSurroundingChunks()
        {
            List<Chunk> nearbyChunks = new List<Chunk>();
            int minX = this.X - 1;
            int maxX = this.X + 1;
            int minY = this.Y - 1;
            if (minY < 0)
            {
                minY = 0;
            }
            int maxY = this.Y + 1;
            if (maxY >= this._map.NumChunksHeight)
            {
                maxY = this._map.NumChunksHeight - 1;
            }
            for (int offsetX = minX; offsetX <= maxX; offsetX++)
            {
                int nearbyX = MathUtils.LoopInt(this._map.NumChunksWidth, offsetX);
                for (int offsetY = minY; offsetY <= maxY; offsetY++)
                {
                    nearbyChunks.Add(this._map.GetChunk(nearbyX, offsetY));
                }
            }
            return nearbyChunks;
        }

        public byte[] TestEncodeWaterCompressed()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                using (BinaryWriter binWriter = new BinaryWriter(memStream))
                {
                    int numCols = this.X*64*this.WATER_MULT;
                    int numCols2 = this.WATER_MULT;
                    int numRows = this.Y*64*this.WATER_MULT;
                    int numRows2 = this.WATER_MULT;

                    for (byte x1 = 0; x1 <= 127; x1++)
                    {
                        for (byte y1 = 0; y1 <= 127; y1++)
                        {
                            binWriter.Write(MathUtils.random.Next(0));

                            if (y1 == 127)
                            {
                                break;
                            }
                        }

                        if (x1 == 127)
                        {
                            break;
                        }
                    }

                    binWriter.Flush();
                }

                byte[] compressed = Zip.Compress(memStream.ToArray());
                return compressed;
            }
        }

        /// <summary>
        /// Must be called after the tiles of this chunk change, or GetCompressedTileData keeps
        /// returning the old bytes.
        /// </summary>
        public void DirtyCompressedByteData()
        {
            this._latestCompressedByteArray = null;
        }

        /// <summary>
        /// Returns the cached blob when present; otherwise it encodes the tiles, which also fills
        /// the cache.
        /// </summary>
        public byte[] GetCompressedTileData()
        {
            if (this._latestCompressedByteArray != null)
            {
                return this._latestCompressedByteArray;
            }
            return this.EncodeCompressed();
        }

        /// <summary>
        /// Makes the given blob the cached one; it is not compared against the current tiles.
        /// </summary>
        public void SetLatestCompressedByteArray(byte[] latestByteArray)
        {
            this._latestCompressedByteArray = latestByteArray;
        }

        /// <summary>
        /// Writes the chunk's tiles as a fixed-layout binary stream and compresses it with Zip.
        /// Tiles go column by column, top to bottom within each column, 64 by 64 of them. Each tile
        /// takes 18 bytes: front tile ID (4), covering, overlay, flipped and rotation (1 each),
        /// background ID (4), background flipped and rotation (1 each), and permanent background ID
        /// (4), so the raw stream is 73,728 bytes. Air is written as ID 0 with zeroed fields.
        /// </summary>
        public byte[] EncodeCompressed()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                using (BinaryWriter binWriter = new BinaryWriter(memStream))
                {
                    int numCols = this.X*64;
                    int numRows = this.Y*64;

                    for (int x1 = numCols; x1 < (numCols + 64); x1++)
                    {
                        for (int y1 = numRows; y1 < (numRows + 64); y1++)
                        {
                            Tile tile = this._map.GetTileUnsafe(x1, y1);
                            if (!tile.IsAir())
                            {
                                // The field order and sizes here must stay in step with
                                // DecodeCompressed and with the air branch below.
                                binWriter.Write(tile.TileID);
                                binWriter.Write(tile.CoveringType.GetValue());
                                binWriter.Write(tile.OverlayType.GetValue());
                                binWriter.Write(tile.Flipped);
                                binWriter.Write(tile.RotByte);
                            }
                            else
                            {
                                // The bare 0 is an int literal, so air still writes a 4-byte ID;
                                // the other fields are cast to byte or given as bool, which keeps
                                // every record at 18 bytes.
                                binWriter.Write(0);
                                binWriter.Write((byte) 0);
                                binWriter.Write((byte) 0);
                                binWriter.Write(false);
                                binWriter.Write((byte) 0);
                            }

                            Tile backgroundTile = this._map.GetModifiableBackgroundTileUnsafe(x1, y1);
                            if (!backgroundTile.IsAir())
                            {
                                binWriter.Write(backgroundTile.TileID);
                                binWriter.Write(backgroundTile.Flipped);
                                binWriter.Write(backgroundTile.RotByte);
                            }
                            else
                            {
                                binWriter.Write(0);
                                binWriter.Write(false);
                                binWriter.Write((byte) 0);
                            }

                            Tile backgroundTile2 = this._map.GetPermanentBackgroundTile(x1, y1);
                            if (!backgroundTile2.IsAir())
                            {
                                binWriter.Write(backgroundTile2.TileID);
                            }
                            else
                            {
                                binWriter.Write(0);
                            }
                        }
                    }
                    binWriter.Flush();
                }

                byte[] compressed = Zip.Compress(memStream.ToArray());
                // The result is cached, so the next GetCompressedTileData returns it without
                // encoding again.
                this._latestCompressedByteArray = compressed;
                return compressed;
            }
        }

        /// <summary>
        /// Reads a blob made by EncodeCompressed back into the map, in the same column order and
        /// field layout. A tile ID without a config entry becomes SpaceGame.DummyTile in each of
        /// the three layers. A blob with fewer than 4096 records makes BinaryReader throw
        /// EndOfStreamException partway through, with the earlier columns already written.
        /// </summary>
        public void DecodeCompressed(byte[] compressedByteArray, bool calculateHighest = true)
        {
            using (MemoryStream memStream = new MemoryStream(Zip.Decompress(compressedByteArray)))
            {
                using (BinaryReader binReader = new BinaryReader(memStream))
                {
                    int numCols = this.X*64;
                    int numRows = this.Y*64;

                    for (int x1 = numCols; x1 < (numCols + 64); x1++)
                    {
                        for (int y1 = numRows; y1 < (numRows + 64); y1++)
                        {
                            // Reads exactly the 18 bytes of one record, in the order
                            // EncodeCompressed writes them.
                            int tileId = binReader.ReadInt32();
                            byte coveringID = binReader.ReadByte();
                            byte overlayID = binReader.ReadByte();
                            bool flipped = binReader.ReadBoolean();
                            byte rotByte = binReader.ReadByte();

                            int backgroundTileId = binReader.ReadInt32();
                            bool backgroundFlipped = binReader.ReadBoolean();
                            byte backgroundRotByte = binReader.ReadByte();

                            int backgroundTileId2 = binReader.ReadInt32();
                            // The front tile ID is looked up in config first; IDs 995 to 999 are
                            // then built from fixed dummy tile data instead of the config entry.
                            XML.TileData tileData = XML.Config.GetTileConfigData(tileId);

                            if (tileData != null)
                            {
                                //create the tile
                                Tile tile;
                                switch (tileId)
                                {
                                    case 999:
                                        tile = new Tile(TileData.DummyTileData);
                                        break;
                                    case 998:
                                        tile = new Tile(TileData.DummyPlatformTileData);
                                        break;
                                    case 997:
                                        tile = new Tile(TileData.DummyPlatformSlopeLeftToRightTileData);
                                        break;
                                    case 996:
                                        tile = new Tile(TileData.DummyPlatformSlopeRightToLeftTileData);
                                        tile.Flipped = true;
                                        break;
                                    case 995:
                                        tile = new Tile(TileData.DummyTileDataNoFringe);
                                        break;
                                    default:
                                        tile = new Tile(tileData);
                                        break;
                                }

                                tile.CoveringType = CoveringType.GetMaterialTypeByID(coveringID);
                                tile.OverlayType = OverlayType.GetMaterialTypeByID(overlayID);
                                // HandleOverlay runs right after the covering and overlay are set,
                                // and before the flip and rotation are applied.
                                tile.HandleOverlay();
                                tile.Flipped = flipped;
                                tile.RotByte = rotByte;

                                this._map.SetTileUnsafe(x1, y1, tile);
                            }
                            else
                            {
                                this._map.SetTileUnsafe(x1, y1, SpaceGame.DummyTile);
                            }

                            // The background layers follow the same rule: an ID with config data
                            // becomes a new tile, anything else becomes the dummy tile. The
                            // permanent layer keeps no flip or rotation.
                            TileData backgroundData = XML.Config.GetTileConfigData(backgroundTileId);
                            if (backgroundData != null)
                            {
                                Tile backgroundTile = new Tile(backgroundData);
                                backgroundTile.Flipped = backgroundFlipped;
                                backgroundTile.RotByte = backgroundRotByte;
                                this._map.SetModifiableBackgroundTileUnsafe(x1, y1, backgroundTile);
                            }
                            else
                            {
                                this._map.SetModifiableBackgroundTileUnsafe(x1, y1, SpaceGame.DummyTile);
                            }

                            TileData backgroundData2 = XML.Config.GetTileConfigData(backgroundTileId2);
                            if (backgroundData2 != null)
                            {
                                Tile backgroundTile2 = new Tile(backgroundData2);
                                this._map.SetPermanentBackgroundTileUnsafe(x1, y1, backgroundTile2);
                            }
                            else
                            {
                                this._map.SetPermanentBackgroundTileUnsafe(x1, y1, SpaceGame.DummyTile);
                            }
                        }

                        // Columns are the outer loop, so each column is complete at this point and
                        // its highest block and highest permanent block can be recomputed at once;
                        // passing false skips this step.
                        if (calculateHighest)
                        {
                            this._map.CalculateHighestBlock(x1);
                            this._map.CalculateHighestPermanentBlock(x1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// BinaryWriter.Write(byte[]) writes the raw bytes without a length prefix, so the
        /// compressed tiles must be the last thing in the message.
        /// </summary>
        public void NetworkEncode(BinaryWriter binWriter)
        {
            byte[] data = this.EncodeCompressed();
            binWriter.Write(data);
        }

        /// <summary>
        /// Reads everything left in the stream as the compressed blob, which matches NetworkEncode
        /// writing it last with no length.
        /// </summary>
        public void NetworkDecode(BinaryReader binReader, MemoryStream memStream)
        {
            long remaining = memStream.Length - memStream.Position;
            byte[] data = binReader.ReadBytes((int) remaining);
            this.DecodeCompressed(data);
        }

        /// <summary>
        /// Writes each item's ItemID, X and Y in the binary form of those properties and compresses
        /// the result; no count or header is written.
        /// </summary>
        public byte[] NetworkEncodeItemsSpatialState()
        {
            using (MemoryStream mem = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(mem))
                {
                    foreach (InventoryItem item in this._inventoryItems)
                    {
                        writer.Write(item.ItemID);
                        writer.Write(item.X);
                        writer.Write(item.Y);
                    }
                    writer.Flush();
                }

                byte[] compressed = Zip.Compress(mem.ToArray());
                return compressed;
            }
        }

        /// <summary>
        /// Writes the chunk's items as an XML fragment: a raw declaration and an xml root element
        /// holding one inventoryItem element per item, with the numeric item type first and then
        /// the item's own attributes. Fragment conformance keeps XmlWriter from writing a
        /// declaration of its own, so the one from WriteRaw is the only one.
        /// </summary>
        public byte[] NewSerializeItems()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.ConformanceLevel = ConformanceLevel.Fragment;

                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, writerSettings))
                {
                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    xmlWriter.WriteStartElement("xml");

                    // The item list is read under the lock, so additions and removals that also
                    // take the lock cannot interleave with the write.
                    lock (this.LockObject)
                    {
                        foreach (InventoryItem item in this.InventoryItems)
                        {
                            xmlWriter.WriteStartElement("inventoryItem");
                            xmlWriter.WriteStartAttribute("NewInventoryItemType");
                            xmlWriter.WriteString("" + (int) item.NewInventoryItemType);
                            xmlWriter.WriteEndAttribute();
                            item.WriteXMLAttributes(xmlWriter);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                }

                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Parses output of NewSerializeItems and adds each item to this chunk. Substring(1) drops
        /// the first character, which for that output is the byte-order mark that XmlWriter writes
        /// with its default UTF-8 encoding and that Encoding.UTF8.GetString keeps. Unknown item
        /// types are logged and skipped.
        /// </summary>
        public void NewDeSerializeItems(byte[] itemsXMLDataByteArray)
        {
            XElement root = XDocument.Parse(Encoding.UTF8.GetString(itemsXMLDataByteArray).Substring(1)).Element("xml");
            if (root == null)
            {
                return;
            }

            foreach (XElement itemElement in root.Elements("inventoryItem"))
            {
                InventoryItem invItem = InventoryItemHandler.GetNewItemByItemTypeID(int.Parse(itemElement.Attribute("NewInventoryItemType").Value, CultureInfo.InvariantCulture));

                if (invItem == null)
                {
                    Logger.WriteLine("Item Failed to Deserialize (null item)" + itemElement.ToString());
                    continue;
                }

                invItem.ReadXMLAttributes(itemElement);
                invItem._skipTicks = MathUtils.random.Next(10);
                // IDs are applied to the item and its contents before they enter the global
                // dictionary, and AddItem runs last, with the item fully registered.
                SaveHandler.ApplyItemIDRecursively(invItem);
                InventoryItem.AddInventoryItemToDictionaryRecursively(invItem);
                this.AddItem(invItem);
            }
        }

        /// <summary>
        /// Writes each plant as a Flora element holding its numeric flora state followed by the
        /// plant's own attributes, in the fragment layout of NewSerializeItems.
        /// </summary>
        public byte[] SerializeFlora()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.ConformanceLevel = ConformanceLevel.Fragment;

                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, writerSettings))
                {
                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    xmlWriter.WriteStartElement("xml");

                    lock (this.LockObject)
                    {
                        foreach (SpriterPlant spriterPlant in this._spriterPlants)
                        {
                            xmlWriter.WriteStartElement("Flora");
                            xmlWriter.WriteStartAttribute("FloraState");
                            xmlWriter.WriteString("" + (int) spriterPlant.CurFloraState);
                            xmlWriter.WriteEndAttribute();
                            spriterPlant.WriteXMLAttributes(xmlWriter);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                }

                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Each Flora element becomes a plant through SpriterPlant.DeserializeFlora and is added
        /// through the map rather than AddSpriterPlant, after the same leading-character strip as
        /// NewDeSerializeItems.
        /// </summary>
        public void DeSerializeFlora(Map map, byte[] floraXMLDataByteArray)
        {
            XElement root = XDocument.Parse(Encoding.UTF8.GetString(floraXMLDataByteArray).Substring(1)).Element("xml");

            foreach (XElement plantElement in root.Elements("Flora"))
            {
                SpriterPlant spriterPlant = SpriterPlant.DeserializeFlora(map, plantElement);
                map.AddSpriterPlantToWorld(spriterPlant, true);
            }
        }

        /// <summary>
        /// One tree element per tree, holding only the tree's own attributes, in the fragment
        /// layout of NewSerializeItems.
        /// </summary>
        public byte[] NewSerializeTrees()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.ConformanceLevel = ConformanceLevel.Fragment;

                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, writerSettings))
                {
                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    xmlWriter.WriteStartElement("xml");

                    lock (this.LockObject)
                    {
                        foreach (NewTree newTree in this.NewTrees)
                        {
                            xmlWriter.WriteStartElement("tree");
                            newTree.WriteXMLAttributes(xmlWriter);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                }

                return memStream.ToArray();
            }
        }

        public void NewDeSerializeTrees(byte[] treeXMLDataByteArray)
        {
            XElement root = XDocument.Parse(Encoding.UTF8.GetString(treeXMLDataByteArray).Substring(1)).Element("xml");

            foreach (XElement treeElement in root.Elements("tree"))
            {
                try
                {
                    // Each tree starts from the WOOD species and tree data entry 3, and then
                    // ReadXMLAttributes reads the saved values; a tree that throws is logged and
                    // skipped while the rest still load.
                    NewTree newTree = new NewTree(TreeSpecies.WOOD, BiomeHandler.TreeDataDict[3]);
                    newTree.ReadXMLAttributes(treeElement);
                    this.AddTree(newTree);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Tree failed to deserialize: " + e.ToString());
                }
            }
        }

        public byte[] NewSerializeBushes()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.ConformanceLevel = ConformanceLevel.Fragment;

                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, writerSettings))
                {
                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    xmlWriter.WriteStartElement("xml");

                    lock (this.LockObject)
                    {
                        foreach (Bush bush in this.Bushes)
                        {
                            xmlWriter.WriteStartElement("bush");
                            bush.WriteXMLAttributes(xmlWriter);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                }

                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Rebuilds each bush from its trunk attributes and leafCluster children. TimeToNextFruit
        /// is optional and defaults to 0, while every other attribute is required; a missing one
        /// throws, and that bush is logged and skipped.
        /// </summary>
        public void NewDeSerializeBushes(Map map, byte[] bushesXMLDataByteArray)
        {
            XElement root = XDocument.Parse(Encoding.UTF8.GetString(bushesXMLDataByteArray).Substring(1)).Element("xml");

            foreach (XElement bushElement in root.Elements("bush"))
            {
                try
                {
                    // Numbers are parsed with the invariant culture, and the bool attributes go
                    // through bool.Parse, which accepts True and False in any letter case.
                    int id = int.Parse(bushElement.Attribute("ID").Value, CultureInfo.InvariantCulture);
                    float baseCenterX = float.Parse(bushElement.Attribute("BaseCenterX").Value, CultureInfo.InvariantCulture);
                    float baseCenterY = float.Parse(bushElement.Attribute("BaseCenterY").Value, CultureInfo.InvariantCulture);
                    Vector2 baseCenter = new Vector2(baseCenterX, baseCenterY);
                    BushTrunkData bushTrunkData = XML.Config.GetBushTrunkData(int.Parse(bushElement.Attribute("BushTrunkDataID").Value, CultureInfo.InvariantCulture));
                    float trunkLastX = float.Parse(bushElement.Attribute("TrunkLastX").Value, CultureInfo.InvariantCulture);
                    float trunkLastY = float.Parse(bushElement.Attribute("TrunkLastY").Value, CultureInfo.InvariantCulture);
                    Vector2 trunkLastPos = new Vector2(trunkLastX, trunkLastY);
                    int timeToNextFruit = 0;
                    if (bushElement.Attribute("TimeToNextFruit") != null)
                    {
                        timeToNextFruit = int.Parse(bushElement.Attribute("TimeToNextFruit").Value, CultureInfo.InvariantCulture);
                    }
                    bool trunkFlipped = bool.Parse(bushElement.Attribute("TrunkFlipped").Value);
                    BushTrunk bushTrunk = new BushTrunk(bushTrunkData, trunkLastPos, trunkFlipped);

                    List<BushLeafCluster> leafClusters = new List<BushLeafCluster>();
                    foreach (XElement leafClusterElement in bushElement.Elements("leafCluster"))
                    {
                        BushLeafClusterData leafClusterData = XML.Config.GetBushLeafClusterData(int.Parse(leafClusterElement.Attribute("BushLeafClusterDataID").Value, CultureInfo.InvariantCulture));
                        float lastX = float.Parse(leafClusterElement.Attribute("LastX").Value, CultureInfo.InvariantCulture);
                        float lastY = float.Parse(leafClusterElement.Attribute("LastY").Value, CultureInfo.InvariantCulture);
                        Vector2 lastPos = new Vector2(lastX, lastY);
                        float scale = float.Parse(leafClusterElement.Attribute("Scale").Value, CultureInfo.InvariantCulture);
                        bool flipped = bool.Parse(leafClusterElement.Attribute("Flipped").Value);
                        float rotation = float.Parse(leafClusterElement.Attribute("Rotation").Value, CultureInfo.InvariantCulture);
                        leafClusters.Add(new BushLeafCluster(leafClusterData, lastPos, scale, flipped, rotation));
                    }

                    long lastUpdateTicks = long.Parse(bushElement.Attribute("LastUpdateTicks").Value, CultureInfo.InvariantCulture);
                    Bush bush = Bush.BushConstructor(bushTrunkData, map, baseCenter, bushTrunk, leafClusters);
                    bush.ReadAdditionalXMLAttributes(bushElement);
                    // The ID and the chunk are set after construction and before AddBush, which
                    // registers the bush under the ID set here.
                    bush.ID = id;
                    bush.CurChunk = this;
                    bush._lastUpdateTicks = lastUpdateTicks;
                    bush._timeToNextFruit = timeToNextFruit;
                    this.AddBush(bush);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Tree failed to deserialize: " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Same fragment layout as NewSerializeItems. Flipped is written as 0 or 1 and Hacked as
        /// the text of a bool, while LastUpdateTicks and RotVal use the invariant culture so they
        /// parse back the same way in any locale.
        /// </summary>
        public byte[] NewSerializeStaticPrefabs()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.ConformanceLevel = ConformanceLevel.Fragment;

                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, writerSettings))
                {
                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    xmlWriter.WriteStartElement("xml");

                    lock (this.LockObject)
                    {
                        foreach (StaticPrefab staticPrefab in this.StaticPrefabs)
                        {
                            xmlWriter.WriteStartElement("staticPrefab");
                            xmlWriter.WriteStartAttribute("StaticPrefabTypeID");
                            xmlWriter.WriteString("" + (int) staticPrefab.StaticPrefabType);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("State");
                            xmlWriter.WriteString(staticPrefab.State);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("StartTileX");
                            xmlWriter.WriteString("" + staticPrefab.StartTileX);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("StartTileY");
                            xmlWriter.WriteString("" + staticPrefab.StartTileY);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Guid");
                            xmlWriter.WriteString(staticPrefab.Guid.ToString());
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Flipped");
                            int flipped = 0;
                            if (staticPrefab.Flipped)
                            {
                                flipped = 1;
                            }
                            xmlWriter.WriteString("" + flipped);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("LastUpdateTicks");
                            xmlWriter.WriteString(staticPrefab._lastUpdateTicks.ToString(CultureInfo.InvariantCulture));
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Label");
                            xmlWriter.WriteString(staticPrefab.Label);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Hacked");
                            xmlWriter.WriteString(staticPrefab.Hacked.ToString());
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("RotVal");
                            xmlWriter.WriteString(staticPrefab.GetRotVal().ToString(CultureInfo.InvariantCulture));
                            xmlWriter.WriteEndAttribute();
                            staticPrefab.WriteXMLAttributes(xmlWriter);
                            staticPrefab.WriteXMLElements(xmlWriter);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                }

                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Unknown prefab types are skipped. Flipped, LastUpdateTicks, Label, Hacked and RotVal are
        /// optional and keep the prefab's defaults when absent, while State, StartTileX and
        /// StartTileY are required.
        /// </summary>
        public void NewDeSerializeStaticPrefabs(Map map, byte[] staticPrefabsXMLDataByteArray)
        {
            XElement root = XDocument.Parse(Encoding.UTF8.GetString(staticPrefabsXMLDataByteArray).Substring(1)).Element("xml");

            foreach (XElement prefabElement in root.Elements("staticPrefab"))
            {
                StaticPrefab staticPrefab = StaticPrefab.GetNewStaticPrefabByStaticPrefabType((StaticPrefabType) int.Parse(prefabElement.Attribute("StaticPrefabTypeID").Value, CultureInfo.InvariantCulture));
                if (staticPrefab == null)
                {
                    continue;
                }

                string state = prefabElement.Attribute("State").Value;
                int startTileX = int.Parse(prefabElement.Attribute("StartTileX").Value, CultureInfo.InvariantCulture);
                int startTileY = int.Parse(prefabElement.Attribute("StartTileY").Value, CultureInfo.InvariantCulture);

                if ((prefabElement.Attribute("Flipped") != null) && (int.Parse(prefabElement.Attribute("Flipped").Value, CultureInfo.InvariantCulture) == 1))
                {
                    staticPrefab.Flipped = true;
                }
                if (prefabElement.Attribute("LastUpdateTicks") != null)
                {
                    staticPrefab._lastUpdateTicks = long.Parse(prefabElement.Attribute("LastUpdateTicks").Value, CultureInfo.InvariantCulture);
                }
                if (prefabElement.Attribute("Label") != null)
                {
                    staticPrefab.Label = prefabElement.Attribute("Label").Value;
                }
                if (prefabElement.Attribute("Hacked") != null)
                {
                    staticPrefab.SetHacked(bool.Parse(prefabElement.Attribute("Hacked").Value));
                }
                if (prefabElement.Attribute("RotVal") != null)
                {
                    // The rotation value is applied through UpdateRotation right away, before the
                    // subclass readers run.
                    staticPrefab.SetRotVal(int.Parse(prefabElement.Attribute("RotVal").Value, CultureInfo.InvariantCulture));
                    staticPrefab.UpdateRotation();
                }

                staticPrefab.ReadXMLAttributes(prefabElement);
                staticPrefab.ReadXMLElements(prefabElement);
                // State is assigned after ReadXMLAttributes and ReadXMLElements, so the State
                // attribute is what the prefab holds when the map adds it at its start tile.
                staticPrefab.State = state;
                map.AddStaticPrefab(staticPrefab, new IntPoint(startTileX, startTileY));
            }
        }

        /// <summary>
        /// Saves both active and still-queued mobs, so a mob that was handed over but is not yet
        /// loaded is not lost. Dead mobs and mobs with health of zero or less are skipped, except
        /// CricketDrone, which is saved in any state.
        /// </summary>
        public byte[] NewSerializeLivingEntities()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.ConformanceLevel = ConformanceLevel.Fragment;

                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, writerSettings))
                {
                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    xmlWriter.WriteStartElement("xml");

                    lock (this.LockObject)
                    {
                        List<LivingEntity> mobsToSave = new List<LivingEntity>(this.Mobs.Count + this._queuedAddMobs.Count);
                        mobsToSave.AddRange(this.Mobs);
                        mobsToSave.AddRange(this._queuedAddMobs);

                        foreach (LivingEntity livingEntity in mobsToSave)
                        {
                            if (!(livingEntity is CricketDrone) && ((livingEntity.Health <= 0) || livingEntity.IsDead))
                            {
                                continue;
                            }

                            xmlWriter.WriteStartElement("livingEntity");
                            xmlWriter.WriteStartAttribute("LivingEntityType");
                            xmlWriter.WriteString("" + (int) livingEntity.LivingEntityType);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Health");
                            xmlWriter.WriteString(Convert.ToString(livingEntity.Health, CultureInfo.InvariantCulture));
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Flipped");
                            xmlWriter.WriteString("" + livingEntity.IsFlipped);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Important");
                            xmlWriter.WriteString("" + livingEntity._important);
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("X");
                            xmlWriter.WriteString(Convert.ToString(livingEntity.X, CultureInfo.InvariantCulture));
                            xmlWriter.WriteEndAttribute();
                            xmlWriter.WriteStartAttribute("Y");
                            xmlWriter.WriteString(Convert.ToString(livingEntity.Y, CultureInfo.InvariantCulture));
                            xmlWriter.WriteEndAttribute();

                            // A live player owner supplies its UUID; otherwise the stored
                            // OwnerUUID is written.
                            PlayerEntity owner = livingEntity.Owner as PlayerEntity;
                            xmlWriter.WriteStartAttribute("OwnerUUID");
                            if (owner != null)
                            {
                                xmlWriter.WriteString(owner.PlayerUUID.ToString());
                            }
                            else
                            {
                                xmlWriter.WriteString(livingEntity.OwnerUUID.ToString());
                            }
                            xmlWriter.WriteEndAttribute();

                            livingEntity.WriteXMLAttributes(xmlWriter);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                }

                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Creates each mob by type and reads its own attributes, then sets position, health and
        /// owner from the common attributes, so those values override anything ReadXMLAttributes
        /// set. Important is applied only when present, and an OwnerUUID that fails to parse is
        /// logged and left empty. Unknown types are logged and skipped.
        /// </summary>
        public void NewDeSerializeLivingEntities(Map map, byte[] livingEntitiesXMLDataByteArray)
        {
            XElement root = XDocument.Parse(Encoding.UTF8.GetString(livingEntitiesXMLDataByteArray).Substring(1)).Element("xml");

            foreach (XElement entityElement in root.Elements("livingEntity"))
            {
                int livingEntityType = int.Parse(entityElement.Attribute("LivingEntityType").Value, CultureInfo.InvariantCulture);
                float health = float.Parse(entityElement.Attribute("Health").Value, CultureInfo.InvariantCulture);
                bool flipped = bool.Parse(entityElement.Attribute("Flipped").Value);
                float x = Convert.ToSingle(entityElement.Attribute("X").Value, CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(entityElement.Attribute("Y").Value, CultureInfo.InvariantCulture);

                bool hasImportant = false;
                bool important = false;
                if (entityElement.Attribute("Important") != null)
                {
                    hasImportant = true;
                    important = bool.Parse(entityElement.Attribute("Important").Value);
                }

                Guid ownerUUID = Guid.Empty;
                try
                {
                    XAttribute ownerAttribute = entityElement.Attribute("OwnerUUID");
                    if (ownerAttribute != null)
                    {
                        ownerUUID = Guid.Parse(ownerAttribute.Value);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine(e.ToString());
                }

                LivingEntity livingEntity = LivingEntity.CreateNew((LivingEntityType) livingEntityType);
                if (livingEntity == null)
                {
                    Logger.WriteLine("Failed to load entity: " + livingEntityType);
                    continue;
                }

                livingEntity.IsFlipped = flipped;
                livingEntity.ReadXMLAttributes(entityElement);
                livingEntity.X = x;
                livingEntity.Y = y;
                livingEntity.Health = health;
                livingEntity.OwnerUUID = ownerUUID;
                if (hasImportant)
                {
                    livingEntity._important = important;
                }
                map.AddMobToWorld(livingEntity, true, false);
            }
        }

        /// <summary>
        /// Joins the Serialize output of every static entity with '#' separators, and
        /// DeSerializeBackgroundObjects splits on that character. The foreach casts each
        /// StaticEntities entry to BackgroundObject, so the list must hold only those.
        /// </summary>
        public string SerializeBackgroundObjects()
        {
            StringBuilder mainSB = new StringBuilder();

            lock (this.LockObject)
            {
                int bgObjectsLeft = this.StaticEntities.Count;
                int index = 0;
                foreach (BackgroundObject bg in this.StaticEntities)
                {
                    mainSB.Append(bg.Serialize());
                    if (index < bgObjectsLeft - 1)
                    {
                        mainSB.Append("#");
                    }
                    index++;
                }
            }

            return mainSB.ToString();
        }

        public string SerializeGroundScatter()
        {
            StringBuilder mainSB = new StringBuilder();

            lock (this.LockObject)
            {
                int bgObjects = this.GroundScatter.Count;
                int index = 0;
                foreach (BackgroundObject bg in this.GroundScatter)
                {
                    mainSB.Append(bg.Serialize());
                    if (index < bgObjects - 1)
                    {
                        mainSB.Append("#");
                    }
                    index++;
                }
            }

            return mainSB.ToString();
        }

        public string SerializeDecals()
        {
            StringBuilder mainSB = new StringBuilder();

            lock (this.LockObject)
            {
                int decalsLeft = this.DecalTiles.Count;
                int index = 0;
                foreach (DecalTile decal in this.DecalTiles)
                {
                    mainSB.Append(decal.Serialize());
                    if (index < decalsLeft - 1)
                    {
                        mainSB.Append("#");
                    }
                    index++;
                }
            }

            return mainSB.ToString();
        }

        /// <summary>
        /// Splits on '#' and skips empty pieces, which also covers an empty input string. Pieces
        /// that DeSerialize turns into null are dropped.
        /// </summary>
        public void DeSerializeBackgroundObjects(Map map, string data)
        {
            string[] bgObjects = data.Split('#');
            foreach (string obj in bgObjects)
            {
                if (obj == "")
                {
                    continue;
                }
                BackgroundObject bgObject = BackgroundObject.DeSerialize(map, obj);
                if (bgObject != null)
                {
                    this.AddStaticEntity(bgObject);
                }
            }
        }

        /// <summary>
        /// Same format as SerializeDecals: non-empty pieces are decoded, and any that decode to
        /// null are dropped while the rest are appended under the lock.
        /// </summary>
        public void DeSerializeDecals(Map map, string data)
        {
            string[] decals = data.Split('#');
            foreach (string decalData in decals)
            {
                if (decalData == "")
                {
                    continue;
                }
                DecalTile decal = DecalTile.DeSerialize(map, decalData);
                lock (this.LockObject)
                {
                    if (decal != null)
                    {
                        this.DecalTiles.Add(decal);
                    }
                }
            }
        }

        /// <summary>
        /// Same format as SerializeGroundScatter; each non-empty piece goes through
        /// AddGroundScatter.
        /// </summary>
        public void DeSerializeGroundScatter(Map map, string data)
        {
            string[] bgObjects = data.Split('#');
            foreach (string obj in bgObjects)
            {
                if (obj == "")
                {
                    continue;
                }
                BackgroundObject bgObject = BackgroundObject.DeSerialize(map, obj);
                this.AddGroundScatter(bgObject);
            }
        }

        /// <summary>
        /// Loads this chunk's top-level items from SQLite, meaning rows with this ChunkId and
        /// ContainerId -1, with the chunk ID passed as a query parameter. Each item is registered
        /// and added before a container's contents are fetched over the same connection.
        /// </summary>
        public void DeSerializeInventoryItemsDB(SqliteConnection cn)
        {
            SqliteCommand cmd = cn.CreateCommand();
            cmd.CommandText = "SELECT * FROM inventoryItems WHERE ChunkId=@chunkId AND ContainerId=-1;";
            cmd.Parameters.AddWithValue("@chunkId", this.ChunkId);
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    InventoryItem invItem = InventoryItemHandler.DeSerializeInventoryItemDB(reader);
                    if (invItem == null)
                    {
                        Logger.WriteLine("##NULL INVENTORY ITEM RETRIEVED##");
                        continue;
                    }
                    InventoryItem.AddInventoryItemToDictionaryRecursively(invItem);
                    this.AddItem(invItem);
                    if (invItem is ContainerItem)
                    {
                        ContainerItem containerItem = invItem as ContainerItem;
                        SaveHandler.RetrieveContainerContents(cn, containerItem);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the shaft rectangle of every grav lift in this chunk. A shaft is 2 tiles wide,
        /// or 3 for the wide lift, starts at the prefab's position, and extends down for as long as
        /// both tile columns StartTileX and StartTileX+1 are air.
        /// </summary>
        public void UpdateGravLiftRects()
        {
            this._gravLiftRects.Clear();
            foreach (StaticPrefab staticPrefab in this.StaticPrefabs)
            {
                if (staticPrefab is SP_GravLift || staticPrefab is SP_GravLiftWide)
                {
                    int width = EnumUtils.TILE_SIZE*2;
                    if (staticPrefab is SP_GravLiftWide)
                    {
                        width = EnumUtils.TILE_SIZE*3;
                    }
                    Rectangle gravLiftRect = new Rectangle((int) staticPrefab.X, (int) staticPrefab.Y, width, 0);

                    // For example, StartTileY 10 with rows 11 to 14 air and row 15 solid stops at
                    // y 15, steps back to 14 and gives a height of 4 tiles. If the air runs to the
                    // bottom of the map, y ends at the row count.
                    int y = staticPrefab.StartTileY + 1;
                    for (; y < this._map.GetNumRows(); y++)
                    {
                        if (this._map.GetTileUnsafe(staticPrefab.StartTileX, y).IsAir())
                        {
                            if (this._map.GetTileUnsafe(staticPrefab.StartTileX + 1, y).IsAir())
                            {
                                continue;
                            }
                        }
                        y--;
                        break;
                    }
                    int height = y - staticPrefab.StartTileY;

                    gravLiftRect.Height = height*EnumUtils.TILE_SIZE;
                    this._gravLiftRects.Add(gravLiftRect);
                }
            }
        }

        /// <summary>
        /// True when any shaft rectangle contains the point, as judged by GeomUtils.IsWithinBounds.
        /// </summary>
        public bool IsGravLiftAtPoint(Vector2 pointToCheck)
        {
            foreach (Rectangle gravLiftRect in this._gravLiftRects)
            {
                if (GeomUtils.IsWithinBounds(pointToCheck.X, pointToCheck.Y, gravLiftRect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The index assigned by the latest UpdateInventoryItems.
        /// </summary>
        public SortedDictionary<int, InventoryItemCollection> ItemColliders
        {
            get { return this._itemColliders; }
        }

        public int X
        {
            get { return this._x; }
            set { this._x = value; }
        }

        public int Y
        {
            get { return this._y; }
            set { this._y = value; }
        }

        public int ChunkId
        {
            get { return this._chunkId; }
            set { this._chunkId = value; }
        }

        public int MapId
        {
            get { return this._mapId; }
            set { this._mapId = value; }
        }

        public bool IsActive
        {
            get { return this._active; }
            set { this._active = value; }
        }

        /// <summary>
        /// Countdown read by Update; a positive value keeps the chunk active for that many
        /// milliseconds of Update calls.
        /// </summary>
        public int DeactivateDelay
        {
            get { return this._deactivateDelay; }
            set { this._deactivateDelay = value; }
        }

        public List<Entity> StaticEntities
        {
            get { return this._staticEntities; }
            set { this._staticEntities = value; }
        }

        public List<TreeLineFlora> TreeLineFloras
        {
            get { return this._treeLineFloras; }
            set { this._treeLineFloras = value; }
        }

        public List<BackgroundObject> GroundScatter
        {
            get { return this._groundScatterObjects; }
            set { this._groundScatterObjects = value; }
        }

        public List<NewTree> NewTrees
        {
            get { return this._newTrees; }
            set { this._newTrees = value; }
        }

        public List<LivingEntity> Mobs
        {
            get { return this._mobs; }
            set { this._mobs = value; }
        }

        public InventoryItemCollection InventoryItems
        {
            get { return this._inventoryItems; }
            set { this._inventoryItems = value; }
        }

        public InventoryItemCollection Elevators
        {
            get { return this._elevators; }
            set { this._elevators = value; }
        }

        public List<DynamicEntity> DynamicEntities
        {
            get { return this._dynamicEntities; }
            set { this._dynamicEntities = value; }
        }

        public List<StaticPrefab> StaticPrefabs
        {
            get { return this._staticPrefabs; }
            set { this._staticPrefabs = value; }
        }

        public List<DecalTile> DecalTiles
        {
            get { return this._decalTiles; }
            set { this._decalTiles = value; }
        }

        public List<Bush> Bushes
        {
            get { return this._bushes; }
            set { this._bushes = value; }
        }

        public List<InventoryItem> NearbyItems
        {
            get { return this._nearbyItems; }
            set { this._nearbyItems = value; }
        }

        public List<NewTree> NearbyNewTrees
        {
            get { return this._nearbyNewTrees; }
            set { this._nearbyNewTrees = value; }
        }

        public List<LivingEntity> NearbyMobs
        {
            get { return this._nearbyMobs; }
            set { this._nearbyMobs = value; }
        }

        public List<DynamicEntity> NearbyDynamicEntities
        {
            get { return this._nearbyDynamicEntities; }
            set { this._nearbyDynamicEntities = value; }
        }

        public List<Chunk> NearbyChunks
        {
            get { return this._nearbyChunks; }
            set { this._nearbyChunks = value; }
        }

        public List<StaticPrefab> NearbyStaticPrefabs
        {
            get { return this._nearbyStaticPrefabs; }
            set { this._nearbyStaticPrefabs = value; }
        }

        public List<SpriterPlant> NearbySpriterPlants
        {
            get { return this._nearbySpriterPlants; }
            set { this._nearbySpriterPlants = value; }
        }

        public List<Bush> NearbyBushes
        {
            get { return this._nearbyBushes; }
            set { this._nearbyBushes = value; }
        }

        public List<HologramDecoy> NearbyDecoys
        {
            get { return this._nearbyDecoys; }
            set { this._nearbyDecoys = value; }
        }

        /// <summary>
        /// Static, so setting it restarts the shared physics warm-up for every chunk.
        /// </summary>
        public static int PhysicsTicksRemaining
        {
            get { return _physicsTicksRemaining; }
            set { _physicsTicksRemaining = value; }
        }
    }
}
