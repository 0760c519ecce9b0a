using System.Collections.Generic;

namespace TerrainGeneratorShared.Items
{
  /// <summary>
  /// Items strewn on blocks of the given ids: Count items, or CountPerTile per map column when
  /// Count is -1.
  /// </summary>
  public class ItemGroup
  {
    public string Name;
    public List<ItemData> Items;
    public List<short> ValidBlockIDs;
    public int Count = -1;
    public double CountPerTile;
    public bool EnsureUnderground;
  }
}
