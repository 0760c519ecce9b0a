/*
 * Places one biome's prefabs and tunnels on a tile map in two phases. PreparePrefabs picks spots
 * but does not paste them: three mound and den pairs, arboreal mounds, traps scaled by map size,
 * and one boss chamber. Each pick is added to the generator's OccupiedPrefabRects, so every later
 * pick avoids the earlier ones, and the call order decides who gets space first. Den placement
 * writes spoke start and end tiles onto the den's TileBlueprint, and the mound-to-den tunnel reads
 * them back, so a den must be placed before its tunnel is dug. PlacePrefabs then pastes every
 * Stamp and digs the stored spokes last. PlaceGrass adds tall grass separately.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Misc;
using SignsOfLife.Generators;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Generators.Terrain
{
    /// <summary>
    /// Holds no state of its own: everything shared lives in the terrain generator's
    /// OccupiedPrefabRects list, in the map, and in the spoke fields written onto blueprint
    /// objects.
    /// </summary>
    static class DugletteBiome
    {
        /// <summary>
        /// Retries random surface columns until a spot passes four tests in order: outside the
        /// barrier-to-base band, a free rectangle, a surface height at the second pivot that
        /// matches the prefab, and an unbroken run of grass between the pivots. The loop has no
        /// attempt limit, so it returns only after a spot is found. The pivot offsets act as
        /// 1-based positions inside the prefab, which is why each one has 1 subtracted when it
        /// becomes a map coordinate.
        /// </summary>
        private static Stamp DetermineMoundSurfaceStamp(TG_NewEarth terrainGenerator, IMap map, TileBlueprint tileBlueprint, int miningBaseStartX, int miningBaseEnd, int barrierWallStartX, int barrierWallEndX)
        {
            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();
            int prefabSurfaceTileWidth = tileBlueprint._tilePrefab.GetWidth();
            int prefabSurfaceTileHeight = tileBlueprint._tilePrefab.GetHeight();

            int moundSurfaceStampStartX;
            int moundSurfaceStampStartY;

            Rectangle moundSurfaceStampRectInTileUnits;

            while (true)
            {
                // go to a random place on the surface.
                moundSurfaceStampStartX = MathUtils.random.Next(numCols - prefabSurfaceTileWidth - 1);

                // the mound must not overlap the area between the barrier wall and the end of the mining base
                if (moundSurfaceStampStartX + tileBlueprint._tilePrefab.GetWidth() >= barrierWallStartX && moundSurfaceStampStartX <= miningBaseEnd)
                {
                    // out of range.
                    continue;
                }

                // moves the drop point, in tile units, to top of map by the pivot y. 
                moundSurfaceStampStartY = map.GetHighestBlock(moundSurfaceStampStartX) - tileBlueprint._pivotTileRelPos.Y + 1;

                // With a highest block of 120 and a pivot Y of 5, the start row is 116, and the
                // pivot row 116 + 5 - 1 lands exactly on row 120.
                moundSurfaceStampRectInTileUnits = new Rectangle(moundSurfaceStampStartX, moundSurfaceStampStartY,
                    tileBlueprint._tilePrefab.GetWidth(), tileBlueprint._tilePrefab.GetHeight());

                // if we didn't hit something we can continue checking. This prevents hitting dead ends in terms of potential open locations we can place prefabs
                if (!terrainGenerator.IsRectPrefabOccupied(moundSurfaceStampRectInTileUnits))
                {
                    // These are the global tile coordinates of the first pivot. A start X of 100
                    // with a pivot X of 3 gives column 102.
                    int myStampX = moundSurfaceStampStartX + tileBlueprint._pivotTileRelPos.X - 1;
                    int myStampY = moundSurfaceStampStartY + tileBlueprint._pivotTileRelPos.Y - 1;

                    // This is the column where the second pivot falls and the row the prefab
                    // expects the surface to be at in that column.
                    int secondLastLocation = moundSurfaceStampStartX + IntPointUtils.X(tileBlueprint._pivotTileRelPos2) - 1;
                    int secondLastLocationHighestBlock = moundSurfaceStampStartY + IntPointUtils.Y(tileBlueprint._pivotTileRelPos2) - 1;

                    // The surface under the second pivot must be exactly at the expected row;
                    // otherwise the spot is dropped and a new column is rolled.
                    if (map.GetHighestBlock(secondLastLocation) == secondLastLocationHighestBlock)
                    {
                        // This is the column distance between the two pivots. The loop below
                        // includes both ends, so it checks widthInTiles + 1 tiles.
                        int widthInTiles = secondLastLocation - myStampX;

                        bool lastCheck = true;
                        // Walks the first pivot's row from the first pivot column to the second.
                        // Every tile must exist and be grass.
                        for (int x = myStampX; x <= myStampX + widthInTiles; ++x)
                        {
                            MathUtils.LoopInt(x, numCols);

                            ITile tempTile = map.GetTileUnsafe(x, myStampY);
                            if (tempTile == null || tempTile.TileID != TileID.GRASS)
                            {
                                lastCheck = false;
                                break;
                            }
                        }

                        if (lastCheck)
                        {
                            // Leaves the outer loop with the last computed start and rectangle as
                            // the accepted spot.
                            break;
                        }
                    }
                }

            }

            // remember these bad boys per every prefab place in the map so we don't place prefabs on top of each other
            addOccupiedRect(terrainGenerator, moundSurfaceStampRectInTileUnits);

            // A mound stamp has no extension spokes, so PlacePrefabs digs nothing extra for it.
            Stamp moundStamp = new Stamp(tileBlueprint, moundSurfaceStampRectInTileUnits, null);

            Console.WriteLine("Mound: " + moundSurfaceStampRectInTileUnits.X + ", " + moundSurfaceStampRectInTileUnits.Y);

            return moundStamp;
        }

        /// <summary>
        /// Works in one of two modes. Given a mound, the den is centred under it and pushed
        /// downward until its padded rectangle is free. Without a mound, both X and depth are
        /// re-rolled at random until the padded rectangle is free. In both modes it then computes
        /// the entrance spokes, which also writes spoke tiles onto the blueprint, and records the
        /// padded rectangle as occupied.
        /// </summary>
        private static Stamp DetermineDenUndergroundStamp(TG_NewEarth terrainGenerator, IMap map, TileBlueprint tileBlueprint, Stamp correspondingMoundStamp)
        {
            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();
            int prefabWidth = tileBlueprint._tilePrefab.GetWidth();
            int prefabHeight = tileBlueprint._tilePrefab.GetHeight();
            int denStampStartX;
            int denStampStartY;
            // The 8-tile pad is applied on every side for the occupancy test and the stored
            // record, which keeps other prefabs at least that far from the den. A 30×20 den at
            // (100,200) is tested as (92,192) with size 46×36.
            int extraAirPad = 8;
            Rectangle tileUnitRectangle;
            Rectangle tileUnitRectangleFixed;
            List<Vector2> extensionSpokes;

            if (correspondingMoundStamp != null)
            {
                // Aligns the den's centre column with the mound's using integer division. A mound
                // at 400 with width 20 and a den with width 30 give 400 + 10 - 15 = 395.
                denStampStartX = correspondingMoundStamp.rectangle.X + correspondingMoundStamp.blueprint._tilePrefab.GetWidth() / 2 - tileBlueprint._tilePrefab.GetWidth() / 2; ;
                // Next(50) gives 0 to 49, so the den starts 50 to 99 rows below the mound's top
                // row.
                denStampStartY = correspondingMoundStamp.rectangle.Y + 50 + MathUtils.random.Next(50);

                tileUnitRectangle = new Rectangle(denStampStartX, denStampStartY,
                        tileBlueprint._tilePrefab.GetWidth(), tileBlueprint._tilePrefab.GetHeight());
                tileUnitRectangleFixed = new Rectangle(tileUnitRectangle.X - extraAirPad, tileUnitRectangle.Y - extraAirPad,
                    tileUnitRectangle.Width + extraAirPad * 2, tileUnitRectangle.Height + extraAirPad * 2);

                // Only the depth changes here: each clash moves the den 15 rows further down and
                // keeps its column, so it stays under its mound.
                while (terrainGenerator.IsRectPrefabOccupied(tileUnitRectangleFixed))
                {
                    denStampStartY += 15;
                    tileUnitRectangle = new Rectangle(denStampStartX, denStampStartY,
                        tileBlueprint._tilePrefab.GetWidth(), tileBlueprint._tilePrefab.GetHeight());
                    tileUnitRectangleFixed = new Rectangle(tileUnitRectangle.X - extraAirPad, tileUnitRectangle.Y - extraAirPad,
                    tileUnitRectangle.Width + extraAirPad * 2, tileUnitRectangle.Height + extraAirPad * 2);
                }

                Console.WriteLine("Den: " + tileUnitRectangle.X + ", " + tileUnitRectangle.Y);
            }
            else
            {
                // Without a mound, the column is anywhere from 0 to numCols - width - 1, and the
                // depth is 100 to 199 rows below AVERAGE_GROUND_LEVEL.
                denStampStartX = MathUtils.random.Next(numCols - tileBlueprint._tilePrefab.GetWidth());
                denStampStartY = TG_NewEarth.AVERAGE_GROUND_LEVEL + 100 + MathUtils.random.Next(100);

                tileUnitRectangle = new Rectangle(denStampStartX, denStampStartY,
                    tileBlueprint._tilePrefab.GetWidth(), tileBlueprint._tilePrefab.GetHeight());
                tileUnitRectangleFixed = new Rectangle(tileUnitRectangle.X - extraAirPad, tileUnitRectangle.Y - extraAirPad,
                    tileUnitRectangle.Width + extraAirPad * 2, tileUnitRectangle.Height + extraAirPad * 2);

                while (terrainGenerator.IsRectPrefabOccupied(tileUnitRectangleFixed))
                {
                    // Unlike the mound case, a clash here re-rolls both the column and the depth.
                    denStampStartX = MathUtils.random.Next(numCols - tileBlueprint._tilePrefab.GetWidth());
                    denStampStartY = TG_NewEarth.AVERAGE_GROUND_LEVEL + 100 + MathUtils.random.Next(100);

                    tileUnitRectangle = new Rectangle(denStampStartX, denStampStartY,
                        tileBlueprint._tilePrefab.GetWidth(), tileBlueprint._tilePrefab.GetHeight());
                    tileUnitRectangleFixed = new Rectangle(tileUnitRectangle.X - extraAirPad, tileUnitRectangle.Y - extraAirPad,
                        tileUnitRectangle.Width + extraAirPad * 2, tileUnitRectangle.Height + extraAirPad * 2);
                }

                Console.WriteLine("NullDen: " + tileUnitRectangle.X + ", " + tileUnitRectangle.Y);
            }

            // extend tunnel spokes out from the den entrances
            extensionSpokes = DetermineDugletteDenExtensionSpokes(map, terrainGenerator,
                tileUnitRectangle.X, tileUnitRectangle.Y, tileBlueprint);

            // remember these bad boys per every prefab place in the map so we don't place prefabs on top of each other
            addOccupiedRect(terrainGenerator, tileUnitRectangleFixed);

            // The stamp keeps the unpadded rectangle, so pasting begins at the den's own origin.
            // Only the occupancy record carries the pad.
            return new Stamp(tileBlueprint, tileUnitRectangle, extensionSpokes);
        }

        /// <summary>
        /// The tunnel starts at the mound's centre column, two rows below its bottom edge. It ends
        /// at whichever recorded spoke end is closest in pixel distance. This relies on
        /// DetermineDenUndergroundStamp having already written the spoke tiles for this den's
        /// blueprint.
        /// </summary>
        private static void DigDugletteTunnelToSurface(IMap map, Stamp moundStamp, Stamp denStamp)
        {
            // Get the mound stamp centers, the bottom most location of there, we can use that as our starting pos for our tunnel
            IntPoint moundEndTile = new IntPoint(moundStamp.rectangle.X + moundStamp.rectangle.Width / 2, moundStamp.rectangle.Y + moundStamp.rectangle.Height + 2);
            // Converts a tile to the pixel centre of that tile, which is also how
            // GenerateTunnelPoints measures its end points.
            Vector2 moundEndPoint = new Vector2(moundEndTile.X * Tile.TILE_WIDTH + Tile.TILE_WIDTH / 2, moundEndTile.Y * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT / 2);

            // Keeps a running minimum. Because the test is a strict less-than, a tie goes to the
            // spoke checked first, in the order Left, Right, Top, Top2, Bottom.
            IntPoint chosenEndNode = TileBlueprint.NullIntPoint;
            float distanceToTravelFromMound = float.MaxValue;

            //check to see which spoke is the smallest distance away, then tunnel to that spoke instead of just 1 point on the tunnel
            if (denStamp.blueprint.LeftSpokeEndGlobalTile != TileBlueprint.NullIntPoint)
            {
                Vector2 tempPoint = new Vector2(denStamp.blueprint.LeftSpokeEndGlobalTile.X * Tile.TILE_WIDTH + Tile.TILE_WIDTH / 2, denStamp.blueprint.LeftSpokeEndGlobalTile.Y * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT / 2);
                float dist = GeomUtils.distance(moundEndPoint, tempPoint);
                if (dist < distanceToTravelFromMound)
                {
                    distanceToTravelFromMound = dist;
                    chosenEndNode = denStamp.blueprint.LeftSpokeEndGlobalTile;
                }
            }
            if (denStamp.blueprint.RightSpokeEndGlobalTile != TileBlueprint.NullIntPoint)
            {
                Vector2 tempPoint = new Vector2(denStamp.blueprint.RightSpokeEndGlobalTile.X * Tile.TILE_WIDTH + Tile.TILE_WIDTH / 2,
                    denStamp.blueprint.RightSpokeEndGlobalTile.Y * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT / 2);
                float dist = GeomUtils.distance(moundEndPoint, tempPoint);
                if (dist < distanceToTravelFromMound)
                {
                    distanceToTravelFromMound = dist;
                    chosenEndNode = denStamp.blueprint.RightSpokeEndGlobalTile;
                }
            }
            if (denStamp.blueprint.TopSpokeEndGlobalTile != TileBlueprint.NullIntPoint)
            {
                Vector2 tempPoint = new Vector2(denStamp.blueprint.TopSpokeEndGlobalTile.X * Tile.TILE_WIDTH + Tile.TILE_WIDTH / 2,
                    denStamp.blueprint.TopSpokeEndGlobalTile.Y * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT / 2);
                float dist = GeomUtils.distance(moundEndPoint, tempPoint);
                if (dist < distanceToTravelFromMound)
                {
                    distanceToTravelFromMound = dist;
                    chosenEndNode = denStamp.blueprint.TopSpokeEndGlobalTile;
                }
            }
            if (denStamp.blueprint.TopSpokeEndGlobalTile2 != TileBlueprint.NullIntPoint)
            {
                Vector2 tempPoint = new Vector2(denStamp.blueprint.TopSpokeEndGlobalTile2.X * Tile.TILE_WIDTH + Tile.TILE_WIDTH / 2,
                    denStamp.blueprint.TopSpokeEndGlobalTile2.Y * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT / 2);
                float dist = GeomUtils.distance(moundEndPoint, tempPoint);
                if (dist < distanceToTravelFromMound)
                {
                    distanceToTravelFromMound = dist;
                    chosenEndNode = denStamp.blueprint.TopSpokeEndGlobalTile2;
                }
            }
            if (denStamp.blueprint.BottomSpokeEndGlobalTile != TileBlueprint.NullIntPoint)
            {
                Vector2 tempPoint = new Vector2(denStamp.blueprint.BottomSpokeEndGlobalTile.X * Tile.TILE_WIDTH + Tile.TILE_WIDTH / 2,
                    denStamp.blueprint.BottomSpokeEndGlobalTile.Y * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT / 2);
                float dist = GeomUtils.distance(moundEndPoint, tempPoint);
                if (dist < distanceToTravelFromMound)
                {
                    distanceToTravelFromMound = dist;
                    chosenEndNode = denStamp.blueprint.BottomSpokeEndGlobalTile;
                }
            }

            // This links the mound to the outer end of a spoke. The spoke itself, from that end
            // back to the den entrance, is dug later by PlacePrefabs.
            List<Vector2> tunnelPoints = GenerateTunnelPoints(map, moundEndTile, chosenEndNode);

            // This tunnel is dug at once, before any prefab has been pasted, while spoke tunnels
            // wait until after pasting.
            DigDugletteTunnel(map, tunnelPoints);
        }

        /// <summary>
        /// The steps must run in this order: the den needs the mound's rectangle, and the tunnel
        /// needs the spoke tiles that den placement writes onto the den blueprint. The mound stamp
        /// is added to prefabs before the den stamp.
        /// </summary>
        private static void HandleDugletteMound(TG_NewEarth terrainGenerator, ref List<Stamp> prefabs, IMap map, string moundName, string denName, int miningBaseStartX, int miningBaseEndX, int barrierWallStartX, int barrierWallEndX)
        {
            TileBlueprint tileBlueprint = Config.GetTileBlueprintByName(moundName);

            Stamp surfaceStamp = DetermineMoundSurfaceStamp(terrainGenerator, map, tileBlueprint, miningBaseStartX, miningBaseEndX, barrierWallStartX, barrierWallEndX);

            prefabs.Add(surfaceStamp);	// game round start will be faster if the preparsed values are stored

            TileBlueprint blueprintDen = Config.GetTileBlueprintByName(denName);

            Stamp undergroundStamp = DetermineDenUndergroundStamp(terrainGenerator, map, blueprintDen, surfaceStamp);

            prefabs.Add(undergroundStamp);	// game round start will be faster if the preparsed values are stored

            DigDugletteTunnelToSurface(map, surfaceStamp, undergroundStamp);
        }

        /// <summary>
        /// Works in two phases. First it scans every column for spots that lie clear of the
        /// barrier-to-base band, sit on level ground whose support tiles are all grass, and are not
        /// occupied. Then it draws randomly from those candidates up to numToPlace times, with one
        /// shared retry budget.
        /// </summary>
        private static void RandomlyPlaceSurfacePrefabs(TG_NewEarth terrainGenerator, IMap map, string prefabName, ref List<Stamp> prefabs, int numToPlace, int timeout, int barrierWallStartX, int miningBaseEndX)
        {
            TileBlueprint bp = Config.GetTileBlueprintByName(prefabName);
            int numCols = map.GetNumCols();

            // Counts the columns from the first pivot to the second, inclusive. Pivots at X 2 and
            // X 6 give 5.
            int supportLength = IntPointUtils.X(bp._pivotTileRelPos2) - bp._pivotTileRelPos.X + 1;
            // Here x is the global column of the first pivot, and startX is the x that puts the
            // stamp's left edge at column 0. A pivot X of 2 gives startX 1 and a stampStartX of 0.
            int startX = bp._pivotTileRelPos.X - 1;
            int endX = numCols - (bp._tilePrefab.GetWidth() - IntPointUtils.X(bp._pivotTileRelPos2)) - 1;

            List<Rectangle> finalRectSpots = new List<Rectangle>();

            for (int x = startX; x < endX; ++x)
            {
                int stampStartX = x - (bp._pivotTileRelPos.X - 1);
                int stampEndX = stampStartX + bp._tilePrefab.GetWidth() - 1;

                // Keeps only stamps that lie wholly left of barrierWallStartX or wholly right of
                // miningBaseEndX.
                if (stampStartX > miningBaseEndX || stampEndX < barrierWallStartX)
                {
                    if (stampEndX < barrierWallStartX || stampStartX > miningBaseEndX)
                    {
                        // This is the column of the second support point.
                        int xSupport = x + (supportLength - 1);
                        int startSupportHigh = map.GetHighestBlock(x);
                        int endSupportHigh = map.GetHighestBlock(xSupport);
                        // Uses the same pivot alignment as mounds, so the pivot row sits on the
                        // surface row at column x.
                        int stampStartY = startSupportHigh - (bp._pivotTileRelPos.Y - 1);

                        // Both support columns must have their surface at the same row.
                        if (startSupportHigh == endSupportHigh)
                        {
                            // Stays true only if every support tile is grass, and only then is the
                            // spot kept.
                            bool skip = true;

                            for (int y2 = x; y2 < x + supportLength; ++y2)
                            {
                                // Reads the surface-row tile in each support column from x up to
                                // the second support column.
                                ITile tempTile = map.GetTileUnsafe(y2, startSupportHigh);
                                if (tempTile == null || tempTile.TileID != TileID.GRASS)
                                {
                                    skip = false;
                                    break;
                                }
                            }

                            if (skip)
                            {
                                Rectangle rect = new Rectangle(stampStartX, stampStartY, bp._tilePrefab.GetWidth(), bp._tilePrefab.GetHeight());
                                // Occupancy is checked here against what is known at scan time,
                                // and again when drawing, because each placement adds a new
                                // rectangle.
                                if (!terrainGenerator.IsRectPrefabOccupied(rect))
                                {
                                    finalRectSpots.Add(rect);
                                }
                            }
                        }
                    }
                }
            }

            // One budget covers all placements in this call. Each draw costs one, so at most
            // timeout - 1 draws happen in total.
            int myTimeout = timeout;

            for (int i = 0; i < numToPlace; ++i)
            {
                // Stops early once the budget is spent or no candidate spot was found.
                if (myTimeout <= 0 || finalRectSpots.Count == 0)
                {
                    break;
                }

                int randomIrnc;
                Rectangle chosenRect = Rectangle.Empty;
                // Redraws until a candidate is not occupied. Candidates are never removed, so a
                // spot already used in this call is rejected by the inflated rectangle recorded
                // for it.
                do
                {
                    myTimeout--;
                    // When the budget runs out mid-draw, chosenRect may still be an occupied spot,
                    // and the check after the loop keeps it from being placed. With a timeout of
                    // 1, the first decrement reaches 0 and nothing is placed.
                    if (myTimeout <= 0)
                    {
                        break;
                    }

                    randomIrnc = MathUtils.random.Next(finalRectSpots.Count);
                    chosenRect = finalRectSpots[randomIrnc];
                }
                while (terrainGenerator.IsRectPrefabOccupied(chosenRect));

                // Places the stamp only if the budget was not used up while drawing.
                if (myTimeout > 0)
                {
                    Stamp surfaceStampPrefab = new Stamp(bp, chosenRect, null);

                    System.Console.WriteLine("$$$Placed " + prefabName + " At: " + chosenRect.X + ", " + chosenRect.Y);

                    prefabs.Add(surfaceStampPrefab);    // game round start will be faster if the preparsed values are stored

                    addOccupiedRect(terrainGenerator, chosenRect);
                }
            }
        }

        /// <summary>
        /// The order here sets the priority for space: the three mound and den pairs claim it
        /// first, then arboreal mounds, then traps, and the boss chamber last. Each step sees the
        /// rectangles recorded by the steps before it. The returned list is what PlacePrefabs
        /// pastes.
        /// </summary>
        public static IList<Stamp> PreparePrefabs(TG_NewEarth terrainGenerator, IMap map, int miningBaseStartX, int miningBaseEndX, int barrierWallStartX, int barrierWallEndX, MapSize mapSize)
        {
            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();

            List<Stamp> prefabs = new List<Stamp>();

            HandleDugletteMound(terrainGenerator, ref prefabs, map, "Duglette Mound Surface", "Duglette Den Vanilla", miningBaseStartX, miningBaseEndX, barrierWallStartX, barrierWallEndX);
            HandleDugletteMound(terrainGenerator, ref prefabs, map, "Duglette Mound Grass Surface", "Duglette Den Grass", miningBaseStartX, miningBaseEndX, barrierWallStartX, barrierWallEndX);
            HandleDugletteMound(terrainGenerator, ref prefabs, map, "Duglette Mound Dark Surface", "Duglette Den Dark", miningBaseStartX, miningBaseEndX, barrierWallStartX, barrierWallEndX);

            // Arboreal Mounds
            RandomlyPlaceSurfacePrefabs(terrainGenerator, map, "Duglette Mound Arboreal Surface", ref prefabs, 3, 10000, barrierWallStartX, miningBaseEndX);

            // The default of 1 covers any size not listed. Each round tries one trap of each of
            // the three kinds, so LARGE allows up to 9 traps.
            int numTraps = 1;
            switch (mapSize)
            {
                case MapSize.SMALL:
                    numTraps = 1;
                    break;
                case MapSize.MEDIUM:
                    numTraps = 2;
                    break;
                case MapSize.LARGE:
                    numTraps = 3;
                    break;
            }

            // Extra Traps num decided by map size
            for (int i = 0; i < numTraps; ++i)
            {
                // Each call rescans the whole surface, so every trap sees the rectangles of traps
                // placed before it.
                RandomlyPlaceSurfacePrefabs(terrainGenerator, map, "Poison Trap", ref prefabs, 1, 10000, barrierWallStartX, miningBaseEndX);
                RandomlyPlaceSurfacePrefabs(terrainGenerator, map, "Snare Trap", ref prefabs, 1, 10000, barrierWallStartX, miningBaseEndX);
                RandomlyPlaceSurfacePrefabs(terrainGenerator, map, "Spike Trap", ref prefabs, 1, 10000, barrierWallStartX, miningBaseEndX);
            }

            // The boss chamber goes through the den routine without a mound. It gets a random
            // depth and its own spokes, but no tunnel to the surface is dug for it here.
            TileBlueprint blueprintDen = Config.GetTileBlueprintByName("Tortoise Boss");

            Stamp undergroundStamp = DetermineDenUndergroundStamp(terrainGenerator, map, blueprintDen, null);

            prefabs.Add(undergroundStamp);	// game round start will be faster if the preparsed values are stored

            return prefabs;
        }

        /// <summary>
        /// Rectangle is a struct, so Inflate changes the local copy that is then stored. Each side
        /// grows by Tile.TILE_WIDTH / 2, and width and height grow by twice that.
        /// </summary>
        private static void addOccupiedRect(TG_NewEarth terrainGenerator, Rectangle prefabRectangle)
        {
            prefabRectangle.Inflate(Tile.TILE_WIDTH / 2, Tile.TILE_WIDTH / 2);
            terrainGenerator.OccupiedPrefabRects.Add(prefabRectangle);
        }

        /// <summary>
        /// Digs a tunnel along the given points and rounds its corners
        /// </summary>
        /// <param name="map"></param>
        /// <param name="tunnelPoints"></param>
        private static void DigDugletteTunnel(IMap map, IList<Vector2> tunnelPoints)
        {
            // Every hole is dug before any corner is rounded, so the rounding pass works on the
            // finished shape of the whole tunnel.
            float tunnelFullRadius = 45;
            int tunnelBoundaryExtraTileRadius = 2;

            foreach (Vector2 point in tunnelPoints)
            {
                // Integer division turns pixel positions into tile indices.
                int tunnelBoundaryTileStartX = (int)(point.X / Tile.TILE_WIDTH);
                int tunnelBoundaryTileStartY = (int)(point.Y / Tile.TILE_HEIGHT);

                TunnelGenerator.DigHole(map, tunnelBoundaryTileStartX, tunnelBoundaryTileStartY, tunnelBoundaryExtraTileRadius, tunnelFullRadius);
            }

            foreach (Vector2 point in tunnelPoints)
            {
                int tunnelBoundaryTileStartX = (int)(point.X / Tile.TILE_WIDTH);
                int tunnelBoundaryTileStartY = (int)(point.Y / Tile.TILE_HEIGHT);

                TunnelGenerator.RoundCorners(map, tunnelBoundaryTileStartX, tunnelBoundaryTileStartY,
                    tunnelBoundaryExtraTileRadius, tunnelFullRadius);
            }
        }

        /// <summary>
        /// creates a spoke out of each entrance the blueprint defines and remembers the spoke start and end tiles on the blueprint
        /// </summary>
        private static List<Vector2> DetermineDugletteDenExtensionSpokes(IMap map, TerrainGenerator terrainGenerator, int startX, int startY, TileBlueprint blueprint)
        {
            // Each spoke reaches 20 tiles out from its entrance, subject to whole-tile truncation
            // in the spoke math.
            float extensionMagnitudeTiles = 20f;	// default distance extended away in tile units

            List<Vector2> extensionSpokes = new List<Vector2>();

            // Each entrance is optional, and NullIntPoint marks an absent one. The ref arguments
            // write spoke tiles onto this blueprint object, replacing any values from an earlier
            // den that used the same object.
            if (blueprint.LeftEntranceTileRelPos != TileBlueprint.NullIntPoint)
            {
                extensionSpokes.AddRange(DetermineDenExtensionSpoke(map, startX, startY, blueprint, blueprint.LeftEntranceTileRelPos, extensionMagnitudeTiles,
                    ref blueprint.LeftSpokeStartGlobalTile, ref blueprint.LeftSpokeEndGlobalTile));
            }

            if (blueprint.RightEntranceTileRelPos != TileBlueprint.NullIntPoint)
            {
                extensionSpokes.AddRange(DetermineDenExtensionSpoke(map, startX, startY, blueprint, blueprint.RightEntranceTileRelPos, extensionMagnitudeTiles,
                    ref blueprint.RightSpokeStartGlobalTile, ref blueprint.RightSpokeEndGlobalTile));
            }

            if (blueprint.TopEntranceTileRelPos != TileBlueprint.NullIntPoint)
            {
                extensionSpokes.AddRange(DetermineDenExtensionSpoke(map, startX, startY, blueprint, blueprint.TopEntranceTileRelPos, extensionMagnitudeTiles,
                    ref blueprint.TopSpokeStartGlobalTile, ref blueprint.TopSpokeEndGlobalTile));
            }

            if (blueprint.TopEntranceTileRelPos2 != TileBlueprint.NullIntPoint)
            {
                extensionSpokes.AddRange(DetermineDenExtensionSpoke(map, startX, startY, blueprint, blueprint.TopEntranceTileRelPos2, extensionMagnitudeTiles,
                    ref blueprint.TopSpokeStartGlobalTile2, ref blueprint.TopSpokeEndGlobalTile2));
            }

            if (blueprint.BottomEntranceTileRelPos != TileBlueprint.NullIntPoint)
            {
                extensionSpokes.AddRange(DetermineDenExtensionSpoke(map, startX, startY, blueprint, blueprint.BottomEntranceTileRelPos, extensionMagnitudeTiles,
                    ref blueprint.BottomSpokeStartGlobalTile, ref blueprint.BottomSpokeEndGlobalTile));
            }

            // Points from all spokes are joined into one list. DigDugletteTunnel digs point by
            // point, so this merge does not join the spokes to each other.
            return extensionSpokes;
        }

        /// <summary>
        /// Aims from the prefab's centre tile toward the entrance tile and extends that far in the
        /// same direction. Each direction component is multiplied by spokeDistTiles and truncated,
        /// so a component of 0.7 gives 14 tiles. It returns no points if the entrance has either
        /// coordinate equal to the sentinel's.
        /// </summary>
        private static List<Vector2> DetermineDenExtensionSpoke(IMap map, int startX, int startY, TileBlueprint blueprint, IntPoint relPointTile, float spokeDistTiles,
            ref IntPoint startPoint, ref IntPoint endPoint)
        {
            if (relPointTile.X != TileBlueprint.NullIntPoint.X && relPointTile.Y != TileBlueprint.NullIntPoint.Y)
            {
                // get direction of the spoke away from the prefab center, then extend away in that direction

                IntPoint globalPointTile = new IntPoint(startX + relPointTile.X, startY + relPointTile.Y);

                // The centre uses integer division before the float cast, so a width of 31 puts
                // the centre at startX + 15.
                Vector2 direction = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad((float)(startX + blueprint._tilePrefab.GetWidth() / 2), ((float)(startY + blueprint._tilePrefab.GetHeight() / 2)), globalPointTile.X, globalPointTile.Y));
                IntPoint fartherPointTile = new IntPoint(globalPointTile.X + (int)(direction.X * spokeDistTiles), globalPointTile.Y + (int)(direction.Y * spokeDistTiles));

                startPoint = globalPointTile;
                endPoint = fartherPointTile;

                return GenerateTunnelPoints(map, globalPointTile, fartherPointTile);
            }

            return new List<Vector2>();
        }

        private static List<Vector2> GenerateTunnelPoints( IMap map, IntPoint StartPoint, IntPoint EndPoint)
        {
            return GenerateTunnelPoints(map, StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y);
        }

        // place a prefab, check constraints
        private static IntPoint AddAntPrefabRoom( TG_NewEarth terrainGenerator, IMap map, string roomBPName, float maxRange, float minRange, IntPoint queenBPCenterTile, float minTileBufferBetweenPrefabs)
        {
            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();

            TileBlueprint roomBlueprint = Config.GetTileBlueprintByName(roomBPName);

            int stampWidth = roomBlueprint._tilePrefab.GetWidth();//in block units
            int stampHeight = roomBlueprint._tilePrefab.GetHeight();//in block units

            int stampX = MathUtils.random.Next(numCols - stampWidth - 1);
            // The row is numRows/2 plus 0 to numRows/2 - height - 101. With 1000 rows and a height
            // of 40, that is 500 to 859. Random.Next throws if its bound is negative.
            int stampY = numRows / 2 + MathUtils.random.Next(numRows / 2 - stampHeight - 100);

            Rectangle stampRect = new Rectangle(stampX, stampY, roomBlueprint._tilePrefab.GetWidth(), roomBlueprint._tilePrefab.GetHeight());
            IntPoint stampCenter = new IntPoint(stampX + (stampWidth / 2), stampY + (stampWidth / 2));//center point in BlOCK UNITS NOT TILE UNITS

            // Both centres are scaled the same way before measuring, so minRange and maxRange are
            // in those scaled units.
            float distFromQueenChamber = GeomUtils.distance((stampCenter.X * 32) + 16, (stampCenter.Y * 32) + 16, (queenBPCenterTile.X * 32) + 16, (queenBPCenterTile.Y * 32) + 16);

            bool notFarEnough = false;
            foreach (Rectangle rect in terrainGenerator.OccupiedPrefabRects)
            {
                Vector2 p = new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                if (GeomUtils.isWithin(p.X, p.Y, stampCenter.X, stampCenter.Y, minTileBufferBetweenPrefabs))
                {
                    Logger.Echo(roomBlueprint._blueprintName + " is too close to a prefab, rejiggering...");

                    notFarEnough = true;
                    break;
                }
            }

            // Every condition is recomputed on each pass, and the loop has no attempt limit.
            while ((terrainGenerator.IsRectPrefabOccupied(stampRect) || distFromQueenChamber > maxRange || distFromQueenChamber < minRange) || notFarEnough)
            {
                stampX = MathUtils.random.Next(numCols - stampWidth - 1);
                stampY = numRows / 2 + MathUtils.random.Next(numRows / 2 - stampHeight - 100);

                stampCenter = new IntPoint(stampX + (stampWidth / 2), stampY + (stampWidth / 2));//center point in BlOCK UNITS NOT TILE UNITS

                distFromQueenChamber = GeomUtils.distance((stampCenter.X * 32) + 16, (stampCenter.Y * 32) + 16, (queenBPCenterTile.X * 32) + 16, (queenBPCenterTile.Y * 32) + 16);

                if (stampX >= numCols)
                {
                    stampX -= numCols;
                }

                stampRect = new Rectangle(stampX, stampY, roomBlueprint._tilePrefab.GetWidth(), roomBlueprint._tilePrefab.GetHeight());

                notFarEnough = false;
                foreach (Rectangle rect in terrainGenerator.OccupiedPrefabRects)
                {
                    Vector2 p = new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                    if (GeomUtils.isWithin(p.X, p.Y, stampCenter.X, stampCenter.Y, minTileBufferBetweenPrefabs))
                    {
                        Logger.Echo(roomBlueprint._blueprintName + " is too close to a prefab, rejiggering...");

                        notFarEnough = true;
                        break;
                    }
                }
            }

            // Stored without Inflate, unlike rectangles that go through addOccupiedRect.
            terrainGenerator.OccupiedPrefabRects.Add(stampRect);

            Logger.Echo(roomBPName + stampX + ", " + stampY);

            return new IntPoint(stampX, stampY);
        }

        // places the room at a random depth below the surface
        static IntPoint AddAntWasteRoom( TG_NewEarth terrainGenerator, Map map, string roomBPName, float maxRange, float minRange, IntPoint queenBPCenterTile, float minTileBufferBetweenPrefabs)
        {
            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();

            TileBlueprint roomBlueprint = Config.GetTileBlueprintByName(roomBPName);

            int stampWidth = roomBlueprint._tilePrefab.GetWidth();//in block units
            int stampHeight = roomBlueprint._tilePrefab.GetHeight();//in block units

            int stampX = MathUtils.random.Next(numCols - stampWidth - 1);
            // The room starts 50 to 249 rows below the highest block in its starting column.
            int stampY = map.GetHighestBlock(stampX) + 50 + MathUtils.random.Next(200);

            Rectangle stampRect = new Rectangle(stampX, stampY, roomBlueprint._tilePrefab.GetWidth(), roomBlueprint._tilePrefab.GetHeight());
            IntPoint stampCenter = new IntPoint(stampX + (stampWidth / 2), stampY + (stampWidth / 2));//center point in BlOCK UNITS NOT TILE UNITS

            float distFromQueenChamber = GeomUtils.distance((stampCenter.X * 32) + 16, (stampCenter.Y * 32) + 16, (queenBPCenterTile.X * 32) + 16, (queenBPCenterTile.Y * 32) + 16);

            bool notFarEnough = false;
            foreach (Rectangle rect in terrainGenerator.OccupiedPrefabRects)
            {
                Vector2 p = new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                if (GeomUtils.isWithin(p.X, p.Y, stampCenter.X, stampCenter.Y, minTileBufferBetweenPrefabs))
                {
                    Logger.Echo(roomBlueprint._blueprintName + " is too close to a prefab, rejiggering...");

                    notFarEnough = true;
                    break;
                }
            }

            while ((terrainGenerator.IsRectPrefabOccupied(stampRect) || distFromQueenChamber < minRange) || notFarEnough)
            {
                stampX = MathUtils.random.Next(numCols - stampWidth - 1);
                stampY = map.GetHighestBlock(stampX) + 50 + MathUtils.random.Next(200);

                stampCenter = new IntPoint(stampX + (stampWidth / 2), stampY + (stampWidth / 2));//center point in BlOCK UNITS NOT TILE UNITS

                distFromQueenChamber = GeomUtils.distance((stampCenter.X * 32) + 16, (stampCenter.Y * 32) + 16, (queenBPCenterTile.X * 32) + 16, (queenBPCenterTile.Y * 32) + 16);

                if (stampX >= numCols)
                {
                    stampX -= numCols;
                }

                stampRect = new Rectangle(stampX, stampY, roomBlueprint._tilePrefab.GetWidth(), roomBlueprint._tilePrefab.GetHeight());

                notFarEnough = false;
                foreach (Rectangle rect in terrainGenerator.OccupiedPrefabRects)
                {
                    Vector2 p = new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                    if (GeomUtils.isWithin(p.X, p.Y, stampCenter.X, stampCenter.Y, minTileBufferBetweenPrefabs))
                    {
                        Logger.Echo(roomBlueprint._blueprintName + " is too close to a prefab, rejiggering...");

                        notFarEnough = true;
                        break;
                    }
                }
            }

            terrainGenerator.OccupiedPrefabRects.Add(stampRect);

            Logger.Echo(roomBPName + stampX + ", " + stampY);

            return new IntPoint(stampX, stampY);
        }

        /// <summary>
        /// Seeds wormgrass around interior tunnel points, then digs and rounds the tunnel the same
        /// way as DigDugletteTunnel, with a larger radius. The wormgrass is written before any hole
        /// is dug, so the digging passes run on a map that already holds it.
        /// </summary>
        static void AddAntTunnel(IMap map, IList<Vector2> tunnelPoints)
        {
            float tunnelFullRadius = 64;
            int tunnelBoundaryExtraTileRadius = 2;
            int wormgrassPlaceTileRange = 5; 
            float maxRadiusOfWormgrassPlaceArea = 200f;

            int tunnelCount = tunnelPoints.Count;
            // Skips the first two and last two points, so tunnels with fewer than five points get
            // no wormgrass.
            for (int i = 2; i < tunnelCount - 2; i++)
            {
                Vector2 point = tunnelPoints[i];

                // randomly apply a wormgrass 
                if (MathUtils.random.NextDouble() >= 0.35)
                {
                    int pointTileX = (int)(point.X / Tile.TILE_WIDTH);
                    int pointTileY = (int)(point.Y / Tile.TILE_HEIGHT);

                    for (int x = pointTileX - wormgrassPlaceTileRange; x <= pointTileX + wormgrassPlaceTileRange; ++x)
                    {
                        // Scans an 11×11 tile square around the point, five tiles each way.
                        for (int y = pointTileY - wormgrassPlaceTileRange; y <= pointTileY + wormgrassPlaceTileRange; ++y)
                        {
                            Vector2 spotCenter = new Vector2(x * Tile.TILE_WIDTH + Tile.TILE_WIDTH / 2, y * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT / 2);

                            float distance = GeomUtils.distance(point.X, point.Y, spotCenter.X, spotCenter.Y);

                            // The chance falls linearly with pixel distance. A tile centre 50 px
                            // away gets 1 - 50/200 = 0.75, and one 200 px or more away is skipped.
                            float finalChance = 1f - distance / maxRadiusOfWormgrassPlaceArea;
                            if (finalChance <= 0) continue;

                            if ((float)MathUtils.random.NextDouble() < finalChance)
                            {
                                map.SetTile(x, y, TileHandler.GetNewTileByID(TileID.WORMGRASS), true);
                            }
                        }
                    }
                }
            }

            foreach (Vector2 point in tunnelPoints)
            {
                int tunnelBoundaryTileStartX = (int)(point.X / Tile.TILE_WIDTH);
                int tunnelBoundaryTileStartY = (int)(point.Y / Tile.TILE_HEIGHT);

                TunnelGenerator.DigHole(map, tunnelBoundaryTileStartX, tunnelBoundaryTileStartY, tunnelBoundaryExtraTileRadius, tunnelFullRadius);
            }

            foreach (Vector2 point in tunnelPoints)
            {
                int tunnelBoundaryTileStartX = (int)(point.X / Tile.TILE_WIDTH);
                int tunnelBoundaryTileStartY = (int)(point.Y / Tile.TILE_HEIGHT);

                TunnelGenerator.RoundCorners(map, tunnelBoundaryTileStartX, tunnelBoundaryTileStartY,
                    tunnelBoundaryExtraTileRadius, tunnelFullRadius); 
            }
        }


        /// <summary>
        /// Returns tunnel points running from the start tile to the end tile
        /// </summary>
        static List<Vector2> GenerateTunnelPoints(IMap map, int startTileX, int startTileY, int endTileX, int endTileY)
        {
            Vector2 tunnelStartPoint = new Vector2((startTileX * Tile.TILE_WIDTH) + Tile.TILE_WIDTH / 2, (startTileY * Tile.TILE_HEIGHT) + Tile.TILE_HEIGHT / 2);// center of tile

            Vector2 tunnelEndPoint = new Vector2((endTileX * Tile.TILE_WIDTH) + Tile.TILE_WIDTH / 2, (endTileY * Tile.TILE_HEIGHT) + Tile.TILE_HEIGHT / 2);// center of tile

            float fullTunnelLength = GeomUtils.distance(tunnelStartPoint.X, tunnelStartPoint.Y, tunnelEndPoint.X, tunnelEndPoint.Y);

            // ACQUIRE OPTIMUM TUNNEL DELTA RADIAL DISTANCE
            float delta = fullTunnelLength;

            int recursions = 1;

            // Ends with recursions = k + 1, where k is the smallest count of halvings that brings
            // the length to 2 tile widths or less. For a length of 10 widths, delta goes 5, 2.5,
            // 1.25, so recursions is 4. A length already at 2 widths or less keeps recursions at
            // 1.
            while (delta > Tile.TILE_WIDTH * 2)
            {
                delta = fullTunnelLength;
                for (int i = 0; i < recursions; ++i)
                {
                    delta /= 2;
                }
                recursions++;
            }

            return TunnelGenerator.GenerateTunnelPoints(map, tunnelStartPoint, tunnelEndPoint, recursions, fullTunnelLength / 4f);
        }

        /// <summary>
        /// Places one TallGrass for each chunk across the map's width. A random column qualifies
        /// only if it and the next two columns share one surface row and each surface tile has a
        /// grass covering. A failed roll undoes the count with i--, so the loop keeps going with no
        /// attempt limit.
        /// </summary>
        public static void PlaceGrass(IMap map)
        {
            int chunks = map.NumChunksWidth;
            int numCols = map.GetNumCols();
            for (int i = 0; i < chunks; ++i)
            {
                int cc = 0;
                int numCol = MathUtils.random.Next(numCols);
                int firstHighestBlock = map.GetHighestBlock(numCol);

                bool skip = true;
                for (int xx = numCol; xx <= numCol + 2; ++xx)
                {
                    cc++;
                    int newX = MathUtils.LoopInt(numCols, xx);
                    int newLow = map.GetHighestBlock(newX);
                    if (firstHighestBlock != newLow)
                    {
                        skip = false;
                        break;
                    }
                    ITile tempTile = map.GetTileUnsafe(newX, newLow);
                    if (tempTile == null || tempTile.CoveringType != CoveringType.GRASS)
                    {
                        skip = false;
                        break;
                    }
                }

                if (!skip)
                {
                    i--;
                    continue;
                }

                TallGrass tallGrass = new TallGrass();
                // Centres the grass on the three-column span and puts its bottom at the top of the
                // surface row. For column 10 it is centred at 10W + 1.5W, where W is
                // Tile.TILE_WIDTH.
                tallGrass.Pos = new Vector2((numCol * Tile.TILE_WIDTH) + (3 * Tile.TILE_WIDTH) / 2 - (tallGrass.Width / 2), (firstHighestBlock * Tile.TILE_HEIGHT) - (tallGrass.Height));

                map.AddMobToWorld(tallGrass, true);
            }
        }

        /// <summary>
        /// Works out a player spawn point and pastes every stamp. For the boss chamber it hands
        /// that spawn point to nearby marker stands through MarkHack. It digs each stamp's spoke
        /// tunnels only after all pasting is done.
        /// </summary>
        public static void PlacePrefabs(IMap map, TerrainGenerator terrainGenerator, IList<Stamp> prefabs, int travelNodeStartX, int travelNodeStartY, TileBlueprint travelNodeBP)
        {
            int prefabSpawnTileX = (map.GetNumCols()) / 2;
            int prefabSpawnTileY = map.GetHighestBlock(prefabSpawnTileX);
            // The default spawn is the middle column, horizontally centred on that tile, with the
            // player's feet on top of its surface row.
            Vector2 prefabSpawnLocation = new Vector2(prefabSpawnTileX * 32 + 16 - SpaceGame._playerEntity.Width / 2, prefabSpawnTileY * 32 - SpaceGame._playerEntity.Height);

            //last check so we can spawn the player at the static prefab still
            Vector2 travelNodeStaticPedestalCenter = new Vector2(((travelNodeStartX + travelNodeBP._tilePrefab.GetWidth() / 2) * 32 + 16),
                        ((travelNodeStartY + travelNodeBP._tilePrefab.GetHeight() / 2) * 32 + 16));

            // Searches the chunks around the travel node pedestal's centre. If several pedestal
            // exits are found, the last one found sets the spawn.
            foreach (Chunk chunk in map.GetChunkAndSurroundingChunks(travelNodeStaticPedestalCenter))
            {
                foreach (StaticPrefab prefab in chunk.StaticPrefabs)
                {

                    if (prefab.StaticPrefabType == StaticPrefabType.XENOID_WAYPOINT_ROOM_PEDESTAL_EXIT)
                    {
                        // Centres the player on the pedestal exit and lifts them two half-tiles
                        // above its bottom edge.
                        prefabSpawnLocation = new Vector2(prefab.GlobalCenter.X - SpaceGame._playerEntity.Width / 2, prefab.Y + prefab.Height - SpaceGame._playerEntity.Height - (Tile.TILE_HEIGHT_HALF * 2));
                    }
                }
            }

            foreach (Stamp stamp in prefabs)
            {
                if (stamp != null)
                {
                    NewSaveHandler.PasteSchematic(map, stamp.rectangle.X, stamp.rectangle.Y, stamp.blueprint._tilePrefab, true, false);

                    // The boss chamber is recognised only by its blueprint name, so renaming the
                    // blueprint would skip the marker step.
                    if (stamp.blueprint._blueprintName == "Tortoise Boss")
                    {
                        Vector2 center = new Vector2(stamp.rectangle.X * 32 + stamp.rectangle.Width * 32 / 2, stamp.rectangle.Y * 32 + stamp.rectangle.Height * 32 / 2);

                        foreach (Chunk chunk in map.GetChunkAndSurroundingChunks(center))
                        {
                            foreach (InventoryItem item in chunk.InventoryItems)
                            {
                                // Stands are matched by their type enum before the as-cast, and
                                // MarkHack receives the final spawn location.
                                if (item.NewInventoryItemType == InventoryItemType.XENOID_LOCATION_MARKER_STAND)
                                {
                                    (item as XenoidLocationMarkerStand).MarkHack(map, prefabSpawnLocation);
                                }
                            }
                        }
                    }
                }
            }

            // need to call this after pasting all the prefabs, so we don't dig through already dug tiles
            foreach (Stamp stamp in prefabs)
            {
                // Mound, arboreal and trap stamps carry no spokes. Only den stamps, including the
                // boss chamber, dig here.
                if (stamp != null && stamp.extensionSpokes != null)
                {
                    DigDugletteTunnel(map, stamp.extensionSpokes);
                }
            }
        }
    }
}
