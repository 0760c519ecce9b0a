namespace TerrainGeneratorShared.Prefabs
{
  /// <summary>
  /// Size of a tile prefab schematic, in tiles.
  /// </summary>
  public class TilePrefabData
  {
    public int TileWidth;
    public int TileHeight;
  }
}
