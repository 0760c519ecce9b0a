/*
 * A freight elevator that players ride by clicking up or down buttons on a stand drawn above its
 * body. Use hit-tests the mouse against the two button rectangles. MoveUp and MoveDown act only
 * while the platform is locked in beside magnetic tiles, and DoItemAction sets MovingDirection and
 * StartingTileY and relays the action over the network. Each Update snaps X against adjacent
 * magnetic tiles, accelerates VelY in MovingDirection, and, once a destination row is chosen (top
 * of a shaft, or a static elevator prefab), eases onto that row and dings once. UpdateGraphics
 * fades the idle and active glow alphas that DrawInWorld and UpdateLights read, and Elevator2
 * instances skip all of this in Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Furniture
{
    /// <summary>
    /// The parameterless constructor uses fixed sprite names, and the four-string constructor lets
    /// callers choose the body and overlay sprites.
    /// </summary>
    class Elevator : InventoryItem
    {
        /// <summary>
        /// Source rectangles on LargeItemTileSheet for overlays drawn centred on the body:
        /// unpowered while not locked in, and idle and active scaled by _idleAlpha and
        /// _activeAlpha.
        /// </summary>
        protected Rectangle _unpoweredGlowBounds;
        protected Rectangle _idleGlowBounds;
        protected Rectangle _activeGlowBounds;

        /// <summary>
        /// -1 means rising, 1 falling and 0 stopped, since MOVE_UP sets -1 and Update then makes
        /// VelY more negative. Set by DoItemAction and cleared in Update when a stop is found.
        /// </summary>
        public int MovingDirection = 0;

        /// <summary>
        /// Looping cues are kept between frames so UpdatePersistentCue can keep updating the same
        /// instance; each one is paused immediately when its direction is not the current one.
        /// </summary>
        private Cue _ascendCue;
        private Cue _descendCue;

        /// <summary>
        /// Offset from DisplayPos to the stand's top-left corner: centred horizontally over the
        /// body and raised by the stand's full height so it sits on top.
        /// </summary>
        protected Vector2 _buttonStandDrawPositionOffset;
        protected Rectangle _buttonStandBounds; //Button stand
        protected Rectangle _buttonStandUpBounds; //Button stand up press
        protected Rectangle _buttonStandDownBounds; //Button stand down press
        /// <summary>
        /// Hit areas relative to the stand's top-left corner. The up area starts at y 3 and is 17
        /// tall, ending where the down area begins at y 20, so the two stack without a gap.
        /// </summary>
        protected Rectangle _buttonStandsUpOffset = new Rectangle(8, 3, 20, 17); //Button to press up
        protected Rectangle _buttonStandsDownOffset = new Rectangle(8, 20, 20, 17); //Button to press down
        /// <summary>
        /// Makes the arrival ding play once per arrival; Update resets it on every frame that has
        /// no destination.
        /// </summary>
        private bool _playedDing;

        /// <summary>
        /// Recomputed on every Update: true only when a magnetic tile sits just left or right of
        /// the body at mid-height. It gates the buttons, the gravity skip, the glow and the lights.
        /// </summary>
        public bool _lockedIn;
        /// <summary>
        /// Set to _maxMoveSpeed while heading for a destination and used there as the snap
        /// tolerance in pixels.
        /// </summary>
        public float _moveSpeed;
        /// <summary>
        /// Pulse phase in radians, kept between 0 and π so its sine, _graphicsAlpha, stays between
        /// 0 and 1.
        /// </summary>
        private double _sinXVal;
        public float _graphicsAlpha;
        public bool _active;
        protected float _idleAlpha;
        protected float _activeAlpha;
        /// <summary>
        /// Tile row whose top edge (row * 32) the platform settles on, or -1 when there is no
        /// destination.
        /// </summary>
        public int _destTileY = -1;
        /// <summary>
        /// Row the centre was in when a move started, so the prefab check in Update ignores the
        /// floor it departed from.
        /// </summary>
        public int StartingTileY = -1;
        /// <summary>
        /// Cap on the size of VelY in pixels per frame; this class's Update overwrites it with 6
        /// every frame.
        /// </summary>
        public float _maxMoveSpeed = 4f;
        /// <summary>
        /// Phase rate in radians per second: 2 while moving, 1 otherwise.
        /// </summary>
        private double _sinSpeed = 1d;

        /// <summary>
        /// Projectiles pass through this variant, it cannot be picked up by hand, and CollidesTop
        /// with StandOn lets entities ride it.
        /// </summary>
        public Elevator() : base(0, 0, ContentHandler.GetItemTextureBounds("elevator_tech_freight"))
        {
            Name = "Elevator";
            Description = "Its convenient!";
            StandOn = true;
            NewInventoryItemType = InventoryItemType.ELEVATOR_256;

            _buttonStandBounds = ContentHandler.GetItemTextureBounds("elevator_button_stand");
            _buttonStandUpBounds = ContentHandler.GetItemTextureBounds("elevator_button_stand_upPress");
            _buttonStandDownBounds = ContentHandler.GetItemTextureBounds("elevator_button_stand_downPress");

            // Uses integer division, so an odd difference in widths rounds the stand half a pixel
            // to the left.
            _buttonStandDrawPositionOffset = new Vector2(Width/2 - _buttonStandBounds.Width/2, -_buttonStandBounds.Height);

            AllowManualPickup = false;

            _unpoweredGlowBounds = ContentHandler.GetItemTextureBounds("elevator_tech_freight_unpoweredOverlay");
            _idleGlowBounds = ContentHandler.GetItemTextureBounds("elevator_tech_freight_idleOverlay");
            _activeGlowBounds = ContentHandler.GetItemTextureBounds("elevator_tech_freight_activeOverlay");

            ProjectileCollisions = false;

            _chunkDelayMultiplier = 4;

            HasSpecificCursorOverrideWorld = true;

            HasButtons = true;
            CollidesTop = true;
        }

        /// <summary>
        /// The idle and active names are read only when unpoweredSpriteName is non-null; otherwise
        /// all three overlay rectangles keep their default value. Unlike the parameterless
        /// constructor, this one leaves ProjectileCollisions on and does not touch
        /// AllowManualPickup.
        /// </summary>
        public Elevator(string baseSpriteName, string unpoweredSpriteName, string idleGlowSpriteName, string activeGlowSpriteName) : 
            base(0, 0, ContentHandler.GetItemTextureBounds(baseSpriteName))
        {
            Name = "Elevator";
            Description = "Its convenient!";
            StandOn = true;
            NewInventoryItemType = InventoryItemType.ELEVATOR_256;

            _buttonStandBounds = ContentHandler.GetItemTextureBounds("elevator_button_stand");
            _buttonStandUpBounds = ContentHandler.GetItemTextureBounds("elevator_button_stand_upPress");
            _buttonStandDownBounds = ContentHandler.GetItemTextureBounds("elevator_button_stand_downPress");

            _buttonStandDrawPositionOffset = new Vector2(Width / 2 - _buttonStandBounds.Width / 2, -_buttonStandBounds.Height);

            if (unpoweredSpriteName != null)
            {
                _unpoweredGlowBounds = ContentHandler.GetItemTextureBounds(unpoweredSpriteName);
                _idleGlowBounds = ContentHandler.GetItemTextureBounds(idleGlowSpriteName);
                _activeGlowBounds = ContentHandler.GetItemTextureBounds(activeGlowSpriteName);
            }

            ProjectileCollisions = true;

            _chunkDelayMultiplier = 4;

            HasSpecificCursorOverrideWorld = true;

            HasButtons = true;
            CollidesTop = true;
        }

        /// <summary>
        /// Shows the use cursor only when buttons exist, the map has power, and the mouse is over
        /// the up or down button, using the same geometry as IsButtonAtPoint and Use.
        /// </summary>
        public override CursorType GetSpecificCursorOverrideWorld()
        {
            if (!HasButtons)
            {
                return CursorType.DEFAULT;
            }

            if (!_map.IsPowered()) //Can't use them!
            {
                return CursorType.DEFAULT;
            }

            // The stand rectangle in world space, with each button rectangle being a fixed offset
            // from its corner. Example: a stand at (100, 50) gives an up button at (108, 53, 20,
            // 17) and a down button at (108, 70, 20, 17).
            Rectangle buttonStandBounds = new Rectangle((int) (DisplayPos.X + _buttonStandDrawPositionOffset.X),
                (int) (DisplayPos.Y + _buttonStandDrawPositionOffset.Y), _buttonStandBounds.Width, _buttonStandBounds.Height);

            Rectangle buttonStandUpDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsUpOffset.X, buttonStandBounds.Y + _buttonStandsUpOffset.Y,
                _buttonStandsUpOffset.Width, _buttonStandsUpOffset.Height);

            Rectangle buttonStandDownDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsDownOffset.X, buttonStandBounds.Y + _buttonStandsDownOffset.Y,
                _buttonStandsDownOffset.Width, _buttonStandsDownOffset.Height);

            Vector2 globalMouse = GameInput.GetGlobalMousePosition();
            // The mouse is shifted back by Velocity to line up with the sprites, which DrawInWorld
            // draws offset by VelY.
            if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandUpDrawBounds))
            {
                return CursorType.USE;
            }
            if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandDownDrawBounds))
            {
                return CursorType.USE;
            }

            return CursorType.DEFAULT;
        }

        /// <summary>
        /// True only for a powered elevator with buttons whose up or down button is under the
        /// mouse; a null map returns false before power is checked.
        /// </summary>
        public override bool IsButtonAtPoint()
        {
            if (!HasButtons)
            {
                return false;
            }

            if (_map == null)
            {
                return false;
            }

            if (!_map.IsPowered()) //no powah
            {
                return false;
            }

            Rectangle buttonStandBounds = new Rectangle((int)(DisplayPos.X + _buttonStandDrawPositionOffset.X),
                (int)(DisplayPos.Y + _buttonStandDrawPositionOffset.Y), _buttonStandBounds.Width, _buttonStandBounds.Height);

            Rectangle buttonStandUpDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsUpOffset.X, buttonStandBounds.Y + _buttonStandsUpOffset.Y,
                _buttonStandsUpOffset.Width, _buttonStandsUpOffset.Height);

            Rectangle buttonStandDownDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsDownOffset.X, buttonStandBounds.Y + _buttonStandsDownOffset.Y,
                _buttonStandsDownOffset.Width, _buttonStandsDownOffset.Height);

            Vector2 globalMouse = GameInput.GetGlobalMousePosition();
            if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandUpDrawBounds))
            {
                return true;
            }
            if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandDownDrawBounds))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The steps run in order: the base Use runs first, items not in the world stop, an
        /// unpowered map stops with a spoken warning when the AI can be interrupted, and the up
        /// button is tested before the down button. Clicks anywhere else do nothing here.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            if (!IsInWorld)
            {
                return;
            }

            //Not going to work without power!
            if (_map != null && !_map.IsPowered())
            {
                if (playerEntity.AIEntity.CanInterrupt())
                {
                    playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_DISTRESSED, "That device seems to be out of power.", 1f);
                }
                return;
            }

            if (!HasButtons)
            {
                return;
            }

            Rectangle buttonStandBounds = new Rectangle((int)(DisplayPos.X + _buttonStandDrawPositionOffset.X), 
                (int)(DisplayPos.Y + _buttonStandDrawPositionOffset.Y), _buttonStandBounds.Width, _buttonStandBounds.Height);

            Rectangle buttonStandUpDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsUpOffset.X, buttonStandBounds.Y + _buttonStandsUpOffset.Y, 
                _buttonStandsUpOffset.Width, _buttonStandsUpOffset.Height);

            Rectangle buttonStandDownDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsDownOffset.X, buttonStandBounds.Y + _buttonStandsDownOffset.Y,
                _buttonStandsDownOffset.Width, _buttonStandsDownOffset.Height);

            Vector2 globalMouse = GameInput.GetGlobalMousePosition();
            if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandUpDrawBounds))
            {
                MoveUp();
                return;
            }
            if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandDownDrawBounds))
            {
                MoveDown();
                return;
            }
        }

        /// <summary>
        /// With baseBoundsOnly, or with no buttons, only the base hit test counts; otherwise the
        /// override below also accepts the stand and the body.
        /// </summary>
        public bool IsAtPointInWorld(Map map, Vector2 globalPosition, bool baseBoundsOnly)
        {
            if (baseBoundsOnly || !HasButtons)
            {
                return base.IsAtPointInWorld(map, globalPosition); //default behavior, only clickable point is global bounds
            }
            return IsAtPointInWorld(map, globalPosition);
        }

        /// <summary>
        /// Tests the stand rectangle, then the body at X and Y, then the base; unlike the button
        /// checks, no Velocity shift is applied.
        /// </summary>
        public override bool IsAtPointInWorld(Map map, Vector2 mouseGlobalPoint)
        {
            Rectangle buttonStandBounds = new Rectangle((int)(DisplayPos.X + _buttonStandDrawPositionOffset.X),
                (int)(DisplayPos.Y + _buttonStandDrawPositionOffset.Y), _buttonStandBounds.Width, _buttonStandBounds.Height);

            if (GeomUtils.IsWithinBounds(mouseGlobalPoint, buttonStandBounds))
            {
                return true;
            }
            if (GeomUtils.IsWithinBounds(mouseGlobalPoint, new Rectangle((int) X, (int) Y, Width, Height)))
            {
                return true;
            }
            return base.IsAtPointInWorld(map, mouseGlobalPoint);
        }

        public override void EnteredChunk(Chunk newChunk, bool activateChunk)
        {
            base.EnteredChunk(newChunk, activateChunk);
        }

        /// <summary>
        /// Ignored unless the platform was locked in on the last Update. The action is credited to
        /// the local player and marked as not from the server, so DoItemAction sends it on.
        /// </summary>
        public virtual void MoveDown()
        {
            if (_lockedIn)
            {
                DoItemAction(ItemAction.MOVE_DOWN, false, Vector2.Zero, 0, SpaceGame._playerEntity);
            }
        }

        public virtual void MoveUp()
        {
            if (_lockedIn)
            {
                DoItemAction(ItemAction.MOVE_UP, false, Vector2.Zero, 0, SpaceGame._playerEntity);
            }
        }

        /// <summary>
        /// The tile row is the body's centre Y over 32-pixel tiles. Example: Y = 100 and Height =
        /// 64 give (100 + 32) / 32 = row 4.
        /// </summary>
        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer)
        {
            switch (itemAction)
            {
                case ItemAction.MOVE_UP:
                {
                    int yTile = (int)((Y + Height / 2) / 32);
                    MovingDirection = -1;
                    StartingTileY = yTile;
                    break;
                }
                case ItemAction.MOVE_DOWN:
                {
                    // The column is the body's horizontal centre, so only the single tile below
                    // the middle is tested.
                    int xTile = (int)((X + Width / 2) / 32);
                    int yTile = (int)((Y + Height / 2) / 32);

                    // A solid tile directly below that is not walk-through blocks the descent and
                    // returns before any network relay. On the bottom row there is nothing to
                    // test, so the descent starts.
                    if (yTile + 1 < _map.GetNumRows())
                    {
                        Tile tile = _map.GetTileSafe(xTile, yTile + 1);
                        if (!tile.IsAir() && !tile.WalkThrough)
                        {
                            return;
                        }
                    }

                    MovingDirection = 1;
                    StartingTileY = yTile;
                    break;
                }
            }

            // Any action value, including ones outside the switch, reaches this relay. The host
            // forwards to peers in fromPlayer's name, and a client sends only actions it started
            // itself (fromServer false), so an action received from the server is not sent back.
            if (NetworkUtils.IsHost)
            {
                SteamNetworkServer.SendItemActionToPeers(fromPlayer, this, itemAction, Vector2.Zero, 0);
            }
            else if (!fromServer)
            {
                SteamNetworkClient.SendItemAction(SpaceGame._playerEntity, this, itemAction, Vector2.Zero, 0);
            }
        }

        /// <summary>
        /// Air never counts. Tiles in the listed ID ranges, or any tile marked UpThrough, count as
        /// rails the platform can lock onto.
        /// </summary>
        protected bool IsTileMagnetic(Tile tile)
        {
            if (tile.IsAir())
            {
                return false;
            }

            if ((tile.TileID >= 103 && tile.TileID <= 134) || tile.TileID == 999 || (tile.TileID >= 760 && tile.TileID <= 769))
            {
                return true;
            }

            if (tile.UpThrough)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each looping cue receives the local player's distance from the elevator centre, and the
        /// returned cue is stored so the next frame updates the same instance.
        /// </summary>
        protected void UpdateAudioCues()
        {
            if (MovingDirection == 1)
            {
                float distance = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter);
                _descendCue = AudioHandler.UpdatePersistentCue(_descendCue, "tech_elevator_descend_loop", distance, true);
            }
            else
            {
                if (_descendCue != null && _descendCue.IsPlaying)
                {
                    AudioHandler.PauseCue(_descendCue, AudioStopOptions.Immediate);
                }
            }

            if (MovingDirection == -1)
            {
                float distance = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter);
                _ascendCue = AudioHandler.UpdatePersistentCue(_ascendCue, "tech_elevator_ascend_loop", distance, true);
            }
            else
            {
                if (_ascendCue != null && _ascendCue.IsPlaying)
                {
                    AudioHandler.PauseCue(_ascendCue, AudioStopOptions.Immediate);
                }
            }
        }

        /// <summary>
        /// Runs the same side probe as Update but shifted offsetTileY rows and through GetTileSafe.
        /// For example, -1 asks whether a rail exists one row above the current probe row.
        /// </summary>
        public virtual bool IsLockedManual(int offsetTileY)
        {
            Vector2 leftAnchor = new Vector2(X - 16, Y + Height / 2);
            Vector2 rightAnchor = new Vector2(X + Width + 16, Y + Height / 2);
            IntPoint leftLoc = Map.GetTileLocAtPoint(leftAnchor);
            IntPoint rightLoc = Map.GetTileLocAtPoint(rightAnchor);

            Tile leftTile = _map.GetTileSafe(leftLoc.X, leftLoc.Y + offsetTileY);
            Tile rightTile = _map.GetTileSafe(rightLoc.X, rightLoc.Y + offsetTileY);

            if (!leftTile.IsAir() && IsTileMagnetic(leftTile)) //Hollow back wall
            {
                return true;
            }
            if (!rightTile.IsAir() && IsTileMagnetic(rightTile))
            {
                return true;
            }

            return false;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // Elevator2 instances get only the base update and none of the movement below.
            if (this is Entities.Items.Elevators.Elevator2) //use new elevator class
            {
                base.Update(gameTime, map);
                return;
            }

            _maxMoveSpeed = 6;

            // The drawn position snaps to the real position before this frame's movement.
            DisplayY = Y;
            DisplayX = X;

            UpdateAudioCues();

            // Probe points lie 16 pixels (half a tile) outside each side edge at mid-height and
            // are converted to tile coordinates.
            Vector2 leftAnchor = new Vector2(X - 16, Y + Height / 2);
            Vector2 rightAnchor = new Vector2(X + Width + 16, Y + Height / 2);
            IntPoint leftLoc = Map.GetTileLocAtPoint(leftAnchor);
            IntPoint rightLoc = Map.GetTileLocAtPoint(rightAnchor);

            Tile leftTile = map.GetTileUnsafe(leftLoc.X, leftLoc.Y);
            Tile rightTile = map.GetTileUnsafe(rightLoc.X, rightLoc.Y);

            // When rising and neither side has a rail one row up, the shaft top has been reached.
            // The platform stops and targets the current probe row, settling onto that row's top
            // edge.
            if (MovingDirection == -1) //Check to see if we're lining up with a wall to set a destination
            {
                Tile checkLeftTile = map.GetTileUnsafe(leftLoc.X, leftLoc.Y - 1);
                Tile checkRightTile = map.GetTileUnsafe(rightLoc.X, rightLoc.Y - 1);

                if (!IsTileMagnetic(checkLeftTile) && !IsTileMagnetic(checkRightTile))
                {
                    MovingDirection = 0;
                    _destTileY = leftLoc.Y;
                }
            }

            // The lock is cleared each frame and earned again only by a rail. The right check runs
            // second, so with rails on both sides X ends flush with the right rail.
            _lockedIn = false;

            if (!leftTile.IsAir() && IsTileMagnetic(leftTile)) //Hollow back wall
            {
                // Example: a left rail at column 3 puts X at 128, the first pixel past that tile;
                // a right rail at column 10 with Width 256 puts X at 320 - 256 = 64.
                X = (leftLoc.X * 32) + 32;
                _lockedIn = true;
            }

            if (!rightTile.IsAir() && IsTileMagnetic(rightTile)) //Hollow back wall
            {
                X = (rightLoc.X*32) - Width;
                _lockedIn = true;
            }

            if (_lockedIn)
            {
                // Gravity is skipped only on frames when the platform is locked in; otherwise it
                // falls like a loose item.
                _ignoreGravityThisUpdate = true;
            }

            // Heading for a destination: VelY changes by 50 per second toward yDest, about 0.83
            // per frame at 60 frames per second, and reaches the cap of 6 in about seven frames.
            if (_destTileY != -1)
            {
                int yDest = _destTileY*32;

                _moveSpeed = _maxMoveSpeed;
                bool reachedDest = false;

                int curTileY = (int) ((Y + Height/2)/32);

                // A snap needs the centre to be in the destination row and the top edge to be
                // within _moveSpeed pixels of yDest. Example: yDest 320 and Y 325 are 5 apart,
                // which is at most 6, so Y becomes 320.
                if (_destTileY == curTileY)
                {
                    if (Math.Abs(yDest - Y) <= _moveSpeed)
                    {
                        Y = yDest;
                        reachedDest = true;
                        VelY = 0;
                        _destTileY = -1;

                        if (!_playedDing)
                        {
                            _playedDing = true;
                            AudioHandler.PlayPositionalSoundFX("elevator_floor_ding", CurGlobalCenter, 0);
                        }
                    }
                }

                if (!reachedDest)
                {
                    if (yDest < Y)
                    {
                        VelY -= (float)((gameTime.ElapsedGameTime.TotalMilliseconds/1000)*50);

                        if (VelY < -_maxMoveSpeed)
                        {
                            VelY = -_maxMoveSpeed;
                        }
                    }
                    else if (yDest > Y)
                    {
                        VelY += (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 50);

                        if (VelY > _maxMoveSpeed)
                        {
                            VelY = _maxMoveSpeed;
                        }
                    }
                }
            }
            else
            {
                // With no destination, the ding is re-armed, and a stopped platform has its
                // velocity zeroed at once.
                _playedDing = false;

                if (MovingDirection == 0)
                {
                    VelY = 0;
                }

                // Free travel accelerates at 10 per second, about 0.17 per frame, so reaching the
                // cap of 6 takes roughly 36 frames at 60 frames per second.
                if (MovingDirection != 0) //accelerate as long as we're doing something
                {
                    if (MovingDirection == -1) //up
                    {
                        VelY -= (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 10);

                        if (VelY < -_maxMoveSpeed)
                        {
                            VelY = -_maxMoveSpeed;
                        }
                    }
                    else if (MovingDirection == 1) //down
                    {
                        VelY += (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 10);

                        if (VelY > _maxMoveSpeed)
                        {
                            VelY = _maxMoveSpeed;
                        }
                    }

                    //Check for an existing elevator at this Y
                    Vector2 globalCenter = new Vector2(X + Width/2, Y + Height/2);
                    // After the centre leaves the starting row, a static prefab of type ELEVATOR
                    // under the centre marks a floor: movement stops and that row becomes the
                    // destination.
                    int tileY = (int) (globalCenter.Y/32);
                    if (tileY != StartingTileY)
                    {
                        //Check static prefab for elevator
                        SignsOfLife.Prefabs.StaticPrefabs.StaticPrefab staticPrefab = _map.GetStaticPrefabAtPoint(globalCenter.X, globalCenter.Y, SignsOfLife.Prefabs.StaticPrefabs.StaticPrefabType.NULL);
                        if (staticPrefab != null && staticPrefab.StaticPrefabType == SignsOfLife.Prefabs.StaticPrefabs.StaticPrefabType.ELEVATOR)
                        {
                            MovingDirection = 0;
                            _destTileY = tileY;
                        }
                    }
                }
            }

            // Visuals update after movement, so the glow and the lights reflect this frame's lock
            // state and velocity.
            UpdateGraphics(gameTime);
            UpdateLights(gameTime);

            Floating = false;

            base.Update(gameTime, map);
        }

        /// <summary>
        /// The platform counts as active when it is locked in with nonzero VelY. The idle and
        /// active alphas cross-fade at 4 per second, so a full swap takes 0.25 s; when not locked
        /// in, both fade to zero and the pulse rate drops to 1.
        /// </summary>
        protected void UpdateGraphics(GameTime gameTime)
        {
            if (_lockedIn)
            {
                if (VelY != 0) //are we moving?
                {
                    _active = true;
                }
                else
                {
                    _active = false;
                }

                if (_active)
                {
                    _sinSpeed = 2;
                }
                else
                {
                    _sinSpeed = 1;
                }

                // Example: a 16 ms frame at rate 2 adds 0.032 rad. Subtracting π on overflow keeps
                // the sine non-negative, so the pulse runs from dark to bright and back.
                _sinXVal += (gameTime.ElapsedGameTime.TotalMilliseconds / 1000)*_sinSpeed;
                if (_sinXVal > Math.PI)
                {
                    _sinXVal -= Math.PI;
                }
                _graphicsAlpha = (float) Math.Sin(_sinXVal);

                if (_active)
                {
                    if (_idleAlpha > 0)
                    {
                        _idleAlpha -= (float) ((gameTime.ElapsedGameTime.TotalMilliseconds/1000)*4);
                        if (_idleAlpha < 0)
                        {
                            _idleAlpha = 0;
                        }
                    }
                    if (_activeAlpha < 1)
                    {
                        _activeAlpha += (float) ((gameTime.ElapsedGameTime.TotalMilliseconds/1000)*4);
                        if (_activeAlpha > 1)
                        {
                            _activeAlpha = 1;
                        }
                    }
                }
                else
                {
                    if (_activeAlpha > 0)
                    {
                        _activeAlpha -= (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 4);
                        if (_activeAlpha < 0)
                        {
                            _activeAlpha = 0;
                        }
                    }
                    if (_idleAlpha < 1)
                    {
                        _idleAlpha += (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 4);
                        if (_idleAlpha > 1)
                        {
                            _idleAlpha = 1;
                        }
                    }
                }
            }
            else
            {
                _active = false;
                _sinSpeed = 1;

                if (_idleAlpha > 0)
                {
                    _idleAlpha -= (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 4);
                    if (_idleAlpha < 0)
                    {
                        _idleAlpha = 0;
                    }
                }
                if (_activeAlpha > 0)
                {
                    _activeAlpha -= (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 4);
                    if (_activeAlpha < 0)
                    {
                        _activeAlpha = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal spacing in pixels used to decide how many light blobs fit across the body.
        /// </summary>
        private float distanceBetweenLights = 64;

        /// <summary>
        /// Lights appear only with map power while locked in. Example: Width 256 gives 4 blobs
        /// spaced 256 / 5 = 51 apart, at X + 51, 102, 153 and 204. A width under 64 gives no blobs.
        /// </summary>
        protected virtual void UpdateLights(GameTime gameTime)
        {
            if (_map != null && _map.IsPowered() && _lockedIn)
            {
                int lightBlobs = (int)(Width / distanceBetweenLights);
                int blobShiftX = Width / (lightBlobs + 1);
                for (int i = 0; i < lightBlobs; i++)
                {
                    // The blobs sit two thirds of the way down the body, moved by VelY like the
                    // sprites, with a radius pulsing between 3 and 6 as _graphicsAlpha varies.
                    Vector2 lightPos = new Vector2(X + blobShiftX + i * blobShiftX, (Y + (2 * (Height / 3))));
                    lightPos.Y += VelY;
                    _map.LightRadiusSimple(lightPos, 3 + (3 * _graphicsAlpha));
                }

                // A larger fixed light of radius 16 sits 75 pixels above the centre.
                _map.LightRadiusSimple(CurGlobalCenter + new Vector2(0, -75), 16);
            }
        }

        /// <summary>
        /// Every draw adds the loop offset from DetermineEntityLoopOffsetX to X and VelY to Y. The
        /// body and overlays are drawn about their centres, and the stand from its top-left corner.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float loopOffsetX = _map.DetermineEntityLoopOffsetX(this);
            spriteBatch.Draw(ContentHandler.LargeItemTileSheet, new Vector2(loopOffsetX + DisplayPos.X + Width/2, DisplayPos.Y + Height/2 + VelY), _spriteBounds, Color.White*1, _rotation, new Vector2(Width/2, Height/2), 1, SpriteEffects.None, 0);

            if (HasButtons)
            {
                spriteBatch.Draw(ContentHandler.LargeItemTileSheet,
                    new Vector2(loopOffsetX + DisplayPos.X + _buttonStandDrawPositionOffset.X, DisplayPos.Y + _buttonStandDrawPositionOffset.Y + VelY), _buttonStandBounds, Color.White*1,
                    _rotation, Vector2.Zero, 1, SpriteEffects.None, 0);

                Rectangle buttonStandBounds = new Rectangle((int)(DisplayPos.X + _buttonStandDrawPositionOffset.X),
                    (int)(DisplayPos.Y + _buttonStandDrawPositionOffset.Y), _buttonStandBounds.Width, _buttonStandBounds.Height);

                Rectangle buttonStandUpDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsUpOffset.X, buttonStandBounds.Y + _buttonStandsUpOffset.Y,
                _buttonStandsUpOffset.Width, _buttonStandsUpOffset.Height);

                Rectangle buttonStandDownDrawBounds = new Rectangle(buttonStandBounds.X + _buttonStandsDownOffset.X, buttonStandBounds.Y + _buttonStandsDownOffset.Y,
                    _buttonStandsDownOffset.Width, _buttonStandsDownOffset.Height);

                Vector2 globalMouse = GameInput.GetGlobalMousePosition();
                // The pressed-up frame is drawn over the stand when the mouse is over the up
                // button, else the pressed-down frame for the down button, using the same shifted
                // hit test as Use.
                if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandUpDrawBounds))
                {
                    spriteBatch.Draw(ContentHandler.LargeItemTileSheet,
                        new Vector2(loopOffsetX + DisplayPos.X + _buttonStandDrawPositionOffset.X, DisplayPos.Y + _buttonStandDrawPositionOffset.Y + VelY), _buttonStandUpBounds, Color.White * 1,
                        _rotation, Vector2.Zero, 1, SpriteEffects.None, 0);
                }
                else if (GeomUtils.IsWithinBounds(globalMouse - Velocity, buttonStandDownDrawBounds))
                {
                    spriteBatch.Draw(ContentHandler.LargeItemTileSheet,
                        new Vector2(loopOffsetX + DisplayPos.X + _buttonStandDrawPositionOffset.X, DisplayPos.Y + _buttonStandDrawPositionOffset.Y + VelY), _buttonStandDownBounds, Color.White * 1,
                        _rotation, Vector2.Zero, 1, SpriteEffects.None, 0);
                }
            }

            //Power light, unpowered
            if (!_lockedIn)
            {
                // This overlay depends on _lockedIn, not on map power, so a powered map with no
                // rail beside the platform still shows it.
                spriteBatch.Draw(ContentHandler.LargeItemTileSheet, new Vector2(loopOffsetX + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2 + VelY), _unpoweredGlowBounds, Color.White * 1, _rotation, new Vector2(_unpoweredGlowBounds.Width / 2, _unpoweredGlowBounds.Height / 2), 1, SpriteEffects.None, 0);
            }

            if (_idleAlpha > 0)
            {
                // The final opacity is the pulse times the fade, so the glow is invisible while
                // either value is zero.
                spriteBatch.Draw(ContentHandler.LargeItemTileSheet, new Vector2(loopOffsetX + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2 + VelY), _idleGlowBounds, Color.White * (_graphicsAlpha * _idleAlpha), _rotation, new Vector2(_idleGlowBounds.Width / 2, _idleGlowBounds.Height / 2), 1, SpriteEffects.None, 0);
            }

            if (_activeAlpha > 0)
            {
                spriteBatch.Draw(ContentHandler.LargeItemTileSheet, new Vector2(loopOffsetX + DisplayPos.X + Width / 2, DisplayPos.Y + Height / 2 + VelY), _activeGlowBounds, Color.White * (_graphicsAlpha * _activeAlpha), _rotation, new Vector2(_activeGlowBounds.Width / 2, _activeGlowBounds.Height / 2), 1, SpriteEffects.None, 0);
            }
        }
    }
}
