/*
 * Starts a medium sandbox map of type XENOID_BAUBLE through MapLoadingState while keeping the
 * current player and cargo bank, and supplies that map's tile grid. The grid is empty except for
 * two full-width three-row bands of ID 2, one at the bottom and one ending at the middle row, the
 * same layout as TG_PrefabBuild. Generate ignores its seed.
 */
using LibNoise;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities;
using SignsOfLife.UI.Containers;
using SignsOfLife.States;

namespace SignsOfLife.Generators.Terrain
{
    class TG_XenoidBauble : TG_Old
    {
        public TG_XenoidBauble(int seed, int mapWidth, int mapHeight)
            : base(MapGenType.XENOID_BAUBLE, seed, mapWidth, mapHeight)
        {
        }

        public static void GenerateWorld()
        {
            // The player and bank references are read before SetState and written back after it,
            // so CreateNewMap runs with the same player and bank that were active before the
            // switch.
            PlayerEntity playerToUse = SpaceGame._playerEntity;
            CargoHoldContainer bankToUse = SpaceGame._bank;
            string name = "GeneratedBauble";

            Logger.WriteLine("Attempt create nonintro map: " + name + " World");

            // The name is passed to CreateNewMap as the map name and also appears in the log line.
            MapData data = new MapData(MapGenType.XENOID_BAUBLE, MapSize.MEDIUM, "sandbox", name);
            MapLoadingState newState = new MapLoadingState(true);
            SpaceGame.SetState(newState);

            SpaceGame._playerEntity = playerToUse;
            SpaceGame._bank = bankToUse;
            newState.CreateNewMap(data._mapName, data._mapSize, data._mapGenType);
        }

        public override short[,] Generate(int seed)
        {
            short[,] map = GenerateBaseTiles();

            return map;
        }
        
        private short[,] GenerateBaseTiles()
        {
            short[,] mapArray = new short[MapHeight, MapWidth];

            for (int i = 0; i < MapWidth; i++)
            {
                for (int j = 0; j < MapHeight; j++)
                {
                    mapArray[j, i] = (int)ForegroundType.NONE;
                }
            }

            for (int i = 0; i < MapWidth; i++)
            {
                mapArray[MapHeight - 1, i] = 2;
                mapArray[MapHeight - 2, i] = 2;
                mapArray[MapHeight - 3, i] = 2;

                mapArray[MapHeight / 2, i] = 2;
                mapArray[(MapHeight / 2) - 1, i] = 2;
                mapArray[(MapHeight / 2) - 2, i] = 2;
            }

            return mapArray;
        }
    }
}
