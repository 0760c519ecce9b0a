using TerrainGeneratorShared;
using TerrainGeneratorShared.WorldGenPasses;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Root object of world-gen files: WGP_/OGP_ hold one of the passes, WGD_/WGBD_ the details.
    /// </summary>
    class JSONTerrainGeneratorWrapper
    {
        public WGP_SimplexFBM SimplexFBM { get; set; }
        public WGP_SimplexHeight SimplexHeight { get; set; }
        public WorldGenDetails WorldGenDetails { get; set; }
    }
}
