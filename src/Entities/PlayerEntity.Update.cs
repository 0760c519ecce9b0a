/*
 * Advances one player character by one frame, covering both the local player and remote copies
 * driven over the network. The first part always runs: frame timers, the death and respawn overlay
 * and particles, the backpack pose, gravity, the run and walk play speed, the hiding check and
 * network relevance. If _freezeInPlaceTime is positive the method returns there, and everything
 * after it waits until the freeze runs out. The frozen part covers the rolls and kicks, melee
 * hits, local-or-remote input, held-item swaps and base.Update. After base.Update come platform
 * landing, the older animation state machine, equipment updates, energy, battery, stamina and
 * fullness bookkeeping, tutorial dialogue, pets and the tool handlers. Much of the frame talks
 * through shared state: _animationPlayer, _height (112 standing, 59 crouched), _meleeCollisions,
 * _playingOverrideAnimation with _overrideTimeout, and the held-item fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Linq;
using SignsOfLife.Audio;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities.Bosses;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Equipment;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Spriter;
using SignsOfLife.Steam;
using SignsOfLife.Tiles;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities
{
    internal partial class PlayerEntity : RiggedEntity, IDisposable
    {
        /// <summary>
        /// The order of steps matters. Timers and visual state come before the freeze check.
        /// Movement, melee and the held-item swap come before base.Update. The animation choice
        /// comes after base.Update, because it reads ground state and velocity as base.Update left
        /// them. Resource bookkeeping and tool handlers come last.
        /// </summary>
        public override void Update(GameTime gameTime, Map map)
        {
            // These four calls sit above the freeze return, so the minimap, config values, camera
            // and extra status-effect behaviour keep updating while the player is frozen in place.
            Minimap.Update(gameTime);
            UpdateConfigValues();
            UpdateChaseCamera(gameTime);
            UpdateAdditionalStatusEffectBehavior(gameTime);

            // This aim-limit timer counts down in milliseconds. It is not clamped, so it can end
            // slightly below zero, and only "greater than zero" is ever tested.
            if (_limitedAimAngleTime > 0f)
            {
                _limitedAimAngleTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            //  Pick the idle animation for the current state
            if (IsExhausted())
            {
                // _idleString is chosen first because the rest of the frame compares against it
                // and transitions to it. An exhausted player therefore settles into, and is judged
                // against, the exhausted idle animation in this same frame.
                _idleString = _defaultIdleExhaustedString;
            }
            else
            {
                _idleString = _defaultIdleString;
            }

            // This value is written every frame, so any other value put into it elsewhere lasts at
            // most until the next call.
            EXHAUSTED_WALK_SPEED = 0.175f;

            //  Handle exhausted timer
            if (_staminaExhaustTimeMS > 0f)
            {
                // The exhaustion timer counts down by the frame time and may step below zero.
                // Nothing here clamps it or acts when it expires.
                _staminaExhaustTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            // Handle stamina regen delay
            if (_staminaRegenDelayTimeMS > 0f)
            {
                // The stamina-regen delay counts down the same way. The stamina regen near the end
                // of the method is skipped while IsInStaminaRegenDelay() reports a delay.
                _staminaRegenDelayTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            if (Dying && _respawningXenolith)
            {
                // The overlay is only driven during the last 3000 ms of _dieTimeRemaining. It
                // ramps linearly from 0 to 1. For example, 1500 ms left gives 1 - 1500/3000 = 0.5,
                // and 0 ms left gives 1.
                int deathTimeTotal = 3000;
                if (_dieTimeRemaining < deathTimeTotal)
                {
                    // This hold time is reset to 2000 ms on every dying frame. After death ends,
                    // the overlay therefore stays fully visible for two seconds before the fade
                    // branch below starts to lower it.
                    _overlayShowTimeMS = 2000f;
                    _xenolithDeathOverlayPercent = 1f - (float)_dieTimeRemaining / deathTimeTotal;

                    //  The active xenolith dying effect
                    Vector2 bonePosRel;

                    // Three persistent effects are re-triggered every frame, each under its own
                    // id, at the pelvis, front lower leg and head bones, so the dissolve follows
                    // the body as it moves.
                    bonePosRel = GetGlobalBonePosition("man_pelvis", Vector2.Zero);
                    ParticleHandler.TriggerManagedPersistent(
                        _pIDXenolithPlayerDeath0,
                        "ParticleEffects/xenolith_active_playerDeath", bonePosRel, ParticleDepth.OVER_LIGHTING);

                    bonePosRel = GetGlobalBonePosition("man_lowerleg_front", Vector2.Zero);
                    ParticleHandler.TriggerManagedPersistent(
                        _pIDXenolithPlayerDeath1,
                        "ParticleEffects/xenolith_active_playerDeath", bonePosRel, ParticleDepth.OVER_LIGHTING);

                    bonePosRel = GetGlobalBonePosition("man_head", Vector2.Zero);
                    ParticleHandler.TriggerManagedPersistent(
                        _pIDXenolithPlayerDeath2,
                        "ParticleEffects/xenolith_active_playerDeath", bonePosRel, ParticleDepth.OVER_LIGHTING);
                }
            }
            else if (_xenolithDeathOverlayPercent > 0f)
            {
                // Re-arming the respawn-particle timer on every frame of the fade keeps the
                // appearing effect alive until 250 ms after the overlay reaches zero.
                _respawnParticleTimeMS = 250f;
                if (_overlayShowTimeMS > 0f)
                {
                    // The hold counts down first; the overlay percent only starts to drop once the
                    // hold reaches zero.
                    _overlayShowTimeMS -= gameTime.ElapsedGameTime.Milliseconds;
                }
                else
                {
                    // The overlay falls by one unit per 1000 ms of frame time, so a full overlay
                    // of 1 fades out in about one second after the hold, and it is clamped at 0.
                    _xenolithDeathOverlayPercent -= (float)(gameTime.ElapsedGameTime.Milliseconds / 1000f);
                    if (_xenolithDeathOverlayPercent < 0f)
                    {
                        _xenolithDeathOverlayPercent = 0f;
                    }
                }
            }

            if (_respawnParticleTimeMS > 0f)
            {
                // While the timer runs, the respawn effect is re-triggered at the bottom centre of
                // the bounds (X + Width/2, Y + Height).
                _respawnParticleTimeMS -= gameTime.ElapsedGameTime.Milliseconds;
                //  The active xenolith appearing effect
                ParticleHandler.TriggerManagedPersistent(
                    _pIDXenolithRespawned,
                    "ParticleEffects/xenolith_respawn", Pos + new Vector2(Width / 2, Height), ParticleDepth.OVER_LIGHTING);
            }

            // This is the HUD element under the mouse cursor; null means the cursor is not over
            // any HUD element. It decides below whether the character enters or leaves the
            // backpack pose.
            UIElement hoveringOverUIElement = SpaceGame._hud
                .getUIElementAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);

            //  Going to the backpack animation
            if (this == SpaceGame._playerEntity)
            {
                //  Going to the backpack animation
                if (_animationPlayer.CurrentAnimation != "backpack"
                    && _animationPlayer.CurrentAnimation != "backpackEnter"
                    && _animationPlayer.CurrentAnimation != "backpackExit"
                    && !_animationPlayer.Transitioning

                    && _animationPlayer.CurrentAnimation == _idleString
                    && hoveringOverUIElement != null
                    && HeldItem == null
                )
                {
                    // The backpack pose only starts for SpaceGame._playerEntity when it is
                    // standing in its idle animation, not blending, has empty hands and the cursor
                    // is over the HUD, so remote players never enter it here.
                    _animationPlayer.TransitionToAnimation("backpackEnter", 0.25f);
                }
            }

            //  Keep the head matching the animation while going into the backpack
            if (_animationPlayer.TransitionAnimation == "backpack"
                || _animationPlayer.TransitionAnimation == "backpackEnter")
            {
                // _headMatchAnimationTime is re-armed to 100 ms on every frame spent entering or
                // in the backpack pose. It only drops to zero after the pose ends, because the
                // countdown further down runs once per frame, after the freeze check.
                _headMatchAnimationTime = 100;
            }
            if (_animationPlayer.CurrentAnimation == "backpack" || _animationPlayer.CurrentAnimation == "backpackEnter")
            {
                if (!_animationPlayer.Transitioning)
                {
                    _headMatchAnimationTime = 100;

                    //  If the player is holding something, exit the backpack
                    if (HeldItem != null)
                    {
                        // Leaving the backpack is checked only once the blend has finished.
                        // Picking up an item returns straight to idle, while moving the cursor off
                        // the HUD plays the backpackExit animation instead.
                        _animationPlayer.TransitionToAnimation(_idleString, 0.25f);
                    }
                    else if (hoveringOverUIElement == null)
                    {
                        _animationPlayer.TransitionToAnimation("backpackExit", 0.25f);
                    }
                }
            }

            // The minimum jump height is written every frame, so other code that changes it only
            // lasts until the next call.
            MinJumpHeight = 7f;

            //  Handle gravity out in space
            if (map.MapGenType == MapGenType.STARTING_ASTEROID
                && _map.GetFlagValue("LANDED_ON_ASTEROID"))
            {
                // Gravity is written every frame from the map. The starting asteroid uses 0.25
                // once the map's LANDED_ON_ASTEROID flag is set; every other case uses 0.45. The
                // map type comes from the map parameter, but the flag is read from _map.
                Physics.NORMAL_GRAVITY = 0.25f;
            }
            else
            {
                Physics.NORMAL_GRAVITY = 0.45f;
            }

            if (_mapToggledOn && _wristScanner != null)
            {
                // The wrist scanner only emits map data while the map toggle is on and a scanner
                // exists.
                _wristScanner.EmitMap(gameTime, this);
            }

            HandleBandages(gameTime);

            if (GameInput.ControlState == ControlState.GAMEPAD)
            {
                // When gamepad control is active, a temporary "Gamepad" label is drawn at the
                // character's centre every frame.
                Graphics.AddTemporaryDrawLabel(CurGlobalCenter, "Gamepad");
            }

            if (_anchorTimeMS > 0)
            {
                // The anchor timer counts down in whole-millisecond steps and may end below zero.
                _anchorTimeMS -= gameTime.ElapsedGameTime.Milliseconds;
            }

            UpdateLasers();

            HandleLadder(gameTime, map);


            HandleAutoPickup();


            HandleGrappleAnimations();

            if ((_animationPlayer.CurrentAnimation == "run" ||
                 _animationPlayer.CurrentAnimation == "runBack")
                && !_animationPlayer.Transitioning)
            {
                // Run animations are paced by horizontal speed divided by 7.5 and clamped to the
                // range 0.75 to 1.25. For example, |VelX| = 6 gives 0.8, |VelX| = 3 gives 0.4
                // raised to 0.75, and |VelX| = 12 gives 1.6 capped at 1.25.
                float curSpeed = (float) Math.Abs(Velocity.X);
                float playModifier = curSpeed / 7.5f;
                _animationPlayer.PlaySpeedMultiplier =
                    Math.Max(Math.Min(1.25f, playModifier), 0.75f);
            }

            else if ((_animationPlayer.CurrentAnimation == "walk" ||
                      _animationPlayer.CurrentAnimation == "walkExhausted" ||
                      _animationPlayer.CurrentAnimation == "walkBack")
                     && !_animationPlayer.Transitioning)
            {
                // Walk animations use |VelX| / 2.6 with no clamp. |VelX| = 1.3 plays at half
                // speed, and a standing walk at 0 speed freezes the animation. When
                // _newAnimationSystem is false, the block after base.Update writes the multiplier
                // again in the same frame.
                float curSpeed = (float) Math.Abs(Velocity.X);
                float playModifier = curSpeed / 2.6f;
                _animationPlayer.PlaySpeedMultiplier = playModifier;
            }

            else
            {
                _animationPlayer.PlaySpeedMultiplier = 1f;
            }

            HandleProjectileRepulsor(gameTime, map);

            // _curEffect is cleared and then set to the optical-camo shader if any active status
            // effect is OPTICAL_CAMO, so the camo drawing stops in the first frame after the
            // effect is removed.
            _curEffect = null;
            foreach (StatusEffect statusEffect in _statusEffects)
            {
                if (statusEffect.EffectType == StatusEffectType.OPTICAL_CAMO)
                {
                    _curEffect = Graphics.OpticalCamoFX;
                }
            }

            // The trajectory preview list is emptied every frame, so points added in earlier
            // frames do not pile up.
            _previewTrajectoryPoints.Clear();

            // CurChunk is read below by the hiding, elevator, melee and platform checks. Every one
            // of those uses tests it for null first.
            GetCurChunk();

            // The hiding check only runs once the timer reaches _maxCheckHidingTimeMS. In between,
            // IsHiding keeps its last result.
            _curCheckHidingTimeMS += gameTime.ElapsedGameTime.Milliseconds;
            if (_curCheckHidingTimeMS >= _maxCheckHidingTimeMS)
            {
                _curCheckHidingTimeMS = 0;
                // IsHiding is cleared on each check and set again only if the player is crouched
                // within 64 units of a TallGrass entity among the chunk's nearby mobs. The first
                // match ends the search.
                IsHiding = false;

                if (isCrouched && CurChunk != null)
                {
                    foreach (LivingEntity entity in CurChunk.NearbyMobs)
                    {
                        if (entity is TallGrass && GeomUtils.isWithin(
                            entity.CurGlobalCenter, CurGlobalCenter, 64f))
                        {
                            IsHiding = true;
                            break;
                        }
                    }
                }
            }

            UpdateScreenBounds();

            UpdateChatLines(gameTime);

            if (IsLocalPlayer)
            {
                // The local player is always marked relevant, so it is never culled. Remote
                // players work out their relevance in HandleNetworkRelevance.
                IsRelevantNetworked = true;
            }
            else
            {
                HandleNetworkRelevance();
            }

            if (_freezeInPlaceTime > 0)
            {
                // While frozen, the timer drops by the whole frame time and the method returns.
                // Everything below is skipped for that frame: network sending, rolling, melee,
                // input, base.Update, equipment, energy and stamina.
                _freezeInPlaceTime -= (int) gameTime.ElapsedGameTime.TotalMilliseconds;
                return;
            }

            if (IsLocalPlayer)
            {
                // Only the local player runs HandleNetwork, and only when not frozen.
                HandleNetwork(gameTime);
            }

            if (_curDamageTileCooldownTime > 0)
            {
                // The cooldown between damage-tile hits counts down by the frame time.
                _curDamageTileCooldownTime -= gameTime.ElapsedGameTime.Milliseconds;
            }

            HandleOrePips(gameTime);

            if (_overrideTimeout > 0)
            {
                // _overrideTimeout caps every override animation. Kicks, leaving a chair and
                // standing up set it to 1500 ms, and recallExit sets 3000 ms. When it runs out,
                // the override flag and the mount are cleared and movement returns to NORMAL, even
                // if the animation has not finished.
                _overrideTimeout -= gameTime.ElapsedGameTime.Milliseconds;

                if (_overrideTimeout <= 0)
                {
                    _playingOverrideAnimation = false;
                    IsMounted = false;
                    MovementState = MovementState.NORMAL;
                }
            }

            #region CollisionCheck

            // The probe point sits 16 units below the centre of the feet. An elevator catches the
            // player only while falling (VelY > 0) with the probe below the elevator's top. Y is
            // then set so the feet rest on it; for example, e.Y = 500 with Height 112 puts Y at
            // 388, and DisplayY moves with it so there is no visual lag.
            var bottomOffset = 16f;
            Vector2 movePointCenter = new Vector2(X + Width / 2, Y + Height + bottomOffset);
            if (CurChunk != null)
            {
                foreach (Chunk chunk in CurChunk.NearbyChunks)
                {
                    foreach (Elevator e in chunk.Elevators)
                    {
                        if (e.IsAtPointInWorld(map, movePointCenter) && VelY > 0 &&
                            movePointCenter.Y > e.Y)
                        {
                            Y = e.Y - Height;
                            DisplayY = Y;
                        }
                    }
                }
            }

            if (CenteringHeadMS > 0)
            {
                // These head- and hold-centering timers and the head-match timer count down in
                // whole-millisecond steps. Code that arms them keeps re-arming them each frame for
                // as long as the effect should last.
                CenteringHeadMS -= gameTime.ElapsedGameTime.Milliseconds;
            }

            if (CenteringHoldMS > 0)
            {
                CenteringHoldMS -= gameTime.ElapsedGameTime.Milliseconds;
            }

            if (_headMatchAnimationTime > 0)
            {
                _headMatchAnimationTime -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // _justHitRig is cleared every frame, so it only reports a rig hit that happens later
            // in this same frame.
            _justHitRig = false;

            SpaceGame.GetCamera().ScreenToWorld(
                new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y));
            // Equipment updates before the inventory's dirty flag is cleared, so anything reacting
            // to inventory changes in Equipment.Update still sees the flag set.
            Equipment.Update(gameTime);

            if (_inventory.dirty)
            {
                _inventory.UnDirty();
            }

            if (_rolltimer > 0)
            {
                // The roll ends on the frame its timer reaches zero or below.
                _rolltimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (_rolltimer <= 0)
                {
                    _rolling = false;
                }
            }

            if (_rolling && _rolltimer > 0)
            {
                // The roll's speed curve comes from the fraction of roll time left, capped at 1.
                // For the first half of the roll the status-effect DodgeSpeedMod is used. In the
                // second half it is replaced by scalar / 0.5, a linear slowdown to zero. For
                // example, with _rollTime 400 and 100 ms left, scalar is 0.25 and speedMod is 0.5,
                // so a normal-load roll moves at 5 units per frame.
                float scalar = (float) _rolltimer / (float) _rollTime;
                if (scalar > 1)
                {
                    scalar = 1;
                }

                float speedMod = LivingEntityStatusEffects.DodgeSpeedMod;

                if (scalar < 0.5f)
                {
                    speedMod = scalar / 0.5f;
                }

                // The roll sets horizontal velocity outright: 10 units for normal load and 8 for
                // heavy, signed by direction. Any other EncumberedState leaves VelX unchanged, so
                // a roll in that state keeps whatever velocity it already had.
                if (_dodgeright)
                {
                    switch (Equipment.EncumberedState)
                    {
                        case EncumberedState.NORMAL:
                            VelX = 10f * speedMod;
                            break;
                        case EncumberedState.HEAVY:
                            VelX = 8f * speedMod;
                            break;
                    }
                }

                if (!_dodgeright)
                {
                    switch (Equipment.EncumberedState)
                    {
                        case EncumberedState.NORMAL:
                            VelX = -10f * speedMod;
                            break;
                        case EncumberedState.HEAVY:
                            VelX = -8f * speedMod;
                            break;
                    }
                }
            }

            // The gravity modifier is reset to 1 before anything else in the frame can change it.
            _gravityMod = 1f;

            if (_bounceImmuneTime > 0)
            {
                _bounceImmuneTime -= gameTime.ElapsedGameTime.Milliseconds;
            }


            // The position before movement is kept so HandleItemCollisions, after base.Update, can
            // test the whole path from the old position to the new one.
            Vector2 lastPos = new Vector2(X, Y);

            //  Kicking
            if (!_newAnimationSystem)
            {
                if (!_playingOverrideAnimation && MovementState == MovementState.NORMAL
                    && CurVehicle == null)
                {
                    // A held item that overrides melee gets start, update and stop calls.
                    // _doingMelee tracks the press so MeleeAttackStart runs once per press,
                    // MeleeAttackUpdate runs on every frame the kick stays held, and
                    // MeleeAttackStop runs once on release.
                    if (HeldItem != null && HeldItem.OverrideMelee)
                    {
                        if (HoldingKick)
                        {
                            if (!_doingMelee)
                            {
                                HeldItem.MeleeAttackStart(this);
                                _doingMelee = true;
                            }
                            else
                            {
                                HeldItem.MeleeAttackUpdate(gameTime, this);
                            }
                        }
                        else
                        {
                            if (_doingMelee)
                            {
                                _doingMelee = false;
                                HeldItem.MeleeAttackStop(this);
                            }
                        }
                    }
                    else if (HoldingKick && IsOnGround())
                    {
                        // A ground kick only starts if none of the three ground kick animations is
                        // playing or being blended to, so holding the button does not restart the
                        // kick each frame.
                        if (_animationPlayer.CurrentAnimation != "kick"
                            && !TransitioningToAnimation("kick")

                            && _animationPlayer.CurrentAnimation != "stomp"
                            && !TransitioningToAnimation("stomp")

                            && _animationPlayer.CurrentAnimation != "highKick"
                            && !TransitioningToAnimation("highKick")
                        )
                        {
                            // The aim angle is converted to degrees, then +90 when not flipped, or
                            // 360 - (a + 270), which is 90 - a, when flipped. For example, a
                            // PointRotation of 0° gives 90 and a normal kick, while -45° unflipped
                            // gives 45 (below 65), a highKick. Angles above 125 choose stomp.
                            float pointAngle = (float) GeomUtils.RadianToDegree(PointRotation);
                            if (IsFlipped)
                            {
                                pointAngle += 270f;
                                pointAngle = 360f - pointAngle;
                            }
                            else
                            {
                                pointAngle += 90f;
                            }

                            if (pointAngle < 65f)
                            {
                                _animationPlayer.TransitionToAnimation("highKick", 0.05f);
                            }
                            else if (pointAngle > 125f)
                            {
                                _animationPlayer.TransitionToAnimation("stomp", 0.05f);
                            }
                            else
                            {
                                _animationPlayer.TransitionToAnimation("kick", 0.05f);
                            }

                            // Kicks lock movement animations through the override flag. The 1500
                            // ms timeout guarantees the lock is released by the timeout block
                            // above even if nothing else clears it.
                            _playingOverrideAnimation = true;
                            _overrideTimeout = 1500;
                        }
                    }
                    else if (!_rolling && HoldingKick && !IsOnGround() && _animationPlayer.CurrentAnimation != "jumpKick" &&
                             !TransitioningToAnimation("jumpKick"))
                    {
                        // An air kick starts the jumpKick animation but sets no override flag or
                        // timeout, so airborne movement logic is still free to run.
                        _animationPlayer.TransitionToAnimation("jumpKick", 0.05f);
                    }
                }

                //  Stomping & kicking
                if (_meleeCollisions)
                {
                    // Hits only register while _meleeCollisions is set during one of the four kick
                    // animations. Each successful prefab or entity hit clears the flag, so one
                    // kick window damages a target only once.
                    if (_animationPlayer.CurrentAnimation == "kick" ||
                        _animationPlayer.CurrentAnimation == "stomp" ||
                        _animationPlayer.CurrentAnimation == "highKick" ||
                        _animationPlayer.CurrentAnimation == "jumpKick")
                    {
                        Vector2 stompPoint;

                        if (_animationPlayer.CurrentAnimation == "kick" ||
                            _animationPlayer.CurrentAnimation == "highKick")
                        {
                            // Kicks use the back foot and stomps and air kicks use the front foot,
                            // both shifted by (-10, 5) in bone space, to get the contact point.
                            stompPoint = GetGlobalBonePosition(_backFootBoneName, new Vector2(-10, 5));
                        }
                        else
                        {
                            stompPoint = GetGlobalBonePosition(_frontFootBoneName, new Vector2(-10, 5));
                        }

                        // The contact is tested as a plus-shaped set of five points: the foot
                        // point and four points 5 units left, right, up and down. Index 0 stays
                        // the foot point itself, and the entity pass falls back to it.
                        List<Vector2> meleePoints = new List<Vector2>();
                        meleePoints.Add(stompPoint);
                        meleePoints.Add(stompPoint + new Vector2(-5, 0));
                        meleePoints.Add(stompPoint + new Vector2(5, 0));
                        meleePoints.Add(stompPoint + new Vector2(0, -5));
                        meleePoints.Add(stompPoint + new Vector2(0, 5));

                        if (CurChunk != null)
                        {
                            foreach (InventoryItem item in CurChunk.NearbyItems)
                            {
                                if (item.CanStomp)
                                {
                                    foreach (Vector2 point in meleePoints)
                                    {
                                        if (item.IsAtPointInWorld(map, point))
                                        {
                                            // Stompable items get a STOMP action for every contact
                                            // point they contain, so one item overlapping several
                                            // points receives the action up to five times in one
                                            // frame. Item stomps do not clear _meleeCollisions.
                                            item.DoItemAction(ItemAction.STOMP, false, Vector2.Zero, 0, null);
                                        }
                                    }
                                }
                            }
                        }

                        if (CurChunk != null)
                        {
                            foreach (StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
                            {
                                // A prefab is only tried if the foot point is inside its simple
                                // bounds and it asks for accurate melee collisions. This cheap
                                // check filters out most prefabs before any per-point work.
                                if (prefab.IsWithinSimpleBounds(stompPoint, 0) && prefab.AccurateMeleeCollisions)
                                {
                                    foreach (Vector2 point in meleePoints)
                                    {
                                        RiggedStaticPrefab rigPref = prefab as RiggedStaticPrefab;
                                        if (rigPref != null)
                                        {
                                            // A rigged prefab needs an actual bone under a contact
                                            // point. A plain prefab only needs BouncesWhenHit, so
                                            // its first contact point always counts.
                                            Bone bone = rigPref.GetBoneAtPoint(point, false);

                                            if (bone != null && prefab.BouncesWhenHit)
                                            {
                                                // Stomp damage is 10 plus twice the boots' flat
                                                // damage reduction. For example, boots with 3 give
                                                // 16, truncated to int when applied.
                                                float stompDamage = 10f;
                                                if (Equipment.Boots != null)
                                                {
                                                    stompDamage += Equipment.Boots.DamageReductionFlat * 2f;
                                                }

                                                if (this == SpaceGame._playerEntity)
                                                {
                                                    // The local player sends the hit over the network
                                                    // before applying it locally, so peers receive the
                                                    // same point and damage.
                                                    SteamNetworkClient.SendPlayerDamagedStaticPrefab(
                                                        this, prefab, point, (int) stompDamage);
                                                }

                                                prefab.Damage(this, point, (int) stompDamage);
                                                _meleeCollisions = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (prefab.BouncesWhenHit)
                                            {
                                                float stompDamage = 10f;

                                                if (Equipment.Boots != null)
                                                {
                                                    stompDamage += Equipment.Boots.DamageReductionFlat * 2f;
                                                }

                                                if (this == SpaceGame._playerEntity)
                                                {
                                                    SteamNetworkClient.SendPlayerDamagedStaticPrefab(
                                                        this, prefab, point, (int) stompDamage);
                                                }

                                                prefab.Damage(this, point, (int) stompDamage);
                                                _meleeCollisions = false;
                                                break;
                                            }
                                        }
                                    }

                                    // After a prefab hit, the flag is already false, and this
                                    // break stops the search over further prefabs. The entity pass
                                    // below does not re-check the flag, so the same frame can
                                    // still damage one entity.
                                    if (!_meleeCollisions)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        List<LivingEntity> chunkMobs = new List<LivingEntity>();
                        if (CurChunk != null)
                        {
                            foreach (LivingEntity mob in CurChunk.NearbyMobs)
                            {
                                // Candidates are chosen roughly: a mob is kept when the foot point
                                // lies within its BoundingRadiusRough of its centre. The per-point
                                // tests come later.
                                if (GeomUtils.isWithin(
                                        stompPoint.X, stompPoint.Y,
                                        mob.CurGlobalCenter.X, mob.CurGlobalCenter.Y,
                                        mob.BoundingRadiusRough))
                                {
                                    chunkMobs.Add(mob);
                                }
                            }
                        }

                        foreach (PlayerEntity p in _map.Players)
                        {
                            // Other players on the map go through the same rough radius test and
                            // join the candidate list, so kicks can hit other players. The
                            // player's own entity is skipped.
                            if (p != this && GeomUtils.isWithin(
                                stompPoint.X, stompPoint.Y,
                                p.CurGlobalCenter.X, p.CurGlobalCenter.Y, p.BoundingRadiusRough))
                            {
                                chunkMobs.Add(p);
                            }
                        }

                        if (CurChunk != null)
                        {
                            foreach (HologramDecoy hd in CurChunk.NearbyDecoys)
                            {
                                // Hologram decoys only react while drawing, and they are disrupted
                                // rather than damaged. This step does not use up the hit.
                                if (hd.IsDrawingHologram() && hd.IsWithinBounds(stompPoint))
                                {
                                    hd.Disrupt();
                                }
                            }
                        }

                        foreach (LivingEntity entity in chunkMobs)
                        {
                            if (entity.IsValidTarget())
                            {
                                bool stomped = false;
                                // For a rigged target, every contact point is tested, and the
                                // point with the highest crit multiplier wins. A point only
                                // replaces the default when its multiplier is strictly above 1. A
                                // non-rigged target takes the first contact point and stops
                                // searching.
                                Vector2 stompedPoint = meleePoints[0];

                                float critMultiplier = 1f;
                                foreach (Vector2 point in meleePoints)
                                {
                                    if (entity.IsAtPointSemiOptimized(point))
                                    {
                                        if (entity is RiggedEntity)
                                        {
                                            //  Get crit multiplier based on the area that was hit
                                            SpriterMob sm = entity as SpriterMob;
                                            if (sm != null)
                                            {
                                                // SpriterMob targets look up the crit multiplier by
                                                // the bone name found at the point; other rigged
                                                // entities pass the Bone object instead.
                                                SpriterBoneData bd = sm.GetSpriterBoneDataAtPoint(point);
                                                if (bd != null)
                                                {
                                                    float newCritMultiplier = sm.GetCritMultiplierForBone(
                                                        null, bd.BoneName);

                                                    if (newCritMultiplier > critMultiplier)
                                                    {
                                                        critMultiplier = newCritMultiplier;
                                                        stompedPoint = point;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                RiggedEntity re = entity as RiggedEntity;
                                                Bone bone = re.GetBoneAtPoint(point);

                                                float newCritMultiplier = re.GetCritMultiplierForBone(bone, null);
                                                if (newCritMultiplier > critMultiplier)
                                                {
                                                    critMultiplier = newCritMultiplier;
                                                    stompedPoint = point;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            stompedPoint = point;
                                            stomped = true;
                                            break;
                                        }

                                        stomped = true;
                                    }
                                }

                                // The final check uses stompedPoint. If a rigged target was
                                // touched only by outer points and none gave a crit above 1,
                                // stompedPoint is still the foot point. The hit then lands only if
                                // the foot point itself is inside the target.
                                if (stomped && entity.IsAtPointSemiOptimized(stompedPoint))
                                {
                                    if (entity is RiggedEntity && entity is BuffMechington)
                                    {
                                        Bone hitBone = (entity as RiggedEntity).GetBoneAtPoint(stompedPoint);

                                        // Stomping the named engine bone of a BuffMechington
                                        // unlocks the CHEEV_ASS_WAY achievement once; the
                                        // GetAchievementAchieved check stops repeat unlocks.
                                        if (hitBone.Name == "buff_mechington_engine"
                                            && !SteamHandler.GetAchievementAchieved("CHEEV_ASS_WAY"))
                                        {
                                            SteamHandler.SetAchievementAchieved("CHEEV_ASS_WAY");
                                        }
                                    }

                                    // The shove direction comes from the angle between the foot
                                    // point and the target's centre. Shovable targets get their
                                    // velocity replaced, not added to, with that direction times
                                    // 10.
                                    Vector2 shoveDir = GeomUtils.angleDegToVector(
                                            (float) GeomUtils.RadianToDegree(GeomUtils.getAimAngleRad(
                                                stompPoint.X, stompPoint.Y,
                                                entity.CurGlobalCenter.X, entity.CurGlobalCenter.Y)));

                                    if (entity._canShoveAround)
                                    {
                                            entity.Velocity = shoveDir * 10f;
                                    }

                                    float stompDamage = 10f;
                                    if (Equipment.Boots != null)
                                    {
                                        stompDamage += Equipment.Boots.DamageReductionFlat * 2f;
                                    }

                                    // Damage uses the same 10 plus twice the boots' reduction
                                    // formula as prefabs, with the chosen point and crit
                                    // multiplier. The flag is then cleared and the loop broken, so
                                    // at most one entity is hit per frame.
                                    entity.DamagedByTouch(
                                        this,
                                        stompDamage,
                                        stompedPoint, critMultiplier);

                                    _meleeCollisions = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            // _justFlipped is cleared before the input handlers run, so it only reports a flip
            // made later in this frame.
            _justFlipped = false;

            if (IsLocalPlayer)
            {
                // The local player reads input here; remote players are driven by
                // HandleRemotePlayer instead.
                HandleRealPlayer();
            }
            else
            {
                HandleRemotePlayer();
            }

            // The AI display flag is cleared every frame so that only code running later in the
            // frame can set it.
            _isDisplayingAIThisFrame = false;

            HandleState();

            bool animTransition = false;
            // animTransition holds back the weapon swap while the current LoadedHeldItem plays its
            // unequip animation. It is set whenever such an animation exists and only cleared once
            // that animation sits on its last keyframe and is no longer blending. An item without
            // an unequip animation never holds the swap back.
            if (_nextHeldItem != _heldItem || _quickSlotHeldItem != _nextQuickSlotHeldItem)
            {
                LoadedHeldItem lhi;

                if ((lhi = HeldItem as LoadedHeldItem) != null)
                {
                    AnimationPlayer holdAnimation = lhi._holdAnimationPlayer;

                    string unequipAnimation = lhi.UnequipAnimation;

                    if (unequipAnimation != null)
                    {
                        animTransition = true;

                        if (holdAnimation.CurrentAnimation != unequipAnimation
                            && holdAnimation.TransitionAnimation != unequipAnimation)
                        {
                            // The unequip animation is started at most once: if it is already
                            // current or being blended to, the call is skipped.
                            // HOLD_ANGLE_UPDATE_THRESHHOLD_DEG is passed as the transition
                            // duration.
                            HeldItem._holdAnimationPlayer.TransitionToAnimation(
                                unequipAnimation, HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                        }
                        else if (holdAnimation.CurrentAnimation == unequipAnimation
                                 && !holdAnimation.Transitioning)
                        {
                            Animation a = HeldItem._holdAnimationPlayer.animations[
                                HeldItem._holdAnimationPlayer.CurrentAnimation];

                            if (
                                a.Keyframes.Count - 1 == HeldItem._holdAnimationPlayer.CurrentKeyframeIndex)
                            {
                                animTransition = false;
                            }
                        }
                    }
                }
            }
            // HandleRotation gets animTransition so it knows an unequip animation is still
            // playing.
            HandleRotation(gameTime, animTransition);

            // The rest hold angle is 70 degrees, mirrored to -70 when flipped. With both hands
            // empty, _holdRotation snaps to it directly.
            float DEFAULT_HOLD_ROT_DEGREES = 70f;
            if (IsFlipped)
            {
                DEFAULT_HOLD_ROT_DEGREES *= -1f;
            }

            if (_heldItem == null && _quickSlotHeldItem == null)
            {
                _holdRotation = DEFAULT_HOLD_ROT_DEGREES;
            }

            if (_heldItem != _nextHeldItem)
            {
                if (_heldItem == null)
                {
                    // With nothing in hand, the next item is equipped at once, with no unequip
                    // animation or rotation wait.
                    ActuallyEquipNextHeldItem();
                }
                else if (!animTransition)
                {
                    if (_forceSwitchTimeout > 0f)
                    {
                        // _forceSwitchTimeout only counts down on frames spent waiting for the
                        // hold angle. When it reaches zero the swap is forced, so the arm never
                        // has to reach the rest angle exactly.
                        _forceSwitchTimeout -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    }

                    float radDiff = Math.Abs(GeomUtils.diffAngleDeg(
                        (float)GeomUtils.RadianToDegree(_holdRotation), DEFAULT_HOLD_ROT_DEGREES));
                    // The swap happens once the hold rotation is within 5 degrees of the rest
                    // angle or the force timeout has run out.
                    if (_heldItem == null || radDiff < 5f
                        || _forceSwitchTimeout <= 0f)
                    {
                        ActuallyEquipNextHeldItem();
                    }
                }
            }

            if (_quickSlotHeldItem != _nextQuickSlotHeldItem)
            {
                // A quick-slot swap waits for the same 5-degree rest-angle match, or happens at
                // once when both hands are empty. It has no force timeout, so it waits as long as
                // the angle stays off.
                float radDiff = Math.Abs(GeomUtils.diffAngleDeg(
                    (float)GeomUtils.RadianToDegree(_holdRotation), DEFAULT_HOLD_ROT_DEGREES));
                if ((_heldItem == null && _quickSlotHeldItem == null)
                    || radDiff < 5f)
                {
                    ActuallyEquipNextQuickSlotHeldItem();
                }
            }

            if (_quickSlotHeldItem != null)
            {
                float holdAngleDeg = _holdRotation;
                // When the hold angle is within HOLD_ANGLE_UPDATE_THRESHHOLD_DEG of the aim angle,
                // the quick-slot item is told on every such frame that it has reached its hold
                // rotation.
                if (Math.Abs(GeomUtils.diffAngleDeg(holdAngleDeg, _pointRotation)) < HOLD_ANGLE_UPDATE_THRESHHOLD_DEG)
                {
                    _quickSlotHeldItem.QuickReachedCorrectHoldRotation();
                }
            }

            // Equipment effects are added before base.Update, so the shared entity update in this
            // same frame already sees them.
            _equipment.AddEquipmentEffects();

            base.Update(gameTime, map);

            if (SpaceGame._hud._equipWindow.DoCalcStats)
            {
                // Statistics are recalculated only when the equipment window has asked for it, so
                // the work runs at most once per request.
                SpaceGame._hud._equipWindow.CalculateStatistics();
            }

            if (!_newAnimationSystem)
            {
                if (IsOnGround())
                {
                    // In the old animation system, this overwrites the run and walk multiplier set
                    // earlier. On the ground the status effects' slow factor is used; in the air
                    // the multiplier is 1.
                    _animationPlayer.PlaySpeedMultiplier = LivingEntityStatusEffects.SlowFactorThisFrame;
                }
                else
                {
                    _animationPlayer.PlaySpeedMultiplier = 1f;
                }
            }

            // The collision-ignore flag is copied as base.Update left it. The standing-idle branch
            // of the movement switch uses this copy and is skipped entirely while collisions are
            // ignored.
            bool ignoringCollisions = _ignoringCollisions;

            // Air state and velocity are saved after movement. The freefall check below reads
            // _lastVelocity in this same frame.
            _wasInAir = !IsOnGround();
            _lastVelocity = new Vector2(Velocity.X, Velocity.Y);

            if (IsLocalPlayer)
            {
                // Only the local player turns the cursor into world coordinates, truncated to
                // whole units.
                Vector2 mousePosGlobal = SpaceGame.GetCamera().ScreenToWorld(new Vector2(
                    GameInput._currentMouseState.X, GameInput._currentMouseState.Y));
                GlobalMouseX = (int) mousePosGlobal.X;
                GlobalMouseY = (int) mousePosGlobal.Y;
            }

            // An item that has left the inventory is unequipped automatically. Exceptions are made
            // while PooBrain is set, for derived weapons, for the equipped shield and for
            // cybernetic ability items, since none of those need an inventory copy in hand.
            if (_heldItem != null && !PooBrain  //  If the player is on the toilet, hold with them and drop later.... they'll fumble it
                && GetInventory().FindMatchingItem(_heldItem, true) == null
                && !_derivedWeapons.Contains(_heldItem)
                //  Don't auto Un-equip when the held item is invincible due to it being the shield
                && _heldItem != Equipment.Shield
                && !SpaceGame._hud._cyberneticsWindow.IsAbilityItem(_heldItem))
            {
                EquipHeldItem(null, true);
            }

            // Item collisions are checked along the path from lastPos, taken before base.Update,
            // to the new position.
            HandleItemCollisions(lastPos);

            //  Platforms with precise collisions
            if (_vel.Y > 0 && CurChunk != null)
            {
                foreach (StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
                {
                    if (prefab.HasCustomCollisionBounds)
                    {
                        Rectangle bounds = prefab.GetCustomCollisionBounds();

                        foreach (IntPoint point in getBottomPoints())
                        {
                            Vector2 checkPoint = new Vector2(X + point.X, Y + this.Height);
                            if (GeomUtils.IsWithinBounds(checkPoint,
                                bounds))
                            {
                                Y = bounds.Y - this.Height;
                                SetOnGround(true);
                                Collided(new IntPoint(-1,-1), BoxSide.BOTTOM, _lastVel, checkPoint);
                                VelY = 0f;
                                break;
                            }
                        }
                    }
                }
            }

            #region MovementSwitch

            if (!_newAnimationSystem)
            {
                // The movement switch is skipped during override animations, while mounted and
                // inside a grav lift, so those states keep their own animations.
                if (!_playingOverrideAnimation && !IsMounted
                    && !Map.IsGravLiftAtPoint(CurGlobalCenter))
                {
                    //  Falling
                    if (!_isOnGround && _vel.Y > 3)
                    {
                        if (!_animationPlayer.Transitioning)
                        {
                            //  Falling start transition, when appropriate
                            Vector2 stompPoint = GetGlobalCenter();
                            // The tile under the feet is found by flooring the world position
                            // divided by the 32-unit tile size. For example, feet at (100, 250)
                            // fall in tile (3, 7), and tiles (3, 7) and (3, 8) are tested. The
                            // fall animations are only chosen when both report walkable.
                            stompPoint = new Vector2(stompPoint.X, stompPoint.Y + Height / 2);
                            IntPoint stompPointInt = new IntPoint(
                                (int) Math.Floor(stompPoint.X / 32f),
                                (int) Math.Floor(stompPoint.Y / 32f));

                            bool tilesBelowWalkable = true;

                            for (int i = 0; i < 2; i++)
                            {
                                if (map.IsTileWalkable(stompPointInt.X, stompPointInt.Y + i) == false)
                                {
                                    tilesBelowWalkable = false;
                                    break;
                                }
                            }

                            if (_animationPlayer.CurrentAnimation != "fall"
                                && _animationPlayer.CurrentAnimation != "freefall"
                                && _animationPlayer.CurrentAnimation != "suspendDescend"
                                && _animationPlayer.CurrentAnimation != "jumpKick"
                                && !_rolling)
                            {
                                if (tilesBelowWalkable
                                    && _animationPlayer.CurrentAnimation != "fall"
                                    && _animationPlayer.CurrentAnimation != "jump"
                                    && _animationPlayer.CurrentAnimation != "freefall"
                                    && _animationPlayer.CurrentAnimation != "jumpKick"
                                    && !_rolling)
                                {
                                    // Fall is entered from anything except the falling, suspend,
                                    // jump, jump-kick and roll states. Freefall then takes over
                                    // once the saved downward velocity passes
                                    // _freefallVelocityCutoff and no blend is running.
                                    _animationPlayer.TransitionToAnimation("fall", 0.2f);
                                }
                            }

                            if (tilesBelowWalkable && _lastVelocity.Y > _freefallVelocityCutoff
                                && !_animationPlayer.Transitioning
                                && _animationPlayer.CurrentAnimation != "freefall")
                            {
                                _animationPlayer.TransitionToAnimation("freefall", 0.2f);
                            }


                            //  Standing up if falling
                            if (!isCrouched)
                            {
                                // Standing up swaps the 59-unit crouch height for 112 and moves Y
                                // up by the 53-unit difference, so the feet stay on the same line
                                // (Y + 112 after the shift equals the old Y + 59). findCorners
                                // then rebuilds the collision corners for the new height.
                                if (_height == 59)
                                {
                                    _height = 112;

                                    Y -= 53f;
                                    DisplayY -= 53f;

                                    SetCrouchOffset(false);
                                    findCorners();
                                }
                            }
                        }
                    }

                    //  Jumping
                    else if (_vel.Y < 0)
                    {
                        if (_landed)
                        {
                            if (_doJumpTimer)
                            {
                                // The jump animation is delayed until _jumpTimer reaches
                                // _jumpTimeout after takeoff. Clearing _landed and _doJumpTimer
                                // makes it fire once per jump; both are re-armed when the
                                // on-ground branch below runs.
                                _jumpTimer += gameTime.ElapsedGameTime.Milliseconds;
                                if (_jumpTimer >= _jumpTimeout)
                                {
                                    _jumpTimer = 0;
                                    if (_animationPlayer.CurrentAnimation != "jump"
                                        && _animationPlayer.CurrentAnimation != "fall"
                                        && _animationPlayer.CurrentAnimation != "freefall"
                                        && _animationPlayer.CurrentAnimation != "jumpKick"
                                        && !TransitioningToAnimation("jumpKick")
                                        && !_rolling)
                                    {
                                        _animationPlayer.TransitionToAnimation("jump", 0.25f);
                                    }

                                    _landed = false;
                                    _doJumpTimer = false;
                                }
                            }

                            //  Standing up if jumping
                            if (!isCrouched)
                            {
                                if (_height == 59)
                                {
                                    _height = 112;

                                    Y -= 53f;
                                    DisplayY -= 53f;

                                    SetCrouchOffset(false);
                                    findCorners();
                                }
                            }
                        }
                    }
				}

                // The grav-lift state is looked up again here, outside the earlier check. Touching
                // a solid tile while in a lift marks the player as on the ground.
                Tile standingOnTile = GetTileStandingOn();

                bool gravLifting = Map.IsGravLiftAtPoint(CurGlobalCenter);

                if (gravLifting && !standingOnTile.IsAir())
                {
                    SetOnGround(true);
                }

                //  Gravity-lifting (in space) - It is done this way since things like walking and sprinting
                //      and running aren't sensible in space
                if (gravLifting && !Dying && standingOnTile.IsAir()
                    && CurVehicle == null)
                {
                    // In a floating lift, vertical speed picks the pose. More than 1 downward
                    // gives suspendDescend, more than 1 upward gives suspendAscend, and anything
                    // in between, such as VelY = 0.8, gives suspend. Each is started only if not
                    // already current or being blended to.
                    float velocityMagnitude = Math.Abs(VelY);

                    if (velocityMagnitude > 1 && VelY > 0)
                    {
                        if (_animationPlayer.CurrentAnimation != "suspendDescend"
                            && _animationPlayer.TransitionAnimation != "suspendDescend")
                        {
                            _animationPlayer.TransitionToAnimation("suspendDescend", 0.3f);
                        }
                    }
                    else if (velocityMagnitude > 1)
                    {
                        if (_animationPlayer.CurrentAnimation != "suspendAscend"
                            && _animationPlayer.TransitionAnimation != "suspendAscend")
                        {
                            _animationPlayer.TransitionToAnimation("suspendAscend", 0.3f);
                        }
                    }
                    else
                    {
                        if (_animationPlayer.CurrentAnimation != "suspend"
                            && _animationPlayer.TransitionAnimation != "suspend")
                        {
                            _animationPlayer.TransitionToAnimation("suspend", 0.3f);
                        }
                    }
                }

                //  On the ground
                else if (_isOnGround && CurVehicle == null && !IsMounted && !_playingOverrideAnimation
                    && !_rolling)
                {
                    // Being on the ground re-arms the jump-animation delay for the next takeoff.
                    _landed = true;
                    _jumpTimer = 0;
                    _doJumpTimer = true;

                    Shield usingShield = GetUsingShield();

                    if (!Dying)
                    {
                        bool movingLeftOrRight = false;
                        if (MovingLeft || MovingRight)
                        {
                            movingLeftOrRight = true;
                        }

                        //  Keep moving velocity until we are moving slowly
                        if (IsOnGround() && !isCrouched && !movingLeftOrRight
                            && ((isRunning && Math.Abs(_vel.X) > 10f)
                                || (!isRunning && Math.Abs(_vel.X) > 7.5f)))
                        {
                            if (_animationPlayer.CurrentAnimation != "skid"
                                && _animationPlayer.CurrentAnimation != "skidReverse"
                                && !_animationPlayer.Transitioning)
                            {
                                if (FacingLeft)
                                {
                                    if (VelX < 0)
                                    {
                                        _animationPlayer.TransitionToAnimation("skid", 0.25f);  
                                    }
                                    else
                                    {
                                        _animationPlayer.TransitionToAnimation("skidReverse", 0.25f);    
                                    }
                                }
                                else
                                {
                                    if (VelX > 0)
                                    {
                                        _animationPlayer.TransitionToAnimation("skid", 0.25f);    
                                    }
                                    else
                                    {
                                        _animationPlayer.TransitionToAnimation("skidReverse", 0.25f);   
                                    }
                                }
                            }
                        }
                        else if (IsOnGround() && !movingLeftOrRight && Math.Abs(_vel.X) > 0.1f
                                 && (_animationPlayer.CurrentAnimation == "skid"
                                     || _animationPlayer.CurrentAnimation == "skidReverse"
                                     || _animationPlayer.CurrentAnimation == "decelerate"
                                     || _animationPlayer.TransitionAnimation == "skid"
                                     || _animationPlayer.TransitionAnimation == "skidReverse"
                                     || _animationPlayer.TransitionAnimation == "decelerate"))
                        {
                            //  Not handled in this if-block
                        }

                        else if (Math.Abs(_vel.X) > 0.25 && DisruptTime <= 0)
                        {
                            if (isCrouched && !_rolling)
                            {
                                if (!_animationPlayer.Transitioning)
                                {
                                    if (_turned)
                                    {
                                        if (_animationPlayer.CurrentAnimation != "crouchWalkBack")
                                        {
                                            //  This check helps speed up the transition so that
                                            //      we don't have the weird 1/4 second lag from 
                                            //      small falls causing forced landings
                                            if (_animationPlayer.CurrentAnimation == _idleString
                                                || _animationPlayer.CurrentAnimation == "walk"
                                                || _animationPlayer.CurrentAnimation == "walkExhausted"
                                                || _animationPlayer.CurrentAnimation == "walkBack")
                                            {
                                                _animationPlayer.TransitionToAnimation("crouchWalkBack",
                                                    HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                            }
                                            else
                                            {
                                                _animationPlayer.TransitionToAnimation("crouchWalkBack", 0.25f);                                                   
                                            }

                                            _animationPlayer.PlaySpeedMultiplier = 1f;
                                        }
                                    }
                                    else if (_animationPlayer.CurrentAnimation != "crouchWalk")
                                    {
                                        //  This check helps speed up the transition so that
                                        //      we don't have the weird 1/4 second lag from 
                                        //      small falls causing forced landings
                                        if (
                                            _animationPlayer.CurrentAnimation == _idleString
                                            || _animationPlayer.CurrentAnimation == "walk"
                                            || _animationPlayer.CurrentAnimation == "walkExhausted"
                                            || _animationPlayer.CurrentAnimation == "walkBack")
                                        {
                                            _animationPlayer.TransitionToAnimation("crouchWalk",
                                                HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                        }
                                        else
                                        {
                                            _animationPlayer.TransitionToAnimation("crouchWalk", 0.25f);                                               
                                        }
                                        _animationPlayer.PlaySpeedMultiplier = 1f;
                                    }

                                    // Crouch walking shrinks the body to 59 units and moves Y down
                                    // 53, the reverse of the stand-up shift, so the feet stay put.
                                    if (_height == 112)
                                    {
                                        _height = 59;

                                        Y += 53f;
                                        DisplayY += 53f;

                                        SetCrouchOffset(true);
                                        findCorners();
                                    }
                                }
                            }
                            else if ((usingShield != null && usingShield.IsBlocking()) 
                                || (HeldItem != null && HeldItem.UsingCombatWalk))
                            {
                                if (!_animationPlayer.Transitioning)
                                {
                                    if (_turned)
                                    {
                                        if (_animationPlayer.CurrentAnimation != "combatBackpedal")
                                        {
                                            //  This check helps speed up the transition so that
                                            //      we don't have the weird 1/4 second lag from 
                                            //      small falls causing forced landings
                                            if (_animationPlayer.CurrentAnimation == _idleString
                                                || _animationPlayer.CurrentAnimation == "walk"
                                                || _animationPlayer.CurrentAnimation == "walkExhausted"
                                                || _animationPlayer.CurrentAnimation == "walkBack")
                                            {
                                                _animationPlayer.TransitionToAnimation("combatBackpedal",
                                                    HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                            }
                                            else
                                            {
                                                _animationPlayer.TransitionToAnimation("combatBackpedal", 0.25f);                                                   
                                            }

                                            _animationPlayer.PlaySpeedMultiplier = 1f;
                                        }
                                    }
                                    else if (_animationPlayer.CurrentAnimation != "combatWalk")
                                    {
                                        //  This check helps speed up the transition so that
                                        //      we don't have the weird 1/4 second lag from 
                                        //      small falls causing forced landings
                                        if (
                                            _animationPlayer.CurrentAnimation == _idleString
                                            || _animationPlayer.CurrentAnimation == "walk"
                                            || _animationPlayer.CurrentAnimation == "walkExhausted"
                                            || _animationPlayer.CurrentAnimation == "walkBack")
                                        {
                                            _animationPlayer.TransitionToAnimation("combatWalk",
                                                HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                        }
                                        else
                                        {
                                            _animationPlayer.TransitionToAnimation("combatWalk", 0.25f);                                                
                                        }
                                        _animationPlayer.PlaySpeedMultiplier = 1f;
                                    }
                                }
                            }
                            else if (isRunning)
                            {
                                if (_turned)
                                {
                                    if (_animationPlayer.CurrentAnimation != "runBack"
                                        && !TransitioningToAnimation("runBack")

                                        && _animationPlayer.CurrentAnimation != "jumpBegin"
                                        && _animationPlayer.TransitionAnimation != "jumpBegin")
                                    {
                                        _animationPlayer.TransitionToAnimation("runBack", HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                        _animationPlayer.PlaySpeedMultiplier = 1f;
                                    }
                                }
                                else
                                {
                                    // Running picks run or runHeavy from the encumbrance state.
                                    // Any other state leaves the current animation in place, and
                                    // no run starts during a roll.
                                    switch (Equipment.EncumberedState)
                                    {
                                        case EncumberedState.NORMAL:
                                            if (_animationPlayer.CurrentAnimation != "run"
                                                && !TransitioningToAnimation("run")
                                                && !_rolling)
                                            {
                                                _animationPlayer.TransitionToAnimation("run",
                                                    HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                                _animationPlayer.PlaySpeedMultiplier = 1f;
                                            }
                                            break;
                                        case EncumberedState.HEAVY:
                                            if (_animationPlayer.CurrentAnimation != "runHeavy"
                                                && !TransitioningToAnimation("runHeavy")
                                                && !_rolling)
                                            {
                                                _animationPlayer.TransitionToAnimation("runHeavy",
                                                    HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                                _animationPlayer.PlaySpeedMultiplier = 1f;
                                            }
                                            break;
                                    }
                                }

                                if (_height == 59)
                                {
                                    _height = 112;

                                    Y -= 53f;
                                    DisplayY -= 53f;

                                    SetCrouchOffset(false);
                                    findCorners();
                                }
                            }
                            else
                            {
                                if (_turned)
                                {
                                    if (_animationPlayer.CurrentAnimation != "walkBack"
                                        && !TransitioningToAnimation("walkBack")

                                        && _animationPlayer.CurrentAnimation != "jumpBegin"
                                        && _animationPlayer.TransitionAnimation != "jumpBegin")
                                    {
                                        _animationPlayer.TransitionToAnimation("walkBack",
                                            HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                        _animationPlayer.PlaySpeedMultiplier = 1f;
                                    }
                                }
                                else if (_animationPlayer.CurrentAnimation != "jumpBegin"
                                         && _animationPlayer.TransitionAnimation != "jumpBegin")
                                {
                                    // Walking forward uses walkExhausted while exhausted,
                                    // otherwise walk. The jumpBegin guard lets a starting jump
                                    // finish its wind-up.
                                    if (IsExhausted())
                                    {
                                        if (_animationPlayer.CurrentAnimation != "walkExhausted"
                                            && !TransitioningToAnimation("walkExhausted"))
                                        {
                                            _animationPlayer.TransitionToAnimation("walkExhausted",
                                                HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                            _animationPlayer.PlaySpeedMultiplier = 1f;
                                        }
                                    }
                                    else if (_animationPlayer.CurrentAnimation != "walk"
                                             && !TransitioningToAnimation("walk"))
                                    {
                                        _animationPlayer.TransitionToAnimation("walk",
                                            HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                        _animationPlayer.PlaySpeedMultiplier = 1f;
                                    }
                                }

                                if (_height == 59)
                                {
                                    _height = 112;

                                    Y -= 53f;
                                    DisplayY -= 53f;

                                    SetCrouchOffset(false);
                                    findCorners();
                                }
                            }
                        }
                        else if (!ignoringCollisions)
                        {
                            // A side switch while standing still plays a quick turn, or crouchTurn
                            // when crouched. It is skipped during rolls.
                            if (_switchedSides && !_rolling)
                            {
                                if (!isCrouched)
                                {
                                    _animationPlayer.TransitionToAnimation("turn", 0.08f);
                                }
                                else
                                {
                                    _animationPlayer.TransitionToAnimation("crouchTurn", 0.08f);
                                }
                            }

                            if (isCrouched)
                            {
                                if (!TransitioningToAnimation("crouch")
                                    && !TransitioningToAnimation("manCrouchAttack")
                                    && !TransitioningToAnimation("crouchTurn"))
                                {
                                    // Crouch idle is entered over 0.25 from crouch walking or a
                                    // crouch attack and over 0.15 from anything else. It is left
                                    // alone while already blending into a crouch, a crouch attack
                                    // or a crouch turn.
                                    switch (_animationPlayer.CurrentAnimation)
                                    {
                                        case "crouch":
                                            break;
                                        case "crouchWalkBack":
                                        case "crouchWalk":
                                        case "manCrouchAttack":
                                            _animationPlayer.TransitionToAnimation("crouch", 0.25f);
                                            break;
                                        default:
                                            _animationPlayer.TransitionToAnimation("crouch", 0.15f);
                                            break;
                                    }
                                }

                                if (_height == 112)
                                {
                                    _height = 59;

                                    Y += 53f;
                                    DisplayY += 53f;

                                    SetCrouchOffset(true);
                                    findCorners();
                                }
                            }
                            else
                            {
                                if ((usingShield != null && usingShield.IsBlocking()) 
                                    || (HeldItem != null && HeldItem.UsingCombatWalk))
                                {
                                    if (TransitioningToAnimation("combatIdle") || TransitioningToAnimation("combatAttackFwd")
                                                  || TransitioningToAnimation("crouchTurn") || TransitioningToAnimation("shieldTransition"))
                                    { }
                                    else
                                    {
                                        // Standing with a shield or combat-walk item: shield bash,
                                        // combat idle and the shield transition are left to
                                        // finish. From the default idle, a combat-walk item goes
                                        // to combatIdle and a shield goes through
                                        // shieldTransition. Heavy sword releases return to
                                        // combatIdle or idle.
                                        switch (_animationPlayer.CurrentAnimation)
                                        {
                                            case "shieldBash":
                                            case "combatIdle":
                                            case "shieldTransition":

                                            break;
                                            case _defaultIdleString:
                                            case _defaultIdleExhaustedString:
                                            if (HeldItem != null && HeldItem.UsingCombatWalk)
                                            {
                                                _animationPlayer.TransitionToAnimation("combatIdle", 0.25f);
                                            }
                                            else
                                            {
                                                _animationPlayer.TransitionToAnimation("shieldTransition", 0.05f);
                                            }

                                            break;
                                            case "combatBackpedal":
                                            case "combatWalk":
                                            case "combatAttackFwd":
                                                _animationPlayer.TransitionToAnimation("combatIdle", 0.25f);
                                            break;
                                            case "meleeHeavyReleaseSword":
                                            case "meleeHeavyReleaseWeakSword":
                                            if (HeldItem != null && HeldItem.UsingCombatWalk)
                                            {
                                                _animationPlayer.TransitionToAnimation("combatIdle", 0.25f);
                                            }
                                            else
                                            {
                                                _animationPlayer.TransitionToAnimation(_idleString, 0.35f);
                                            }
                                            break;
                                            default:
                                            _animationPlayer.TransitionToAnimation("combatIdle", 0.25f);
                                            break;
                                        }
                                    }
                                }
                                else if (_animationPlayer.CurrentAnimation != _idleString)
                                {
                                    if (!_animationPlayer.Transitioning)
                                    {
                                        // A player still in the mount animation after dismounting
                                        // plays getOutChair as an override with a 1500 ms safety
                                        // timeout.
                                        if (_animationPlayer.CurrentAnimation == _mountAnimation)
                                        {
                                            _playingOverrideAnimation = true;
                                            _animationPlayer.TransitionToAnimation("getOutChair", 0.25f);
                                            _overrideTimeout = 1500;
                                        }
                                        else
                                        {
                                            switch (_animationPlayer.CurrentAnimation)
                                            {
                                                // The animations listed here are left running; they
                                                // are ended elsewhere or simply play until something
                                                // else changes them.
                                                case "jumpBegin":
                                                case "leap":
                                                case "dance":
                                                case "rockOut":
                                                case "bow":
                                                case "salute":
                                                case "respawnerStepUp":
                                                case "respawnerStepDown":
                                                case "lookUp":
                                                case "lookDown":
                                                case "knockout":
                                                case "backpack":
                                                case "backpackEnter":
                                                case "backpackExit":
                                                case "manAttackHeavy":
                                                case "ladderIdle":
                                                break;
                                                case "recallEntry":
                                                // recallEntry only returns to idle once
                                                // _overrideTimeout has expired, clearing the
                                                // override and the head match with it.
                                                if (_overrideTimeout <= 0)
                                                {
                                                    _animationPlayer.TransitionToAnimation(_idleString, 0.25f);
                                                    _playingOverrideAnimation = false;
                                                    _overrideTimeout = 0;
                                                    _headMatchAnimationTime = 0;
                                                }
                                                break;
                                                case "recall":
                                                // After recall, the exit animation plays as an
                                                // override with a 3000 ms timeout, and the head
                                                // follows the animation for those same 3000 ms.
                                                if (_overrideTimeout <= 0)
                                                {
                                                    _animationPlayer.TransitionToAnimation("recallExit", 0.25f);
                                                    _playingOverrideAnimation = true;
                                                    _overrideTimeout = 3000;
                                                    _headMatchAnimationTime = 3000;
                                                }
                                                break;
                                                case "faceplant":
                                                // A faceplant always leads into standUp as an
                                                // override with a 1500 ms timeout, closing any open
                                                // melee window.
                                                _animationPlayer.TransitionToAnimation("standUp", HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                                                _meleeCollisions = false;
                                                _playingOverrideAnimation = true;
                                                _overrideTimeout = 1500;
                                                break;
                                                case "standUp":
                                                _animationPlayer.TransitionToAnimation(_idleString, 0.25f);
                                                break;
                                                case "landHard":
                                                _animationPlayer.TransitionToAnimation(_idleString, 0.5f);
                                                _meleeCollisions = false;
                                                break;
                                                case "land":
                                                case "landSoft":
                                                _animationPlayer.TransitionToAnimation(_idleString, 0.3f);
                                                _meleeCollisions = false;
                                                break;
                                                case "manAttackDown":
                                                _animationPlayer.TransitionToAnimation("lookDown", 0.3f);
                                                _meleeCollisions = false;
                                                break;
                                                case "manAttack":
                                                case "manAttackUp":
                                                case "manCrouchAttack":
                                                _animationPlayer.TransitionToAnimation(_idleString, 0.3f);
                                                _meleeCollisions = false;
                                                break;
                                                case "meleeHeavyReleaseSword":
                                                case "meleeHeavyReleaseWeakSword":
                                                if (HeldItem != null && HeldItem.UsingCombatWalk)
                                                {
                                                    _animationPlayer.TransitionToAnimation("combatIdle", 0.25f);
                                                }
                                                else
                                                {
                                                    _animationPlayer.TransitionToAnimation(_idleString, 0.35f);
                                                }
                                                break;
                                                // Any other animation returns to idle over 0.15 and
                                                // closes the melee hit window, so an attack cut
                                                // short cannot land hits later.
                                                default:
                                                _animationPlayer.TransitionToAnimation(_idleString, 0.15f);
                                                _meleeCollisions = false;
                                                break;
                                            }
                                        }
                                    }

                                    // Standing idle restores the 112-unit height with the matching
                                    // upward shift. This happens even while the idle blend is
                                    // still running.
                                    if (_height == 59)
                                    {
                                        _height = 112;

                                        Y -= 53f;
                                        DisplayY -= 53f;

                                        SetCrouchOffset(false);
                                        findCorners();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            // Each occupied equipment slot gets its per-frame update, in the fixed order helmet,
            // torso, legs, boots, arms, leg implant, back, gloves.
            if (Equipment.Helmet != null)
            {
                Equipment.Helmet.UpdateEquipped(gameTime, this);
            }

            if (Equipment.Torso != null)
            {
                Equipment.Torso.UpdateEquipped(gameTime, this);
            }

            if (Equipment.Legs != null)
            {
                Equipment.Legs.UpdateEquipped(gameTime, this);
            }

            if (Equipment.Boots != null)
            {
                Equipment.Boots.UpdateEquipped(gameTime, this);
            }

            if (Equipment.Arms != null)
            {
                Equipment.Arms.UpdateEquipped(gameTime, this);
            }

            if (Equipment.LegsImplant != null)
            {
                Equipment.LegsImplant.UpdateEquipped(gameTime, this);
            }

            if (Equipment.Back != null)
            {
                Equipment.Back.UpdateEquipped(gameTime, this);
            }

            if (Equipment.Gloves != null)
            {
                Equipment.Gloves.UpdateEquipped(gameTime, this);
            }

            HandleEntityCollisions();

            if (!PooBrain)
            {
                // The drawn position follows the real one except while PooBrain is set, when
                // DisplayPos is not updated here.
                DisplayPos = Pos;
            }

            UpdateInventoryItems(gameTime);

            // The end-of-frame position is stored component by component for comparison in the
            // next frame.
            _lastPosition.X = Pos.X;
            _lastPosition.Y = Pos.Y;

            // The companion AI updates after movement and animation, so it sees this frame's final
            // position.
            _aiEntity.Update(gameTime, this);

            if (!_newAnimationSystem)
            {
                // Look-up and look-down only apply when standing still on the ground with no blend
                // running and the body in idle or already looking.
                if (IsOnGround() && Math.Abs(Math.Abs(VelX)) <= 0.01f && !_animationPlayer.Transitioning)
                {
                    if (_animationPlayer.CurrentAnimation == _idleString
                        || _animationPlayer.CurrentAnimation == "lookUp"
                        || _animationPlayer.CurrentAnimation == "lookDown")
                    {
                        // This uses the same angle mapping as the kick choice, brought into the
                        // range 0 to 360. Below 55 gives lookUp, above 125 gives lookDown, and
                        // otherwise idle; for example, an unflipped PointRotation of -60° maps to
                        // 30 and gives lookUp.
                        float pointAngle = (float) GeomUtils.RadianToDegree(PointRotation);

                        if (IsFlipped)
                        {
                            pointAngle += 270f;
                            pointAngle = 360f - pointAngle;
                        }
                        else
                        {
                            pointAngle += 90f;
                        }

                        while (pointAngle < 0)
                        {
                            pointAngle += 360;
                        }

                        while (pointAngle > 360)
                        {
                            pointAngle -= 360;
                        }

                        if (pointAngle < 55f)
                        {
                            if (_animationPlayer.CurrentAnimation != "lookUp")
                            {
                                _animationPlayer.TransitionToAnimation("lookUp", 0.3f);
                            }
                        }
                        else if (pointAngle > 125f)
                        {
                            if (_animationPlayer.CurrentAnimation != "lookDown")
                            {
                                _animationPlayer.TransitionToAnimation("lookDown", 0.3f);
                            }
                        }
                        else
                        {
                            if (_animationPlayer.CurrentAnimation != _idleString)
                            {
                                _animationPlayer.TransitionToAnimation(_idleString, 0.3f);
                            }
                        }
                    }
                }
            }

            //  Draining power from Energy
            float reductionThisTick =
                (float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0)
                * SpaceGame._playerEntity.Equipment.GetCyberneticEnergyDrain();
            // Cybernetic drain is charged per second of frame time and clamped at zero. For
            // example, a 16.67 ms frame with a drain of 3 per second removes 0.05. The rate comes
            // from SpaceGame._playerEntity's equipment, not this instance's.
            Energy -= reductionThisTick;
            if (Energy < 0f)
            {
                Energy = 0f;
            }

            // prevEnergy is taken after the drain. The difference below therefore measures only
            // regen actually gained after the MaxEnergy clamp; for example, 99.9 with a 0.5 gain
            // and a cap of 100 gives a delta of 0.1.
            float prevEnergy = Energy;

            //  Adding power to Energy via passive regen (which comes from a battery)
            float energyIncrease =
                (float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0)
                * GetTotalEnergyRegenRate();
            Energy += energyIncrease;

            if (Energy > MaxEnergy)
            {
                Energy = MaxEnergy;
            }

            if (Energy > prevEnergy)
            {
                float deltaInc = (Energy - prevEnergy);

                //  Reduce Energy battery power remaining based on energy increase
                if (deltaInc * Config.PlayerConfig.BatteryDrainModifier > 0f)
                {
                    NewBattery nbat = Equipment.Battery as NewBattery;
                    if (nbat != null)
                    {
                        if (nbat.BatteryCharge > 0)
                        {
                            // Regen gained is charged against a NewBattery's reserve, scaled by
                            // the config's BatteryDrainModifier. A zero or negative modifier skips
                            // this, and a battery already at zero is not touched.
                            nbat.BatteryCharge -= deltaInc
                                                    * Config.PlayerConfig.BatteryDrainModifier;

                            if (nbat.BatteryCharge <= 0f)
                            {
                                // On the frame the charge reaches zero it is clamped, the depleted
                                // sound plays, and the main player gets the one-time depletion
                                // dialogue if the AI can interrupt. If the AI is busy at that
                                // moment, the dialogue waits for a later depletion, because an
                                // empty battery skips this branch.
                                nbat.BatteryCharge = 0f;
                                AudioHandler.PlaySoundFX("battery_reserve_depleted");

                                //  Battery depleted information AGIS information
                                if (this == SpaceGame._playerEntity)
                                {
                                    if (!SpaceGame._playerEntity.GetFlagValue("INFORMED_BATTERY_DEPLETED")
                                        && SpaceGame._playerEntity.AIEntity.CanInterrupt())
                                    {
                                        SpaceGame._playerEntity.SetFlagValue(
                                            "INFORMED_BATTERY_DEPLETED", true);

                                        SpaceGame._playerEntity.AIEntity.SayDialogue(464);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Stamina regenerates only outside the regen delay. While the shield is actually held
            // and equipped, and not rolling, the shield regen rate is used instead of the base
            // rate.
            if (!IsInStaminaRegenDelay())
            {
                bool usingShield = false;

                if (HoldingShield
                    && !_rolling && HeldItem != null
                    && Equipment.Shield != null && HeldItem is Shield)
                {
                    usingShield = true;
                }

                if (usingShield)
                {
                    AdjustStamina((float)gameTime.ElapsedGameTime.TotalSeconds
                        * BaseShieldStaminaRegenRatePerSecond, false);
                }
                else
                {
                    AdjustStamina((float)gameTime.ElapsedGameTime.TotalSeconds
                        * BaseStaminaRegenRatePerSecond, false);
                }   
            }

            if (FullnessPercent > 0)
            {
                if (LivingEntityStatusEffects.HealthRegenReduction >= 0)
                {
                    // While fullness is above zero and health regen is not reduced, the WELL_FED
                    // status effect is added again every frame.
                    AddStatusEffect(StatusEffect.GetStatusEffectByType(
                        StatusEffectType.WELL_FED, this, 1000f, 0.5f,
                        false, false));
                }

                // Fullness drains per second at the base loss times the status-effect multiplier,
                // eight times faster on a TechToilet, and is clamped at zero.
                float fullnessPercentLoss = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0)
                    * (fullnessPercentLossPerSecond * LivingEntityStatusEffects.FullnessDrainMultiplier);

                if (_entityMountedOn is TechToilet)
                {
                    fullnessPercentLoss *= 8f;
                }

                FullnessPercent -= fullnessPercentLoss;
            }
            if (FullnessPercent < 0)
            {
                FullnessPercent = 0;
            }

            if (IsLocalPlayer)
            {
                // Grab range resets to 256 each frame and grows with the sapphire grade in the
                // manipulate-gem slot, from 300 for raw up to 512 for brilliant. Any other gem
                // keeps 256.
                GrabRange = 256;
                if (Equipment.ManipulateGem != null)
                {
                    switch (Equipment.ManipulateGem.NewInventoryItemType)
                    {
                        case InventoryItemType.GEM_SAPPHIRE_RAW:
                            GrabRange = 300;
                            break;
                        case InventoryItemType.GEM_SAPPHIRE_ROUGH:
                            GrabRange = 350;
                            break;
                        case InventoryItemType.GEM_SAPPHIRE_REFINED:
                            GrabRange = 400;
                            break;
                        case InventoryItemType.GEM_SAPPHIRE_FACETED:
                            GrabRange = 450;
                            break;
                        case InventoryItemType.GEM_SAPPHIRE_BRILLIANT:
                            GrabRange = 512;
                            break;
                    }
                }
            }

            if (_aiEntity.CanInterrupt())
            {
                if (_aiEntity.CanInterrupt() && IsLocalPlayer)
                {
                    if (_aiEntity.CanInterrupt() &&
                        _curCheckLightTime < _maxCheckLightTime)
                    {
                        // The light timer only advances while below its maximum. Once the
                        // light-advice flag is set, the timer stays at the maximum and this check
                        // does no more work.
                        _curCheckLightTime += gameTime.ElapsedGameTime.Milliseconds;

                        if (_curCheckLightTime >= _maxCheckLightTime)
                        {
                            if (!GetFlagValue("HasBeenInformedAboutLight"))
                            {
                                _curCheckLightTime = 0;

                                int lightLevel = _map.GetLightLevelAtTile(
                                    CurTile.X, CurTile.Y);

                                // Light below 32 at the current tile adds a tick, and brighter
                                // light resets the count. The dialogue fires once _maxLightTicks
                                // dim checks have happened in a row, and the flag makes sure it
                                // fires only once.
                                if (lightLevel < 32)
                                {
                                    _lightTicks++;

                                    if (_lightTicks >= _maxLightTicks)
                                    {
                                        SetFlagValue(
                                            "HasBeenInformedAboutLight", true);

                                        DialogueBox d = new DialogueBox(
                                            Config.GetDialogueData(
                                                206),
                                            "AGIS");
                                        DialogueHandler.AddDialogue(d);
                                        d.SetTargetEntity(this as LivingEntity);
                                        _aiEntity.Say(d);
                                    }
                                }
                                else
                                {
                                    _lightTicks = 0;
                                }
                            }
                        }
                    }

                    if (_aiEntity.CanInterrupt())
                    {
                        // The tutorial check runs each time _curTutorialPopupCheckTimeMS reaches
                        // _maxTutorialPopupCheckTimeMS, then resets. The encumbrance advice plays
                        // once, when encumbrance reaches the heavy threshold, guarded by its flag.
                        _curTutorialPopupCheckTimeMS += gameTime.ElapsedGameTime.Milliseconds;
                        if (_curTutorialPopupCheckTimeMS >= _maxTutorialPopupCheckTimeMS)
                        {
                            _curTutorialPopupCheckTimeMS = 0;

                            if (_aiEntity.CanInterrupt() &&
                                Equipment.Encumbrance >= Equipment.HeavyEncumbrance)
                            {
                                if (!GetFlagValue("HasBeenInformedAboutEncumbrance"))
                                {
                                    SetFlagValue("HasBeenInformedAboutEncumbrance",
                                        true);

                                    DialogueBox d = new DialogueBox(
                                        Config.GetDialogueData(
                                            208),
                                        "AGIS");
                                    DialogueHandler.AddDialogue(d);
                                    d.SetTargetEntity(this as LivingEntity);
                                    _aiEntity.Say(d);
                                }
                            }

                            if (_aiEntity.CanInterrupt() &&
                                Equipment.Encumbrance >= Equipment.HeavyEncumbrance)
                            {
                                if (!GetFlagValue("HasBeenInformedAboutEncumbrance"))
                                {
                                    SetFlagValue("HasBeenInformedAboutEncumbrance",
                                        true);

                                    DialogueBox d = new DialogueBox(
                                        Config.GetDialogueData(
                                            208),
                                        "AGIS");
                                    DialogueHandler.AddDialogue(d);
                                    d.SetTargetEntity(this as LivingEntity);
                                    _aiEntity.Say(d);
                                }
                            }
                        }
                    }
                }
            }

            if (HoldingShield && !_rolling && HeldItem != null && Equipment.Shield != null
                && HeldItem is Shield)
            {
                // This uses the same shield test as the stamina rate above, and drives the
                // shield's secondary-attack update while it blocks.
                HeldItem.SecondaryAttackUpdate(gameTime, this);
            }

            if (IsLocalPlayer)
            {
                bool hasAlienItem = false;
                if (GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) != null)
                {
                    hasAlienItem = true;
                }

                // Tooltip regions are recalculated only on the frame the alien-device key item is
                // gained or lost, not every frame.
                if (hasAlienItem != _hasAlienDevice)
                {
                    _hasAlienDevice = hasAlienItem;

                    NewHUD.CalculateTooltipRegions();
                }
            }

            if (this == SpaceGame._playerEntity &&
                Equipment.Shield != null && Equipment.Shield.NewInventoryItemType ==
                InventoryItemType.CRAWLER_SHIELD)
            {
                (Equipment.Shield as CrawlerShield).UpdateWhileEquipped(gameTime);
            }

            // Pets are walked from the end so RemoveAt does not skip the next entry. Pets outside
            // the map's active chunks are updated here, and dead pets are removed whether or not
            // they were updated.
            for (var i = Pets.Count - 1; i >= 0; i--)
            {
                var pet = Pets[i];
                if (!map.ActiveChunks.Contains(pet.CurChunk))
                {
                    pet.Update(gameTime, map);
                }

                if (pet.IsDead)
                {
                    Pets.RemoveAt(i);
                }
            }

            if (_recallEntryTimeRemaining > 0)
            {
                _recallEntryTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;

                // While the recall-entry timer runs, its effect is re-triggered every frame at the
                // character's centre, offset 32 units on Y.
                ParticleHandler.TriggerManagedPersistent(
                    _pIDRecallEntry,
                    "ParticleEffects/spell_recall_entry",
                    CurGlobalCenter + new Vector2(0, 32f),
                    ParticleDepth.OVER_LIGHTING);
            }

            if (_recallExitTimeRemaining > 0)
            {
                _recallExitTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // The tool handlers run last, after movement, rotation and the held-item swap, so they
            // use this frame's final pose and held item. The laser origin is computed after
            // HandleHeldItem for the same reason.
            HandleWristLight(gameTime, map);
            HandleWristScanner(gameTime, map);
            HandleGrabLaser(gameTime, map);
            HandleGrappleLaser(gameTime, map);
            HandleHeldItem(gameTime);
            HandleTemporaryHelditems(gameTime);
            HandleQuickSlots(gameTime);
            _laserGlobalCenter = CalculateLaserGlobalPos(_heldItem, false);

            HandleParasiticTendrils(gameTime);
        }
    }
}
