/*
 * A Spriter-animated creature that wanders while calm and charges at a target once it finds one.
 * Update runs the base update, lights the area around the body, then runs awareness and melee
 * updates, and runs the AI unless the creature is dying or PooBrain is set. The AI has two states.
 * IDLE plays random walks and scans for a target; ANGRY picks a horn attack in melee range, a fast
 * walk at middle range, or a prep-run followed by a run beyond StartRunRange. During a run, the
 * path of the head bone is swept each frame to hit mobs and players once per charge, and a wall
 * hit stuns the hound and can message a boulder. PerformActionHelper turns each chosen action into
 * direction, speed and animation, and the animator callbacks end flinches and prep-runs.
 */
using Demina;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Mobs.Actions;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// Actions are chosen by the AI methods and applied in PerformActionHelper. Their timing is
    /// driven by _actionTime and _actionDuration, which the AI compares to decide when to pick a
    /// new action.
    /// </summary>
    class RuinsHound : SpriterMob
    {
        /// <summary>
        /// Copied into _speed by the FAST_WALK actions. The angry state uses these when the target
        /// is within StartRunRange but outside melee range.
        /// </summary>
        private float _fastWalkSpeed = 0.5f;
        /// <summary>
        /// Distance beyond which the angry hound starts a prep-run instead of fast-walking. For
        /// example, a target 250 units away exceeds 200, so PREP_RUN is chosen.
        /// </summary>
        private int StartRunRange = 200;
        /// <summary>
        /// The constructor sets this to 85, replacing 150. A target closer than that starts a horn
        /// attack.
        /// </summary>
        private int MeleeRange = 150;
        /// <summary>
        /// Head-bone position from the previous running frame. The segment between it and the
        /// current head position is what gets swept for hits.
        /// </summary>
        private Vector2 _lastCheckPos = Vector2.Zero;
        /// <summary>
        /// Entities already hit during the current charge, so a body overlapping the head for
        /// several frames takes damage once. It is cleared only when a PREP_RUN action starts.
        /// </summary>
        private List<LivingEntity> _hitThisRun = new List<LivingEntity>();

        /// <summary>
        /// The constructor sets stats and movement speeds, registers collision bones, builds the
        /// random idle actions, and loads the impact sound. MeleeRange ends up as 85, overriding
        /// the field initializer.
        /// </summary>
        public RuinsHound() : base("Xenoid Hound", "Spriter/Creatures/RuinsHound/ruinsHound", 85, 50, 8)
        {
            _livingEntityType = LivingEntityType.RUINS_HOUND;

            CanScan = true;
            _walkSpeed = 0.15f;
            _fastWalkSpeed = 0.5f;

            _runSpeed = 2;
            MeleeRange = 85;
            ViewRange = 1000;

            _meleeDamage = 15;
            AIState = AIState.IDLE;

            _boundingRadiusRough = 100;
            _collidesWithPlayer = true;

            // These bones are the parts whose shapes are used for player collision, alongside
            // _collidesWithPlayer.
            _playerCollisionBoneNames.Add("ruins_hound_shoulder_front");
            _playerCollisionBoneNames.Add("ruins_hound_sideplate");
            _playerCollisionBoneNames.Add("ruins_hound_thigh_front");
            _playerCollisionBoneNames.Add("ruins_hound_upperarm_front");
            _playerCollisionBoneNames.Add("ruins_hound_forearm_front");
            _playerCollisionBoneNames.Add("ruins_hound_lowerleg_front");

            Health = 30;
            MaxHealth = 30;

            // random actions
            AddRandomAction(LivingEntityAction.IDLE, 1.0f, 1000, 2000, "idle");

            // The walks join the "idle" group that UpdateAI_Idle draws from, with 2 against idle's
            // 1.0. Each entry's 1000–2000 ms range is passed to PerformAction when it is picked.
            AddRandomAction(LivingEntityAction.WALK_LEFT, 2, 1000, 2000, "idle");
            AddRandomAction(LivingEntityAction.WALK_RIGHT, 2, 1000, 2000, "idle");

            // Registered under the key "heavyImpact", which the sfx_heavyImpact animation event
            // plays.
            LoadSoundEffect("heavyImpact", "Audio/CreatureSoundFX/heavy_impact");

            SetBestiaryScale(1.0f);
            SetBestiaryOffset(10, 15);
        }

        /// <summary>
        /// The first action is performed here because PerformAction drives _animator animations,
        /// which need the loaded animator.
        /// </summary>
        protected override void AnimatorLoaded()
        {
            PerformAction(LivingEntityAction.IDLE);
        }

        /// <summary>
        /// A finished flinch returns to the persistent animation. A finished prep_run marks the
        /// action as expired, so the next angry update switches to RUN without waiting out the 1500
        /// ms.
        /// </summary>
        protected override void _animator_AnimationFinished(string animationName)
        {
            if (animationName == "flinch")
            {
                ContinuePersistentAnimation();
            }

            if (animationName == "prep_run")
            {
                // This makes the `_actionTime >= _actionDuration` test in UpdateAI_Angry pass on
                // the next frame. That frame turns PREP_RUN_LEFT/RIGHT into RUN_LEFT/RIGHT.
                _actionTime = _actionDuration;
            }
        }

        protected override void _animator_EventTriggered(string eventName)
        {
            base._animator_EventTriggered(eventName);
            // The animation event plays the impact sound, audible up to 2500 units away, and
            // shakes the screen.
            if (eventName == "sfx_heavyImpact")
            {
                PlaySoundEffect("heavyImpact", 1.0f, minDist: 2500);
                ShakeScreen(8, 2000);
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // The light is placed before the Dying check, so a dying hound still lights its
            // surroundings.
            map.NaiveLightRadiusDynamic(CurGlobalCenter, 6);

            if (Dying)
                return;

            // Awareness and melee run every frame for a living hound, even when PooBrain skips the
            // AI.
            UpdateAwareness(gameTime);

            UpdateMelee(gameTime);

            if (!PooBrain)
                UpdateWithAI(gameTime, map);
        }

        /// <summary>
        /// Damage is applied by the base first; the hound then flinches only when CanFlinch allows
        /// it.
        /// </summary>
        public override void Damaged(float damage, Vector2 collisionPoint, Bone bone)
        {
            base.Damaged(damage, collisionPoint, bone);

            // flinch
            if (CanFlinch())
            {
                PlayAnimationOnce("flinch", _defaultTransitionTime * 1000, 1, persistResult: true);
            }
        }

        private bool CanFlinch()
        {
            // A flinch is refused during DEPLOY or DIE, or when flinch is already playing or
            // queued as the next animation. This keeps rapid hits from restarting it.
            return _curLivingEntityAction != LivingEntityAction.DEPLOY && _curLivingEntityAction != LivingEntityAction.DIE && _animator.CurrentAnimation.Name != "flinch" && (_animator.NextAnimation == null || _animator.NextAnimation.Name != "flinch");
        }

        private void UpdateWithAI(GameTime gameTime, Map map)
        {
            // While DisruptTime is positive, neither state runs, so the current action simply
            // continues.
            if (DisruptTime > 0) // stunned, skip update
                return;

            switch (AIState)
            {
                case AIState.IDLE:
                    UpdateAI_Idle();
                    break;
                case AIState.ANGRY:
                    UpdateAI_Angry();
                    break;
            }
        }

        /// <summary>
        /// Calm behaviour. It turns at obstacles, waits until grounded, and once the current action
        /// expires either reacts to a found target or draws the next random action.
        /// </summary>
        public void UpdateAI_Idle()
        {
            // dont walk over the edge
            if (IsOnEdge && !IsOnCliff && isMoving)
                return;

            // A frustrated, moving, grounded hound reverses: Direction -1 leads to WALK_RIGHT,
            // anything else to WALK_LEFT.
            if (_frustrated && isMoving && IsOnGround())
            {
                if (Direction == -1)
                    PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
                else
                    PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
                return;
            }

            // turn around when blocked
            switch (_curLivingEntityAction)
            {
                case LivingEntityAction.WALK_LEFT:
                    if (!_canMoveLeft)
                    {
                        PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
                        return;
                    }
                    break;
                case LivingEntityAction.WALK_RIGHT:
                    if (!_canMoveRight)
                    {
                        PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
                        return;
                    }
                    break;

                // Fast walks are handled here too because the angry state can leave the hound
                // fast-walking when it drops back to IDLE.
                case LivingEntityAction.FAST_WALK_LEFT:
                    if (!_canMoveLeft)
                    {
                        PerformAction(LivingEntityAction.FAST_WALK_RIGHT, 1000, 2000);
                        return;
                    }
                    break;
                case LivingEntityAction.FAST_WALK_RIGHT:
                    if (!_canMoveRight)
                    {
                        PerformAction(LivingEntityAction.FAST_WALK_LEFT, 1000, 2000);
                        return;
                    }
                    break;
            }

            // wait until on the ground
            if (!IsOnGround())
                return;

            // The target scan happens only when the current action has run its full duration, not
            // every frame.
            if (_actionTime >= _actionDuration)
            {
                _actionTime = 0;
                Target = FindTarget(ViewRange, true, true);

                if (Target != null)
                {
                    // The alert faces the target. For example, a target at X 500 with the hound at
                    // X 300 gives ALERT_RIGHT.
                    if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
                        PerformAction(LivingEntityAction.ALERT_RIGHT, 2000, 2000);
                    else
                        PerformAction(LivingEntityAction.ALERT_LEFT, 2000, 2000);

                    // The 2000 ms alert becomes the current action, so the angry state's expiry
                    // branch waits for it before choosing a move. The melee check can still start
                    // an attack sooner.
                    AIState = AIState.ANGRY;
                }
                else
                {
                    // choose new random action
                    RandomAction nextAction = GetRandomAction("idle");

                    if (nextAction != null)
                        PerformAction(nextAction.LivingEntityAction, nextAction.MinDurationMS, nextAction.MaxDurationMS);
                }
            }
        }

        private bool IsAttacking()
        {
            return _curLivingEntityAction == LivingEntityAction.ATTACK_LEFT || _curLivingEntityAction == LivingEntityAction.ATTACK_RIGHT;
        }

        private bool IsRunning()
        {
            // isRunning also counts, and PerformActionHelper keeps it set through JUMP. A jump in
            // mid-charge therefore still counts as running.
            return _curLivingEntityAction == LivingEntityAction.RUN_LEFT || _curLivingEntityAction == LivingEntityAction.RUN_RIGHT || isRunning;
        }

        private bool CanMeleeAttack()
        {
            // Melee is blocked only while the hound is dazed after running into a wall.
            return _curLivingEntityAction != LivingEntityAction.RUN_ATTACK_IMPACT;
        }

        /// <summary>
        /// Hostile behaviour. It turns at obstacles, sweeps the charging head for hits, starts
        /// melee when close, and when the current action expires re-scans and chooses to rear, run,
        /// prep-run or fast-walk.
        /// </summary>
        public void UpdateAI_Angry()
        {
            switch (_curLivingEntityAction)
            {
                case LivingEntityAction.WALK_LEFT:
                    if (!_canMoveLeft)
                    {
                        PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
                        return;
                    }
                    break;
                case LivingEntityAction.WALK_RIGHT:
                    if (!_canMoveRight)
                    {
                        PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
                        return;
                    }
                    break;

                case LivingEntityAction.FAST_WALK_LEFT:
                    if (!_canMoveLeft)
                    {
                        PerformAction(LivingEntityAction.FAST_WALK_RIGHT, 1000, 2000);
                        return;
                    }
                    break;
                case LivingEntityAction.FAST_WALK_RIGHT:
                    if (!_canMoveRight)
                    {
                        PerformAction(LivingEntityAction.FAST_WALK_LEFT, 1000, 2000);
                        return;
                    }
                    break;
            }

            // while running, the head hits whatever it passes through
            if (IsRunning() && CurChunk != null)
            {
                // The head bone's world position is the contact point used for charge hits.
                Vector2 boneWorldPos = GetSpriterGlobalBonePosition("ruins_hound_head");

                // The sweep runs only when the head moved less than 100 units since the last
                // check, so a stale _lastCheckPos from an earlier run is not swept. In that case
                // only the position is stored.
                if (GeomUtils.distance(_lastCheckPos, boneWorldPos) < 100)
                {
                    // Bresenham yields every integer point between the current and previous head
                    // positions. Fast movement therefore cannot skip over a thin body between
                    // frames.
                    foreach (IntPoint point in GeomUtils.bresenham2d((int)boneWorldPos.X, (int)boneWorldPos.Y, (int)_lastCheckPos.X, (int)_lastCheckPos.Y))
                    {
                        Vector2 p = new Vector2(point.X, point.Y);

                        foreach (LivingEntity mob in CurChunk.NearbyMobs)
                        {
                            // The first new mob found is damaged, and the method returns for this
                            // frame. Because the return skips the _lastCheckPos update, the next
                            // frame sweeps from the same old point, and _hitThisRun stops a second
                            // hit.
                            if (mob != this && !_hitThisRun.Contains(mob) && mob.IsAtPointSemiOptimized(p))
                            {
                                _hitThisRun.Add(mob);
                                mob.DamagedByDirectDamage(this, _meleeDamage, boneWorldPos, DamageType.XENITE);
                                return;
                            }
                        }

                        // Players are tested after mobs at each point, so a mob on the same point
                        // is hit first.
                        foreach (PlayerEntity e in _map.Players)
                        {
                            if (!_hitThisRun.Contains(e) && e.IsAtPointSemiOptimized(p))
                            {
                                _hitThisRun.Add(e);

                                // Restarting the timer with 500 ms makes the current run expire
                                // half a second after hitting a player. The expiry branch then
                                // rears or keeps running.
                                _actionTime = 0;
                                _actionDuration = 500;
                                // The player is stunned for 2000 ms and knocked 8 units of
                                // velocity in the run direction. No knockback is added when the
                                // action is not RUN_LEFT/RIGHT, such as during a jump.
                                e.Stun(2000, "faceplant", 0.09f);
                                if (_curLivingEntityAction == LivingEntityAction.RUN_LEFT)
                                    e.VelX -= 8;
                                else if (_curLivingEntityAction == LivingEntityAction.RUN_RIGHT)
                                    e.VelX += 8;
                                e.DamagedByDirectDamage(this, _meleeDamage, boneWorldPos, DamageType.XENITE);
                                return;
                            }
                        }
                    }
                }

                // The position is stored only when no hit caused an early return.
                _lastCheckPos = boneWorldPos;
            }

            // Stays 0 when there is no target. Every use below is guarded by a Target null check.
            float targetDist = 0;

            if (Target != null)
            {
                targetDist = GeomUtils.distance(CurGlobalCenter, Target.CurGlobalCenter);
            }

            if (Target != null && CanMeleeAttack())
            {
                if (targetDist < MeleeRange)
                {
                    // A running or already attacking hound does not start a horn attack, so a
                    // charge carries on through the target instead of stopping.
                    if (!IsAttacking() && !IsRunning())
                    {
                        if (Target.DisruptTime > 0)
                        {
                            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                                PerformAction(LivingEntityAction.ATTACK_LEFT, 2000, 2000);
                            else
                                PerformAction(LivingEntityAction.ATTACK_RIGHT, 2000, 2000);
                        }
                        else
                        {
                            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                                PerformAction(LivingEntityAction.ATTACK_LEFT, 2000, 2000);
                            else
                                PerformAction(LivingEntityAction.ATTACK_RIGHT, 2000, 2000);
                        }

                    }
                }
            }            

            // New moves are chosen only once the current action's duration has elapsed. Every
            // branch here reads a freshly found Target.
            if (_actionTime >= _actionDuration)
            {
                _actionTime = 0;
                // get new target
                Target = FindTarget(ViewRange, true, true);

                // still no target, revert to passive
                if (Target == null)
                {
                    AIState = AIState.IDLE;
                    return;
                }
                else if (IsRunning())
                {
                    // A running hound whose target is now behind it rears to stop for 200 ms;
                    // otherwise it keeps running toward it. For example, running RUN_RIGHT with
                    // the target's X below its own gives REAR_RIGHT.
                    if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                    {
                        if (_curLivingEntityAction == LivingEntityAction.RUN_RIGHT)
                            PerformAction(LivingEntityAction.REAR_RIGHT, 200, 200);
                        else
                            PerformAction(LivingEntityAction.RUN_LEFT, 1000, 2000);
                    }
                    else
                    {
                        if (_curLivingEntityAction == LivingEntityAction.RUN_LEFT)
                            PerformAction(LivingEntityAction.REAR_LEFT, 200, 200);
                        else
                            PerformAction(LivingEntityAction.RUN_RIGHT, 1000, 2000);
                    }
                }
                else if (targetDist > StartRunRange)
                {
                    // A finished prep-run becomes a run in the same direction. Otherwise a 1500 ms
                    // prep-run toward the target starts, which the prep_run animation end usually
                    // cuts short.
                    if (_curLivingEntityAction == LivingEntityAction.PREP_RUN_LEFT)
                        PerformAction(LivingEntityAction.RUN_LEFT, 1000, 2000);
                    else if (_curLivingEntityAction == LivingEntityAction.PREP_RUN_RIGHT)
                        PerformAction(LivingEntityAction.RUN_RIGHT, 1000, 2000);
                    else
                    {
                        if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                            PerformAction(LivingEntityAction.PREP_RUN_LEFT, 1500, 1500);
                        else
                            PerformAction(LivingEntityAction.PREP_RUN_RIGHT, 1500, 1500);
                    }
                }
                else
                {
                    // Within StartRunRange but not attacking, the hound closes in at fast-walk
                    // speed.
                    if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                        PerformAction(LivingEntityAction.FAST_WALK_LEFT, 1000, 2000);
                    else
                        PerformAction(LivingEntityAction.FAST_WALK_RIGHT, 1000, 2000);
                }
            }
        }

        /// <summary>
        /// The base death handling runs first, then DIE sets Dying, the corpse timer and the sleep
        /// animation.
        /// </summary>
        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }

        /// <summary>
        /// The helper resets isRunning (except for JUMP), collisions and animation speed, then
        /// configures the action. Cases that return skip the base helper; RUN, JUMP and unhandled
        /// actions fall through to it.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            if (livingEntityAction != LivingEntityAction.JUMP)
                isRunning = false;

            // Collisions stay off for every action except the horn attacks, which turn them back
            // on.
            _collisionsEnabled = false;
            _animator.Speed = 1;

            switch (livingEntityAction)
            {
                case LivingEntityAction.FAST_WALK_LEFT:
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = true;
                    _speed = _fastWalkSpeed;
                    // Tripling the animator speed makes the walk cycle match the faster movement.
                    _animator.Speed = 3;
                    PlayPersistentAnimation("walk", 125f, 1);

                    return;

                case LivingEntityAction.FAST_WALK_RIGHT:
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = true;
                    _speed = _fastWalkSpeed;
                    _animator.Speed = 3;
                    PlayPersistentAnimation("walk", 125f, 1);
                    return;

                case LivingEntityAction.ATTACK_LEFT:
                    _collisionsEnabled = true;
                    isMoving = false;
                    Direction = -1;
                    IsFlipped = false;
                    PlayAnimationOnce("horn_attack", 125f, 1, persistResult: true);
                    return;
                case LivingEntityAction.ATTACK_RIGHT:
                    _collisionsEnabled = true;
                    isMoving = false;
                    Direction = 1;
                    IsFlipped = true;
                    PlayAnimationOnce("horn_attack", 125f, 1, persistResult: true);
                    return;

                case LivingEntityAction.ALERT_LEFT:
                    isMoving = false;
                    Direction = -1;
                    IsFlipped = false;
                    PlayAnimationOnce("flash_core", 125f, 1, persistResult: true);
                    return;
                case LivingEntityAction.ALERT_RIGHT:
                    isMoving = false;
                    Direction = 1;
                    IsFlipped = true;
                    PlayAnimationOnce("flash_core", 125f, 1, persistResult: true);
                    return;

                // start running
                case LivingEntityAction.PREP_RUN_LEFT:
                    // Each new charge starts with an empty hit list, so entities hit in a previous
                    // charge can be hit again.
                    _hitThisRun.Clear();
                    isMoving = false;
                    Direction = -1;
                    IsFlipped = false;
                    PlayAnimationOnce("prep_run", 125f, 1, persistResult: true);
                    return;
                case LivingEntityAction.PREP_RUN_RIGHT:
                    _hitThisRun.Clear();
                    isMoving = false;
                    Direction = 1;
                    IsFlipped = true;
                    PlayAnimationOnce("prep_run", 125f, 1, persistResult: true);
                    return;
                // stop running
                case LivingEntityAction.REAR_LEFT:
                    isMoving = false;
                    Direction = -1;
                    IsFlipped = false;
                    PlayAnimationOnce("rear_up", 125f, 1, persistResult: true);
                    return;
                case LivingEntityAction.REAR_RIGHT:
                    isMoving = false;
                    Direction = 1;
                    IsFlipped = true;
                    PlayAnimationOnce("rear_up", 125f, 1, persistResult: true);
                    return;
                // confused
                case LivingEntityAction.RUN_ATTACK_IMPACT:
                    isMoving = false;
                    // This uses a shorter 50 transition than the 125 used elsewhere, so the impact
                    // pose snaps in faster.
                    PlayAnimationOnce("run_attack_impact", 50f, 1, persistResult: true);
                    return;

                case LivingEntityAction.DIE:
                    Dying = true;
                    // The corpse remains for CORPSE_STAY_TIME before removal. Health is forced to
                    // 0 so the state matches even when DIE is performed directly.
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    Health = 0;

                    isMoving = false;
                    PlayPersistentAnimation("sleep", 125f, 1);
                    PlayDeathEffects();
                    return;
                case LivingEntityAction.RUN_LEFT:
                    // Running sets the flag and leaves movement and animation to the base helper.
                    isRunning = true;
                    break;
                case LivingEntityAction.RUN_RIGHT:
                    isRunning = true;
                    break;
                case LivingEntityAction.JUMP:
                    break;
                case LivingEntityAction.ATTACK_LEFT_UP:
                    break;
                case LivingEntityAction.ATTACK_LEFT_DOWN:
                    break;
                default:
                    break;
            }

            base.PerformActionHelper(livingEntityAction);
        }

        /// <summary>
        /// Collision handling: landing from a jump restores the run, and a side hit while running
        /// can stun the hound and notify a boulder.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            if (collidedSide == BoxSide.BOTTOM)
            {
                // Landing resumes the run by setting _curLivingEntityAction directly, based on
                // Direction. PerformAction is not called, so no animation or timing restarts.
                if (_curLivingEntityAction == LivingEntityAction.JUMP)
                {
                    if (Direction == 1)
                        _curLivingEntityAction = LivingEntityAction.RUN_RIGHT;
                    else
                        _curLivingEntityAction = LivingEntityAction.RUN_LEFT;
                }
            }
            if (IsRunning())
            {
                if (collidedSide == BoxSide.LEFT || collidedSide == BoxSide.RIGHT)
                {
                    if (collidedSide == BoxSide.LEFT)
                    {
                        // The 3000 ms impact daze starts only if that side is actually blocked. A
                        // side contact that still allows movement does not stop the charge.
                        if (!_canMoveLeft)
                            PerformAction(LivingEntityAction.RUN_ATTACK_IMPACT, 3000, 3000);
                    }
                    else
                    {
                        if (!_canMoveRight)
                            PerformAction(LivingEntityAction.RUN_ATTACK_IMPACT, 3000, 3000);
                    }

                    // Boulders are identified by comparing the prefab type with the hashed integer
                    // of their id string.
                    StaticPrefabType xenostoneBoulderType = (StaticPrefabType)StringUtils.GetHashedIntFromString("sol.xenostone_boulder");

                    // Only the first boulder occupying the collided tile receives "hitByHound".
                    // This runs for every side collision while running, whether or not the daze
                    // started.
                    foreach (StaticPrefab staticPrefab in CurChunk.NearbyStaticPrefabs)
                    {
                        if (staticPrefab.StaticPrefabType == xenostoneBoulderType && staticPrefab.IsTileOccupied(collidedTileLoc.X, collidedTileLoc.Y))
                        {
                            if (staticPrefab is LoadedPrefab lp)
                                lp.SentMessage("hitByHound");
                            break;
                        }
                    }

                }
            }

        }
    }
}
