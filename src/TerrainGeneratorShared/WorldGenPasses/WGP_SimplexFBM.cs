/*
 * Generates one tile type wherever simplex fractal noise, built from the map seed and this pass's
 * seed offset and octave settings, passes its threshold. Initialize must run first, because
 * ProcessTile and GetDensity use the noise details it creates. ProcessTile returns TileID where
 * the noise test succeeds and -1 elsewhere; GetDensity exposes the raw value behind that decision.
 */
using System.Collections.Generic;
using LibNoise;
using TerrainGeneratorShared.Prefabs;
using TerrainGeneratorShared;
using TerrainGeneratorShared.Simplex;

namespace TerrainGeneratorShared.WorldGenPasses
{
  public class WGP_SimplexFBM : IWorldGenPass
  {
    public string UUID;
    public short TileID;
    public int UniqueSeedOffset;
    public int Octaves;
    public double Frequency;
    public double Lacunarity;
    public double Persistence;
    public int IdealTileY;
    public int TileRange;
    public double Threshhold;

    /// <summary>
    /// Forwarded with AbsoluteValue to each IsGenerateAt and GetDensity call.
    /// </summary>
    public float TaperOffPercent = 0.5f;
    public bool AbsoluteValue;

    private int _mapSeed;
    private int _mapWidth;
    private int _mapHeight;
    private SimplexBlockGenerationDetails _blockGenerationDetails;

    void IWorldGenPass.Initialize(int mapSeed, int mapWidth, int mapHeight, List<PrefabPlacementData> prefabPlacementDatas, List<FlatnessRegion> flatnessRegions, WorldGenDetails worldGenDetails)
    {
      _mapSeed = mapSeed;
      _mapWidth = mapWidth;
      _mapHeight = mapHeight;
      // IdealTileY and TileRange are passed through with the noise settings; this pass applies no
      // vertical limits of its own.
      _blockGenerationDetails = new SimplexBlockGenerationDetails(_mapSeed, UniqueSeedOffset, _mapWidth, _mapHeight, IdealTileY, TileRange, Threshhold, Octaves, Frequency, Lacunarity, Persistence);
      _blockGenerationDetails.TileID = TileID;
    }

    short IWorldGenPass.ProcessTile(int tileX, int tileY)
    {
      if (_blockGenerationDetails.IsGenerateAt(tileX, tileY, AbsoluteValue, TaperOffPercent))
        return TileID;

      return -1;
    }

    double IWorldGenPass.GetDensity(int tileX, int tileY)
    {
      return _blockGenerationDetails.GetDensity(tileX, tileY, AbsoluteValue, TaperOffPercent);
    }

    string IWorldGenPass.GetUUID()
    {
      return UUID;
    }

    short IWorldGenPass.GetTileID()
    {
      return TileID;
    }

    /// <summary>
    /// Alias for TileID, so setting either changes both.
    /// </summary>
    public short OverlayTypeID { get => TileID; set => TileID = value; }
  }
}
