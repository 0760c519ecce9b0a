/*
 * Holds a terrain band's type and its start and end Y; Generate is empty, so a TerrainLevel only
 * stores these values.
 */
namespace SignsOfLife.Generators.Terrain
{
    enum TerrainLevelType
    {
        NE_AIR,
        NE_DIRT_AND_STONE,
        NE_BLANK
    };

    class TerrainLevel
    {
        public TerrainLevel(TerrainLevelType terrainLevelType, int startY, int endY)
        {
            _terrainLevelType = terrainLevelType;
            _startY = startY;
            _endY = endY;
        }

        public void Generate()
        {

        }

        TerrainLevelType _terrainLevelType;
        int _startY;
        int _endY;
    }
}
