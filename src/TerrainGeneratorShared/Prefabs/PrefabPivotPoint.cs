namespace TerrainGeneratorShared.Prefabs
{
  /// <summary>
  /// A tile of the prefab that sits on the surface; the ground is flattened FlatTileDist tiles to
  /// each side of it, ramping back over TileFalloff tiles.
  /// </summary>
  public class PrefabPivotPoint
  {
    public int OffsetX;
    public int OffsetY;
    public int FlatTileDist;
    public int TileFalloff;
  }
}
