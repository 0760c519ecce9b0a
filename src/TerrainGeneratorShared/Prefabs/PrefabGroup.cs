using System.Collections.Generic;

namespace TerrainGeneratorShared.Prefabs
{
  /// <summary>
  /// Prefabs scattered together over a band of the map, CountPerTile copies per map column.
  /// </summary>
  public class PrefabGroup
  {
    public string PrefabGroupName;
    public string AttachedWGPUUID;
    public List<PrefabPlacementData> PrefabPlacementDatas;
    public double CountPerTile;
    public double RandStartPercentX;
    public double RandEndPercentX;
    public double RandStartPercentY;
    public double RandEndPercentY;
    public int ClosenessIterations = 1;
  }
}
