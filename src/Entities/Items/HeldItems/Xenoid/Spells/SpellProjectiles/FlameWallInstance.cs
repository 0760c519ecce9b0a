/*
 * Spreads a wall of fire across the exposed faces of solid tiles, starting from one tile face and
 * growing outward in steps. The constructor seeds the first ring of faces. Each Update then runs
 * Tock every 100 ms, and Tock expands only the faces lit on the previous step, so the fire
 * advances as a wave front. Each newly lit face is recorded so it is never lit twice, and it gets
 * its own FlameEffect, which Update advances and drops when dead. The wall marks itself dead after
 * 3000 ms, or once no flame effects remain and _nextTockTiles is empty.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using static SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles.FlameWallInstance;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class FlameWallInstance
    {
        private Map _map;
        private XenoidTotem _totem;

        private TileFaceData _startingTileFaceData;
        private int _startTileX;
        private int _startTileY;

        /// <summary>
        /// This is the interval between spreading steps. Update resets the countdown to this value
        /// instead of carrying over the overshoot, so with 16 ms frames a step lands about every
        /// 112 ms.
        /// </summary>
        private int _tockTimeMS = 100;
        /// <summary>
        /// Starts at 0, so the first Update runs a Tock at once, on top of the expansion the
        /// constructor already did.
        /// </summary>
        private double _nextTockTimeRemainingMS = 0;

        /// <summary>
        /// Hard cap on the wall's life: when it runs out, IsDead is set even if flames are still
        /// spreading.
        /// </summary>
        private int _lifeTimeMS = 3000;
        private double _lifeTimeRemainingMS;

        private List<IntPoint> _flameTouchedTiles = new List<IntPoint>();
        private List<FlameEffect> _flameEffects = new List<FlameEffect>();

        /// <summary>
        /// The current wave front: faces lit on the most recent step, which the next Tock expands
        /// from.
        /// </summary>
        private List<TileFaceData> _activeTileFaces = new List<TileFaceData>();
        /// <summary>
        /// Every face ever lit. HasTouchedTileFace checks this list so no face gets a second flame.
        /// </summary>
        private List<TileFaceData> _touchedTileFaces = new List<TileFaceData>();
        private List<IntPoint> _nextTockTiles = new List<IntPoint>();

        /// <summary>
        /// Update sets this flag and never clears it. Update does not return early once it is true.
        /// </summary>
        public bool IsDead;

        public FlameWallInstance(Map map, XenoidTotem emittingTotem, int startTileX, int startTileY, BoxSide startingFace)
        {
            _map = map;
            _totem = emittingTotem;
            _startTileX = startTileX;
            _startTileY = startTileY;

            _lifeTimeRemainingMS = _lifeTimeMS;

            _startingTileFaceData = new TileFaceData(startTileX, startTileY, startingFace);
            // The starting face only seeds the spread. It is not added to the active or touched
            // lists, and only its qualifying neighbours get flames.
            AddValidNearbyFaces(_startingTileFaceData);
        }

        public void Update(GameTime gameTime)
        {
            _nextTockTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if(_nextTockTimeRemainingMS <= 0)
            {
                _nextTockTimeRemainingMS = _tockTimeMS;
                Tock();
            }

            // Walked backwards so that RemoveAt never shifts an effect that has not been visited
            // yet into the current index.
            for (int i = _flameEffects.Count - 1; i >= 0; i--)
            {
                FlameEffect fe = _flameEffects[i];
                fe.Update(gameTime);
                if (fe.IsDead)
                {
                    _flameEffects.RemoveAt(i);
                }
            }

            _lifeTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_lifeTimeRemainingMS <= 0)
            {
                IsDead = true;
            }

            if(_flameEffects.Count <= 0 && _nextTockTiles.Count <= 0)
            {
                IsDead = true;
            }
        }

        public void Tock()
        {
            // Copies the front before clearing it, because AddValidNearbyFaces appends to
            // _activeTileFaces and iterating that list while it grows would throw. If a step adds
            // nothing, the front stays empty and spreading stops.
            var lastTileFaces = new List<TileFaceData>(_activeTileFaces.Count);
            foreach (var item in _activeTileFaces)
            {
                lastTileFaces.Add(item);
            }

            _activeTileFaces.Clear();

            foreach (var item in lastTileFaces)
            {
                AddValidNearbyFaces(item);
            }
        }

        /// <summary>
        /// Compares field by field because TileFaceData is a class and every candidate is a fresh
        /// object, so comparing references would never find a match. The linear scan grows with the
        /// number of lit faces.
        /// </summary>
        private bool HasTouchedTileFace(TileFaceData tileFaceData)
        {
            foreach (var item in _touchedTileFaces)
            {
                if(item.TileX == tileFaceData.TileX &&
                    item.TileY == tileFaceData.TileY &&
                    item.Face == tileFaceData.Face)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A candidate face is lit only if it has not been touched yet, its tile blocks, and the
        /// tile on the far side of that face does not block, so flames appear only on surfaces open
        /// to air. Rejected faces are not recorded, so they are tested again whenever another lit
        /// neighbour reaches them.
        /// </summary>
        private void AddValidNearbyFaces(TileFaceData tileFaceData)
        {
            var nearbyFaces = GetPossibleNearbyFaces(tileFaceData);
            foreach (var item in nearbyFaces)
            {
                if (!HasTouchedTileFace(item) && _map.IsTileBlockingGrab(item.TileX, item.TileY))
                {
                    var neighborX = 0;
                    var neighborY = 0;

                    switch (item.Face)
                    {
                        case BoxSide.TOP:
                            neighborX = item.TileX;
                            neighborY = item.TileY - 1;
                            break;
                        case BoxSide.BOTTOM:
                            neighborX = item.TileX;
                            neighborY = item.TileY + 1;
                            break;
                        case BoxSide.LEFT:
                            neighborX = item.TileX - 1;
                            neighborY = item.TileY;
                            break;
                        case BoxSide.RIGHT:
                            neighborX = item.TileX + 1;
                            neighborY = item.TileY;
                            break;
                    }

                    if (!_map.IsTileBlockingGrab(neighborX, neighborY))
                    {
                        _activeTileFaces.Add(item);

                        _touchedTileFaces.Add(item);

                        // Tile coordinates times 32 give the tile's top-left pixel, and the
                        // offsets move the origin to the middle of the lit face. Example: TOP of
                        // tile (5,10) gives (176,320), and RIGHT of the same tile gives (192,336).
                        var flameOriginPos = new Vector2(item.TileX * 32, item.TileY * 32);
                        var emitDirection = Vector2.Zero;
                        // Each face emits along a fixed angle passed to
                        // GeomUtils.angleRadToVector: TOP 0, BOTTOM PI, LEFT -HalfPI, RIGHT
                        // HalfPI.
                        switch (item.Face)
                        {
                            case BoxSide.TOP:
                                flameOriginPos.X += 16;
                                emitDirection = GeomUtils.angleRadToVector(0);
                                break;
                            case BoxSide.BOTTOM:
                                flameOriginPos.X += 16;
                                flameOriginPos.Y += 32;
                                emitDirection = GeomUtils.angleRadToVector(GeomUtils.PI);
                                break;
                            case BoxSide.LEFT:
                                flameOriginPos.Y += 16;
                                emitDirection = GeomUtils.angleRadToVector(-1.0 * GeomUtils.HalfPI);
                                break;
                            case BoxSide.RIGHT:
                                flameOriginPos.X += 32;
                                flameOriginPos.Y += 16;
                                emitDirection = GeomUtils.angleRadToVector(GeomUtils.HalfPI);
                                break;
                        }

                        AddFlameEffect(flameOriginPos, emitDirection, item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns six candidates that let fire follow a surface: two faces of the same tile to
        /// wrap an outside corner, the same face on the two tiles in line to continue a flat run,
        /// and two faces on diagonal tiles to turn an inside corner. Example: TOP of (5,10) yields
        /// LEFT and RIGHT of (5,10), TOP of (4,10) and (6,10), RIGHT of (4,9) and LEFT of (6,9).
        /// AddValidNearbyFaces does the filtering.
        /// </summary>
        public List<TileFaceData> GetPossibleNearbyFaces(TileFaceData tileFaceData)
        {
            var tileX = tileFaceData.TileX;
            var tileY = tileFaceData.TileY;
            var side = tileFaceData.Face;

            var possibleNearbyFaces = new List<TileFaceData>();

            switch (tileFaceData.Face)
            {
                case BoxSide.TOP:
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.LEFT));
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.RIGHT));

                    possibleNearbyFaces.Add(new TileFaceData(tileX - 1, tileY, BoxSide.TOP));
                    possibleNearbyFaces.Add(new TileFaceData(tileX + 1, tileY, BoxSide.TOP));

                    possibleNearbyFaces.Add(new TileFaceData(tileX - 1, tileY - 1, BoxSide.RIGHT));
                    possibleNearbyFaces.Add(new TileFaceData(tileX + 1, tileY - 1, BoxSide.LEFT));
                    break;
                case BoxSide.BOTTOM:
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.LEFT));
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.RIGHT));

                    possibleNearbyFaces.Add(new TileFaceData(tileX - 1, tileY, BoxSide.BOTTOM));
                    possibleNearbyFaces.Add(new TileFaceData(tileX + 1, tileY, BoxSide.BOTTOM));

                    possibleNearbyFaces.Add(new TileFaceData(tileX - 1, tileY + 1, BoxSide.RIGHT));
                    possibleNearbyFaces.Add(new TileFaceData(tileX + 1, tileY + 1, BoxSide.LEFT));
                    break;
                case BoxSide.LEFT:
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.TOP));
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.BOTTOM));

                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY - 1, BoxSide.LEFT));
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY + 1, BoxSide.LEFT));

                    possibleNearbyFaces.Add(new TileFaceData(tileX - 1, tileY - 1, BoxSide.BOTTOM));
                    possibleNearbyFaces.Add(new TileFaceData(tileX - 1, tileY + 1, BoxSide.TOP));
                    break;
                case BoxSide.RIGHT:
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.TOP));
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY, BoxSide.BOTTOM));

                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY - 1, BoxSide.RIGHT));
                    possibleNearbyFaces.Add(new TileFaceData(tileX, tileY + 1, BoxSide.RIGHT));

                    possibleNearbyFaces.Add(new TileFaceData(tileX + 1, tileY - 1, BoxSide.BOTTOM));
                    possibleNearbyFaces.Add(new TileFaceData(tileX + 1, tileY + 1, BoxSide.TOP));
                    break;
            }

            return possibleNearbyFaces;
        }

        /// <summary>
        /// Each flame gets the map, the emitting totem and the face it sits on. It stays in
        /// _flameEffects until it reports IsDead.
        /// </summary>
        private void AddFlameEffect(Vector2 emitPosition, Vector2 emitDirection, TileFaceData tileFaceData)
        {
            var flameEffect = new FlameEffect(_map, _totem, emitPosition, emitDirection, tileFaceData);
            _flameEffects.Add(flameEffect);
        }

        private bool HasFlameTouched(int tileX, int tileY)
        {
            foreach(var item in _flameTouchedTiles)
            {
                if(item.X == tileX && item.Y == tileY)
                {
                    return true;
                }
            }

            return false;
        }

    }

    /// <summary>
    /// Identifies one side of one tile. HasTouchedTileFace compares instances field by field.
    /// </summary>
    class TileFaceData
    {
        public int TileX;
        public int TileY;
        public BoxSide Face;

        public TileFaceData(int tileX, int tileY, BoxSide face)
        {
            TileX = tileX;
            TileY = tileY;
            Face = face;
        }
    }
}
