/*
 * Describes a span of map columns, given as fractions of the map width, where terrain height is
 * flattened by FlatnessPercent and ramped over TileFalloffDistance columns on each side. StartX
 * and EndX are derived from the percents by Initialize, which WGP_SimplexHeight calls again before
 * use.
 */
namespace TerrainGeneratorShared.WorldGenPasses
{
  public class FlatnessRegion
  {
    public string RegionName;
    public string AttachedWGPUUID;
    public int StartX;
    public int EndX;
    public double StartPercent;
    public double EndPercent;
    public double FlatnessPercent;
    public int TileFalloffDistance;

    public short VerticalTileOffset; // Assigned at runtime.

    /// <summary>
    /// Used by JSON loading; StartX and EndX stay as loaded until Initialize runs.
    /// </summary>
    public FlatnessRegion()
    {
    }

    public FlatnessRegion(double startPercent, double endPercent, int mapWidth, int mapHeight, double flatnessPercent, int tileFalloffDistance)
    {
      this.StartPercent = startPercent;
      this.EndPercent = endPercent;
      this.FlatnessPercent = flatnessPercent;
      this.TileFalloffDistance = tileFalloffDistance;

      Initialize(mapWidth, mapHeight);
    }

    /// <summary>
    /// Truncates toward zero: StartPercent 0.25 on a 400-wide map gives StartX 100. Only mapWidth
    /// is used.
    /// </summary>
    public void Initialize(int mapWidth, int mapHeight)
    {
      StartX = (int)(StartPercent * mapWidth);
      EndX = (int)(EndPercent * mapWidth);
    }
  }
}
