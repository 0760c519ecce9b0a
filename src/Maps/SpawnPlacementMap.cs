/*
 * Scans a map row by row from row 1, walking every column. For each row it prepares ten fall-path
 * lists; from row 2 on, each is seeded with the point (0, y − fallY). A tile that is not walkable
 * adds to a streak when the tile above it is air. Every column, walkable or not, reseeds all ten
 * lists.
 */
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Maps
{
    internal class SpawnPlacementMap
    {
        private static void ProcessMap(Map map)
        {
            int width = map.GetNumCols();
            int height = map.GetNumRows();
            const int fallTileHeight = 10;
            // Starting at 1 keeps the read of row y − 1 inside the map.
            for (int y = 1; y < height; y++)
            {
                List<IntPoint>[] fallpath = new List<IntPoint>[fallTileHeight];
                for (int fallY = 0; fallY < fallTileHeight; fallY++)
                {
                    fallpath[fallY] = new List<IntPoint>();
                    // This holds only from row 2, so row 1 gets empty lists. Low rows seed
                    // negative Y values, e.g. row 3 with fallY 9 gives −6.
                    if (y - 1 > 0)
                        fallpath[fallY].Add(new IntPoint(0, y - fallY));
                }
                int streak = 0;
                for (int x = 0; x < width; x++)
                {
                    if (!(map.IsTileWalkable(x, y)))
                    {
                        Tile tile = map.GetTileVeryUnsafe(x, y);
                        if (map.GetTileVeryUnsafe(x, y - 1).IsAir())
                            streak++;
                        for (int fallY = 0; fallY < fallTileHeight; fallY++)
                        {
                            fallpath[fallY] = new List<IntPoint>();
                            if (y - 1 > 0)
                                fallpath[fallY].Add(new IntPoint(0, y - fallY));
                        }
                        continue;
                    }
                    for (int fallY = 0; fallY < fallTileHeight; fallY++)
                    {
                        fallpath[fallY] = new List<IntPoint>();
                        if (y - 1 > 0)
                            fallpath[fallY].Add(new IntPoint(0, y - fallY));
                    }
                }
            }
        }
    }
}
