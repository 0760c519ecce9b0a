namespace TerrainGeneratorShared.Misc
{
  /// <summary>
  /// Scatters an overlay: CountPerChunk tries per 64x64 chunk, likelier the nearer the row is to
  /// IdealTileY, none beyond TileRange rows.
  /// </summary>
  public class SimpleOverlayDistributionDetails
  {
    public byte OverlayTypeID;
    public int CountPerChunk;
    public int IdealTileY;
    public int TileRange;
  }
}
