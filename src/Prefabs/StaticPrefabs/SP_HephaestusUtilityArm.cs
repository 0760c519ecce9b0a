/*
 * Runs a tutorial diagnostic sequence on an animated arm in four stages: light, grab, dig and
 * scan. Update polls the world each frame and decides when a stage is done, while
 * KeyframeTriggerEvent reacts when an animation finishes and starts the next one. The chain runs
 * idle → deployLight → retractLight → deployGrab → retractGrab → deployDig → retractDig →
 * deployScan → retractScan → idle. Every step goes through SetState, which swaps the animation,
 * resets that stage's fields and updates a nearby supply room display. Update only starts a
 * sequence from "idle". The constructor leaves the arm "retracted", and RightClicked moves it to
 * "idle" when debug input is open.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_HephaestusUtilityArm : RiggedStaticPrefab
    {
        /// <summary>
        /// Set true only when the deployLight animation completes, and cleared by every SetState.
        /// Light is counted only while it is true, so the light test begins once the arm is fully
        /// out.
        /// </summary>
        private bool _deployed = false;
        /// <summary>
        /// Milliseconds of unbroken wrist light. It resets to 0 on any frame without light and on
        /// entering deployLight.
        /// </summary>
        public double _lightDetectTime;
        private float _lightDetectRange = 300;
        /// <summary>
        /// The light must stay on longer than this. At about 16.7 ms per frame that is 61 frames in
        /// a row (61 × 16.7 ≈ 1017 &gt; 1000).
        /// </summary>
        public double _maxLightDetectTime = 1000;

        /// <summary>
        /// The battery spawned when the deployGrab animation completes. It is cleared on entering
        /// deployGrab, and Update watches its Floating flag.
        /// </summary>
        InventoryItem _grabBattery;

        /// <summary>
        /// Wait, in milliseconds, between the battery ceasing to float and the arm retracting.
        /// </summary>
        private int _maxRetractGrabTime = 2000;
        /// <summary>
        /// Counts down from _maxRetractGrabTime once _delayingRetract is set.
        /// </summary>
        private double _retractGrabTimeRemaining;
        /// <summary>
        /// Once true, Update skips the battery check, so the countdown is armed only once per grab
        /// stage.
        /// </summary>
        private bool _delayingRetract = false;

        /// <summary>
        /// Set by the "hideBlock" trigger after the tile is written at GetDigTileLoc(). It stays
        /// true for the rest of the dig stage.
        /// </summary>
        private bool _placedBlock;
        /// <summary>
        /// Set when the placed tile has been dug out. From then on the player is expected to put a
        /// block back (see IsWaitingForPlace).
        /// </summary>
        private bool _removedBlock;
        private bool _showBlockOutline = false;

        /// <summary>
        /// Source rectangles inside the _mapPath texture atlas. They are drawn from _texture with
        /// their Location.
        /// </summary>
        private TextureBounds _blockOutline;
        private TextureBounds _triangleFade;
        private TextureBounds _holoProjector;

        Texture2D _texture;

        /// <summary>
        /// Angle used to draw the holoprojector sprite. It copies the bone's animated rotation,
        /// except while waiting for a block to be placed, when Update turns it toward the dig tile.
        /// </summary>
        private float _overrideRotation = 0;

        /// <summary>
        /// Countdown in milliseconds before an idle arm may look for a player again. RightClicked
        /// sets it to 5000. It uses the whole-millisecond part of the frame time, so a 16.7 ms
        /// frame subtracts 16.
        /// </summary>
        private int _armDelay;

        /// <summary>
        /// One-shot timers set to 3000 ms after the light test and the scan test succeed. Each runs
        /// a hint check once when it crosses zero.
        /// </summary>
        private double _timeTillWarnAboutLight;
        private double _timeTillInformAboutHolster;

        // textures use temporary hephaestus map
        private string _mapPath = "Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestusUtilityArmDict";

        /// <summary>
        /// Registers one animation per state name that SetState and KeyframeTriggerEvent use. It
        /// loads the overlay sprites from the shared atlas and starts in the "retracted" pose,
        /// which Update ignores until the state becomes "idle".
        /// </summary>
        public SP_HephaestusUtilityArm()
            : base("Hephaestus Utility Arm", _tileData, StaticPrefabType.HEPHAESTUS_UTILITY_ARM)
        {
            AnimationPlayer.AddAnimation("retracted", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_retracted"));
            AnimationPlayer.AddAnimation("deployLight", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_deploy_lightTest"));
            AnimationPlayer.AddAnimation("retractLight", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_retract_lightTest"));
            AnimationPlayer.AddAnimation("deployGrab", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_deploy_grabTest"));
            AnimationPlayer.AddAnimation("retractGrab", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_retract_grabTest"));
            AnimationPlayer.AddAnimation("deployDig", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_deploy_digTest"));
            AnimationPlayer.AddAnimation("retractDig", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_retract_digTest"));
            AnimationPlayer.AddAnimation("deployScan", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_deploy_scanTest"));
            AnimationPlayer.AddAnimation("retractScan", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/hephaestusUtilityArm/hephaestus_utility_arm_retract_scanTest"));

            _texture = ContentHandler.getTextureDictionary(_mapPath).Texture;
            _blockOutline = ContentHandler.getTextureBounds("hephaestus_utility_arm_test_block_outline", _mapPath);
            _triangleFade = ContentHandler.getTextureBounds("whiteTriangleFade", _mapPath);
            _holoProjector = ContentHandler.getTextureBounds("hephaestus_utility_arm_holoprojector", _mapPath);

            AnimationPlayer.StartAnimation("retracted", false);
            State = "retracted";
            _requiresFloor = false;
            // Both Draw paths add this offset to the position where the rig is drawn.
            _animationOffset.X = 112;
            _animationOffset.Y = 24;
            _cutOutBounds = false;
            _density = 128;
            Description = "That is a mechanical utility arm and associated housing.";
            CodexCategory = "Hephaestus Technology";
            DrawsInSpriteBatch = true;
        }

        public override void Update(GameTime gameTime)
        {
            // Base update runs first, so the animation and its keyframe events advance before the
            // state checks below.
            base.Update(gameTime);

            if (_armDelay > 0)
            {
                _armDelay -= gameTime.ElapsedGameTime.Milliseconds;
            }

            if (_timeTillWarnAboutLight > 0)
            {
                // The hint fires only on the frame this countdown crosses zero. After that the
                // outer check is false and it never repeats.
                _timeTillWarnAboutLight -= gameTime.ElapsedGameTime.TotalMilliseconds;

                // check to discourage wrist light use
                if (_timeTillWarnAboutLight <= 0)
                {
                    // if player is still using the wrist light
                    if (SpaceGame._playerEntity._wristLight.LitVeryRecently(0.1f))
                    {
                        // if player has interruptable
                        if (SpaceGame._playerEntity.AIEntity != null && SpaceGame._playerEntity.AIEntity.CanInterrupt())
                        {
                            // if player hasn't been informed in a previous utility arm
                            if (!SpaceGame._playerEntity.GetFlagValue("INFORMED_TURNOFF_LIGHT"))
                            {
                                // set the flag and say the dialogue
                                SpaceGame._playerEntity.SetFlagValue("INFORMED_TURNOFF_LIGHT", true);
                                SpaceGame._playerEntity.AIEntity.SayDialogue(449);
                            }
                        }
                    }
                }
            }

            // check to suggest holstering
            if (_timeTillInformAboutHolster > 0)
            {
                // Same one-shot pattern as the light warning. The flag on the player means only
                // one arm ever speaks each hint.
                _timeTillInformAboutHolster -= gameTime.ElapsedGameTime.TotalMilliseconds;

                // check to suggest holstering
                if (_timeTillInformAboutHolster <= 0)
                {
                    // if player has a holdable item
                    if (SpaceGame._playerEntity.HeldItem != null)
                    {
                        // if player has interruptable
                        if (SpaceGame._playerEntity.AIEntity != null && SpaceGame._playerEntity.AIEntity.CanInterrupt())
                        {
                            // if player hasn't been informed of holster help in a previous utility arm
                            if (!SpaceGame._playerEntity.GetFlagValue("INFORMED_HOLSTER"))
                            {
                                // set the flag and say the dialogue
                                SpaceGame._playerEntity.SetFlagValue("INFORMED_HOLSTER", true);
                                SpaceGame._playerEntity.AIEntity.SayDialogue(456);
                            }
                        }
                    }

                    // Added whenever the timer expires, whether or not the dialogue was spoken.
                    SpaceGame._hud._helpMenu.AddEntry("HOLSTER", false);
                }
            }

            // Idle arms start a new sequence when any suitable player is in view.
            if (State == "idle")
            {
                if (_armDelay <= 0)
                {
                    // find closest player that needs diagnostics
                    float lowestDist = float.MaxValue;
                    PlayerEntity closestPlayer = null;
                    // A candidate must carry the MEG tool, lack the completion flag and be in line
                    // of sight. Distance is compared before the line-of-sight test, so that test
                    // runs only for nearer candidates.
                    foreach (PlayerEntity player in Map.Players)
                    {
                        if (player.HasMEGTool)
                        {
                            if (!player.GetFlagValue("MEG_DIAGNOSTICS_COMPLETE"))
                            {
                                float dist = GeomUtils.distance(player.CurGlobalCenter, GlobalCenter);
                                if (closestPlayer == null || dist < lowestDist)
                                {
                                    if (Map.IsLineOfSight(GlobalCenter, player.CurGlobalCenter, this, false))
                                    {
                                        closestPlayer = player;
                                        lowestDist = dist;
                                    }
                                }
                            }
                        }
                    }

                    if (closestPlayer != null)
                    {
                        // The found player is only used to decide whether to deploy. The sequence
                        // itself reacts to any player.
                        SetState("deployLight", true);
                    }
                }
            }

            // While waiting for the player to put a block back, the projector turns smoothly
            // toward the dig tile instead of following the animation.
            if (State == "deployDig" && _removedBlock)
            {
                IntPoint retBlockLoc = GetDigTileLoc();
                Vector2 blockCenter = GetGlobalBonePosition("hephaestus_utility_arm_holoprojector", Vector2.Zero);
                // Tile coordinates to the pixel center of a 32-pixel tile, e.g. tile (10, 5) →
                // (336, 176).
                Vector2 targetPos = new Vector2((retBlockLoc.X * 32) + 16, (retBlockLoc.Y * 32) + 16);
                float baseAngle = GeomUtils.getAimAngleRad(blockCenter, targetPos);
                // magic number not a great solution
                float targetAngle = baseAngle - (float)(Math.PI / 4) - (float)(Math.PI / 2);
                float diffAngle = GeomUtils.diffAngleRadSlow(_overrideRotation, targetAngle);
                // A turn rate of π radians per second. A 16 ms frame gives about 0.05 rad per
                // step.
                float lerpSpeed = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * Math.PI);

                // Moves one step toward the target. Once the remaining gap is within a step it
                // snaps exactly onto the target, so it never overshoots back and forth.
                if (Math.Abs(diffAngle) > lerpSpeed)
                {
                    // diffAngleRadSlow's sign convention means a positive difference is closed by
                    // decreasing the rotation.
                    if (diffAngle > 0)
                    {
                        _overrideRotation -= lerpSpeed;
                    }
                    else if (diffAngle < 0)
                    {
                        _overrideRotation += lerpSpeed;
                    }
                }
                else
                {
                    // Same value as targetAngle.
                    _overrideRotation = baseAngle - (float)(Math.PI / 4) - (float)(Math.PI / 2);
                }
            }
            else
            {
                // Otherwise the bone's current rotation is copied each frame, so turning later
                // starts from the animated pose without a jump.
                int holoProjectorBoneIndex = _animationPlayer.GetBoneTransformIndex("hephaestus_utility_arm_holoprojector");
                BoneTransformation boneTransform = _animationPlayer.BoneTransformations[holoProjectorBoneIndex];
                _overrideRotation = boneTransform.Rotation;
            }

            if (State == "deployLight")
            {
                if (_deployed)
                {
                    // Any player's wrist light counts, not only the player who triggered the
                    // sequence.
                    bool anyLight = false;
                    foreach (PlayerEntity player in Map.Players)
                    {
                        if (player != null && player._wristLight != null)
                        {
                            if (player._wristLight.LitVeryRecently(0.1f))
                            {
                                anyLight = true;
                            }
                        }
                    }

                    if (anyLight)
                    {
                        _lightDetectTime += gameTime.ElapsedGameTime.TotalMilliseconds;

                        // Strict greater-than, so exactly 1000 ms is not yet enough.
                        if (_lightDetectTime > _maxLightDetectTime)
                        {
                            AudioHandler.PlayPositionalSoundFX("megTutorial_confirmation_ding", GlobalCenter);
                            SetState("retractLight", true);
                            // Starts the check that, three seconds later, asks the player to turn
                            // the light off if it is still lit.
                            _timeTillWarnAboutLight = 3000;
                        }
                    }
                    else
                    {
                        _lightDetectTime = 0;
                    }
                }
            }
            else if (State == "deployGrab")
            {
                // After the battery lands, the arm waits _maxRetractGrabTime before retracting and
                // moving on to the dig test.
                if (_delayingRetract)
                {
                    _retractGrabTimeRemaining -= gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (_retractGrabTimeRemaining <= 0)
                    {
                        AudioHandler.PlayPositionalSoundFX("megTutorial_confirmation_ding", GlobalCenter);
                        SetState("retractGrab", true);
                    }
                }
                else if (_grabBattery != null)
                {
                    // The battery is spawned with Floating set. Once something clears that flag,
                    // the delayed retract is armed.
                    if (!_grabBattery.Floating)
                    {
                        _delayingRetract = true;
                        _retractGrabTimeRemaining = _maxRetractGrabTime;
                    }
                }
            }
            else if (State == "deployDig")
            {
                // _removedBlock is tested before _placedBlock because _placedBlock stays true
                // after the block is dug out. Reversing the order would keep re-detecting air.
                if (_removedBlock)
                {
                    IntPoint retBlockLoc = GetDigTileLoc();
                    Tile tile = Map.GetTileUnsafe(retBlockLoc.X, retBlockLoc.Y);
                    // Any non-air tile counts as the block being put back, not only the tile the
                    // arm placed.
                    if (!tile.IsAir())
                    {
                        AudioHandler.PlayPositionalSoundFX("megTutorial_confirmation_ding", GlobalCenter);
                        SetState("retractDig", true);
                    }
                }
                else if (_placedBlock)
                {
                    IntPoint placedBlockLoc = GetDigTileLoc();
                    // The tile the arm placed is now air, so the player has dug it out. The
                    // display switches to the placement prompt and IsWaitingForPlace becomes true.
                    if (Map.GetTileUnsafe(placedBlockLoc.X, placedBlockLoc.Y).IsAir())
                    {
                        _removedBlock = true;
                        AudioHandler.PlayPositionalSoundFX("megTutorial_confirmation_ding", GlobalCenter);
                        SetDisplay("DIAGNOSTICS_PLACE");
                    }
                }
            }
            else if (State == "deployScan")
            {
                // SetState changes State on this same frame, so this completion block runs once
                // per scan.
                if (Scanned)
                {
                    AudioHandler.PlayPositionalSoundFX("megTutorial_confirmation_ding", GlobalCenter);
                    SetState("retractScan", true);

                    // find closest player that needs diagnostics
                    float lowestDist = float.MaxValue;
                    PlayerEntity closestPlayer = null;
                    // Unlike the idle search, this one does not require the MEG tool. The nearest
                    // player in view without the flag is marked complete.
                    foreach (PlayerEntity player in Map.Players)
                    {
                        if (!player.GetFlagValue("MEG_DIAGNOSTICS_COMPLETE"))
                        {
                            float dist = GeomUtils.distance(player.CurGlobalCenter, GlobalCenter);
                            if (closestPlayer == null || dist < lowestDist)
                            {
                                if (Map.IsLineOfSight(GlobalCenter, player.CurGlobalCenter, this, false))
                                {
                                    closestPlayer = player;
                                    lowestDist = dist;
                                }
                            }
                        }
                    }

                    if (closestPlayer != null)
                    {
                        AudioHandler.PlayPositionalSoundFX("megTutorial_confirmation_ding", GlobalCenter);
                        closestPlayer.SetFlagValue("MEG_DIAGNOSTICS_COMPLETE", true);
                        // Starts the holster hint check three seconds later.
                        _timeTillInformAboutHolster = 3000;
                    }

                    // indicate that gate 1 leading out of the hangar can open
                    foreach (Chunk chunk in Map._chunks)            // CAUTION: This should change for larger maps
                    {
                        foreach (StaticPrefab prefab in chunk.StaticPrefabs)
                        {
                            if (prefab.StaticPrefabType == StaticPrefabType.HANGAR_SECURITY_GATE)
                            {
                                SP_HangarSecurityGate gate = prefab as SP_HangarSecurityGate;
                                if (gate._gateKey == 1 && gate.State == "closed")
                                {
                                    gate.SetState("opening");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only in the dig stage, between the player digging out the placed block and putting
        /// one back.
        /// </summary>
        public bool IsWaitingForPlace()
        {
            if (State == "deployDig" && _removedBlock)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws the rig at world position. In the placement phase of the dig stage it adds a beam,
        /// the rotating projector and an outline on the target tile.
        /// </summary>
        public override void DrawInSpriteBatch(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            _animationPlayer.Draw(ref spriteBatch, Color.White, new Vector2(Position.X + _animationOffset.X, Position.Y + _animationOffset.Y));

            if (State == "deployDig")
            {
                if (_removedBlock)
                {
                    IntPoint retBlockLoc = GetDigTileLoc();
                    Vector2 blockCenter = GetGlobalBonePosition("hephaestus_utility_arm_holoprojector", Vector2.Zero);
                    Vector2 targetPos = new Vector2((retBlockLoc.X * 32) + 16, (retBlockLoc.Y * 32) + 16);
                    float baseAngle = GeomUtils.getAimAngleRad(blockCenter, targetPos);

                    // The origin is the top center of the triangle, so it pivots at the projector.
                    // Adding π to the aim angle turns the beam around, and the 0.25 × 0.75 scale
                    // narrows and shortens it.
                    Vector2 origin = new Vector2(_triangleFade.Location.Width / 2, 0f);
                    Vector2 scale = new Vector2(0.25f, 0.75f);
                    spriteBatch.Draw(_texture, blockCenter, _triangleFade.Location, Color.Cyan, baseAngle + (float)Math.PI, origin, scale, SpriteEffects.None, 0f);
                    // Drawn centered on its own midpoint and rotated by the angle Update steers
                    // toward the tile.
                    spriteBatch.Draw(_texture, blockCenter, _holoProjector.Location, Color.White, _overrideRotation, new Vector2(_holoProjector.Location.Width / 2, _holoProjector.Location.Height / 2), Vector2.One, SpriteEffects.None, 0f);

                    // Outline at the top-left pixel of the dig tile, e.g. tile (17, 11) → (544,
                    // 352).
                    spriteBatch.Draw(_texture, new Vector2(retBlockLoc.X * 32, retBlockLoc.Y * 32), _blockOutline.Location, Color.White);
                }
            }
        }

        /// <summary>
        /// Opens and closes its own sprite batch with the given transform, and draws the rig at the
        /// passed screen coordinates with the passed tint.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);

            _animationPlayer.Draw(ref spriteBatch, color, new Vector2(screenX + _animationOffset.X, screenY + _animationOffset.Y));

            spriteBatch.End();
        }

        /// <summary>
        /// Each state starts from a clean set of texture overrides that hides only the "hUA_devEnv"
        /// bone. It clears _deployed so the light test waits for the new deploy animation, runs the
        /// per-state setup, then calls the base SetState last.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            // clear the overrides from the last state
            _animationPlayer.ClearBoneTextureOverrides();
            _animationPlayer.AddBoneTextureOverride("hUA_devEnv", "transparent");

            _deployed = false;
            State = state;

            StaticPrefab closestTable = null;

            switch (state)
            {
                case "idle":
                    this.AnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    break;
                case "retracted":
                    this.AnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    break;
                case "deployLight":
                    this.AnimationPlayer.TransitionToAnimation("deployLight", 0.25f);
                    // Resets the light timer so light from an earlier run does not carry over.
                    _lightDetectTime = 0;
                    SetDisplay("DIAGNOSTICS_LIGHT");
                    _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_base", "hephaestus_utility_arm_base_lightTest");
                    break;
                case "retractLight":
                    this.AnimationPlayer.TransitionToAnimation("retractLight", 0.25f);
                    break;
                case "deployGrab":
                    this.AnimationPlayer.TransitionToAnimation("deployGrab", 0.25f);
                    // Forgets any earlier battery, so Update waits for the one spawned when this
                    // animation completes.
                    _grabBattery = null;
                    _delayingRetract = false;
                    SetDisplay("DIAGNOSTICS_GRAB");
                    _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_base", "hephaestus_utility_arm_base_grabTest");
                    break;
                case "retractGrab":
                    // Hides the item bone so the battery held by the rig is not drawn during the
                    // retract.
                    _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_item", "transparent");
                    this.AnimationPlayer.TransitionToAnimation("retractGrab", 0.25f);
                    break;
                case "deployDig":
                    this.AnimationPlayer.TransitionToAnimation("deployDig", 0.25f);
                    // Raises the nearest supply table, if one is found, for the dig test. The
                    // "unhideBlock" keyframe lowers it again.
                    closestTable = GetClosestTable();

                    if (closestTable != null)
                    {
                        closestTable.SetState("raise", true);
                    }

                    // Both dig flags start false. The "hideBlock" keyframe and Update then advance
                    // them in order.
                    _placedBlock = false;
                    _removedBlock = false;
                    SetDisplay("DIAGNOSTICS_DIG");
                    _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_base", "hephaestus_utility_arm_base_digTest");
                    break;
                case "retractDig":
                    this.AnimationPlayer.TransitionToAnimation("retractDig", 0.25f);
                    _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_item", "transparent");
                    break;
                case "deployScan":
                    this.AnimationPlayer.TransitionToAnimation("deployScan", 0.25f);
                    // Clears any earlier scan so only a new one finishes this stage.
                    Scanned = false;
                    SetDisplay("DIAGNOSTICS_SCAN");
                    _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_base", "hephaestus_utility_arm_base_scanTest");
                    break;
                case "retractScan":
                    this.AnimationPlayer.TransitionToAnimation("retractScan", 0.25f);
                    // Shows the success screen while the arm retracts. The final animation
                    // completion returns the arm to idle.
                    SetDisplay("DIAGNOSTICS_OK");
                    break;
            }

            base.SetState(state, networkUpdate, alternateID);
        }

        /// <summary>
        /// Sets nearby supply room displays, found through the current chunk, to a diagnostics
        /// screen. It does nothing when CurChunk is null. It links the arm into the display before
        /// setting the state, and skips displays already in that state so the same state is not
        /// re-entered.
        /// </summary>
        public void SetDisplay(string state)
        {
            if (CurChunk != null)
            {
                foreach (StaticPrefab nearbyPrefab in CurChunk.NearbyStaticPrefabs)
                {
                    StaticPrefab closestDisplay = null;
                    float lowestDist = float.MaxValue;

                    if (nearbyPrefab.StaticPrefabType == StaticPrefabType.SUPPLY_ROOM_DISPLAY)
                    {
                        float dist = GeomUtils.distance(GlobalCenter, nearbyPrefab.GlobalCenter);
                        if (closestDisplay == null || dist < lowestDist)
                        {
                            closestDisplay = nearbyPrefab;
                            lowestDist = dist;
                        }
                    }

                    if (closestDisplay != null)
                    {
                        if (closestDisplay.State != state)
                        {
                            (closestDisplay as SP_SupplyRoomDisplay).UtilityArm = this;
                            (closestDisplay as SP_SupplyRoomDisplay).SetState(state);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the nearest HEPHAESTUS_SUPPLY_TABLE among the current chunk's nearby static
        /// prefabs. It returns null when there is no chunk or no table.
        /// </summary>
        private StaticPrefab GetClosestTable()
        {
            if (CurChunk != null)
            {
                StaticPrefab closestTable = null;
                float lowestDist = float.MaxValue;

                foreach (StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
                {
                    if (prefab.StaticPrefabType == StaticPrefabType.HEPHAESTUS_SUPPLY_TABLE)
                    {
                        float dist = GeomUtils.distance(GlobalCenter, prefab.GlobalCenter);
                        if (closestTable == null || dist < lowestDist)
                        {
                            closestTable = prefab;
                            lowestDist = dist;
                        }
                    }
                }

                return closestTable;
            }

            return null;
        }

        /// <summary>
        /// Drives the animation-side part of the chain. Completing each retract animation starts
        /// the next deploy, and the "hideBlock"/"unhideBlock" keyframes edit the dig tile.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_animationPlayer.CurrentAnimation == "deployLight")
                {
                    // Only now does Update start counting light.
                    _deployed = true;
                }
                else if (_animationPlayer.CurrentAnimation == "retractLight")
                {
                    SetState("deployGrab", true);
                }
                else if (_animationPlayer.CurrentAnimation == "deployGrab")
                {
                    // Hides the rig's item bone and replaces it with a real world item at the same
                    // spot, so the battery seems to leave the arm.
                    _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_item", "transparent");

                    Vector2 position = GetGlobalBonePosition("hephaestus_utility_arm_item", Vector2.Zero);
                    InventoryItem newBattery = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.SMALL_BATTERY);
                    // Centers the item on the bone, e.g. a bone at (400, 300) and a 16 × 16
                    // battery give (392, 292).
                    newBattery.X = position.X - (newBattery.Width / 2);
                    newBattery.Y = position.Y - (newBattery.Height / 2);
                    newBattery.Floating = true;
                    // Spawned floating and not manually pickable. Update waits for Floating to
                    // become false before retracting.
                    newBattery.AllowManualPickup = false;
                    Map.ServerOnlyAddItem(newBattery);

                    Logger.WriteLine("Deploying battery");
                    // Keeps the reference so Update can watch the battery.
                    _grabBattery = newBattery;
                }
                else if (_animationPlayer.CurrentAnimation == "retractGrab")
                {
                    // The animation that ends the grab stage has finished, so the dig stage
                    // begins.
                    SetState("deployDig", true);
                }
                else if (_animationPlayer.CurrentAnimation == "retractDig")
                {
                    // The dig stage's retract has finished, so the scan stage begins.
                    SetState("deployScan", true);
                }
                else if (_animationPlayer.CurrentAnimation == "retractScan")
                {
                    // Back to idle. Update will start another sequence if a player still lacks the
                    // completion flag.
                    SetState("idle", true);
                }
            }
            else if (e.TriggerString == "hideBlock")
            {
                // Hides the held block sprite at the moment the real tile is written, so the block
                // seems to be set down.
                _animationPlayer.AddBoneTextureOverride("hephaestus_utility_arm_item", "transparent");
                IntPoint blockLoc = GetDigTileLoc();
                Tile tile = TileHandler.GetNewTileByID(147);
                Map.SetTile(blockLoc.X, blockLoc.Y, tile, false);
                // Tells Update the placed tile exists, so it can watch for it becoming air.
                _placedBlock = true;
            }
            else if (e.TriggerString == "unhideBlock")
            {
                // Clears every override, including the base-texture override SetState added for
                // this stage, then hides "hUA_devEnv" again.
                _animationPlayer.ClearBoneTextureOverrides();
                // brush over for original frame
                _animationPlayer.AddBoneTextureOverride("hUA_devEnv", "transparent");
                StaticPrefab closestTable = GetClosestTable();

                if (closestTable != null)
                {
                    // Lowers the table that deployDig raised.
                    closestTable.SetState("lower", true);
                }

                IntPoint blockLoc = GetDigTileLoc();
                // Overwrites the dig tile with SpaceGame.DummyTile without going through SetTile.
                Map.SetTileUnsafe(blockLoc.X, blockLoc.Y, SpaceGame.DummyTile);
            }
        }

        /// <summary>
        /// Fixed tile offset from the prefab's position. For X = 320 and Y = 96 this gives (10 + 7,
        /// 3 + 8) = (17, 11). The int cast truncates toward zero.
        /// </summary>
        public IntPoint GetDigTileLoc()
        {
            // magic numbers
            int retBlockX = (int)(X / 32) + 7;
            int retBlockY = (int)(Y / 32) + 8;
            return new IntPoint(retBlockX, retBlockY);
        }

        public override Vector2 GetGlobalScanOffsetPosition()
        {
            // The scan target point is the item bone's position shifted by (0, 40).
            return GetGlobalBonePosition("hephaestus_utility_arm_item", new Vector2(0, 40));
        }

        /// <summary>
        /// With debug input open, a right click restarts the arm. It goes idle and waits 5 seconds
        /// before looking for players.
        /// </summary>
        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            if (GameInput.DebugOpen)
            {
                SetState("idle", true);
                _armDelay = 5000;
            }
        }

        /// <summary>
        /// Footprint passed to the base constructor: one row of seven cells.
        /// </summary>
        private static int[,] _tileData = new int[,]
            {
                { 999, 999, 999, 999, 999, 999, 999 }
            };
    }
}
