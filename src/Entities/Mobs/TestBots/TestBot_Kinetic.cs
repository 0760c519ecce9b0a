/*
 * Builds a kinetic turret bot from two extra rigs, a base and a gun top, which are chained through
 * animation-complete callbacks. Deploying runs base "deploy", then base "deployed" together with
 * top "deploy", then top "deployed", which clears the deploying and retracting flags. Retracting
 * runs the other way: UpdateAll turns the top to a rest angle, then starts top "retract", whose
 * end starts base "retract", whose end restarts the body's "retract". Each frame UpdateAll turns
 * the top toward the target at up to one radian per second and picks its flip. A SHOOT_TARGET
 * action spawns a 9mm round from the barrel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using log4net;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Tools;
using SignsOfLife.Maps;
using SignsOfLife.Audio;
using SignsOfLife.Utils;
using Steamworks;
using SignsOfLife.Network;
using SignsOfLife.Entities.Items.HeldItems.Guns;
using Demina;

namespace SignsOfLife.Entities.Mobs.TestBots
{
    class TestBot_Kinetic : TestBot
    {
        public TestBot_Kinetic()
            : base("Kinetic Bot", 55, 35, 7)
        {
            _livingEntityType = LivingEntityType.TEST_BOT_KINETIC;

            _topLeftHemiBoneName = "kinetic_hemi_nw";
            _topRightHemiBoneName = "kinetic_hemi_ne";
            _stalkName = "kinetic_stalk";

            #region Turret Base
            //////////////////////////
            ////    TURRET BASE
            //////////////////////////

            List<Animation> turretBaseAnimations = new List<Animation>();

            // The state names "deploy", "deployed", "retract" and "retracted" are the keys that
            // both trigger handlers and UpdateAll compare against. Renaming any of them breaks the
            // deploy and retract chain.
            _turretBaseAnimationPlayer = new AnimationPlayer();

            Animation turretBaseAnimation;

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_deploy");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("deploy", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_deployed");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("deployed", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_retract");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("retract", turretBaseAnimation);

            turretBaseAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_default");
            turretBaseAnimations.Add(turretBaseAnimation);
            _turretBaseAnimationPlayer.AddAnimation("retracted", turretBaseAnimation);

            // The handler is attached before the first StartAnimation call, so it is in place for
            // every animation this player runs.
            _turretBaseAnimationPlayer.KeyframeTriggerEvent += new KeyframeTriggerEventHandler(TurretBaseKeyframeTriggerEvent);
            _turretBaseAnimationPlayer.StartAnimation("retracted", false);

            // The base rig hangs off the body's "bot_base" bone.
            _turretBaseRig = new AdditionalRig(this, "bot_base", _turretBaseAnimationPlayer, 0f, new string[0], new Vector2(0, 0));

            #endregion
            #region Turret Top
            //////////////////////////
            ////    TURRET TOP
            //////////////////////////

            List<Animation> turretTopAnimations = new List<Animation>();

            _turretTopAnimationPlayer = new AnimationPlayer();

            Animation turretTopAnimation;

            turretTopAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_gun_deploy");
            turretTopAnimations.Add(turretTopAnimation);
            _turretTopAnimationPlayer.AddAnimation("deploy", turretTopAnimation);

            turretTopAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_gun_deployed");
            turretTopAnimations.Add(turretTopAnimation);
            _turretTopAnimationPlayer.AddAnimation("deployed", turretTopAnimation);

            turretTopAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_gun_retract");
            turretTopAnimations.Add(turretTopAnimation);
            _turretTopAnimationPlayer.AddAnimation("retract", turretTopAnimation);

            turretTopAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_gun_default");
            turretTopAnimations.Add(turretTopAnimation);
            _turretTopAnimationPlayer.AddAnimation("retracted", turretTopAnimation);

            turretTopAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_gun_fire");
            turretTopAnimations.Add(turretTopAnimation);
            _turretTopAnimationPlayer.AddAnimation("fire", turretTopAnimation);

            turretTopAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_gun_destroyed");
            turretTopAnimations.Add(turretTopAnimation);
            _turretTopAnimationPlayer.AddAnimation("destroyed", turretTopAnimation);

            turretTopAnimation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/kinetic/kinetic_gun_reload");
            turretTopAnimations.Add(turretTopAnimation);
            _turretTopAnimationPlayer.AddAnimation("reload", turretTopAnimation);

            _turretTopAnimationPlayer.KeyframeTriggerEvent += new KeyframeTriggerEventHandler(TurretTopKeyframeTriggerEvent);
            _turretTopAnimationPlayer.StartAnimation("retracted", false);

            // The top rig attaches at the stalk bone and is chained to the base rig.
            // MatchParentFlip is off because UpdateAll sets IsFlipped on the top itself from the
            // aim angle.
            _turretTopRig = new AdditionalRig(this, _stalkName, _turretTopAnimationPlayer, 0f, new string[0], new Vector2(0, 0));
            _turretTopRig.AttachedAdditionalRig = _turretBaseRig;
            _turretTopRig.MatchParentFlip = false;

            // Both rigs are added to _additionalRigs, base first and then top.
            _additionalRigs.Add(_turretBaseRig);
            _additionalRigs.Add(_turretTopRig);

            #endregion
            // Mapping "kinetic_base" to the "transparent" sprite hides that bone without removing
            // it from the rig.
            _turretBaseAnimationPlayer.AddBoneTextureOverride("kinetic_base", "transparent");

            _maxShotDelay = 350; // milliseconds
            _clipSize = 4; // ROUNDS
            _reloadTimeMS = 3000; // milliseconds
        }
        protected override void InitializeDrops()
        {
            this.AddDrop(InventoryItemType.MICROCHIP, 1, 1, 0.25f);
            this.AddDrop(InventoryItemType.BALL_BEARING, 0, 2, 1f);
            this.AddDrop(InventoryItemType.AMMO_9MM, 1, 8);
        }
        /// <summary>
        /// Reacts only to "animationComplete". When base "deploy" ends, the base holds "deployed"
        /// and the gun starts its own deploy. When base "retract" ends, the base settles on
        /// "retracted" and the body's "retract" animation starts, which is the last step of the
        /// retract chain.
        /// </summary>
        protected override void TurretBaseKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_turretBaseAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("deployed", 0.25f);
                    _turretTopAnimationPlayer.TransitionToAnimation("deploy", 0.25f);
                }
                else if (_turretBaseAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    _animationPlayer.StartAnimation("retract", true);

                }
            }
        }
        /// <summary>
        /// The gun's "deploy" ending completes deployment and clears both the deploying and
        /// retracting flags. The gun's "retract" ending hands off to the base's retract. "fire"
        /// always blends into "reload", and "reload" returns to "deployed". Other animations, and
        /// triggers other than "animationComplete", are ignored.
        /// </summary>
        protected override void TurretTopKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_turretTopAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _turretTopAnimationPlayer.TransitionToAnimation("deployed", 0.25f);
                    _retracting = false;
                    _deploying = false;

                }
                else if (_turretTopAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretTopAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    _turretBaseAnimationPlayer.TransitionToAnimation("retract", 0.25f);
                }
                else if (_turretTopAnimationPlayer.CurrentAnimation == "fire")
                {
                    // This blend takes 1 second, against 0.25 seconds for every other transition
                    // here.
                    _turretTopAnimationPlayer.TransitionToAnimation("reload", 1f);
                }
                else if (_turretTopAnimationPlayer.CurrentAnimation == "reload")
                {
                    _turretTopAnimationPlayer.TransitionToAnimation("deployed", 0.25f);
                }
            }
        }

        /// <summary>
        /// Runs after the base update. It picks a desired rotation, moves the current rotation
        /// toward it by at most the frame's elapsed seconds in radians, applies it to the gun rig,
        /// and then sets the flip.
        /// </summary>
        protected override void UpdateAll(GameTime gameTime, Map map)
        {
            base.UpdateAll(gameTime, map);

            // With no target, the desired rotation stays 0, so an idle turret swings back toward 0
            // unless the retract override below replaces it.
            double rotation = 0.0;
            double turretRotation = _turretTopRig.GetRotation();


            if (Target != null)
            {
                // Line of sight is checked from the stalk bone on the base rig, not from the
                // barrel.
                Vector2 barrelBase = _turretBaseRig.GetGlobalBonePosition(_stalkName, Vector2.Zero);
                if (_map.IsLineOfSight(barrelBase, Target.CurGlobalCenter))
                {
                    Vector2 idealAimPos = Target.CurGlobalCenter;
                    if (Target is RiggedMob)
                    {
                        RiggedMob targetMob = Target as RiggedMob;
                        if (targetMob.TargetBoneName != null)
                        {
                            idealAimPos = targetMob.GetGlobalBonePosition(targetMob.TargetBoneName, Vector2.Zero);
                        }
                    }
                    // The aim angle is shifted by -π/2 and wrapped into [0, 2π]. For example, 0.2
                    // becomes 0.2 − 1.571 = −1.371, and adding 2π gives 4.912. The flip step later
                    // adds the π/2 back.
                    double angleToTarget = GeomUtils.getAimAngleRad(barrelBase, Target.CurGlobalCenter);

                    angleToTarget -= Math.PI / 2;
                    while (angleToTarget < 0.0)
                    {
                        angleToTarget += 2 * Math.PI;
                    }
                    while (angleToTarget > 2 * Math.PI)
                    {
                        angleToTarget -= 2 * Math.PI;
                    }

                    rotation = angleToTarget;
                }
                else
                {
                    // Without line of sight, the desired rotation is the current one, so the gun
                    // holds still.
                    rotation = turretRotation;
                }
            }
            // While retracting, the desired rotation becomes whichever of 0 or π is closer by
            // absolute angular difference, so the gun always comes to rest at one of those two
            // angles.
            if(_retracting)
            {
                float diff1 = Math.Abs(GeomUtils.diffAngleRadSlow((float)turretRotation, 0));
                float diff2 = Math.Abs(GeomUtils.diffAngleRadSlow((float)turretRotation, (float)Math.PI));
                if (diff1 < diff2)
                {
                    rotation = 0.0;
                }
                else
                {
                    rotation = Math.PI;
                }
            }
            // A positive difference lowers the rotation and a negative one raises it.
            float rotationAmount = GeomUtils.diffAngleRadSlow((float)turretRotation, (float)rotation);

            // The elapsed seconds serve as the largest step in radians, which caps turning speed
            // at 1 rad/s. At 60 fps that is about 0.0167 rad per frame, so a half turn of π takes
            // about 3.14 s.
            float rotationTemp = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

            if (Math.Abs(rotationAmount) > rotationTemp)
            {
                if (rotationAmount > 0)
                {
                    turretRotation -= rotationTemp;
                }
                else if (rotationAmount < 0)
                {
                    turretRotation += rotationTemp;
                }
            }
            else
            {

                // finally at rotation
                turretRotation = rotation;
                // Once the gun is within one step of its goal, it snaps to the goal. If the bot is
                // retracting and the gun is not already in or blending toward a retract state, the
                // gun's "retract" starts here. This is the only place in this file that starts the
                // retract chain.
                if (_turretTopRig != null && _retracting && _turretTopAnimationPlayer.CurrentAnimation != "retract" && _turretTopAnimationPlayer.CurrentAnimation != "retracted" && !_turretTopAnimationPlayer.Transitioning)
                {
                    _turretTopAnimationPlayer.TransitionToAnimation("retract", 0.25f);
                }
            }

            // The rig gets the offset rotation; the π/2 added below is used only to choose the
            // flip.
            _turretTopRig.SetRotation((float)turretRotation);

            // The π/2 offset is undone and the result wrapped into [0, 2π]. Inside the open range
            // (0, π) the gun is unflipped; otherwise it is flipped. For example, rotation 0 gives
            // π/2 and stays unflipped, while rotation π gives 3π/2 and flips.
            double finalRotation = turretRotation += Math.PI / 2;
            while (finalRotation < 0)
            {
                finalRotation += 2 * Math.PI;
            }
            while (finalRotation > 2 * Math.PI)
            {
                finalRotation -= 2 * Math.PI;
            }

            if (finalRotation > 0 && finalRotation < Math.PI)
            {
                _turretTopRig.IsFlipped = false;
            }
            else
            {
                _turretTopRig.IsFlipped = true;

            }
        }
        /// <summary>
        /// Every action stops rolling. SHOOT_TARGET fires only when the gun rig exists. DIE plays
        /// the gun's "destroyed" animation and swaps in damaged hemisphere textures. The base
        /// helper runs after either case.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            _rolling = false;
            if (livingEntityAction == LivingEntityAction.SHOOT_TARGET)
            {
                if (_turretTopRig != null)
                {
                    FireProjectile();
                }
            }
            else if (livingEntityAction == LivingEntityAction.DIE)
            {
                _turretTopAnimationPlayer.StartAnimation("destroyed", true);

                // The destroyed hemisphere textures are applied through the base player's
                // overrides, not the gun's.
                _turretBaseAnimationPlayer.AddBoneTextureOverride("kinetic_hemi_nw", "bot_hemi_nw_destroyed");
                _turretBaseAnimationPlayer.AddBoneTextureOverride("kinetic_hemi_ne", "bot_hemi_ne_destroyed");
            }
            base.PerformActionHelper(livingEntityAction);
        }
        /// <summary>
        /// Spawns one Round_9mm at the barrel bone with a (22, -6) offset. It travels along the gun
        /// rig's rotation minus π and is added to the map's top projectiles, and a positional fire
        /// sound plays at the muzzle.
        /// </summary>
        private void FireProjectile()
        {
            Vector2 start = _turretTopRig.GetGlobalBonePosition("kinetic_gun_barrel", new Vector2(22, -6));
            double rotation = _turretTopRig.GetRotation();

            Round_9mm bullet = new Round_9mm(start.X, start.Y, 5, 5, (float)(rotation - Math.PI), this);
            // A hacked bot's rounds spare players; otherwise they spare mobs. Each bullet hurts
            // exactly one side.
            if (_hacked)
            {
                bullet.HarmsPlayers = false;
            }
            else
            {
                bullet.HarmsMobs = false;
            }


            EntityHandler.AddTopProjectile(_map, bullet);
            AudioHandler.PlayPositionalSoundFX("57wasp_fire", start, 0);
        }
    }
}
