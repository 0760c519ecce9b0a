/*
 * Runs the player's ladder climbing each frame, plus smaller per-frame helpers for grapple wall
 * anchoring, bandage fading and the held-item angle. While detached, HandleLadder scans the tile
 * columns under the player for a ladder at least three tiles long, either below the feet (only
 * when holding down) or at and above them. It stores the chosen tile in _ladderTile and attaches
 * on the right input. While attached it suspends gravity, steers the feet toward a target beside
 * that tile, moves _ladderTile one row per climb step, tests where the body fits to pick
 * dismounts, and chooses the matching animation. Ladder state lives in fields (_attachedToLadder,
 * _ladderTile, _steppingUp, _steppingDown, _reachedTileDest, _steppingUpAnim) that persist between
 * calls, so each call continues from the previous frame. HandleGrappleAnimations calls
 * AnchorThisFrame when a close grapple has a mostly solid wall beside the player, and
 * HandleBandages counts a timer down and then fades the bandages out.
 */
using System;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Effects;
using SignsOfLife.Entities;

namespace SignsOfLife.Entities
{
    partial class PlayerEntity : RiggedEntity, IDisposable
    {
        /// <summary>
        /// Reads the input flags (HoldingDown, HoldingClimb, HoldingRun, HoldingSpace,
        /// HoldingCrouch, MovingLeft, MovingRight) and writes position, facing and animations
        /// directly. Tile coordinates are pixel positions divided by 32, the tile size used
        /// throughout this method.
        /// </summary>
        private void HandleLadder(GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            // Ghost mode drops any ladder hold and skips all ladder logic for this frame.
            if (GhostModeEnabled)
            {
                _attachedToLadder = false;
                return;
            }

            // The feet point sits 2 px above the bottom edge so that dividing by 32 gives the row
            // the feet stand in, not the row underneath. For example, Y 80 and Height 112 put the
            // bottom at 192, exactly on the row 6 boundary, while the feet point is 190 and falls
            // in row 5.
            Vector2 feetCenter = new Vector2(X + Width / 2, Y + Height - 2); //little padding
            int belowTileX = (int)(feetCenter.X / 32);
            int belowTileY = (int)(feetCenter.Y / 32);

            // Searching only happens while detached. A found ladder is only attached to if the
            // input checks further down also pass.
            if (!_attachedToLadder)
            {
                bool foundAbove = false;
                bool foundBelow = false;

                // minX..maxX cover every tile column the player's width overlaps. The leftmost
                // qualifying column wins because each search breaks on its first hit.
                int minX = (int)Math.Floor(X / 32f);
                int maxX = (int)Math.Floor((X + Width) / 32f);

                bool foundBelowFirst = false;
                // Mounting from above requires the three tiles directly under the feet row to all
                // be ladder tiles, and the target becomes the lowest of them. For example, feet in
                // row 5 checks rows 6, 7 and 8 and targets row 8.
                if (HoldingDown)
                {
                    for (int x = minX; x <= maxX; x++)
                    {
                        int ladderStartY = int.MinValue;

                        int yStart = belowTileY + 1;
                        // A negative row lies above the map, so the search stops instead of
                        // reading it.
                        if (yStart < 0) { break; }

                        Tile tileCheck = map.GetLoopedTileSafe(x, yStart);
                        // Only a ladder directly under the feet starts the three-tile check, so a
                        // ladder that begins lower down is not found.
                        if (!tileCheck.IsAir() && tileCheck.IsLadder)
                        {
                            bool foundValidLadder = true;
                            for (int y = yStart; y < yStart + 3; y++)
                            {
                                if (y >= _map.GetNumRows())
                                {
                                    foundValidLadder = false;
                                    break;
                                }

                                Tile tileCheck2 = map.GetLoopedTileSafe(x, y);
                                if (tileCheck2.IsAir() || !tileCheck2.IsLadder)
                                {
                                    foundValidLadder = false;
                                    break;
                                }
                            }

                            if (foundValidLadder)
                            {
                                // yStart + 2 is the third and lowest tile checked, so the player
                                // is lowered by about three rows during the mount from above.
                                ladderStartY = yStart + 2;
                                foundBelowFirst = true;
                            }

                            if (foundBelowFirst)
                            {
                                _ladderTile.X = x;
                                _ladderTile.Y = ladderStartY;
                                break;
                            }
                        }
                    }
                }

                // These flags mark the coming approach as a descent from above. Once attached, the
                // stepping flags also decide which side of the tile the player is steered to.
                if (foundBelowFirst)
                {
                    foundBelow = true;

                    _reachedTileDest = false;
                    _steppingUp = false;
                    _steppingDown = true;
                    _ladderFlipped = false;
                }
                else
                {
                    // Ladder near the feet: for each column, the feet row and the two rows above
                    // it are scanned. A start tile counts only if it and the two tiles above it
                    // are all ladders, so the ladder reaches at least three tiles up from there.
                    minX = (int)Math.Floor(X / 32f);
                    maxX = (int)Math.Floor((X + Width) / 32f);

                    bool foundAboveFirst = false;
                    for (int x = minX; x <= maxX; x++)
                    {
                        int ladderStartY = int.MinValue;

                        // yStart decreases, so the first valid start found is the largest row
                        // number, the lowest qualifying tile, and the yStart > ladderStartY test
                        // keeps that one. For example, feet in row 10 with a ladder in rows 6 to
                        // 10 picks row 10.
                        for (int yStart = belowTileY; yStart > belowTileY - 3; yStart--)
                        {
                            if (yStart < 0) { break; }

                            Tile tileCheck = map.GetLoopedTileSafe(x, yStart);
                            if (!tileCheck.IsAir() && tileCheck.IsLadder)
                            {
                                bool foundValidLadder = true;
                                for (int y = yStart; y > yStart - 3; y--)
                                {
                                    // A ladder that would need rows above the top of the map is
                                    // rejected.
                                    if (y < 0)
                                    {
                                        foundValidLadder = false;
                                        break;
                                    }

                                    Tile tileCheck2 = map.GetLoopedTileSafe(x, y);
                                    if (tileCheck2.IsAir() || !tileCheck2.IsLadder)
                                    {
                                        foundValidLadder = false;
                                        break;
                                    }
                                }

                                if (foundValidLadder)
                                {
                                    if (yStart > ladderStartY)
                                    {
                                        ladderStartY = yStart;
                                        foundAboveFirst = true;
                                    }
                                }
                            }
                        }

                        // The search stops at the first column that produced a valid start and
                        // does not compare columns.
                        if (foundAboveFirst)
                        {
                            _ladderTile.X = x;
                            _ladderTile.Y = ladderStartY;
                            break;
                        }
                    }

                    // Clearing all the stepping flags means the attached logic will steer the
                    // player with the normal climbing offsets.
                    if (foundAboveFirst)
                    {
                        foundAbove = true;

                        _reachedTileDest = false;
                        _steppingUp = false;
                        _steppingDown = false;
                        _ladderFlipped = false;
                    }
                }

                // Holding jump blocks attaching this frame, for both the above and the below case.
                if (!HoldingSpace)
                {
                    // foundBelow is only set when HoldingDown was already true, so this attaches
                    // as soon as a ladder below is found.
                    if (foundBelow && HoldingDown)
                    {
                        _attachedToLadder = true;

                        Tile dest = map.GetLoopedTileSafe(_ladderTile.X, _ladderTile.Y);

                        // Facing follows the target tile's Flipped flag, inverted for tiles whose
                        // data sets OverrideFlip. IsFlipped mirrors the result for drawing.
                        FacingLeft = !dest.Flipped;
                        if (dest.TileData.OverrideFlip)
                        {
                            FacingLeft = dest.Flipped;
                        }
                        IsFlipped = FacingLeft;

                        _steppingDown = true;
                        // Run held during the mount from above picks the faster version of the
                        // same mount animation.
                        if (HoldingRun)
                        {
                            _animationPlayer.TransitionToAnimation("ladderStandingMountAbove_fast", 0.25f);
                        }
                        else
                        {
                            _animationPlayer.TransitionToAnimation("ladderStandingMountAbove", 0.25f);
                        }
                    }
                    else
                    {
                        // Attaching to a ladder near the feet needs either climb or down to be
                        // held.
                        if (foundAbove)
                        {
                            if (HoldingClimb || HoldingDown)
                            {
                                _attachedToLadder = true;

                                Tile dest = map.GetLoopedTileSafe(_ladderTile.X, _ladderTile.Y);

                                FacingLeft = !dest.Flipped;
                                if (dest.TileData.OverrideFlip)
                                {
                                    FacingLeft = dest.Flipped;
                                }
                                IsFlipped = FacingLeft;

                                // A standing mount plays when the player is on the ground;
                                // otherwise a quick midair snap is used, with a shorter 0.1 blend.
                                if (IsOnGround())
                                {
                                    _animationPlayer.TransitionToAnimation("ladderStandingMountBelow", 0.25f);
                                }
                                else
                                {
                                    _animationPlayer.TransitionToAnimation("ladderMidairSnap", 0.1f);
                                }
                            }
                        }
                    }
                }
            }

            // Gravity is suspended and velocity cleared on every attached frame, so all motion
            // below is done by setting the position directly.
            if (_attachedToLadder)
            {
                IgnoreGravityThisUpdate = true;
                VelX = 0;
                VelY = 0;

                // The override animation flag and its timeout are refreshed on every attached
                // frame.
                _playingOverrideAnimation = true;
                _overrideTimeout = 50;

                // tileCenter is the target for the feet: 2 px above the bottom of _ladderTile and
                // horizontally beside it. The side depends on facing, and a descent from above
                // uses the opposite side from normal climbing. For example, tile (10, 8) gives Y
                // 286; climbing gives X 356 facing left and 313 facing right, while descending
                // gives X 315 facing left and 356 facing right.
                Vector2 tileCenter;
                if (_steppingDown)
                {
                    if (FacingLeft)
                    {
                        tileCenter = new Vector2();
                        tileCenter.X = _ladderTile.X * 32 - 5;
                        tileCenter.Y = _ladderTile.Y * 32 + 32 - 2;
                    }
                    else
                    {
                        tileCenter = new Vector2(_ladderTile.X * 32 - 7, _ladderTile.Y * 32 + 32 - 2);
                        tileCenter.X = _ladderTile.X * 32 + 36;
                        tileCenter.Y = _ladderTile.Y * 32 + 32 - 2;
                    }
                }
                else
                {
                    if (FacingLeft)
                    {
                        tileCenter = new Vector2(_ladderTile.X * 32 + 36, _ladderTile.Y * 32 + 32 - 2);
                    }
                    else
                    {
                        tileCenter = new Vector2(_ladderTile.X * 32 - 7, _ladderTile.Y * 32 + 32 - 2);
                    }
                }

                Vector2 heading;
                float speedMult;

                // Horizontal alignment measures from the display position and moves at 32 px per
                // second, snapping once the gap is smaller than one frame's step. At 60 fps that
                // step is about 0.53 px.
                Vector2 aimCenter = new Vector2(DisplayX + Width / 2, DisplayY + Height);

                float xDiff = Math.Abs(aimCenter.X - tileCenter.X);
                float distToToBeTravelled = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 32f * 1f;
                if (xDiff < distToToBeTravelled)
                {
                    // The snap puts the player's horizontal center exactly on the target X.
                    X = tileCenter.X - Width / 2;
                }
                else if (aimCenter.X < tileCenter.X)
                {
                    X += distToToBeTravelled;
                }
                else
                {
                    X -= distToToBeTravelled;
                }

                // heading is the unit direction from the feet, measured before the horizontal step
                // above, toward the target.
                heading = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(feetCenter, tileCenter));

                // The approach speed is 64 px per second times 1.5, giving 96 px/s. It becomes
                // times 8, giving 512 px/s, when the slide-down animation is fully playing with
                // run held. At 16 ms per frame that is about 1.54 px or 8.19 px.
                speedMult = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 32f * 2;
                if (HoldingRun && _animationPlayer.CurrentAnimation == "ladderSlideDown" && !_animationPlayer.Transitioning)
                {
                    speedMult *= 8;
                }
                else
                {
                    speedMult *= 1.5f;
                }

                float distance = GeomUtils.distance(feetCenter, tileCenter);
                // _aniVelY holds this frame's vertical direction for choosing an animation: -1 for
                // up, 1 for down, 0 for none. It starts at 0 on every call.
                int _aniVelY = 0;

                // Within one step of the target, the feet snap onto it if the body fits there;
                // otherwise the player falls back to the idle pose. The destination counts as
                // reached in both cases, which enables the climb and dismount checks below.
                if (distance <= speedMult)
                {
                    // The offset turns the feet target into a top-left position, centering the
                    // body on it with the bottom 2 px below the target point.
                    if (map.CanEntityFitPrecise(this, tileCenter + new Vector2(-Width / 2, -Height + 2)))
                    {
                        Pos = tileCenter + new Vector2(-Width / 2, -Height + 2);
                    }
                    else
                    {
                        if (_animationPlayer.CurrentAnimation != "ladderIdle" && !_animationPlayer.Transitioning)
                        {
                            _animationPlayer.TransitionToAnimation("ladderIdle", 0.25f);
                            tileCenter = feetCenter;
                        }
                    }

                    _reachedTileDest = true;
                }
                else
                {
                    // Gradual movement along heading only happens when neither stepping flag is
                    // set. While either flag is set, this branch does not move the player.
                    if (!_steppingUp && !_steppingDown)
                    {
                        if (map.CanEntityFitPrecise(this, Pos + speedMult * heading))
                        {
                            float prevY = Pos.Y;
                            float prevYTileScale = Pos.Y / 32;
                            Pos = Pos + speedMult * heading;
                            // The sign of the actual Y change decides _aniVelY, so a move with no
                            // vertical part leaves it at 0.
                            if (Pos.Y > prevY)
                            {
                                _aniVelY = 1;
                            }
                            else if (Pos.Y < prevY)
                            {
                                _aniVelY = -1;
                            }
                            float scaledDist = (Pos.Y / 32);
                        }
                        else
                        {
                            // When the body cannot fit one step closer, the player stays in place
                            // and shows the idle pose.
                            if (_animationPlayer.CurrentAnimation != "ladderIdle" && !_animationPlayer.Transitioning)
                            {
                                _animationPlayer.TransitionToAnimation("ladderIdle", 0.25f);
                                tileCenter = feetCenter;
                            }
                        }
                    }
                }

                // During a step-up dismount, Y is pinned on every frame so the bottom edge sits 3
                // px below the bottom edge of _ladderTile. For example, row 8 with Height 112
                // gives Y 179.
                if (_steppingUp)
                {
                    Y = (_ladderTile.Y + 1) * 32 - Height + 3;
                }

                // New climb or dismount decisions are made only after the current target is
                // reached and while no mount animation is playing. So held input advances at most
                // one tile per arrival.
                if (_attachedToLadder && _reachedTileDest && !_steppingUp) //check to see if we need an animation
                {
                    if (_animationPlayer.CurrentAnimation != "ladderStandingMountBelow" && _animationPlayer.TransitionAnimation != "ladderStandingMountBelow")
                    {
                        if (_animationPlayer.CurrentAnimation != "ladderMidairSnap" && _animationPlayer.TransitionAnimation != "ladderMidairSnap")
                        {
                            if (_animationPlayer.CurrentAnimation != "ladderStandingMountAbove" && _animationPlayer.CurrentAnimation != "ladderStandingMountAbove_fast")
                            {
                                if (HoldingClimb)
                                {
                                    #region check for dismounts
                                    // An air tile three rows above the target means the top of the
                                    // ladder is close, so the code tries to dismount over the top
                                    // instead of climbing further.
                                    if (map.GetLoopedTileSafe(_ladderTile.X, _ladderTile.Y - 3).IsAir())
                                    {
                                        #region check if we can dismount by jumping up
                                        // Three top-left candidates are tried in order: one column
                                        // out beside the ladder, over the ladder column itself,
                                        // then one column out but lower, checked with the extra
                                        // arguments 59 and false. Each matches its own dismount
                                        // animation, and the side follows FacingLeft.
                                        Vector2 dismountAbove;
                                        Vector2 dismountAbovePlatform;
                                        Vector2 dismountAboveFrontPlatform;
                                        if (FacingLeft)
                                        {
                                            // For example, ladder tile (10, 8) facing left gives
                                            // (288, 80): one column to the left and 112 px above
                                            // the top of row 6.
                                            dismountAbove = new Vector2((_ladderTile.X - 1) * 32, (_ladderTile.Y - 2) * 32 - 112);
                                        }
                                        else
                                        {
                                            dismountAbove = new Vector2((_ladderTile.X + 2) * 32 - this.Width - 1, (_ladderTile.Y - 2) * 32 - 112);
                                        }

                                        if (FacingLeft)
                                        {
                                            dismountAbovePlatform = new Vector2((_ladderTile.X) * 32, (_ladderTile.Y - 2) * 32 - 112);
                                        }
                                        else
                                        {
                                            dismountAbovePlatform = new Vector2((_ladderTile.X + 1) * 32 - this.Width - 1, (_ladderTile.Y - 2) * 32 - 112);
                                        }

                                        if (FacingLeft)
                                        {
                                            dismountAboveFrontPlatform = new Vector2((_ladderTile.X - 1) * 32, (_ladderTile.Y - 2) * 32 - 59);
                                        }
                                        else
                                        {
                                            dismountAboveFrontPlatform = new Vector2((_ladderTile.X + 2) * 32 - this.Width - 1, (_ladderTile.Y - 2) * 32 - 59);
                                        }

                                        // The first candidate that fits decides the animation. Run
                                        // held gives the fast version only for the plain above
                                        // dismount.
                                        if (map.CanEntityFitPrecise(this, dismountAbove))
                                        {
                                            if (HoldingRun)
                                            {
                                                _steppingUpAnim = "ladderStandingDismountAbove_fast";
                                            }
                                            else
                                            {
                                                _steppingUpAnim = "ladderStandingDismountAbove";
                                            }
                                        }
                                        else if (map.CanEntityFitPrecise(this, dismountAbovePlatform))
                                        {
                                            _steppingUpAnim = "ladderStandingDismountAbovePlatform";
                                        } else if (map.CanEntityFitPrecise(this, dismountAboveFrontPlatform, 59, false))
                                        {
                                            _steppingUpAnim = "ladderCrouchingDismountAbove";
                                        }
                                        else
                                        {
                                            // When no candidate fits, the method ends here for
                                            // this frame. This also skips the animation update and
                                            // the jump and crouch release checks below.
                                            return;
                                        }

                                        // Starts the step-up. Y is set 3 px higher than the
                                        // per-frame pin above, which takes over from the next
                                        // call.
                                        _reachedTileDest = false;
                                        _steppingUp = true;
                                        Y = (_ladderTile.Y + 1) * 32 - Height;
                                        #endregion
                                    }
                                    else
                                    {
                                        // Otherwise the player climbs one tile, provided none of
                                        // the four rows above the target holds a solid tile that
                                        // is not a ladder. Air rows are allowed.
                                        bool canContinue = true;
                                        for(int y = _ladderTile.Y - 1; y >= _ladderTile.Y - 4; y--)
                                        {
                                            Tile ladderTileAbove = map.GetLoopedTileSafe(_ladderTile.X, y);
                                            if (!ladderTileAbove.IsAir())
                                            {
                                                if (ladderTileAbove.IsAir() || !ladderTileAbove.IsLadder)
                                                {
                                                    canContinue = false;
                                                }
                                            }
                                        }
                                        if (canContinue)
                                        {
                                            // Moving the target up a row clears _reachedTileDest,
                                            // and _aniVelY = -1 picks the climbing-up animation in
                                            // this same frame.
                                            _ladderTile.Y -= 1;
                                            _reachedTileDest = false;
                                            _aniVelY = -1;
                                        }
                                    }
                                    #endregion
                                }
                                else if (HoldingDown || MovingLeft || MovingRight)
                                {
                                    // Down or sideways input is ignored while the below-dismount
                                    // animation is playing or being blended to.
                                    if (_animationPlayer.CurrentAnimation != "ladderDismountBelow" && _animationPlayer.TransitionAnimation != "ladderDismountBelow")
                                    {
                                        Tile tileBelow = map.GetLoopedTileSafe(_ladderTile.X, _ladderTile.Y + 1);
                                        // Down alone continues down when the next tile is a
                                        // ladder. When that tile is solid instead, the player
                                        // dismounts onto it, provided the body fits at the
                                        // destination.
                                        if (!MovingLeft && !MovingRight)
                                        {
                                            if (!tileBelow.IsAir() && tileBelow.IsLadder)
                                            {
                                                _ladderTile.Y += 1;
                                                _reachedTileDest = false;
                                                _aniVelY = 1;
                                            }
                                            else if (!tileBelow.IsAir())
                                            {
                                                Vector2 dest = Vector2.Zero;

                                                if (FacingLeft)
                                                {
                                                    // The destination top-left puts the body 112 px
                                                    // above the top of the tile under the ladder. For
                                                    // example, tile (10, 8) with Width 40 gives (320,
                                                    // 176) facing left and (279, 176) otherwise.
                                                    dest = new Vector2(_ladderTile.X * 32, (_ladderTile.Y + 1) * 32 - 112);
                                                }
                                                else
                                                {
                                                    dest = new Vector2(_ladderTile.X * 32 - this.Width - 1, (_ladderTile.Y + 1) * 32 - 112);
                                                }

                                                // If the body does not fit, nothing happens and the
                                                // player stays on the ladder at the bottom tile.
                                                if (map.CanEntityFitPrecise(this, dest))
                                                {
                                                    _animationPlayer.TransitionToAnimation("ladderDismountBelow", 0.3f);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Sideways input only counts when it points opposite
                                            // the current facing. It also needs the tile below the
                                            // ladder to be non-air, and the tile below on the side
                                            // of the movement to be an UpThrough tile.
                                            if ((MovingLeft && !FacingLeft) || (MovingRight && FacingLeft))
                                            {
                                                if (!tileBelow.IsAir())
                                                {
                                                    bool actuallyCanAttempt = false;
                                                    if (FacingLeft)
                                                    {
                                                        Tile tileBehindB = map.GetLoopedTileSafe(_ladderTile.X + 1, _ladderTile.Y + 1);
                                                        if (!tileBehindB.IsAir() && tileBehindB.UpThrough)
                                                        {
                                                            actuallyCanAttempt = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Tile tileBehindB = map.GetLoopedTileSafe(_ladderTile.X - 1, _ladderTile.Y + 1);
                                                        if (!tileBehindB.IsAir() && tileBehindB.UpThrough)
                                                        {
                                                            actuallyCanAttempt = true;
                                                        }
                                                    }

                                                    // The sideways dismount uses the same destination
                                                    // and fit test as the down-only dismount.
                                                    if (actuallyCanAttempt)
                                                    {
                                                        Vector2 dest = Vector2.Zero;

                                                        if (FacingLeft)
                                                        {
                                                            dest = new Vector2(_ladderTile.X * 32, (_ladderTile.Y + 1) * 32 - 112);
                                                        }
                                                        else
                                                        {
                                                            dest = new Vector2(_ladderTile.X * 32 - this.Width - 1, (_ladderTile.Y + 1) * 32 - 112);
                                                        }

                                                        if (map.CanEntityFitPrecise(this, dest))
                                                        {
                                                            _animationPlayer.TransitionToAnimation("ladderDismountBelow", 0.3f);
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The step-up plays the chosen dismount animation, starting it directly once
                // nothing is mid-transition and it is not already current.
                if (_steppingUp)
                {
                    if (_animationPlayer.CurrentAnimation != _steppingUpAnim && !_animationPlayer.Transitioning)
                    {
                        _animationPlayer.StartAnimation(_steppingUpAnim, true);
                    }
                }
                else if (_animationPlayer.CurrentAnimation != "ladderStandingMountBelow" && _animationPlayer.CurrentAnimation != "ladderMidairSnap"
                    && _animationPlayer.CurrentAnimation != "ladderStandingMountAbove" && _animationPlayer.CurrentAnimation != "ladderStandingMountAbove_fast" && _animationPlayer.CurrentAnimation != "ladderDismountBelow")
                {
                    // Climbing animations are only chosen outside transitions, and never over the
                    // mount or below-dismount animations. ladderUp, ladderDown or ladderSlideDown
                    // plays while heading to a new target, and ladderIdle plays otherwise. From
                    // idle the new clip starts directly; from anything else it blends with 0.3.
                    if (!_animationPlayer.Transitioning)
                    {
                        if (_aniVelY == -1 && !_reachedTileDest)
                        {
                            if (_animationPlayer.CurrentAnimation != "ladderUp" && !_animationPlayer.Transitioning)
                            {
                                if (_animationPlayer.CurrentAnimation == "ladderIdle")
                                {
                                    _animationPlayer.StartAnimation("ladderUp", true);
                                }
                                else
                                {
                                    _animationPlayer.TransitionToAnimation("ladderUp", 0.3f);
                                }
                            }
                        }
                        else if (_aniVelY == 1 && !_reachedTileDest)
                        {
                            // When run is held while going down, the player slides instead, with a
                            // short 0.05 blend.
                            if (HoldingRun)
                            {
                                if (_animationPlayer.CurrentAnimation != "ladderSlideDown" && !_animationPlayer.Transitioning)
                                {
                                    if (_animationPlayer.CurrentAnimation == "ladderSlideDown")
                                    {
                                        _animationPlayer.StartAnimation("ladderSlideDown", true);
                                    }
                                    else
                                    {
                                        _animationPlayer.TransitionToAnimation("ladderSlideDown", 0.05f);
                                    }
                                }
                            }
                            else
                            {
                                if (_animationPlayer.CurrentAnimation != "ladderDown" && !_animationPlayer.Transitioning)
                                {
                                    if (_animationPlayer.CurrentAnimation == "ladderIdle")
                                    {
                                        _animationPlayer.StartAnimation("ladderDown", true);
                                    }
                                    else
                                    {
                                        _animationPlayer.TransitionToAnimation("ladderDown", 0.3f);
                                    }
                                }

                            }

                        }
                        else
                        {
                            // No vertical movement this frame, or the target already reached,
                            // settles into the idle pose.
                            if (_animationPlayer.CurrentAnimation != "ladderIdle" && !_animationPlayer.Transitioning)
                            {
                                _animationPlayer.TransitionToAnimation("ladderIdle", 0.25f);

                            }
                        }
                    }
                }
            }

            // Jump detaches the player and jumps immediately. Both release checks come after the
            // attached logic, so that logic has already run this frame.
            if (_attachedToLadder && HoldingSpace)
            {
                _attachedToLadder = false;
                this.ImmediateJump();
            }

            // Crouch just lets go; gravity is no longer suppressed once _attachedToLadder is
            // false.
            if (_attachedToLadder && HoldingCrouch)
            {
                _attachedToLadder = false;
            }
        }

        /// <summary>
        /// Holds the player against a wall for the grapple. Side LEFT makes the player face right
        /// with Direction 1; any other side makes the player face left with Direction -1.
        /// </summary>
        void AnchorThisFrame(BoxSide side)
        {
            // The animation is only started if it is neither current nor being blended to, so
            // calling this every frame does not restart it.
            if (_animationPlayer.CurrentAnimation != "grappleAnchorWall" && _animationPlayer.TransitionAnimation != "grappleAnchorWall")
            {
                _animationPlayer.TransitionToAnimation("grappleAnchorWall", 0.25f);
            }
            this.IsMounted = true;
            // _overrideTimeout is only raised to 100, never lowered, so a longer timeout already
            // running is kept.
            if (_overrideTimeout < 100)
            {
                _overrideTimeout = 100;
            }

            if (side == BoxSide.LEFT)
            {
                IsFlipped = false;
                Direction = 1;
                FacingLeft = false;
            }
            else
            {
                IsFlipped = true;
                Direction = -1;
                FacingLeft = true;
            }

            // _anchorTimeMS is reset to 100 on every call, so the anchor holds as long as this
            // keeps being called.
            _anchorTimeMS = 100;
        }

        /// <summary>
        /// Only acts while a grapple laser exists and is grappling. It chooses between anchoring to
        /// a wall and the airborne suspend poses.
        /// </summary>
        void HandleGrappleAnimations()
        {
            if (_grappleLaser != null)
            {
                if (_grappleLaser.IsGrappling)
                {
                    // One sample per full 32 px row of the player's height, using integer
                    // division. For example, Height 112 gives 3 rows, sampled at 16, 48 and 80 px
                    // above the bottom.
                    int numRows = Height / 32;

                    bool anchored = false;

                    int numEmpty = 0;
                    // With the player on the LEFT side, the samples are taken 16 px beyond the
                    // right edge; the RIGHT branch mirrors this on the left.
                    if (_grappleLaser._sidePlayerOn == BoxSide.LEFT)
                    {
                        if (_grappleLaser._isClose)
                        {
                            
                            for (int i = 0; i < numRows; i++)
                            {
                                Vector2 check = new Vector2(X + Width + 16, Y + Height - i * 32 - (32.0f / 2.0f));
                                Tile tile = _map.GetTileAtPoint(check);
                                if (tile.IsAir())
                                {
                                    numEmpty++;
                                }
                            }

                            // At most one air sample counts as a wall, so with 3 rows two solid
                            // tiles are enough to anchor.
                            if (numEmpty <= 1)
                            {
                                AnchorThisFrame(BoxSide.RIGHT);
                                anchored = true;
                            }
                        }
                    }
                    else if (_grappleLaser._sidePlayerOn == BoxSide.RIGHT)
                    {
                        if (_grappleLaser._isClose)
                        {

                            for (int i = 0; i < numRows; i++)
                            {
                                Vector2 check = new Vector2(X + 0 - 16, Y + Height - i * 32 - (32.0f / 2.0f));
                                Tile tile = _map.GetTileAtPoint(check);
                                if (tile.IsAir())
                                {
                                    numEmpty++;
                                }
                            }


                            if (numEmpty <= 1)
                            {
                                AnchorThisFrame(BoxSide.LEFT);
                                anchored = true;
                            }
                        }
                    }

                    // When not anchored and off the ground, the ascend pose plays while moving up
                    // (VelY < 0). The descend pose plays otherwise, including when VelY is 0.
                    if (!anchored && !IsOnGround())
                    {
                        if (VelY < 0)
                        {
                            if (_animationPlayer.CurrentAnimation != "suspendAscend" && _animationPlayer.TransitionAnimation != "suspendAscend")
                            {
                                _animationPlayer.TransitionToAnimation("suspendAscend", 0.25f);
                            }
                        }
                        else
                        {
                            if (_animationPlayer.CurrentAnimation != "suspendDescend" && _animationPlayer.TransitionAnimation != "suspendDescend")
                            {
                                _animationPlayer.TransitionToAnimation("suspendDescend", 0.25f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While _curBandageTime in milliseconds is positive, alpha is held at 1. After it runs
        /// out, alpha drops by 1 per second, so the fade takes one second. Reaching 0 clears all
        /// three bandage flags. The fade can begin in the same call in which the timer crosses
        /// zero.
        /// </summary>
        public void HandleBandages(GameTime gameTime)
        {
            if (_curBandageTime > 0.0d)
            {
                _bandageAlpha = 1.0f;
                _curBandageTime -= gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            if (_curBandageTime <= 0.0d && _bandageAlpha > 0.0f)
            {
                // The alpha is clamped to 0 before the flags are cleared, so it never ends up
                // negative.
                _bandageAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);
                if (_bandageAlpha <= 0.0f)
                {
                    _bandageAlpha = 0.0f;
                    _torsoBandaged = false;
                    _thighBandaged = false;
                    _upperArmBandaged = false;
                }
            }
        }

        /// <summary>
        /// Returns HoldRotation turned back a quarter turn, plus a half turn when not flipped. For
        /// example, a HoldRotation of π/2 gives 0 when flipped and π otherwise.
        /// </summary>
        public float GetHoldAngle()
        {
            float val = HoldRotation - (float)(Math.PI / 2);
            if (!IsFlipped)
            {
                val += (float)Math.PI;
            }
            return val;
        }

        void UpdateChaseCamera(GameTime gameTime)
        {
            
        }
    }
}
