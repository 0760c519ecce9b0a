/*
 * Produces a bolt path as an ordered list of segments running from start to end. Both public
 * overloads pass only start, end, generations and offset to the private builder, so they give the
 * same kind of result. Zero generations return the single straight segment.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using TerrainGeneratorShared;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Jagged bolt paths by midpoint displacement: each generation splits every segment and moves
    /// the new midpoint sideways by up to the offset, which halves every generation.
    /// </summary>
    static class LightningBolt
    {
        public static List<LineSegment> BuildBolt(Map map, Vector2 start, Vector2 end, int generations, float offset)
        {
            return BuildBolt(start, end, generations, offset);
        }

        public static List<LineSegment> BuildBolt(Vector2 start, Vector2 end, int generations, float offset, WorldGenDetails worldGenDetails)
        {
            return BuildBolt(start, end, generations, offset);
        }

        private static List<LineSegment> BuildBolt(Vector2 start, Vector2 end, int generations, float offset)
        {
            List<LineSegment> segments = new List<LineSegment> { new LineSegment(start, end) };
            for (int g = 0; g < generations; g++)
            {
                // Each generation exactly doubles the list, so n generations give 2^n segments; 3
                // generations give 8.
                List<LineSegment> split = new List<LineSegment>(segments.Count * 2);
                foreach (LineSegment segment in segments)
                {
                    Vector2 mid = Vector2.Lerp(segment.StartPoint, segment.EndPoint, 0.5f);
                    // A zero-length segment has no direction to normalize, so its midpoint stays
                    // in place.
                    if (segment.EndPoint != segment.StartPoint)
                        mid += GeomUtils.Perpendicular(Vector2.Normalize(segment.EndPoint - segment.StartPoint)) * MathUtils.RandomFloat(-offset, offset);
                    split.Add(new LineSegment(segment.StartPoint, mid));
                    split.Add(new LineSegment(mid, segment.EndPoint));
                }
                segments = split;
                // An offset of 8 over three generations allows shifts of up to 8, then 4, then 2.
                offset /= 2f;
            }
            return segments;
        }
    }
}
