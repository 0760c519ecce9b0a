/*
 * Drives a tesla turret bot with a single base rig. The angry AI issues SHOOT_TARGET when a target
 * is within range plus a buffer and visible from the coil. That action calls ZapPlayer, which
 * opens a 2000 ms zap window and resets the charge. During the window, Update calls Fire each
 * frame for player targets in range. Fire rebuilds the lightning bolts, deals damage every 300 ms,
 * and keeps a looping sound and particles going. Leaving range or running out the window clears
 * the bolts and stops the sound. DrawInWorld renders the bolts. Network code sends the current
 * action, plus the target's SteamID for SHOOT_TARGET.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using Demina;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Particles;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Mobs.TestBots
{
    class TestBot_Tesla : TestBot
    {
        /// <summary>
        /// This distance from the coil bone to the target is checked in Update, Fire and the AI.
        /// </summary>
        float _range = 350f;

        /// <summary>
        /// Fire runs this many links, each on the same target player. Damage is divided by the link
        /// number, so one tick deals 1.5 + 0.75 + 0.5 = 2.75, and each link adds another bolt.
        /// </summary>
        int _numLinks = 3;
        float _linkDist = 500f;

        List<LivingEntity> _touched = new List<LivingEntity>();


        /// <summary>
        /// Fire adds each frame's milliseconds to this counter. Once it reaches 300, that frame
        /// deals damage and the counter resets to 0.
        /// </summary>
        float _maxTimeMSToDamage = 300f;
        float _curTimeMSToDamage;

        /// <summary>
        /// ZapPlayer loads the window with 2000 ms and Update counts it down. A value of 0 or less
        /// means no zap is active.
        /// </summary>
        double _maxZapTimeMS = 2000;
        double _curZapTimeRemainingMS;

        /// <summary>
        /// This rate is scaled by the 0.3 s tick, giving 1.5 damage for the first link each tick.
        /// </summary>
        private float DAMAGE_PER_SECOND = 5f;

        /// <summary>
        /// The charge grows by elapsed seconds divided by SECONDS_TO_CHARGE until it reaches 1,
        /// then _charged is set. ZapPlayer resets both values.
        /// </summary>
        bool _charged;
        float _chargePercent;
        
        static float SECONDS_TO_CHARGE = 5f;

        /// <summary>
        /// Being static, this list is shared by all tesla bots, so any bot that clears it empties
        /// it for every bot.
        /// </summary>
        static List<List<LineSegment>> _activeBolts = new List<List<LineSegment>>();

        Cue _zapCue;

        /// <summary>
        /// Two particle IDs are reserved once per bot: _pID for the hit point and _pIDTesla for the
        /// coil effect.
        /// </summary>
        int _pID;
        int _pIDTesla;

        public TestBot_Tesla() : base("Tesla Bot", 55, 35, 7)
        {
            _livingEntityType = LivingEntityType.TEST_BOT_TESLA;

            _topLeftHemiBoneName = "tesla_hemi_nw";
            _topRightHemiBoneName = "tesla_hemi_ne";

            #region Turret Base
            //////////////////////////
            ////    TURRET BASE
            //////////////////////////

            List<Animation> turretBaseAnimations = new List<Animation>();

            _turretBaseAnimationPlayer = new AnimationPlayer();

            Animation turretBaseAnimation;

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/tesla/tesla_deploy");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("deploy", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/tesla/tesla_deployed");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("deployed", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/tesla/tesla_retract");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("retract", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/tesla/tesla_default");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("retracted", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/tesla/tesla_attack");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("attack", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/tesla/tesla_destroyed");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("destroyed", turretBaseAnimation);

            _turretBaseAnimationPlayer.KeyframeTriggerEvent += new KeyframeTriggerEventHandler(TurretBaseKeyframeTriggerEvent);
            _turretBaseAnimationPlayer.StartAnimation("retracted", false);

            // Unlike the kinetic bot, this one has only the base rig and no separate gun rig.
            _turretBaseRig = new AdditionalRig(this, "bot_base", _turretBaseAnimationPlayer, 0f, new string[0], new Vector2(0, 0));

            _additionalRigs.Add(_turretBaseRig);
            #endregion

            _turretBaseAnimationPlayer.AddBoneTextureOverride("tesla_base", "transparent");

            _pID = ParticleHandler.GetNextParticleID();
            _pIDTesla = ParticleHandler.GetNextParticleID();
        }

        /// <summary>
        /// With no gun rig, the end of base "deploy" both holds "deployed" and clears _deploying.
        /// The end of "retract" settles on "retracted" and restarts the body's "retract".
        /// </summary>
        protected override void TurretBaseKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_turretBaseAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("deployed", 0.25f);
                    _deploying = false;
                }
                else if (_turretBaseAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    _animationPlayer.StartAnimation("retract", true);
                }
            }
        }
        
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if(!_charged)
            {
                // Charge rises by (elapsed seconds) / 5, so a full charge takes 5 s. At 16.7 ms
                // per frame that is about 0.0033 per frame, or roughly 300 frames.
                _chargePercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) / SECONDS_TO_CHARGE;

                if(_chargePercent >= 1f)
                {
                    _charged = true;
                }
            }

            // Runs only while the zap window is open and a target exists. The window is reduced by
            // this frame's milliseconds before the range check.
            if(_curZapTimeRemainingMS > 0 && Target != null)
            {
                _curZapTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;

                Vector2 startPos = _turretBaseRig.GetGlobalBonePosition("tesla_coil", Vector2.Zero);
                float distanceToPlayer = GeomUtils.distance(startPos.X, startPos.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y);

                if (distanceToPlayer < _range)
                {
                    if(Target != null)
                    {
                        // Only player targets receive Fire. A non-player target in range still
                        // gets the loop sound and coil particles, but no damage or bolts.
                        if (Target is PlayerEntity)
                        {
                            Fire(Target as PlayerEntity, map);
                        }
                    }

                    // The cue is updated with the distance from the local player entity to this
                    // bot, not the distance to the target.
                    float distToPlayer = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y);
                    _zapCue = AudioHandler.UpdatePersistentCue(_zapCue, "sphere_bot_tesla_loop", distToPlayer, true);

                    ParticleHandler.TriggerManagedPersistent(_pIDTesla, "ParticleEffects/sphereBot_tesla_active", startPos, ParticleDepth.OVER_LIGHTING);

                }
                else
                {
                    // A target that leaves range ends the window at once and clears the bolts.
                    _touched.Clear();
                    _activeBolts.Clear();
                    _curZapTimeRemainingMS = 0;
                }
            }
            else
            {
                // Runs on every frame outside a zap window. It stops a playing loop immediately
                // and empties both lists.
                if (_zapCue != null && _zapCue.IsPlaying)
                {
                    _zapCue.Stop(AudioStopOptions.Immediate);
                }
                _touched.Clear();

                _activeBolts.Clear();
            }
        }

        /// <summary>
        /// Does nothing while deploying or retracting. Losing the target triggers a retract and
        /// drops to IDLE. Otherwise it makes a decision only when the bot is stuck, blocked on a
        /// side, or frustrated.
        /// </summary>
        protected override void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            if (_deploying || _retracting)
            {
                return;
            }

            if (Target == null)
            {
                PerformAction(LivingEntityAction.RETRACT, -1, -1);
                AIState = AIState.IDLE;
                return;
            }

            bool canMove = true;

            // Standing on an edge that is not a cliff blocks movement decisions. The block below
            // then runs only when _frustrated is set.
            if (IsOnEdge && !IsOnCliff)
            {
                canMove = false;
            }
            if ((canMove && (_stuckCounter >= _MAX_STUCK || !_canMoveLeft || !_canMoveRight)) || _frustrated)
            {
                this._stuckCounter = 0;
                // Distance is measured from the bot's center, but line of sight below is measured
                // from the coil bone.
                float distToPlayer = GeomUtils.distance(CurGlobalCenter, Target.CurGlobalCenter);

                Vector2 startPos = _turretBaseRig.GetGlobalBonePosition("tesla_coil", Vector2.Zero);

                // Within 50 units, the bot walks away from the target if that side is free. If
                // that side is blocked, it does nothing.
                if (distToPlayer < 50)
                {
                    // if we are too close, go in the oppposite direction
                    if (Target.CurGlobalCenter.X > CurGlobalCenter.X && _canMoveLeft)
                    {
                        PerformAction(LivingEntityAction.WALK_LEFT, 500, 1000);
                    }
                    else if (Target.CurGlobalCenter.X < CurGlobalCenter.X && _canMoveRight)
                    {
                        PerformAction(LivingEntityAction.WALK_RIGHT, 500, 1000);
                    }
                }
                else
                {
                    // Within range plus _randDistBuffer, the bot shoots only when it has line of
                    // sight. If the target is inside that distance but hidden, neither branch
                    // matches and the bot does nothing.
                    if (distToPlayer < _range + _randDistBuffer && (_map.IsLineOfSight(startPos, Target.CurGlobalCenter)))
                    {
                        PerformAction(LivingEntityAction.SHOOT_TARGET, 1000, 1000);
                    }
                    else if (distToPlayer > _range + _randDistBuffer)
                    {
                        if (Target.CurGlobalCenter.X < CurGlobalCenter.X && _canMoveLeft)
                        {
                            PerformAction(LivingEntityAction.WALK_LEFT, 500, 1000);
                        }
                        else if (Target.CurGlobalCenter.X > CurGlobalCenter.X && _canMoveRight)
                        {
                            PerformAction(LivingEntityAction.WALK_RIGHT, 500, 1000);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Wire format is one byte for the action. For SHOOT_TARGET only, an int32 flag follows
        /// (Write(0) and Write(1) take the int overload), then a ulong SteamID when the flag is 1.
        /// NetworkDeserializeCurrentAction must read the values in this same order.
        /// </summary>
        public override void NetworkSerializeCurrentAction(System.IO.BinaryWriter outmsg)
        {
            outmsg.Write((byte)_curLivingEntityAction);
            if(_curLivingEntityAction == LivingEntityAction.SHOOT_TARGET)
            {
                PlayerEntity targetPlayer = Target as PlayerEntity;
                if(targetPlayer == null)
                {
                    outmsg.Write(0);
                }
                else
                {
                    outmsg.Write(1);
                    outmsg.Write((ulong)targetPlayer.SteamID);
                }
            }
        }
        /// <summary>
        /// Reads the action byte, plus the flag and SteamID for SHOOT_TARGET. An unknown player
        /// leaves Target unchanged. The action then runs with 0, 0 arguments.
        /// </summary>
        public override void NetworkDeserializeCurrentAction(System.IO.BinaryReader inmsg)
        {
            LivingEntityAction livingEntityAction = (LivingEntityAction)inmsg.ReadByte();
            
            if(livingEntityAction == LivingEntityAction.SHOOT_TARGET)
            {
                int hasPlayerID = inmsg.ReadInt32();
                if(hasPlayerID == 1)
                {
                    // Casting the ulong to long and back keeps the same 64 bits, so the ID
                    // round-trips intact.
                    long steamID = (long)inmsg.ReadUInt64();

                    PlayerEntity targetPlayer = Network.NetworkUtils.GetPlayer(new Steamworks.CSteamID((ulong)steamID));
                    if(targetPlayer != null)
                    {
                        Target = targetPlayer;
                    }
                }
            }

            PerformAction(livingEntityAction, 0, 0);
        }
        /// <summary>
        /// Every action stops rolling. SHOOT_TARGET only opens the zap window and returns without
        /// calling the base helper. DIE plays "destroyed", clears the bolts, ends the window, swaps
        /// in damaged hemisphere textures, and then falls through to the base helper.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            _rolling = false;
            if (livingEntityAction == LivingEntityAction.SHOOT_TARGET)
            {
                ZapPlayer(Target as PlayerEntity);
                return;
            }
            else if (livingEntityAction == LivingEntityAction.DIE)
            {
                _turretBaseAnimationPlayer.StartAnimation("destroyed", true);
                _touched.Clear();

                _activeBolts.Clear();

                _curZapTimeRemainingMS = 0;

                _turretBaseAnimationPlayer.AddBoneTextureOverride("tesla_hemi_nw", "bot_hemi_nw_destroyed");
                _turretBaseAnimationPlayer.AddBoneTextureOverride("tesla_hemi_ne", "bot_hemi_ne_destroyed");
            }
            base.PerformActionHelper(livingEntityAction);
        }
        protected override void InitializeDrops()
        {
            this.AddDrop(InventoryItemType.MICROCHIP, 1, 1, 0.25f);
            this.AddDrop(InventoryItemType.BALL_BEARING, 0, 2, 1f);
            this.AddDrop(InventoryItemType.WIRE_COPPER, 0, 2, 1f);
            this.AddDrop(InventoryItemType.SMALL_BATTERY, 1, 1, 0.1f);
        }
        /// <summary>
        /// Opens a full 2000 ms zap window and empties the charge. The playerEntity argument is not
        /// read.
        /// </summary>
        public void ZapPlayer(PlayerEntity playerEntity)
        {
            _curZapTimeRemainingMS = _maxZapTimeMS;
            _chargePercent = 0f; 
            _charged = false;
        }
        /// <summary>
        /// Clears the bolts on every call, so the bolts drawn each frame are the ones built in that
        /// frame's call. If the target is out of range, the window closes. If line of sight is
        /// blocked, it returns with the window still open and no bolts, so the zap resumes if sight
        /// returns.
        /// </summary>
        private void Fire(PlayerEntity targetPlayer, Map map)
        {
            Vector2 startPos = _turretBaseRig.GetGlobalBonePosition("tesla_coil", Vector2.Zero);
            float distanceToPlayer = GeomUtils.distance(startPos.X, startPos.Y, targetPlayer.CurGlobalCenter.X, targetPlayer.CurGlobalCenter.Y);

            _touched.Clear();

            _activeBolts.Clear();

            if (distanceToPlayer > _range)
            {
                _curZapTimeRemainingMS = 0;
                return;
            }

            if (!map.IsLineOfSight(startPos, Target.CurGlobalCenter))
            {
                return;
            }

            Vector2 startPoint = targetPlayer.CurGlobalCenter;

            // Timing uses SpaceGame._curGameTime, not the gameTime passed to Update.
            _curTimeMSToDamage += (float)SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds;

            bool doDamage = false;
            if (_curTimeMSToDamage >= _maxTimeMSToDamage)
            {
                doDamage = true;
                _curTimeMSToDamage = 0;
            }

            for (int i = 0; i < _numLinks; i++)
            {

                if (targetPlayer != null)
                {
                    if (doDamage)
                    {
                        targetPlayer.DamagedByDirectDamage(this, DAMAGE_PER_SECOND * (_maxTimeMSToDamage / 1000) /(i + 1), targetPlayer.CurGlobalCenter, DamageType.ENERGY);
                    }

                    _touched.Add(targetPlayer);

                    float totalDist = GeomUtils.distance(startPos.X, startPos.Y, targetPlayer.CurGlobalCenter.X, targetPlayer.CurGlobalCenter.Y);

                    float tempDist = totalDist;

                    // This finds the smallest j for which totalDist / 2^(j-1) is 10 or less. For
                    // totalDist 100, the values 50, 25, 12.5 and 6.25 give j = 5. A distance of 10
                    // or less leaves j at 1.
                    int j = 1;
                    while (tempDist > 10)
                    {
                        tempDist = totalDist;
                        for (int k = 0; k < j; k++)
                        {
                            tempDist /= 2;
                        }
                        j++;
                    }
                    // Each of the three links adds a bolt with the same endpoints, so three bolts
                    // are stored per frame.
                    _activeBolts.Add(LightningBolt.BuildBolt(map, startPos, targetPlayer.CurGlobalCenter, j, (totalDist / 10)));

                    // The hit particle reuses _pID, so it follows the player's center instead of
                    // spawning new effects.
                    ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/electricity_point", targetPlayer.CurGlobalCenter, ParticleDepth.OVER_LIGHTING);

                }
            }
        }
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            DrawEffect(spriteBatch);
        }
        /// <summary>
        /// Opens and closes its own sprite batch, so the SpriteBatch passed in must not be between
        /// Begin and End here. It draws every bolt in the shared list, including those stored by
        /// other tesla bots.
        /// </summary>
        private void DrawEffect(SpriteBatch spriteBatch)
        {
            if(_activeBolts.Count > 0)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                foreach (List<LineSegment> bolt in _activeBolts)
                {
                    foreach (LineSegment lineSegment in bolt)
                    {
                        // Each segment is drawn in white, scaled by its own _alpha.
                        Graphics.DrawLightning(spriteBatch, lineSegment.StartPoint, lineSegment.EndPoint, Color.White * lineSegment._alpha, 0.35f);
                    }
                }
                spriteBatch.End();
            }
        }
    }
}
