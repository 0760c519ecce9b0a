/*
 * Sets up a hookshot turret robot with the same two-rig layout as the gauss bot: a base on
 * "bot_base" and a gun attached to the base at its stalk bone. Deploy runs base then gun, and only
 * the gun's finished deploy clears both transition flags; retract runs gun, then base, then the
 * body's own retract clip. Each frame UpdateAll turns the gun toward the target's centre at one
 * radian per second while in line of sight, parks it at 0 or π while retracting, and flips it by
 * its rotation. The gun's keyframe handler reacts only to "animationComplete", so nothing in this
 * class launches a projectile.
 */
using Demina;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.Entities.Mobs.TestBots
{
    class TestBot_Hookshot : TestBot
    {
        public TestBot_Hookshot() :
            base("Hookshot Bot", 55, 35, 7)
        {
            _livingEntityType = LivingEntityType.TEST_BOT_HOOKSHOT;

            _topLeftHemiBoneName = "hookshot_hemi_nw";
            _topRightHemiBoneName = "hookshot_hemi_ne";
            // The gun rig is built on the bone named by _stalkName, the same bone UpdateAll reads
            // from the base rig as its aiming origin.
            _stalkName = "hookshot_stalk";

            //Base setup
            List <Animation> animations = new List<Animation>();

            // The base player holds the four state clips and starts retracted with its keyframe
            // handler already subscribed.
            _turretBaseAnimationPlayer = new AnimationPlayer();
            Animation animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_deploy");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("deploy", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_deployed");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("deployed", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_retract");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("retract", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_default");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("retracted", animation);

            _turretBaseAnimationPlayer.KeyframeTriggerEvent += TurretBaseKeyframeTriggerEvent;
            _turretBaseAnimationPlayer.StartAnimation("retracted", false);

            _turretBaseRig = new AdditionalRig(this, "bot_base", _turretBaseAnimationPlayer, 0f, new string[0], Vector2.Zero);

            //Top
            animations = new List<Animation>();

            // The gun player has the same four state clips plus "fire", and it too starts
            // retracted.
            _turretTopAnimationPlayer = new AnimationPlayer();
            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_gun_deploy");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("deploy", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_gun_deployed");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("deployed", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_gun_retract");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("retract", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_gun_default");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("retracted", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/hookshot/hookshot_gun_fire");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("fire", animation);

            _turretTopAnimationPlayer.KeyframeTriggerEvent += TurretTopKeyframeTriggerEvent;
            _turretTopAnimationPlayer.StartAnimation("retracted", false);

            // The gun hangs off the base rig but does not inherit its flip, since UpdateAll flips
            // it from its own rotation.
            _turretTopRig = new AdditionalRig(this, _stalkName, _turretTopAnimationPlayer, 0, new string[0], Vector2.Zero);
            _turretTopRig.AttachedAdditionalRig = _turretBaseRig;
            _turretTopRig.MatchParentFlip = false;

            _additionalRigs.Add(_turretBaseRig);
            _additionalRigs.Add(_turretTopRig);

            // Hides the base rig's base bone by giving it the transparent texture.
            _turretBaseAnimationPlayer.AddBoneTextureOverride("hookshot_base", "transparent");
        }

        protected override void TurretBaseKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_turretBaseAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("deployed", 0.25f);
                    // When the base finishes deploying the gun begins its deploy, so the rigs
                    // unfold in turn.
                    _turretTopAnimationPlayer.TransitionToAnimation("deploy", 0.25f);
                }
                else if (_turretBaseAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    // The base's finished retract is the last rig step and starts the body's
                    // retract clip.
                    _animationPlayer.StartAnimation("retract", true);
                }
            }
        }

        protected override void TurretTopKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_turretTopAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _turretTopAnimationPlayer.TransitionToAnimation("deployed", 0.25f);
                    // The gun's finished deploy ends the whole sequence by clearing both flags.
                    _retracting = false;
                    _deploying = false;
                }
                else if (_turretTopAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretTopAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    // The gun's finished retract starts the base's, reversing the deploy order.
                    _turretBaseAnimationPlayer.TransitionToAnimation("retract", 0.25f);
                }
                else if (_turretTopAnimationPlayer.CurrentAnimation == "fire")
                {
                    // After "fire" the gun snaps back to "deployed" without a blended transition.
                    _turretTopAnimationPlayer.StartAnimation("deployed", true);
                }
            }
        }


        //Target player
        protected override void UpdateAll(GameTime gameTime, Map map)
        {
            base.UpdateAll(gameTime, map);

            // With no target desiredRot stays 0, so the gun drifts back toward rotation 0.
            double desiredRot = 0;
            double curRot = _turretTopRig.GetRotation();
            //If target, and if can see
            if (Target != null)
            {
                // Aim is taken from the base rig's stalk bone to the target's centre, players
                // included, and it continues during the fire clip.
                Vector2 rigPosition = _turretBaseRig.GetGlobalBonePosition("hookshot_stalk", Vector2.Zero);
                if (_map.IsLineOfSight(rigPosition, Target.CurGlobalCenter, null, false))
                {
                    double degreesRad = GeomUtils.getAimAngleRad(rigPosition, Target.CurGlobalCenter);
                    // Rotation 0 matches an aim angle of π/2; an aim angle of 0 yields -π/2, which
                    // the loops wrap to 3π/2.
                    degreesRad -= Math.PI / 2f;
                    while (degreesRad < 0)
                    {
                        degreesRad += 2 * Math.PI;
                    }
                    while (degreesRad > 2 * Math.PI)
                    {
                        degreesRad -= 2 * Math.PI;
                    }
                    desiredRot = degreesRad;
                }
                else
                {
                    // Without line of sight the gun holds its current rotation.
                    desiredRot = curRot;
                }
            }

            //Retracting - point turret at base of map
            if (_retracting)
            {
                // Retracting overrides the aim and picks the nearer of 0 and π, so from 1.0 rad
                // the gun heads to 0.
                float diffToZero = Math.Abs(GeomUtils.diffAngleRadSlow((float) curRot, 0));
                float diffToPI = Math.Abs(GeomUtils.diffAngleRadSlow((float) curRot, (float) Math.PI));
                if (diffToZero < diffToPI)
                {
                    desiredRot = 0;
                }
                else
                {
                    desiredRot = Math.PI;
                }
            }

            //Now rotate towards exact desired angle, as much as possible
            float diff = GeomUtils.diffAngleRadSlow((float) curRot, (float) desiredRot);
            // maxMotion is the elapsed time in seconds, giving one radian per second, e.g. 0.02
            // rad for a 20 ms frame.
            float maxMotion = (float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
            if (Math.Abs(diff) > maxMotion)
            {
                // A positive difference lowers curRot and a negative one raises it, following
                // diffAngleRadSlow's sign as used here.
                if (diff > 0)
                {
                    curRot -= maxMotion;
                }
                else if (diff < 0)
                {
                    curRot += maxMotion;
                }
            }
            else
            {
                // Within one step the gun lands exactly on the target angle; a retracting gun that
                // has arrived starts its retract clip unless one is running, finished or
                // mid-transition.
                curRot = desiredRot;
                if (_turretTopRig != null && _retracting)
                {
                    if (_turretTopAnimationPlayer.CurrentAnimation != "retract" && _turretTopAnimationPlayer.CurrentAnimation != "retracted")
                    {
                        if (!_turretTopAnimationPlayer.Transitioning)
                        {
                            _turretTopAnimationPlayer.TransitionToAnimation("retract", 0.25f);
                        }
                    }
                }
            }
            _turretTopRig.SetRotation((float) curRot);

            //Flip handling (note that offset must face away from the dude)
            double yCheck = curRot;
            // Adding π/2 returns to aim-angle space; values strictly between 0 and π leave the gun
            // unflipped, so rotation 0 stays unflipped while rotation π flips.
            yCheck += Math.PI / 2;
            while (yCheck < 0)
            {
                yCheck += 2 * Math.PI;
            }
            while (yCheck > 2 * Math.PI)
            {
                yCheck -= 2 * Math.PI;
            }
            if (yCheck > 0 && yCheck < Math.PI)
            {
                _turretTopRig.IsFlipped = false;
            }
            else
            {
                _turretTopRig.IsFlipped = true;
            }
        }
    }
}
