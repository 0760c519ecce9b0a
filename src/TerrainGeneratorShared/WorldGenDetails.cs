/*
 * Holds the settings that drive world generation, plus the scratch data that passes fill in while
 * a world is built. Plain fields travel as JSON, while the JsonIgnore fields (tile arrays,
 * SeatedPrefabs, OccupiedBounds, WorldGenPasses) exist only during generation. WGP_SimplexHeight
 * seats prefabs into SeatedPrefabs and OccupiedBounds, and the lookup methods here scan those
 * lists linearly for the nearest or overlapping entry. FlushTempData drops the runtime lists,
 * after which those lookups throw. SerializeToByteArray writes type names for interface-typed
 * entries, and Deserialize checks every such name before building the object.
 */
using System.Collections.Generic;
using TerrainGeneratorShared.Prefabs;
using Newtonsoft.Json;
using Microsoft.Xna.Framework;

using System.IO;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using TerrainGeneratorShared.WorldGenPasses;
using TerrainGeneratorShared.Items;
using System.Linq;
using LibNoise;
using SignsOfLife.Utils;
using TerrainGeneratorShared.Simplex;
using TerrainGeneratorShared.Creatures;
using TerrainGeneratorShared.Misc;

namespace TerrainGeneratorShared
{
  public class WorldGenDetails
  {
    public List<string> WorldGenPassUUIDs;
    public string BackgroundWGBDPath;
    public List<string> OreGenPassUUIDs;
    public List<PrefabPlacementData> Prefabs;
    [JsonIgnore]
    public List<PrefabPlacementData> SeatedPrefabs = new List<PrefabPlacementData>();
    public int SurfaceTileHeight;
    public List<FlatnessRegion> FlatnessRegions;
    public List<PrefabGroup> PrefabGroups;
    public short DefaultBlockID;
    public List<ItemGroup> ItemGroups;
    [JsonIgnore]
    public short[,] TerrainTileIDs;
    [JsonIgnore]
    public byte[,] OverlayTypeIDs;
    [JsonIgnore]
    public short[,] BackgroundTerrainTileIDs;

    [JsonIgnore]
    public List<IWorldGenPass> WorldGenPasses = new List<IWorldGenPass>();
    /// <summary>
    /// Not JsonIgnore, so these passes are serialized, with $type names from TypeNameHandling.Auto
    /// because the element type is an interface.
    /// </summary>
    public List<IWorldGenPass> OverlayGenPasses = new List<IWorldGenPass>();

    public List<Rectangle> PathFindMapBounds = new List<Rectangle>();


    public List<StructureGroup> StructureGroups;

    [JsonIgnore]
    public List<Rectangle> OccupiedBounds = new List<Rectangle>();

    public List<SimpleOverlayDistributionDetails> SimpleOverlayDistributions;

    public List<CreatureData> Creatures = new List<CreatureData>();


    public WorldGenDetails()
    {

    }

    /// <summary>
    /// Same nearest search as GetClosestSeatedPrefabData, limited to entries whose PrefabName
    /// equals name exactly; returns null when none match.
    /// </summary>
    public PrefabPlacementData GetClosestSeatedPrefabDataByName(Vector2 emitPosition, string name)
    {
      PrefabPlacementData closestData = null;
      float closestDist = float.MaxValue;

      foreach (var spd in SeatedPrefabs)
      {
        if (spd.PrefabName == name)
        {
          // Center in tile units, using integer halves: a prefab at X 10 with TileWidth 5 gives
          // center X 12. emitPosition is compared unscaled, so it must be in tile units too.
          var center = new Vector2(spd.WorldPlacementX + (spd.TilePrefabData.TileWidth / 2), spd.WorldPlacementY + (spd.TilePrefabData.TileHeight / 2));
          var centerDist = GeomUtils.distance(emitPosition, center);
          // Strict less-than keeps the first of equally distant prefabs.
          if (centerDist < closestDist)
          {
            closestData = spd;
            closestDist = centerDist;
          }
        }
      }

      return closestData;
    }

    /// <summary>
    /// Returns null when SeatedPrefabs is empty.
    /// </summary>
    public PrefabPlacementData GetClosestSeatedPrefabData(Vector2 emitPosition)
    {
      PrefabPlacementData closestData = null;
      float closestDist = float.MaxValue;

      foreach (var spd in SeatedPrefabs)
      {
        var center = new Vector2(spd.WorldPlacementX + (spd.TilePrefabData.TileWidth / 2), spd.WorldPlacementY + (spd.TilePrefabData.TileHeight / 2));
        var centerDist = GeomUtils.distance(emitPosition, center);
        if (centerDist < closestDist)
        {
          closestData = spd;
          closestDist = centerDist;
        }
      }

      return closestData;
    }

    /// <summary>
    /// Returns Rectangle.Empty when OccupiedBounds is empty.
    /// </summary>
    public Rectangle GetClosestOccupiedRect(Vector2 emitPosition)
    {
      var closestRect = Rectangle.Empty;
      float closestDist = float.MaxValue;
      foreach (var rect in OccupiedBounds)
      {
        // Unlike the prefab lookups, this converts the tile rect's center to pixel space: X 10,
        // Width 4 gives (10 + 2) * TILE_WIDTH + HALF_TILE_WIDTH, so emitPosition must be in pixels
        // here.
        var center = new Vector2(((rect.X + (rect.Width / 2)) * TerrainGenerator.TILE_WIDTH) + TerrainGenerator.HALF_TILE_WIDTH, ((rect.Y + (rect.Height / 2)) * TerrainGenerator.TILE_HEIGHT) + TerrainGenerator.HALF_TILE_HEIGHT);
        var centerDist = GeomUtils.distance(emitPosition, center);
        if (centerDist < closestDist)
        {
          closestRect = rect;
          closestDist = centerDist;
        }
      }

      return closestRect;
    }

    public bool IsTileOccupied(int tileX, int tileY)
    {
      foreach (var rect in OccupiedBounds)
      {
        // A tile counts as inside when strictly greater than X and at most X + Width; with X 10,
        // Width 4, columns 11 through 14 match and column 10 does not. Y works the same way.
        if (tileX > rect.X && tileX <= rect.X + rect.Width && tileY > rect.Y && tileY <= rect.Y + rect.Height)
          return true;
      }
      return false;
    }

    public bool IsRectOccupied(Rectangle rect)
    {
      foreach (var occupiedRect in OccupiedBounds)
      {
        if (GeomUtils.DoRectanglesIntersect(rect, occupiedRect))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Seated prefabs come first, then unseated ones from Prefabs. WGP_SimplexHeight sets
    /// DeterminedPlacement when it seats an entry, so a seated entry is not listed twice.
    /// </summary>
    public List<PrefabPlacementData> GetAllSeatedAndRandomPrefabs()
    {
      var allPrefabList = new List<PrefabPlacementData>();
      allPrefabList.AddRange(SeatedPrefabs);

      if (Prefabs != null)
      {
        foreach (var prefabData in Prefabs)
        {
          if (!prefabData.DeterminedPlacement)
            allPrefabList.Add(prefabData);
        }
      }

      return allPrefabList;
    }

    /// <summary>
    /// Returns the first pass whose UUID matches, or null.
    /// </summary>
    public IWorldGenPass GetWorldGenPassByUUID(string worldGenPassUUID)
    {
      foreach (var wg in WorldGenPasses)
      {
        if (wg.GetUUID() == worldGenPassUUID)
          return wg;
      }

      return null;
    }

    public IWorldGenPass GetOreGenPassByUUID(string oreGenPassUUID)
    {
      foreach (var wg in OverlayGenPasses)
      {
        if (wg.GetUUID() == oreGenPassUUID)
          return wg;
      }

      return null;
    }

    /// <summary>
    /// PrefabGroups is never initialized here, so this throws if JSON did not supply it.
    /// </summary>
    public PrefabGroup GetPrefabGroup(string name)
    {
      foreach (var pg in PrefabGroups)
      {
        if (pg.PrefabGroupName == name)
          return pg;
      }

      return null;
    }

    public FlatnessRegion GetFlatnessRegion(string name)
    {
      foreach (var fr in FlatnessRegions)
      {
        if (fr.RegionName == name)
          return fr;
      }

      return null;
    }

    /// <summary>
    /// Releases generation-only data. Afterwards the lookups that iterate SeatedPrefabs,
    /// OccupiedBounds or WorldGenPasses throw NullReferenceException.
    /// </summary>
    public void FlushTempData()
    {
      TerrainTileIDs = null;
      BackgroundTerrainTileIDs = null;
      PathFindMapBounds = null;
      OccupiedBounds = null;
      SeatedPrefabs = null;
      WorldGenPasses = null;
    }

    public byte[] SerializeToByteArray()
    {
      byte[] byteArray;

      using (var memoryStream = new MemoryStream())
      using (var streamWriter = new StreamWriter(memoryStream))
      {

        JsonSerializer js = new JsonSerializer();
        // Disposing the JsonTextWriter closes the StreamWriter and flushes it into memoryStream.
        // ToArray is therefore called only after this block, when all bytes are written, and
        // MemoryStream allows ToArray after close.
        using (var jsonWriter = new JsonTextWriter(streamWriter))
        {
          // Auto writes $type only where the runtime type differs from the declared one, such as
          // IWorldGenPass list entries.
          js.TypeNameHandling = TypeNameHandling.Auto;
          js.Serialize(jsonWriter, this);
        }

        byteArray = memoryStream.ToArray();
      }

      System.Console.WriteLine("#### WorldGenDetails Size: " + byteArray.Length);
      return byteArray;
    }

    public static WorldGenDetails Deserialize(byte[] byteArray)
    {
      WorldGenDetails wgd = null;
      using (var memoryStream = new MemoryStream(byteArray))
      using (var streamReader = new StreamReader(memoryStream))
      {
        var result = streamReader.ReadToEnd();

        var jss = new JsonSerializerSettings();
        // Invariant culture keeps number parsing independent of the machine's locale.
        jss.Culture = System.Globalization.CultureInfo.InvariantCulture;
        jss.TypeNameHandling = TypeNameHandling.Auto;

        // Validation runs on the raw text first, so any disallowed type name throws before any
        // object is created.
        EnsureSharedTypeNames(result);
        wgd = JsonConvert.DeserializeObject<TerrainGeneratorShared.WorldGenDetails>(result, jss);
      }

      return wgd;
    }

    /// <summary>
    /// Walks every property in the parsed JSON. Each "$type" value must be a string that resolves
    /// to a type in this assembly. Assembly names in the value are resolved only when they match
    /// this assembly's name. Otherwise a JsonSerializationException is thrown.
    /// </summary>
    private static void EnsureSharedTypeNames(string json)
    {
      var root = JToken.Parse(json) as JContainer;
      if (root == null)
        return;

      var sharedAssembly = typeof(WorldGenDetails).Assembly;
      var sharedAssemblyName = sharedAssembly.GetName().Name;
      foreach (var property in root.Descendants().OfType<JProperty>())
      {
        if (property.Name != "$type")
          continue;

        System.Type type = null;
        if (property.Value.Type == JTokenType.String)
          type = System.Type.GetType((string)property.Value, name => name.Name == sharedAssemblyName ? sharedAssembly : null, null, false);

        if (type == null || type.Assembly != sharedAssembly)
          throw new JsonSerializationException("Type specified in JSON '" + property.Value + "' is not supported.");
      }
    }

    /// <summary>
    /// Writes indented JSON to output.json under the common application data folder.
    /// TypeNameHandling is not set here, so no $type names are written, unlike
    /// SerializeToByteArray.
    /// </summary>
    public void SerializeToFile()
    {
      JsonSerializer js = new JsonSerializer();
      var dir = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Signs of Life"));
      if (!System.IO.Directory.Exists(dir))
        System.IO.Directory.CreateDirectory(dir);

      using (var streamWriter = new StreamWriter(System.IO.Path.Combine(dir, "output.json")))
      using (var jsonWriter = new JsonTextWriter(streamWriter))
      {
        js.Formatting = Formatting.Indented;
        js.Serialize(jsonWriter, this);
      }
    }
  }
}
