using System.Collections.Generic;

namespace TerrainGeneratorShared.TerrainFeatures
{
  /// <summary>
  /// Tunnels dug one after another, each starting where the previous one ended.
  /// </summary>
  public class TunnelDetailSequence
  {
    public List<TunnelDetail> TunnelDetails;
  }
}
