/*
 * Carves tunnels into a tile map. GenerateTunnelPoints bends a straight start-to-end line into a
 * jagged, ordered list of points by repeatedly splitting segments and pushing each midpoint
 * sideways. DigHole clears every tile whose centre lies within a pixel radius of a tile centre,
 * then deletes inventory items near that point. RoundCorners fills empty cells that sit in a
 * corner of tiles with ID 2 with a rotated tile built from config entry 50. All methods are static
 * and share no state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Tiles;
using SignsOfLife.Entities.Items;
using SignsOfLife.XML;

namespace SignsOfLife.Generators.Terrain
{
    class TunnelGenerator
    {
        /// <summary>
        /// Generates tunnel points
        /// </summary>
        public static List<Vector2> GenerateTunnelPoints(IMap map, Vector2 startPoint, Vector2 endPoint, int numGenerations, float maxOffset)
        {
            List<LineSegment> pts = new List<LineSegment>();
            pts.Add(new LineSegment(startPoint, endPoint));

            float offset = maxOffset;
            for (int g = 0; g < numGenerations; g++)
            {
                // copy all segments into new list
                List<LineSegment> tempPts = new List<LineSegment>();
                // Iterating over a copy lets the loop remove from and append to pts without
                // invalidating the enumerator.
                tempPts.AddRange(pts);
                // Each parent is removed from the front of pts and its two halves are appended to
                // the end, so the segments stay in path order. For example, [A] becomes [A1, A2]
                // and then [A1a, A1b, A2a, A2b]. Each generation doubles the count, so 3
                // generations give 8 segments.
                foreach (LineSegment pt in tempPts)
                {
                    // remove original segment
                    pts.Remove(pt);

                    // find mid point
                    Vector2 mid = Vector2.Lerp(pt.StartPoint, pt.EndPoint, 0.5f);
                    // offset mid point perpendicular to the segment
                    mid += GeomUtils.Perpendicular(Vector2.Normalize(pt.EndPoint - pt.StartPoint)) * MathUtils.RandomFloat(-offset, offset);

                    // create new points
                    LineSegment ls1 = new LineSegment(pt.StartPoint, mid);
                    // Both halves keep the parent's _alpha.
                    ls1._alpha = pt._alpha;
                    pts.Add(ls1);
                    LineSegment ls2 = new LineSegment(mid, pt.EndPoint);
                    ls2._alpha = pt._alpha;
                    pts.Add(ls2);
                }
                // The offset shrinks after every generation, so later splits move their midpoints
                // less and the path's overall shape stays close to the straight line.
                offset = offset / 2f;
            }

            // This works only because the segments are in path order and each one starts where the
            // previous one ends. The result has the start point plus one end point per segment, so
            // zero generations return just start and end.
            List<Vector2> points = new List<Vector2>();
            points.Add(startPoint);
            foreach (LineSegment pt in pts)
            {
                points.Add(pt.EndPoint);
            }

            return points;
        }


        public static void RoundCorners(IMap map, int tileX, int tileY, int tileRadius, float pixelRadius)
        {
            int mapWidth = map.GetNumCols();
            int mapHeight = map.GetNumRows();
            TileData tile = Config.GetTileConfigData(50);

            // The x range wraps around the map width through LoopInt, while rows outside the map
            // are skipped.
            for (int _x = (tileX - tileRadius) ; _x <= (tileX + tileRadius) ; _x++)
            for (int _y = (tileY - tileRadius) ; _y <= (tileY + tileRadius) ; _y++)
            {
                if (_y < 0 || _y >= mapHeight)
                    continue;

                int x = MathUtils.LoopInt(mapWidth, _x);

                // Only empty cells can receive a corner tile.
                if (map.GetTileUnsafe(x, _y) != null)
                    continue;

                ITile _N = _y > 0 ? map.GetTileUnsafe(x, _y - 1) : null;
                ITile _S = _y < mapHeight - 1 ? map.GetTileUnsafe(x, _y + 1) : null;
                // _E reads the cell to the left (x-1) and _W reads the cell to the right (x+1),
                // both wrapping at the map edges.
                ITile _E = map.GetTileUnsafe(MathUtils.LoopInt(mapWidth, x - 1), _y);
                ITile _W = map.GetTileUnsafe(MathUtils.LoopInt(mapWidth, x + 1), _y);

                // North takes priority. If north is ID 2 but neither side is, south is not checked
                // and the cell stays empty. Rotations are: north+left 2, north+right 3, south+left
                // 1, south+right 0.
                if (_N != null && _N.TileID == 2)
                {
                    if (_E != null && _E.TileID == 2)
                    {
                        map.SetTile(_x, _y, new Tile(tile) { RotByte = 2 }, true);
                    }
                    else if (_W != null && _W.TileID == 2)
                    {
                        map.SetTile(_x, _y, new Tile(tile) { RotByte = 3 }, true);
                    }
                }
                else if (_S != null && _S.TileID == 2)
                {
                    if (_E != null && _E.TileID == 2)
                    {
                        map.SetTile(_x, _y, new Tile(tile) { RotByte = 1 }, true);
                    }
                    else if (_W != null && _W.TileID == 2)
                    {
                        map.SetTile(_x, _y, new Tile(tile) { RotByte = 0 }, true);
                    }
                }
            }
            
        }


        public static void DigHole(IMap map, int tileX, int tileY, int tileRadius, float pixelRadius)
        {
            // Tiles are 32 pixels wide, so +16 gives a tile centre.
            Vector2 mainPt = new Vector2((float)(tileX * 32 + 16),
                (float)(tileY * 32 + 16));

            for (int x = tileX - tileRadius ; x <= (tileX + tileRadius) ; x++)
            for (int y = tileY - tileRadius ; y <= (tileY + tileRadius) ; y++)
            {
                Vector2 pt = new Vector2((float)(x * 32 + 16),
                    (float)(y * 32 + 16));

                // With tileRadius 2 and pixelRadius 48, a side neighbour at 32 and a diagonal one
                // at about 45.3 are cleared, but a tile two cells away at 64 is kept.
                if (GeomUtils.distance(mainPt.X, mainPt.Y, pt.X, pt.Y) <= pixelRadius)
                    map.SetTile(x, y, null, true);
            }

            // Destroy items in range
            foreach (Chunk c in map.GetChunkAndSurroundingChunks(mainPt))
            {
                // The loop runs backwards so RemoveAt does not shift items that have not yet been
                // checked.
                for (int i = c.InventoryItems.Count-1 ; i >= 0 ; i--)
                {
                    InventoryItem item = c.InventoryItems[i];
                    int w = item.Width;
                    if (w < item.Height) w = item.Height;
                    // The radius is widened by the item's larger dimension, so large items that
                    // only overlap the hole are removed too.
                    if (GeomUtils.isWithin(mainPt, new Vector2(item.X + item.Width / 2, item.Y + item.Height / 2), pixelRadius + w))
                    {
                        c.InventoryItems.RemoveAt(i);
                    }
                }
            }
        }
    }
}
