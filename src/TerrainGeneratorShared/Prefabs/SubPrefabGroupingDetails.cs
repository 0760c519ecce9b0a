using TerrainGeneratorShared.TerrainFeatures;

namespace TerrainGeneratorShared.Prefabs
{
  /// <summary>
  /// How a prefab's sub-prefabs are placed around it, and the tunnels that join them.
  /// </summary>
  public class SubPrefabGroupingDetails
  {
    public PrefabGroupingType PrefabGroupingType;
    public int GroupingRandMinTileDistance;
    public int GroupingRandMaxTileDistance;
    public bool GroupingDirectionRestriction;
    public double GroupingDirectionRotationDegrees;
    public double GroupingDirectionSpreadDegrees;
    public TunnelDetail TunnelDetail;
    public TunnelDetail LeftoverTunnelDetail;
  }
}
