/*
 * Builds the STARTING_ASTEROID grid with ID 19 in every cell, and GenerateHeightMap gives a flat
 * surface at row 900. Generate also runs the inherited GenerateOre and stores the result in the
 * static _oreMap, which each call replaces. The default GenerateOre marks every cell OreType.NONE.
 */
using LibNoise;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Generators.Terrain
{
    class TG_StartingAsteroid : TG_Old
    {
        public static int _tunnelSeedOffset = 200;

        //Tile Data
        public static readonly int AVERAGE_GROUND_LEVEL = 900;

        public static byte[,] _oreMap;

        bool _debug = true;

        #region Constructor

        public TG_StartingAsteroid(int seed, int mapWidth, int mapHeight)
            : base(MapGenType.STARTING_ASTEROID, seed, mapWidth, mapHeight)
        {
        }

        public override short[,] Generate(int seed)
        {
            short[,] map = GenerateBaseTiles();

            _oreMap = GenerateOre(map);

            return map;
        }

        /// <summary>
        /// The asteroid's surface lies at the average ground level in every column, with open
        /// space above it.
        /// </summary>
        public override int[] GenerateHeightMap(int seed)
        {
            int[] heightMap = new int[MapWidth];
            for (int i = 0; i < MapWidth; i++)
            {
                // With the base ProcessHeight, this clears rows 0 to 899 in every column.
                heightMap[i] = AVERAGE_GROUND_LEVEL;
            }
            return heightMap;
        }

        private short[,] GenerateBaseTiles()
        {
            short[,] mapArray = new short[MapHeight, MapWidth];

            for (int i = 0; i < MapWidth; i++)
            {
                for (int j = 0; j < MapHeight; j++)
                {
                    mapArray[j, i] = 19;
                }
            }

            return mapArray;
        }

        #endregion
    }
}
