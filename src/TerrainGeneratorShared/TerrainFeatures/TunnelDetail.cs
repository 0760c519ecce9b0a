using System.Collections.Generic;

namespace TerrainGeneratorShared.TerrainFeatures
{
  /// <summary>
  /// One tunnel: how its end is chosen, how it is dug and decorated. Percents are of the map size;
  /// relative X percents are used only when both differ from -999, relative Y ones when both are
  /// non-zero.
  /// </summary>
  public class TunnelDetail
  {
    public TunnelTargetType TunnelTargetType;
    public TunnelDigType TunnelDigType;
    public TunnelDecoration TunnelDecoration;
    public string AttachedWGPUUID;
    public string TunnelTargetPrefabName;
    public int TunnelTargetOffsetX;
    public int TunnelTargetOffsetY;
    public float TunnelAngleDegrees;
    public int TunnelTileDistance;
    public int StartCenterTileOffsetX;
    public int StartCenterTileOffsetY;
    public int AvoidOccupiedRectsAttempts = 1;

    public double StartPercentX;
    public double EndPercentX;
    public double StartPercentY;
    public double EndPercentY;
    public double RelativeStartPercentX = -999;
    public double RelativeEndPercentX = -999;
    public double RelativeStartPercentY;
    public double RelativeEndPercentY;

    public int TunnelTileRadius;
    public int MinTunnelTileRadius;
    public int MaxTunnelTileRadius;
    public List<short> IgnoreTileIDs;
    public float TDStartTileThickness;
    public float TDEndTileThickness;

    public int DeterminedEndTileLocX;
    public int DeterminedEndTileLocY;

    public TunnelDetail Clone()
    {
      return (TunnelDetail)MemberwiseClone();
    }
  }
}
