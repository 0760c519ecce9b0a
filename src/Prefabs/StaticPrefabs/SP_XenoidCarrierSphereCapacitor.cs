/*
 * Runs a rotatable, flippable capacitor prefab that traces a network of conduit tiles from one
 * output tile and powers the carrier doors at its ends when a keyframe or state change calls
 * ActivatePower. ActivatePower finds the output tile and walks the connected conduits through
 * GetConnectedTiles. That walk asks GetConnectedTileDirections and the rotate and flip helpers
 * which sides of each tile are open. The lit tiles and powered doors go into lists that
 * DeactivatePower and later traces use to unpower doors. Update fades _wiresAlpha up while the
 * wires are lit and down after, lighting the map, and the draw methods layer the glowing body and
 * tile overlays at that alpha. Only the lit flag is saved, and loading it makes the next Update
 * trace the network again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

using Demina;
using System.Xml.Linq;
using SignsOfLife.Audio;
using SignsOfLife.Network;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenoidCarrierSphereCapacitor: RiggedStaticPrefab
    {
        private static int[,] _myTileData = new int[,] { { 0, 0, 999 },
                                                         { 0, 0, 999 },
                                                         { 999, 999, 999 } };

        private static int[,] _defaultTileData = new int[,] { { 0, 0, 999 },
                                                             { 0, 0, 999 },
                                                             { 999, 999, 999 } };

        /// <summary>
        /// A 3 by 3 grid of zeros, passed to the base constructor and assigned as the tile data by
        /// SetIsWallConduit.
        /// </summary>
        private static int[,] _wallConduitTileData = new int[3, 3];

        private static string _tileDictPath = "SpriteSheets/tileSpriteSheetMap";

        private static string _dictPath = "Animations/Prefabs/StaticPrefabs/XenoidCarrierSphereCapacitor/xenoidCarrierSphereCapacitorDict";


        /// <summary>
        /// Source rectangles on the tile sprite sheet for the powered look of each conduit piece,
        /// chosen by GetTileLitBounds for tile IDs 1200 to 1203 in this order.
        /// </summary>
        private Rectangle _conduitLitBounds;
        private Rectangle _conduitAngleLitBounds;
        private Rectangle _conduitTriLitBounds;
        private Rectangle _conduitQuadLitBounds;

        /// <summary>
        /// Regions of the capacitor's own texture with their origins; Draw stacks unlit base, lit
        /// base, sphere, sphere glow and brace in that order.
        /// </summary>
        private TextureBounds _baseUnlitBounds;
        private TextureBounds _baseLitBounds;
        private TextureBounds _sphereBounds;
        private TextureBounds _sphereGlowBounds;
        private TextureBounds _braceBounds;

        private Texture2D _texture;
        private Texture2D _prefabTexture;

        /// <summary>
        /// Fade level from 0 to 1 shared by Update's map lighting and every powered overlay; it
        /// moves by one per second of game time.
        /// </summary>
        private float _wiresAlpha;
        /// <summary>
        /// Set false by the charge and reset states and true again by the idle state or a
        /// canTrigger keyframe.
        /// </summary>
        public bool _canTrigger = true;
        /// <summary>
        /// True from a trace that lit at least one tile until DeactivatePower; it is the value
        /// saved to XML and the one CanTrigger negates.
        /// </summary>
        private bool _wiresLit;

        /// <summary>
        /// Parallel lists: index i of _litTileLocs is the map cell whose Tile sits at index i of
        /// _litTiles. They are filled and cleared together, and DrawOverTiles depends on that.
        /// </summary>
        private List<IntPoint> _litTileLocs = new List<IntPoint>();
        private List<Tile> _litTiles = new List<Tile>();

        /// <summary>
        /// Doors powered through the conduit trace, kept so the next trace or DeactivatePower can
        /// unpower the ones no longer reached.
        /// </summary>
        private List<StaticPrefab> _poweredPrefabs = new List<StaticPrefab>();


        /// <summary>
        /// Counts GetConnectedTiles calls in the latest trace; being static, it is shared by every
        /// capacitor.
        /// </summary>
        private static int iterationCount = 0;

        /// <summary>
        /// Open sides of each conduit piece in its unturned, unflipped pose, for tile IDs 1200,
        /// 1201, 1202 and 1203 in the order of these four lists.
        /// </summary>
        private static List<TileNeighbor> _conduitSides = new List<TileNeighbor>() { TileNeighbor.Left, TileNeighbor.Right };
        private static List<TileNeighbor> _conduitAngleSides = new List<TileNeighbor>() { TileNeighbor.Top, TileNeighbor.Right };
        private static List<TileNeighbor> _conduitTriSides = new List<TileNeighbor>() { TileNeighbor.Top, TileNeighbor.Right, TileNeighbor.Bottom };
        private static List<TileNeighbor> _conduitQuadSides = new List<TileNeighbor>() { TileNeighbor.Top, TileNeighbor.Right, TileNeighbor.Bottom, TileNeighbor.Left };


        /// <summary>
        /// When true the prefab draws as a still wall conduit sprite, hit-tests with that sprite's
        /// rectangle, ignores keyframe triggers and is powered only through SetState.
        /// </summary>
        private bool _isWallConduit = false;

        private Rectangle _wallConduitBounds;
        private Rectangle _wallConduitLitbounds;

        /// <summary>
        /// Set by ReadXMLAttributes when a save had the wires lit; Update consumes it once and runs
        /// ActivatePower.
        /// </summary>
        private bool _activateOnUpdate = false;

        /// <summary>
        /// Bone names whose global positions Draw reads to place the base, brace and sphere
        /// sprites.
        /// </summary>
        string _baseBoneName = "xenoid_carrier_sphere_capacitor_base";
        string _braceBoneName = "xenoid_carrier_sphere_capacitor_brace";
        string _sphereBoneName = "xenoid_carrier_sphere_capacitor";

        /// <summary>
        /// Registers the three animations that KeyframeTriggerEvent and SetState switch between,
        /// starts idle and loads every texture region once, so drawing later only reads fields.
        /// </summary>
        public SP_XenoidCarrierSphereCapacitor() : base("Sphere Capacitor", _wallConduitTileData, StaticPrefabs.StaticPrefabType.SPHERE_CAPACITOR)
        {
            AnimationPlayer.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenoidCarrierSphereCapacitor/xenoid_carrier_sphere_capacitor_idle"));

            AnimationPlayer.AddAnimation("charge", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenoidCarrierSphereCapacitor/xenoid_carrier_sphere_capacitor_charge")); 

            AnimationPlayer.AddAnimation("reset", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenoidCarrierSphereCapacitor/xenoid_carrier_sphere_capacitor_reset"));

            AnimationPlayer.StartAnimation("idle", true);


            State = "idle";


            _cutOutBounds = false;


            CanFlip = true;
            CanBeShot = true;

            AccurateProjectileCollisions = true;

            _requiresFloor = false;

            CanRotate = true;


            // Three half tiles on each axis; Draw turns every bone position around Position plus
            // this offset, so a rotation pivots there rather than at the top-left corner.
            _animationOffset.X = Graphics._halfTile * 3;
            _animationOffset.Y = Graphics._halfTile * 3;

            _density = 256;


            Description = "That appears to be some kind of capacitor.";

            CodexCategory = "Alien Technology";

            _conduitLitBounds = ContentHandler.GetCompiledRectangle(_tileDictPath, "xenite_alloy_conduit_powered");
            _conduitAngleLitBounds = ContentHandler.GetCompiledRectangle(_tileDictPath, "xenite_alloy_conduit_junctionAngle"); ;
            _conduitTriLitBounds = ContentHandler.GetCompiledRectangle(_tileDictPath, "xenite_alloy_conduit_junctionTri"); ;
            _conduitQuadLitBounds = ContentHandler.GetCompiledRectangle(_tileDictPath, "xenite_alloy_conduit_junctionQuad"); ;

            // The animated base bone shows the unpowered texture; the powered look is only layered
            // on by Draw at _wiresAlpha.
            AnimationPlayer.AddBoneTextureOverride("xenoid_carrier_sphere_capacitor_base", "xenoid_carrier_sphere_capacitor_base_unpowered");


            TextureDictionary finalDict = ContentHandler.getTextureDictionary(_dictPath);

            _texture = finalDict.Texture;

            _prefabTexture = ContentHandler.GetTexture("SpriteSheets/alienShipPrefabSpriteSheet");

            _baseUnlitBounds = finalDict.TextureCollection["xenoid_carrier_sphere_capacitor_base_unpowered"];
            _baseLitBounds = finalDict.TextureCollection["xenoid_carrier_sphere_capacitor_base"];
            _sphereBounds = finalDict.TextureCollection["xenoid_carrier_sphere_capacitor"];
            _sphereGlowBounds = finalDict.TextureCollection["xenoid_carrier_sphere_capacitor_chargeOverlay"];
            _braceBounds = finalDict.TextureCollection["xenoid_carrier_sphere_capacitor_brace"];


            _wallConduitBounds = ContentHandler.GetAlienShipPrefabTextureBounds("xenoid_carrier_wallConduit");
            _wallConduitLitbounds = ContentHandler.GetAlienShipPrefabTextureBounds("xenoid_carrier_wallConduit_powered");

        }
       

        /// <summary>
        /// Steps fi through 0, 1, 2, 3 and back to 0, and sets _rotation to that many quarter
        /// turns, so fi 3 gives 3π/2.
        /// </summary>
        public override void Rotate()
        {
            fi++;
            if(fi > 3)
            {
                fi = 0;
            }

            _rotation = (float)fi * MathHelper.PiOver2;

        }

        public bool IsWallConduit()
        {
            return _isWallConduit;
        }

        public void SetIsWallConduit(bool isWallConduit)
        {
            _isWallConduit = isWallConduit;

            if (_isWallConduit)
            {
                _tileData = _wallConduitTileData;

                // Turning wall mode on also stops animation updates; turning it off leaves
                // UpdateAnimationPlayer as it was.
                UpdateAnimationPlayer = false;

            }
            else
            {
                _tileData = _wallConduitTileData;
            }
        }


        /// <summary>
        /// Keyframe events drive the animated cycle: when charge finishes the host moves to reset,
        /// when reset finishes to idle, and the activate and deactivate keyframes switch the power.
        /// Only the host advances the chain, passing networkUpdate true to SetState.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (_isWallConduit)
            {
                return;
            }

            if(e.TriggerString == "animationComplete")
            {
                if(_animationPlayer.CurrentAnimation == "charge")
                {
                    if (NetworkUtils.IsHost)
                    {
                        SetState("reset", true);
                    }
                }

                if(_animationPlayer.CurrentAnimation == "reset")
                {
                    if (NetworkUtils.IsHost)
                    {
                        SetState("idle", true);
                    }
                }

            }
            else if(e.TriggerString == "canTrigger")
            {
                _canTrigger = true;
            }
            else if(e.TriggerString == "activate")
            {
                ActivatePower();
            }
            else if(e.TriggerString == "deactivate")
            {
                DeactivatePower();
            }
        }


        /// <summary>
        /// Reports whether the wires are dark, read from _wiresLit rather than the _canTrigger
        /// field.
        /// </summary>
        public bool CanTrigger()
        {
            return !_wiresLit;
        }

        /// <summary>
        /// Picks a point half a tile outside the footprint, beside one corner, where the output
        /// conduit must lie for each quarter turn in fi, mirrored left to right when Flipped; any
        /// other fi leaves Vector2.Zero. For fi 0 unflipped with X 64, Y 0, Height 96 and _halfTile
        /// 16, the point is (80, 112), which ActivatePower maps to tile (2, 3), the cell below the
        /// bottom-left tile.
        /// </summary>
        private Vector2 GetPowerOutputTilePosition()
        {
            Vector2 tilePos = Vector2.Zero;

            switch (fi)
            {
                case 0:

                    if (Flipped)
                    {
                        tilePos = new Vector2(X + Width - Graphics._halfTile, Y + Height + Graphics._halfTile);
                    }
                    else
                    {
                        tilePos = new Vector2(X + Graphics._halfTile, Y + Height + Graphics._halfTile);
                    }
                    

                    break;

                // One quarter turn puts the output beside the bottom row, to the left, or to the
                // right when flipped.
                case 1:

                    if (Flipped)
                    {
                        tilePos = new Vector2(X + Width + Graphics._halfTile, Y + Height - Graphics._halfTile);
                    }
                    else
                    {
                        tilePos = new Vector2(X - Graphics._halfTile, Y + Height - Graphics._halfTile);
                    }
                    
                    break;
                
                // Two turns put the output above the top row.
                case 2:

                    if (Flipped)
                    {
                        tilePos = new Vector2(X + Width - Graphics._halfTile, Y - Graphics._halfTile);
                    }
                    else
                    {
                        tilePos = new Vector2(X + Graphics._halfTile, Y - Graphics._halfTile);
                    }
                    

                    break;
                
                // Three turns put the output beside the top row, to the right, or to the left when
                // flipped.
                case 3:

                    if (Flipped)
                    {
                        tilePos = new Vector2(X - Graphics._halfTile, Y + Graphics._halfTile);
                    }
                    else
                    {
                        tilePos = new Vector2(X + Width + Graphics._halfTile, Y + Graphics._halfTile); ;
                    }
                    


                    break;


            }

            return tilePos;

        }


        /// <summary>
        /// Finds the output point, powers what touches it, traces the conduit network from there
        /// and brings the lit lists and powered doors in line with what the trace reached.
        /// </summary>
        private void ActivatePower()
        {
            //start a probe search from the tile that's got a conduit in the right place
            Vector2 outputTilePos;

            // Wall conduits ignore fi and always output below the bottom row, at the left column
            // unless flipped.
            if (_isWallConduit)
            {
                outputTilePos = new Vector2(X + Width - Graphics._halfTile, Y + Height + Graphics._halfTile);

                if (!Flipped)
                {
                    outputTilePos = new Vector2(X + Graphics._halfTile, Y + Height + Graphics._halfTile);
                }
            }
            else
            {
                outputTilePos = GetPowerOutputTilePosition();
            }


            //power and nearby prefabs first
            if (NetworkUtils.IsHost)
            {
                // On the host, a door whose bounds contain the output point is powered directly,
                // even when no conduit leads to it.
                if(CurChunk != null)
                {
                    foreach (var staticPrefab in CurChunk.NearbyStaticPrefabs)
                    {
                        if ((staticPrefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR) 
                            && (staticPrefab.IsWithinSimpleBounds(outputTilePos)))
                        {
                            var door = staticPrefab as SP_XenoidCarrierDoor;

                            door.Power(this);
                        }
                    }
                }
            }

            
            // The lit lists are rebuilt on every activation; if the start tile is not a conduit
            // they stay empty.
            _litTileLocs.Clear();
            _litTiles.Clear();

            // Pixels to tile index with 32-pixel cells and truncating division, so a point half a
            // tile outside the footprint lands inside the intended neighbouring cell.
            var startingTileLoc = new IntPoint((int)(outputTilePos.X / 32), (int)(outputTilePos.Y / 32));
            var startTile = Map.GetTileUnsafe(startingTileLoc.X, startingTileLoc.Y);



            // Tracing runs only when a conduit touches the output; otherwise _wiresLit keeps its
            // value and the powered door list is untouched.
            if (IsConduit(startTile))
            {
                iterationCount = 0;

                // Snapshot of the doors from the last trace. Each door reached again is removed
                // from it below, and the rest are unpowered, so doors cut off from the network
                // lose power while reached ones are not switched off.
                List<StaticPrefab> previouslyPoweredPrefs = new List<StaticPrefab>(_poweredPrefabs);
                _poweredPrefabs.Clear();

                List<StaticPrefab> poweredPrefs = new List<StaticPrefab>();

                // Starts the depth-first walk with an empty visited list; poweredPrefs gathers the
                // doors found beside the network's open ends.
                List<IntPoint> tilePoints = GetConnectedTiles(startingTileLoc, new List<IntPoint>(), ref poweredPrefs);

                Console.WriteLine(iterationCount);

                foreach (var tilePoint in tilePoints)
                {
                    _litTileLocs.Add(tilePoint);

                    var tile = Map.GetTileUnsafe(tilePoint.X, tilePoint.Y);
                    _litTiles.Add(tile);

                }

                foreach(var prefab in poweredPrefs)
                {
                    // Only carrier doors are powered and tracked, the one type GetConnectedTiles
                    // gathers.
                    if(prefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR)
                    {
                        var door = prefab as SP_XenoidCarrierDoor;

                        door.Power(this);

                        _poweredPrefabs.Add(prefab);
                    }

                    previouslyPoweredPrefs.Remove(prefab);
                }

                DeactivatePrefabs(previouslyPoweredPrefs);
            }
            // Wires count as lit only when the trace reached at least one tile, the start tile
            // included.
            if(_litTiles.Count > 0)
            {
                _wiresLit = true;
            }
        }

        /// <summary>
        /// Unpowers the traced doors but leaves the lit tile lists in place, so the glow can fade
        /// out in Update before they are cleared.
        /// </summary>
        private void DeactivatePower()
        {
            _wiresLit = false;

            DeactivatePrefabs(_poweredPrefabs);

            _poweredPrefabs.Clear();

            AudioHandler.PlayPositionalSoundFX("xenoid_capacitor_discharge", GlobalCenter);

        }

        /// <summary>
        /// Unpowers each carrier door in the list; other prefab types are passed over.
        /// </summary>
        private void DeactivatePrefabs(List<StaticPrefab> prefabs)
        {
            foreach (var prefab in prefabs)
            {
                if (prefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR)
                {
                    var door = prefab as SP_XenoidCarrierDoor;

                    door.Unpower();


                }
            }
        }



        /// <summary>
        /// Depth-first walk over conduit tiles. It adds the current cell to the shared visited
        /// list, throwing if the cell is already there. For each open side of the current tile it
        /// either recurses into a conduit neighbour or records any carrier door whose bounds
        /// contain a non-conduit neighbour cell's centre. The returned list is the visited list,
        /// holding every reached cell in visit order.
        /// </summary>
        public List<IntPoint> GetConnectedTiles(IntPoint curTileLoc, List<IntPoint> tilesSoFar, ref List<StaticPrefab> powerablePrefabs)
        {
            iterationCount++;

            if (!tilesSoFar.Contains(curTileLoc))
            {
                tilesSoFar.Add(curTileLoc);
            }
            else
            {
                throw new Exception();
            }

            int mapCols = Map.GetNumCols();
            int mapRows = Map.GetNumRows();

            Tile curTile = Map.GetTileUnsafe(curTileLoc.X, curTileLoc.Y);

            // Only conduit tiles reach here, since ActivatePower checks the start tile and
            // neighbours are checked before recursion, so the null return for other tiles is not
            // met.
            var connectedSides = GetConnectedTileDirections(curTile);


            foreach (var connectedSide in connectedSides)
            {
                IntPoint connectedNeighborLoc = new IntPoint(curTileLoc.X, curTileLoc.Y);

                //this is a little hacky, but should work. We just check if the tile would be inside the list, if not then skip
                switch (connectedSide)
                {
                    case TileNeighbor.Top:
                        connectedNeighborLoc.Y = connectedNeighborLoc.Y - 1;
                        break;

                    case TileNeighbor.Bottom:
                        connectedNeighborLoc.Y = connectedNeighborLoc.Y + 1;
                        break;

                    // Left and right steps go through MathUtils.LoopInt with the column count;
                    // vertical steps are not adjusted.
                    case TileNeighbor.Left:
                        connectedNeighborLoc.X = connectedNeighborLoc.X - 1;
                        connectedNeighborLoc.X = MathUtils.LoopInt(mapCols, connectedNeighborLoc.X);
                        break;

                    case TileNeighbor.Right:
                        connectedNeighborLoc.X = connectedNeighborLoc.X + 1;
                        connectedNeighborLoc.X = MathUtils.LoopInt(mapCols, connectedNeighborLoc.X);
                        break;

                    default:
                        break;
                }


                // Cells already visited are skipped, which stops loops in the network and keeps
                // the throw above from being reached.
                if (!tilesSoFar.Contains(connectedNeighborLoc))
                {
                    // The neighbour tile is fetched by Map.GetNeighborTile from the current cell
                    // and side, not from connectedNeighborLoc.
                    Tile neighborTile = Map.GetNeighborTile(curTileLoc.X, curTileLoc.Y, connectedSide);

                    if (IsConduit(neighborTile))
                    {
                        //continue the recursion
                        var connectedTiles = GetConnectedTiles(connectedNeighborLoc, tilesSoFar, ref powerablePrefabs);

                        foreach (var connectedTile in connectedTiles)
                        {
                            if (!tilesSoFar.Contains(connectedTile))
                            {
                                tilesSoFar.Add(connectedTile);
                            }

                        }
                    }
                    //If its not conduit we check if we may be near a prefab
                    else
                    {
                        if (CurChunk != null)
                        {
                            // Centre of the neighbour cell in pixels; cell (3, 5) gives (112,
                            // 176).
                            Vector2 tilePos = new Vector2((connectedNeighborLoc.X * 32) + 16, (connectedNeighborLoc.Y * 32) + 16);

                            foreach (var prefab in CurChunk.NearbyStaticPrefabs)
                            {
                                // Each door is added at most once, however many conduit ends touch
                                // it.
                                if (prefab != null && prefab.StaticPrefabType == StaticPrefabType.XENOID_CARRIER_DOOR
                                    && prefab.IsWithinSimpleBounds(tilePos) && !powerablePrefabs.Contains(prefab))
                                {
                                    powerablePrefabs.Add(prefab);
                                }
                            }
                        }
                    }

                }
            }


            return tilesSoFar;
        }


        /// <summary>
        /// IDs 1200 to 1203 are the four conduit pieces handled by GetConnectedTileDirections; air
        /// is rejected before the ID is read.
        /// </summary>
        private bool IsConduit(Tile tile)
        {
            if (tile.IsAir())
            {
                return false;
            }


            if (tile.TileID >= 1200 && tile.TileID <= 1203)
            {
                return true;
            }

            return false;
        }





        //note, returns null if the tile is not conduit
        public List<TileNeighbor> GetConnectedTileDirections(Tile tile)
        {
            // Maps the piece's ID to its default open sides, then turns them by the tile's own
            // Flipped and RotByte to give the sides in map orientation.
            switch (tile.TileID)
            {
                //standard
                case 1200:

                    return RotateAndFlipSides(_conduitSides, tile.Flipped, tile.RotByte);

                //UpLeft
                case 1201:

                    return RotateAndFlipSides(_conduitAngleSides, tile.Flipped, tile.RotByte);
                //Right
                case 1202:

                    return RotateAndFlipSides(_conduitTriSides, tile.Flipped, tile.RotByte);
                //full
                case 1203:

                    return RotateAndFlipSides(_conduitQuadSides, tile.Flipped, tile.RotByte);


                default:
                    return null;

            }
        }

        /// <summary>
        /// The flip is applied before rotation, as SpriteBatch mirrors the sprite and then turns it.
        /// Swapping the order changes the result for odd rotations; for example, Top rotated once
        /// and then flipped gives Left, while flipped first and then rotated it gives Right.
        /// </summary>
        public List<TileNeighbor> RotateAndFlipSides(List<TileNeighbor> defaultBoxSides, bool flipped, int rotByte)
        {
            // Builds a new list, so the shared static side lists are not changed. The angle piece
            // Top, Right with RotByte 1 gives Right, Bottom; flipped, it gives Right, Top.
            List<TileNeighbor> rotatedSides = new List<TileNeighbor>();

            foreach (var boxSide in defaultBoxSides)
            {
                // The unflipped result is computed first and replaced when the tile is flipped.
                var side = RotateSide(boxSide, rotByte);

                if (flipped)
                {
                    //first flip then rotate, as the sprite is drawn
                    side = RotateSide(FlipSide(boxSide), rotByte);


                }

                rotatedSides.Add(side);
            }

            return rotatedSides;
        }

        /// <summary>
        /// Applies RotateOnce rotCount times; 0 or a negative count returns the side unchanged, and
        /// four turns bring it back.
        /// </summary>
        public TileNeighbor RotateSide(TileNeighbor side, int rotCount)
        {
            for (int i = 0; i < rotCount; i++)
            {
                side = RotateOnce(side);
            }

            return side;
        }

        /// <summary>
        /// Top goes to Right, Right to Bottom, Bottom to Left and Left to Top; any other value
        /// becomes NULL.
        /// </summary>
        public TileNeighbor RotateOnce(TileNeighbor boxSide)
        {
            switch (boxSide)
            {
                //rotate clockwise

                case TileNeighbor.Top:
                    return TileNeighbor.Right;

                case TileNeighbor.Bottom:
                    return TileNeighbor.Left;

                case TileNeighbor.Left:
                    return TileNeighbor.Top;

                case TileNeighbor.Right:
                    return TileNeighbor.Bottom;

                default:
                    return TileNeighbor.NULL;
            }
        }

        /// <summary>
        /// Mirrors horizontally, as SpriteEffects.FlipHorizontally draws the tile: Left and Right
        /// swap, Top and Bottom stay.
        /// </summary>
        public TileNeighbor FlipSide(TileNeighbor boxSide)
        {
            switch (boxSide)
            {
                //flip horizontally

                case TileNeighbor.Top:
                    return TileNeighbor.Top;

                case TileNeighbor.Bottom:
                    return TileNeighbor.Bottom;

                case TileNeighbor.Left:
                    return TileNeighbor.Right;

                case TileNeighbor.Right:
                    return TileNeighbor.Left;

                default:
                    return TileNeighbor.NULL;
            }
        }

        /// <summary>
        /// Wall conduits hit-test only the wall conduit sprite's rectangle at the top of the
        /// footprint, at the left edge or, when flipped, the right edge, where Draw places that
        /// sprite.
        /// </summary>
        public override bool IsWithinSimpleBounds(Vector2 globalPoint, int padding = 0)
        {
            if (_isWallConduit)
            {
                if (Flipped)
                {
                    if (GeomUtils.IsWithinBounds(globalPoint, new Rectangle((int)(Position.X) + Width - _wallConduitBounds.Width, (int)(Position.Y), _wallConduitBounds.Width, _wallConduitBounds.Height), 0))
                    {
                        return true;
                    }
                }
                else
                {
                    if (GeomUtils.IsWithinBounds(globalPoint, new Rectangle((int)(Position.X), (int)(Position.Y), _wallConduitBounds.Width, _wallConduitBounds.Height), 0))
                    {
                        return true;
                    }
                }

                return false;
            }

            return base.IsWithinSimpleBounds(globalPoint, 0);
        }

        /// <summary>
        /// Uses the same rectangle as IsWithinSimpleBounds for wall conduits, so the simple and
        /// precise tests agree in that mode.
        /// </summary>
        public override bool IsAtPointPreciseSlow(Vector2 globalPoint)
        {
            if (_isWallConduit)
            {
                if (Flipped)
                {
                    if (GeomUtils.IsWithinBounds(globalPoint, new Rectangle((int)(Position.X) + Width - _wallConduitBounds.Width, (int)(Position.Y), _wallConduitBounds.Width, _wallConduitBounds.Height), 0))
                    {
                        return true;
                    }
                }
                else
                {
                    if (GeomUtils.IsWithinBounds(globalPoint, new Rectangle((int)(Position.X), (int)(Position.Y), _wallConduitBounds.Width, _wallConduitBounds.Height), 0))
                    {
                        return true;
                    }
                }

                return false;
            }

            return base.IsAtPointPreciseSlow(globalPoint);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Rebuilt each frame from fi, so a value set by NetworkDeserializeProperties, which
            // does not touch _rotation, still turns the sprite.
            _rotation = (float)fi * MathHelper.PiOver2;

            // Runs once after loading a save with the wires lit; the flag is cleared first so it
            // does not repeat.
            if (_activateOnUpdate)
            {
                _activateOnUpdate = false;

                ActivatePower();
            }


            if (_wiresLit)
            {
                if (_wiresAlpha < 1)
                {
                    // Adds elapsed seconds, so a full fade-in takes about one second, about 63
                    // frames at 16 ms each.
                    _wiresAlpha += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
                }

                if (_wiresAlpha > 1)
                {
                    _wiresAlpha = 1;
                }
            }
            else if (_wiresAlpha > 0)
            {
                _wiresAlpha -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;

                // Once fully faded the lit tiles are dropped; this is where the lists
                // DeactivatePower left in place are cleared.
                if (_wiresAlpha <= 0)
                {
                    _wiresAlpha = 0;

                    _litTileLocs.Clear();
                    _litTiles.Clear();

                }
            }

            if(_wiresAlpha > 0)
            {
                // Lights the prefab's own rectangle and each lit 32-pixel cell at the current fade
                // level.
                Map.LightRectangle(new Rectangle((int)X,(int)Y, Width, Height), _wiresAlpha);

                foreach (IntPoint tilePoint in _litTileLocs)
                {
                    Map.LightRectangle(new Rectangle(tilePoint.X * 32, tilePoint.Y*32, 32, 32), _wiresAlpha);
                }
            }

        }

        /// <summary>
        /// Screen-coordinate overload: wall conduits draw only the unlit wall sprite, centred at
        /// screenX + 50, screenY + 30 in their own batch; other modes use the base drawing.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            if (_isWallConduit)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);

                SpriteEffects spriteEffect = SpriteEffects.None;

                if (Flipped)
                {
                    spriteEffect = SpriteEffects.FlipHorizontally;
                }

                spriteBatch.Draw(_prefabTexture, new Vector2(screenX + 50, screenY + 30), _wallConduitBounds, Color.White,
                    0f, new Vector2(_wallConduitBounds.Width / 2, _wallConduitBounds.Height / 2),Vector2.One, spriteEffect, 0f);

                spriteBatch.End();
            }
            else
            {
                base.Draw(spriteBatch, screenX, screenY, color, transformMatrix);
            }
        }

        /// <summary>
        /// Opens its own batch with the given transform and closes it at the end.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {

            //textures are drawn pre-rotated in case we wish to update the animation

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, transformMatrix);

            if (_isWallConduit)
            {
                if (Flipped)
                {

                    // Flipped wall conduits shift right by Width minus the sprite width so the
                    // sprite sits on the right edge, matching the hit-test rectangle.
                    spriteBatch.Draw(_prefabTexture, Position + new Vector2(Width - _wallConduitBounds.Width, 0), _wallConduitBounds, Color.White,
                        0f, new Vector2(0,0), Vector2.One, SpriteEffects.FlipHorizontally, 0f);

                    if (_wiresAlpha > 0)
                    {
                        spriteBatch.Draw(_prefabTexture, Position + new Vector2(Width - _wallConduitBounds.Width, 0), _wallConduitLitbounds, Color.White * _wiresAlpha,
                            0f, new Vector2(0, 0), Vector2.One, SpriteEffects.FlipHorizontally, 0f);
                    }
                }
                else
                {
                    spriteBatch.Draw(_prefabTexture, Position, _wallConduitBounds, Color.White);

                    if (_wiresAlpha > 0)
                    {
                        spriteBatch.Draw(_prefabTexture, Position, _wallConduitLitbounds, Color.White * _wiresAlpha);
                    }
                }
            }
            else
            {
                // Pivot for the prefab rotation: rotatePoint turns each bone's global position by
                // _rotation around this point, and each sprite is also turned by _rotation about
                // its own origin.
                Vector2 offsetBonePos = Position + _animationOffset;

                Vector2 baseBonePos = GetGlobalBonePosition(_baseBoneName);
                Vector2 sphereBonePos = GetGlobalBonePosition(_sphereBoneName);
                Vector2 braceBonePos = GetGlobalBonePosition(_braceBoneName);


                if (Flipped)
                {
                    spriteBatch.Draw(_texture, baseBonePos.rotatePoint(offsetBonePos, _rotation), _baseUnlitBounds.Location, Color.White,
                    _rotation, _baseUnlitBounds.Origin, Vector2.One, SpriteEffects.FlipHorizontally, 0f);

                    if(_wiresAlpha > 0)
                    {

                        spriteBatch.Draw(_texture, baseBonePos.rotatePoint(offsetBonePos, _rotation), _baseLitBounds.Location, Color.White * _wiresAlpha,
                            _rotation, _baseLitBounds.Origin, Vector2.One, SpriteEffects.FlipHorizontally, 0f);
                    }


                    // The sphere adds its animated bone rotation to the prefab rotation; the base
                    // and brace use the prefab rotation alone.
                    BoneTransformation sphereTrans = AnimationPlayer.BoneTransformations[AnimationPlayer.GetBoneTransformIndex(_sphereBoneName)];

                    spriteBatch.Draw(_texture, sphereBonePos.rotatePoint(offsetBonePos, _rotation), _sphereBounds.Location, Color.White,
                        sphereTrans.Rotation + _rotation, _sphereBounds.Origin, Vector2.One, SpriteEffects.FlipHorizontally, 0f);

                    if(_wiresAlpha > 0)
                    {
                        // The glow reaches full strength at _wiresAlpha 0.25, four times sooner
                        // than the base; at 0.1 it is drawn at 0.4.
                        spriteBatch.Draw(_texture, sphereBonePos.rotatePoint(offsetBonePos, _rotation), _sphereGlowBounds.Location, Color.White * (Math.Min(_wiresAlpha * 4, 1)),
                        sphereTrans.Rotation + _rotation, _sphereGlowBounds.Origin, Vector2.One, SpriteEffects.FlipHorizontally, 0f);
                    }



                    // The brace is drawn last, over the sphere.
                    spriteBatch.Draw(_texture, braceBonePos.rotatePoint(offsetBonePos, _rotation), _braceBounds.Location, Color.White,
                        _rotation, _braceBounds.Origin, Vector2.One, SpriteEffects.FlipHorizontally, 0f);
                }
                else
                {
                    spriteBatch.Draw(_texture, baseBonePos.rotatePoint(offsetBonePos, _rotation), _baseUnlitBounds.Location, Color.White,
                    _rotation, _baseUnlitBounds.Origin, Vector2.One, SpriteEffects.None, 0f);

                    if (_wiresAlpha > 0)
                    {
                        spriteBatch.Draw(_texture, baseBonePos.rotatePoint(offsetBonePos, _rotation), _baseLitBounds.Location, Color.White * _wiresAlpha,
                            _rotation, _baseLitBounds.Origin, Vector2.One, SpriteEffects.None, 0f);
                    }


                    BoneTransformation sphereTrans = AnimationPlayer.BoneTransformations[AnimationPlayer.GetBoneTransformIndex(_sphereBoneName)];

                    spriteBatch.Draw(_texture, sphereBonePos.rotatePoint(offsetBonePos, _rotation), _sphereBounds.Location, Color.White,
                        sphereTrans.Rotation + _rotation, _sphereBounds.Origin, Vector2.One, SpriteEffects.None, 0f);

                    if (_wiresAlpha > 0)
                    {
                        spriteBatch.Draw(_texture, sphereBonePos.rotatePoint(offsetBonePos, _rotation), _sphereGlowBounds.Location, Color.White * (Math.Min(_wiresAlpha * 4, 1)),
                        sphereTrans.Rotation + _rotation, _sphereGlowBounds.Origin, Vector2.One, SpriteEffects.None, 0f);
                    }

                    spriteBatch.Draw(_texture, braceBonePos.rotatePoint(offsetBonePos, _rotation), _braceBounds.Location, Color.White,
                        _rotation, _braceBounds.Origin, Vector2.One, SpriteEffects.None, 0f);
                }
            }


                

            spriteBatch.End();
        }

        /// <summary>
        /// After the base's own over-tile drawing, overlays the powered sprite of each lit conduit
        /// tile at the fade level, using the camera transform for this batch.
        /// </summary>
        public override void DrawOverTiles(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            base.DrawOverTiles(spriteBatch, transformMatrix);

            if (_wiresAlpha > 0)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());

                // The count comes from _litTiles but also indexes _litTileLocs, relying on the two
                // lists having equal length.
                int numTiles = _litTiles.Count;

                for (int i = 0; i < numTiles; i++)
                {
                    IntPoint tileLoc = _litTileLocs[i];
                    Tile tile = _litTiles[i];


                    Rectangle tileLitBounds = GetTileLitBounds(tile.TileID);
                    double tileRot = GetRotation(tile.RotByte);

                    SpriteEffects spriteEffect = SpriteEffects.None;

                    if (tile.Flipped)
                    {
                        spriteEffect = SpriteEffects.FlipHorizontally;
                    }

                    // Drawn at the cell centre with origin (16, 16), so rotation and flip turn the
                    // 32-pixel tile about its centre.
                    spriteBatch.Draw(Graphics._tileSpriteSheet, new Vector2((tileLoc.X * 32) + 16, (tileLoc.Y * 32) + 16), tileLitBounds, Color.White * _wiresAlpha,
                        (float)tileRot, new Vector2(16,16), Vector2.One, spriteEffect, 0f);

                }

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Converts a RotByte to radians, with values outside 0 to 3 giving 0; SpriteBatch turns
        /// positive angles clockwise on screen, the same order RotateOnce uses.
        /// </summary>
        public double GetRotation(int rotByte)
        {
            switch (rotByte)
            {
                case 0:
                    return 0;
                case 1:
                    return Math.PI / 2;
                case 2:
                    return Math.PI;
                case 3:
                    return 3 * Math.PI / 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns an empty rectangle for any ID that is not a conduit piece.
        /// </summary>
        public Rectangle GetTileLitBounds(int tileID)
        {
            switch (tileID)
            {
                case 1200:
                    return _conduitLitBounds;

                case 1201:
                    return _conduitAngleLitBounds;

                case 1202:
                    return _conduitTriLitBounds;

                case 1203:
                    return _conduitQuadLitBounds;

                default:
                    return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Saves only the lit flag; the lit tiles and powered doors are rebuilt by a new trace on
        /// load.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);

            xmlWriter.WriteStartAttribute("WiresLit");
            xmlWriter.WriteString(_wiresLit.ToString());
            xmlWriter.WriteEndAttribute();
        }

        /// <summary>
        /// A missing attribute counts as false; bool.Parse throws on text other than true or false,
        /// ignoring case.
        /// </summary>
        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            bool wiresLit = false;

            if (itemXMLData.Attribute("WiresLit") != null)
            {
                wiresLit = bool.Parse(itemXMLData.Attribute("WiresLit").Value);
            }

            // Power is not restored here but on the next Update, through _activateOnUpdate.
            if (wiresLit)
            {
                _activateOnUpdate = true;
            }
        }

        /// <summary>
        /// Writes fi after the base data; NetworkDeserializeProperties reads it back as a 32-bit
        /// int in the same place, so the two orders must stay matched.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);

            outmsg.Write(fi);
        }

        public override void NetworkDeserializeProperties(BinaryReader binReader)
        {
            base.NetworkDeserializeProperties(binReader);

            fi = binReader.ReadInt32();
        }

        /// <summary>
        /// Resets play speed to 1 first so the half speed set by reset does not carry into later
        /// states, then sets State and acts by mode before handing off to the base.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            AnimationPlayer.PlaySpeedMultiplier = 1.0f;

            State = state;


            // Wall conduits have no animation: idle discharges at once and charged powers the
            // network at once, each with the charge sound.
            if (_isWallConduit)
            {
                if (state == "idle")
                {
                    AudioHandler.PlayPositionalSoundFX("xenoid_capacitor_charge", GlobalCenter);

                    DeactivatePower();
                }
                else if (state == "charged")
                {
                    AudioHandler.PlayPositionalSoundFX("xenoid_capacitor_charge", GlobalCenter);

                    ActivatePower();

                }
            }
            else if (state == "idle")
            {
                _canTrigger = true;

                AnimationPlayer.TransitionToAnimation("idle", 0.25f);

            }
            else if (state == "charge")
            {
                // Charge only starts the animation; power comes later from its activate keyframe
                // through KeyframeTriggerEvent.
                AudioHandler.PlayPositionalSoundFX("xenoid_capacitor_charge", GlobalCenter);

                _canTrigger = false;

                AnimationPlayer.TransitionToAnimation("charge", 0.25f);

            }
            else if (state == "reset")
            {
                _canTrigger = false;

                AnimationPlayer.TransitionToAnimation("reset", 0.25f);

                // Set after the transition, so reset plays at half speed until the next SetState.
                AnimationPlayer.PlaySpeedMultiplier = 0.5f;
            }

            base.SetState(state, networkUpdate, alternateID);
        }

    }
}
