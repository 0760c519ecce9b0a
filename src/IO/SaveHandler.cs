/*
 * Persists universes, worlds and players to SQLite, and writes or pastes build schematics from the
 * player's selection. A world save writes the map row, then each chunk's tiles, object data and
 * item rows, all in one transaction. A 64-bit FNV-1a hash per chunk is kept in _savedChunkHashes
 * for the map named by _hashesMapId, and it lets later saves skip chunks whose data hashes the
 * same. Loading reads the map row, decodes every chunk's tiles and computes highest blocks, and
 * only then restores objects and items. _saveLock keeps saves and loads apart, and _idLock guards
 * the ID counters, whose next entity ID round-trips through the map row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Flora;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.States;
using SignsOfLife.Utils;

namespace SignsOfLife.IO
{
    /// <summary>
    /// The save files. Each universe is one SQLite database (Saves/&lt;universe&gt;.s3db) with
    /// a row per world in maps, a row per chunk in chunks (tiles and the XML of its objects) and a
    /// row per world item in inventoryItems. Players and their minimaps live in Saves/Players.s3db.
    /// Only chunks whose data changed since the last save are written again.
    /// </summary>
    static class SaveHandler
    {
        /// <summary>
        /// InsertNewWorld and RetrieveWorld set this. TryForceSave falls back to it when the map
        /// has no universe name, and SavePlayerEntity writes it into every player row.
        /// </summary>
        public static string UniverseName;

        /// <summary>
        /// InsertNewWorld and RetrieveWorld hold this for their whole run. TryForceSave takes it
        /// without waiting, so a save requested during another save or load returns false.
        /// </summary>
        private static readonly object _saveLock = new object();
        private static readonly object _idLock = new object();
        /// <summary>
        /// SaveMapRow stores this value and RetrieveWorld restores it, so IDs handed out after a
        /// reload continue from the saved counter.
        /// </summary>
        private static int _nextEntityID = 1;
        // Saved items get IDs far above the ones InventoryItem hands out at construction.
        private static uint _nextItemID = 0x40000000;
        /// <summary>
        /// Maps ChunkId to the hash of the chunk data last written. The entries are valid only for
        /// the map whose ID is in _hashesMapId, and they are cleared when that map changes or a
        /// save fails.
        /// </summary>
        private static Dictionary<int, ulong> _savedChunkHashes = new Dictionary<int, ulong>();
        /// <summary>
        /// -1 means no map yet. TryForceSave compares this with the current map before it trusts
        /// the cached hashes.
        /// </summary>
        private static int _hashesMapId = -1;

        // inventoryItems gets its CustomName column from SQLiteHandler's step to DB version 1.
        private const string CREATE_UNIVERSE_TABLES =
            "CREATE TABLE IF NOT EXISTS maps(MapId INTEGER PRIMARY KEY AUTOINCREMENT, MapName TEXT NOT NULL UNIQUE, UniverseName TEXT, MapGUID TEXT, " +
            "MapGenType INTEGER, MapSize INTEGER, Hostility INTEGER, Seed INTEGER, NumChunksWidth INTEGER, NumChunksHeight INTEGER, TimeMS INTEGER, " +
            "SpawnX REAL, SpawnY REAL, GroundLevelTileY INTEGER, BooleanFlags TEXT, CelestialObjectsRotCSV TEXT, PlayerToRespawnerGuidString TEXT, " +
            "WorldEventState BLOB, WorldGenDetails BLOB, NumXenoidNatives INTEGER, NextEntityID INTEGER);" +
            "CREATE TABLE IF NOT EXISTS chunks(ChunkId INTEGER PRIMARY KEY AUTOINCREMENT, MapId INTEGER NOT NULL, X INTEGER, Y INTEGER, TileData BLOB, " +
            "Flora BLOB, Trees BLOB, Bushes BLOB, StaticPrefabs BLOB, LivingEntities BLOB, BackgroundObjects TEXT, GroundScatter TEXT, Decals TEXT);" +
            "CREATE INDEX IF NOT EXISTS chunksByMap ON chunks(MapId);" +
            "CREATE TABLE IF NOT EXISTS inventoryItems(Id INTEGER PRIMARY KEY AUTOINCREMENT, MapId INTEGER, ChunkId INTEGER, ContainerId, " +
            "NewInventoryItemType INTEGER, ThirdType INTEGER, ItemData TEXT);" +
            "CREATE INDEX IF NOT EXISTS itemsByChunk ON inventoryItems(ChunkId, ContainerId);" +
            "CREATE INDEX IF NOT EXISTS itemsByContainer ON inventoryItems(ContainerId);";

        /// <summary>
        /// This goes into a separate database shared by all universes. Players are keyed by
        /// PlayerId and minimaps by the world's MapGUID, so there is one minimap row per world
        /// whichever character saved it.
        /// </summary>
        private const string CREATE_PLAYER_TABLES =
            "CREATE TABLE IF NOT EXISTS players(PlayerId INTEGER PRIMARY KEY, PlayerUUID TEXT, Name TEXT, UniverseName TEXT, MapName TEXT, " +
            "PlayerData BLOB, ExtraData TEXT);" +
            "CREATE TABLE IF NOT EXISTS maps(MapGUID TEXT PRIMARY KEY, MinimapData BLOB);";

        #region Databases
        /// <summary>
        /// Creates the save directory and the tables if they are missing, then runs SQLiteHandler's
        /// upgrade steps for a universe database. The upgrade must run before SaveChunk inserts
        /// into the CustomName column. The caller owns and disposes the open connection.
        /// </summary>
        public static SqliteConnection OpenUniverse(string universeName)
        {
            Directory.CreateDirectory(IOHandler._saveDirectoryPath);
            SqliteConnection cn = new SqliteConnection(ConnectionString(IOHandler.GetUniverseDBPath(SafeFileName(universeName))));
            cn.Open();
            Execute(cn, null, CREATE_UNIVERSE_TABLES);
            SQLiteHandler.UpdateDB(cn, DBType.UNIVERSE);
            return cn;
        }

        /// <summary>
        /// Works like OpenUniverse but for the players database, and it runs no upgrade step.
        /// </summary>
        public static SqliteConnection OpenPlayers()
        {
            Directory.CreateDirectory(IOHandler._saveDirectoryPath);
            SqliteConnection cn = new SqliteConnection(ConnectionString(IOHandler.GetPlayersDBPath()));
            cn.Open();
            Execute(cn, null, CREATE_PLAYER_TABLES);
            return cn;
        }

        /// <summary>
        /// Builds the string through the provider's builder, so characters in the path are escaped
        /// the way the builder does it rather than concatenated.
        /// </summary>
        public static string ConnectionString(string path)
        {
            return new SqliteConnectionStringBuilder { DataSource = path }.ToString();
        }

        /// <summary>
        /// Turns a user-given name into a file name. A null or empty name becomes "sandbox", and
        /// each character the OS forbids in file names becomes '_', so "my/world" becomes
        /// "my_world". Universe, schematic and image paths all go through this.
        /// </summary>
        private static string SafeFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "sandbox";
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        /// <summary>
        /// Runs a statement that returns no rows and gives back the number of rows it affected. The
        /// command is disposed even if execution throws.
        /// </summary>
        private static int Execute(SqliteConnection cn, SqliteTransaction transaction, string sql, params SQLiteParameter[] parameters)
        {
            using (SqliteCommand cmd = CreateCommand(cn, transaction, sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Binds each parameter by name, and a null value is bound as SQL NULL through
        /// DBNull.Value. The caller must dispose the returned command.
        /// </summary>
        private static SqliteCommand CreateCommand(SqliteConnection cn, SqliteTransaction transaction, string sql, params SQLiteParameter[] parameters)
        {
            SqliteCommand cmd = cn.CreateCommand();
            cmd.Transaction = transaction;
            cmd.CommandText = sql;
            foreach (SQLiteParameter parameter in parameters)
            {
                cmd.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// Returns the rowid of the latest insert on this connection, so it must run right after
        /// the INSERT whose key it reads. SQLite returns it as a 64-bit integer, which is why it is
        /// cast to long.
        /// </summary>
        private static long LastInsertRowId(SqliteConnection cn, SqliteTransaction transaction)
        {
            using (SqliteCommand cmd = CreateCommand(cn, transaction, "SELECT last_insert_rowid();"))
            {
                return (long)cmd.ExecuteScalar();
            }
        }
        #endregion

        #region IDs
        /// <summary>
        /// Hands out entity IDs in sequence under _idLock, so two callers never receive the same
        /// value from the counter.
        /// </summary>
        private static int NextEntityID()
        {
            lock (_idLock)
            {
                return _nextEntityID++;
            }
        }

        /// <summary>
        /// Numbers the item and then, depth first, everything inside it when it is a container with
        /// a UI. A null item is ignored. The contents are copied with ToList before the loop, so
        /// the recursion walks a snapshot rather than the live list.
        /// </summary>
        public static void ApplyItemIDRecursively(InventoryItem item)
        {
            if (item == null)
            {
                return;
            }
            lock (_idLock)
            {
                item.ItemID = _nextItemID++;
            }
            ContainerItem containerItem = item as ContainerItem;
            if (containerItem != null && containerItem.GetContainerUI() != null)
            {
                foreach (InventoryItem content in containerItem.GetContainerUI().Contents.ToList())
                {
                    ApplyItemIDRecursively(content);
                }
            }
        }

        /// <summary>
        /// The Apply*ID methods below all draw from the one entity counter, so a creature, a bush
        /// part and a plant get distinct IDs within a session.
        /// </summary>
        public static void ApplyLivingEntityID(LivingEntity livingEntity)
        {
            livingEntity.LivingEntityID = NextEntityID();
        }

        public static void ApplyBushID(Bush bush)
        {
            bush.ID = NextEntityID();
        }

        public static void ApplyBushTrunkID(BushTrunk bushTrunk)
        {
            bushTrunk.ID = NextEntityID();
        }

        public static void ApplyBushLeafClusterID(BushLeafCluster bushLeafCluster)
        {
            bushLeafCluster.ID = NextEntityID();
        }

        public static void ApplySpriterPlantID(SpriterPlant spriterPlant)
        {
            spriterPlant.ID = NextEntityID();
        }
        #endregion

        #region Worlds
        /// <summary>
        /// Stores a freshly generated world, replacing any world of the same name in the universe,
        /// and gives the map and its chunks their database IDs.
        /// </summary>
        public static void InsertNewWorld(string universeName, string worldName, Map map)
        {
            // The whole creation runs under the save lock and inside one transaction. If anything
            // throws before Commit, disposing the transaction rolls back, and any older world of
            // that name stays in place.
            lock (_saveLock)
            {
                UniverseName = universeName;
                map.Name = worldName;
                map.UniverseName = universeName;
                // A map without a Guid gets one here, because the players database keys minimaps
                // by it.
                if (map.MapGuid == Guid.Empty)
                {
                    map.MapGuid = Guid.NewGuid();
                }

                using (SqliteConnection cn = OpenUniverse(universeName))
                using (SqliteTransaction transaction = cn.BeginTransaction())
                {
                    object oldMapId;
                    using (SqliteCommand cmd = CreateCommand(cn, transaction, "SELECT MapId FROM maps WHERE MapName=@mapName;", new SQLiteParameter("@mapName", worldName)))
                    {
                        oldMapId = cmd.ExecuteScalar();
                    }
                    // Replacing a world deletes its items, then its chunks, then its map row, all
                    // in the same transaction as the insert below.
                    if (oldMapId != null)
                    {
                        Execute(cn, transaction, "DELETE FROM inventoryItems WHERE MapId=@mapId;", new SQLiteParameter("@mapId", oldMapId));
                        Execute(cn, transaction, "DELETE FROM chunks WHERE MapId=@mapId;", new SQLiteParameter("@mapId", oldMapId));
                        Execute(cn, transaction, "DELETE FROM maps WHERE MapId=@mapId;", new SQLiteParameter("@mapId", oldMapId));
                    }

                    // Only the fixed generation values go in with this INSERT. Time, spawn, flags
                    // and the entity counter are filled in later by SaveMapRow.
                    byte[] worldGenDetails = map.WorldGenDetails != null ? map.WorldGenDetails.SerializeToByteArray() : null;
                    Execute(cn, transaction,
                        "INSERT INTO maps(MapName, UniverseName, MapGUID, MapGenType, MapSize, Hostility, Seed, NumChunksWidth, NumChunksHeight, WorldGenDetails) " +
                        "VALUES(@mapName, @universeName, @mapGuid, @mapGenType, @mapSize, @hostility, @seed, @width, @height, @worldGenDetails);",
                        new SQLiteParameter("@mapName", worldName), new SQLiteParameter("@universeName", universeName),
                        new SQLiteParameter("@mapGuid", map.MapGuid.ToString()),
                        new SQLiteParameter("@mapGenType", (int)map.MapGenType),
                        new SQLiteParameter("@mapSize", (int)GetMapSize(map)), new SQLiteParameter("@hostility", map.Hostility),
                        new SQLiteParameter("@seed", map.Seed),
                        new SQLiteParameter("@width", map.NumChunksWidth), new SQLiteParameter("@height", map.NumChunksHeight),
                        new SQLiteParameter("@worldGenDetails", worldGenDetails));
                    // The new rowid becomes MapId. The hash cache is reset to this map, so
                    // SaveChunk writes every chunk in full below.
                    map.MapId = (int)LastInsertRowId(cn, transaction);
                    _savedChunkHashes.Clear();
                    _hashesMapId = map.MapId;

                    int numChunks = map._chunks.Length;
                    int done = 0;
                    foreach (Chunk chunk in map._chunks)
                    {
                        // Each chunk is first inserted as an empty row to obtain its ChunkId,
                        // which SaveChunk's UPDATE and the item rows both need.
                        chunk.MapId = map.MapId;
                        Execute(cn, transaction, "INSERT INTO chunks(MapId, X, Y) VALUES(@mapId, @x, @y);",
                            new SQLiteParameter("@mapId", map.MapId), new SQLiteParameter("@x", chunk.X), new SQLiteParameter("@y", chunk.Y));
                        chunk.ChunkId = (int)LastInsertRowId(cn, transaction);
                        SaveChunk(cn, transaction, map, chunk);
                        done++;
                        // Progress is reported every 64 chunks. With 1,000 chunks the text shows
                        // 6%, 12% and so on up to 96%, and this loop reports no 100% for that
                        // count.
                        if (done % 64 == 0)
                        {
                            MapLoadingState.SetLoadingTextLinePercent("savingmap", done * 100 / numChunks);
                        }
                    }
                    // The map row is updated only after every chunk has been written, and then the
                    // transaction commits.
                    SaveMapRow(cn, transaction, map, CreateSaveState(map));
                    transaction.Commit();
                }
            }
        }

        private static MapSize GetMapSize(Map map)
        {
            // The size comes from width alone, checked from the highest threshold down, so a width
            // equal to Map.LARGE_CHUNKS_WIDTH already counts as large.
            if (map.NumChunksWidth >= Map.LARGE_CHUNKS_WIDTH)
            {
                return MapSize.LARGE;
            }
            if (map.NumChunksWidth >= Map.MEDIUM_CHUNKS_WIDTH)
            {
                return MapSize.MEDIUM;
            }
            return MapSize.SMALL;
        }

        /// <summary>
        /// The map-level values of a save, taken at once so the row is consistent.
        /// </summary>
        private static SaveState CreateSaveState(Map map)
        {
            // Every chunk of the map is listed, so each save considers all of them and leaves the
            // skipping to SaveChunk's hash check. Only the local player is queued for saving.
            SaveState saveState = new SaveState();
            saveState.MapName = map.Name;
            saveState.UniverseName = map.UniverseName;
            saveState.TimeMS = map.TimeMS;
            saveState.MapGUID = map.MapGuid;
            saveState.BooleanFlags = map.SerializeBooleanFlags();
            saveState.CelestialObjectsRotCSV = map.CelestialObjectsRotCSV ?? "";
            saveState.PlayerToRespawnerGuidString = map.PlayerToRespawnerGuidString;
            saveState.WorldEventState = map.GetWorldEventState();
            saveState.NumXenoidNatives = map.NumXenoidNatives;
            saveState.SurfaceTileY = map._groundLevelTileY;
            saveState.ChunksToUpdateContents = new List<Chunk>(map._chunks.Cast<Chunk>());
            saveState.UpdatePlayers = new List<PlayerEntity>();
            if (SpaceGame._playerEntity != null)
            {
                saveState.UpdatePlayers.Add(SpaceGame._playerEntity);
            }
            return saveState;
        }

        private static void SaveMapRow(SqliteConnection cn, SqliteTransaction transaction, Map map, SaveState saveState)
        {
            int nextEntityID;
            // The counter is read under _idLock, like every other access to it. It is stored so
            // RetrieveWorld can resume numbering from this value.
            lock (_idLock)
            {
                nextEntityID = _nextEntityID;
            }
            Execute(cn, transaction,
                "UPDATE maps SET TimeMS=@timeMS, SpawnX=@spawnX, SpawnY=@spawnY, GroundLevelTileY=@groundLevel, BooleanFlags=@flags, " +
                "CelestialObjectsRotCSV=@celestial, PlayerToRespawnerGuidString=@respawners, WorldEventState=@worldEvents, " +
                "NumXenoidNatives=@natives, NextEntityID=@nextEntityID, Hostility=@hostility WHERE MapId=@mapId;",
                new SQLiteParameter("@timeMS", saveState.TimeMS), new SQLiteParameter("@spawnX", map._spawnPoint.X),
                new SQLiteParameter("@spawnY", map._spawnPoint.Y), new SQLiteParameter("@groundLevel", saveState.SurfaceTileY),
                new SQLiteParameter("@flags", saveState.BooleanFlags),
                new SQLiteParameter("@celestial", saveState.CelestialObjectsRotCSV),
                new SQLiteParameter("@respawners", saveState.PlayerToRespawnerGuidString),
                new SQLiteParameter("@worldEvents", saveState.WorldEventState), new SQLiteParameter("@natives", saveState.NumXenoidNatives),
                new SQLiteParameter("@nextEntityID", nextEntityID), new SQLiteParameter("@hostility", map.Hostility),
                new SQLiteParameter("@mapId", map.MapId));
        }

        /// <summary>
        /// Writes the chunk's row and items when anything in them differs from what was saved last.
        /// </summary>
        private static void SaveChunk(SqliteConnection cn, SqliteTransaction transaction, Map map, Chunk chunk)
        {
            // Everything is serialized up front because the hash covers exactly the bytes and
            // strings that would be written.
            byte[] tiles = chunk.GetCompressedTileData();
            byte[] flora = chunk.SerializeFlora();
            byte[] trees = chunk.NewSerializeTrees();
            byte[] bushes = chunk.NewSerializeBushes();
            byte[] staticPrefabs = chunk.NewSerializeStaticPrefabs();
            byte[] livingEntities = chunk.NewSerializeLivingEntities();
            string backgroundObjects = chunk.SerializeBackgroundObjects();
            string groundScatter = chunk.SerializeGroundScatter();
            string decals = chunk.SerializeDecals();

            List<object[]> itemRows = new List<object[]>();
            // Items are gathered under the chunk's lock. Dead items are left out, so they drop
            // from the saved rows the next time the chunk is written.
            lock (chunk.LockObject)
            {
                foreach (InventoryItem item in chunk.InventoryItems)
                {
                    if (!item.IsDead)
                    {
                        AddItemRows(itemRows, item, -1);
                    }
                }
            }

            // FNV-1a over all the serialized parts, starting from the 64-bit offset basis. The
            // byte overload skips a null array entirely but ends each present array, even an empty
            // one, with an extra 0xFF step, so a null blob and an empty blob hash differently.
            ulong hash = Hash(14695981039346656037UL, tiles, flora, trees, bushes, staticPrefabs, livingEntities);
            hash = Hash(hash, backgroundObjects, groundScatter, decals);
            foreach (object[] row in itemRows)
            {
                // Only each item's XML and custom name enter the hash; the container ID and type
                // columns do not.
                hash = Hash(hash, (string)row[4], (string)row[5]);
            }

            ulong savedHash;
            // Nothing is written when the hash matches the one stored after the chunk's last
            // write. A chunk with no cached hash, as after a load or a failed save, is always
            // written.
            if (_savedChunkHashes.TryGetValue(chunk.ChunkId, out savedHash) && savedHash == hash)
            {
                return;
            }

            Execute(cn, transaction,
                "UPDATE chunks SET TileData=@tiles, Flora=@flora, Trees=@trees, Bushes=@bushes, StaticPrefabs=@prefabs, LivingEntities=@mobs, " +
                "BackgroundObjects=@bg, GroundScatter=@scatter, Decals=@decals WHERE ChunkId=@chunkId;",
                new SQLiteParameter("@tiles", tiles), new SQLiteParameter("@flora", flora), new SQLiteParameter("@trees", trees),
                new SQLiteParameter("@bushes", bushes), new SQLiteParameter("@prefabs", staticPrefabs),
                new SQLiteParameter("@mobs", livingEntities),
                new SQLiteParameter("@bg", backgroundObjects), new SQLiteParameter("@scatter", groundScatter),
                new SQLiteParameter("@decals", decals), new SQLiteParameter("@chunkId", chunk.ChunkId));

            // Items are replaced wholesale: all rows of the chunk are deleted and then re-inserted
            // in AddItemRows order, parents before their contents. That insertion order is the Id
            // order RetrieveContainerContents reads back.
            Execute(cn, transaction, "DELETE FROM inventoryItems WHERE ChunkId=@chunkId;", new SQLiteParameter("@chunkId", chunk.ChunkId));
            foreach (object[] row in itemRows)
            {
                Execute(cn, transaction,
                    "INSERT INTO inventoryItems(MapId, ChunkId, ContainerId, NewInventoryItemType, ThirdType, ItemData, CustomName) " +
                    "VALUES(@mapId, @chunkId, @containerId, @type, @thirdType, @itemData, @customName);",
                    new SQLiteParameter("@mapId", map.MapId), new SQLiteParameter("@chunkId", chunk.ChunkId),
                    new SQLiteParameter("@containerId", row[0]), new SQLiteParameter("@type", row[1]),
                    new SQLiteParameter("@thirdType", row[2]),
                    new SQLiteParameter("@itemData", row[4]), new SQLiteParameter("@customName", row[5]));
            }
            // The hash is cached before the transaction commits. TryForceSave clears the cache if
            // anything later throws, so an uncommitted write is not taken as saved.
            _savedChunkHashes[chunk.ChunkId] = hash;
        }

        /// <summary>
        /// One row per item; an item inside a container item points at it by the container's Guid,
        /// top-level items have ContainerId -1.
        /// </summary>
        private static void AddItemRows(List<object[]> rows, InventoryItem item, object containerId)
        {
            // An item without a Guid gets one now, because its contents reference their container
            // by that Guid's string.
            if (item.InventoryItemGuid == Guid.Empty)
            {
                item.InventoryItemGuid = Guid.NewGuid();
            }
            // ThirdType holds the build tool's subtype for BuildUtilityTool items and 0 for any
            // other item.
            int thirdType = 0;
            BuildUtilityTool buildUtilityTool = item as BuildUtilityTool;
            if (buildUtilityTool != null)
            {
                thirdType = (int)buildUtilityTool.BuildUtilityToolType;
            }
            // Only renamable items store a custom name; every other item stores NULL.
            string customName = item.CanRename ? item.Name : null;
            // Row layout: 0 container ID, 1 item type, 2 third type, 3 Guid, 4 item XML, 5 custom
            // name. SaveChunk reads these positions by index. The ContainerId column has no
            // declared type, so it holds both the -1 and the Guid strings.
            rows.Add(new object[] { containerId, (int)item.NewInventoryItemType, thirdType, item.InventoryItemGuid, InventoryItemHandler.GetItemXMLData(item), customName });

            ContainerItem containerItem = item as ContainerItem;
            if (containerItem != null && containerItem.GetContainerUI() != null)
            {
                // Contents are walked under the container UI's lock, and each nested item points
                // at this item's Guid, so nesting of any depth flattens into rows.
                lock (containerItem.GetContainerUI().LockObject)
                {
                    foreach (InventoryItem content in containerItem.GetContainerUI().Contents)
                    {
                        AddItemRows(rows, content, item.InventoryItemGuid.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Each byte is one FNV-1a step: XOR, then multiply by the 64-bit FNV prime. The product
        /// wraps on overflow because C# ulong arithmetic is unchecked by default.
        /// </summary>
        private static ulong Hash(ulong hash, params byte[][] arrays)
        {
            foreach (byte[] array in arrays)
            {
                if (array == null)
                {
                    continue;
                }
                foreach (byte b in array)
                {
                    hash = (hash ^ b) * 1099511628211UL;
                }
                hash = (hash ^ 0xFF) * 1099511628211UL;
            }
            return hash;
        }

        /// <summary>
        /// Each UTF-16 char is one step. Unlike the byte overload, the 0xFF separator is added even
        /// for a null string, so ("ab", null) and (null, "ab") hash differently.
        /// </summary>
        private static ulong Hash(ulong hash, params string[] strings)
        {
            foreach (string s in strings)
            {
                if (s != null)
                {
                    foreach (char c in s)
                    {
                        hash = (hash ^ c) * 1099511628211UL;
                    }
                }
                hash = (hash ^ 0xFF) * 1099511628211UL;
            }
            return hash;
        }

        /// <summary>
        /// Rebuilds a saved world: tiles first for every chunk, then the objects, which need the
        /// tiles around them. The caller initializes the returned map.
        /// </summary>
        public static Map RetrieveWorld(string universeName, string worldName)
        {
            // Loading holds the save lock, so no save can write while the map is being rebuilt.
            lock (_saveLock)
            {
                UniverseName = universeName;
                using (SqliteConnection cn = OpenUniverse(universeName))
                {
                    Map map = new Map();
                    int numChunksWidth, numChunksHeight;
                    using (SqliteCommand cmd = CreateCommand(cn, null, "SELECT * FROM maps WHERE MapName=@mapName;", new SQLiteParameter("@mapName", worldName)))
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        // A missing world name throws InvalidDataException rather than returning
                        // null.
                        if (!reader.Read())
                        {
                            throw new InvalidDataException("No world named \"" + worldName + "\" in universe \"" + universeName + "\".");
                        }
                        map.MapId = Convert.ToInt32(reader["MapId"]);
                        map.Name = worldName;
                        map.UniverseName = universeName;
                        map.MapGuid = Guid.Parse(Convert.ToString(reader["MapGUID"]));
                        map.MapGenType = (MapGenType)Convert.ToInt32(reader["MapGenType"]);
                        map.Hostility = Convert.ToInt32(reader["Hostility"]);
                        map.Seed = Convert.ToInt32(reader["Seed"]);
                        numChunksWidth = Convert.ToInt32(reader["NumChunksWidth"]);
                        numChunksHeight = Convert.ToInt32(reader["NumChunksHeight"]);
                        // A NULL TimeMS leaves time, spawn point and ground level at the new map's
                        // defaults, because all three are read together.
                        if (reader["TimeMS"] != DBNull.Value)
                        {
                            map.TimeMS = Convert.ToInt32(reader["TimeMS"]);
                            map._spawnPoint = new Vector2(Convert.ToSingle(reader["SpawnX"]), Convert.ToSingle(reader["SpawnY"]));
                            map._groundLevelTileY = Convert.ToInt32(reader["GroundLevelTileY"]);
                        }
                        // Flags are read as name|value pairs joined by commas, such as
                        // "a|True,b|False". An entry that does not split into exactly two parts is
                        // skipped, and a value bool.Parse rejects throws.
                        string flags = reader["BooleanFlags"] as string;
                        if (!string.IsNullOrEmpty(flags))
                        {
                            foreach (string flag in flags.Split(','))
                            {
                                string[] keyValue = flag.Split('|');
                                if (keyValue.Length == 2)
                                {
                                    map.SetFlagValue(keyValue[0], bool.Parse(keyValue[1]));
                                }
                            }
                        }
                        string celestial = reader["CelestialObjectsRotCSV"] as string;
                        if (celestial != null)
                        {
                            map.CelestialObjectsRotCSV = celestial;
                        }
                        map.PlayerToRespawnerGuidString = reader["PlayerToRespawnerGuidString"] as string;
                        byte[] worldEvents = reader["WorldEventState"] as byte[];
                        // An event state of one byte or less is treated as empty and not applied.
                        if (worldEvents != null && worldEvents.Length > 1)
                        {
                            map.SetWorldEventState(worldEvents);
                        }
                        if (reader["NumXenoidNatives"] != DBNull.Value)
                        {
                            map.NumXenoidNatives = Convert.ToInt32(reader["NumXenoidNatives"]);
                        }
                        byte[] worldGenDetails = reader["WorldGenDetails"] as byte[];
                        if (worldGenDetails != null)
                        {
                            map.WorldGenDetails = TerrainGeneratorShared.WorldGenDetails.Deserialize(worldGenDetails);
                        }
                        // The entity ID counter is set from this world's row, or restarted at 1
                        // when the column is NULL.
                        lock (_idLock)
                        {
                            _nextEntityID = reader["NextEntityID"] != DBNull.Value ? Convert.ToInt32(reader["NextEntityID"]) : 1;
                        }
                    }

                    // The chunk grid is built from the saved width and height before any chunk row
                    // is read. The hash cache is reset to this map and left empty, so the next
                    // save writes every chunk.
                    map.Prepare(numChunksWidth, numChunksHeight);
                    map.CalculateChunks();
                    _savedChunkHashes.Clear();
                    _hashesMapId = map.MapId;

                    List<KeyValuePair<Chunk, object[]>> chunkData = new List<KeyValuePair<Chunk, object[]>>();
                    using (SqliteCommand cmd = CreateCommand(cn, null, "SELECT * FROM chunks WHERE MapId=@mapId;", new SQLiteParameter("@mapId", map.MapId)))
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows whose coordinates fall outside the prepared grid are skipped.
                            Chunk chunk = map.GetChunk(Convert.ToInt32(reader["X"]), Convert.ToInt32(reader["Y"]));
                            if (chunk == null)
                            {
                                continue;
                            }
                            chunk.ChunkId = Convert.ToInt32(reader["ChunkId"]);
                            chunk.MapId = map.MapId;
                            // Tiles are decoded in this first pass, and the compressed bytes are
                            // also kept on the chunk. The remaining columns are copied in this
                            // order: background objects, ground scatter, decals, trees, bushes,
                            // flora, static prefabs, creatures. LoadChunkObjects reads them by
                            // these same indexes.
                            byte[] tiles = reader["TileData"] as byte[];
                            if (tiles != null)
                            {
                                chunk.DecodeCompressed(tiles, false);
                                chunk.SetLatestCompressedByteArray(tiles);
                            }
                            chunkData.Add(new KeyValuePair<Chunk, object[]>(chunk, new object[]
                            {
                                reader["BackgroundObjects"], reader["GroundScatter"], reader["Decals"], reader["Trees"],
                                reader["Bushes"], reader["Flora"], reader["StaticPrefabs"], reader["LivingEntities"]
                            }));
                        }
                    }

                    // Highest blocks are computed once the tiles of every chunk are in, and before
                    // any object is restored.
                    map.CalculateHighestBlocks();
                    map.CalculateHighestPermanentBlocks();

                    // Objects then load chunk by chunk, with progress reported every 64 chunks as
                    // in InsertNewWorld.
                    int done = 0;
                    foreach (KeyValuePair<Chunk, object[]> entry in chunkData)
                    {
                        LoadChunkObjects(cn, map, entry.Key, entry.Value);
                        done++;
                        if (done % 64 == 0)
                        {
                            MapLoadingState.SetLoadingTextLinePercent("loadingchunks", done * 100 / chunkData.Count);
                        }
                    }
                    return map;
                }
            }
        }

        /// <summary>
        /// Each part is restored only when present: text columns when non-empty, and blob columns
        /// when HasXML accepts them. Items come last, read from inventoryItems through the open
        /// connection. An exception is logged with the chunk's coordinates and stops only this
        /// chunk, which keeps whatever it had restored so far, while the rest of the world goes on
        /// loading.
        /// </summary>
        private static void LoadChunkObjects(SqliteConnection cn, Map map, Chunk chunk, object[] data)
        {
            try
            {
                string text = data[0] as string;
                if (!string.IsNullOrEmpty(text))
                {
                    chunk.DeSerializeBackgroundObjects(map, text);
                }
                text = data[1] as string;
                if (!string.IsNullOrEmpty(text))
                {
                    chunk.DeSerializeGroundScatter(map, text);
                }
                text = data[2] as string;
                if (!string.IsNullOrEmpty(text))
                {
                    chunk.DeSerializeDecals(map, text);
                }
                if (HasXML(data[3]))
                {
                    chunk.NewDeSerializeTrees((byte[])data[3]);
                }
                if (HasXML(data[4]))
                {
                    chunk.NewDeSerializeBushes(map, (byte[])data[4]);
                }
                if (HasXML(data[5]))
                {
                    chunk.DeSerializeFlora(map, (byte[])data[5]);
                }
                if (HasXML(data[6]))
                {
                    chunk.NewDeSerializeStaticPrefabs(map, (byte[])data[6]);
                }
                if (HasXML(data[7]))
                {
                    chunk.NewDeSerializeLivingEntities(map, (byte[])data[7]);
                }
                chunk.DeSerializeInventoryItemsDB(cn);
            }
            catch (Exception e)
            {
                Logger.WriteLine("Chunk " + chunk.X + "," + chunk.Y + " failed to load: " + e);
            }
        }

        /// <summary>
        /// A blob of one byte or less counts as having no data.
        /// </summary>
        private static bool HasXML(object blob)
        {
            byte[] bytes = blob as byte[];
            return bytes != null && bytes.Length > 1;
        }

        /// <summary>
        /// Loads the contents of a container item read from the inventoryItems table, and theirs.
        /// </summary>
        public static void RetrieveContainerContents(SqliteConnection cn, ContainerItem containerItem)
        {
            // A container without a UI has nowhere to put contents, so its rows are left unread.
            if (containerItem.GetContainerUI() == null)
            {
                return;
            }
            List<InventoryItem> contents = new List<InventoryItem>();
            // Rows come back in Id order, which is the order SaveChunk inserted them. All of them
            // are collected first, so this reader is closed before the recursive queries below run
            // on the same connection.
            using (SqliteCommand cmd = CreateCommand(cn, null, "SELECT * FROM inventoryItems WHERE ContainerId=@containerId ORDER BY Id;",
                new SQLiteParameter("@containerId", containerItem.InventoryItemGuid.ToString())))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    InventoryItem item = InventoryItemHandler.DeSerializeInventoryItemDB(reader);
                    if (item != null)
                    {
                        contents.Add(item);
                    }
                }
            }
            foreach (InventoryItem item in contents)
            {
                // Each item is added to the container and registered together with its own
                // contents. A nested container then loads its contents by its Guid, going as deep
                // as the saved nesting.
                containerItem.GetContainerUI().AddToContentsSafe(item);
                InventoryItem.AddInventoryItemToDictionaryRecursively(item);
                if (item is ContainerItem)
                {
                    RetrieveContainerContents(cn, (ContainerItem)item);
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose name matches ignoring case, or null when none does.
        /// </summary>
        public static MapData GetMapDataByName(string mapName, List<MapData> maps)
        {
            foreach (MapData mapData in maps)
            {
                if (string.Equals(mapData._mapName, mapName, StringComparison.OrdinalIgnoreCase))
                {
                    return mapData;
                }
            }
            return null;
        }

        /// <summary>
        /// Saves the current world and the local player at once. False when this is not the host,
        /// no saved world is loaded, or another save is still running.
        /// </summary>
        public static bool TryForceSave()
        {
            Map map = SpaceGame._map;
            // Only the host saves, and only when the map has a MapId above zero, which
            // InsertNewWorld or RetrieveWorld assigns.
            if (map == null || map.MapId <= 0 || !NetworkUtils.IsHost)
            {
                return false;
            }
            // TryEnter does not wait, so a save or load already holding the lock makes this call
            // return false at once.
            if (!Monitor.TryEnter(_saveLock))
            {
                return false;
            }
            try
            {
                // Cached hashes belong to one map. After switching worlds they are dropped, so the
                // first save writes every chunk.
                if (_hashesMapId != map.MapId)
                {
                    _savedChunkHashes.Clear();
                    _hashesMapId = map.MapId;
                }
                SaveState saveState = CreateSaveState(map);
                // The map row and all changed chunks go into one transaction. Players are saved
                // only after it commits, into the players database and outside that transaction.
                using (SqliteConnection cn = OpenUniverse(saveState.UniverseName ?? UniverseName))
                using (SqliteTransaction transaction = cn.BeginTransaction())
                {
                    SaveMapRow(cn, transaction, map, saveState);
                    foreach (Chunk chunk in saveState.ChunksToUpdateContents)
                    {
                        SaveChunk(cn, transaction, map, chunk);
                    }
                    transaction.Commit();
                }
                foreach (PlayerEntity player in saveState.UpdatePlayers)
                {
                    SavePlayerEntity(player, map);
                }
                return true;
            }
            catch (Exception e)
            {
                // The hash cache is emptied here because hashes cached during the rolled-back
                // transaction would otherwise make the next save skip chunks that were never
                // stored.
                Logger.WriteLine("Save failed: " + e);
                _savedChunkHashes.Clear();
                return false;
            }
            finally
            {
                // The lock is released in finally, so a save that throws does not block later
                // ones.
                Monitor.Exit(_saveLock);
            }
        }
        #endregion

        #region Players
        /// <summary>
        /// The player row holds the entity in its network form (looks, equipment, hands, quick
        /// slots) plus the Serializer's XML (inventory, flags); the map's minimap goes beside it.
        /// </summary>
        public static void SavePlayerEntity(PlayerEntity player, Map map)
        {
            // The last map name is updated only when a map is given. A null map saves the player
            // without touching the minimap row.
            if (map != null)
            {
                player.LastMapName = map.Name;
            }
            byte[] playerData;
            using (MemoryStream memStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    // A missing machine name is filled in with this computer's name before
                    // serializing, so it is stored with the player.
                    if (player.MachineName == null)
                    {
                        player.MachineName = Environment.MachineName;
                    }
                    // ToArray is read after the writer is disposed; a closed MemoryStream still
                    // returns its bytes.
                    player.NetworkSerializePlayer(writer);
                }
                playerData = memStream.ToArray();
            }
            string extraData = player.Serializer.WritePlayerData(player);

            using (SqliteConnection cn = OpenPlayers())
            {
                // INSERT OR REPLACE keyed by PlayerId overwrites the character's previous row. The
                // universe stored is the static UniverseName, not the map's.
                Execute(cn, null,
                    "INSERT OR REPLACE INTO players(PlayerId, PlayerUUID, Name, UniverseName, MapName, PlayerData, ExtraData) " +
                    "VALUES(@playerId, @uuid, @name, @universeName, @mapName, @playerData, @extraData);",
                    new SQLiteParameter("@playerId", player.PlayerId),
                    new SQLiteParameter("@uuid", player.PlayerUUID.ToString()), new SQLiteParameter("@name", player.Name),
                    new SQLiteParameter("@universeName", UniverseName),
                    new SQLiteParameter("@mapName", player.LastMapName), new SQLiteParameter("@playerData", playerData),
                    new SQLiteParameter("@extraData", extraData));
                if (map != null && player.Minimap != null)
                {
                    // There is one minimap row per world Guid; it is replaced on each save and
                    // stored compressed.
                    Execute(cn, null, "INSERT OR REPLACE INTO maps(MapGUID, MinimapData) VALUES(@mapGuid, @minimap);",
                        new SQLiteParameter("@mapGuid", map.MapGuid.ToString()),
                        new SQLiteParameter("@minimap", Zip.Compress(player.Minimap.SerializeToByteArray())));
                }
            }
        }

        /// <summary>
        /// The newest character whose row was saved on this world; the last created character
        /// when none was.
        /// </summary>
        public static int GetPlayerIdOnWorld(MapData mapData)
        {
            using (SqliteConnection cn = OpenPlayers())
            using (SqliteCommand cmd = CreateCommand(cn, null, "SELECT MAX(PlayerId) FROM players WHERE UniverseName=@universeName AND MapName=@mapName;",
                new SQLiteParameter("@universeName", mapData._universeName), new SQLiteParameter("@mapName", mapData._mapName)))
            {
                // MAX over no rows gives NULL, which is not a long, so the last created
                // character's ID from the settings is returned instead. SQLite integers arrive as
                // long.
                object playerId = cmd.ExecuteScalar();
                return playerId is long ? (int)(long)playerId : Settings.LastPlayerID;
            }
        }

        /// <summary>
        /// The saved player with this ID, or null when there is none.
        /// </summary>
        public static PlayerEntity RetrievePlayerEntity(int playerId)
        {
            using (SqliteConnection cn = OpenPlayers())
            using (SqliteCommand cmd = CreateCommand(cn, null, "SELECT * FROM players WHERE PlayerId=@playerId;", new SQLiteParameter("@playerId", playerId)))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return null;
                }
                PlayerEntity player;
                // The blob is read back in the same network format SavePlayerEntity wrote, and the
                // XML extra data is applied on top when present.
                using (BinaryReader binReader = new BinaryReader(new MemoryStream((byte[])reader["PlayerData"])))
                {
                    player = PlayerEntity.NetworkDeserializePlayer(binReader);
                }
                // The saved player is this machine's own, not a peer the network drives.
                player.PooBrain = false;
                // The ID comes from the query, not from the serialized data.
                player.PlayerId = playerId;
                string extraData = reader["ExtraData"] as string;
                if (!string.IsNullOrEmpty(extraData))
                {
                    player.Serializer.ReadPlayerData(player, extraData);
                }
                return player;
            }
        }
        #endregion

        #region Schematics
        /// <summary>
        /// The four schematic entry points differ only in folder. Each name passes through
        /// SafeFileName and gets the .tileprefab extension, and workshop files go under a
        /// Schematics subfolder.
        /// </summary>
        public static void SaveSchematic(string name)
        {
            WriteSchematic(Path.Combine(IOHandler.FullSchematicsPath, SafeFileName(name) + ".tileprefab"));
        }

        public static void WorkshopSaveSchematic(string name)
        {
            WriteSchematic(Path.Combine(IOHandler.FullWorkshopPath, "Schematics", SafeFileName(name) + ".tileprefab"));
        }

        public static void LoadSchematic(string name)
        {
            PasteSchematicFile(Path.Combine(IOHandler.FullSchematicsPath, SafeFileName(name) + ".tileprefab"));
        }

        public static void WorkshopLoadSchematic(string name)
        {
            PasteSchematicFile(Path.Combine(IOHandler.FullWorkshopPath, "Schematics", SafeFileName(name) + ".tileprefab"));
        }

        /// <summary>
        /// Messages go to the HUD chat log, or nowhere when there is no HUD.
        /// </summary>
        private static void Chat(string message)
        {
            if (SpaceGame._hud != null)
            {
                SpaceGame._hud.ChatLog += "\n" + message;
            }
        }

        /// <summary>
        /// The tile rectangle chosen with the selection tool, corners in any order.
        /// </summary>
        private static bool GetSelection(out Rectangle selection)
        {
            selection = Rectangle.Empty;
            SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools.SelectUtilityTool selectTool =
                SpaceGame._playerEntity != null ? SpaceGame._playerEntity.HeldItem as SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools.SelectUtilityTool : null;
            // Both corners must be set; otherwise the player is told and the method returns false.
            if (selectTool == null || !selectTool._startSelection.HasValue || !selectTool._endSelection.HasValue)
            {
                Chat("Select an area with the selection tool first.");
                return false;
            }
            IntPoint start = selectTool._startSelection.Value;
            IntPoint end = selectTool._endSelection.Value;
            int left = Math.Min(start.X, end.X);
            int top = Math.Min(start.Y, end.Y);
            // Width and height count both corners: start (5,9) and end (2,4) give left 2, top 4,
            // width 4, height 6.
            selection = new Rectangle(left, top, Math.Abs(end.X - start.X) + 1, Math.Abs(end.Y - start.Y) + 1);
            return true;
        }

        /// <summary>
        /// Where a schematic goes: the selection's top-left tile, else the tile under the mouse.
        /// </summary>
        private static IntPoint GetPasteTile()
        {
            SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools.SelectUtilityTool selectTool =
                SpaceGame._playerEntity.HeldItem as SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools.SelectUtilityTool;
            // With both corners set, the top-left of the two is used; with only a start, the start
            // itself is used. With no selection tool held, the tile under the mouse is used.
            if (selectTool != null && selectTool._startSelection.HasValue)
            {
                IntPoint start = selectTool._startSelection.Value;
                if (selectTool._endSelection.HasValue)
                {
                    IntPoint end = selectTool._endSelection.Value;
                    return new IntPoint(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y));
                }
                return start;
            }
            return Map.GetTileLocAtPoint(GameInput.GetGlobalMousePosition());
        }

        /// <summary>
        /// Writes the selection in the .tileprefab format the blueprints use, with the items,
        /// structures and creatures inside it placed relative to its top-left corner.
        /// </summary>
        private static void WriteSchematic(string path)
        {
            Rectangle selection;
            if (!GetSelection(out selection))
            {
                return;
            }
            Map map = SpaceGame._playerEntity._map;
            // Creates the target folder, so the first save into the schematics or workshop path
            // has somewhere to go.
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings { Indent = true };
            using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(path, settings))
            {
                xmlWriter.WriteStartElement("Schematic");
                xmlWriter.WriteAttributeString("TileWidth", (selection.Width - 1).ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("TileHeight", (selection.Height - 1).ToString(CultureInfo.InvariantCulture));
                // Each Row element holds one comma-joined cell per column in the form
                // "foreground@background". The foreground part is "id|rotation|flipped|covering"
                // and the background part leaves out the covering. Columns wrap as in pasting, and
                // rows outside the map read the background as the dummy tile.
                for (int y = selection.Top; y < selection.Bottom; y++)
                {
                    List<string> cells = new List<string>();
                    for (int x = selection.Left; x < selection.Right; x++)
                    {
                        int tileX = MathUtils.LoopInt(map.GetNumCols(), x);
                        Tile tile = map.GetTileSafe(tileX, y);
                        Tile background = y >= 0 && y < map.GetNumRows() ? map.GetModifiableBackgroundTileUnsafe(tileX, y) : SpaceGame.DummyTile;
                        cells.Add(TileToString(tile, true) + "@" + TileToString(background, false));
                    }
                    xmlWriter.WriteElementString("Row", string.Join(",", cells));
                }

                // Objects are picked by pixel position at 32 pixels per tile. Chunks are 2048
                // pixels square, and only chunks that overlap the selection are scanned.
                Rectangle pixelBounds = new Rectangle(selection.X * 32, selection.Y * 32, selection.Width * 32, selection.Height * 32);
                HashSet<Guid> written = new HashSet<Guid>();
                foreach (Chunk chunk in map._chunks)
                {
                    Rectangle chunkBounds = new Rectangle(chunk.X * 2048, chunk.Y * 2048, 2048, 2048);
                    if (!chunkBounds.Intersects(pixelBounds))
                    {
                        continue;
                    }
                    lock (chunk.LockObject)
                    {
                        foreach (InventoryItem item in chunk.InventoryItems)
                        {
                            // Living items inside the pixel rectangle are written with positions
                            // relative to the selection's top-left pixel.
                            if (!item.IsDead && pixelBounds.Contains((int)item.X, (int)item.Y))
                            {
                                WriteRelative(xmlWriter, item, selection);
                            }
                        }
                        foreach (SignsOfLife.Prefabs.StaticPrefabs.StaticPrefab staticPrefab in chunk.StaticPrefabs)
                        {
                            // Static prefabs are matched by their start tile and stored relative
                            // in tiles. The Guid set keeps a prefab found in several chunks from
                            // being written twice.
                            if (selection.Contains(staticPrefab.StartTileX, staticPrefab.StartTileY) && written.Add(staticPrefab.Guid))
                            {
                                xmlWriter.WriteStartElement("staticPrefab");
                                xmlWriter.WriteAttributeString("StaticPrefabTypeID", "" + (int)staticPrefab.StaticPrefabType);
                                xmlWriter.WriteAttributeString("State", staticPrefab.State ?? "");
                                xmlWriter.WriteAttributeString("StartTileX", "" + (staticPrefab.StartTileX - selection.X));
                                xmlWriter.WriteAttributeString("StartTileY", "" + (staticPrefab.StartTileY - selection.Y));
                                xmlWriter.WriteAttributeString("Flipped", staticPrefab.Flipped ? "1" : "0");
                                xmlWriter.WriteAttributeString("RotVal", staticPrefab.GetRotVal().ToString(CultureInfo.InvariantCulture));
                                staticPrefab.WriteXMLAttributes(xmlWriter);
                                staticPrefab.WriteXMLElements(xmlWriter);
                                xmlWriter.WriteEndElement();
                            }
                        }
                        foreach (LivingEntity livingEntity in chunk.Mobs)
                        {
                            // Players and dead creatures are left out. Creature positions are
                            // written as pixels from the selection's corner, which PasteCreatures
                            // adds back.
                            if (!(livingEntity is PlayerEntity) && !livingEntity.IsDead && pixelBounds.Contains((int)livingEntity.X, (int)livingEntity.Y))
                            {
                                xmlWriter.WriteStartElement("livingEntity");
                                xmlWriter.WriteAttributeString("LivingEntityType", "" + (int)livingEntity.LivingEntityType);
                                xmlWriter.WriteAttributeString("X", (livingEntity.X - pixelBounds.X).ToString(CultureInfo.InvariantCulture));
                                xmlWriter.WriteAttributeString("Y", (livingEntity.Y - pixelBounds.Y).ToString(CultureInfo.InvariantCulture));
                                livingEntity.WriteXMLAttributes(xmlWriter);
                                xmlWriter.WriteEndElement();
                            }
                        }
                    }
                }
                xmlWriter.WriteEndElement();
            }
            Chat("Schematic saved to " + path);
        }

        private static void WriteRelative(System.Xml.XmlWriter xmlWriter, InventoryItem item, Rectangle selection)
        {
            // The item's position is shifted only while Serializer.WriteItem runs and is restored
            // in finally, even if the write throws. An item at X 700 with selection.X 20 is
            // written with X 60.
            float x = item.X;
            float y = item.Y;
            item.X = x - selection.X * 32;
            item.Y = y - selection.Y * 32;
            try
            {
                Serializer.WriteItem(xmlWriter, item);
            }
            finally
            {
                item.X = x;
                item.Y = y;
            }
        }

        private static string TileToString(Tile tile, bool withCovering)
        {
            // Air is written as a fixed cell with ID 0, so an air tile's rotation or flip is not
            // kept.
            if (tile.IsAir())
            {
                return withCovering ? "0|0|False|0" : "0|0|False";
            }
            string text = tile.TileID + "|" + tile.RotByte + "|" + tile.Flipped;
            if (withCovering)
            {
                // A tile without a covering type writes 0 for the covering.
                text += "|" + (tile.CoveringType != null ? tile.CoveringType.GetValue() : 0);
            }
            return text;
        }

        private static void PasteSchematicFile(string path)
        {
            if (!File.Exists(path))
            {
                Chat("No schematic at " + path);
                return;
            }
            // The file is loaded as a TilePrefab and pasted at GetPasteTile's tile with background
            // and network updates on. Its creatures are then added at the same corner.
            TilePrefab tilePrefab = SignsOfLife.XML.Config.LoadTilePrefabFromPath(path);
            IntPoint pasteTile = GetPasteTile();
            Map map = SpaceGame._playerEntity._map;
            NewSaveHandler.PasteSchematic(map, pasteTile.X, pasteTile.Y, tilePrefab, true, true);
            PasteCreatures(map, pasteTile, tilePrefab);
            Chat("Schematic loaded from " + path);
        }

        /// <summary>
        /// The schematic's creatures, whose X/Y are pixels from its top-left corner; its items
        /// come with the tiles (NewSaveHandler.PasteSchematic).
        /// </summary>
        private static void PasteCreatures(Map map, IntPoint pasteTile, TilePrefab tilePrefab)
        {
            // Entity X/Y are pixels from the corner, so pasting at tile (10,5) gives an offset of
            // (320,160) and X 40 lands at 360. A prefab without creature data uses an empty
            // sequence.
            Vector2 offset = new Vector2(pasteTile.X * 32, pasteTile.Y * 32);
            foreach (System.Xml.Linq.XElement entityElement in tilePrefab._livingEntitiesXMLData ?? Enumerable.Empty<System.Xml.Linq.XElement>())
            {
                LivingEntity livingEntity = LivingEntity.CreateNew((LivingEntityType)int.Parse(entityElement.Attribute("LivingEntityType").Value, CultureInfo.InvariantCulture));
                // When CreateNew returns null for the type, the element is skipped.
                if (livingEntity != null)
                {
                    livingEntity.ReadXMLAttributes(entityElement);
                    livingEntity.X = offset.X + float.Parse(entityElement.Attribute("X").Value, CultureInfo.InvariantCulture);
                    livingEntity.Y = offset.Y + float.Parse(entityElement.Attribute("Y").Value, CultureInfo.InvariantCulture);
                    map.AddMobToWorld(livingEntity, true, false);
                }
            }
        }

        /// <summary>
        /// Pastes the tile layers of a Tiled map: layers named with "back" go to the background,
        /// the others to the foreground; a tile's game ID is its index in the first tileset.
        /// </summary>
        public static void LoadTMX(TiledSharp.TmxMap tmxMap)
        {
            Map map = SpaceGame._playerEntity._map;
            IntPoint origin = GetPasteTile();
            // In Tiled, GID 0 is an empty cell and a tileset's GIDs start at FirstGid. Subtracting
            // FirstGid turns GID 5 with FirstGid 1 into tile ID 4. Without any tileset, FirstGid
            // is taken as 1.
            int firstGid = tmxMap.Tilesets.Count > 0 ? tmxMap.Tilesets[0].FirstGid : 1;
            foreach (TiledSharp.TmxLayer layer in tmxMap.Layers)
            {
                // Layer names are matched without regard to case, so "Background" and "back_walls"
                // both go to the background.
                bool background = layer.Name != null && layer.Name.ToLowerInvariant().Contains("back");
                foreach (TiledSharp.TmxLayerTile layerTile in layer.Tiles)
                {
                    if (layerTile.Gid == 0)
                    {
                        continue;
                    }
                    // Only horizontal flip carries over. SetTile wraps the columns and drops rows
                    // outside the map.
                    SetTile(map, origin.X + layerTile.X, origin.Y + layerTile.Y, layerTile.Gid - firstGid, background, layerTile.HorizontalFlip);
                }
            }
        }

        /// <summary>
        /// Pastes a PNG from the Schematics folder, one pixel per tile: red + green * 256 is the
        /// foreground tile ID, blue the background tile ID; transparent pixels leave the tile.
        /// </summary>
        public static void LoadImageSchematic(string name)
        {
            string path = Path.Combine(IOHandler.FullSchematicsPath, SafeFileName(name));
            // The name is tried as given, then with .png appended.
            if (!File.Exists(path))
            {
                path += ".png";
            }
            if (!File.Exists(path))
            {
                Chat("No image schematic at " + path);
                return;
            }
            Color[] pixels;
            int width, height;
            using (FileStream stream = File.OpenRead(path))
            using (Microsoft.Xna.Framework.Graphics.Texture2D texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(SpaceGame.GetGraphicsDevice(), stream))
            {
                width = texture.Width;
                height = texture.Height;
                pixels = new Color[width * height];
                texture.GetData(pixels);
            }
            Map map = SpaceGame._playerEntity._map;
            IntPoint origin = GetPasteTile();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Pixels are row-major, and alpha 0 skips the cell. A pixel with R 10, G 1, B
                    // 3 sets foreground ID 266 and background ID 3. Every pixel that is not
                    // transparent writes both layers, so a zero value turns that layer to air.
                    Color pixel = pixels[y * width + x];
                    if (pixel.A == 0)
                    {
                        continue;
                    }
                    SetTile(map, origin.X + x, origin.Y + y, pixel.R + pixel.G * 256, false, false);
                    SetTile(map, origin.X + x, origin.Y + y, pixel.B, true, false);
                }
            }
        }

        private static void SetTile(Map map, int x, int y, int tileID, bool background, bool flipped)
        {
            // Rows outside the map are ignored, while columns wrap.
            if (y < 0 || y >= map.GetNumRows())
            {
                return;
            }
            x = MathUtils.LoopInt(map.GetNumCols(), x);
            // ID 0 and any ID without tile config data both count as air, which writes the dummy
            // tile into the cell.
            bool air = tileID == 0 || SignsOfLife.XML.Config.GetTileConfigData(tileID) == null;
            if (background)
            {
                if (air)
                {
                    map.SetModifiableBackgroundTile(x, y, SpaceGame.DummyTile, true);
                }
                else
                {
                    map.SetModifiableBackgroundTileByID(x, y, tileID, flipped, 0, true);
                }
            }
            else
            {
                if (air)
                {
                    map.SetTile(x, y, SpaceGame.DummyTile, true);
                }
                else
                {
                    map.SetTileByID(x, y, tileID, flipped, 0, true);
                }
            }
        }

        /// <summary>
        /// /FILL, /FB, /CF, /CB: fills the selection on one layer with the named (or numbered)
        /// tile, or clears it.
        /// </summary>
        public static void Fill(string[] splitMessage, bool foreground, bool clear)
        {
            Rectangle selection;
            if (!GetSelection(out selection))
            {
                return;
            }
            int tileID = 0;
            // Clearing skips the lookup and keeps ID 0, which SetTile treats as air.
            if (!clear)
            {
                if (splitMessage.Length < 2)
                {
                    Chat("Name the block to fill with.");
                    return;
                }
                // The argument is looked up as an upper-cased tile name first. Failing that, it
                // must parse as a number that has tile config data.
                SignsOfLife.XML.TileData tileData = SignsOfLife.XML.Config.GetTileDataByTileName(splitMessage[1].ToUpper());
                if (tileData != null)
                {
                    tileID = tileData.ID;
                }
                else if (!int.TryParse(splitMessage[1], out tileID) || SignsOfLife.XML.Config.GetTileConfigData(tileID) == null)
                {
                    Chat("Unknown block: " + splitMessage[1]);
                    return;
                }
            }
            Map map = SpaceGame._playerEntity._map;
            // Every cell of the selection goes through SetTile, so a fill wraps horizontally like
            // a paste and sends each change over the network.
            for (int x = selection.Left; x < selection.Right; x++)
            {
                for (int y = selection.Top; y < selection.Bottom; y++)
                {
                    SetTile(map, x, y, tileID, !foreground, false);
                }
            }
        }
        #endregion
    }
}
