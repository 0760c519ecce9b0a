using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.States;
using SignsOfLife.Utils;

namespace TerrainGeneratorShared.Pathfinding
{
  /// <summary>
  /// Tunnel routes for world generation: a path between two tiles that goes around the bounds
  /// already occupied by seated prefabs.
  /// </summary>
  public static class PathfindingHandler
  {
    private const int MARGIN = 32;

    /// <summary>
    /// Searches the box around both tiles, widened by MARGIN tiles and kept inside the map; returns
    /// the tiles from start to end, or null when no route exists.
    /// </summary>
    public static IntPoint[] FindPath(IntPoint start, IntPoint end, WorldGenDetails worldGenDetails)
    {
      int mapHeight = worldGenDetails.TerrainTileIDs.GetLength(0);
      int mapWidth = worldGenDetails.TerrainTileIDs.GetLength(1);
      int left = Math.Max(0, Math.Min(start.X, end.X) - MARGIN);
      int top = Math.Max(0, Math.Min(start.Y, end.Y) - MARGIN);
      int right = Math.Min(mapWidth - 1, Math.Max(start.X, end.X) + MARGIN);
      int bottom = Math.Min(mapHeight - 1, Math.Max(start.Y, end.Y) + MARGIN);

      MyPathNode[,] grid = new MyPathNode[right - left + 1, bottom - top + 1];
      for (int x = left; x <= right; x++)
      {
        for (int y = top; y <= bottom; y++)
        {
          bool isEndPoint = (x == start.X && y == start.Y) || (x == end.X && y == end.Y);
          grid[x - left, y - top] = new MyPathNode() { IsWall = !isEndPoint && worldGenDetails.IsTileOccupied(x, y), X = x, Y = y };
        }
      }

      IEnumerable<MyPathNode> path = new MySolver<MyPathNode, object>(grid).Search(
        new System.Drawing.Point(start.X - left, start.Y - top), new System.Drawing.Point(end.X - left, end.Y - top), null);
      return path == null ? null : path.Select(node => new IntPoint(node.X, node.Y)).ToArray();
    }
  }
}
