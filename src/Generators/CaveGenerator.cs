/*
 * Decorates an existing map region with larval features. It does not carve terrain. GenerateCave
 * hands the inclusive rectangle startPoint..endPoint to GenerateMobs. GenerateMobs visits every
 * solid tile inside that rectangle and the map. It gives the tile a LARVAL_OVERLAY covering when
 * an orthogonal neighbour in the rectangle is air. On hostile maps it also fills air directly
 * above or below a non-slope tile with larval background, and sometimes spawns a Pupa or LarvalEgg
 * there. DoPass is a separate cellular-automaton smoothing step on a byte grid, where 0 is open
 * and 20 is solid.
 */
using SignsOfLife.XML;

using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;

namespace SignsOfLife.Generators
{
    /// <summary>
    /// Every member is static, so the class keeps no per-instance state and callers never need an
    /// instance.
    /// </summary>
    class CaveGenerator
    {
        private static int NUM_PASSES = 5;
        private static double CHANCE_INITIAL_DIRT = 0.45;

        /// <summary>
        /// Both corners are inclusive. A rectangle that is partly off the map is accepted, because
        /// GenerateMobs clips each column and row against the map size.
        /// </summary>
        public static void GenerateCave(Map map, IntPoint startPoint, IntPoint endPoint)
        {
            GenerateMobs(map, startPoint, endPoint);
        }
        
        /// <summary>
        /// One smoothing generation over a [row, col] grid. The result is a new array and array1 is
        /// not modified, so passes can be chained by feeding each result back in.
        /// </summary>
        private static byte[,] DoPass(byte[,] array1, int width, int height)
        {
            byte[,] array2 = new byte[height, width];

            for (int h = 0; h < height; h++)
            {
                for (int k = 0; k < width; k++)
                {
                    // Prefilling every cell with 20 keeps the one-cell border solid, since the
                    // loop below never visits the first and last row or column.
                    array2[h, k] = 20;
                }
            }

            for (int row = 1; row < height - 1; row++)
            {
                for (int col = 1; col < width - 1; col++)
                {
                    int num = 0;
                    // Here y walks columns and x walks rows, so array1[x, y] is still [row, col].
                    // The 3x3 window includes the centre cell, so num runs from 0 to 9.
                    for (int y = col - 1; y <= col + 1; y++)
                    {
                        for (int x = row - 1; x <= row + 1; x++)
                        {
                            if (array1[x, y] != 0)
                            {
                                num++;
                            }
                        }
                    }

                    // Majority rule over nine cells. An open cell with 4 solid neighbours gives
                    // num 4 and becomes 0. With 5 solid neighbours it becomes 20. A solid cell
                    // counts itself, so it stays solid with only 4 solid neighbours.
                    if (num >= 5)
                    {
                        array2[row, col] = 20;
                    }
                    else
                    {
                        array2[row, col] = 0;
                    }
                }
            }
            return array2;
        }

        /// <summary>
        /// Walks columns in the outer loop and rows in the inner loop. Each tile is handled in two
        /// independent stages: the overlay covering first, then, on hostile maps, background and
        /// spawns.
        /// </summary>
        private static void GenerateMobs(Map map, IntPoint startPoint, IntPoint endPoint)
        {
            for (int col = startPoint.X; col <= endPoint.X; col++)
            {
                // Off-map columns and rows are skipped one at a time rather than clamping the loop
                // bounds. A rectangle entirely off the map therefore does nothing.
                if (col < 0 || col >= map.GetNumCols())
                {
                    continue;
                }
                for (int row = startPoint.Y; row <= endPoint.Y; row++)
                {
                    if (row < 0 || row >= map.GetNumRows())
                    {
                        continue;
                    }
                    Tile tile = map.GetTileUnsafe(col, row);
                    // Only solid tiles are decorated. Air cells next to them receive background
                    // and spawns through the solid tile's pass.
                    if (tile.IsAir())
                    {
                        continue;
                    }

                    // Emit larval overlay
                    if (tile.CoveringType != CoveringType.LARVAL_OVERLAY
                        && row - 1 >= startPoint.Y
                        && map.IsTileLocWithinBounds(col, row - 1))
                    {
                        // Every neighbour test is bounded by the rectangle as well as the map. A
                        // tile on the rectangle's edge is therefore never marked because of air
                        // that lies outside the rectangle.
                        Tile topTile = map.GetTileUnsafe(col, row - 1);
                        if (topTile.IsAir())
                        {
                            tile.CoveringType = CoveringType.LARVAL_OVERLAY;
                            map.SetTile(col, row, tile, true);
                        }
                    }

                    // Each of the four tests first checks whether the covering is already
                    // LARVAL_OVERLAY. Once one side marks the tile, the later sides are skipped,
                    // so SetTile runs at most once per tile in this stage. A tile that already had
                    // the overlay is not rewritten.
                    if (tile.CoveringType != CoveringType.LARVAL_OVERLAY
                        && row + 1 <= endPoint.Y
                        && map.IsTileLocWithinBounds(col, row + 1))
                    {
                        Tile bottomTile = map.GetTileUnsafe(col, row + 1);
                        if (bottomTile.IsAir())
                        {
                            tile.CoveringType = CoveringType.LARVAL_OVERLAY;
                            map.SetTile(col, row, tile, true);
                        }
                    }

                    if (tile.CoveringType != CoveringType.LARVAL_OVERLAY
                        && col - 1 >= startPoint.X
                        && map.IsTileLocWithinBounds(col - 1, row))
                    {
                        Tile leftTile = map.GetTileUnsafe(col - 1, row);
                        if (leftTile.IsAir())
                        {
                            tile.CoveringType = CoveringType.LARVAL_OVERLAY;
                            map.SetTile(col, row, tile, true);
                        }
                    }

                    if (tile.CoveringType != CoveringType.LARVAL_OVERLAY
                        && col + 1 <= endPoint.X
                        && map.IsTileLocWithinBounds(col + 1, row))
                    {
                        Tile rightTile = map.GetTileUnsafe(col + 1, row);
                        if (rightTile.IsAir())
                        {
                            tile.CoveringType = CoveringType.LARVAL_OVERLAY;
                            map.SetTile(col, row, tile, true);
                        }
                    }

                    // This stage runs whether or not the overlay stage just marked the tile. It
                    // needs a non-NONE Hostility and a tile that is not a slope.
                    if (map.Hostility != (int)MapHostility.NONE
                        && !tile.IsSlope
                        && row - 1 >= 0
                        && row - 1 >= startPoint.Y)
                    {
                        Tile topTile = map.GetTileUnsafe(col, row - 1);
                        if (topTile.IsAir())
                        {
                            // Tile config 600 is the background placed into the air cell directly
                            // above the solid tile.
                            Tile larvalBackground = new Tile(Config.GetTileConfigData(600));
                            map.SetModifiableBackgroundTile(col, row - 1, larvalBackground, false);

                            // 20% chance per qualifying tile. It also needs a second air cell two
                            // rows up. That row is checked only against the map's top edge, not
                            // startPoint.Y, so the spawn cell may lie above the rectangle.
                            if (MathUtils.random.NextDouble() < 0.2
                                && row - 2 >= 0)
                            {
                                // Put a pupa up top
                                Tile topTile2 = map.GetTileUnsafe(col, row - 2);
                                if (topTile2.IsAir())
                                {
                                    LivingEntity spawnEntity = null;
                                    // Next(0, 2) returns 0 or 1, so one of the two cases is chosen
                                    // with even odds.
                                    int idx = MathUtils.random.Next(0, 2);
                                    switch (idx)
                                    {
                                        case 0:
                                            spawnEntity = new Pupa();
                                            break;
                                        case 1:
                                            spawnEntity = new LarvalEgg();
                                            break;
                                    }
                                    if (spawnEntity != null)
                                    {
                                        if (MathUtils.random.NextDouble() < 0.5)
                                        {
                                            spawnEntity.IsFlipped = true;
                                        }
                                        // Centres the entity on the 32-pixel tile and rests its
                                        // bottom on the tile's top edge. Example: col 10, row 5,
                                        // Width 20, Height 24 gives X = 320 + 16 - 10 = 326 and Y
                                        // = 160 - 24 = 136.
                                        spawnEntity.X = (col * 32) + (32 / 2) - (spawnEntity.Width / 2);
                                        spawnEntity.Y = row * 32 - spawnEntity.Height;
                                        map.AddMobToWorld(spawnEntity, true, false);
                                    }
                                }
                            }
                        }

                        // The underside mirrors the top side with a lower 10% spawn chance. Here
                        // the bounds checked are the map's row count and endPoint.Y.
                        if (row + 1 < map.GetNumRows() && row + 1 <= endPoint.Y)
                        {
                            Tile bottomTile = map.GetTileUnsafe(col, row + 1);
                            if (bottomTile.IsAir())
                            {
                                Tile larvalBackground = new Tile(Config.GetTileConfigData(600));
                                // The copy placed below gets RotByte 2, while the copy placed
                                // above keeps the value it was constructed with.
                                larvalBackground.RotByte = 2;
                                map.SetModifiableBackgroundTile(col, row + 1, larvalBackground, false);

                                if (MathUtils.random.NextDouble() < 0.1
                                    && row + 2 < map.GetNumRows())
                                {
                                    if (map.GetTileUnsafe(col, row + 2).IsAir())
                                    {
                                        LivingEntity spawnEntity = null;
                                        int idx = MathUtils.random.Next(0, 2);
                                        switch (idx)
                                        {
                                            case 0:
                                                spawnEntity = new Pupa();
                                                break;
                                            case 1:
                                                spawnEntity = new LarvalEgg();
                                                break;
                                        }
                                        if (spawnEntity != null)
                                        {
                                            if (MathUtils.random.NextDouble() < 0.5)
                                            {
                                                spawnEntity.IsFlipped = true;
                                            }

                                            // Hang is called through the concrete type because the
                                            // entity is held as a LivingEntity. It runs before the
                                            // position is set and the entity is added to the
                                            // world.
                                            if (spawnEntity is Pupa)
                                            {
                                                (spawnEntity as Pupa).Hang();
                                            }
                                            else if (spawnEntity is LarvalEgg)
                                            {
                                                (spawnEntity as LarvalEgg).Hang();
                                            }
                                            spawnEntity.X = (col * 32) + (32 / 2) - (spawnEntity.Width / 2);
                                            // Puts the entity's top on the solid tile's bottom
                                            // edge so it hangs beneath it. For example, row 5
                                            // gives Y = 192.
                                            spawnEntity.Y = (row * 32) + 32;
                                            map.AddMobToWorld(spawnEntity, true, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
