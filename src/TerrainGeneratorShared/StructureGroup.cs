namespace TerrainGeneratorShared
{
  /// <summary>
  /// A structure group entry of a world's generation settings (WorldGenDetails.StructureGroups);
  /// the game reads no field of it.
  /// </summary>
  public class StructureGroup
  {
  }
}
