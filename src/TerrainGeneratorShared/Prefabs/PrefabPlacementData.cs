using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using TerrainGeneratorShared.TerrainFeatures;
using TerrainGeneratorShared.XML;

namespace TerrainGeneratorShared.Prefabs
{
  /// <summary>
  /// One tile prefab to seat in a generated world: where it may go (percents of the map, or an
  /// absolute tile), what hangs off it (sub-prefabs, tunnels) and, once placed, where it went.
  /// </summary>
  public class PrefabPlacementData
  {
    public string PrefabName;
    public string TilePrefabPath;
    public string AttachedWGPUUID;
    public List<string> Tags;

    public double StartPercentX;
    public double EndPercentX;
    public double StartPercentY;
    public double EndPercentY;
    public double RandStartPercentX;
    public double RandEndPercentX;
    public double RandStartPercentY;
    public double RandEndPercentY;
    public int AbsoluteTileX = -1;
    public int AbsoluteTileY = -1;
    public bool EnsureUnderground;

    public List<PrefabPivotPoint> PivotPoints;
    public List<PrefabPlacementData> SubPrefabs;
    public SubPrefabGroupingDetails SubPrefabGroupingDetails;
    public List<TunnelDetailSequence> TunnelDetailSequences;

    [JsonIgnore]
    public TilePrefabData TilePrefabData;
    [JsonIgnore]
    public List<TunnelDetail> TunnelDetailsAvailableToSubPrefabs = new List<TunnelDetail>();
    public int WorldPlacementX;
    public int WorldPlacementY;
    public Rectangle WorldBounds;
    public bool DeterminedPlacement;

    /// <summary>
    /// Reads the size of the prefab's schematic; a relative path is taken from the working folder.
    /// </summary>
    public void LoadPrefab()
    {
      TilePrefabData = XMLHandler.LoadTilePrefabData(System.IO.Path.GetFullPath(TilePrefabPath));
    }

    /// <summary>
    /// A copy with its own placement state; the loaded schematic and the placement rules are shared.
    /// </summary>
    public PrefabPlacementData Clone()
    {
      PrefabPlacementData clone = (PrefabPlacementData)MemberwiseClone();
      clone.TunnelDetailsAvailableToSubPrefabs = new List<TunnelDetail>();
      clone.DeterminedPlacement = false;
      return clone;
    }
  }
}
