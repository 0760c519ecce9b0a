/*
 * Moves dynamic entities through a tile map of 32-pixel cells. Callers first change the entity's
 * velocity with gravity and friction, then HandleTileAndSlopeCollisions resolves the pending
 * movement Mod against solid tiles, one-way platforms and slopes before it commits the new
 * position. The resolution runs a horizontal sweep, then a vertical sweep, then a slope snap under
 * the bottom center, and each stage may overwrite the proposed nextX or nextY. IsValidSlope
 * decides which tiles count as slopes, and rows holding such tiles are skipped by the box sweeps
 * and by CanEntityFit. NewCollided zeroes velocity, updates the ground and pressed-side state, and
 * raises the entity's collision callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife
{
    internal class Physics
    {
        public static string WEIGHT_UNIT_STRING = "Lbs.";

        /// <summary>
        /// Added to VelY on every ApplyGravity call, scaled by gravityMod. With the default
        /// modifier, ten calls raise VelY by 4.5.
        /// </summary>
        public static float NORMAL_GRAVITY = 0.45f;

        private static BoxSide _collidedSide = BoxSide.NONE;

        /// <summary>
        /// Gravity applies on every call. Ground friction runs only on the ground, and only when
        /// the entity doesn't ignore friction or still has DisruptTime left, so a disrupted entity
        /// slows down even if it normally skips friction.
        /// </summary>
        public static void applyForces(DynamicEntity entity)
        {
            ApplyGravity(entity);

            if (!entity._ignoreFriction || entity.DisruptTime > 0)
                if (entity.IsOnGround()) ApplyFriction(entity); //**Air friction is set to zero 
        }

        public static void ApplyGravity(DynamicEntity entity, float gravityMod = 1f)
        {
            entity.VelY += NORMAL_GRAVITY*gravityMod;
        }

        /// <summary>
        /// Damps horizontal speed by the factor 1 - 0.2 * scale on each call and snaps it to zero
        /// below 0.05 so it doesn't shrink forever. The factor stays between 0 and 1 only for
        /// scales from 0 to 5. Example: scale 1 gives 0.8, so VelX 1.0 becomes 0.8, then 0.64.
        /// </summary>
        public static void ApplyFriction(DynamicEntity entity)
        {
            if (entity.VelX.Equals(0f))
                return;

            if (entity is PlayerEntity && !entity.IsOnGround())
                return;

            var frictionScale = entity._frictionScale;

            // A player holding no direction gets the fixed scale 0.4 (factor 0.92) in place of its
            // own scale. While the grapple reports a recent grapple with the player still
            // airborne, speed is left untouched. A failed cast or a missing grapple makes the
            // chain null, and ?? true treats that as not grappled.
            if (entity is PlayerEntity && !entity.MovingLeft && !entity.MovingRight)
            {
                var pe = entity as PlayerEntity;

                if (!pe?._grappleLaser?.GrappledRecentlyAndStillInAir ?? true)
                    frictionScale = 0.4f;
                else
                    return;
            }

            var friction = 1.0 - 0.2f*frictionScale;

            entity.VelX *= (float) friction;

            if (Math.Abs(entity.VelX) < 0.05)
                entity.VelX = 0.0f;
        }

        /// <summary>
        /// Applies the same per-call damping to both axes with no ground, player or grapple checks,
        /// and zeroes each axis on its own once it falls below 0.05.
        /// </summary>
        public static void Apply2DFriction(DynamicEntity entity)
        {
            if (entity.VelX.Equals(0f) && entity.VelY.Equals(0f))
                return;

            var friction = 1.0f - 0.2f*entity._frictionScale;

            entity.VelX *= friction;
            entity.VelY *= friction;

            if (Math.Abs(entity.VelX) < 0.05)
                entity.VelX = 0.0f;

            if (Math.Abs(entity.VelY) < 0.05)
                entity.VelY = 0.0f;
        }

        /// <summary>
        /// Resolves one step of movement: it proposes Pos + Mod, clamps that against blocking
        /// tiles, and commits it only if the final box fits. Otherwise it zeroes both velocities
        /// and leaves the position as it was. Only the first NewCollided call in a run sends
        /// collision events, because every pass shares firstCallOfType.
        /// </summary>
        public static void HandleTileAndSlopeCollisions(DynamicEntity entity)
        {

            entity.CurrentlyInteractingWithInterpretedIncline = false;

            var map = entity._map;

            var nextX = entity.Pos.X + entity.Mod.X;
            var nextY = entity.Pos.Y + entity.Mod.Y;

            var firstCallOfType = true;

            // Entities without collisions take the full move and keep their previous ground and
            // pressed-side state.
            if (!entity.HasCollisions)
            {
                entity.X = nextX;
                entity.Y = nextY;
                return;
            }
            var numCols = map.GetNumCols();
            var numRows = map.GetNumRows();

            var originalModPos = entity.Mod;
            // Cleared here and set again only by NewCollided, so these flags describe this step
            // alone.
            entity.SetOnGround(false);
            entity._pressedSide = BoxSide.NONE;

            // entityPosCompare is the current box and entityPointCompareToCheck the destination.
            // Each is rounded up on an axis moved along in the positive direction. Example: Pos.X
            // 95.0 with Mod.X 0.5 is checked from 96, which starts at column 3 instead of 2.
            var entityPosCompare = entity.Pos;
            if (entity.Mod.Y > 0f)
            {
                entityPosCompare.Y = (float)Math.Ceiling(entity.Pos.Y);
            }
            Vector2 entityPointCompareToCheck;
            if (entity.Mod.X > 0.0f)
            {
                entityPointCompareToCheck = new Vector2((float)Math.Ceiling(entity.Pos.X + entity.Mod.X), (float)Math.Ceiling(entity.Pos.Y + entity.Mod.Y));
            }
            else
            {
                entityPointCompareToCheck = new Vector2(entity.Pos.X + entity.Mod.X, entity.Pos.Y + entity.Mod.Y);
            }
            if (entity.Mod.Y > 0.0f)
            {
                entityPointCompareToCheck.Y = (float)Math.Ceiling(entity.Pos.Y + entity.Mod.Y);
            }
            nextX = entity.Pos.X + entity.Mod.X;
            nextY = entity.Pos.Y + entity.Mod.Y;
            // Horizontal sweep: columns come from the destination X and rows from the current Y,
            // so only the sideways part of the move is tested.
            int startCol = (int)Math.Floor(entityPointCompareToCheck.X / 32.0f);
            int startRow = (int)(entityPosCompare.Y / 32.0f);
            int endCol = (int)Math.Floor((entityPointCompareToCheck.X + entity.Width - 1) / 32.0f);
            int endRow = (int)((entityPosCompare.Y + entity.Height - 1) / 32.0f);
            // Any row in this span that holds a slope is skipped entirely in the next loop, so the
            // entity can move sideways into sloped rows while the slope stage sets its height.
            List<int> rowsToIgnore = new List<int>();
            for (int col = startCol; col <= endCol; col++)
            {
                int loopCol = MathUtils.LoopInt(numCols, col);
                for (int row = startRow; row <= endRow; row++)
                {
                    if (row >= 0 && row < numRows)
                    {
                        Tile tileAtPosition = map.GetTileVeryUnsafe(loopCol, row);
                        if (IsValidSlope(@map, loopCol, row, entity))
                            rowsToIgnore.Add(row);
                    }
                }
            }
            for (int col = startCol; col <= endCol; col++)
            {
                int loopCol = MathUtils.LoopInt(numCols, col);
                for (int row = startRow; row <= endRow; row++)
                {
                    if (row >= 0 && row < numRows)
                    {
                        if (!rowsToIgnore.Contains(row) && !IsValidSlope(@map, loopCol, row, entity))
                        {
                            if (!map.IsTileWalkableUnsafe(loopCol, row))
                            {
                                // Moving right puts the right edge on the tile's left edge: column
                                // 5 with width 20 gives nextX 160 - 20 = 140. The event point is
                                // that edge at the row's vertical middle.
                                if (entity.Mod.X > 0.0f)
                                {
                                    nextX = loopCol * 32 - entity.Width;
                                    Vector2 point = new Vector2(nextX + entity.Width, (float)(row * 32 + 16));
                                    NewCollided(entity, new IntPoint(loopCol, row), BoxSide.RIGHT, originalModPos, point, firstCallOfType);
                                    firstCallOfType = false;
                                }
                                else if (entity.Mod.X < 0.0f)
                                {
                                    // Moving left puts the left edge on the tile's right edge:
                                    // column 5 gives nextX 192.
                                    nextX = col * 32 + 32;
                                    Vector2 point = new Vector2(nextX, (float)(row * 32 + 16));
                                    NewCollided(entity, new IntPoint(loopCol, row), BoxSide.LEFT, originalModPos, point, firstCallOfType);
                                    firstCallOfType = false;
                                }
                            }
                        }
                    }
                }
            }
            // Vertical sweep: columns come from the current X rather than the nextX chosen above,
            // and rows come from the destination Y.
            startCol = (int)(entityPosCompare.X / 32.0f);
            startRow = (int)(entityPointCompareToCheck.Y / 32.0f);
            endCol = (int)((entityPosCompare.X + entity.Width - 1) / 32.0f);
            endRow = (int)((entityPointCompareToCheck.Y + entity.Height - 1) / 32.0f);
            rowsToIgnore = new List<int>();
            for (int col = startCol; col <= endCol; col++)
            {
                int loopCol = MathUtils.LoopInt(numCols, col);
                for (int row = startRow; row <= endRow; row++)
                {
                    if (row >= 0 && row < numRows)
                    {
                        Tile tileAtPosition = map.GetTileVeryUnsafe(loopCol, row);
                        if (IsValidSlope(@map, loopCol, row, entity))
                            rowsToIgnore.Add(row);
                    }
                }
            }
            for (int col = startCol; col <= endCol; col++)
            {
                int loopCol = MathUtils.LoopInt(numCols, col);
                for (int row = startRow; row <= endRow; row++)
                {
                    if (row >= 0 && row < numRows)
                    {
                        if (!rowsToIgnore.Contains(row) && !IsValidSlope(@map, loopCol, row, entity))
                        {
                            Tile tileAt = map.GetTileVeryUnsafe(loopCol, row);
                            bool isBlocking = false;
                            if (!map.IsTileWalkableUnsafe(loopCol, row))
                                isBlocking = true;
                            else if ((tileAt.UpThrough))
                            {
                                bool platformUsable = true;
                                // A ladder tile acts as a platform only when the tile above it is
                                // air, so only the top rung catches the entity. Row 0 has nothing
                                // above it and stays usable.
                                if ((tileAt.IsLadder) && row - 1 >= 0 && !map.GetTileUnsafe(loopCol, row - 1).IsAir())
                                    platformUsable = false;
                                if (platformUsable)
                                {
                                    if (entity.Mod.Y > 0.0f)
                                    {
                                        if ((int)(entity.Y + entity.Height - (int)(row * 32)) < 5.0f + entity.Mod.Y)
                                        {
                                            var playerEntity = entity as PlayerEntity;
                                            // Players drop through while holding down, and other
                                            // entities drop through when they ignore platforms.
                                            if (playerEntity != null)
                                            {
                                                if (!playerEntity.HoldingDown)
                                                    isBlocking = true;
                                            }
                                            else if (!entity._ignorePlatforms)
                                                isBlocking = true;
                                        }
                                    }
                                }
                            }
                            if (isBlocking)
                            {
                                if (entity.Mod.Y > 0.0f)
                                {
                                    // Landing puts the bottom on the tile top: row 3 with height
                                    // 48 gives nextY 96 - 48 = 48. The event point uses the
                                    // current, unclamped bottom center.
                                    nextY = row * 32 - entity.Height;
                                    Vector2 point = new Vector2(entity.CurGlobalCenter.X, entity.Y + entity.Height);
                                    NewCollided(entity, new IntPoint(loopCol, row), BoxSide.BOTTOM, originalModPos, point, firstCallOfType);
                                    firstCallOfType = false;
                                }
                                else if (entity.Mod.Y < 0.0f)
                                {
                                    // Moving up puts the top just under the tile: row 3 gives
                                    // nextY 128.
                                    nextY = row * 32 + 32;
                                    Vector2 point = new Vector2(entity.CurGlobalCenter.X, entity.Y);
                                    NewCollided(entity, new IntPoint(loopCol, row), BoxSide.TOP, originalModPos, point, firstCallOfType);
                                    firstCallOfType = false;
                                }
                            }
                        }
                    }
                }
            }

            // Slope stage: samples the tile under the bottom pixel row at the center of the box
            // already clamped above, wrapping X back once if it passed the map's right edge.
            if (entity.CollidesWithSlopes)
            {
                Vector2 entityBottomCenter = new Vector2(nextX + (entity.Width / 2), (int)Math.Ceiling(nextY + entity.Height - 1.0f));
                if (entityBottomCenter.X > map.GetNumCols() * 32)
                    entityBottomCenter.X -= map.GetNumCols() * 32;

                int col = (int)(entityBottomCenter.X / 32.0f);
                int row = (int)(entityBottomCenter.Y / 32.0f);

                if (row >= 0 && row < numRows)
                {
                    int loopCol = MathUtils.LoopInt(numCols, col);

                    // If that point sits in a solid tile that isn't a slope, the entity is lifted
                    // onto the tile, and the sampled row moves up to the row now holding its
                    // bottom, so a slope there can still be checked.
                    if (!IsValidSlope(@map, loopCol, row, entity) && !map.IsTileWalkable(loopCol, row))
                    {
                        nextY = row * 32 - entity.Height;
                        if (nextY < 0f)
                            Console.WriteLine("F");
                        NewCollided(entity, new IntPoint(loopCol, row), BoxSide.BOTTOM, originalModPos, entityBottomCenter, firstCallOfType);
                        firstCallOfType = false;
                        entityBottomCenter.Y = (nextY + entity.Height) - 1.0f;
                        row = (int)(entityBottomCenter.Y / 32.0f);
                    }

                    if (IsValidSlope(@map, loopCol, row, entity))
                    {
                        // dX is the offset from the tile's left edge, capped at 32. An unflipped
                        // slope rises to the right and a flipped one to the left. Example: row 4,
                        // dX 10, unflipped gives groundY 160 - 10 = 150, so a 40-high entity gets
                        // nextY 110. Flipped, slopeH is 22 and groundY is 138.
                        var dX = (int)(entityBottomCenter.X - (loopCol * 32));
                        if (dX > 32)
                            dX = 32;
                        var slopeH = dX;
                        var tileAt = map.GetTileSafe(loopCol, row);
                        if (map.IsTileSlopeFlipped(tileAt, loopCol, row, entity))
                            slopeH = 32 - dX;

                        var groundY = (row * 32) + 32 - slopeH;

                        // Only an entity at or below the surface is snapped up onto it; one above
                        // it keeps falling.
                        if (entityBottomCenter.Y >= groundY)
                        {
                            nextY = ((row * 32) + 32) - entity.Height - slopeH;
                            if (nextY < 0f)
                                Console.WriteLine("F");
                            NewCollided(entity, new IntPoint(loopCol, row), BoxSide.BOTTOM, originalModPos, entityBottomCenter, firstCallOfType);
                            firstCallOfType = false;
                        }
                    }
                }
            }

            // Final check of the resolved box: a box that still overlaps solid tiles doesn't move
            // and loses all velocity.
            if (!CanEntityFit(new Vector2(nextX, nextY), map, entity.Width, entity.Height, entity))
            {
                entity.VelX = 0f;
                entity.VelY = 0f;
            }
            else
            {
                entity.X = nextX;
                entity.Y = nextY;
            }
        }

        /// <summary>
        /// Returns false at the first solid tile in the box's span that isn't a valid slope,
        /// skipping rows that GetSlopeRowsToIgnore reports. Rows outside the map are never tested,
        /// so boxes above or below it count as fitting. Columns wrap around the map width.
        /// </summary>
        public static bool CanEntityFit(Vector2 position, Map map, int entityWidth, int entityHeight, DynamicEntity entity)
        {
            int startCol = (int)(position.X / 32.0f);
            int startRow = (int)(position.Y / 32.0f);
            int endCol = (int)((position.X + entityWidth - 1) / 32.0f);
            int endRow = (int)((position.Y + entityHeight - 1) / 32.0f);
            List<int> rowsToIgnore = GetSlopeRowsToIgnore(map, new Vector2(position.X, position.Y), entityWidth, entityHeight, entity);
            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();

            for (int col = startCol; col <= endCol; col++)
            {
                int loopCol = MathUtils.LoopInt(numCols, col);
                for (int row = startRow; row <= endRow; row++)
                {
                    if (row >= 0 && row < numRows)
                    {
                        if (!rowsToIgnore.Contains(row))
                        {
                            map.GetTileVeryUnsafe(loopCol, row);
                            if (!IsValidSlope(@map, loopCol, row, entity) && !map.IsTileWalkableUnsafe(loopCol, row))
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Lists each row in the span that holds at least one valid slope, each row once because of
        /// the break. The end bounds drop the -1 used elsewhere, so a box at X 64 with width 32
        /// covers columns 2 and 3.
        /// </summary>
        private static List<int> GetSlopeRowsToIgnore(Map map, Vector2 position, int entityWidth, int entityHeight, DynamicEntity entity = null)
        {
            var rowsToIgnore = new List<int>();
            var startCol = (int)(position.X / 32f);
            var startRow = (int)(position.Y / 32f);
            var endCol = (int)((position.X + entityWidth) / 32f);
            var endRow = (int)((position.Y + entityHeight) / 32f);
            var numCols = map.GetNumCols();
            var numRows = map.GetNumRows();
            rowsToIgnore = new List<int>();

            for (int row = startRow; row <= endRow; row++)
            {
                if (row >= 0 && row < numRows)
                {
                    for (int col = startCol; col <= endCol; col++)
                    {
                        int loopCol = MathUtils.LoopInt(numCols, col);

                        if (IsValidSlope(map, loopCol, row, entity))
                        {
                            rowsToIgnore.Add(row);
                            break;
                        }
                    }
                }
            }

            return rowsToIgnore;
        }

        /// <summary>
        /// Air, ladders, elevator shafts and floors, and one-way platforms are never slopes. A
        /// slope tile counts only in four flip and rotation combinations and is otherwise treated
        /// as an ordinary tile.
        /// </summary>
        private static bool IsValidSlope(Map map, int tileX, int tileY, DynamicEntity entity = null)
        {
            var tile = map.GetTileVeryUnsafe(tileX, tileY);
            var tileData = tile.TileData;
            if (tile.IsAir() || tileData.IsLadder || tileData.IsElevatorShaft || tileData.IsElevatorFloor || tileData.UpThrough)
                return false;

            if (tileData.IsSlope)
            {
                if (!tile.Flipped && tile.RotByte == 0)
                    return true;
                if (tile.Flipped && tile.RotByte == 0)
                    return true;
                if (!tile.Flipped && tile.RotByte == 1)
                    return true;
                if (tile.Flipped && tile.RotByte == 3)
                    return true;
            }
            else if (entity != null && (entity is PlayerEntity))
            {
                // For players, a plain tile also counts as a slope when it forms a one-tile step:
                // open to one side and above, with a solid tile diagonally below on that same
                // side. Such tiles are then ignored by the sweeps and handled by the slope stage,
                // as inclines are.
                if (map.IsTileWalkable(tileX - 1, tileY) &&
                    map.IsTileWalkable(tileX, tileY - 1) &&
                    !map.IsTileWalkable(tileX - 1, tileY + 1))
                    return true;

                if (map.IsTileWalkable(tileX + 1, tileY) &&
                    map.IsTileWalkable(tileX, tileY - 1) &&
                    !map.IsTileWalkable(tileX + 1, tileY + 1))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies one hit: it zeroes the velocity on the hit axis, sets the ground flag on a
        /// bottom hit, and records _pressedSide on side hits. velocityAtImpact receives the Mod
        /// captured before resolution. A hard landing is reported only with events on, for an
        /// entity that was airborne and whose vertical movement exceeded 5.
        /// </summary>
        private static void NewCollided(DynamicEntity entity, IntPoint collidedTile, BoxSide boxSide, Vector2 velocityAtImpact, Vector2 collisionPoint, bool sendCollisionEvent)
        {
            switch (boxSide)
            {
                case BoxSide.TOP:
                    entity.VelY = 0f;
                    if (sendCollisionEvent)
                        entity.Collided(collidedTile, BoxSide.TOP, velocityAtImpact, collisionPoint);
                    break;
                case BoxSide.BOTTOM:
                    entity.VelY = 0f;
                    entity.SetOnGround(true);
                    if (sendCollisionEvent)
                    {
                        entity.Collided(collidedTile, BoxSide.BOTTOM, velocityAtImpact, collisionPoint);

                        if (entity._wasInAir && velocityAtImpact.Y > 5f)
                            entity.CollidedHard(collidedTile, BoxSide.BOTTOM, velocityAtImpact, collisionPoint);
                    }
                    break;
                case BoxSide.LEFT:
                    entity.VelX = 0f;
                    entity._pressedSide = BoxSide.LEFT;
                    if (sendCollisionEvent)
                        entity.Collided(collidedTile, BoxSide.LEFT, velocityAtImpact, collisionPoint);
                    break;
                case BoxSide.RIGHT:
                    entity.VelX = 0f;
                    if (sendCollisionEvent)
                        entity.Collided(collidedTile, BoxSide.RIGHT, velocityAtImpact, collisionPoint);
                    entity._pressedSide = BoxSide.RIGHT;
                    break;
            }
        }

        public static void HandleTileCollisions(DynamicEntity entity)
        {
            HandleTileAndSlopeCollisions(entity);
        }

        public static void NewHandleCollisionsWithEntities(DynamicEntity entity, Map map, List<LivingEntity> livingEntities)
        {
            HandleTileAndSlopeCollisions(entity);
        }
    }
}
