/*
 * Finds a shortest path on a rectangular grid with A*. Straight steps cost 10 and diagonal steps
 * cost 14, and the octile distance on the same costs estimates what remains. Search keeps per-cell
 * cost, parent and closed arrays sized to the grid and takes the lowest estimate from a
 * PriorityQueue. On reaching the end it follows the parent links back through BuildPath.
 * Walkability comes from each node's IsWalkable with the caller's context, through IsOpen, which
 * also rejects coordinates outside the grid.
 */
using System;
using System.Collections.Generic;
using SignsOfLife.Utils;
using Point = System.Drawing.Point;

namespace SignsOfLife.States
{
    /// <summary>
    /// A* over a grid of nodes, moving to the eight neighbours (diagonals only where both sides are
    /// open). Search returns the nodes from start to end, or null when the end can't be reached.
    /// </summary>
    public class MySolver<TPathNode, TUserContext> where TPathNode : IPathNode<TUserContext>
    {
        private const int STRAIGHT_COST = 10, DIAGONAL_COST = 14;

        private readonly TPathNode[,] _grid;
        private readonly int _width, _height;

        public MySolver(TPathNode[,] grid)
        {
            _grid = grid;
            // Dimension 0 is x and dimension 1 is y, so nodes are read as grid[x, y].
            _width = grid.GetLength(0);
            _height = grid.GetLength(1);
        }

        public IEnumerable<TPathNode> Search(Point start, Point end, TUserContext userContext)
        {
            // A start or end that is off the grid or blocked returns null before any arrays are
            // made.
            if (!IsOpen(start.X, start.Y, userContext) || !IsOpen(end.X, end.Y, userContext))
                return null;

            int[,] cost = new int[_width, _height];
            Point[,] cameFrom = new Point[_width, _height];
            bool[,] closed = new bool[_width, _height];
            // int.MaxValue marks unreached cells, so the first real cost always passes the newCost
            // < cost test.
            for (int x = 0; x < _width; x++)
                for (int y = 0; y < _height; y++)
                    cost[x, y] = int.MaxValue;

            PriorityQueue<Point, int> open = new PriorityQueue<Point, int>();
            cost[start.X, start.Y] = 0;
            open.Enqueue(start, Heuristic(start, end));

            while (open.Count > 0)
            {
                Point current = open.Dequeue();
                // A cell can be queued again when a cheaper cost turns up later. The older copies
                // come out after the cell is closed and are skipped here instead of being removed
                // from the queue.
                if (closed[current.X, current.Y])
                    continue;
                // The end is tested when it is taken from the queue, not when it is queued, so its
                // cost is final before the path is built.
                if (current == end)
                    return BuildPath(cameFrom, start, end);
                closed[current.X, current.Y] = true;

                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        if (dx == 0 && dy == 0)
                            continue;
                        int nx = current.X + dx, ny = current.Y + dy;
                        if (!IsOpen(nx, ny, userContext) || closed[nx, ny])
                            continue;
                        // No corner cutting: a step from (2,2) to (3,3) needs both (3,2) and (2,3)
                        // open.
                        if (dx != 0 && dy != 0 && (!IsOpen(current.X + dx, current.Y, userContext) || !IsOpen(current.X, current.Y + dy, userContext)))
                            continue;

                        int newCost = cost[current.X, current.Y] + (dx != 0 && dy != 0 ? DIAGONAL_COST : STRAIGHT_COST);
                        if (newCost < cost[nx, ny])
                        {
                            cost[nx, ny] = newCost;
                            cameFrom[nx, ny] = current;
                            Point next = new Point(nx, ny);
                            open.Enqueue(next, newCost + Heuristic(next, end));
                        }
                    }
                }
            }

            return null;
        }

        private bool IsOpen(int x, int y, TUserContext userContext)
        {
            return x >= 0 && y >= 0 && x < _width && y < _height && _grid[x, y].IsWalkable(userContext);
        }

        private static int Heuristic(Point a, Point b)
        {
            int dx = Math.Abs(a.X - b.X), dy = Math.Abs(a.Y - b.Y);
            // For dx 5 and dy 2 this gives 10*5 + 4*2 = 58, the exact cost of two diagonal and
            // three straight steps on an open grid, so it never overestimates.
            return STRAIGHT_COST * Math.Max(dx, dy) + (DIAGONAL_COST - STRAIGHT_COST) * Math.Min(dx, dy);
        }

        private List<TPathNode> BuildPath(Point[,] cameFrom, Point start, Point end)
        {
            List<TPathNode> path = new List<TPathNode>();
            // Walks cameFrom back from the end to the start, then adds the start and reverses the
            // list. When start equals end, the result is a one-node list.
            for (Point p = end; p != start; p = cameFrom[p.X, p.Y])
                path.Add(_grid[p.X, p.Y]);
            path.Add(_grid[start.X, start.Y]);
            path.Reverse();
            return path;
        }
    }
}
