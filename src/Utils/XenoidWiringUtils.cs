/*
 * Spreads power from a device through connected conduit tiles to carrier doors, and keeps static
 * records of the result for each device. ActivatePower powers doors at the device's emit point. If
 * that point lies on a conduit, it runs the recursive flood fill GetConnectedTiles, which follows
 * each conduit's open sides and collects doors sitting just past the network's open ends. The open
 * sides come from rotating and flipping each shape's default side set. The device's previous door
 * set is compared with the new one, so doors that are no longer reached get unpowered.
 * DeactivatePower unpowers a device's recorded doors, and CleanUp clears every record at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SignsOfLife;
using SignsOfLife.Maps;
using SignsOfLife.Entities;
using SignsOfLife.Audio;
using SignsOfLife.Effects;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.UI;
using SignsOfLife.Utils;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;



namespace SignsOfLife.Utils
{
    class XenoidWiringUtils
    {
        private static string _tileDictPath = "SpriteSheets/tileSpriteSheetMap";

        private static Rectangle _conduitLitBounds;
        private static Rectangle _conduitAngleLitBounds;
        private static Rectangle _conduitTriLitBounds;
        private static Rectangle _conduitQuadLitBounds;

        private static Dictionary<object, float> _wiresAlphaByObject = new Dictionary<object, float>();
        public static void Initialize()
        {
          
        }

        public static void Update(GameTime gameTime)
        {
           
        }

        public static void Draw(SpriteBatch spriteBatch)
        { 

        }

        private static double GetRotation(int rotByte)
        {
            // rotByte counts quarter turns: 0 to 3 map to 0, π/2, π and 3π/2 radians, and any
            // other value maps to 0.
            switch (rotByte) 
            {
                case 0: return 0;
                case 1: return Math.PI / 2;
                case 2: return Math.PI;
                case 3: return Math.PI * 1.5; //270 deg;
                default: return 0;      
            }
        }



        private static Rectangle GetTileLitBounds(int tileID)
        {
            // Only the four conduit IDs 1200 to 1203 have lit bounds; any other ID gets
            // Rectangle.Empty.
            switch (tileID)
            {
                case 1200: return _conduitLitBounds;
                case 1201: return _conduitAngleLitBounds;
                case 1202: return _conduitTriLitBounds;
                case 1203: return _conduitQuadLitBounds;
            }

            return Rectangle.Empty;
        }

        
        #region Get Wiring Connections

        /// <summary>
        /// These are the open sides of each conduit shape before rotation and flipping: two
        /// opposite sides, a corner, three sides, and all four.
        /// </summary>
        private static List<TileNeighbor> _conduitSides = new List<TileNeighbor>() { TileNeighbor.Left, TileNeighbor.Right };
        private static List<TileNeighbor> _conduitAngleSides = new List<TileNeighbor>() { TileNeighbor.Top, TileNeighbor.Right };
        private static List<TileNeighbor> _conduitTriSides = new List<TileNeighbor>() { TileNeighbor.Top, TileNeighbor.Right, TileNeighbor.Bottom };
        private static List<TileNeighbor> _conduitQuadSides = new List<TileNeighbor>() { TileNeighbor.Top, TileNeighbor.Right, TileNeighbor.Bottom, TileNeighbor.Left };

        public static List<IntPoint> GetConnectedTiles(Map map, Chunk curChunk, IntPoint curTileLoc, List<IntPoint> tilesSoFar, 
                                    ref List<StaticPrefab> powerablePrefabs)
        {
            // Depth-first flood fill over conduit tiles. tilesSoFar is the shared visited list: it
            // is mutated in place and returned, and it must not already hold curTileLoc, or the
            // method throws. Each open side leads either to an unvisited conduit, which is
            // recursed into, or to a non-conduit tile. The center of that tile is tested against
            // nearby carrier doors, and each matching door is added to powerablePrefabs once.
            // Neighbors are followed from this tile's open sides alone; the neighbor's own sides
            // are not checked. The counter is incremented once per call, so after a traversal it
            // equals the number of tiles visited.
            iterationCount++;

            if (!tilesSoFar.Contains(curTileLoc))
            {
                tilesSoFar.Add(curTileLoc);
            }
            else
            {
                throw new Exception();
            }

            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();

            // When called from ActivatePower or from the recursion below, this tile is a conduit,
            // so the null that GetConnectedTileDirections returns for other IDs is not reached.
            List<TileNeighbor> directions = GetConnectedTileDirections(map.GetTileUnsafe(curTileLoc.X, curTileLoc.Y));


            foreach (var direction in directions) 
            {
                IntPoint neighborLoc = new IntPoint(curTileLoc.X, curTileLoc.Y);
                switch (direction)
                {
                    case TileNeighbor.Top:
                        neighborLoc.Y--;
                        break;
                    case TileNeighbor.Bottom:
                        neighborLoc.Y++;
                        break;
                    // Only columns wrap, through LoopInt over the map width; rows are stepped with
                    // no wrapping.
                    case TileNeighbor.Left:
                        neighborLoc.X--;
                        neighborLoc.X = MathUtils.LoopInt(numCols, neighborLoc.X);
                        break;
                    case TileNeighbor.Right:
                        neighborLoc.X++;
                        neighborLoc.X = MathUtils.LoopInt(numCols, neighborLoc.X);
                        break;
                }

                // Checking visited cells before recursing keeps the throw above from firing and
                // stops loops in the network.
                if (!tilesSoFar.Contains(neighborLoc))
                {
                    if (IsConduit(map.GetNeighborTile(curTileLoc.X, curTileLoc.Y, direction)))
                    {
                        var pointsToAdd = GetConnectedTiles(map, curChunk, neighborLoc, tilesSoFar, ref powerablePrefabs);
                        // The recursive call returns this same list, so every point is already
                        // present and this loop adds nothing.
                        foreach (var pointToAdd in pointsToAdd) 
                        {
                            if (!tilesSoFar.Contains(pointToAdd))
                                tilesSoFar.Add(pointToAdd);
                        }
                    }
                    else
                    {
                        // This is the neighbor tile's center in world pixels for 32-pixel tiles:
                        // tile (3, 5) gives (112, 176).
                        Vector2 emitTileCenter = new Vector2((float)((float)(neighborLoc.X) * 32 + 16), (float)((float)(neighborLoc.Y) * 32 + 16));

                        foreach (var prefab in curChunk.NearbyStaticPrefabs)
                        {
                            if (prefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR && prefab.IsWithinSimpleBounds(emitTileCenter, 0) &&
                                                        !powerablePrefabs.Contains(prefab))
                            {
                               
                                    powerablePrefabs.Add(prefab);
                            }
                        }
                    }
                }
            }


            return tilesSoFar;
        }

        private static bool IsConduit(Tile tile)
        {
            if (tile.IsAir())
                return false;

            if (tile.TileID >= 1200 && tile.TileID <= 1203)
                return true;

            return false;
        }

        #endregion


        public static List<TileNeighbor> GetConnectedTileDirections(Tile tile)
        {
            // Returns null for any tile outside IDs 1200 to 1203, so callers must pass a conduit.
            switch (tile.TileID)
            { 
                case 1200: return RotateAndFlipSides(_conduitSides, tile.Flipped, tile.RotByte);
                case 1201: return RotateAndFlipSides(_conduitAngleSides, tile.Flipped, tile.RotByte);
                case 1202: return RotateAndFlipSides(_conduitTriSides, tile.Flipped, tile.RotByte);
                case 1203: return RotateAndFlipSides(_conduitQuadSides, tile.Flipped, tile.RotByte);
                default: return null;   
            }

           
        }

        /// <summary>
        /// Flipping is applied before rotation, as the tile is drawn mirrored and then turned;
        /// swapping the order gives other sides for asymmetric shapes.
        /// </summary>
        public static List<TileNeighbor> RotateAndFlipSides(List<TileNeighbor> defaultBoxSides, bool flipped, int rotByte)
        {
            // For example, the corner shape Top, Right becomes Top, Left when flipped, and one
            // quarter turn then makes it Right, Top.
            var rotatedBoxSides = new List<TileNeighbor>();

            foreach (var defaultBoxSide in defaultBoxSides)
            {
                var rotatedBoxSide = RotateSide(defaultBoxSide, rotByte);

                if (flipped)
                    rotatedBoxSide = RotateSide(FlipSide(defaultBoxSide), rotByte);

                rotatedBoxSides.Add(rotatedBoxSide);
            }

            return rotatedBoxSides;
        }

        public static TileNeighbor RotateSide(TileNeighbor side, int rotCount)
        {
            // Each quarter turn moves Top to Right, Right to Bottom, Bottom to Left and Left to
            // Top, so Left turned twice becomes Right. A count of zero or less leaves the side
            // unchanged.
            for (var i = 0; i < rotCount; i++)
                side = RotateOnce(side);

            return side;
        }

        public static TileNeighbor RotateOnce(TileNeighbor boxSide)
        {
            switch (boxSide)
            {
                case TileNeighbor.Top: return TileNeighbor.Right;
                case TileNeighbor.Bottom: return TileNeighbor.Left;
                case TileNeighbor.Left: return TileNeighbor.Top;
                case TileNeighbor.Right: return TileNeighbor.Bottom;
                default: return TileNeighbor.NULL;
            }
        }

        /// <summary>
        /// Mirrors horizontally, as the tile is drawn flipped: Left and Right swap, Top and Bottom
        /// stay.
        /// </summary>
        public static TileNeighbor FlipSide(TileNeighbor boxSide)
        {
            switch (boxSide)
            {
                case TileNeighbor.Top: return TileNeighbor.Top;
                case TileNeighbor.Bottom: return TileNeighbor.Bottom;
                case TileNeighbor.Left: return TileNeighbor.Right;
                case TileNeighbor.Right: return TileNeighbor.Left;
                default: return TileNeighbor.NULL;
            }
        }

        #region Power Mechanic

        /// <summary>
        /// Per-device state, keyed by the powering prefab: lit tile positions, the tiles at those
        /// positions, and the doors the device currently powers. prefabsWithLitTiles lists the
        /// devices whose last activation lit at least one tile.
        /// </summary>
        private static Dictionary<object, List<IntPoint>> _litTileLocsByObject = new Dictionary<object, List<IntPoint>>();
        private static Dictionary<object, List<Tile>> _litTilesByObject = new Dictionary<object, List<Tile>>();
        private static Dictionary<object, List<StaticPrefab>> _poweredPrefabsByObject = new Dictionary<object, List<StaticPrefab>>();
        private static List<StaticPrefab> prefabsWithLitTiles = new List<StaticPrefab>();

        public static void CleanUp()
        {
            // Clears every record without unpowering any door.
            _litTileLocsByObject.Clear();
            _litTilesByObject.Clear();
            _poweredPrefabsByObject.Clear();
            prefabsWithLitTiles.Clear();
            _wiresAlphaByObject.Clear();
        }

        public static void ActivatePower(StaticPrefab deviceProvidingPower, Chunk curChunk, Vector2 emitTileCenter)
        {
            // Doors covering the emit point itself are powered directly, whether or not the emit
            // tile is a conduit, and they are not recorded in poweredPrefabs here.
            foreach(var secondPrefab in curChunk.NearbyStaticPrefabs) 
            {
                if (secondPrefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR && secondPrefab.IsWithinSimpleBounds(emitTileCenter, 0))
                {
                    (secondPrefab as SP_XenoidCarrierDoor).Power(deviceProvidingPower);
                }
            }

            #region Get Objects

            List<IntPoint> litTileLocs = null;

            // Gets or creates the device's lists; the same list objects stay in the dictionaries
            // and are refilled in place.
            if (_litTileLocsByObject.ContainsKey(deviceProvidingPower))
            {
                litTileLocs = _litTileLocsByObject[deviceProvidingPower];
            }
            else
            {
                litTileLocs = new List<IntPoint>();
                _litTileLocsByObject.Add(deviceProvidingPower, litTileLocs);
            }

            List<Tile> litTiles = null;

            if (_litTilesByObject.ContainsKey(deviceProvidingPower))
            {
                litTiles = _litTilesByObject[deviceProvidingPower];
            }
            else
            {
                litTiles = new List<Tile>();
                _litTilesByObject.Add(deviceProvidingPower, litTiles);
            }

            // Because the lists are cleared here, a device whose emit tile is not a conduit ends
            // up with no lit tiles.
            litTileLocs.Clear();
            litTiles.Clear();

            List<StaticPrefab> poweredPrefabs = null;

            if (_poweredPrefabsByObject.ContainsKey(deviceProvidingPower))
            {
                poweredPrefabs = _poweredPrefabsByObject[deviceProvidingPower];
            }
            else
            {
                poweredPrefabs = new List<StaticPrefab>();
                _poweredPrefabsByObject.Add(deviceProvidingPower, poweredPrefabs);
            }

            #endregion

            // Converts world pixels to tile indices by dividing by 32 and truncating: center (112,
            // 176) gives tile (3, 5).
            IntPoint deviceTileLoc = new IntPoint((int)(emitTileCenter.X / 32f), (int)(emitTileCenter.Y / 32f));

            // When the emit tile is not a conduit, the recorded powered doors are left untouched.
            if (IsConduit(deviceProvidingPower.Map.GetTileUnsafe(deviceTileLoc.X, deviceTileLoc.Y)))
            {
                iterationCount = 0;

                // Takes a snapshot of the doors from the last call; any door not reached again
                // stays in this list and is unpowered below. For example, if A and B were powered
                // before and B and C are reached now, B and C are powered and A is unpowered.
                List<StaticPrefab> prefabsToDeactivate = new List<StaticPrefab>(poweredPrefabs);
                poweredPrefabs.Clear();
               


                var prefabsToPower = new List<StaticPrefab>();
                var connectedTiles = GetConnectedTiles(deviceProvidingPower.Map, deviceProvidingPower.CurChunk, deviceTileLoc, 
                                                        new List<IntPoint>(), ref prefabsToPower);

                // Writes the traversal's call count, which equals the number of tiles visited, to
                // the console.
                Console.WriteLine(iterationCount);

                foreach (var point in connectedTiles)
                {
                    litTileLocs.Add(point);

                    var newTile = deviceProvidingPower.Map.GetTileUnsafe(point.X, point.Y);
                    litTiles.Add(newTile);
                }

                foreach (var prefab in prefabsToPower) 
                {
                    if (prefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR)
                    {
                        (prefab as SP_XenoidCarrierDoor).Power(deviceProvidingPower);
                        poweredPrefabs.Add(prefab);
                    }

                    // Removing each reached prefab keeps it from being unpowered below.
                    prefabsToDeactivate.Remove(prefab);
                }

                DeactivatePrefabs(prefabsToDeactivate);
            }

            if (litTiles.Count > 0)
            {
                if (!prefabsWithLitTiles.Contains(deviceProvidingPower))
                {
                    prefabsWithLitTiles.Add(deviceProvidingPower);
                }
            }
            else
            {
                // The loop removes every occurrence of the device, not just the first.
                while (prefabsWithLitTiles.Contains(deviceProvidingPower))
                {
                    prefabsWithLitTiles.Remove(deviceProvidingPower);
                }
            }
        }

        private static void DeactivatePrefabs(List<StaticPrefab> prefabs)
        {
            //Deactivate all powered prefabs
            foreach (var prefab in prefabs)
            {
                if (prefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR)
                    (prefab as SP_XenoidCarrierDoor).Unpower();
            }
        }

        public static void DeactivatePower(StaticPrefab deviceProvidingPower)
        {
            // Drops the device from prefabsWithLitTiles, unpowers and forgets its recorded doors,
            // and plays a discharge sound at its center. Its lit tile lists are kept until the
            // next activation or CleanUp.
            while (prefabsWithLitTiles.Contains(deviceProvidingPower))
            {
                prefabsWithLitTiles.Remove(deviceProvidingPower);
            }

            List<StaticPrefab> poweredPrefabs = null;

            if (_poweredPrefabsByObject.ContainsKey(deviceProvidingPower))
            {
                poweredPrefabs = _poweredPrefabsByObject[deviceProvidingPower];
            }

            if (poweredPrefabs != null)
            {
                DeactivatePrefabs(poweredPrefabs);
                poweredPrefabs.Clear();
            }

            AudioHandler.PlayPositionalSoundFX("xenoid_capacitor_discharge", deviceProvidingPower.GlobalCenter, 0f);
        }

        #endregion
        /// <summary>
        /// Reset at the start of each traversal in ActivatePower and incremented by each
        /// GetConnectedTiles call.
        /// </summary>
        private static int iterationCount = 0;
    }
}
