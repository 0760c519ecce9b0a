/*
 * Defines a bomb robot that walks toward its target and detonates near it. The constructor builds
 * one extra animation rig on the body's "bot_base" bone, whose player starts in "retracted". The
 * keyframe handler chains deploy into deployed, clearing _deploying, and chains retract into
 * retracted plus the body's own retract clip. While angry, the AI idles during those transitions,
 * retracts when the target is lost, pops within 50 units and otherwise walks toward the target. A
 * hit on the charge bone also pops the bot, and on death the host additionally drops a throwable
 * charge.
 */
using Demina;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Mobs.TestBots
{
    class TestBot_Bomb : TestBot
    {
        public TestBot_Bomb() :
            base("Bomb Bot", 55, 35, 7)
        {
            // The two hemisphere bone names are the same bones that DIE and POP re-texture in
            // PerformActionHelper.
            _livingEntityType = LivingEntityType.TEST_BOT_BOMB;
            _topLeftHemiBoneName = "explosive_hemi_nw";
            _topRightHemiBoneName = "explosive_hemi_ne";

            List<Animation> animations = new List<Animation>();

            // The four clips are keyed by the state names "deploy", "deployed", "retract" and
            // "retracted", which the keyframe handler compares against CurrentAnimation.
            _turretBaseAnimationPlayer = new AnimationPlayer();
            Animation animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/explosive/explosive_deploy");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("deploy", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/explosive/explosive_deployed");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("deployed", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/explosive/explosive_retract");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("retract", animation);

            animation = ContentHandler.GetAnimation("Animations/Mobs/TestBot/explosive/explosive_default");
            animations.Add(animation);
            _turretBaseAnimationPlayer.AddAnimation("retracted", animation);

            // The handler is subscribed before any clip starts, and starting at "retracted" leaves
            // the bot closed until a deploy is requested.
            _turretBaseAnimationPlayer.KeyframeTriggerEvent += TurretBaseKeyframeTriggerEvent;
            _turretBaseAnimationPlayer.StartAnimation("retracted", false);

            // The rig rides the body's "bot_base" bone and is kept in _turretBaseRig so
            // HitAdditionalRig can recognise hits on it.
            _turretBaseRig = new AdditionalRig(this, "bot_base", _turretBaseAnimationPlayer, 0f, new string[0], Vector2.Zero);
            _additionalRigs.Add(_turretBaseRig);

            // Hides the rig's base bone by giving it the transparent texture.
            _turretBaseAnimationPlayer.AddBoneTextureOverride("explosive_base", "transparent");
        }

        protected override void TurretBaseKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Only the "animationComplete" trigger is acted on; any other keyframe string is
            // ignored.
            if (e.TriggerString == "animationComplete")
            {
                if (_turretBaseAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("deployed", 0.25f);

                    // This bot has a single rig, so the end of the base deploy clip is the end of
                    // deployment, and clearing _deploying lets UpdateAI_Angry run again.
                    _deploying = false;
                }
                else if (_turretBaseAnimationPlayer.CurrentAnimation == "retract")
                {
                    _turretBaseAnimationPlayer.TransitionToAnimation("retracted", 0.25f);
                    // Finishing the rig's retract hands off to the body's own "retract" clip on
                    // the main animation player.
                    _animationPlayer.StartAnimation("retract", true);
                }
            }
        }

        protected override void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            // While either flag is set the AI does nothing, so the bot neither walks nor pops
            // mid-transition.
            if (_deploying || _retracting)
            {
                //Don't do AI now
                return;
            }

            if (Target == null)
            {
                // Losing the target starts the retract sequence and drops the AI to idle in the
                // same frame.
                PerformAction(LivingEntityAction.RETRACT);
                AIState = AIState.IDLE;
                return;
            }

            //Just walk towards target
            bool allowedToWalkOffCliff = true;
            // Walking off is refused only on an edge that is not a cliff; this flag gates the
            // timed and blocked walks below but not the frustrated case.
            if (IsOnEdge && !IsOnCliff)
            {
                allowedToWalkOffCliff = false;
            }

            // Within 50 units the bot pops instead of walking: centres 30 apart pop, 60 apart fall
            // through to the walk logic. A rolling player target postpones the pop, and the early
            // return also skips walking, so the bot waits in place until the roll ends.
            if (GeomUtils.distance(CurGlobalCenter, Target.CurGlobalCenter) < 50f)
            {
                //Pop
                if (Target is PlayerEntity && (Target as PlayerEntity)._rolling == true)
                {
                    //Wait until player isn't rolling
                    return;
                }
                else
                {
                    // Returning right after POP keeps the walk logic from also running this frame.
                    PerformAction(LivingEntityAction.POP, 5000, 5000);
                    return;
                }
            }

            // The grouping is (allowed && (jump timer expired || blocked left || blocked right))
            // || _frustrated, so frustration forces a walk attempt even at an edge.
            if (allowedToWalkOffCliff && (_timeSinceLastJump >= _maxTimeSinceLastJump || !_canMoveLeft || !_canMoveRight) || _frustrated)
            {
                // The timer resets whenever the condition holds, even if neither branch below
                // fires; a target at exactly the same X leaves the bot standing until the timer
                // expires again.
                _timeSinceLastJump = 0;
                // Direction follows the sign of the X difference; a target at X=100 with the bot
                // at X=200 walks left if _canMoveLeft allows.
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

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.MICROCHIP, 1, 1, 0.25f);
            AddDrop(InventoryItemType.BALL_BEARING, 0, 2);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // DIE and POP share the same visual change: the charge bone vanishes and both
            // hemispheres take their destroyed textures.
            if (livingEntityAction == LivingEntityAction.DIE)
            {
                _turretBaseAnimationPlayer.AddBoneTextureOverride("explosive_charge", "transparent");
                _turretBaseAnimationPlayer.AddBoneTextureOverride("explosive_hemi_nw", "bot_hemi_nw_destroyed");
                _turretBaseAnimationPlayer.AddBoneTextureOverride("explosive_hemi_ne", "bot_hemi_ne_destroyed");

                // Only the host places the thrown charge in the map, while the bestiary entry is
                // recorded on every instance.
                if (NetworkUtils.IsHost)
                    _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new ThrownExplosiveCharge(), 4f, 8f);
                SpaceGame._hud._bestiary.AddDropIfNew(LivingEntityType, InventoryItemType.EXPLOSIVE_CHARGE);
            }
            else if (livingEntityAction == LivingEntityAction.POP)
            {
                _turretBaseAnimationPlayer.AddBoneTextureOverride("explosive_charge", "transparent");
                _turretBaseAnimationPlayer.AddBoneTextureOverride("explosive_hemi_nw", "bot_hemi_nw_destroyed");
                _turretBaseAnimationPlayer.AddBoneTextureOverride("explosive_hemi_ne", "bot_hemi_ne_destroyed");
            }

            // The base class still handles every action, DIE and POP included, after the textures
            // are swapped.
            base.PerformActionHelper(livingEntityAction);
        }

        //Have to pull this up to change behavior on base damage
        public override void HitAdditionalRig(AdditionalRig addRig, float damage)
        {
            base.HitAdditionalRig(addRig, damage);
            
            // A hit whose last bone on the base rig is the charge pops the bot at once, with no
            // distance or rolling check.
            if (addRig == _turretBaseRig && _turretBaseRig._lastHitBoneName == "explosive_charge")
            {
                PerformAction(LivingEntityAction.POP);
            }
        }
    }
}
