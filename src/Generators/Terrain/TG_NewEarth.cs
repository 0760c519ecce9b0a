/*
 * Places the starting escape pod and scatters tall grass on an already generated map, extending
 * TG_Old for the NEW_EARTH map type. Both static helpers work on a finished Map. The pod is
 * centred on the middle column and lowered until there is solid ground two tiles beyond each of
 * its sides. Grass goes only where three neighbouring columns share a grass-covered top tile at
 * the same height.
 */
using LibNoise;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Types;
using SignsOfLife.Prefabs.StaticPrefabs;
using System.Collections.Concurrent;
using SignsOfLife.Flora;

namespace SignsOfLife.Generators.Terrain
{
    class TG_NewEarth : TG_Old
    {
        //Absolute Adjustment From the Base values
        public static int TileOffset = 512;

        //Tile Data
        public static readonly int SOLID_GROUND_LEVEL = 210 + TileOffset;

        #region Constructor

        public TG_NewEarth(int seed, int mapWidth, int mapHeight)
            : base(MapGenType.NEW_EARTH, seed, mapWidth, mapHeight)
        {
        }

        #endregion

        public static void GenerateAndAddEscapePod(Map map)
        {
            SP_EscapePod prefab = new SP_EscapePod();

            int escapePodCenterX = map.GetNumCols() / 2;
            int escapePodTopY = map.GetHighestBlock(escapePodCenterX);
            int escapePodLeftX = escapePodCenterX - prefab.TileWidth / 2;
            int escapePodRightX = escapePodLeftX + prefab.TileWidth - 1;
            // A result below row 0 is clamped to row 0 on the next lines.
            int escapePodTopPrefabY = escapePodTopY - prefab.TileHeight + 2; //Get Prefab to be not flush with the top surface. It touches it by design here
            if (escapePodTopPrefabY < 0)
            {
                escapePodTopPrefabY = 0;
            }
            int escapePodBottomY = escapePodTopY - 1;
            // The probe columns sit two tiles outside each side of the pod. The loop below walks
            // both probes down from row escapePodTopY and ends only when both are solid. Example:
            // if the left probe is air for two rows and the right one is solid at once, step is 2
            // and the pod drops two rows.
            int leftMatCheckX = escapePodLeftX - 2;
            int rightMatCheckX = escapePodRightX + 2;
            Tile tileLeft = map.GetTileUnsafe(leftMatCheckX, escapePodBottomY + 1);
            Tile tileRight = map.GetTileUnsafe(rightMatCheckX, escapePodBottomY + 1);
            int step = 0;
            while (tileLeft.IsAir() || tileRight.IsAir())
            {
                step++;
                tileLeft = map.GetTileUnsafe(leftMatCheckX, escapePodBottomY + 1 + step);
                tileRight = map.GetTileUnsafe(rightMatCheckX, escapePodBottomY + 1 + step);
            }

            escapePodTopPrefabY += step;
            // The bottom row becomes escapePodTopY + step + 1. The cleared pixel rectangle covers
            // whole tiles from the pod's top-left tile through this row and the right column,
            // inclusive.
            escapePodBottomY = escapePodBottomY + step + 2;
            map.ClearBounds(new Vector2(escapePodLeftX * EnumUtils.TILE_SIZE, escapePodTopPrefabY * EnumUtils.TILE_SIZE), new Vector2(escapePodRightX * EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE, escapePodBottomY * EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE));
            map.AddStaticPrefab(prefab, new IntPoint(escapePodLeftX, escapePodTopPrefabY));

            prefab.SetState("destroyed", true, 0);
            int prefabBottomTileY = escapePodBottomY;
            // Each column of the pod's bottom row is set to the tile read one row lower with the
            // bounds-checked GetTileSafe, so that row takes on the ground below it.
            for (int prefabX = escapePodLeftX; prefabX <= escapePodRightX; prefabX++)
            {
                Tile matToMatchForEarth = map.GetTileSafe(prefabX, prefabBottomTileY + 1);
                map.SetTile(prefabX, prefabBottomTileY, matToMatchForEarth, false);
            }
        }

        public static void DistributeTallGrass(Map map)
        {
            // One tuft is placed per chunk of map width. A failed spot decrements i, so the loop
            // retries without limit until that many tufts are placed.
            int desiredGrassAmount = map.NumChunksWidth;
            int numWidthTiles = map.GetNumCols();
            for (int i = 0; i < desiredGrassAmount; i++)
            {
                int attempts = 0;
                int randomStartingX = MathUtils.random.Next(numWidthTiles);

                int topTileY = map.GetHighestBlock(randomStartingX);
                bool result = true;
                // Columns X to X+2 are checked, each index passed through LoopInt with the column
                // count. Every one must have its highest block at topTileY and a non-air,
                // grass-covered top tile.
                for (int j = randomStartingX; j <= randomStartingX + 2; j++)
                {
                    attempts++;
                    int index = MathUtils.LoopInt(numWidthTiles, j);
                    int highestBlock = map.GetHighestBlock(index);
                    if (topTileY != highestBlock)
                    {
                        result = false;
                        break;
                    }
                    Tile tileToTest = map.GetTileUnsafe(index, highestBlock);
                    if (tileToTest.IsAir() || tileToTest.CoveringType != CoveringType.GRASS)
                    {
                        result = false;
                        break;
                    }
                }

                if (!result)
                {
                    i--;
                    continue;
                }

                TallGrass grassEntity = new TallGrass();
                // With tile size T, X works out to X*T + T/2 + T minus half the grass width, which
                // centres the tuft on column X+1, the middle checked column. Y puts the tuft's
                // bottom on the top edge of row topTileY.
                grassEntity.Pos = new Vector2(randomStartingX * EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE / 2 + EnumUtils.TILE_SIZE - grassEntity.Width / 2, topTileY * EnumUtils.TILE_SIZE - grassEntity.Height);
                map.AddMobToWorld(grassEntity, true, false);
            }
        }
    }
}
