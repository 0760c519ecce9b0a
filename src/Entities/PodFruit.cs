/*
 * Runs a stationary pod turret that unfolds when a target comes within range, lobs seeds at it in
 * a ballistic arc, and folds back up when the target is gone. UpdateWithAI polls for a target on a
 * timer and picks a deploy, retract or spit action. That choice goes through PerformActionHelper
 * to an animation. Animation-finished callbacks chain the states and count down the seed supply.
 * The aim calculated in UpdateWithAI is stored in _calcFireAngle and _calcFireSpeed. The
 * "sfx_spit" animation event later reads them, so the AI must aim before the spit event fires. The
 * turret dies once its seeds run out.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using System;
using SignsOfLife.Entities.Player;
using SignsOfLife.Audio;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;

namespace SignsOfLife.Entities
{
    class PodFruit : SpriterMob
    {
        /// <summary>
        /// Passed as the flight-time argument t of CalculateTrajectoryVelocity when the AI aims, so
        /// a larger value gives a slower, higher arc.
        /// </summary>
        private float _fireSpeed = 15.0f;
        /// <summary>
        /// Set by UpdateWithAI from the aimed velocity and read later when the spit animation fires
        /// its event; it only carries the aim between those two calls.
        /// </summary>
        private float _calcFireAngle;
        private float _calcFireSpeed;

        /// <summary>
        /// Decremented after each spit animation finishes. Death starts only once it goes below
        /// zero, so starting at 6 allows seven spits: 6→0 after six, and the seventh makes it -1.
        /// </summary>
        private int _numSeeds = 6;

        public PodFruit()
            : base("Pod Fruit", "Spriter/Creatures/PodFruit/podFruit", 24, 28, 0.0f)
        {
            _livingEntityType = Entities.LivingEntityType.POD_FRUIT;
            this.CanScan = true;
            this._canShoveAround = false;
            this.CanBeTeleported = false;
            _boundingRadiusRough = 100;

            this.Health = 30.0f;
            this.MaxHealth = 30.0f;
        }

        protected override void AnimatorLoaded()
        {
            // Starts the mob folded up; the AI only deploys it after a target is found.
            this.PerformAction(LivingEntityAction.RETRACTED, -1, -1);
        }

        protected override void _animator_AnimationFinished(string animationName)
        {
            // Chains the state machine: deploy settles into deployed, each spit returns to
            // deployed or ends the mob, flinch resumes whatever persistent animation was running,
            // and retract settles into retracted.
            if (animationName == "deploy")
            {
                this.PerformAction(LivingEntityAction.DEPLOYED, -1, -1);
            }
            else if (animationName == "spit_upward" || animationName == "spit_downward" || animationName == "spit_forward")
            {
                _numSeeds -= 1;
                if (_numSeeds < 0)
                {
                    StartDeath();
                }
                else
                {
                    this.PerformAction(LivingEntityAction.DEPLOYED, -1, -1);
                }
            }
            else if (animationName == "flinch")
            {
                this.ContinuePersistentAnimation();
            }
            else if (animationName == "retract")
            {
                this.PerformAction(LivingEntityAction.RETRACTED, -1, -1);
            }
        }

        protected override void _animator_EventTriggered(string eventName)
        {
            // The base handler runs first so shared event handling still happens before the
            // turret-specific sounds and spawning.
            base._animator_EventTriggered(eventName);

            if (eventName == "sfx_spit")
            {
                AudioHandler.PlayPositionalSoundFX("podfruit_turret_spit", this.CurGlobalCenter, 0.0f);
                // The sound plays on every machine, but only the host creates the seed item, and
                // only while a target exists, because the target's position is needed for the arc.
                if (NetworkUtils.IsHost && this.Target != null)
                {
                    //
                    // Spawn a seed
                    //
                    InventoryItem seed = InventoryItemHandler.GetNewItemByItemType(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.podfruit_seed"));
                    if (seed != null)
                    {
                        // Move it to spawn in the head slot

                        Vector2 origin = GetSpriterGlobalBonePosition("podfruit_head");
                        // Subtracting half the item size centres the seed on the head bone instead
                        // of putting its top-left corner there.
                        seed.X = origin.X - seed.Width / 2;
                        seed.Y = origin.Y - seed.Height / 2;

                        Vector2 vel = GeomUtils.angleRadToVector(_calcFireAngle) * _calcFireSpeed;

                        // The velocity is recomputed here from the current head and target
                        // positions, with the stored _calcFireSpeed as the time argument. This
                        // lets the arc follow a target that moved during the wind-up.
                        seed.Velocity = CalculateTrajectoryVelocity(origin, Target.CurGlobalCenter, _calcFireSpeed);

                        // Setting the owner before adding the item records that the turret
                        // launched the seed.
                        seed.Owner = this;
                        _map.ServerOnlyAddItem(seed);
                    }
                }
            }
            else if (eventName == "sfx_deploy")
            {
                AudioHandler.PlayPositionalSoundFX("podfruit_deploy", this.CurGlobalCenter, 0.0f);
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // Base update always runs, so death and timers keep advancing even when the AI is
            // skipped below.
            base.Update(gameTime, map);

            if (this.Dying)
            {
                return;
            }

            if (!this.PooBrain)
            {
                // AI decisions are held back while the deploy or retract animation is still
                // playing, so a new action cannot cut those transitions short.
                if (this._curLivingEntityAction != LivingEntityAction.DEPLOY && this._curLivingEntityAction != LivingEntityAction.RETRACT)
                    this.UpdateWithAI(gameTime, map);
            }
        }

        public override void Damaged(float damage, Vector2 collisionPoint, Bone bone)
        {
            base.Damaged(damage, collisionPoint, bone);

            // Damage is always applied by the base call; the flinch is only cosmetic and is gated
            // separately.
            if (this.CanFlinch())
            {
                this.PlayAnimationOnce("flinch", this._defaultTransitionTime * 1000, 1.0f, null, true);
            }
        }

        private bool CanFlinch()
        {
            // Flinch is refused while deploying or dying, when no animation is loaded, or when
            // flinch is already playing or queued next. This stops repeated hits from restarting
            // the flinch every frame.
            if ((this._curLivingEntityAction != LivingEntityAction.DEPLOY && this._curLivingEntityAction != LivingEntityAction.DIE) && this._animator.CurrentAnimation != null && this._animator.CurrentAnimation.Name != "flinch")
            {
                if (this._animator.NextAnimation == null || (this._animator.NextAnimation != null && this._animator.NextAnimation.Name != "flinch"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Solves constant-gravity motion for the launch velocity that reaches the target after
        /// time t. x = dx/t, and y = (dy − ½·g·t²)/t. For example, with dx = 150, dy = 0 and t =
        /// 15, x = 10 and y = −7.5·g. The vertical part cancels the fall that gravity adds over the
        /// flight.
        /// </summary>
        private Vector2 CalculateTrajectoryVelocity(Vector2 origin, Vector2 target, float t)
        {
            float x = (target.X - origin.X) / t;
            float y = (target.Y - origin.Y - 0.5f * Physics.NORMAL_GRAVITY * t * t) / t;
            return new Vector2(x, y);
        }

        private bool IsAttacking()
        {
            // Counts every state except DEPLOYED as attacking, so the turret turns to face the
            // target only while it is idle and deployed.
            return this._curLivingEntityAction == LivingEntityAction.DEPLOYED ? false : true;
        }

        private void UpdateWithAI(GameTime gameTime, Map map)
        {
            // Target search only runs when the check timer reaches its limit; the counter is reset
            // at once so the next search waits a full interval.
            if (_curCheckForTargetTime >= _checkForTargetTime)
            {
                _curCheckForTargetTime = 0;
                // Searches within a radius of 500; the two flags are passed through to FindTarget
                // unchanged.
                Target = this.FindTarget(500, true, true);
                if (Target == null)
                {
                    //
                    // No target, just retract
                    //
                    if (_curLivingEntityAction != LivingEntityAction.RETRACT && _curLivingEntityAction != LivingEntityAction.RETRACTED)
                    {
                        // If no target, retract
                        this.PerformAction(LivingEntityAction.RETRACT, 1000, 1000);
                    }
                    _curCheckForTargetTime = 0;
                    // With no target, the next search happens after 1000, which sets how fast a
                    // folded turret reacts to a newcomer.
                    _checkForTargetTime = 1000;
                }
                else
                {
                    //
                    // We have a target; deploy first if retracted
                    //
                    if (_curLivingEntityAction == LivingEntityAction.RETRACTED && _curLivingEntityAction != LivingEntityAction.RETRACT)
                    {
                        // If we find a target, deploy ourselves
                        this.PerformAction(LivingEntityAction.DEPLOY, 1000, 1000);
                        // Returns straight after ordering deploy, so no shot is aimed on the same
                        // tick the turret starts to unfold.
                        return;
                    }
                    else
                    {
                        // Covers a turret that is still retracting or folded when a target
                        // reappears; it waits until it is fully retracted and then deploys on a
                        // later check.
                        if (_curLivingEntityAction == LivingEntityAction.RETRACT || _curLivingEntityAction == LivingEntityAction.RETRACTED)
                            return;

                        Vector2 spawnPos = this.GetSpriterGlobalBonePosition("podfruit_head");

                        Vector2 vel = CalculateTrajectoryVelocity(spawnPos, Target.CurGlobalCenter, _fireSpeed);
                        // Adding a quarter turn makes the aim angle comparable with the ±π/2
                        // references below, which mean straight right and straight left. An aim
                        // more than 0.1π (18°) away from those picks an up or down spit instead of
                        // a forward one.
                        _calcFireAngle = GeomUtils.DirectionVector2AngleRad(vel);
                        _calcFireAngle += (float)Math.PI * 0.5f;
                        _calcFireSpeed = vel.Length();

                        //
                        // We have a target, decide on firing direction
                        //
                        if (Target.CurGlobalCenter.X > this.CurGlobalCenter.X)
                        {
                            //
                            // The target is to our right
                            //
                            if (Math.Abs(GeomUtils.diffAngleRadSlow(_calcFireAngle, (float)Math.PI * 0.5f)) > (float)Math.PI * 0.1f)
                            {
                                //
                                // Slightly off
                                //
                                if (Target.CurGlobalCenter.Y < this.CurGlobalCenter.Y)
                                {
                                    //
                                    // Fire up
                                    //
                                    this.PerformAction(LivingEntityAction.ATTACK_RIGHT_UP, 1000, 2000);
                                }
                                else
                                {
                                    //
                                    // Fire down
                                    //
                                    this.PerformAction(LivingEntityAction.ATTACK_RIGHT_DOWN, 1000, 2000);
                                }
                            }
                            else
                            {
                                //
                                // Pretty much directly straight
                                //
                                this.PerformAction(LivingEntityAction.ATTACK_RIGHT, 1000, 2000);
                            }
                        }
                        else
                        {
                            //
                            // The target is to our left
                            //
                            if (Math.Abs(GeomUtils.diffAngleRadSlow(_calcFireAngle, -(float)Math.PI * 0.5f)) > (float)Math.PI * 0.1f)
                            {
                                //
                                // Slightly off
                                //
                                if (Target.CurGlobalCenter.Y < this.CurGlobalCenter.Y)
                                {
                                    //
                                    // Fire up
                                    //
                                    this.PerformAction(LivingEntityAction.ATTACK_LEFT_UP, 1000, 2000);
                                }
                                else
                                {
                                    //
                                    // Fire down
                                    //
                                    this.PerformAction(LivingEntityAction.ATTACK_LEFT_DOWN, 1000, 2000);
                                }
                            }
                            else
                            {
                                //
                                // Pretty much directly straight
                                //
                                this.PerformAction(LivingEntityAction.ATTACK_LEFT, 1000, 2000);
                            }
                        }
                    }
                }
            }
            // This runs every tick, not just on target checks, so the sprite keeps tracking the
            // target's side between searches.
            if (this.IsAttacking() == false && this.Dying == false && this.Target != null)
            {
                //
                // Face the target
                //
                if (this.Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
                {
                    this.IsFlipped = true;
                }
                else
                {
                    this.IsFlipped = false;
                }
            }
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            // Switches to the DIE action so the death animation and corpse timer start along with
            // the base death handling.
            this.PerformAction(LivingEntityAction.DIE, 0, 0);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // Cleared for every action because the turret never walks.
            isMoving = false;

            switch (livingEntityAction)
            {
                case LivingEntityAction.DEPLOY:
                    {
                        // Each one-shot animation names the matching resting animation as its
                        // fourth argument.
                        this.PlayAnimationOnce("deploy", this._defaultTransitionTime * 1000, 1.0f, "deployed", true);
                    }
                    break;
                case LivingEntityAction.DEPLOYED:
                    {
                        this.PlayPersistentAnimation("deployed", 250);
                    }
                    break;
                case LivingEntityAction.RETRACT:
                    {
                        this.PlayAnimationOnce("retract", this._defaultTransitionTime * 1000, 1.0f, "retracted", true);
                    }
                    break;
                case LivingEntityAction.RETRACTED:
                    {
                        this.PlayPersistentAnimation("retracted", 250);
                    }
                    break;

                case LivingEntityAction.ATTACK_RIGHT:
                    {
                        // Attack actions set the facing explicitly: right attacks clear the flip
                        // and left attacks set it, so the same spit animations serve both sides.
                        this.IsFlipped = false;
                        this.PlayAnimationOnce("spit_forward", this._defaultTransitionTime * 1000, 1.0f, "deployed", true);
                    }
                    break;
                case LivingEntityAction.ATTACK_RIGHT_UP:
                    {
                        this.IsFlipped = false;
                        this.PlayAnimationOnce("spit_upward", this._defaultTransitionTime * 1000, 1.0f, "deployed", true);
                    }
                    break;
                case LivingEntityAction.ATTACK_RIGHT_DOWN:
                    {
                        this.IsFlipped = false;
                        this.PlayAnimationOnce("spit_downward", this._defaultTransitionTime * 1000, 1.0f, "deployed", true);
                    }
                    break;

                case LivingEntityAction.ATTACK_LEFT:
                    {
                        this.IsFlipped = true;
                        this.PlayAnimationOnce("spit_forward", this._defaultTransitionTime * 1000, 1.0f, "deployed", true);
                    }
                    break;
                case LivingEntityAction.ATTACK_LEFT_UP:
                    {
                        this.IsFlipped = true;
                        this.PlayAnimationOnce("spit_upward", this._defaultTransitionTime * 1000, 1.0f, "deployed", true);
                    }
                    break;
                case LivingEntityAction.ATTACK_LEFT_DOWN:
                    {
                        this.IsFlipped = true;
                        this.PlayAnimationOnce("spit_downward", this._defaultTransitionTime * 1000, 1.0f, "deployed", true);
                    }
                    break;

                case LivingEntityAction.DIE:
                    {
                        this.Dying = true;
                        // The corpse timer, zero health and death effects are set here, together
                        // with the death animation, so every death path shows the same effects.
                        this._dieTimeRemaining = LivingEntity.CORPSE_STAY_TIME;
                        Health = 0;
                        this.isMoving = false;
                        PlayDeathEffects();
                        this.PlayAnimationOnce("death_natural", this._defaultTransitionTime * 1000, 1.0f, null, true);
                    }
                    break;
                default:
                    // Actions this turret does not handle fall back to the base behaviour.
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }
    }
}
