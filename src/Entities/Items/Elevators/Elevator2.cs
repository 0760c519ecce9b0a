/*
 * Drives an elevator car that locks into a column of elevator shaft or floor tiles and moves
 * vertically along it while the map is powered. Each Update refreshes the power flag, turns
 * MovingDirection into a destination row and snaps the car horizontally onto the shaft tile. It
 * then either accelerates toward _destTileY or, with no destination, follows the direction input
 * until it reaches a row holding an elevator prefab; a right-click on a reachable row in the same
 * column also sets a destination. Off a shaft the car falls back to the base item update.
 * DrawInWorld renders the car, its buttons and glow overlays, and DraggingOverWorld snaps a
 * dragged car onto nearby shaft tiles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.Items.Elevators
{
    class Elevator2 : Elevator
    {
        /// <summary>
        /// Copied from map.IsPowered() at the start of each Update. Until the first Update it is
        /// false, so MoveUp and MoveDown do nothing.
        /// </summary>
        private bool _powered;
        private Rectangle itemMoveRectOffset = new Rectangle(5, -79, 278, 79);
        
        public Elevator2(string baseSpriteName,
            string unpoweredOverlaySpriteName,
            string idleOverlaySpriteName,
            string activeOverlaySpriteName) : base(
            baseSpriteName,
            unpoweredOverlaySpriteName,
            idleOverlaySpriteName,
            activeOverlaySpriteName)
        {
            _ignorePlatforms = true;
            AllowManualPickup = true;
        }

        /// <summary>
        /// Direction requests are dropped while the map is unpowered, as last read by Update.
        /// </summary>
        public override void MoveDown()
        {
            if (_powered != true)
            {
                return;
            }
            base.MoveDown();
        }

        public override void MoveUp()
        {
            if (_powered != true)
            {
                return;
            }
            base.MoveUp();
        }
        
        /// <summary>
        /// Looks at the tile offsetTileY rows (32 pixels each) from the car's center, with negative
        /// values meaning above. Returns true when that tile is a non-air shaft or floor tile, and
        /// false for a row outside the map. Update calls it with offset 0 to decide whether the car
        /// is in a shaft at all.
        /// </summary>
        public override bool IsLockedManual(int offsetTileY)
        {
            IntPoint checkTileLoc = Map.GetTileLocAtPoint(this.CurGlobalCenter + new Vector2(0, offsetTileY*32));
            if ((checkTileLoc.Y + offsetTileY) < 0 || (checkTileLoc.Y + offsetTileY) >= _map.GetNumRows())
            {
                return false;
            }
            Tile checkTile = _map.GetLoopedTileSafe(checkTileLoc.X, checkTileLoc.Y);
            if (!checkTile.IsAir())
            {
                if (checkTile.IsElevatorShaft || checkTile.IsElevatorFloor)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same tile lookup as IsLockedManual, but only a floor tile counts. This lets
        /// Update move the destination one row further while floor tiles continue.
        /// </summary>
        public bool IsNextTileFloor(int offsetTileY)
        {
            IntPoint checkTileLoc = Map.GetTileLocAtPoint(this.CurGlobalCenter + new Vector2(0, offsetTileY * 32));
            if ((checkTileLoc.Y + offsetTileY) < 0 || (checkTileLoc.Y + offsetTileY) >= _map.GetNumRows())
            {
                return false;
            }
            Tile checkTile = _map.GetLoopedTileSafe(checkTileLoc.X, checkTileLoc.Y);
            if (!checkTile.IsAir())
            {
                if (checkTile.IsElevatorFloor)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the center tile first, then pairs of tiles moving outward on the same row, up to
        /// Width / 32 / 2 tiles on each side. For example, Width 96 gives 96 / 32 / 2 = 1, so the
        /// center tile and one tile on each side are checked. A car narrower than 64 pixels checks
        /// only the center.
        /// </summary>
        bool CanAttach(Vector2 itemGlobalCenter, Map map)
        {
            IntPoint centerTile = Map.GetTileLocAtPoint(itemGlobalCenter);
            if (IsTileLocMountable(map, centerTile))
            {
                return true;
            }

            int optionBuffer = Width / 32 / 2;
            for (int option = 0; option < optionBuffer; option++)
            {
                IntPoint leftTile = new IntPoint(centerTile.X - (1 + option), centerTile.Y);
                IntPoint rightTile = new IntPoint(centerTile.X + (1 + option), centerTile.Y);
                if (IsTileLocMountable(map, leftTile) ||
                    IsTileLocMountable(map, rightTile))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Follows CanAttach's search order, preferring the left tile at each distance, and returns
        /// the pixel center (tile * 32 + 16) of the first mountable tile. It returns Vector2.Zero
        /// when nothing matches, which DraggingOverWorld avoids by calling CanAttach first.
        /// </summary>
        Vector2 GetAttachCenter(Vector2 itemGlobalCenter, Map map)
        {
            IntPoint centerTile = Map.GetTileLocAtPoint(itemGlobalCenter);
            if (IsTileLocMountable(map, centerTile))
            {
                return new Vector2(centerTile.X * 32 + 16, centerTile.Y * 32 + 16);
            }

            int optionBuffer = Width / 32 / 2;
            for (int option = 0; option < optionBuffer; option++)
            {
                IntPoint leftTile = new IntPoint(centerTile.X - (1 + option), centerTile.Y);
                if (IsTileLocMountable(map, leftTile))
                {
                    return new Vector2(leftTile.X * 32 + 16, leftTile.Y * 32 + 16);
                }

                IntPoint rightTile = new IntPoint(centerTile.X + (1 + option), centerTile.Y);
                if (IsTileLocMountable(map, rightTile))
                {
                    return new Vector2(rightTile.X * 32 + 16, rightTile.Y * 32 + 16);
                }
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// A tile is mountable when it is non-air and flagged as an elevator shaft or elevator
        /// floor.
        /// </summary>
        bool IsTileLocMountable(Map map, IntPoint tileLoc)
        {
            Tile checkTile = map.GetLoopedTileSafe(tileLoc.X, tileLoc.Y);
            if (!checkTile.IsAir())
            {
                if (checkTile.IsElevatorShaft || checkTile.IsElevatorFloor)
                {
                    return true;
                }
            }
            return false;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // The maximum speed is reset to 6 on every call, overriding any earlier value.
            _maxMoveSpeed = 6.0f;

            // The display position is set to the logical position before this update moves the
            // car.
            DisplayY = Y;
            DisplayX = X;

            UpdateAudioCues();

            _powered = map.IsPowered();

            #region Elevator Motion Updates

            // When moving up, the destination moves one row up only if the row above is a floor
            // tile. If the row above is neither shaft nor floor, the destination becomes the
            // current row so the car settles where it is. A plain shaft row above leaves the
            // destination unchanged.
            if (MovingDirection == -1)
            {
                if (IsNextTileFloor(-1))
                {
                    _destTileY = Map.GetTileLocAtPoint(CurGlobalCenter).Y - 1;
                }
                else
                {
                    if (!IsLockedManual(-1))
                    {
                        _destTileY = Map.GetTileLocAtPoint(CurGlobalCenter).Y;
                    }
                }
            }
            // The same rule applies downward, using row offset +1.
            if (MovingDirection == 1)
            {
                if (IsNextTileFloor(1))
                {
                    _destTileY = Map.GetTileLocAtPoint(CurGlobalCenter).Y + 1;
                }
                else
                {
                    if (!IsLockedManual(1))
                    {
                        _destTileY = Map.GetTileLocAtPoint(CurGlobalCenter).Y;
                    }
                }
            }

            // _lockedIn is recomputed on each update from the tile at the car's center. When
            // locked in, X is set so the car's center sits on the tile center; for example, column
            // 10 and Width 96 give X = 320 + 16 - 48 = 288.
            _lockedIn = false;
            if (IsLockedManual(0))
            {
                IntPoint point = Map.GetTileLocAtPoint(CurGlobalCenter);
                this.X = point.X * 32 + 16 - (this.Width / 2);
                _lockedIn = true;
            }

            // Outside a shaft the car skips all elevator motion and right-click handling and
            // updates like a normal item.
            if (_lockedIn == false)
            {
                UpdateGraphics(gameTime);
                if (_powered)
                {
                    UpdateLights(gameTime);
                }
                this.Floating = false;
                base.Update(gameTime, map);
                return;
            }

            // A locked-in car takes its vertical motion only from the VelY values set below.
            _ignoreGravityThisUpdate = true;

            // Destination mode: destY is the pixel top of the target row, and Y is driven toward
            // it. The car snaps and stops once its center lies in the target row and Y is within
            // one move speed (6) of destY. Snapping clears _destTileY, which hands control back to
            // input mode.
            if (_destTileY != -1)
            {
                int destY = _destTileY * 32;
                
                _moveSpeed = _maxMoveSpeed;

                bool snapped = false;
                int currentTileY = (int)((Y + Height / 2) / 32f);
                if (_destTileY == currentTileY && Math.Abs(destY - Y) <= _moveSpeed)
                {
                    MovingDirection = 0;
                    Y = destY;
                    snapped = true;
                    VelY = 0;
                    _destTileY = -1;
                }

                if (!snapped)
                {
                    // Acceleration is 50 per second of game time. A 16.67 ms frame adds about
                    // 0.83, so VelY reaches the ±6 cap after about 8 frames.
                    if (destY < Y)
                    {
                        VelY -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * 50);
                        if (VelY < -_maxMoveSpeed)
                        {
                            VelY = -_maxMoveSpeed;
                        }
                    }
                    else if (destY > Y)
                    {
                        VelY += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * 50);
                        if (VelY > _maxMoveSpeed)
                        {
                            VelY = _maxMoveSpeed;
                        }
                    }
                }
            }
            else
            //If not moving towards a target, then use input
            {
                // Input mode: with no direction the car stops at once. With a direction it
                // accelerates at only 10 per second, about 0.17 per 16.67 ms frame, and reaches
                // the cap after about 36 frames.
                if (MovingDirection == 0)
                {
                    VelY = 0;
                }
                if (MovingDirection != 0)
                {
                    if (MovingDirection == -1)
                    {
                        VelY -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * 10);
                        if (VelY < -_maxMoveSpeed)
                        {
                            VelY = -_maxMoveSpeed;
                        }
                    }
                    else if (MovingDirection == 1)
                    {
                        VelY += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * 10);
                        if (VelY > _maxMoveSpeed)
                        {
                            VelY = _maxMoveSpeed;
                        }
                    }

                    Vector2 itemGlobalCenter = new Vector2(X + Width / 2, Y + Height / 2);
                    int newtileY = (int)(itemGlobalCenter.Y / 32f);
                    // Once the car's center has left StartingTileY and sits on an elevator prefab,
                    // the input run ends. MovingDirection is cleared and that row becomes the
                    // destination, so destination mode brings the car to rest there on following
                    // updates.
                    if (newtileY != StartingTileY)
                    {
                        StaticPrefab prefab = _map.GetStaticPrefabAtPoint(itemGlobalCenter.X, itemGlobalCenter.Y, StaticPrefabType.NULL);
                        if (prefab != null)
                        {
                            if (prefab.StaticPrefabType == StaticPrefabType.ELEVATOR)
                            {
                                MovingDirection = 0;
                                _destTileY = newtileY;
                            }
                        }
                    }
                }
            }

            #endregion

            #region Elevator Position Updates

            // Right-click targeting is checked on every update while the button is held, the car
            // is locked in and the map is powered.
            if (_lockedIn &&
                this._powered &&
                GameInput._currentMouseState.RightButton == ButtonState.Pressed)
            {
                // The screen mouse position is used for HUD hit tests, while the world position is
                // used for tile and item lookups.
                Vector2 globalMousePosition = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
                Vector2 globalWorldMousePosition = GameInput.GetGlobalMousePosition();
                IntPoint mouseTileLoc = Map.GetTileLocAtPoint(globalWorldMousePosition);
                IntPoint itemTileLoc = Map.GetTileLocAtPoint(CurGlobalCenter);

                // Only clicks in the car's own column count. The two rows are ordered so the scan
                // runs from the smaller row index to the larger, and a click on the car's own row
                // is ignored.
                if (mouseTileLoc.X == itemTileLoc.X)
                {
                    int tileBottom = mouseTileLoc.Y;
                    int tileTop = itemTileLoc.Y;
                    if (itemTileLoc.Y < mouseTileLoc.Y)
                    {
                        tileBottom = itemTileLoc.Y;
                        tileTop = mouseTileLoc.Y;
                    }
                    if (tileTop - tileBottom > 0)
                    {
                        bool allValid = true;
                        // Every row from the car to the click, both ends included, must be a
                        // non-air shaft or floor tile whose TileID is neither 1302 nor 1303. Any
                        // other tile stops the scan and rejects the click.
                        for (int checkTileY = tileBottom; checkTileY <= tileTop; checkTileY++)
                        {
                            Tile checkTile = _map.GetTileSafe(itemTileLoc.X, checkTileY);
                            if (!checkTile.IsAir())
                            {
                                if (checkTile.IsElevatorShaft || checkTile.IsElevatorFloor)
                                {
                                    if (checkTile.TileID == 1302 ||
                                        checkTile.TileID == 1303)
                                    {
                                        allValid = false;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                            allValid = false;
                            break;
                        }
                        // The destination is accepted only if the click is not on a HUD element,
                        // an item detail or an inventory item in the world.
                        if (allValid &&
                            SpaceGame._hud.getUIElementAtPoint((int)globalMousePosition.X, (int)globalMousePosition.Y) == null &&
                            SpaceGame._hud.GetItemDetailAtPoint(globalMousePosition.X, globalMousePosition.Y, SpaceGame._hud, _map) == null &&
                            _map.getInventoryItemAtPoint(globalWorldMousePosition, false) == null)
                        {
                            _destTileY = mouseTileLoc.Y;
                        }
                    }
                }
            }

            #endregion

            UpdateGraphics(gameTime);
            if (_powered)
            {
                UpdateLights(gameTime);
            }
            this.Floating = false;
            base.Update(gameTime, map);
        }

        /// <summary>
        /// Everything is drawn shifted down by the current VelY and shifted sideways by the map's
        /// loop offset for this entity. The car body is drawn rotated around its center.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float camOffsetX = _map.DetermineEntityLoopOffsetX(this);
            float offsetY = VelY;

            spriteBatch.Draw(
                ga,
                new Vector2(camOffsetX + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2 + offsetY),
                _spriteBounds,
                Color.White * 1.0f,
                _rotation,
                new Vector2(Width / 2, Height / 2),
                1.0f,
                SpriteEffects.None,
                0.0f);

            // The button stand is drawn only for cars with buttons while they are locked in. The
            // hover rectangles are built from DisplayPos without the loop offset, and are compared
            // with the world mouse position minus Velocity.
            if (HasButtons)
            {
                if (_lockedIn)
                {
                    spriteBatch.Draw(
                        ga,
                        new Vector2(camOffsetX + DisplayPos.X + _buttonStandDrawPositionOffset.X, DisplayPos.Y + _buttonStandDrawPositionOffset.Y + offsetY),
                        _buttonStandBounds,
                        Color.White * 1.0f,
                        _rotation,
                        Vector2.Zero,
                        1.0f,
                        SpriteEffects.None,
                        0.0f);

                    Rectangle scaledStandRect = new Rectangle(
                                (int)(DisplayPos.X + _buttonStandDrawPositionOffset.X),
                                (int)(DisplayPos.Y + _buttonStandDrawPositionOffset.Y),
                                _buttonStandBounds.Width,
                                _buttonStandBounds.Height);

                    Rectangle upRect = new Rectangle(
                        scaledStandRect.X + _buttonStandsUpOffset.X,
                        scaledStandRect.Y + _buttonStandsUpOffset.Y,
                        _buttonStandsUpOffset.Width,
                        _buttonStandsUpOffset.Height);
                    Rectangle downRect = new Rectangle(
                        scaledStandRect.X + _buttonStandsDownOffset.X,
                        scaledStandRect.Y + _buttonStandsDownOffset.Y,
                        _buttonStandsDownOffset.Width,
                        _buttonStandsDownOffset.Height);

                    Vector2 globalMousePosition = GameInput.GetGlobalMousePosition();

                    // Up and down hover highlights are drawn only when the map is powered. The up
                    // highlight wins if both rectangles contain the mouse.
                    if (_map.IsPowered())
                    {
                        if (GeomUtils.IsWithinBounds(globalMousePosition - Velocity, upRect, 0, 0))
                        {
                            spriteBatch.Draw(
                                ga,
                                new Vector2(camOffsetX + DisplayPos.X + _buttonStandDrawPositionOffset.X, DisplayPos.Y + _buttonStandDrawPositionOffset.Y + offsetY),
                                _buttonStandUpBounds,
                                Color.White * 1.0f,
                                _rotation,
                                Vector2.Zero,
                                1.0f,
                                SpriteEffects.None,
                                0.0f);
                        }
                        else if (GeomUtils.IsWithinBounds(globalMousePosition - Velocity, downRect, 0, 0))
                        {
                            spriteBatch.Draw(
                                ga,
                                new Vector2(camOffsetX + DisplayPos.X + _buttonStandDrawPositionOffset.X, DisplayPos.Y + _buttonStandDrawPositionOffset.Y + offsetY),
                                _buttonStandDownBounds,
                                Color.White * 1.0f,
                                _rotation,
                                Vector2.Zero,
                                1.0f,
                                SpriteEffects.None,
                                0.0f);
                        }
                    }
                }
            }

            // An unpowered car stops after the body and buttons, so none of the glow overlays are
            // drawn.
            if (_powered == false)
            {
                return;
            }

            // The _unpoweredGlowBounds overlay is drawn only while the map is powered and the car
            // is not locked in.
            if (!_lockedIn)
            {
                spriteBatch.Draw(
                    ga,
                    new Vector2(camOffsetX + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2 + offsetY),
                    _unpoweredGlowBounds,
                    Color.White * 1.0f,
                    _rotation,
                    new Vector2(_unpoweredGlowBounds.Width / 2, _unpoweredGlowBounds.Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);
            }

            // The idle and active overlays fade with _graphicsAlpha times their own alpha, and
            // each is skipped when its alpha is zero.
            if (_idleAlpha > 0.0f)
            {
                spriteBatch.Draw(
                    ga,
                    new Vector2(camOffsetX + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2 + offsetY),
                    _idleGlowBounds,
                    Color.White * (_graphicsAlpha * _idleAlpha),
                    _rotation,
                    new Vector2(_idleGlowBounds.Width / 2, _idleGlowBounds.Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);
            }
            if (_activeAlpha > 0.0f)
            {
                spriteBatch.Draw(
                    ga,
                    new Vector2(camOffsetX + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2 + offsetY),
                    _activeGlowBounds,
                    Color.White * (_graphicsAlpha * _activeAlpha),
                    _rotation,
                    new Vector2(_activeGlowBounds.Width / 2, _activeGlowBounds.Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);
            }
        }

        /// <summary>
        /// Takes the dragged item's screen center (container position plus local offset plus half
        /// size) and converts it to world space. If a mountable tile is within reach, the attach
        /// center goes back to screen space and becomes a top-left position relative to the
        /// container, so the car shows snapped onto the shaft while dragged. With no mountable
        /// tile, LocalX and LocalY keep their values.
        /// </summary>
        public override void DraggingOverWorld(Map map, UI.Containers.Container grabbedItemContainer, InventoryItem item)
        {
            Vector2 itemGlobalCenter = new Vector2(grabbedItemContainer.X + item.LocalX + item.Width / 2, grabbedItemContainer.Y + item.LocalY + item.Height / 2);
            itemGlobalCenter = SpaceGame.GetCamera().ScreenToWorld(itemGlobalCenter);

            if (CanAttach(itemGlobalCenter, map))
            {
                Vector2 attachGlobalCenter = GetAttachCenter(itemGlobalCenter, map);
                Vector2 screenAttachGlobalCenter = SpaceGame.GetCamera().WorldToScreen(attachGlobalCenter);
                Vector2 screenAttachLocalCenter = new Vector2(screenAttachGlobalCenter.X - this.Width / 2 - grabbedItemContainer.X, screenAttachGlobalCenter.Y - this.Height / 2 - grabbedItemContainer.Y);
                LocalX = (int)screenAttachLocalCenter.X;
                LocalY = (int)screenAttachLocalCenter.Y;
            }
        }
    }

    /// <summary>
    /// Supplies its four sprite names and sets HasButtons, which turns on the button stand and
    /// hover highlights in DrawInWorld.
    /// </summary>
    class PersonnelElevator : Elevator2
    {
        public PersonnelElevator() : base(
            "elevator_tech_personnel_3tiles",
            "elevator_tech_personnel_3tiles_unpoweredOverlay",
            "elevator_tech_personnel_3tiles_idleOverlay",
            "elevator_tech_personnel_3tiles_activeOverlay")
        {
            NewInventoryItemType = InventoryItemType.PERSONNEL_ELEVATOR;
            HasButtons = true;
        }
    }
}
