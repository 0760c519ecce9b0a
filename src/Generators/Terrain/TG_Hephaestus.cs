/*
 * Builds a flat HEPHAESTUS map. Generate ignores its seed and returns a [row, column] grid that is
 * empty except for tile ID 1 in the bottom two rows. GeneratePrefabs pastes the "Mining Base"
 * blueprint, centred horizontally with its top at row 64. It adds the blueprint's footprint to the
 * inherited _occupiedPrefabRects list and recalculates the map's highest blocks. When that
 * blueprint is not configured, it only recalculates.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Generators.Terrain
{
    class TG_Hephaestus : TerrainGenerator
    {
        // Stores the rocks on the map based on a byte.
        public static byte[,] _oreMap;

        public TG_Hephaestus(int seed, int mapWidth, int mapHeight)
            : base(MapGenType.HEPHAESTUS, seed, mapWidth, mapHeight)
        {
        }

        public override int[,] Generate(int seed)
        {
            return GenerateBaseTiles();
        }

        private int[,] GenerateBaseTiles()
        {
            // Arrays are [row, column]; the bottom two rows need MapHeight of at least 2, or
            // indexing MapHeight - 2 throws.
            int[,] tileArray = new int[MapHeight, MapWidth];

            // Set the tiles to empty
            for (int x = 0; x < MapWidth; x++)
                for (int y = 0; y < MapHeight; y++)
                    tileArray[y, x] = 0;

            // Generate earth for bottom two layers.
            for (int x = 0; x < MapWidth; x++)
            {
                tileArray[MapHeight - 1, x] = 1;
                tileArray[MapHeight - 2, x] = 1;
            }

            return tileArray;
        }

        public void GeneratePrefabs(Map map)
        {
            int middleX = map.GetNumCols()/2;
            int middleY = map.GetNumRows()/2;
            TileBlueprint startBasePrefab = Config.GetTileBlueprintByName("Mining Base");
            if (startBasePrefab == null)
            {
                map.CalculateHighestBlocks();
                return;
            }
            // Centres the prefab: with 400 columns and a prefab 50 wide, middleX is 200 and startX
            // is 175.
            int startX = middleX - startBasePrefab._tilePrefab.GetWidth()/2;
            if (startBasePrefab != null)
                NewSaveHandler.PasteSchematic(map, startX, 64, startBasePrefab._tilePrefab, true, false);
            var recipeReqRect = new Rectangle(startX, 64, startBasePrefab._tilePrefab.GetWidth(),
                startBasePrefab._tilePrefab.GetHeight());
            // The rectangle matches the pasted area: startX, row 64, and the prefab's width and
            // height.
            _occupiedPrefabRects.Add(recipeReqRect);

            map.CalculateHighestBlocks();
        }
    }
}
