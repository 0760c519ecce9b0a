/*
 * Implements a gauss turret robot built from two stacked animation rigs: a base on the body's
 * "bot_base" bone and a gun attached to the base at its stalk bone. Deployment runs base deploy,
 * then gun deploy, and only the gun's finished deploy clears _deploying and _retracting;
 * retraction runs in reverse, gun, then base, then the body. Each frame UpdateAll turns the gun
 * toward the target at one radian per second and flips it by its rotation. During the wind-up clip
 * it also traces a red aiming laser that stops at a player. A "fire" keyframe in the wind-up
 * launches a GaussSlug and cuts the laser, and the SHOOT_TARGET action re-arms it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Demina;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Mobs.TestBots
{
    class TestBot_Gauss : TestBot
    {
        /// <summary>
        /// Set by Fire and cleared by SHOOT_TARGET; while true the aiming laser is not traced even
        /// if the wind-up clip is still playing.
        /// </summary>
        private bool _laserInterrupted = false;

        /// <summary>
        /// Endpoints of the red aiming laser, recomputed in UpdateAll on every frame the laser is
        /// active.
        /// </summary>
        private Vector2 _laserEmitPoint;

        private Vector2 _laserDestPoint;

        /// <summary>
        /// Reset at every UpdateAll and set again only while aiming, so the laser disappears on the
        /// first frame the wind-up is over or interrupted.
        /// </summary>
        private bool _drawLaser = false;

        /// <summary>
        /// Endpoints of the white beam that DrawInWorld draws while _fireEffectTimeRemainingMS is
        /// positive.
        /// </summary>
        private Vector2 _beamStartPosition;

        private Vector2 _beamEndPosition;

        /// <summary>
        /// Counts down by elapsed milliseconds in Update; any positive value makes DrawInWorld draw
        /// the white beam.
        /// </summary>
        private int _fireEffectTimeRemainingMS = 0;
        private int _fireEffectTimeMS = 100;

        /// <summary>
        /// Length of the aiming laser and of the hit scan along it.
        /// </summary>
        private float _range = 1000f;

        public TestBot_Gauss() :
            base("Gauss Bot", 55, 35, 7)
        {
            _livingEntityType = LivingEntityType.TEST_BOT_GAUSS;
            _topLeftHemiBoneName = "gauss_hemi_nw";
            _topRightHemiBoneName = "gauss_hemi_ne";
            // The gun rig is created on the bone named by _stalkName, and UpdateAll reads the same
            // bone from the base rig as its aiming origin.
            _stalkName = "gauss_stalk";

            //Base setup
            List<Animation> animations = new List<Animation>();

            // The base player holds the four state clips and, like the gun player, starts
            // retracted with its keyframe handler already subscribed.
            _turretBaseAnimationPlayer = new AnimationPlayer();
            Animation animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_deploy");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("deploy", animation);
            

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_deployed");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("deployed", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_retract");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("retract", animation);
            
            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_default");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("retracted", animation);

            _turretBaseAnimationPlayer.KeyframeTriggerEvent += TurretBaseKeyframeTriggerEvent;
            _turretBaseAnimationPlayer.StartAnimation("retracted", false);

            _turretBaseRig = new AdditionalRig(this, "bot_base", _turretBaseAnimationPlayer, 0f, new string[0], Vector2.Zero);

            //Top
            animations = new List<Animation>();

            // The gun player adds "fire", backed by the wind-up clip whose "fire" keyframe
            // triggers Fire, and "destroyed" for death.
            _turretTopAnimationPlayer = new AnimationPlayer();
            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_gun_deploy");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("deploy", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_gun_deployed");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("deployed", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_gun_retract");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("retract", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_gun_default");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("retracted", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_gun_fireWindUp");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("fire", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/gauss/gauss_gun_destroyed");
            animations.Add(animation);
            _turretTopAnimationPlayer.AddAnimation("destroyed", animation);

            _turretTopAnimationPlayer.KeyframeTriggerEvent += TurretTopKeyframeTriggerEvent;
            _turretTopAnimationPlayer.StartAnimation("retracted", false);

            // The gun rig hangs off the base rig but does not copy its flip, because UpdateAll
            // sets IsFlipped from the gun's own rotation.
            _turretTopRig = new AdditionalRig(this, _stalkName, _turretTopAnimationPlayer, 0, new string[0], Vector2.Zero);
            _turretTopRig.AttachedAdditionalRig = _turretBaseRig;
            _turretTopRig.MatchParentFlip = false;

            _additionalRigs.Add(_turretBaseRig);
            _additionalRigs.Add(_turretTopRig);

            // Hides the base rig's base bone by giving it the transparent texture.
            _turretBaseAnimationPlayer.AddBoneTextureOverride("gauss_base", "transparent");
        }

        protected override void TurretBaseKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_turretBaseAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("deployed", 0.25f);
                    // A finished base deploy starts the gun's deploy, so the two rigs unfold one
                    // after the other.
                    _turretTopAnimationPlayer.TransitionToAnimation("deploy", 0.25f);
                }
                else if (_turretBaseAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    // A finished base retract is the last rig step, after which the body's own
                    // retract clip plays.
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
                    // Only here, at the end of the gun's deploy, are both transition flags
                    // cleared, which ends the deploy sequence.
                    _retracting = false;
                    _deploying = false;
                }
                else if (_turretTopAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretTopAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    // Retraction runs gun first: the gun's finished retract is what starts the
                    // base's retract.
                    _turretBaseAnimationPlayer.TransitionToAnimation("retract", 0.25f);
                }
                else if (_turretTopAnimationPlayer.CurrentAnimation == "fire")
                {
                    // After the wind-up the gun snaps back to "deployed" with StartAnimation
                    // rather than a blended transition.
                    _turretTopAnimationPlayer.StartAnimation("deployed", true);
                }
            }
            else if (e.TriggerString == "fire")
            {
                // The "fire" keyframe inside the wind-up clip is what actually shoots.
                Fire();
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            if (_fireEffectTimeRemainingMS > 0)
            {
                // The countdown runs before the base update and may pass below zero, which
                // DrawInWorld treats the same as zero.
                _fireEffectTimeRemainingMS -= gameTime.ElapsedGameTime.Milliseconds;
            }

            base.Update(gameTime, map);
        }

        //Target player
        protected override void UpdateAll(GameTime gameTime, Map map)
        {
            base.UpdateAll(gameTime, map);

            // Assigned after base.UpdateAll on every frame, so any value the base wrote this frame
            // is replaced.
            _maxShotDelay = 8000;

            // With no target desiredRot stays 0, so the gun turns back toward rotation 0.
            double desiredRot = 0;
            double curRot = _turretTopRig.GetRotation();
            //If target, and if can see, and if not firing
            if (Target != null)
            {
                // The aiming origin is the base rig's stalk bone; line of sight is tested from
                // there to the target's centre.
                Vector2 rigPosition = _turretBaseRig.GetGlobalBonePosition("gauss_stalk", Vector2.Zero);
                // During the wind-up clip, or without line of sight, the gun holds its current
                // rotation, so the shot keeps the direction already aimed.
                if (_map.IsLineOfSight(rigPosition, Target.CurGlobalCenter, null, false) &&
                    _turretTopAnimationPlayer.CurrentAnimation != "fire")
                {
                    Vector2 targetPos = Target.CurGlobalCenter;
                    if (Target is PlayerEntity)
                    {
                        // Players are aimed at by their camera centre rather than their body
                        // centre.
                        targetPos = (Target as PlayerEntity).GetCameraCenter();
                    }
                    double degreesRad = GeomUtils.getAimAngleRad(rigPosition, targetPos);
                    // Gun rotation 0 corresponds to an aim angle of π/2, matching the +π/2 used
                    // for the laser direction; an aim angle of π gives rotation π/2. The loops
                    // then wrap the result into 0..2π.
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
                    desiredRot = curRot;
                }
            }

            //Retracting - point turret at base of map
            if (_retracting)
            {
                // Retracting overrides any aim and picks whichever of 0 or π is nearer: from 2.0
                // rad the gun heads to π, from 1.0 rad to 0.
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
            // The step limit is the elapsed time in seconds, so the gun turns at one radian per
            // second; a 16 ms frame allows 0.016 rad.
            float maxMotion = (float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000f);
            if (Math.Abs(diff) > maxMotion)
            {
                // A positive difference is worked off by lowering curRot and a negative one by
                // raising it, following diffAngleRadSlow's sign as used here.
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
                // Within one step the gun snaps exactly onto the desired angle. Only when a
                // retracting gun arrives this way does its retract clip start, and not while
                // another transition is running or a retract has already begun.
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
            // Adding π/2 returns to aim-angle space before wrapping; strictly between 0 and π the
            // gun is unflipped, so rotation 0 gives π/2 (unflipped) and rotation π gives 3π/2
            // (flipped).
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

            // The laser is traced only while the wind-up plays, before Fire sets
            // _laserInterrupted, and only with a target.
            _drawLaser = false;
            if (_turretTopAnimationPlayer.CurrentAnimation == "fire" && !_laserInterrupted && Target != null)
            {
                // The laser starts at the barrel's rear bone offset by (-15, 0) and runs _range
                // units along rotation + π/2.
                _laserEmitPoint = _turretTopRig.GetGlobalBonePosition("gauss_gun_barrel_rear", new Vector2(-15, 0));
                Vector2 dirVec = GeomUtils.angleRadToVector((float) (_turretTopRig.GetRotation() + (Math.PI / 2f)));
                _laserDestPoint = _laserEmitPoint + (dirVec * _range);

                // Only a player target is scanned; for any other target player is null and the
                // laser keeps its full length.
                PlayerEntity player = Target as PlayerEntity;

                //Use coarse 6 pixel steps
                Vector2 curPoint = _laserEmitPoint;
                int granUnit = 6;
                // 1000 / 6 gives 166 steps, so points up to 996 units out are tested, and the
                // first point inside the player ends the laser there.
                int totalIters = (int)_range / granUnit;
                for (int i = 0; i < totalIters; i++)
                {
                    if (player != null && player.IsAtPointSemiOptimized(curPoint))
                    {
                        _laserDestPoint = curPoint;
                        _drawLaser = true;
                        break;
                    }
                    curPoint += dirVec * granUnit;
                }

                // The laser is drawn whether or not the scan hit anything.
                _drawLaser = true;
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.MICROCHIP, 1, 1, 0.25f);
            AddDrop(InventoryItemType.BALL_BEARING, 0, 2);
            AddDrop(InventoryItemType.WIRE_COPPER, 0, 2);
            AddDrop(InventoryItemType.SMALL_BATTERY, 1, 1, 0.1f);
        }

        private void Fire()
        {
            // Fire plays the shot sound, hides the slug bone, cuts the aiming laser and then
            // spawns the projectile at that bone's position.
            AudioHandler.PlayPositionalSoundFX("sphere_bot_gauss_fire", CurGlobalCenter, 0);

            _turretTopAnimationPlayer.AddBoneTextureOverride("gauss_gun_slug", "transparent");

            _laserInterrupted = true;

            FireProjectile();
        }

        private void FireProjectile()
        {
            Vector2 bulletPos = _turretTopRig.GetGlobalBonePosition("gauss_gun_slug", Vector2.Zero);
            double rotation = _turretTopRig.GetRotation();

            // The slug is aimed at the gun rotation minus π and has HarmsMobs set to false before
            // joining the map's top projectiles.
            GaussSlug slug = new GaussSlug(bulletPos.X, bulletPos.Y, 5, 5, (float)(rotation - Math.PI), this);
            slug.HarmsMobs = false;
            EntityHandler.AddTopProjectile(_map, slug);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // _rolling is cleared on every action before the action itself is handled.
            _rolling = false;

            if (livingEntityAction == LivingEntityAction.DIE)
            {
                // Death switches the gun to its destroyed clip, marks both hemispheres destroyed
                // and hides the laser at once instead of waiting for UpdateAll.
                _turretTopAnimationPlayer.StartAnimation("destroyed", true);
                _turretBaseAnimationPlayer.AddBoneTextureOverride("gauss_hemi_nw", "bot_hemi_nw_destroyed");
                _turretBaseAnimationPlayer.AddBoneTextureOverride("gauss_hemi_ne", "bot_hemi_ne_destroyed");
                _drawLaser = false;
            }
            else if (livingEntityAction == LivingEntityAction.SHOOT_TARGET)
            {
                // SHOOT_TARGET plays the wind-up sound and re-arms the laser for the coming
                // wind-up.
                AudioHandler.PlayPositionalSoundFX("sphere_bot_gauss_windUp", CurGlobalCenter, 0);
                _laserInterrupted = false;
            }

            // The base class still handles every action after the gauss-specific changes.
            base.PerformActionHelper(livingEntityAction);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Effects are drawn after the bot in their own additive SpriteBatch pass, which is
            // begun only when there is something to draw, keeping Begin and End paired.
            base.DrawInWorld(spriteBatch);

            if (_fireEffectTimeRemainingMS > 0 ||
                _drawLaser)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                // The white beam is drawn before the red aiming laser, so the red laser lies on
                // top.
                if (_fireEffectTimeRemainingMS > 0)
                    Graphics.DrawLaser(spriteBatch, _beamStartPosition, _beamEndPosition, Color.White, 0.5f);
                if (_drawLaser)
                    Graphics.DrawLaser(spriteBatch, _laserEmitPoint, _laserDestPoint, Color.Red);

                spriteBatch.End();
            }
            
        }
    }
}
