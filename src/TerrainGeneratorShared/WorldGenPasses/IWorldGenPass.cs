/*
 * Contract for a world generation pass: Initialize takes the seed, map size, prefab placements,
 * flatness regions and details, while the other members answer per tile or identify the pass.
 */
using System.Collections.Generic;
using TerrainGeneratorShared.Prefabs;

namespace TerrainGeneratorShared.WorldGenPasses
{
    public interface IWorldGenPass
    {
        void Initialize(int mapSeed, int mapWidth, int mapHeight, List<PrefabPlacementData> prefabPlacementDatas, List<FlatnessRegion> flatnessRegions, WorldGenDetails worldGenDetails);
        short ProcessTile(int tileX, int tileY);
        double GetDensity(int tileX, int tileY);

        string GetUUID();
        short GetTileID();
    }
}
