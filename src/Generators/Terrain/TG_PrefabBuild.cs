/*
 * Builds the PREFAB_BUILD tile grid. Every cell starts as ForegroundType.NONE, then two full-width
 * three-row bands of ID 2 are laid: one at the bottom and one ending at the middle row. Generate
 * ignores its seed and returns this array, and the other steps keep TG_Old's defaults.
 */
using LibNoise;
using Microsoft.Xna.Framework;
using SignsOfLife.Flora;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.IO;
using SignsOfLife.Entities;
using SignsOfLife.XML;
using SignsOfLife.Types;
using System.Collections.Concurrent;

namespace SignsOfLife.Generators.Terrain
{
    class TG_PrefabBuild : TG_Old
    {
        #region Constructor

        public TG_PrefabBuild(int seed, int mapWidth, int mapHeight)
            : base(MapGenType.PREFAB_BUILD, seed, mapWidth, mapHeight)
        {
        }

        public override short[,] Generate(int seed)
        {
            short[,] map = GenerateBaseTiles();

            return map;
        }

        private short[,] GenerateBaseTiles()
        {
            short[,] mapArray = new short[MapHeight, MapWidth];

            //Clear entire space, including ground!

            for (int w = 0; w < MapWidth; w++)
            {
                for (int h = 0; h < MapHeight; h++)
                {
                    mapArray[h, w] = (int)ForegroundType.NONE;
                }
            }

            //Apply Hangar surface
            for (int w = 0; w < MapWidth; w++)
            {
                // With MapHeight 100, the bands fill rows 97 to 99 and 48 to 50. For odd heights,
                // integer division rounds the middle row down.
                mapArray[MapHeight - 1, w] = 2;
                mapArray[MapHeight - 2, w] = 2;
                mapArray[MapHeight - 3, w] = 2;

                mapArray[MapHeight / 2, w] = 2;
                mapArray[(MapHeight / 2) - 1, w] = 2;
                mapArray[(MapHeight / 2) - 2, w] = 2;
            }

            return mapArray;
        }

        #endregion
    }
}
