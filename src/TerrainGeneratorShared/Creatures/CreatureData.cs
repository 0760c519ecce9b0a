namespace TerrainGeneratorShared.Creatures
{
  /// <summary>
  /// A creature entry of a world's generation settings (WorldGenDetails.Creatures); the game
  /// reads no field of it.
  /// </summary>
  public class CreatureData
  {
  }
}
