/*
 * Holds the map's tile-level world operations: checks for whether entities and prefabs fit or rest
 * on ground, breaking of foreground and background tiles with their item drops, fire bookkeeping,
 * per-frame upkeep of decals, effects and particles, and drawing of tile layers in a window around
 * the camera. Positions are in pixels and tiles are 32 pixels square, so the code converts by
 * dividing by 32 and flooring; X is often wrapped with MathUtils.LoopInt while Y is
 * bounds-checked. Burning state lives in two dictionaries keyed by an "x,y" string: BurnTile and
 * BurnBackgroundTile create or feed entries, GetBurningTilePercent reads them, and
 * UpdateBurningTiles advances them, breaks a tile through the two break methods once its damage
 * reaches 4, and deletes dead entries. Configured tile drops, the autumn bonus drop, the ant
 * reaction and burn-triggered foreground breaks run only when
 * NetworkUtils.IsConnectedToRemoteServer is false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using SignsOfLife.Background;
using SignsOfLife.Dialogue;
using SignsOfLife.Effects;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Deposits;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Maps
{
    partial class Map
    {
        /// <summary>
        /// Clears a stored fringe variation index by routing the tile coordinates to the chunk that
        /// owns them; only X is wrapped around the world, at both chunk and tile level, and Y is
        /// passed through as given.
        /// </summary>
        public void ClearFringeVariationIndex(int tileX, int tileY)
        {
            // Integer division by 64 picks the chunk, e.g. tile (130, 70) lands in chunk (2, 1).
            int chunkX = tileX / 64;
            int chunkY = tileY / 64;

            int tempChunkX = MathUtils.LoopInt(NumChunksWidth, chunkX);
            Chunk chunk = GetChunk(tempChunkX, chunkY);
            // The chunk is handed a world-wrapped column, not one relative to the chunk.
            int tempTileX = MathUtils.LoopInt(GetNumCols(), tileX);
            chunk.ClearFringeVariationIndex(tempTileX, tileY);
        }
        /// <summary>
        /// Picks the sprite rectangle for the middle part of a fringed tile, preferring a per-tile
        /// variation and falling back to the tile type's default.
        /// </summary>
        public Rectangle GetCenterVariationBounds(TileData tileData, int tileX, int tileY)
        {
            // Index 0 means no variation, so an index selects from FringeCenterSpriteBounds only
            // when it is non-zero and inside the array; e.g. index 3 with a four-entry array uses
            // entry 3, while index 4 or a null array falls back to CenterFringeBounds.
            byte fringeVariationIndex = GetFringeVariationIndex(tileData, tileX, tileY);
            Rectangle variationBounds = Rectangle.Empty;

            // If we have a fringe variation index AND the tileData has a variation bounds array we can use, use it
            if (fringeVariationIndex != 0 && tileData.FringeCenterSpriteBounds != null && fringeVariationIndex < tileData.FringeCenterSpriteBounds.Length)
            {
                variationBounds = tileData.FringeCenterSpriteBounds[fringeVariationIndex];
            }
            // Otherwise, just use the default
            else
            {
                variationBounds = tileData.CenterFringeBounds;
            }

            return variationBounds;
        }
        /// <summary>
        /// Finds the valid target of the given type whose centre is nearest to position, scanning
        /// the mob list of every chunk in _chunks rather than only active ones, so its cost grows
        /// with the whole world's mob count; returns null when no mob matches.
        /// </summary>
        public LivingEntity SearchWorldForLivingEntity(Vector2 position, LivingEntityType livingEntityType)
        {
            LivingEntity closestEntity = null;
            float closestEntityDistance = float.MaxValue;

            Chunk[,] chunksList = _chunks;
            // The bounds come from GetLowerBound and GetUpperBound, and the loops use <= because
            // the upper bound is an inclusive index.
            int maxRows = chunksList.GetUpperBound(0);
            int maxCols = chunksList.GetUpperBound(1);
            for (int row = chunksList.GetLowerBound(0); row <= maxRows; row++)
            {
                for (int col = chunksList.GetLowerBound(1); col <= maxCols; col++)
                {
                    Chunk chunk = chunksList[row, col];

                    List<LivingEntity> livingEntities = chunk.Mobs;
                    foreach (LivingEntity livingEntity in livingEntities)
                    {
                        if (livingEntity.IsValidTarget() && livingEntity.LivingEntityType == livingEntityType)
                        {
                            // Distance is measured to the entity's centre, X plus half Width and Y
                            // plus half Height, e.g. a 32×48 mob at (100, 200) is measured from
                            // (116, 224).
                            float dist = GeomUtils.distance(position.X, position.Y, livingEntity.X + (livingEntity.Width / 2), livingEntity.Y + (livingEntity.Height / 2));

                            // The strict less-than keeps the earlier-scanned mob on a tie, and the
                            // null test lets the first match win even if its distance does not
                            // compare below float.MaxValue.
                            if (closestEntity == null || dist < closestEntityDistance)
                            {
                                closestEntityDistance = dist;
                                closestEntity = livingEntity;
                            }
                        }
                    }
                }
            }

            return closestEntity;
        }
        /// <summary>
        /// Makes nearby ants attack target and agitates nearby ant mounds, only on a host or
        /// single-player session; both searches use the one chunk containing location and treat
        /// range as a radius around each candidate's centre.
        /// </summary>
        public void AnnoyedAnts(DynamicEntity target, Vector2 location, float range)
        {
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                Chunk chunk = GetChunkAtPoint(location);
                if (chunk != null)
                {
                    // Only SoldierAnt and AntQueen instances in this chunk's NearbyMobs react;
                    // each one within range gets its Target set before PissedOffBy is called with
                    // the same entity.
                    foreach (LivingEntity livingEntity in chunk.NearbyMobs)
                    {
                        if (livingEntity is SoldierAnt || livingEntity is AntQueen)
                        {
                            if (GeomUtils.isWithin(location.X, location.Y, livingEntity.CurGlobalCenter.X, livingEntity.CurGlobalCenter.Y, range))
                            {
                                livingEntity.Target = target;
                                livingEntity.PissedOffBy(target);
                            }
                        }
                    }

                    // Mounds are looked up only in this chunk's InventoryItems list; each
                    // DepositAntMound whose centre is within range is tickled with the fixed value
                    // 30000.
                    foreach (InventoryItem inventoryItem in chunk.InventoryItems)
                    {
                        if (inventoryItem is DepositAntMound)
                        {
                            if (GeomUtils.isWithin(location.X, location.Y, inventoryItem.CurGlobalCenter.X, inventoryItem.CurGlobalCenter.Y, range))
                            {
                                (inventoryItem as DepositAntMound).Tickle(30000);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Advances every burning foreground and background tile once per frame, breaks a tile the
        /// first time its Damage reaches 4, and deletes entries that report IsDead.
        /// </summary>
        private void UpdateBurningTiles(GameTime gameTime)
        {
            // update burning tiles
            List<BurningTile> deadBurningTiles = new List<BurningTile>();
            // Dead entries are gathered in a side list and removed after the loop, because
            // removing from a Dictionary while enumerating its Values throws
            // InvalidOperationException.
            foreach (BurningTile burningTile in _burningTiles.Values)
            {
                burningTile.Update(gameTime, this);

                if (burningTile.IsDead)
                {
                    deadBurningTiles.Add(burningTile);
                }

                // _broke latches so the break runs once per burning entry even though Damage stays
                // at or above 4 on later frames; e.g. damage 3.9 then 4.2 triggers on the second
                // frame only.
                if (burningTile.Damage >= 4f && burningTile._broke == false)
                {
                    burningTile._broke = true;

                    // Clients still set the latch but leave the actual foreground break to the
                    // host or single-player side.
                    if (NetworkUtils.IsConnectedToRemoteServer == false)
                    {
                        BreakAndDropTileAt(burningTile.TileX, burningTile.TileY);
                    }
                }
            }

            // kill dead burning tiles
            foreach (BurningTile burningTile in deadBurningTiles)
            {
                // The key text must match the "x,y" form built in BurnTile, or the entry would
                // never be found and removed.
                string tileIdentifier = burningTile.TileX.ToString() + "," + burningTile.TileY.ToString();
                _burningTiles.Remove(tileIdentifier);
            }

            // update burning background tiles
            List<BurningTile> deadBurningBackgroundTiles = new List<BurningTile>();
            // Background fires go through the same update, latch and cleanup steps, held in their
            // own dictionary.
            foreach (BurningTile burningTile in _burningBackgroundTiles.Values)
            {
                burningTile.Update(gameTime, this);

                if (burningTile.IsDead)
                {
                    deadBurningBackgroundTiles.Add(burningTile);
                }

                if (burningTile.Damage >= 4f && burningTile._broke == false)
                {
                    burningTile._broke = true;

                    // This background break has no connection check, so it is called on every
                    // peer.
                    BreakAndDropBackgroundTileAt(burningTile.TileX, burningTile.TileY);
                }
            }

            // kill dead burning tiles
            foreach (BurningTile burningTile in deadBurningBackgroundTiles)
            {
                // The key matches the format built in BurnBackgroundTile.
                string tileIdentifier = burningTile.TileX.ToString() + "," + burningTile.TileY.ToString();
                _burningBackgroundTiles.Remove(tileIdentifier);
            }
        }
        private void UpdateAnimatedDecals(GameTime gameTime)
        {
            // Walking the list from the end lets a dead decal be removed without shifting the
            // entries still to be visited.
            for (int i = _animatedDecals.Count - 1; i >= 0; i--)
            {
                AnimatedDecal animatedDecal = _animatedDecals[i];
                animatedDecal.Update(gameTime, this);

                if (animatedDecal._isDead)
                {
                    _animatedDecals.Remove(animatedDecal);
                }
            }
        }
        private void UpdateEffects(GameTime gameTime)
        {
            // Same reverse walk as the decals: each effect is updated and then dropped from
            // Effects once IsDead is set.
            for (int i = Effects.Count - 1; i >= 0; i--)
            {
                GameEffect effect = Effects[i];
                effect.Update(gameTime, this);

                if (effect.IsDead)
                {
                    Effects.Remove(effect);
                }
            }
        }
        /// <summary>
        /// Moves an entity instantly: a living entity is disrupted first, then its logical and
        /// display coordinates both jump to location, and Moved is called so the map can react to
        /// the new position.
        /// </summary>
        public void Teleport(DynamicEntity entity, Vector2 location)
        {
            LivingEntity livingEntity = entity as LivingEntity;
            if (livingEntity != null)
            {
                livingEntity.Disrupt();
            }

            entity.X = location.X;
            entity.Y = location.Y;
            // Display coordinates are set equal to the new position so the drawn spot and the
            // logical spot agree right after the jump.
            entity.DisplayX = entity.X;
            entity.DisplayY = entity.Y;
            // Moved receives the entity's own _map reference rather than this map.
            entity.Moved(entity._map, true);
        }
        /// <summary>
        /// Marks a chunk active and pushes its deactivation timer forward; repeated calls only
        /// refresh the timer and the flag.
        /// </summary>
        public void AddActiveChunk(Chunk chunk, float chunkDelayMultiplier)
        {
            // List.Contains keeps the chunk from being added twice, and
            // PrepareChunkedAdditionalTileData runs only on the call that first adds it to
            // _activeChunks.
            if (_activeChunks.Contains(chunk) == false)
            {
                chunk.PrepareChunkedAdditionalTileData();

                _activeChunks.Add(chunk);
            }

            chunk.IsActive = true;
            // The delay is rescaled on every call and truncated to an int, e.g. a multiplier of
            // 1.5 turns the base delay into one and a half times it, rounded down.
            chunk.DeactivateDelay = (int)(Chunk.DEACTIVATE_CHUNK_DELAY_MS * chunkDelayMultiplier);

            // The chunk is also recorded once in _chunksActivatedSinceLastSave, whether or not it
            // was already active.
            if (_chunksActivatedSinceLastSave.Contains(chunk) == false)
            {
                _chunksActivatedSinceLastSave.Add(chunk);
            }
        }
        /// <summary>
        /// Drops an entity straight down onto the first solid ground beneath it by testing one
        /// pixel row at a time; X never changes.
        /// </summary>
        public void SettleDynamicEntity(DynamicEntity dynamicEntity)
        {
            // getBottomPoints supplies offsets from the entity's floored top-left corner, and each
            // offset is tested as the entity is slid down pixel by pixel.
            IntPoint[] bottomPoints = dynamicEntity.getBottomPoints();
            int initialY = (int)Math.Floor(dynamicEntity.Y);
            int initialX = (int)Math.Floor(dynamicEntity.X);
            // The search stops at the world's pixel height, WORLD_GEN_HEIGHT tiles of 32 pixels
            // each.
            int maxTileBounds = WORLD_GEN_HEIGHT * 32;
            IntPoint? tilePointStoppedAt = null;
            for (int y = initialY; y < maxTileBounds; y++)
            {
                foreach (IntPoint bottomPoint in bottomPoints)
                {
                    int locX = (int)Math.Floor((initialX + bottomPoint.X) / 32f);
                    int locY = (int)Math.Floor((y + bottomPoint.Y) / 32f);

                    // test if we find a tile that is not walkable at this location
                    if (!IsTileWalkable(locX, locY))
                    {
                        // The first bottom point that hits a non-walkable tile ends the whole
                        // search, since this is the highest row with contact.
                        tilePointStoppedAt = new IntPoint(locX, locY);
                        break;
                    }
                }

                if (tilePointStoppedAt != null)
                {
                    break;
                }
            }

            // If nothing blocks the way, Y is left unchanged; otherwise the entity's bottom is
            // placed on the blocking tile's top edge, e.g. a blocking tile in row 10 and a Height
            // of 48 give Y = 320 − 48 = 272.
            if (tilePointStoppedAt != null)
            {
                dynamicEntity.Y = (IntPointUtils.Y(tilePointStoppedAt) * 32) - dynamicEntity.Height;
            }
        }
        /// <summary>
        /// True only if every tile of the prefab's rectangle lies inside the world and is air; X is
        /// not wrapped here, so a footprint crossing either horizontal edge is rejected.
        /// </summary>
        public bool CanStaticPrefabFit(StaticPrefab staticPrefab, int startTileX, int startTileY)
        {
            // For a 3×2 prefab at tile (10, 5), the loops test columns 10–12 and rows 5–6.
            for (int xOffset = startTileX; xOffset < startTileX + staticPrefab.TileWidth; xOffset++)
            {
                if (xOffset < 0 || xOffset >= WORLD_GEN_WIDTH)
                {
                    return false;
                }

                for (int yOffset = startTileY; yOffset < startTileY + staticPrefab.TileHeight; yOffset++)
                {
                    if (yOffset < 0 || yOffset >= WORLD_GEN_HEIGHT)
                    {
                        return false;
                    }

                    // _foregroundTiles is indexed [row, column].
                    if (_foregroundTiles[yOffset, xOffset].IsAir() == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// True only if every column of the prefab has a non-air tile in the row directly beneath
        /// its footprint; the footprint itself is not checked, which is left to CanStaticPrefabFit.
        /// </summary>
        public bool CanPlaceEntityOnGround(StaticPrefab staticPrefab, int startTileX, int startTileY)
        {
            for (int xOffset = startTileX; xOffset < startTileX + staticPrefab.TileWidth; xOffset++)
            {
                if (xOffset < 0 || xOffset >= WORLD_GEN_WIDTH)
                {
                    return false;
                }

                // The ground row is the first row below the prefab, e.g. a 3-wide, 2-tall prefab
                // at tile (10, 5) needs solid tiles at columns 10–12 of row 7.
                int yOffset = startTileY + staticPrefab.TileHeight;
                if (yOffset < 0 || yOffset >= WORLD_GEN_HEIGHT)
                {
                    return false;
                }

                // false if there is no tile at this location
                if (_foregroundTiles[yOffset, xOffset].IsAir())
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Tests whether an entity placed with its top-left at (locX, locY) overlaps any
        /// non-walkable tile; padding widens the box on the left, right and top only, so the bottom
        /// edge stays at locY + Height.
        /// </summary>
        public bool CanEntityFit(Entity entity, float locX, float locY, int aboveAndSidePaddingPx = 0)
        {
            int entityLeftX = (int)Math.Floor(locX - aboveAndSidePaddingPx);
            int entityRightX = (int)Math.Floor(locX + entity.Width + aboveAndSidePaddingPx);
            int entityTopY = (int)Math.Floor(locY - aboveAndSidePaddingPx);
            int entityBottomY = (int)Math.Floor(locY + entity.Height);

            // scan pixel by pixel instead of tile by tile. attempts to remove tunneling
            for (int x = entityLeftX; x < entityRightX; x += 32)
            {
                // Samples start at the padded top-left and step 32 pixels, stopping before the
                // right and bottom edges; e.g. a 64×64 entity at (0, 0) with no padding checks
                // pixels (0,0), (32,0), (0,32) and (32,32), covering tiles 0–1 on both axes.
                for (int y = entityTopY; y < entityBottomY; y += 32)
                {
                    // Flooring a float division keeps negative pixels in the tile to their left,
                    // e.g. pixel −5 maps to tile −1 rather than 0.
                    int tileX = (int)Math.Floor(x / 32f);
                    int tileY = (int)Math.Floor(y / 32f);

                    if (!IsTileWalkable(tileX, tileY))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same test as the Entity overload, but the size is taken from entityBounds; its X and Y
        /// are ignored, and the position comes from locX and locY.
        /// </summary>
        public bool CanEntityFit(Rectangle entityBounds, float locX, float locY, int aboveAndSidePaddingPx = 0)
        {
            int entityLeftX = (int)Math.Floor(locX - aboveAndSidePaddingPx);
            int entityRightX = (int)Math.Floor(locX + entityBounds.Width + aboveAndSidePaddingPx);
            int entityTopY = (int)Math.Floor(locY - aboveAndSidePaddingPx);
            int entityBottomY = (int)Math.Floor(locY + entityBounds.Height);

            // scan pixel by pixel instead of tile by tile. attempts to remove tunneling
            for (int x = entityLeftX; x < entityRightX; x += 32)
            {
                // Sampling matches the Entity overload: one point every 32 pixels along each axis
                // from the padded corner.
                for (int y = entityTopY; y < entityBottomY; y += 32)
                {
                    int tileX = (int)Math.Floor(x / 32f);
                    int tileY = (int)Math.Floor(y / 32f);

                    if (!IsTileWalkable(tileX, tileY))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Runs the precise check with the entity's own height.
        /// </summary>
        public bool CanEntityFitPrecise(Entity entity, Vector2 location)
        {
            return CanEntityFitPrecise(entity, location, entity.Height);
        }
        /// <summary>
        /// Tests the entity's box against solid tiles, counting its last pixel column and row, with
        /// sampling that always examines both far edges; overrideHeight replaces the entity's
        /// height, and ignoreCorners lets slope tiles be passed through.
        /// </summary>
        public bool CanEntityFitPrecise(Entity entity, Vector2 location, int overrideHeight, bool ignoreCorners = false)
        {
            int entityLeftX = (int)location.X;
            int entityTopY = (int)location.Y;
            int entityRightX = entityLeftX + entity.Width - 1;
            int entityBottomY = entityTopY + overrideHeight - 1;

            // Samples per axis are ceil(size / 32) + 1, with the last one moved onto the far edge;
            // e.g. Width 40 at x 100 checks x 100, 132 and 139, so tiles 3 and 4 are both covered.
            int pixelsChecked = (int)Math.Ceiling(entity.Width / 32f) + 1;
            int pixelsCheckedY = (int)Math.Ceiling(overrideHeight / 32f) + 1;
            for (int i = 0; i < pixelsChecked; i++)
            {
                int xToCheck = entityLeftX + (i * 32);
                if (i == pixelsChecked - 1)
                {
                    xToCheck = entityRightX;
                }

                for (int j = 0; j < pixelsCheckedY; j++)
                {
                    int yToCheck = entityTopY + (j * 32);
                    if (j == pixelsCheckedY - 1)
                    {
                        yToCheck = entityBottomY;
                    }

                    int tileX = (int)Math.Floor(xToCheck / 32f);
                    int tileY = (int)Math.Floor(yToCheck / 32f);

                    // Air never blocks; a slope blocks only when ignoreCorners is false, and any
                    // other tile blocks only if IsTileWalkable reports it as not walkable.
                    Tile tile = GetTileSafe(tileX, tileY);
                    if (!tile.IsAir())
                    {
                        if (!tile.IsSlope || !ignoreCorners)
                        {
                            // A solid sample directly under a slope is forgiven only from tile row
                            // 2 downwards, because the row above must be greater than 0; in rows 0
                            // and 1 it always blocks.
                            if (!IsTileWalkable(tileX, tileY))
                            {
                                // we want to make sure slopes don't keep us from moving down
                                if (tileY - 1 > 0)
                                {
                                    // if there's a slope directly above this tile, do not count it as a collide, otherwise the player can be blocked if they're like 80% in a tile (this happened)
                                    if (GetTileSafe(tileX, tileY - 1).IsSlope)
                                    {
                                        // The continue skips only this sample point, and the
                                        // remaining points still decide the result.
                                        continue;
                                    }
                                }

                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Lists the tiles touched by the entity's current box using the same edge-inclusive
        /// sampling as CanEntityFitPrecise, without wrapping X or checking bounds; the list can
        /// hold repeats, e.g. a 32-wide entity at x 0 samples x 0 and x 31, both in tile 0.
        /// </summary>
        public List<IntPoint> GetTileLocsEntityIsTouching(Entity entity)
        {
            List<IntPoint> output = new List<IntPoint>();

            int entityLeftX = (int)entity.X;
            int entityTopY = (int)entity.Y;
            int entityRightX = entityLeftX + entity.Width - 1;
            int entityBottomY = entityTopY + entity.Height - 1;

            int pixelsChecked = (int)Math.Ceiling(entity.Width / 32f) + 1;
            int pixelsCheckedY = (int)Math.Ceiling(entity.Height / 32f) + 1;
            for (int i = 0; i < pixelsChecked; i++)
            {
                int xToCheck = entityLeftX + (i * 32);
                if (i == pixelsChecked - 1)
                {
                    xToCheck = entityRightX;
                }

                for (int j = 0; j < pixelsCheckedY; j++)
                {
                    int yToCheck = entityTopY + (j * 32);
                    if (j == pixelsCheckedY - 1)
                    {
                        yToCheck = entityBottomY;
                    }

                    int tileX = (int)Math.Floor(xToCheck / 32f);
                    int tileY = (int)Math.Floor(yToCheck / 32f);

                    // Every sample is added whatever the tile holds, so callers get
                    // (ceil(Width/32)+1) × (ceil(Height/32)+1) points.
                    output.Add(new IntPoint(tileX, tileY));
                }
            }

            return output;
        }
        /// <summary>
        /// Removes a foreground tile and spawns its loot: configured random drops, or else a block
        /// of the configured drop type, plus any overlay drop and a rare autumn event item; snow
        /// lying directly below breaks along with it.
        /// </summary>
        public void BreakAndDropTileAt(int tileX, int tileY)
        {
            TileHandler.PlayExplodeTileParticle(this, tileX, tileY);

            Tile tile = GetTileUnsafe(tileX, tileY);
            int tempTileX = MathUtils.LoopInt(WORLD_GEN_WIDTH, tileX);

            // An occupied tile is left intact, and nothing drops.
            if (IsTileOccupied(tileX, tileY))
            {
                return;
            }

            // The config is read from the tile's ID before SetTile swaps in SpaceGame.DummyTile,
            // so it describes the tile being broken.
            TileData tileData = Config.GetTileConfigData(GetTileID(tempTileX, tileY));

            SetTile(tempTileX, tileY, SpaceGame.DummyTile, true);

            // before leaving - drop anything touching this block that breaks when it breaks
            if (tileY + 1 < GetNumRows())
            {
                // Snow directly below breaks recursively, so a whole column of snow under the tile
                // goes with it, one call per tile, and each call repeats all of these steps; the
                // row check stops at the bottom of the map.
                Tile tileBelow = GetTileUnsafe(tempTileX, tileY + 1);
                if (!tileBelow.IsAir() && tileBelow.TileID == 601) // snow
                {
                    BreakAndDropTileAt(tileX, tileY + 1);
                }
            }

            // tile drops
            bool droppedTile = false;
            if (tileData != null)
            {
                if (tileData.Drops.Count > 0)
                {
                    // clients should not drop anything
                    if (NetworkUtils.IsConnectedToRemoteServer == false)
                    {
                        // Each configured drop rolls on its own: NextDouble is below 1, so a
                        // chance of 1.0 always passes, and Next(min, max + 1) makes the maximum
                        // inclusive, e.g. min 1 and max 3 yields 1, 2 or 3 items.
                        foreach (TileDrop tileDrop in tileData.Drops)
                        {
                            if (MathUtils.random.NextDouble() <= tileDrop._dropChance)
                            {
                                int dropAmount = MathUtils.random.Next(tileDrop._dropAmountMin, tileDrop._dropAmountMax + 1);
                                for (int i = 0; i < dropAmount; i++)
                                {
                                    InventoryItem inventoryItem = InventoryItemHandler.GetNewItemByItemType(tileDrop._itemType);

                                    if (inventoryItem != null)
                                    {
                                        int tileLeftX = tempTileX * 32;
                                        int tileTopY = tileY * 32;
                                        // Items land at a random spot wholly inside the tile, e.g.
                                        // a 16-pixel-wide item in column 5 gets an X from 160 to
                                        // 175.
                                        int itemStartXPx = MathUtils.random.Next(tileLeftX, (tileLeftX + 32) - inventoryItem.Width);
                                        int itemStartYPx = MathUtils.random.Next(tileTopY, (tileTopY + 32) - inventoryItem.Height);

                                        inventoryItem.X = itemStartXPx;
                                        inventoryItem.Y = itemStartYPx;

                                        ServerOnlyAddItem(inventoryItem);
                                    }
                                }

                                // droppedTile becomes true only when at least one roll succeeds,
                                // which can happen only when not connected to a remote server, and
                                // it suppresses the fallback block drop below.
                                droppedTile = true;
                            }
                        }
                    }
                }
            }

            // With no successful roll, including when the tile has no drop list, a BlockItem for
            // the tile named by DropId is spawned at the tile's centre.
            if (!droppedTile)
            {
                if (tileData != null)
                {
                    if (tileData.DropId > 0)
                    {
                        TileData droppedTileData = Config.GetTileConfigData(tileData.DropId);
                        if (droppedTileData != null)
                        {
                            InventoryItem inventoryItem = new BlockItem(droppedTileData);

                            if (inventoryItem != null)
                            {
                                // The jitter is up to half of how much wider the item is than a
                                // tile, in a random direction; e.g. a 48-pixel item moves less
                                // than 8 pixels either way, and integer division makes a 33-pixel
                                // item's offset 0.
                                float offsetPoint = (float)MathUtils.random.NextDouble() * ((inventoryItem.Width - 32) / 2);
                                if (MathUtils.random.NextDouble() > 0.5)
                                {
                                    offsetPoint = -offsetPoint;
                                }

                                inventoryItem.X = (tempTileX * 32) + 16 - (inventoryItem.Width / 2) + offsetPoint;
                                inventoryItem.Y = (tileY * 32) + 16 - (inventoryItem.Height / 2);

                                ServerOnlyAddItem(inventoryItem);
                            }
                        }
                    }
                }
            }

            // An overlay on the tile yields its own drop regardless of the rolls above, placed
            // with the same centred jitter.
            if (!tile.IsAir() && tile.OverlayType != OverlayType.NULL)
            {
                int overlayDropID = tile.OverlayType.GetDropID();

                if (overlayDropID > 0)
                {
                    InventoryItem inventoryItem = InventoryItemHandler.GetNewItemByItemTypeID(overlayDropID);

                    if (inventoryItem != null)
                    {
                        float offsetPoint = (float)MathUtils.random.NextDouble() * ((inventoryItem.Width - 32) / 2);
                        if (MathUtils.random.NextDouble() > 0.5)
                        {
                            offsetPoint = -offsetPoint;
                        }

                        inventoryItem.X = (tempTileX * 32) + 16 - (inventoryItem.Width / 2) + offsetPoint;
                        inventoryItem.Y = (tileY * 32) + 16 - (inventoryItem.Height / 2);

                        ServerOnlyAddItem(inventoryItem);
                    }
                }
            }

            // autumn event, chance of leaf collect item to spawn
            if (AutumnEventTimeRemainingMS > 0)
            {
                // only do this when singleplayer or server
                if (!NetworkUtils.IsConnectedToRemoteServer)
                {
                    double chance = 0.02; // a rare (this is per tile broken, not per frame/total)
                    if (MathUtils.random.NextDouble() < chance)
                    {
                        // Next(3) returns 0, 1 or 2, so each of the three items has equal odds.
                        int itemNum = MathUtils.random.Next(3);
                        InventoryItemType inventoryItemType = InventoryItemType.NULL;
                        switch (itemNum)
                        {
                            case 0:
                                inventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.small_mote_of_thanks");
                                break;
                            case 1:
                                inventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.medium_mote_of_thanks");
                                break;
                            case 2:
                                inventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.large_mote_of_thanks");
                                break;
                        }

                        InventoryItem inventoryItem = InventoryItemHandler.GetNewItemByItemType(inventoryItemType);

                        if (inventoryItem != null)
                        {
                            int tileLeftX = tempTileX * 32;
                            int tileTopY = tileY * 32;
                            int itemStartXPx = MathUtils.random.Next(tileLeftX, (tileLeftX + 32) - inventoryItem.Width);
                            int itemStartYPx = MathUtils.random.Next(tileTopY, (tileTopY + 32) - inventoryItem.Height);

                            inventoryItem.X = itemStartXPx;
                            inventoryItem.Y = itemStartYPx;

                            ServerOnlyAddItem(inventoryItem);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes a modifiable background tile and spawns its drops like the foreground version,
        /// then clears ground scatter and static entities at that spot within the tile's own chunk.
        /// </summary>
        public void BreakAndDropBackgroundTileAt(int tileX, int tileY)
        {
            Tile tile = GetModifiableBackgroundTileUnsafe(tileX, tileY);
            int tempTileX = MathUtils.LoopInt(WORLD_GEN_WIDTH, tileX);
            // An air tile is a no-op, so breaking the same spot twice drops nothing the second
            // time.
            if (tile.IsAir())
            {
                return;
            }

            SetModifiableBackgroundTile(tempTileX, tileY, SpaceGame.DummyTile, true);

            TileData tileData = Config.GetTileConfigData(tile.TileID);
            if (tileData != null)
            {
                bool droppedTile = false;
                if (tileData.Drops.Count > 0)
                {
                    // clients should not drop anything
                    if (NetworkUtils.IsConnectedToRemoteServer == false)
                    {
                        foreach (TileDrop tileDrop in tileData.Drops)
                        {
                            if (MathUtils.random.NextDouble() <= tileDrop._dropChance)
                            {
                                // Same rolling rules as the foreground drops: each entry rolls
                                // independently, and the maximum amount is inclusive.
                                int dropAmount = MathUtils.random.Next(tileDrop._dropAmountMin, tileDrop._dropAmountMax + 1);
                                for (int i = 0; i < dropAmount; i++)
                                {
                                    InventoryItem inventoryItem = InventoryItemHandler.GetNewItemByItemType(tileDrop._itemType);
                                    int tileLeftX = tempTileX * 32;
                                    int tileTopY = tileY * 32;
                                    int itemStartXPx = MathUtils.random.Next(tileLeftX, (tileLeftX + 32) - inventoryItem.Width);
                                    int itemStartYPx = MathUtils.random.Next(tileTopY, (tileTopY + 32) - inventoryItem.Height);

                                    inventoryItem.X = itemStartXPx;
                                    inventoryItem.Y = itemStartYPx;

                                    ServerOnlyAddItem(inventoryItem);
                                }
                                droppedTile = true;
                            }
                        }
                    }
                }

                // With no successful roll, a block of the tile named by DropId is spawned at the
                // tile's centre with random sideways jitter.
                if (droppedTile == false)
                {
                    TileData droppedTileData = Config.GetTileConfigData(tileData.DropId);
                    if (droppedTileData != null)
                    {
                        InventoryItem inventoryItem = new BlockItem(droppedTileData);
                        float offsetPoint = (float)MathUtils.random.NextDouble() * ((inventoryItem.Width - 32) / 2);
                        if (MathUtils.random.NextDouble() > 0.5)
                        {
                            offsetPoint = -offsetPoint;
                        }

                        inventoryItem.X = (tempTileX * 32) + 16 - (inventoryItem.Width / 2) + offsetPoint;
                        inventoryItem.Y = (tileY * 32) + 16 - (inventoryItem.Height / 2);

                        ServerOnlyAddItem(inventoryItem);
                    }
                }
            }

            float midTileX = (tempTileX * 32) + HALFTILE_OFFSET;
            float midTileY = (tileY * 32) + HALFTILE_OFFSET;
            // midTileTop sits 32 pixels above the tile's centre and is the point tested against
            // static entities below.
            float midTileTop = midTileY - 32f;

            // below is how we remove citrusmander plants (a background tile that's actually an entity)
            // NOTE: when this was planned the plants would be destroyed when the background tile was destroyed. Now background tiles can be burned but respawn
            Chunk chunk = GetChunkAtTile(tempTileX, tileY);
            if (chunk != null)
            {
                // Ground scatter whose bottom-centre lies within 32 pixels of the tile centre is
                // removed, walking the list from the end.
                for (int i = chunk.GroundScatter.Count - 1; i >= 0; i--)
                {
                    BackgroundObject groundScatter = chunk.GroundScatter[i];
                    if (GeomUtils.isWithin(groundScatter.CurGlobalCenter.X, groundScatter.Y + groundScatter.Height, midTileX, midTileY, 32f))
                    {
                        chunk.RemoveGroundScatter(groundScatter);
                    }
                }

                // A static entity is removed when the point above the tile centre falls strictly
                // inside its bounds; the removal holds chunk.LockObject, the same lock
                // UpdateDecals uses.
                for (int i = chunk.StaticEntities.Count - 1; i >= 0; i--)
                {
                    Entity staticEntity = chunk.StaticEntities[i];
                    if (midTileX > staticEntity.X && midTileX < staticEntity.X + staticEntity.Width && midTileTop > staticEntity.Y && midTileTop < staticEntity.Y + staticEntity.Height)
                    {
                        lock (chunk.LockObject)
                        {
                            chunk.StaticEntities.Remove(staticEntity);
                        }
                    }
                }
            }
        }
        public void AddDialogBox(DialogueBox dialogueBox)
        {
            _dialogBoxes.Add(dialogueBox);
        }
        public void AddAnimatedDecal(AnimatedDecal animatedDecal)
        {
            _animatedDecals.Add(animatedDecal);
        }
        public void UpdateParallax(GameTime gameTime, PlayerEntity playerEntity)
        {
            _parallaxMap.Update(gameTime, playerEntity);
        }
        /// <summary>
        /// Returns the burn progress stored for a foreground tile, or 0 when no fire entry exists;
        /// the key is the raw coordinates as text, so callers must use the same X form that
        /// BurnTile was given.
        /// </summary>
        public float GetBurningTilePercent(int tileX, int tileY)
        {
            string tileIdentifier = tileX.ToString() + "," + tileY.ToString();
            if (_burningTiles.ContainsKey(tileIdentifier))
            {
                return _burningTiles[tileIdentifier]._damagedPercent;
            }

            return 0f;
        }
        /// <summary>
        /// Feeds fire to a foreground tile: the first call creates an entry with the tile's
        /// density, and every call, the first included, then applies Burn with the given speed and
        /// power.
        /// </summary>
        public void BurnTile(Tile tile, int tileX, int tileY, float speedMultiplier, float power)
        {
            string tileIdentifier = tileX.ToString() + "," + tileY.ToString();
            BurningTile burningTile;
            if (_burningTiles.ContainsKey(tileIdentifier))
            {
                burningTile = _burningTiles[tileIdentifier];
            }
            else
            {
                burningTile = new BurningTile(tileX, tileY, tile.GetDensity());
                _burningTiles.Add(tileIdentifier, burningTile);
            }

            burningTile.Burn(speedMultiplier, power, tile.GetDensity());
        }
        /// <summary>
        /// Background counterpart of BurnTile with its own dictionary, so the same coordinates can
        /// burn on both layers at once.
        /// </summary>
        public void BurnBackgroundTile(Tile tile, int tileX, int tileY, float speedMultiplier, float power)
        {
            string tileIdentifier = tileX.ToString() + "," + tileY.ToString();
            BurningTile burningTile;
            if (_burningBackgroundTiles.ContainsKey(tileIdentifier))
            {
                burningTile = _burningBackgroundTiles[tileIdentifier];
            }
            else
            {
                burningTile = new BurningTile(tileX, tileY, tile.GetDensity());
                _burningBackgroundTiles.Add(tileIdentifier, burningTile);
            }

            burningTile.Burn(speedMultiplier, power, tile.GetDensity());
        }
        /// <summary>
        /// Advances decals in active chunks and removes those that die, walking each chunk's list
        /// from the end.
        /// </summary>
        public void UpdateDecals(GameTime gameTime)
        {
            foreach (Chunk chunk in ActiveChunks)
            {
                int decalTilesCount = chunk.DecalTiles.Count;

                for (int i = decalTilesCount - 1; i >= 0; i--)
                {
                    DecalTile decalTile = chunk.DecalTiles[i];
                    decalTile.Update(gameTime);

                    // Only the removal happens under chunk.LockObject; Update runs outside the
                    // lock.
                    lock (chunk.LockObject)
                    {
                        if (decalTile.IsDead)
                        {
                            chunk.DecalTiles.RemoveAt(i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws decals from the chunk at the camera position and its neighbours, skipping missing
        /// chunks and any decal outside the camera's view rectangle.
        /// </summary>
        public void DrawDecals(SpriteBatch spriteBatch)
        {
            Vector2 g_topLeftCoords = SpaceGame.GetCamera().Pos;

            List<Chunk> surroundingChunks = GetChunkAndSurroundingChunks(g_topLeftCoords);
            Rectangle cameraRect = SpaceGame.GetCamera().GetCameraViewRect();
            
            foreach (Chunk chunk in surroundingChunks)
            {
                if (chunk != null)
                {
                    foreach (DecalTile decalTile in chunk.DecalTiles)
                    {
                        if(decalTile.IsWithinBounds(cameraRect))
                        {
                            decalTile.Draw(spriteBatch, Vector2.Zero);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws only the foreground tiles flagged DrawBehindEntities in a window around the
        /// camera, wrapping X around the world and skipping rows outside it.
        /// </summary>
        public void DrawBehindPlayerForegroundTiles(SpriteBatch spriteBatch, Vector2 rtPos, int screenWidth, int screenHeight)
        {
            int cameraTileX = (int)Math.Floor(rtPos.X / 32); // NOTE ~ the tile the camera is over
            int cameraTileY = (int)Math.Floor(rtPos.Y / 32);

            // take the camera's tile X/Tile Y and + or - the max half screen radius of tiles it observes to get the tile boundaries to scan/render
            int fourTilesHalfScreenWidth = (int)Math.Floor((screenWidth / 2 / 32f));
            int foutTilesHalfScreenHeight = (int)Math.Floor((screenHeight / 2 / 32f));

            // get the outer bounds of tiles the camera observes to know when we're off screen
            int tilesScreenWidth = (int)screenWidth / 32;
            int tilesScreenHeight = (int)screenHeight / 32;
            int lastHalfTileScreenPixelWidth = screenWidth % 32;
            int lastHalfTileScreenPixelHeight = screenHeight % 32;

            // Worked example: a width of 1280 gives 20 half-width tiles, and 40 tiles across is
            // even, so it becomes 19; with the camera over tile 100, the loop draws columns 79 to
            // 121.
            if (tilesScreenWidth % 2 == 0)
            {
                fourTilesHalfScreenWidth -= 1; // with an even tile count this needs to be taken off or fourTilesHalfScreenWidth gets too big
            }

            // A 720-pixel height gives 11 half-height tiles, and 22 rows is even, so it becomes
            // 10; rows are then drawn from 12 above to 12 below the camera row.
            if (tilesScreenHeight % 2 == 0)
            {
                foutTilesHalfScreenHeight -= 1; // with an even tile count this needs to be taken off or foutTilesHalfScreenHeight gets too big
            }

            int topLeftTileToDrawX = cameraTileX - fourTilesHalfScreenWidth - 2; // -2 not + because rendering TL -> BR
            int topLeftTileToDrawY = cameraTileY - foutTilesHalfScreenHeight - 2; // -2 not + because rendering TL -> BR

            int bottomRightTileToDrawX = cameraTileX + fourTilesHalfScreenWidth + 3; // +3 not - because rendering TL -> BR
            int bottomRightTileToDrawY = cameraTileY + foutTilesHalfScreenHeight + 3; // +3 not - because rendering TL -> BR

            int renderXCounter = -1;
            int renderYCounter = -1;
            for (int y = topLeftTileToDrawY; y < bottomRightTileToDrawY; y++)
            {
                for (int x = topLeftTileToDrawX; x < bottomRightTileToDrawX; x++)
                {
                    // Columns wrap through LoopInt for the tile lookup, but xV keeps the unwrapped
                    // x, so tiles past a world edge are drawn beside it using data from the far
                    // side.
                    int tempX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);

                    if (y < 0 || y >= WORLD_GEN_HEIGHT)
                    {
                        renderXCounter++;
                        continue;
                    }

                    Tile tile = _foregroundTiles[y, tempX];
                    TileData tileData = tile.TileData;

                    if (tile.IsAir() || tileData.DrawBehindEntities == false)
                    {
                        renderXCounter++;
                        continue;
                    }

                    float xV = x * 32;
                    float yV = y * 32;

                    Tile overrideTile = _foregroundTiles[y, tempX];
                    // overrideTile is read from the same array cell as tile, and the array is
                    // passed by ref to DrawTile.
                    DrawTile(ref spriteBatch, tempX, y, xV, yV, overrideTile, tileData, Color.White, 0, ref _foregroundTiles);

                    renderXCounter++;
                }

                renderXCounter = -1;
                renderYCounter++;
            }
        }
        /// <summary>
        /// Draws the permanent background layer in the same camera window, straight from the
        /// compiled tile sheet and tinted grey; here X is not wrapped, and columns outside the
        /// world are skipped.
        /// </summary>
        public void DrawPermanentBackground(SpriteBatch spriteBatch, Vector2 rtPos, int screenWidth, int screenHeight)
        {
            int cameraTileX = (int)Math.Floor(rtPos.X / 32); // NOTE ~ the tile the camera is over
            int cameraTileY = (int)Math.Floor(rtPos.Y / 32);

            // take the camera's tile X/Tile Y and + or - the max half screen radius of tiles it observes to get the tile boundaries to scan/render
            int fourTilesHalfScreenWidth = (int)Math.Floor((screenWidth / 2 / 32f));
            int foutTilesHalfScreenHeight = (int)Math.Floor((screenHeight / 2 / 32f));

            // get the outer bounds of tiles the camera observes to know when we're off screen
            int tilesScreenWidth = (int)screenWidth / 32;
            int tilesScreenHeight = (int)screenHeight / 32;
            int lastHalfTileScreenPixelWidth = screenWidth % 32;
            int lastHalfTileScreenPixelHeight = screenHeight % 32;

            if (tilesScreenWidth % 2 == 0)
            {
                fourTilesHalfScreenWidth -= 1; // with an even tile count this needs to be taken off or fourTilesHalfScreenWidth gets too big
            }

            if (tilesScreenHeight % 2 == 0)
            {
                foutTilesHalfScreenHeight -= 1; // with an even tile count this needs to be taken off or foutTilesHalfScreenHeight gets too big
            }

            int topLeftTileToDrawX = cameraTileX - fourTilesHalfScreenWidth - 2; // -2 not + because rendering TL -> BR
            int topLeftTileToDrawY = cameraTileY - foutTilesHalfScreenHeight - 2; // -2 not + because rendering TL -> BR

            int bottomRightTileToDrawX = cameraTileX + fourTilesHalfScreenWidth + 3; // +3 not - because rendering TL -> BR
            int bottomRightTileToDrawY = cameraTileY + foutTilesHalfScreenHeight + 3; // +3 not - because rendering TL -> BR

            int renderXCounter = -1;
            int renderYCounter = -1;
            // Color(120, 120, 120) scales each sprite to about 47% brightness.
            Color drawColor = new Color(120, 120, 120);
            for (int y = topLeftTileToDrawY; y < bottomRightTileToDrawY; y++)
            {
                for (int x = topLeftTileToDrawX; x < bottomRightTileToDrawX; x++)
                {
                    if (x < 0 || x >= WORLD_GEN_WIDTH || y < 0 || y >= WORLD_GEN_HEIGHT)
                    {
                        renderXCounter++;
                        continue;
                    }

                    Tile tile = GetPermanentBackgroundTile(x, y);

                    if (!tile.IsAir())
                    {
                        float xV = x * 32;
                        float yV = y * 32;

                        spriteBatch.Draw(_compiledTileSheet, new Vector2(xV, yV), tile.SpriteBounds, drawColor);
                    }

                    renderXCounter++;
                }

                renderXCounter = -1;
                renderYCounter++;
            }
        }
        /// <summary>
        /// Draws the modifiable background in the same window, tinted grey 140, a little lighter
        /// than the 120 used for the permanent layer; tiles with TileID 0 or below are skipped as
        /// well as air.
        /// </summary>
        public void DrawModifiableBackground(SpriteBatch spriteBatch, Vector2 rtPos, int screenWidth, int screenHeight)
        {
            int cameraTileX = (int)Math.Floor(rtPos.X / 32); // NOTE ~ the tile the camera is over
            int cameraTileY = (int)Math.Floor(rtPos.Y / 32);

            // take the camera's tile X/Tile Y and + or - the max half screen radius of tiles it observes to get the tile boundaries to scan/render
            int fourTilesHalfScreenWidth = (int)Math.Floor((screenWidth / 2 / 32f));
            int foutTilesHalfScreenHeight = (int)Math.Floor((screenHeight / 2 / 32f));

            // get the outer bounds of tiles the camera observes to know when we're off screen
            int tilesScreenWidth = (int)screenWidth / 32;
            int tilesScreenHeight = (int)screenHeight / 32;
            int lastHalfTileScreenPixelWidth = screenWidth % 32;
            int lastHalfTileScreenPixelHeight = screenHeight % 32;

            if (tilesScreenWidth % 2 == 0)
            {
                fourTilesHalfScreenWidth -= 1; // with an even tile count this needs to be taken off or fourTilesHalfScreenWidth gets too big
            }

            if (tilesScreenHeight % 2 == 0)
            {
                foutTilesHalfScreenHeight -= 1; // with an even tile count this needs to be taken off or foutTilesHalfScreenHeight gets too big
            }

            int topLeftTileToDrawX = cameraTileX - fourTilesHalfScreenWidth - 2; // -2 not + because rendering TL -> BR
            int topLeftTileToDrawY = cameraTileY - foutTilesHalfScreenHeight - 2; // -2 not + because rendering TL -> BR

            int bottomRightTileToDrawX = cameraTileX + fourTilesHalfScreenWidth + 3; // +3 not - because rendering TL -> BR
            int bottomRightTileToDrawY = cameraTileY + foutTilesHalfScreenHeight + 3; // +3 not - because rendering TL -> BR

            int renderXCounter = -1;
            int renderYCounter = -1;
            Color drawColor = new Color(140, 140, 140);
            for (int y = topLeftTileToDrawY; y < bottomRightTileToDrawY; y++)
            {
                for (int x = topLeftTileToDrawX; x < bottomRightTileToDrawX; x++)
                {
                    if (x < 0 || x >= WORLD_GEN_WIDTH || y < 0 || y >= WORLD_GEN_HEIGHT)
                    {
                        renderXCounter++;
                        continue;
                    }

                    // The array is read directly because the bounds were already checked above.
                    Tile tile = _modifiableBackgroundTiles[y, x];

                    if (!tile.IsAir() && tile.TileID > 0)
                    {
                        float xV = x * 32;
                        float yV = y * 32;

                        spriteBatch.Draw(_compiledTileSheet, new Vector2(xV, yV), tile.SpriteBounds, drawColor);
                    }

                    renderXCounter++;
                }

                renderXCounter = -1;
                renderYCounter++;
            }
        }
        /// <summary>
        /// Updates the above-lighting and below-lighting manual particle lists, each walked from
        /// the end so dead particles can be removed in place.
        /// </summary>
        public void UpdateManualParticles(GameTime gameTime)
        {
            for (int i = _aboveLightingManualParticles.Count - 1; i >= 0; i--)
            {
                ManualParticle manualParticle = _aboveLightingManualParticles[i];
                manualParticle.Update(gameTime, this);

                if (manualParticle.IsDead)
                {
                    _aboveLightingManualParticles.Remove(manualParticle);
                }
            }

            for (int i = _belowLightingManualParticles.Count - 1; i >= 0; i--)
            {
                ManualParticle manualParticle = _belowLightingManualParticles[i];
                manualParticle.Update(gameTime, this);

                if (manualParticle.IsDead)
                {
                    _belowLightingManualParticles.Remove(manualParticle);
                }
            }
        }
    }
}
