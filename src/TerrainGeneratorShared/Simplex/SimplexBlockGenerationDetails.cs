using System;
using SignsOfLife.Noise;

namespace TerrainGeneratorShared.Simplex
{
  /// <summary>
  /// Fractal simplex noise for one world-gen pass. The noise is sampled on a cylinder around the map
  /// width, so it wraps seamlessly at the left and right edges as the map does. A tile is generated
  /// where its density reaches Threshhold; density fades to 0 over the outer TaperOffPercent of
  /// TileRange rows around IdealTileY (a TileRange of 0 means no vertical limit).
  /// </summary>
  public class SimplexBlockGenerationDetails
  {
    public short TileID;

    private readonly SimplexDetails _simplexDetails;
    private readonly int _mapWidth;
    private readonly int _idealTileY;
    private readonly int _tileRange;
    private readonly double _threshhold;

    public SimplexBlockGenerationDetails(int mapSeed, int uniqueSeedOffset, int mapWidth, int mapHeight, int idealTileY, int tileRange, double threshhold, int octaves, double frequency, double lacunarity, double persistence)
    {
      _simplexDetails = new SimplexDetails(new OpenSimplex(mapSeed + uniqueSeedOffset), octaves, frequency, lacunarity, persistence);
      _mapWidth = mapWidth;
      _idealTileY = idealTileY;
      _tileRange = tileRange;
      _threshhold = threshhold;
    }

    public bool IsGenerateAt(int tileX, int tileY, bool absoluteValue, float taperOffPercent)
    {
      return GetDensity(tileX, tileY, absoluteValue, taperOffPercent) >= _threshhold;
    }

    /// <summary>
    /// The noise as 0..1 (|noise| when absoluteValue), scaled down near the edge of the row range.
    /// </summary>
    public double GetDensity(int tileX, int tileY, bool absoluteValue, float taperOffPercent)
    {
      double noise = SampleFractal(tileX, tileY);
      double density = absoluteValue ? Math.Abs(noise) : (noise + 1d) * 0.5d;

      if (_tileRange > 0)
      {
        double distancePercent = Math.Abs(tileY - _idealTileY) / (double)_tileRange;
        if (distancePercent > 1d)
          return 0d;
        double taperStart = 1d - taperOffPercent;
        if (taperOffPercent > 0 && distancePercent > taperStart)
          density *= (1d - distancePercent) / taperOffPercent;
      }

      return density;
    }

    /// <summary>
    /// The noise at the tile as a percent, 0..1.
    /// </summary>
    public double GetGeneratePercent(int tileX, int tileY)
    {
      double percent = (SampleFractal(tileX, tileY) + 1d) * 0.5d;
      return Math.Max(0d, Math.Min(1d, percent));
    }

    private double SampleFractal(int tileX, int tileY)
    {
      // The circumference of the cylinder is the map width in tiles, so Frequency stays "per tile".
      double angle = 2d * Math.PI * tileX / _mapWidth;
      double radius = _mapWidth / (2d * Math.PI);
      double cx = Math.Cos(angle) * radius;
      double cz = Math.Sin(angle) * radius;

      double total = 0d, amplitude = 1d, maxAmplitude = 0d, frequency = _simplexDetails.Frequency;
      for (int octave = 0; octave < Math.Max(1, _simplexDetails.Octaves); octave++)
      {
        total += _simplexDetails.OpenSimplex.Evaluate(cx * frequency, tileY * frequency, cz * frequency) * amplitude;
        maxAmplitude += amplitude;
        amplitude *= _simplexDetails.Persistence;
        frequency *= _simplexDetails.Lacunarity;
      }
      return total / maxAmplitude;
    }
  }
}
