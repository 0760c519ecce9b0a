/*
 * Places a cluster of ant rooms in the lower half of a tile map and links them with tunnels.
 * PreparePrefabs picks a random spot for a queen room and for four satellite rooms, and records
 * each room's rectangle in the terrain generator's OccupiedPrefabRects so later rooms avoid it. It
 * then works out each room's entrance spokes, gives each satellite room one of the queen's spoke
 * ends, and digs the connecting tunnels straight into the map. The stamps it returns are meant for
 * PlacePrefabs, which pastes the room schematics and then digs their spokes. Room positions are in
 * tiles; tunnel paths are in world units of 32 per tile, measured from tile centres.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.XML;
using SignsOfLife.IO;
using SignsOfLife.Utils;

namespace SignsOfLife.Generators.Terrain
{
    /// <summary>
    /// Ant queen, ant soldier and ant vertical rooms
    /// </summary>
    static class AntBiome
    {
        /// <summary>
        /// Runs in a fixed order. First it places the queen room, then the soldier, vertical, food
        /// and waste rooms. Next it computes spokes, which writes the spoke tiles onto each
        /// blueprint. Then it picks tunnel ends from the queen's spokes and digs the four tunnels.
        /// It returns five stamps; the rooms themselves are not pasted here.
        /// </summary>
        public static IList<Stamp> PreparePrefabs(TG_NewEarth terrainGenerator, IMap map)
        {
            // generate the things
            // ant queen starting box
            // ant soldier room + tunnel 
            // ant vertical room + tunnel

            #region should go into the stamp generation section.. probably
            int mapWidth = map.GetNumCols();
            // Sizes are in tiles. All later placement ranges and rectangles are measured against
            // these counts.
            int mapHeight = map.GetNumRows();

            // house the stamps we'll generate
            IList<Stamp> stamps = new List<Stamp>(8);

            // get a reference to the ant queen room
            TileBlueprint bpQueenRoom = Config.GetTileBlueprintByName("Ant Queen Room");
            // Width and height of the prefab in tiles. They bound the random placement so the room
            // fits inside the map.
            int antQueenRoomWidth = bpQueenRoom._tilePrefab.GetWidth();
            int antQueenRoomHeight = bpQueenRoom._tilePrefab.GetHeight();

            // determine its placement
            int antQueenStartRoomX = MathUtils.random.Next(mapWidth - antQueenRoomWidth - 1);
            // Keeps the room in the lower half and leaves about 100 rows below it. For mapHeight
            // 2000 and height 40, Y is 1000 plus a value in [0, 860), so the bottom edge is at
            // most row 1899.
            int antQueenStartRoomY = (mapHeight / 2) + MathUtils.random.Next((mapHeight / 2) - antQueenRoomHeight - 100);
            // Top-left tile and size of the queen room. This rectangle is tested against, and then
            // added to, the occupied list.
            Rectangle antQueenStartRoomRectangle = new Rectangle(antQueenStartRoomX, antQueenStartRoomY, bpQueenRoom._tilePrefab.GetWidth(), bpQueenRoom._tilePrefab.GetHeight());
            // loop this bad boy until we make sure we don't place this prefab on top of another one
            while (terrainGenerator.IsRectPrefabOccupied(antQueenStartRoomRectangle))
            {
                // The queen room is only rerolled for overlap with existing prefab rectangles; it
                // has no distance constraints, unlike the satellite rooms.
                antQueenStartRoomX = MathUtils.random.Next(mapWidth - antQueenRoomWidth - 1);
                antQueenStartRoomY = (mapHeight / 2) + MathUtils.random.Next((mapHeight / 2) - antQueenRoomHeight - 100);
                antQueenStartRoomRectangle = new Rectangle(antQueenStartRoomX, antQueenStartRoomY, bpQueenRoom._tilePrefab.GetWidth(), bpQueenRoom._tilePrefab.GetHeight());
            }

            // make sure we mark this off so other prefabs no longer
            addOccupiedRect(terrainGenerator, antQueenStartRoomRectangle);

            Logger.Echo("Ant Queen Room: " + antQueenStartRoomX + ", " + antQueenStartRoomY);
            int antQueenStartRoomWorldOffsetX = antQueenStartRoomX;
            int antQueenStartRoomWorldOffsetY = antQueenStartRoomY;

            // Tile used as the queen's reference point. It is used for the distance limits on the
            // satellite rooms and for deciding whether a satellite lies left of the queen.
            IntPoint queenBPCenterTile = new IntPoint(antQueenStartRoomWorldOffsetX + antQueenRoomWidth / 2, antQueenStartRoomWorldOffsetY + antQueenRoomWidth / 2);

            // The range limits are compared with distances in world units (32 per tile), so 3200
            // is 100 tiles and 8000 is 250 tiles. The buffer of 80 is compared against tile
            // coordinates, so it means 80 tiles.
            float minRange = 400f * 8;
            float maxRange = 1000f * 8; 
            float minTileBufferBetweenPrefabs = 10 * 8;

            // The blueprint is fetched here only to size the returned rectangle; AddAntPrefabRoom
            // looks up the same name itself.
            TileBlueprint bpAntSoldierRoom = Config.GetTileBlueprintByName("Ant Soldier Room");
            // Each AddAntPrefabRoom call adds its rectangle to OccupiedPrefabRects, so each room
            // must also keep its buffer from the rooms placed before it.
            IntPoint antSoldierRoomOffsetIntPoint = AddAntPrefabRoom(terrainGenerator, map, "Ant Soldier Room", maxRange, minRange,
                queenBPCenterTile, minTileBufferBetweenPrefabs);
            Rectangle antSoldierRoomRectangle = new Rectangle(antSoldierRoomOffsetIntPoint.X, antSoldierRoomOffsetIntPoint.Y,
                bpAntSoldierRoom._tilePrefab.GetWidth(), bpAntSoldierRoom._tilePrefab.GetHeight());

            TileBlueprint bpAntVertRoom = Config.GetTileBlueprintByName("Ant Vertical Room");
            IntPoint antVertRoomOffsetIntPoint = AddAntPrefabRoom(terrainGenerator, map, "Ant Vertical Room", maxRange, minRange, 
                queenBPCenterTile, minTileBufferBetweenPrefabs);
            Rectangle antVertRoomRectangle = new Rectangle(antVertRoomOffsetIntPoint.X, antVertRoomOffsetIntPoint.Y,
                bpAntVertRoom._tilePrefab.GetWidth(), bpAntVertRoom._tilePrefab.GetHeight());

            TileBlueprint bpAntFoodRoom = Config.GetTileBlueprintByName("Ant Food Room");
            IntPoint antFoodRoomWorldOffsetIntPoint = AddAntPrefabRoom(terrainGenerator, map, "Ant Food Room", maxRange, minRange,
                queenBPCenterTile, minTileBufferBetweenPrefabs);
            Rectangle antFoodRoomRectangle = new Rectangle(antFoodRoomWorldOffsetIntPoint.X, antFoodRoomWorldOffsetIntPoint.Y
                , bpAntFoodRoom._tilePrefab.GetWidth(), bpAntFoodRoom._tilePrefab.GetHeight());

            TileBlueprint bpAntWasteRoom = Config.GetTileBlueprintByName("Ant Waste Room");
            IntPoint antWasteRoomOffsetIntPoint = AddAntPrefabRoom(terrainGenerator, map, "Ant Waste Room", maxRange, minRange,
                queenBPCenterTile, minTileBufferBetweenPrefabs);
            Rectangle antWasteRoomRectangle = new Rectangle(antWasteRoomOffsetIntPoint.X, antWasteRoomOffsetIntPoint.Y
                , bpAntWasteRoom._tilePrefab.GetWidth(), bpAntWasteRoom._tilePrefab.GetHeight());

            // Besides returning the spoke path, this writes the queen blueprint's four spoke start
            // and end tiles. The tunnel-end pools below read those fields, so this has to run
            // first.
            List<Vector2> extensionSpokePoints = DetermineAntRoomExtensionSpokes(map, terrainGenerator, antQueenStartRoomX, antQueenStartRoomY,
                bpQueenRoom);
            // The stamp keeps the spoke path so PlacePrefabs can dig it after the schematic is
            // pasted.
            stamps.Add(new Stamp(bpQueenRoom, antQueenStartRoomRectangle, extensionSpokePoints));

            // Also sets the soldier blueprint's spoke end tiles, which GenerateAntTunnelPoints
            // reads when choosing which side to tunnel into.
            extensionSpokePoints = DetermineAntRoomExtensionSpokes(map, terrainGenerator, antSoldierRoomOffsetIntPoint.X,
                antSoldierRoomOffsetIntPoint.Y, bpAntSoldierRoom);
            stamps.Add(new Stamp(bpAntSoldierRoom, antSoldierRoomRectangle, extensionSpokePoints));

            extensionSpokePoints = DetermineAntRoomExtensionSpokes(map, terrainGenerator, antVertRoomOffsetIntPoint.X,
                antVertRoomOffsetIntPoint.Y, bpAntVertRoom);
            stamps.Add(new Stamp(bpAntVertRoom, antVertRoomRectangle, extensionSpokePoints));

            extensionSpokePoints = DetermineAntRoomExtensionSpokes(map, terrainGenerator, antFoodRoomWorldOffsetIntPoint.X,
                antFoodRoomWorldOffsetIntPoint.Y, bpAntFoodRoom);
            stamps.Add(new Stamp(bpAntFoodRoom, antFoodRoomRectangle, extensionSpokePoints));

            extensionSpokePoints = DetermineAntRoomExtensionSpokes(map, terrainGenerator, antWasteRoomOffsetIntPoint.X,
                antWasteRoomOffsetIntPoint.Y, bpAntWasteRoom);
            stamps.Add(new Stamp(bpAntWasteRoom, antWasteRoomRectangle, extensionSpokePoints));
            #endregion 

            // Candidate tunnel ends on the queen's left side, taken from its two left spoke ends.
            List<IntPoint> possibleSoldierRoomTunnelEndIntPoints = new List<IntPoint>();
            possibleSoldierRoomTunnelEndIntPoints.Add(bpQueenRoom.LeftSpokeEndGlobalTile);
            possibleSoldierRoomTunnelEndIntPoints.Add(bpQueenRoom.LeftSpokeEndGlobalTile2);

            // Candidate tunnel ends on the queen's right side, taken from its two right spoke
            // ends.
            List<IntPoint> possibleWasteRoomTunnelEndIntPoints = new List<IntPoint>();
            possibleWasteRoomTunnelEndIntPoints.Add(bpQueenRoom.RightSpokeEndGlobalTile);
            possibleWasteRoomTunnelEndIntPoints.Add(bpQueenRoom.RightSpokeEndGlobalTile2);

            // ant waste
            int randomRoll;
            IntPoint antWasteRoomTunnelEndInt = new IntPoint();
            // A room whose centre column is left of the queen's centre, or any room once the right
            // pool is empty, draws from the left pool first. Otherwise it draws from the right
            // pool. Each end is removed once used, so no two rooms share a queen spoke end.
            if (((antWasteRoomOffsetIntPoint.X + bpAntWasteRoom._tilePrefab.GetWidth() / 2) < (queenBPCenterTile.X)) ||
                 possibleWasteRoomTunnelEndIntPoints.Count == 0)
            {
                // If the left pool is already used up, the room falls back to a right-side end
                // even though it lies to the left.
                if (possibleSoldierRoomTunnelEndIntPoints.Count > 0)
                {
                    randomRoll = MathUtils.random.Next(possibleSoldierRoomTunnelEndIntPoints.Count);
                    antWasteRoomTunnelEndInt = possibleSoldierRoomTunnelEndIntPoints[randomRoll];
                    possibleSoldierRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
                else
                {
                    randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                    antWasteRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                    possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
            }
            else
            {
                // Rooms at or right of the queen's centre column draw a random right-side end.
                randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                antWasteRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
            }

            // ant soldier room
            IntPoint antSoldierRoomTunnelEndInt = new IntPoint();
            // Same rule as above, applied in the order waste, soldier, vertical, food. Earlier
            // rooms get first pick: if all four rooms lie left, waste and soldier take both left
            // ends, and vertical and food are pushed to the right ends.
            if (((antSoldierRoomOffsetIntPoint.X + bpAntSoldierRoom._tilePrefab.GetWidth() / 2) < (queenBPCenterTile.X)) ||
                 possibleWasteRoomTunnelEndIntPoints.Count == 0)
            {
                if (possibleSoldierRoomTunnelEndIntPoints.Count > 0)
                {
                    randomRoll = MathUtils.random.Next(possibleSoldierRoomTunnelEndIntPoints.Count);
                    antSoldierRoomTunnelEndInt = possibleSoldierRoomTunnelEndIntPoints[randomRoll];
                    possibleSoldierRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
                else
                {
                    randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                    antSoldierRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                    possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
            }
            else
            {
                randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                antSoldierRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
            }

            // ant vert room
            IntPoint antVertRoomTunnelEndInt = new IntPoint();
            // Same selection for the vertical room, using whatever ends the waste and soldier
            // rooms left behind.
            if (((antVertRoomOffsetIntPoint.X + bpAntVertRoom._tilePrefab.GetWidth() / 2) < (queenBPCenterTile.X)) ||
                 possibleWasteRoomTunnelEndIntPoints.Count == 0)
            {
                if (possibleSoldierRoomTunnelEndIntPoints.Count > 0)
                {
                    randomRoll = MathUtils.random.Next(possibleSoldierRoomTunnelEndIntPoints.Count);
                    antVertRoomTunnelEndInt = possibleSoldierRoomTunnelEndIntPoints[randomRoll];
                    possibleSoldierRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
                else
                {
                    randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                    antVertRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                    possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
            }
            else
            {
                randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                antVertRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
            }

            // ant food
            IntPoint antFoodRoomTunnelEndInt = new IntPoint();
            // The food room comes last and takes from whatever remains in the two pools.
            if (((antFoodRoomWorldOffsetIntPoint.X + bpAntFoodRoom._tilePrefab.GetWidth() / 2) < (queenBPCenterTile.X)) ||
                 possibleWasteRoomTunnelEndIntPoints.Count == 0)
            {
                if (possibleSoldierRoomTunnelEndIntPoints.Count > 0)
                {
                    randomRoll = MathUtils.random.Next(possibleSoldierRoomTunnelEndIntPoints.Count);
                    antFoodRoomTunnelEndInt = possibleSoldierRoomTunnelEndIntPoints[randomRoll];
                    possibleSoldierRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
                else
                {
                    randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                    antFoodRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                    possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
                }
            }
            else
            {
                randomRoll = MathUtils.random.Next(possibleWasteRoomTunnelEndIntPoints.Count);
                antFoodRoomTunnelEndInt = possibleWasteRoomTunnelEndIntPoints[randomRoll];
                possibleWasteRoomTunnelEndIntPoints.RemoveAt(randomRoll);
            }


            // ANT SOLDIER TO QUEEN

            // START ANT ROOM GENERATION

            // Queen to Ant Soldier
            List<Vector2> tunnelPoints;
            // Tunnels are carved into the map during this call, while the room schematics and
            // spokes are only written later by PlacePrefabs.
            tunnelPoints = GenerateAntTunnelPoints(map, bpAntSoldierRoom, antSoldierRoomOffsetIntPoint, antSoldierRoomTunnelEndInt);
            DigAntTunnel(map, tunnelPoints);

            // ant vert - queen
            List<Vector2> antVertRoomTunnelPoints;
            // Tunnel from the chosen queen spoke end to the vertical room's left or right spoke
            // end.
            antVertRoomTunnelPoints = GenerateAntTunnelPoints(map, bpAntVertRoom, antVertRoomOffsetIntPoint, antVertRoomTunnelEndInt);
            DigAntTunnel(map, antVertRoomTunnelPoints);

            // ant food - queen
            List<Vector2> antFoodRoomTunnelPoints;
            // Tunnel from the chosen queen spoke end to the food room's left or right spoke end.
            antFoodRoomTunnelPoints = GenerateAntTunnelPoints(map, bpAntFoodRoom, antFoodRoomWorldOffsetIntPoint, antFoodRoomTunnelEndInt);
            DigAntTunnel(map, antFoodRoomTunnelPoints);

            // ant waste - queen
            List<Vector2> antWasteRoomTunnelPoints;
            // Tunnel from the chosen queen spoke end to the waste room's left or right spoke end.
            antWasteRoomTunnelPoints = GenerateAntTunnelPoints(map,
                bpAntWasteRoom, antWasteRoomOffsetIntPoint, antWasteRoomTunnelEndInt);
            DigAntTunnel(map, antWasteRoomTunnelPoints);
            // END ANT ROOM GENERATION

            return stamps;
        }

        /// <summary>
        /// Builds the tunnel path from a queen spoke end to one of the room's first-pair spoke
        /// ends. It reads the spoke tiles that DetermineAntRoomExtensionSpokes wrote onto the
        /// blueprint, so it needs that call first.
        /// </summary>
        private static List<Vector2> GenerateAntTunnelPoints(IMap map, TileBlueprint soldierBP, IntPoint antSoldierStartTile, IntPoint soldierConnectionPoint)
        {
            List<Vector2> tunnelPoints;
            // Uses the left spoke when the queen end lies left of the room's left edge and the
            // left spoke end is set on both coordinates. Example: an end at column 300 and a room
            // starting at column 500 tunnel to the left spoke.
            if (soldierConnectionPoint.X < antSoldierStartTile.X && soldierBP.LeftSpokeEndGlobalTile.X != TileBlueprint.NullIntPoint.X
                && soldierBP.LeftSpokeEndGlobalTile.Y != TileBlueprint.NullIntPoint.Y)
            {
                tunnelPoints = GenerateTunnelPoints(map, soldierConnectionPoint.X, soldierConnectionPoint.Y,
                    soldierBP.LeftSpokeEndGlobalTile.X, soldierBP.LeftSpokeEndGlobalTile.Y);
            }
            else
            {
                // Every other case tunnels to the right spoke end, including when the left spoke
                // end is unset; the right spoke end is not checked here.
                tunnelPoints = GenerateTunnelPoints(map, soldierConnectionPoint.X, soldierConnectionPoint.Y,
                    soldierBP.RightSpokeEndGlobalTile.X, soldierBP.RightSpokeEndGlobalTile.Y);
            }
            return tunnelPoints;
        }

        /// <summary>
        /// Rectangle is a value type, so Inflate changes only this copy before it is stored.
        /// Inflate(16, 16) grows each side by 16 tiles: 60x40 at (100, 1200) becomes 92x72 at (84,
        /// 1184).
        /// </summary>
        private static void addOccupiedRect(TG_NewEarth terrainGenerator, Rectangle prefabRectangle)
        {
            prefabRectangle.Inflate(16, 16);
            terrainGenerator.OccupiedPrefabRects.Add(prefabRectangle);
        }

        /// <summary>
        /// Lines the tunnel path with reinforced ant comb, then digs a hole at every point. Because
        /// the digging runs after the comb pass, DigHole acts on tiles the comb pass may already
        /// have set.
        /// </summary>
        static void DigAntTunnel(IMap map, IList<Vector2> tunnelPoints)
        {
            float radius = 64;
            int maxDepth = 2;
            int antRoomTunnelGaussianSpreadTiles = 5;

            float antRoomGaussianSpreadDist = 200f;

            // The first two and last two points get no comb, so the comb starts a little way from
            // each end. A path of four or fewer points gets no comb at all.
            for (int i = 2, count = tunnelPoints.Count; i < count - 2; i++)
            {
                Vector2 tunnelCenter = tunnelPoints[i];

                // About 35% of points are skipped at random, which leaves gaps in the comb lining.
                if (MathUtils.random.NextDouble() < 0.350)
                {
                    continue;
                }

                // Path points are world coordinates; dividing by 32 and truncating gives the tile
                // that holds them.
                int col = (int)(tunnelCenter.X / 32f);
                int row = (int)(tunnelCenter.Y / 32f);

                // Scans an 11 by 11 tile square centred on that tile.
                int startCol = col - antRoomTunnelGaussianSpreadTiles;
                int endCol = col + antRoomTunnelGaussianSpreadTiles;

                int startRow = row - antRoomTunnelGaussianSpreadTiles;
                int endRow = row + antRoomTunnelGaussianSpreadTiles;


                for (int colOffset = startCol; colOffset <= endCol; colOffset++)
                {

                    for (int rowOffset = startRow; rowOffset <= endRow; rowOffset++)
                    {
                        // World position of the scanned tile's centre, which is what the distance
                        // below is measured to.
                        Vector2 tc = new Vector2(colOffset * 32 + 16, rowOffset * 32 + 16);

                        float dist = GeomUtils.distance(tunnelCenter.X, tunnelCenter.Y, tc.X, tc.Y);
                        // Chance of placing comb falls linearly with distance: 0 units gives 1,
                        // 100 units gives 0.5, and 200 or more gives 0. The square's far corners,
                        // about 226 units away, are therefore never filled.
                        float distToTunnelCenter = (1f - (dist / antRoomGaussianSpreadDist));

                        if (distToTunnelCenter <= 0f)
                        {
                            continue;
                        }

                        var rand = (float)MathUtils.random.NextDouble();
                        // NextDouble is below 1, so a tile exactly at the point's centre is always
                        // filled.
                        if (rand < distToTunnelCenter)
                        {
                            map.SetTile(colOffset, rowOffset, TileHandler.GetNewTileByID(TileID.AntCombReinforced), true);
                        }
                    }
                }
            }

            // Digging runs over every point, including the first two and last two that got no
            // comb.
            foreach (Vector2 p in tunnelPoints)
            {
                int col = (int)(p.X / 32f);
                int row = (int)(p.Y / 32f);
                TunnelGenerator.DigHole(map, col, row, maxDepth, radius);
            }
        }

        /// <summary>
        /// Computes the outward spokes from each of the blueprint's up to four entrances, each 20
        /// tiles long. It concatenates their paths and stores each spoke's start and end tile on
        /// the blueprint through the ref fields.
        /// </summary>
        private static List<Vector2> DetermineAntRoomExtensionSpokes(IMap map, TerrainGenerator terrainGenerator, int startX, int startY,
            TileBlueprint blueprint)
        {
            // determine the tunnel path between this sign and the previous
            float spokeDistTiles = 20f;

            List<Vector2> extensionSpokePoints = new List<Vector2>();
            // Spokes are added in the order left, right, second left, second right. Entrances that
            // are unset add nothing.
            extensionSpokePoints.AddRange(DetermineAntRoomExtensionSpoke(map, startX, startY, blueprint, blueprint.LeftEntranceTileRelPos,
                spokeDistTiles, ref blueprint.LeftSpokeStartGlobalTile, ref blueprint.LeftSpokeEndGlobalTile));
            extensionSpokePoints.AddRange(DetermineAntRoomExtensionSpoke(map, startX, startY, blueprint, blueprint.RightEntranceTileRelPos,
                spokeDistTiles, ref blueprint.RightSpokeStartGlobalTile, ref blueprint.RightSpokeEndGlobalTile));
            extensionSpokePoints.AddRange(DetermineAntRoomExtensionSpoke(map, startX, startY, blueprint, blueprint.LeftEntranceTileRelPos2,
                spokeDistTiles, ref blueprint.LeftSpokeStartGlobalTile2, ref blueprint.LeftSpokeEndGlobalTile2));
            extensionSpokePoints.AddRange(DetermineAntRoomExtensionSpoke(map, startX, startY, blueprint, blueprint.RightEntranceTileRelPos2,
                spokeDistTiles, ref blueprint.RightSpokeStartGlobalTile2, ref blueprint.RightSpokeEndGlobalTile2));

            return extensionSpokePoints;
        }

        /// <summary>
        /// Returns the tunnel path for one spoke and writes its start and end tiles through the
        /// refs. The spoke runs from the entrance tile, pointing away from the room's centre.
        /// </summary>
        private static List<Vector2> DetermineAntRoomExtensionSpoke(IMap map, int startX, int startY, TileBlueprint blueprint,
            IntPoint relPointTile, float spokeDistTiles, ref IntPoint startPoint, ref IntPoint endPoint)
        {
            // An entrance with either coordinate equal to the null marker produces no spoke. The
            // ref targets are then left as they were, so they keep any earlier value.
            if (relPointTile.X == TileBlueprint.NullIntPoint.X || relPointTile.Y == TileBlueprint.NullIntPoint.Y)
            {
                return new List<Vector2>();
            }

            // Entrance position in map tiles: the room's top-left tile plus the entrance offset
            // inside the prefab.
            IntPoint point = new IntPoint(startX + relPointTile.X, startY + relPointTile.Y);
            // Direction from the room's centre tile to the entrance, so the spoke leads outward
            // from the room.
            Vector2 pointDirection =
                        GeomUtils.angleRadToVector(
                            GeomUtils.getAimAngleRad(startX + blueprint._tilePrefab.GetWidth() / 2,
                                                     startY + blueprint._tilePrefab.GetHeight() / 2, point.X,
                                                     point.Y));
            // Components are scaled by 20 and truncated toward zero. A direction of (-1, 0) from
            // entrance (110, 1220) ends at (90, 1220).
            IntPoint endPointThing = new IntPoint(point.X + (int)(pointDirection.X * spokeDistTiles), point.Y + (int)(pointDirection.Y * spokeDistTiles));
            startPoint = point;
            endPoint = endPointThing;
            return GenerateTunnelPoints(map, point, endPointThing);
        }

        /// <summary>
        /// Convenience overload that unpacks the two tile points.
        /// </summary>
        static List<Vector2> GenerateTunnelPoints(IMap map, IntPoint StartPoint, IntPoint EndPoint)
        {
            return GenerateTunnelPoints(map, StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y);  
        }

        /// <summary>
        /// Spokes get the same comb lining and digging as the room-to-queen tunnels.
        /// </summary>
        static void DigAntRoomExtensionSpokes(IMap map, IList<Vector2> extensionSpokePoints)
        {                
            DigAntTunnel(map, extensionSpokePoints);
        }

        /// <summary>
        /// Picks a random lower-half spot for the named room and rerolls until three tests pass.
        /// The room must not overlap an occupied rectangle, and its centre must lie 100 to 250
        /// tiles (as world distance) from the queen's centre. Its centre must also lie beyond the
        /// buffer from every occupied rectangle's centre. It then records the rectangle and returns
        /// its top-left tile.
        /// </summary>
        private static IntPoint AddAntPrefabRoom(TG_NewEarth terrainGenerator, IMap map, string roomBPName, float maxRange, float minRange, IntPoint queenBPCenterTile,
            float minTileBufferBetweenPrefabs)
        {
            int mapWidth = map.GetNumCols();
            int mapHeight = map.GetNumRows();

            TileBlueprint antRoomBP = Config.GetTileBlueprintByName(roomBPName);
            int antRoomWidth = antRoomBP._tilePrefab.GetWidth();
            int antRoomHeight = antRoomBP._tilePrefab.GetHeight();

            int antRoomStartX = MathUtils.random.Next(mapWidth - antRoomWidth - 1);
            // Same lower-half band as the queen room, keeping about 100 rows clear below the room.
            int antRoomStartY = (mapHeight / 2) + MathUtils.random.Next((mapHeight / 2) - antRoomHeight - 100);
            var antRoomOffsetRectangle = new Rectangle(antRoomStartX, antRoomStartY, antRoomBP._tilePrefab.GetWidth(),
                antRoomBP._tilePrefab.GetHeight());
            // enforce the min/max seperation range
            IntPoint antRoomIPCenter = new IntPoint(antRoomStartX + antRoomWidth / 2, antRoomStartY + antRoomWidth / 2);
            // Both centres are converted to world units before measuring, which is why the ranges
            // passed in are in world units.
            float distToQueenRoom = GeomUtils.distance(antRoomIPCenter.X * 32 + 16, antRoomIPCenter.Y * 32 + 16,
                queenBPCenterTile.X * 32 + 16, queenBPCenterTile.Y * 32 + 16);

            bool antRoomWasTooCloseToAPrefab = false;
            // enforce min prefab distance
            foreach (Rectangle r in terrainGenerator.OccupiedPrefabRects)
            {
                // Centre of an occupied rectangle in tiles. Inflate grows both sides equally, so
                // the padded queen rectangle has the same centre as the room itself.
                Vector2 prefabRectCenterTile = new Vector2(r.X + r.Width / 2, r.Y + r.Height / 2);
                // Tile-space test against the buffer. With a buffer of 80, a candidate centre
                // within 80 tiles of any placed prefab's centre is rejected.
                if (GeomUtils.isWithin(prefabRectCenterTile.X, prefabRectCenterTile.Y, antRoomIPCenter.X, antRoomIPCenter.Y, minTileBufferBetweenPrefabs))
                {
                    Logger.Echo(antRoomBP._blueprintName + " is too close to a prefab, rejiggering...");
                    antRoomWasTooCloseToAPrefab = true;
                    break;
                }
            }

            // Retries until all three tests pass; each pass draws a fresh position and recomputes
            // the centre, the distance and the rectangle.
            while (terrainGenerator.IsRectPrefabOccupied(antRoomOffsetRectangle) || distToQueenRoom > maxRange || distToQueenRoom < minRange
                || antRoomWasTooCloseToAPrefab)
            {
                antRoomStartX = MathUtils.random.Next(mapWidth - antRoomWidth - 1);
                antRoomStartY = (mapHeight / 2) + MathUtils.random.Next((mapHeight / 2) - antRoomHeight - 100);
                antRoomIPCenter = new IntPoint(antRoomStartX + antRoomWidth / 2, antRoomStartY + antRoomWidth / 2);
                distToQueenRoom = GeomUtils.distance(antRoomIPCenter.X * 32 + 16, antRoomIPCenter.Y * 32 + 16,
                    queenBPCenterTile.X * 32 + 16, queenBPCenterTile.Y * 32 + 16);

                if (antRoomStartX >= mapWidth)
                {
                    antRoomStartX = antRoomStartX - mapWidth;
                }
                antRoomOffsetRectangle = new Rectangle(antRoomStartX, antRoomStartY,
                    antRoomBP._tilePrefab.GetWidth(),
                    antRoomBP._tilePrefab.GetHeight());

                // The flag is cleared for each new candidate, so only the latest position's
                // proximity counts.
                antRoomWasTooCloseToAPrefab = false;
                // enforce min prefab distance
                foreach (Rectangle r in terrainGenerator.OccupiedPrefabRects)
                {
                    Vector2 prefabRectCenterTile = new Vector2(r.X + r.Width / 2, r.Y + r.Height / 2);
                    if (GeomUtils.isWithin(prefabRectCenterTile.X, prefabRectCenterTile.Y, antRoomIPCenter.X, antRoomIPCenter.Y, minTileBufferBetweenPrefabs))
                    {
                        Logger.Echo(antRoomBP._blueprintName + " is too close to a prefab, rejiggering...");
                        antRoomWasTooCloseToAPrefab = true;
                        break;
                    }
                }
            }

            // Added without padding, unlike the queen room, so later rooms see this room's exact
            // rectangle.
            terrainGenerator.OccupiedPrefabRects.Add(antRoomOffsetRectangle);
            Logger.Echo(roomBPName + antRoomStartX + ", " + antRoomStartY);
            int antRoomWorldOffsetX = antRoomStartX;
            int antRoomWorldOffsetY = antRoomStartY;
            // Top-left tile of the room; callers build the rectangle and tunnel ends from it.
            return new IntPoint(antRoomWorldOffsetX, antRoomWorldOffsetY);
        }

        /// <summary>
        /// Same placement search as AddAntPrefabRoom, with two differences. Depth comes from the
        /// surface rather than the lower-half band, and there is no upper distance limit from the
        /// queen.
        /// </summary>
        private static IntPoint AddAntWasteRoom(TG_NewEarth terrainGenerator, Map map, string roomBPName, float maxRange, float minRange, IntPoint queenBPCenterTile,
            float minTileBufferBetweenPrefabs)
        {
            int mapWidth = map.GetNumCols();
            int mapHeight = map.GetNumRows();

            TileBlueprint antRoomBP = Config.GetTileBlueprintByName(roomBPName);
            int antRoomWidth = antRoomBP._tilePrefab.GetWidth();
            int antRoomHeight = antRoomBP._tilePrefab.GetHeight();

            int antRoomStartX = MathUtils.random.Next(mapWidth - antRoomWidth - 1);
            // Places the room 50 to 249 rows below the highest block in its starting column, as
            // reported by map.GetHighestBlock.
            int antRoomStartY = map.GetHighestBlock(antRoomStartX) + 50 + MathUtils.random.Next(200);
            var antRoomOffsetRectangle = new Rectangle(antRoomStartX, antRoomStartY, antRoomBP._tilePrefab.GetWidth(), antRoomBP._tilePrefab.GetHeight());
            // enforce the min seperation range
            IntPoint antRoomIPCenter = new IntPoint(antRoomStartX + antRoomWidth / 2, antRoomStartY + antRoomWidth / 2);
            float distToQueenRoom = GeomUtils.distance(antRoomIPCenter.X * 32 + 16, antRoomIPCenter.Y * 32 + 16, queenBPCenterTile.X * 32 + 16, queenBPCenterTile.Y * 32 + 16);

            bool antRoomWasTooCloseToAPrefab = false;
            // enforce min prefab distance
            foreach (Rectangle r in terrainGenerator.OccupiedPrefabRects)
            {
                Vector2 prefabRectCenterTile = new Vector2(r.X + r.Width / 2, r.Y + r.Height / 2);
                if (GeomUtils.isWithin(prefabRectCenterTile.X, prefabRectCenterTile.Y, antRoomIPCenter.X, antRoomIPCenter.Y, minTileBufferBetweenPrefabs))
                {
                    Logger.Echo(antRoomBP._blueprintName + " is too close to a prefab, rejiggering...");
                    antRoomWasTooCloseToAPrefab = true;
                    break;
                }
            }

            // Only overlap, the minimum distance and the prefab buffer are checked; maxRange is
            // accepted but not used here.
            while (terrainGenerator.IsRectPrefabOccupied(antRoomOffsetRectangle)  || distToQueenRoom < minRange
                || antRoomWasTooCloseToAPrefab)
            {
                antRoomStartX = MathUtils.random.Next(mapWidth - antRoomWidth - 1);
                antRoomStartY = map.GetHighestBlock(antRoomStartX) + 50 + MathUtils.random.Next(200);
                antRoomIPCenter = new IntPoint(antRoomStartX + antRoomWidth / 2, antRoomStartY + antRoomWidth / 2);
                distToQueenRoom = GeomUtils.distance(antRoomIPCenter.X * 32 + 16, antRoomIPCenter.Y * 32 + 16,
                    queenBPCenterTile.X * 32 + 16, queenBPCenterTile.Y * 32 + 16);

                if (antRoomStartX >= mapWidth)
                {
                    antRoomStartX = antRoomStartX - mapWidth;
                }
                antRoomOffsetRectangle = new Rectangle(antRoomStartX, antRoomStartY,
                    antRoomBP._tilePrefab.GetWidth(),
                    antRoomBP._tilePrefab.GetHeight());

                antRoomWasTooCloseToAPrefab = false;
                // enforce min prefab distance
                foreach (Rectangle r in terrainGenerator.OccupiedPrefabRects)
                {
                    Vector2 prefabRectCenterTile = new Vector2(r.X + r.Width / 2, r.Y + r.Height / 2);
                    if (GeomUtils.isWithin(prefabRectCenterTile.X, prefabRectCenterTile.Y, antRoomIPCenter.X, antRoomIPCenter.Y, minTileBufferBetweenPrefabs))
                    {
                        Logger.Echo(antRoomBP._blueprintName + " is too close to a prefab, rejiggering...");
                        antRoomWasTooCloseToAPrefab = true;
                        break;
                    }
                }
            }

            terrainGenerator.OccupiedPrefabRects.Add(antRoomOffsetRectangle);
            Logger.Echo(roomBPName + antRoomStartX + ", " + antRoomStartY);
            int antRoomWorldOffsetX = antRoomStartX;
            int antRoomWorldOffsetY = antRoomStartY;
            return new IntPoint(antRoomWorldOffsetX, antRoomWorldOffsetY);
        }


        /// <summary>
        /// Performs the same comb-lining and hole-digging pass as DigAntTunnel, with the same
        /// constants.
        /// </summary>
        static void AddAntTunnel(IMap map, IList<Vector2> tunnelPoints)
        {
            float radius = 64;
            int maxDepth = 2;
            int antRoomTunnelGaussianSpreadTiles = 5;

            float antRoomGaussianSpreadDist = 200f;

            for (int i = 2, count = tunnelPoints.Count; i < count - 2; i++)
            {
                Vector2 tunnelCenter = tunnelPoints[i];

                if (MathUtils.random.NextDouble() < 0.350)
                {
                    continue;
                }

                int col = (int)(tunnelCenter.X / 32f);
                int row = (int)(tunnelCenter.Y / 32f);

                int startCol = col - antRoomTunnelGaussianSpreadTiles;
                int endCol = col + antRoomTunnelGaussianSpreadTiles;

                int startRow = row - antRoomTunnelGaussianSpreadTiles;
                int endRow = row + antRoomTunnelGaussianSpreadTiles;


                for (int colOffset = startCol; colOffset <= endCol; colOffset++)
                {

                    for (int rowOffset = startRow; rowOffset <= endRow; rowOffset++)
                    {
                        Vector2 tc = new Vector2(colOffset * 32 + 16, rowOffset * 32 + 16);

                        float dist = GeomUtils.distance(tunnelCenter.X, tunnelCenter.Y, tc.X, tc.Y);
                        float distToTunnelCenter = (1f - (dist / antRoomGaussianSpreadDist));

                        if (distToTunnelCenter <= 0f)
                        {
                            continue;
                        }

                        var rand = (float)MathUtils.random.NextDouble();
                        if (rand < distToTunnelCenter)
                        {
                            map.SetTile(colOffset, rowOffset, TileHandler.GetNewTileByID(TileID.AntCombReinforced), true);
                        }
                    }
                }
            }

            foreach (Vector2 p in tunnelPoints)
            {
                int col = (int)(p.X / 32f);
                int row = (int)(p.Y / 32f);
                TunnelGenerator.DigHole(map, col, row, maxDepth, radius);
            }
        }

        /// <summary>
        /// Builds a tunnel path between two tile coordinate endpoints.
        /// </summary>
        /// <returns>A list of sequential contuinuous points defining the tunnel path</returns>
        static List<Vector2> GenerateTunnelPoints(IMap map, int startTileX, int startTileY, int endTileX, int endTileY)
        {
            // Tile coordinates become world coordinates at the tile centre: tile 10 gives 336.
            Vector2 worldCoordsStart = new Vector2(startTileX * 32 + 16, startTileY * 32 + 16);
            Vector2 worldCoordsEnd = new Vector2(endTileX * 32 + 16, endTileY * 32 + 16);

            // Straight-line world distance between the ends. It sets both the split count and the
            // last argument below.
            float maxRadius = GeomUtils.distance(worldCoordsStart.X, worldCoordsStart.Y, worldCoordsEnd.X, worldCoordsEnd.Y);

            // determine how many splits we need to make this distance tenable
            var currentDistance = maxRadius;
            // Counts how many halvings bring the length to 150 or less, plus one. For 1000: 500,
            // then 250, then 125, giving 4 splits. Any length of 150 or less gives 1.
            int distanceSplits = 1;
            while (currentDistance > 150)
            {
                currentDistance = maxRadius;
                for (int i = 0; i < distanceSplits; i++)
                {
                    currentDistance = currentDistance / 2f;
                }
                distanceSplits = distanceSplits + 1;
            }

            // The path itself comes from TunnelGenerator, which is given the split count and a
            // quarter of the straight-line length (250 for a length of 1000).
            return TunnelGenerator.GenerateTunnelPoints(map, worldCoordsStart, worldCoordsEnd, distanceSplits,
                maxRadius / 4f);
        }


        /// <summary>
        /// Second stage after PreparePrefabs: pastes every stamp's schematic at its rectangle's
        /// top-left tile, then digs every stamp's spokes.
        /// </summary>
        public static void PlacePrefabs(IMap map, TerrainGenerator terrainGenerator, IList<Stamp> prefabs)
        {
            foreach (Stamp stamp in prefabs)
            {
                // Rectangle X and Y are tile coordinates, so the schematic's top-left lands on the
                // tile chosen during placement.
                NewSaveHandler.PasteSchematic(map, stamp.rectangle.X, stamp.rectangle.Y, stamp.blueprint._tilePrefab, true, false);
            }

            // Spokes are dug only after every schematic is pasted, so a spoke that runs into
            // another room's area is dug after that room is in place.
            foreach (Stamp stamp in prefabs)
            {
                DigAntRoomExtensionSpokes(map, stamp.extensionSpokes);
            }
        }

    }
}
