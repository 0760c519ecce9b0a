/*
 * Drives a walking mob that, on the host, wanders at random and sometimes stops to "pop". Its pop
 * animation's emitPop keyframe fires four pellets from its shell bones. Update runs the AI only on
 * the host, then runs animation bookkeeping and awareness on every machine. The AI chooses actions
 * on a timer. PerformActionHelper turns actions into animations and also handles death drops.
 * KeyframeTriggerEvent turns animation keyframes into projectiles, so the pellets' positions
 * follow the animated bones at the moment of the trigger.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using System;
using System.Linq;
using SignsOfLife.Entities.Player;
using SignsOfLife.Audio;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Entities.Items.Weapons.Guns;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.Items.Materials;

namespace SignsOfLife.Entities
{
    class Popper : RiggedMob
    {
        private static int CHECK_FOR_TARGET_TIME = 500;
        private static int MAX_LOST_TARGET_TIME = 2000;

        //
        // AI
        //
        private AIState _aiState;
        /// <summary>
        /// Together with _turningDirection and _turningFlipped, this holds a pending turn.
        /// UpdateAll applies the stored direction and flip once the stand animation is playing and
        /// no longer transitioning.
        /// </summary>
        private bool _turning;
        private int _turningDirection;
        private bool _turningFlipped;
        private int _curLostTargetTime;

        public Popper()
            : base("Popper", 57, 37, 7.0f)
        {
            _livingEntityType = Entities.LivingEntityType.POPPER;

            //
            // Assets
            //
            this.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Popper/popper_default"));
            // "jump" reuses the walk animation.
            this.AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Popper/popper_walk"));
            this.AddAnimation("jump", ContentHandler.GetAnimation("Animations/Mobs/Popper/popper_walk"));
            this.AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Popper/popper_death"));
            this.AddAnimation("pop", ContentHandler.GetAnimation("Animations/Mobs/Popper/popper_pop"));

            this.StartAnimation("idle");

            // Speed is per millisecond: 65 units per second.
            _moveSpeed = 65 / 1000.0f;
            _speed = _moveSpeed;

            this.JumpHeight = 7.0f;
            this._animationOffsetX += 28;
            this._animationOffsetY += 15;
            // The eye point is centred horizontally and raised 35 above the body centre.
            this.EyeOffset = new Vector2(Width / 2, Height / 2 - 35);
            this.BoundingRadiusRough = 100;
            this.ViewRange = 1600;
            this.BloodColor = new Color(204, 102, 204);
            this.HostileToPlayer = true;
        }

        protected override void InitializeDrops()
        {
            this.AddDrop(InventoryItemType.IMPURE_BIOFUEL, 0, 1, 1.0f);
            this.AddDrop(InventoryItemType.CHITINOUS_PLATE, 0, 1, 1.0f);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // Pellets are spawned only when the animation reaches the emitPop keyframe, so their
            // positions match the shells in that frame.
            if (e.TriggerString == "emitPop")
            {
                //
                // Center is the backbone bone which is at the center
                //
                Vector2 center = new Vector2(this.X + this.Width / 2, this.Y + this.Height / 2);

                //
                // Grab all the bones where the shells are, offsets are calculated from keyframe data
                //
                Vector2 offset_1 = this.GetGlobalBonePosition("popper_shell_1", new Vector2(-9, -8));
                Vector2 offset_2 = this.GetGlobalBonePosition("popper_shell_2", new Vector2(-10, -11));
                Vector2 offset_3 = this.GetGlobalBonePosition("popper_shell_3", new Vector2(-2, -14));
                Vector2 offset_4 = this.GetGlobalBonePosition("popper_shell_4", new Vector2(3, -9));

                float angle_1 = GeomUtils.getAimAngleRad(center.X, center.Y, offset_1.X, offset_1.Y);
                float angle_2 = GeomUtils.getAimAngleRad(center.X, center.Y, offset_2.X, offset_2.Y);
                float angle_3 = GeomUtils.getAimAngleRad(center.X, center.Y, offset_3.X, offset_3.Y);
                float angle_4 = GeomUtils.getAimAngleRad(center.X, center.Y, offset_4.X, offset_4.Y);

                //
                // Normals for calculating
                //
                Vector2 centerNorml = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(-(angle_1 - (float)Math.PI * 0.5f)) - 90) * 15;

                // Each fAngle is π/2 minus its shell's aim angle. For example, an aim angle of π/2
                // gives 0.
                float fAngle_1 = -(angle_1 - (float)Math.PI * 0.5f);
                float fAngle_2 = -(angle_2 - (float)Math.PI * 0.5f);
                float fAngle_3 = -(angle_3 - (float)Math.PI * 0.5f);
                float fAngle_4 = -(angle_4 - (float)Math.PI * 0.5f);

                //
                // Launch vectors
                //
                Vector2 launchVector_1 = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(fAngle_1) - 90) * 15;
                Vector2 launchVector_2 = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(fAngle_2) - 90) * 15;
                Vector2 launchVector_3 = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(fAngle_3) - 90) * 15;
                Vector2 launchVector_4 = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(fAngle_4) - 90) * 15;

                //
                // Create projectiles
                //
                PopperPellet pp1 = new PopperPellet(offset_1.X, offset_1.Y, launchVector_1, this);
                PopperPellet pp2 = new PopperPellet(offset_2.X, offset_2.Y, launchVector_2, this);
                PopperPellet pp3 = new PopperPellet(offset_3.X, offset_3.Y, launchVector_3, this);
                PopperPellet pp4 = new PopperPellet(offset_4.X, offset_4.Y, launchVector_4, this);
                // All four pellets go to the top projectile layer of the current map, and each is
                // owned by this mob.
                EntityHandler.AddTopProjectile(_map, pp1);
                EntityHandler.AddTopProjectile(_map, pp2);
                EntityHandler.AddTopProjectile(_map, pp3);
                EntityHandler.AddTopProjectile(_map, pp4);
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (this.Dying)
            {
                return;
            }

            // Only the host makes AI decisions. Animation and awareness updates below still run on
            // every machine so each one shows the same motion.
            if (NetworkUtils.IsHost)
            {
                this.UpdateWithAI(gameTime);
            }

            this.UpdateAll(gameTime, map);
        }

        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);

            // Only the idle state has behaviour; any other value of _aiState leaves the base AI
            // update as the only step.
            if (_aiState == AIState.IDLE)
            {
                this.UpdateAI_Idle(gameTime, _map);
            }
        }

        private void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            // A decision is made only when the check timer reaches its limit, and the timer is
            // reset at once.
            if (_curCheckForTargetTime >= _checkForTargetTime)
            {
                _curCheckForTargetTime = 0;

                //
                // Check if we have a target, if we do let's pop
                //
                this.CheckForTarget(map);
                // With a target, the mob pops half the time. Otherwise it falls through to wander:
                // overall 50% pop, 17.5% idle, and 16.25% each for walking left and right.
                if (this.Target != null && MathUtils.random.NextDouble() < 0.5)
                {
                    this.PerformAction(LivingEntityAction.POP, 0, 0);
                    return;
                }


                // Without a target, 35% idle and the remaining 65% split evenly, 32.5% walking
                // each way.
                if (MathUtils.random.NextDouble() < 0.35)
                {
                    this.PerformAction(LivingEntityAction.IDLE, 1000, 2000);
                }
                else
                {
                    if (MathUtils.random.NextDouble() < 0.5)
                    {
                        this.PerformAction(LivingEntityAction.WALK_LEFT, 2000, 4000);
                    }
                    else
                    {
                        this.PerformAction(LivingEntityAction.WALK_RIGHT, 2000, 4000);
                    }
                }
            }
        }

        private void UpdateAll(GameTime gameTime, Map map)
        {
            // A jump animation that has landed and finished transitioning hands back to the
            // persistent animation, so the mob does not stay in its jump pose on the ground.
            if (!_animationPlayer.Transitioning && _isOnGround)
            {
                if (_animationPlayer.CurrentAnimation == "jump")
                    ContinuePersistentAnimation();
            }

            if (!_animationPlayer.Transitioning)
            {
                // Flinch is resumed out of the same way once its transition ends.
                if (_animationPlayer.CurrentAnimation == "flinch")
                    ContinuePersistentAnimation();
            }

            if (!_animationPlayer.Transitioning)
            {
                if (_animationPlayer.CurrentAnimation == "stand")
                {
                    if (_turning == true)
                    {
                        _turning = false;
                        this.Direction = _turningDirection;
                        this.IsFlipped = _turningFlipped;
                        this.ContinuePersistentAnimation();
                    }
                }
            }

            //
            // Check for aggro
            //
            UpdateAwareness(gameTime);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.DIE:
                    {
                        this.Dying = true;
                        this._dieTimeRemaining = LivingEntity.CORPSE_STAY_TIME;
                        Health = 0;
                        this.isMoving = false;

                        // Death plays at the mob's death speed; the transition time of 0.75 blends
                        // into the die animation.
                        _animationPlayer.PlaySpeedMultiplier = this._deathAnimationSpeed;
                        _animationPlayer.TransitionToAnimation("die", 0.75f);

                        // Drop some chance to drop an item
                        if ((NetworkUtils.IsConnectedToRemoteServer == false) && (MathUtils.random.NextDouble() < 0.20f))
                        {
                            MaterialPuncherPlate puncherPlate = new MaterialPuncherPlate();
                            puncherPlate._mobDropped = true;
                            this._map.PopItemAt(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, puncherPlate, 6, 8);

                            SpaceGame._hud._bestiary.AddDropIfNew(this.LivingEntityType, puncherPlate.NewInventoryItemType);
                        }
                        break;
                    }
                case LivingEntityAction.POP:
                    {
                        // Movement stops so the mob stays in place while the pop animation plays.
                        isMoving = false;
                        PlayAnimationOnce("pop", 0.25f, 1.0f, null, true);
                        break;
                    }
                default:
                    {
                        base.PerformActionHelper(livingEntityAction);
                        break;
                    }
            }
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            // Starts the DIE action so the animation, corpse timer and drop roll follow base death
            // handling.
            this.PerformAction(LivingEntityAction.DIE, 0, 0);
        }
    }
}
