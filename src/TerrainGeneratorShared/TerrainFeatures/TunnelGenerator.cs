/*
 * Chooses where a tunnel should end and carves it into the world's terrain tile grid.
 * GetTargetTileLocation turns an emit tile and a TunnelDetail into a target tile. DigTunnel then
 * dispatches on TunnelDigType to a routine that builds a list of pixel-space dig points: straight
 * steps, a midpoint-displaced polyline, a steering wander, or curved arcs joined by a pathfound
 * route. That routine works out the minimum and maximum radius and passes the points to DigPoints.
 * DigPoints clears circular holes in WorldGenDetails.TerrainTileIDs and then decorates around
 * them, wrapping columns across the map width and clipping rows to the map height. Random choices
 * come from the shared MathUtils.Random, so results depend on its state and on the order of calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TerrainGeneratorShared.Prefabs;
using TerrainGeneratorShared.WorldGenPasses;
using SignsOfLife.Utils;

namespace TerrainGeneratorShared.TerrainFeatures
{
    /// <summary>
    /// Holds no state of its own: every member is static, and all terrain changes go through the
    /// caller's WorldGenDetails tile arrays or the tileIDs array passed in.
    /// </summary>
    class TunnelGenerator
    {
        /// <summary>
        /// Resolves where a tunnel should end, in tile coordinates, from the emit tile and the
        /// tunnel's TunnelTargetType. Angle targets are pure geometry and prefab targets read
        /// placed prefabs. Surface and world targets run a best-of-N random search that favours
        /// tiles far from the nearest occupied rectangle. Angle and prefab results are not clamped
        /// to the map; only GetRandTargetX and GetRandTargetY clamp their draws.
        /// </summary>
        public static IntPoint GetTargetTileLocation(IntPoint globalEmitTileLoc, TunnelDetail tunnelDetail, WorldGenDetails worldGenDetails, int mapWidth, int mapHeight)
        {
            // Pixel centre of the emit tile, used as the origin for angle projection and prefab
            // lookup; with 16-pixel tiles, tile (3, 5) gives (56, 88).
            Vector2 startWorldPos = new Vector2(globalEmitTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.TILE_WIDTH / 2, globalEmitTileLoc.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.TILE_HEIGHT / 2);
            Vector2 targetWorldPos;
            switch (tunnelDetail.TunnelTargetType)
            {
                case TunnelTargetType.ANGLE_DEGREE:
                    // Unit vector for the configured angle; TunnelTileDistance is converted to
                    // pixels with TILE_WIDTH on both axes before projecting.
                    Vector2 v = GeomUtils.angleDegToVector(tunnelDetail.TunnelAngleDegrees);
                    targetWorldPos = startWorldPos + v * tunnelDetail.TunnelTileDistance * TerrainGenerator.TILE_WIDTH;
                    // Back to tiles by casting, which truncates toward zero, so a projected pixel
                    // at -5 lands in tile 0 rather than -1.
                    return new IntPoint((int)(targetWorldPos.X / TerrainGenerator.TILE_WIDTH), (int)(targetWorldPos.Y / TerrainGenerator.TILE_HEIGHT));
                case TunnelTargetType.PREFAB_LOCATION:
                    // Nearest placed prefab with the given name, measured from the emit pixel; the
                    // configured tile offsets are added to its WorldPlacementX and WorldPlacementY
                    // as they stand.
                    PrefabPlacementData prefabPlacementData = worldGenDetails.GetClosestSeatedPrefabDataByName(startWorldPos, tunnelDetail.TunnelTargetPrefabName);
                    return new IntPoint(prefabPlacementData.WorldPlacementX + tunnelDetail.TunnelTargetOffsetX, prefabPlacementData.WorldPlacementY + tunnelDetail.TunnelTargetOffsetY);
                case TunnelTargetType.SURFACE_LOCATION:
                    // Surface targets: draw a random column and read its highest tile from the
                    // attached height pass. Over AvoidOccupiedRectsAttempts draws, keep the one
                    // whose nearest occupied rectangle is farthest away.
                    int randTargetTileX = GetRandTargetX(tunnelDetail, globalEmitTileLoc, mapWidth, mapHeight);
                    // The attached pass, looked up by AttachedWGPUUID, must be a WGP_SimplexHeight
                    // because only that type supplies CalculateHighestTileYAtX; any other type
                    // throws.
                    WGP_SimplexHeight wgpSimplexHeight = worldGenDetails.GetWorldGenPassByUUID(tunnelDetail.AttachedWGPUUID) as WGP_SimplexHeight;
                    if (wgpSimplexHeight == null)
                        throw new Exception();

                    // Starting at float.MinValue guarantees the first sampled candidate is kept;
                    // with zero attempts the loop is skipped and the default IntPoint is returned.
                    float maxDistance = float.MinValue;
                    IntPoint maxDistancePoint = new IntPoint();
                    for (int i = 0; i < tunnelDetail.AvoidOccupiedRectsAttempts; i++)
                    {
                        // Y comes from the height pass, so each candidate sits on the surface of
                        // its column.
                        int calculatedTileY = wgpSimplexHeight.CalculateHighestTileYAtX(randTargetTileX);
                        Vector2 targetPos = new Vector2(randTargetTileX * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, calculatedTileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
                        Rectangle occupiedRect = worldGenDetails.GetClosestOccupiedRect(targetPos);
                        // The occupied rectangle is read in tile units. Its centre tile is X +
                        // Width / 2 with integer division, moved to that tile's pixel centre; for
                        // example X = 10 and Width = 5 give tile 12.
                        Vector2 rectPos = new Vector2((occupiedRect.X + occupiedRect.Width / 2) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, (occupiedRect.Y + occupiedRect.Height / 2) * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
                        float distance = GeomUtils.distance(targetPos, rectPos);
                        // Strictly greater, so on a tie the earlier candidate is kept.
                        if (distance > maxDistance)
                        {
                            maxDistance = distance;
                            maxDistancePoint.X = randTargetTileX;
                            maxDistancePoint.Y = calculatedTileY;
                        }

                        // The next column is drawn at the end of the iteration, so exactly one
                        // draw precedes each attempt.
                        randTargetTileX = GetRandTargetX(tunnelDetail, globalEmitTileLoc, mapWidth, mapHeight);
                    }

                    return maxDistancePoint;
                // World targets pick both coordinates at random within the configured windows and
                // reject occupied tiles outright. They then keep the free candidate farthest from
                // its nearest occupied rectangle.
                case TunnelTargetType.WORLD_LOCATION:
                    {
                        int randTargetTileY;
                        // These locals were declared in the SURFACE_LOCATION section, and switch
                        // sections share one scope, so they are reset here rather than redeclared.
                        maxDistance = float.MinValue;
                        maxDistancePoint = new IntPoint();

                        randTargetTileX = GetRandTargetX(tunnelDetail, globalEmitTileLoc, mapWidth, mapHeight);
                        randTargetTileY = GetRandTargetY(tunnelDetail, globalEmitTileLoc, mapWidth, mapHeight);
                        for (int i = 0; i < tunnelDetail.AvoidOccupiedRectsAttempts; i++)
                        {
                            // Rerolls both coordinates until IsTileOccupied reports a free tile,
                            // so the X and Y windows must contain at least one free tile for this
                            // to finish.
                            while (worldGenDetails.IsTileOccupied(randTargetTileX, randTargetTileY))
                            {
                                randTargetTileX = GetRandTargetX(tunnelDetail, globalEmitTileLoc, mapWidth, mapHeight);
                                randTargetTileY = GetRandTargetY(tunnelDetail, globalEmitTileLoc, mapWidth, mapHeight);
                            }

                            Vector2 position = new Vector2(randTargetTileX * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, randTargetTileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
                            Rectangle occupiedRect = worldGenDetails.GetClosestOccupiedRect(position);
                            Vector2 rectPos = new Vector2((occupiedRect.X + occupiedRect.Width / 2) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, (occupiedRect.Y + occupiedRect.Height / 2) * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
                            float distance = GeomUtils.distance(position, rectPos);
                            if (distance > maxDistance)
                            {
                                maxDistance = distance;
                                maxDistancePoint.X = randTargetTileX;
                                maxDistancePoint.Y = randTargetTileY;
                            }

                            // Only X is redrawn for the next attempt; Y keeps its value unless the
                            // occupancy loop rerolls it.
                            randTargetTileX = GetRandTargetX(tunnelDetail, globalEmitTileLoc, mapWidth, mapHeight);
                        }

                        return maxDistancePoint;
                    }
                // Returns a default IntPoint without reading any of the inputs.
                case TunnelTargetType.AVAILABLE:
                    return new IntPoint();
            }

            // Reached for any TunnelTargetType value without a case above.
            throw new Exception();
        }

        /// <summary>
        /// Draws a target column. When neither relative X percent equals -999, the window is placed
        /// relative to the emitter's fractional X position. Otherwise StartPercentX and EndPercentX
        /// give an absolute window. The draw is then clamped into [0, mapWidth - 1] rather than
        /// wrapped.
        /// </summary>
        private static int GetRandTargetX(TunnelDetail tunnelDetail, IntPoint globalEmitTileLoc, int mapWidth, int mapHeight)
        {
            int randTargetTileX;
            if (tunnelDetail.RelativeStartPercentX != -999 && tunnelDetail.RelativeEndPercentX != -999)
            {
                // Example: mapWidth 1000 and emitter X 250 give 0.25; relative percents -0.25 and
                // 0.25 produce a window of columns 0 to 500.
                double globalEmitPercentX = (double)globalEmitTileLoc.X / mapWidth;
                double startPercentX = globalEmitPercentX + tunnelDetail.RelativeStartPercentX;
                double endPercentX = globalEmitPercentX + tunnelDetail.RelativeEndPercentX;
                randTargetTileX = MathUtils.Random.Next((int)(startPercentX * mapWidth), (int)(endPercentX * mapWidth));
            }
            else
                randTargetTileX = MathUtils.Random.Next((int)(tunnelDetail.StartPercentX * mapWidth), (int)(tunnelDetail.EndPercentX * mapWidth));

            // Windows that reach past either edge are clamped, so off-map draws pile up on column
            // 0 or on mapWidth - 1.
            if (randTargetTileX < 0)
                randTargetTileX = 0;
            if (randTargetTileX >= mapWidth)
                randTargetTileX = mapWidth - 1;
            return randTargetTileX;
        }
        /// <summary>
        /// Same scheme as GetRandTargetX but for rows. The relative window is used only when both
        /// relative Y percents are non-zero, and the result is clamped into [0, mapHeight - 1].
        /// </summary>
        private static int GetRandTargetY(TunnelDetail tunnelDetail, IntPoint globalEmitTileLoc, int mapWidth, int mapHeight)
        {
            int randTargetTileY;
            if (tunnelDetail.RelativeStartPercentY != 0 && tunnelDetail.RelativeEndPercentY != 0)
            {
                // Example: mapHeight 400 and emitter Y 100 give 0.25; relative percents 0.25 and
                // 0.5 produce rows 200 to 300.
                double globalEmitPercentY = (double)globalEmitTileLoc.Y / mapHeight;
                double startPercentY = globalEmitPercentY + tunnelDetail.RelativeStartPercentY;
                double endPercentY = globalEmitPercentY + tunnelDetail.RelativeEndPercentY;
                randTargetTileY = MathUtils.Random.Next((int)(startPercentY * mapHeight), (int)(endPercentY * mapHeight));
            }
            else
                randTargetTileY = MathUtils.Random.Next((int)(tunnelDetail.StartPercentY * mapHeight), (int)(tunnelDetail.EndPercentY * mapHeight));

            if (randTargetTileY < 0)
                randTargetTileY = 0;
            if (randTargetTileY >= mapHeight)
                randTargetTileY = mapHeight - 1;
            return randTargetTileY;
        }
        /// <summary>
        /// Entry point for carving: logs the endpoints, then hands off by TunnelDigType.
        /// endTunnelDetail is read only by the pathfinding variant, which uses its angle for the
        /// approach arc at the far end. A dig type without a case here digs nothing.
        /// </summary>
        public static void DigTunnel(short[,] tileIDs, IntPoint startTileLoc, IntPoint endTileLoc, int mapWidth, int mapHeight, TunnelDetail tunnelDetail, TunnelDetail endTunnelDetail, WorldGenDetails worldGenDetails)
        {
            System.Console.WriteLine("Digging Tunnel from (" + startTileLoc.X + ", " + startTileLoc.Y + ") to (" + endTileLoc.X + ", " + endTileLoc.Y + ")");
            switch (tunnelDetail.TunnelDigType)
            {
                case TunnelDigType.STRAIGHT_LINE:
                    Dig_StraightLine(tileIDs, startTileLoc, endTileLoc, mapWidth, mapHeight, tunnelDetail, worldGenDetails);
                    break;
                case TunnelDigType.TUNNEL:
                    Dig_Tunnel(tileIDs, startTileLoc, endTileLoc, mapWidth, mapHeight, tunnelDetail, worldGenDetails);
                    break;
                case TunnelDigType.DUGLETTE_TUNNEL:
                    Dig_DugletteTunnel(worldGenDetails, tunnelDetail, startTileLoc, endTileLoc, mapWidth, mapHeight);
                    break;
                case TunnelDigType.PATHFIND_TUNNEL:
                    Dig_PathfindTunnel(worldGenDetails, tunnelDetail, endTunnelDetail, startTileLoc, endTileLoc, mapWidth, mapHeight);
                    break;
            }
        }
        /// <summary>
        /// Carves a straight band by drawing Bresenham lines between matched start and end tiles.
        /// Index 0 holds the centreline endpoints; each radius step adds a right pair at the odd
        /// index and a left pair at the even index, shifted along the perpendicular of the
        /// start-to-end direction. Cells are zeroed directly in tileIDs with X wrapped, with no
        /// tapering, ignore list or decoration.
        /// </summary>
        private static void Dig_StraightLine2(short[,] tileIDs, IntPoint startTileLoc, IntPoint endTileLoc, int mapWidth, int mapHeight, TunnelDetail tunnelDetail, WorldGenDetails worldGenDetails)
        {
            Vector2 startPos = new Vector2(startTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.TILE_WIDTH / 2, startTileLoc.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.TILE_HEIGHT / 2);
            Vector2 endPos = new Vector2(endTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.TILE_WIDTH / 2, endTileLoc.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.TILE_HEIGHT / 2);

            Vector2 perpendicularVector = GeomUtils.Perpendicular(GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(startPos, endPos)));
            // Length 1 + 2 × TunnelTileRadius: the centreline plus one right and one left line per
            // radius step, so radius 2 gives 5 lines.
            IntPoint[] firstBresPoints = new IntPoint[1 + (tunnelDetail.TunnelTileRadius * 2)];
            IntPoint[] lastBresPoints = new IntPoint[1 + (tunnelDetail.TunnelTileRadius * 2)];
            firstBresPoints[0] = startTileLoc;
            lastBresPoints[0] = endTileLoc;
            for (int i = 1; i <= tunnelDetail.TunnelTileRadius; i++)
            {
                Vector2 tmpStartRightPos = (startPos + perpendicularVector * TerrainGenerator.TILE_WIDTH);
                Vector2 tmpStartLeftPos = (startPos - perpendicularVector * TerrainGenerator.TILE_WIDTH);
                IntPoint tmpStartRightTilePos = new IntPoint((int)(tmpStartRightPos.X / TerrainGenerator.TILE_WIDTH), (int)(tmpStartRightPos.Y / TerrainGenerator.TILE_HEIGHT));
                IntPoint tmpStartLeftTilePos = new IntPoint((int)(tmpStartLeftPos.X / TerrainGenerator.TILE_WIDTH), (int)(tmpStartLeftPos.Y / TerrainGenerator.TILE_HEIGHT));

                Vector2 tmpEndRightPos = (endPos + perpendicularVector * TerrainGenerator.TILE_WIDTH);
                Vector2 tmpEndLeftPos = (endPos - perpendicularVector * TerrainGenerator.TILE_WIDTH);
                IntPoint tmpEndRightTilePos = new IntPoint((int)(tmpEndRightPos.X / TerrainGenerator.TILE_WIDTH), (int)(tmpEndRightPos.Y / TerrainGenerator.TILE_HEIGHT));
                IntPoint tmpEndLeftTilePos = new IntPoint((int)(tmpEndLeftPos.X / TerrainGenerator.TILE_WIDTH), (int)(tmpEndLeftPos.Y / TerrainGenerator.TILE_HEIGHT));

                firstBresPoints[i * 2 - 1] = (tmpStartRightTilePos);
                firstBresPoints[i * 2] = (tmpStartLeftTilePos);

                lastBresPoints[i * 2 - 1] = (tmpEndRightTilePos);
                lastBresPoints[i * 2] = (tmpEndLeftTilePos);
            }

            {
                int bresPointsCount = firstBresPoints.Length;
                for (int bresIndex = 0; bresIndex < bresPointsCount; bresIndex++)
                {
                    IntPoint start = firstBresPoints[bresIndex];
                    IntPoint end = lastBresPoints[bresIndex];
                    foreach (IntPoint tilePoint in GeomUtils.bresenham2d(start.X, start.Y, end.X, end.Y))
                    {
                        int tilePointX = MathUtils.LoopInt(mapWidth, tilePoint.X);
                        // Rows are indexed first, matching the [y, x] layout used for the terrain
                        // arrays elsewhere in this class.
                        tileIDs[tilePoint.Y, tilePointX] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Steps 32 pixels at a time from the start tile's centre along TunnelAngleDegrees; the end
        /// tile only fixes how many steps are taken. The start position itself is not a dig point.
        /// </summary>
        private static void Dig_StraightLine(short[,] tileIDs, IntPoint startTileLoc, IntPoint endTileLoc, int mapWidth, int mapHeight, TunnelDetail tunnelDetail, WorldGenDetails worldGenDetails)
        {
            Vector2 startPos = new Vector2(startTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.TILE_WIDTH / 2, startTileLoc.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.TILE_HEIGHT / 2);
            Vector2 endPos = new Vector2(endTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.TILE_WIDTH / 2, endTileLoc.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.TILE_HEIGHT / 2);

            int lengthIterations = 32;
            // Truncated step count: a 100-pixel gap gives 3 points at 32, 64 and 96 pixels along
            // the angle, and a gap under 32 pixels gives none.
            int numIterations = (int)(GeomUtils.distance(startPos, endPos) / lengthIterations);
            Vector2 advancingPos = new Vector2(startPos.X, startPos.Y);
            Vector2 v = GeomUtils.angleDegToVector(tunnelDetail.TunnelAngleDegrees);
            List<Vector2> digPoints = new List<Vector2>();
            for (int i = 0; i < numIterations; i++)
            {
                advancingPos += (v * lengthIterations);
                digPoints.Add(new Vector2(advancingPos.X, advancingPos.Y));
            }

            int maxTunnelTileRadius = tunnelDetail.MaxTunnelTileRadius;
            int minTunnelTileRadius = tunnelDetail.MinTunnelTileRadius;
            // When both are zero no taper is configured, so TunnelTileRadius is used at both ends.
            // DigPoints takes its ranges in pixels, hence the TILE_WIDTH scaling.
            if (maxTunnelTileRadius == 0 && minTunnelTileRadius == 0)
            {
                maxTunnelTileRadius = tunnelDetail.TunnelTileRadius;
                minTunnelTileRadius = tunnelDetail.TunnelTileRadius;
            }
            DigPoints(digPoints, mapWidth, mapHeight, tunnelDetail.TunnelTileRadius, maxTunnelTileRadius * TerrainGenerator.TILE_WIDTH, minTunnelTileRadius * TerrainGenerator.TILE_WIDTH, worldGenDetails, tunnelDetail);
        }
        /// <summary>
        /// Digs along a jagged polyline from GenerateTunnelPoints, which applies midpoint
        /// displacement between the two tile centres. It uses the same radius fallback and
        /// DigPoints call as the straight variant.
        /// </summary>
        private static void Dig_Tunnel(short[,] tileIDs, IntPoint startTileLoc, IntPoint endTileLoc, int mapWidth, int mapHeight, TunnelDetail tunnelDetail, WorldGenDetails worldGenDetails)
        {
            List<Vector2> digPoints = GenerateTunnelPoints(startTileLoc.X, startTileLoc.Y, endTileLoc.X, endTileLoc.Y);

            int maxTunnelTileRadius = tunnelDetail.MaxTunnelTileRadius;
            int minTunnelTileRadius = tunnelDetail.MinTunnelTileRadius;
            if (maxTunnelTileRadius == 0 && minTunnelTileRadius == 0)
            {
                maxTunnelTileRadius = tunnelDetail.TunnelTileRadius;
                minTunnelTileRadius = tunnelDetail.TunnelTileRadius;
            }
            DigPoints(digPoints, mapWidth, mapHeight, tunnelDetail.TunnelTileRadius, maxTunnelTileRadius * TerrainGenerator.TILE_WIDTH, minTunnelTileRadius * TerrainGenerator.TILE_WIDTH, worldGenDetails, tunnelDetail);
        }
        /// <summary>
        /// Walks 32-pixel steps from the start tile's centre, first along TunnelAngleDegrees. After
        /// each step it re-aims at the end tile plus a random wander, stopping within 48 pixels
        /// (1.5 steps) of the end tile's centre. The wander shrinks with the fraction of the
        /// original distance still to go, so the path meanders early and homes in near the end.
        /// </summary>
        private static void Dig_DugletteTunnel(WorldGenDetails worldGenDetails, TunnelDetail tunnelDetail, IntPoint startTileLoc, IntPoint endTileLoc, int mapWidth, int mapHeight)
        {
            double aimAngle = GeomUtils.getAimAngleDeg(startTileLoc.X, startTileLoc.Y, endTileLoc.X, endTileLoc.Y);

            Vector2 endPos = new Vector2(endTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, endTileLoc.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);

            int lengthIterations = 32;

            IntPoint advancingTilePos = new IntPoint(startTileLoc.X, startTileLoc.Y);
            Vector2 advancingPos = new Vector2(advancingTilePos.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, advancingTilePos.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);

            Vector2 v = GeomUtils.angleDegToVector(tunnelDetail.TunnelAngleDegrees);

            List<Vector2> digPoints = new List<Vector2>();
            // swayBias makes a bounded random walk between 0 and 1: it moves by up to 0.025 per
            // step and reverses at either bound. This gives the wander a slowly drifting sideways
            // bias, and its starting direction is a coin flip.
            float swayBias = 0f;
            bool swayIncreasing = MathUtils.Random.NextDouble() < 0.5;
            // Original straight-line distance, the denominator for remainingPercent; if the start
            // is already within 48 pixels of the end, the loop never runs and nothing is dug.
            float checkDist = GeomUtils.distance(advancingPos, endPos);
            while (!GeomUtils.isWithin(advancingPos, endPos, lengthIterations * 1.5f))
            {
                if (swayIncreasing)
                {
                    swayBias += (float)(MathUtils.Random.NextDouble() * 0.025);
                    if (swayBias > 1f)
                    {
                        swayBias = 1f;
                        swayIncreasing = false;
                    }
                }
                else
                {
                    swayBias -= (float)(MathUtils.Random.NextDouble() * 0.025);
                    if (swayBias < 0f)
                    {
                        swayBias = 0f;
                        swayIncreasing = true;
                    }
                }

                Vector2 nextPos = advancingPos + v * lengthIterations;
                digPoints.Add(nextPos);
                advancingPos = nextPos;

                // This is 1 at the start and near 0 at the end. It rises above 1 if the walk
                // strays farther away than it began, which widens the wander.
                float remainingPercent = GeomUtils.distance(advancingPos, endPos) / checkDist;
                float wanderScale = 0f;
                if (remainingPercent > 0f)
                {
                    wanderScale = remainingPercent;
                }

                float goalAngle = GeomUtils.getAimAngleDeg(advancingPos.X, advancingPos.Y, endPos.X, endPos.Y);
                // Random spread of -90 to +90 degrees plus a bias of swayBias × 180 - 90. For
                // example, swayBias 0.75 gives a +45 bias and a -45 to 135 range, which
                // remainingPercent 0.5 scales to -22.5 to 67.5 degrees from the goal bearing.
                float wanderAngle = (float)(MathUtils.Random.NextDouble() * 180.0) - 90f + (swayBias * 180f - 90f);
                v = GeomUtils.angleDegToVector(goalAngle + wanderAngle * wanderScale);
            }

            int maxTunnelTileRadius = tunnelDetail.MaxTunnelTileRadius;
            int minTunnelTileRadius = tunnelDetail.MinTunnelTileRadius;
            if (maxTunnelTileRadius == 0 && minTunnelTileRadius == 0)
            {
                maxTunnelTileRadius = tunnelDetail.TunnelTileRadius;
                minTunnelTileRadius = tunnelDetail.TunnelTileRadius;
            }
            DigPoints(digPoints, mapWidth, mapHeight, tunnelDetail.TunnelTileRadius, maxTunnelTileRadius * TerrainGenerator.TILE_WIDTH, minTunnelTileRadius * TerrainGenerator.TILE_WIDTH, worldGenDetails, tunnelDetail);
        }
        /// <summary>
        /// Produces the pixel points of an arc that leaves the start tile heading startAngle and
        /// turns toward the bearing from start to end, moving iterationLengthPixels per step. The
        /// goal bearing is computed once from the original endpoints and is not updated as the arc
        /// moves. The list begins with the start centre, and it is empty if the start heading is
        /// already within rotationSpeedDeg of the bearing.
        /// </summary>
        private static List<Vector2> CalculateCurveDigPoints(IntPoint startTileLoc, IntPoint endTileLoc, double startAngle, float rotationSpeedDeg, int iterationLengthPixels)
        {
            List<Vector2> digPoints = new List<Vector2>();

            Vector2 startPos = new Vector2(startTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, startTileLoc.Y * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH);
            Vector2 endPos = new Vector2(endTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, endTileLoc.Y * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH);

            double angle = startAngle;
            double goalAngle = GeomUtils.getAimAngleDeg(startPos.X, startPos.Y, endPos.X, endPos.Y);
            float diffAngle = GeomUtils.diffAngleDeg((float)angle, (float)goalAngle);
            Vector2 nextPos = startPos;
            while (Math.Abs(diffAngle) > rotationSpeedDeg)
            {
                digPoints.Add(nextPos);
                diffAngle = GeomUtils.diffAngleDeg((float)angle, (float)goalAngle);

                // Turns by a fixed rotationSpeedDeg each step, opposite to the sign of
                // diffAngleDeg, so the heading closes on the goal bearing in equal increments.
                if (diffAngle > 0)
                {
                    angle -= rotationSpeedDeg;
                }
                else if (diffAngle < 0)
                {
                    angle += rotationSpeedDeg;
                }

                Vector2 newVector = GeomUtils.angleDegToVector(angle);
                // The position advances after the turn, so each recorded point is the position
                // before the step taken with the newer heading.
                nextPos += newVector * iterationLengthPixels;
            }

            return digPoints;
        }

        /// <summary>
        /// Joins two tiles with a tunnel in three parts. An arc leaves the start along the
        /// emitter's angle. A second arc leaves the end along endTunnelDetail's angle, curving
        /// toward the first arc's tip. A pathfound route between the two tips is roughened by
        /// TransformDigPoints_Lightning, and everything is dug with the emitter's radius settings
        /// and decoration.
        /// </summary>
        private static void Dig_PathfindTunnel(WorldGenDetails worldGenDetails, TunnelDetail emitTunnelDetail, TunnelDetail endTunnelDetail, IntPoint startTileLoc, IntPoint endTileLoc, int mapWidth, int mapHeight)
        {
            Vector2 startPos = new Vector2(startTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, startTileLoc.Y * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH);

            List<Vector2> pathfindDigPoints = new List<Vector2>();

            List<Vector2> startPathToGoalDigPoints = CalculateCurveDigPoints(startTileLoc, endTileLoc, emitTunnelDetail.TunnelAngleDegrees, 5, 32);
            if (startPathToGoalDigPoints.Count > 0)
            {
                // The start arc's last point becomes the route's start; with an empty arc, the
                // start tile's centre is kept.
                startPos = startPathToGoalDigPoints[startPathToGoalDigPoints.Count - 1];
            }

            // startTileLoc is overwritten with the arc tip, so the end arc aims at where the start
            // arc stops rather than at the original start tile.
            startTileLoc = new IntPoint((int)(startPos.X / TerrainGenerator.TILE_WIDTH), (int)(startPos.Y / TerrainGenerator.TILE_HEIGHT));
            List<Vector2> goalPathToStartDigPoints = CalculateCurveDigPoints(endTileLoc, startTileLoc, endTunnelDetail.TunnelAngleDegrees, 5, 32);
            if (goalPathToStartDigPoints.Count > 0)
            {
                Vector2 endPos = goalPathToStartDigPoints[goalPathToStartDigPoints.Count - 1];
                // Likewise the end arc's tip becomes the pathfinding goal.
                endTileLoc = new IntPoint((int)(endPos.X / TerrainGenerator.TILE_WIDTH), (int)(endPos.Y / TerrainGenerator.TILE_HEIGHT));
            }

            IntPoint[] path = Pathfinding.PathfindingHandler.FindPath(startTileLoc, endTileLoc, worldGenDetails);
            // When no route is found nothing is dug at all, including both arcs.
            if (path == null)
            {
                System.Console.WriteLine("Null Path");
                return;
            }
            foreach (IntPoint point in path)
            {
                pathfindDigPoints.Add(new Vector2(point.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, point.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT));
            }

            int maxTunnelTileRadius = emitTunnelDetail.MaxTunnelTileRadius;
            int minTunnelTileRadius = emitTunnelDetail.MinTunnelTileRadius;
            if (maxTunnelTileRadius == 0 && minTunnelTileRadius == 0)
            {
                maxTunnelTileRadius = emitTunnelDetail.TunnelTileRadius;
                minTunnelTileRadius = emitTunnelDetail.TunnelTileRadius;
            }

            // The route is decimated and re-jittered before digging, so the carved passage wanders
            // around the pathfound tiles instead of following each one.
            pathfindDigPoints = TransformDigPoints_Lightning(pathfindDigPoints, worldGenDetails);

            // Order matters to DigPoints: its radius tapers from max to min over the list index,
            // so the start arc gets the widest holes and the end arc the narrowest.
            List<Vector2> digPoints = new List<Vector2>(startPathToGoalDigPoints.Count + pathfindDigPoints.Count + goalPathToStartDigPoints.Count);
            digPoints.AddRange(startPathToGoalDigPoints);
            digPoints.AddRange(pathfindDigPoints);
            digPoints.AddRange(goalPathToStartDigPoints);
            DigPoints(digPoints, mapWidth, mapHeight, emitTunnelDetail.TunnelTileRadius, maxTunnelTileRadius * TerrainGenerator.TILE_WIDTH, minTunnelTileRadius * TerrainGenerator.TILE_WIDTH, worldGenDetails, emitTunnelDetail);
        }

        /// <summary>
        /// Steering-walk variant: each 32-pixel step turns the heading toward a destination by at
        /// most a fresh limit from MathUtils.Random.Next(20). Away from both ends it can start
        /// offshoots, stretches in which every step aims at a new random map position, before it
        /// returns toward the end tile. It stops within 32 pixels of the end and digs without a
        /// TunnelDetail, so no ignore list or decoration applies.
        /// </summary>
        private static void Dig_DugletteTunnel2(WorldGenDetails worldGenDetails, TunnelDetail tunnelDetail, IntPoint startTileLoc, IntPoint endTileLoc, int mapWidth, int mapHeight)
        {
            double aimAngle = GeomUtils.getAimAngleDeg(startTileLoc.X, startTileLoc.Y, endTileLoc.X, endTileLoc.Y);

            Vector2 endPos = new Vector2(endTileLoc.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, endTileLoc.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);

            int lengthIterations = 32;

            IntPoint advancingTilePos = new IntPoint(startTileLoc.X, startTileLoc.Y);
            Vector2 startPos = new Vector2(advancingTilePos.X * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, advancingTilePos.Y * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
            Vector2 advancingPos = new Vector2(startPos.X, startPos.Y);

            double startAngleDeg = tunnelDetail.TunnelAngleDegrees;
            Vector2 v = GeomUtils.angleDegToVector(startAngleDeg);

            float maxTurnAngle = 10;
            double offshootTimer = 0;
            Vector2 destPos = Vector2.Zero;

            double offshootDestBeginChance = 0.025;
            double offshootDestTransitionChance = 0.010;
            List<Vector2> digPoints = new List<Vector2>();
            float checkDist = GeomUtils.distance(advancingPos, endPos);
            while (!GeomUtils.isWithin(advancingPos, endPos, lengthIterations))
            {
                bool hasIgnoreTiles = false;
                // Within 1000 pixels of either the start or the end, offshoots are suppressed: no
                // new one can begin and any running one is cancelled.
                if (GeomUtils.isWithin(advancingPos, endPos, 1000))
                {
                    hasIgnoreTiles = true;
                }
                if (GeomUtils.isWithin(advancingPos, startPos, 1000))
                {
                    hasIgnoreTiles = true;
                }


                float dist = GeomUtils.distance(advancingPos, endPos);
                // Progress fraction: 0 at the start and approaching 1 near the end. It scales both
                // offshoot chances, so offshoots become likelier as the walk advances.
                float checkDistPercent = 1f - (dist) / checkDist;
                if (hasIgnoreTiles)
                    offshootTimer = 0;

                Vector2 nextPos = advancingPos + v * lengthIterations;

                digPoints.Add(nextPos);

                maxTurnAngle = MathUtils.Random.Next(20);
                Vector2 destPosition = endPos;
                // While an offshoot runs, every step retargets a fresh random map position and the
                // timer drops by the 32-pixel step, so a timer of 600 lasts 19 steps.
                if (offshootTimer > 0)
                {
                    destPos = new Vector2(MathUtils.Random.Next(mapWidth) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, MathUtils.Random.Next(mapHeight) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH);
                    destPosition = destPos;
                    offshootTimer -= GeomUtils.distance(advancingPos, nextPos);
                }
                else if (!hasIgnoreTiles)
                {
                    // A short offshoot of 500 + Next(200) pixels is tried first, then a long one
                    // of 1500 + Next(500). Either timer only takes effect on the next step, since
                    // this step still aims at the end tile.
                    if (MathUtils.Random.NextDouble() < offshootDestBeginChance * checkDistPercent)
                    {
                        offshootTimer = 500 + MathUtils.Random.Next(200);
                        destPos = new Vector2(MathUtils.Random.Next(mapWidth) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, MathUtils.Random.Next(mapHeight) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH);
                    }
                    else if (MathUtils.Random.NextDouble() < offshootDestTransitionChance * checkDistPercent)
                    {
                        offshootTimer = 1500 + MathUtils.Random.Next(500);
                        destPos = new Vector2(MathUtils.Random.Next(mapWidth) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, MathUtils.Random.Next(mapHeight) * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH);
                    }
                }

                double goalAngle = (GeomUtils.getAimAngleDeg(nextPos.X, nextPos.Y, destPosition.X, destPosition.Y));
                float diffAngle = GeomUtils.diffAngleDeg((float)startAngleDeg, (float)goalAngle);
                // Snaps to the goal bearing when it is within the turn limit, otherwise rotates by
                // the limit; a limit of 0 leaves the heading unchanged for this step.
                if (Math.Abs(diffAngle) < maxTurnAngle)
                {
                    startAngleDeg = goalAngle;
                }
                else if (diffAngle < 0)
                {
                    startAngleDeg += maxTurnAngle;
                }
                else if (diffAngle > 0)
                {
                    startAngleDeg -= maxTurnAngle;
                }
                v = GeomUtils.angleDegToVector(startAngleDeg);
                advancingPos = nextPos;
            }

            int maxTunnelTileRadius = tunnelDetail.MaxTunnelTileRadius;
            int minTunnelTileRadius = tunnelDetail.MinTunnelTileRadius;
            if (maxTunnelTileRadius == 0 && minTunnelTileRadius == 0)
            {
                maxTunnelTileRadius = tunnelDetail.TunnelTileRadius;
                minTunnelTileRadius = tunnelDetail.TunnelTileRadius;
            }
            DigPoints(digPoints, mapWidth, mapHeight, tunnelDetail.TunnelTileRadius, maxTunnelTileRadius * TerrainGenerator.TILE_WIDTH, minTunnelTileRadius * TerrainGenerator.TILE_WIDTH, worldGenDetails);
        }
        /// <summary>
        /// Chooses how many midpoint-displacement generations bring the pieces down to at most 24
        /// pixels, and uses a quarter of the distance as the first offset. Example: 100 pixels
        /// gives chunk lengths 50, 25 and 12.5, and numGenerations ends at 4. That yields 16
        /// segments of about 6.25 pixels before displacement, with a starting offset of 25.
        /// </summary>
        private static List<Vector2> GenerateTunnelPoints(int startTileX, int startTileY, int endTileX, int endTileY)
        {
            Vector2 startPos = new Vector2(startTileX * TerrainGenerator.TILE_WIDTH + TerrainGenerator.TILE_WIDTH / 2, startTileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.TILE_HEIGHT / 2);
            Vector2 endPos = new Vector2(endTileX * TerrainGenerator.TILE_WIDTH + TerrainGenerator.TILE_WIDTH / 2, endTileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.TILE_HEIGHT / 2);
            float dist = GeomUtils.distance(startPos.X, startPos.Y, endPos.X, endPos.Y);
            float chunkLength = dist;
            int numGenerations = 1;
            while (chunkLength > 24)
            {
                chunkLength = dist;
                for (int i = 0; i < numGenerations; i++)
                    chunkLength /= 2;

                ++numGenerations;
            }
            return GenerateTunnelPoints(startPos, endPos, numGenerations, dist / 4.0f);
        }
        /// <summary>
        /// Midpoint displacement: each generation splits every segment at its midpoint, pushes the
        /// midpoint sideways by a random amount within ±offset, then halves offset. After n
        /// generations there are 2^n segments and 2^n + 1 returned points, and the two endpoints
        /// never move.
        /// </summary>
        public static List<Vector2> GenerateTunnelPoints(Vector2 startPoint, Vector2 endPoint, int numGenerations, float maxOffset)
        {
            // Generate all the line segments that make up the tunnel
            List<LineSegment> segments = new List<LineSegment>{ new LineSegment(startPoint, endPoint) };

            // First segment's offset is maxOffset
            float offset = maxOffset;

            // Begin generating segments
            for (int i = 0; i < numGenerations; i++)
            {
                // Copy the current segments to iterate upon
                List<LineSegment> segs = new List<LineSegment>();
                segs.AddRange(segments);

                // Iterate along all new segments, adding new midpoints randomly offset along each
                foreach (LineSegment seg in segs)
                {
                    // Remove the parent segment
                    segments.Remove(seg);

                    // Create midpoint
                    Vector2 midPoint = Vector2.Lerp(seg.StartPoint, seg.EndPoint, 0.5f);

                    // Offset it by a random amount along the vector perpendicular to the line.
                    // The vector is normalized so we know the magnitude (i.e. the distance along the vector to displace)
                    midPoint += GeomUtils.Perpendicular(Vector2.Normalize(seg.EndPoint - seg.StartPoint)) * MathUtils.RandomFloat(-offset, offset);

                    // Create new LineSegments to represent the slopes formed by the added point
                    LineSegment seg1 = new LineSegment(seg.StartPoint, midPoint);
                    // Children inherit the parent's _alpha unchanged.
                    seg1._alpha = seg._alpha;
                    // Parents are removed and their halves appended in the same order, so once a
                    // generation finishes the list runs from startPoint to endPoint in path order.
                    segments.Add(seg1);
                    LineSegment seg2 = new LineSegment(midPoint, seg.EndPoint);
                    seg2._alpha = seg._alpha;
                    segments.Add(seg2);
                }

                // Offset is halved after each generation
                offset /= 2;
            }

            // Return final list of points
            List<Vector2> pointList = new List<Vector2>();
            // Consecutive segments share endpoints, so the start point plus every segment's end
            // point is the full polyline without duplicates.
            pointList.Add(startPoint);
            foreach (LineSegment segment in segments)
            {
                pointList.Add(segment.EndPoint);
            }

            return pointList;
        }
        /// <summary>
        /// Carves, then decorates, every tunnel point. Hole size tapers linearly from maxPixelRange
        /// at the first point toward minPixelRange, never quite reaching it because percentComplete
        /// is i / count. All holes are dug before any decoration, so DecorateHole only changes
        /// tiles still solid after the whole tunnel is carved. Points whose row is mapHeight or
        /// more are skipped; negative rows are clipped inside DigHole.
        /// </summary>
        private static void DigPoints(IList<Vector2> tunnelPoints, int mapWidth, int mapHeight, int tileRange, int maxPixelRange, int minPixelRange, WorldGenDetails worldGenDetails, TunnelDetail tunnelDetail = null)
        {
            int numTunnelPoints = tunnelPoints.Count;
            for (int i = 0; i < numTunnelPoints; i++)
            {
                Vector2 p = tunnelPoints[i];
                int tileX = (int)(p.X / TerrainGenerator.TILE_WIDTH);
                int tileY = (int)(p.Y / TerrainGenerator.TILE_HEIGHT);

                if (tileY < mapHeight)
                {
                    double percentComplete = (double)i / numTunnelPoints;
                    // Example: min 32, max 96 and 4 points give 96, 80, 64 and 48 pixels; the tile
                    // radius is that value divided by TILE_WIDTH, truncated.
                    int rangeInPixels = minPixelRange + (int)((maxPixelRange - minPixelRange) * (1.0 - percentComplete));
                    DigHole(tileX, tileY, rangeInPixels / TerrainGenerator.TILE_WIDTH, rangeInPixels, mapWidth, mapHeight, worldGenDetails, tunnelDetail, percentComplete);
                }
            }
            for (int i = 0; i < numTunnelPoints; i++)
            {
                Vector2 p = tunnelPoints[i];
                int tileX = (int)(p.X / TerrainGenerator.TILE_WIDTH);
                int tileY = (int)(p.Y / TerrainGenerator.TILE_HEIGHT);

                if (tileY < mapHeight)
                {
                    double percentComplete = (double)i / numTunnelPoints;
                    int rangeInPixels = minPixelRange + (int)((maxPixelRange - minPixelRange) * (1.0 - percentComplete));
                    DecorateHole(tileX, tileY, rangeInPixels / TerrainGenerator.TILE_WIDTH, rangeInPixels, mapWidth, mapHeight, worldGenDetails, tunnelDetail, percentComplete);
                }
            }
        }

        /// <summary>
        /// Zeroes every terrain tile whose centre lies within tileRadius × TILE_WIDTH pixels of the
        /// centre tile, scanning the bounding square. Rows outside the map are skipped and columns
        /// wrap through LoopInt. Tiles whose IDs are in the TunnelDetail's IgnoreTileIDs are left
        /// in place. With square tiles and tileRadius 2, the 5 × 5 scan excludes its four corners,
        /// which lie about 2.83 tiles away.
        /// </summary>
        public static void DigHole(int tileX, int tileY, int tileRadius, float pixelRadius, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails, TunnelDetail tunnelDetail, double percentComplete)
        {
            Vector2 center = new Vector2(tileX * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, tileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
            for (int x = tileX - tileRadius; x <= tileX + tileRadius; ++x)
            {
                int curTileX = x;
                for (int y = tileY - tileRadius; y <= tileY + tileRadius; ++y)
                {
                    int curTileY = y;

                    if (curTileY >= 0 && curTileY < mapHeight)
                    {
                        Vector2 curPosition = new Vector2(curTileX * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, curTileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
                        // Distance uses the unwrapped column, so holes near the map edge stay
                        // round before their columns are wrapped.
                        if (GeomUtils.isWithin(center, curPosition, tileRadius * TerrainGenerator.TILE_WIDTH))
                        {
                            int curLoopedTileX = MathUtils.LoopInt(mapWidth, curTileX);
                            short currentTID = worldGenDetails.TerrainTileIDs[curTileY, curLoopedTileX];
                            if (tunnelDetail == null || tunnelDetail.IgnoreTileIDs == null)
                            {
                                worldGenDetails.TerrainTileIDs[curTileY, curLoopedTileX] = 0;
                            }
                            else
                            {
                                if (!tunnelDetail.IgnoreTileIDs.Contains(currentTID))
                                {
                                    // Only dig if the tile doesnt exist in the ignore list
                                    worldGenDetails.TerrainTileIDs[curTileY, curLoopedTileX] = 0;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lines a dug hole with a decoration tile ID chosen by TunnelDecoration; other values
        /// return without changes. The disc reaches the hole radius plus a thickness interpolated
        /// from TDStartTileThickness to TDEndTileThickness along the tunnel. Inside it, solid
        /// terrain tiles become the decoration, and every background tile, including those in the
        /// cleared hole, is set to it.
        /// </summary>
        public static void DecorateHole(int tileX, int tileY, int tileRadius, float pixelRadius, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails, TunnelDetail tunnelDetail, double percentComplete)
        {
            Vector2 center = new Vector2(tileX * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, tileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
            if (tunnelDetail != null && tunnelDetail.TunnelDecoration != TunnelDecoration.NULL)
            {
                short decoration = -1;
                switch (tunnelDetail.TunnelDecoration)
                {
                    case TunnelDecoration.CRAWLER:
                        decoration = 1100;
                        break;
                    case TunnelDecoration.ANT:
                        decoration = 23;
                        break;
                    case TunnelDecoration.XENOID_RUINS:
                        decoration = 300;
                        break;
                }

                if (decoration == -1)
                {
                    return;
                }

                // Example: tileRadius 3, thicknesses 2 to 0 and percentComplete 0.5 give a
                // thickness of 1.0 and a decoration radius of 4 tiles; fractions are truncated.
                float decorationThickness = MathUtils.Lerp(tunnelDetail.TDStartTileThickness, tunnelDetail.TDEndTileThickness, (float)percentComplete);
                int decorationRadius = tileRadius + (int)decorationThickness;
                for (int x = tileX - decorationRadius; x <= tileX + decorationRadius; ++x)
                {
                    // The column is wrapped for indexing, but the distance test below uses the raw
                    // x, so the disc stays round across the map edge.
                    int curTileX = MathUtils.LoopInt(mapWidth, x);
                    for (int y = tileY - decorationRadius; y <= tileY + decorationRadius; ++y)
                    {
                        int curTileY = y;

                        if (curTileY >= 0 && curTileY < mapHeight)
                        {
                            Vector2 curPosition = new Vector2(x * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, curTileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
                            if (GeomUtils.isWithin(center, curPosition, decorationRadius * TerrainGenerator.TILE_WIDTH))
                            {
                                // Only tiles still solid become decoration in the terrain layer,
                                // so the hole stays open while its background is filled.
                                if(worldGenDetails.TerrainTileIDs[curTileY,curTileX] != 0)
                                {
                                    worldGenDetails.TerrainTileIDs[curTileY, curTileX] = decoration;
                                }
                                worldGenDetails.BackgroundTerrainTileIDs[curTileY, curTileX] = decoration;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes tile 300 into the terrain layer only, for solid tiles within the hole radius plus
        /// the interpolated thickness around holeCenter; background tiles are untouched.
        /// </summary>
        private static void DecorateXenoidRuins(int tileX, int tileY, int tileRadius, float pixelRadius, int mapWidth, int mapHeight, WorldGenDetails worldGenDetails, TunnelDetail tunnelDetail, double percentComplete, Vector2 holeCenter)
        {
            float decorationThickness = MathUtils.Lerp(tunnelDetail.TDStartTileThickness, tunnelDetail.TDEndTileThickness, (float)percentComplete);
            int decorationRadius = tileRadius + (int)decorationThickness;
            for (int x = tileX - decorationRadius; x <= tileX + decorationRadius; ++x)
            {
                int curTileX = MathUtils.LoopInt(mapWidth, x);
                for (int y = tileY - decorationRadius; y <= tileY + decorationRadius; ++y)
                {
                    int curTileY = y;

                    if (curTileY >= 0 && curTileY < mapHeight)
                    {
                        if (worldGenDetails.TerrainTileIDs[curTileY, curTileX] != 0)
                        {
                            Vector2 curPosition = new Vector2(x * TerrainGenerator.TILE_WIDTH + TerrainGenerator.HALF_TILE_WIDTH, curTileY * TerrainGenerator.TILE_HEIGHT + TerrainGenerator.HALF_TILE_HEIGHT);
                            if (GeomUtils.isWithin(holeCenter, curPosition, decorationRadius * TerrainGenerator.TILE_WIDTH))
                            {
                                worldGenDetails.TerrainTileIDs[curTileY, curTileX] = 300;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Roughens a dense point path: keeps every 100th point plus the last, then turns each
        /// consecutive pair into a bolt from LightningBolt.BuildBolt and emits one point per bolt
        /// segment. Fewer than two kept points give an empty list.
        /// </summary>
        public static List<Vector2> TransformDigPoints_Lightning(List<Vector2> digPoints, WorldGenDetails worldGenDetails)
        {
            List<Vector2> transformedDigPoints = new List<Vector2>();

            int undecoratedEvery = 100;
            List<Vector2> inputDigPoints = DecimateDigPoints(digPoints, undecoratedEvery);

            // Process Decorated Points
            int inputDigPointsCount = inputDigPoints.Count;
            for (int i = 0; i < inputDigPointsCount - 1; i++)
            {
                Vector2 p1 = inputDigPoints[i];
                Vector2 p2 = inputDigPoints[i + 1];
                float dist = GeomUtils.distance(p1, p2);
                float chunkLength = dist;
                int numGenerations = 1;
                // Same generation rule as GenerateTunnelPoints, but down to 10 pixels. A 40-pixel
                // pair gives chunk lengths 20 then 10 and stops with numGenerations 3, and the
                // bolt offset is a fifth of the pair's distance.
                while (chunkLength > 10)
                {
                    chunkLength = dist;
                    for (int g = 0; g < numGenerations; g++)
                        chunkLength /= 2;

                    ++numGenerations;
                }
                List<LineSegment> lineSegments = LightningBolt.BuildBolt(p1, p2, numGenerations, dist / 5, worldGenDetails);
                int lineSegmentsCount = lineSegments.Count;
                for (int lineSegmentsIndex = 0; lineSegmentsIndex < lineSegmentsCount; lineSegmentsIndex++)
                {
                    LineSegment ls = lineSegments[lineSegmentsIndex];
                    Vector2 ls_p1 = ls.StartPoint;
                    Vector2 ls_p2 = ls.EndPoint;
                    // The interpolation fraction rises with the segment index, so output points
                    // slide from segment starts early in the bolt toward segment ends late in it.
                    Vector2 p = Vector2.Lerp(ls_p1, ls_p2, (float)lineSegmentsIndex / lineSegmentsCount);
                    transformedDigPoints.Add(p);
                }
            }

            return transformedDigPoints;
        }
        /// <summary>
        /// Smooths a path into straight runs: keeps every 200th point plus the last, then fills
        /// each gap with 199 evenly spaced interior points. Kept points other than the last are not
        /// re-added. Example: 401 input points keep indices 0, 200 and 400 and return 199 + 199 + 1
        /// = 399 points.
        /// </summary>
        public static List<Vector2> TransformDigPoints_Flatten(List<Vector2> digPoints)
        {
            List<Vector2> transformedDigPoints = new List<Vector2>();

            int undecoratedEvery = 200;
            List<Vector2> inputDigPoints = DecimateDigPoints(digPoints, undecoratedEvery);

            // Process Undecorated Points
            int inputDigPointsCount = inputDigPoints.Count;
            for (int i = 0; i < inputDigPointsCount; i++)
            {
                Vector2 p1 = inputDigPoints[i];
                if (i == inputDigPointsCount - 1)
                {
                    transformedDigPoints.Add(p1);
                    break;
                }
                Vector2 p2 = inputDigPoints[i + 1];
                int transformResolution = undecoratedEvery;
                for (int j = 1; j < transformResolution; j++)
                {
                    Vector2 p = Vector2.Lerp(p1, p2, (float)j / transformResolution);
                    transformedDigPoints.Add(p);
                }
            }

            return transformedDigPoints;
        }
        /// <summary>
        /// Keeps points whose index is a multiple of everyNth, plus the final point, in order; the
        /// last point is added once even when its index is a multiple. Example: 250 points with
        /// everyNth 100 keep indices 0, 100, 200 and 249; an empty list returns empty.
        /// </summary>
        public static List<Vector2> DecimateDigPoints(List<Vector2> digPoints, int everyNth)
        {
            List<Vector2> transformedDigPoints = new List<Vector2>();

            int digPointsCount = digPoints.Count;
            for (int i = 0; i < digPointsCount; i++)
            {
                if (i == digPointsCount - 1)
                {
                    transformedDigPoints.Add(digPoints[i]);
                    break;
                }
                if (i % everyNth == 0)
                {
                    transformedDigPoints.Add(digPoints[i]);
                }
            }

            return transformedDigPoints;

        }
    }
}
