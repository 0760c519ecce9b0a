/*
 * Defines an abstract burrowing enemy whose host-side AI is a state machine on AIState:
 * HIBERNATING waits for a target, ANGRY runs and kicks, FLEEING runs off and burrows, and any
 * other state uses the inherited wander-and-attack. FindClosestObjectionableTarget picks the
 * nearest player or angering mob in line of sight for the hibernating state. Subclasses supply the
 * animations through AddAnimations, and PerformActionHelper adds running and an underground death.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A burrowing creature. It waits underground (HIBERNATING) until something it objects to
    /// comes near, bursts out and runs at it kicking, flees when badly hurt, and burrows again
    /// once nothing is left in view.
    /// </summary>
    abstract class DugletteBase : RiggedMob
    {
        /// <summary>
        /// When set, a DIE action switches to the "dieUnderground" animation if the rig has one.
        /// </summary>
        protected bool _burrowing;
        /// <summary>
        /// Players are picked up only within this radius, while mobs use the full ViewRange.
        /// </summary>
        protected float PlayerAggroRadius = 400f;
        /// <summary>
        /// Horizontal kick reach, added to half the Width when the angry state decides between
        /// kicking and running.
        /// </summary>
        protected float KickRange = 40f;

        public DugletteBase(string name, int width, int height, float jumpHeight)
            : base(name, width, height, jumpHeight)
        {
            // AddAnimations is abstract and called from this constructor, so the subclass override
            // runs before the subclass constructor body, and the "underground" animation it adds
            // must exist for the next two calls.
            AddAnimations();
            StartAnimation("underground");
            PlayPersistentAnimation("underground", 0.25f);
            AIState = AIState.HIBERNATING;
            HostileToPlayer = true;
        }

        /// <summary>Adds the rig's animations: idle, walk, run, kick, underground, burrow, die.</summary>
        protected abstract void AddAnimations();

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (Dying)
                return;

            UpdateAwareness(gameTime);
            // Awareness and melee are updated on every peer; only the host runs the AI below.
            UpdateMelee(gameTime);
            if (NetworkUtils.IsHost && !PooBrain)
                UpdateWithAI(gameTime);
        }

        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            switch (AIState)
            {
                case AIState.HIBERNATING:
                    UpdateAI_Hibernating(gameTime, _map);
                    break;
                case AIState.ANGRY:
                    UpdateAI_Angry(gameTime, _map);
                    break;
                case AIState.FLEEING:
                    UpdateAI_Fleeing(gameTime, _map);
                    break;
                default:
                    // Any state other than the three handled above falls back to the inherited
                    // wander-and-attack, with KickRange as its attack range.
                    UpdateWanderAndAttack(gameTime, KickRange);
                    break;
            }
        }

        /// <summary>Wakes when a target comes within reach.</summary>
        protected virtual void UpdateAI_Hibernating(GameTime gameTime, Map map)
        {
            // Searching is throttled: nothing happens until _timeSinceSetOrClearAIState reaches
            // MIN_TIME_SINCE_SETORCLEAR_AISTATE, and it is then reset to 0, so a search runs at
            // most once per interval.
            if (_timeSinceSetOrClearAIState < MIN_TIME_SINCE_SETORCLEAR_AISTATE)
                return;
            _timeSinceSetOrClearAIState = 0;
            DynamicEntity target = FindClosestObjectionableTarget(CurGlobalCenter, ViewRange, PlayerAggroRadius, map, true);
            if (target != null)
            {
                Target = target;
                AIState = AIState.ANGRY;
                PerformAction(LivingEntityAction.JUMP);
            }
        }

        /// <summary>Runs at the target and kicks it; burrows when it is lost, flees when hurt.</summary>
        protected virtual void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            // A lost target starts a 1000 ms burrow only on the ground; in the air the method just
            // returns and the same check runs again on the next update.
            if (!TargetStillValid(Target) || !GeomUtils.isWithin(Target.CurGlobalCenter, CurGlobalCenter, ViewRange))
            {
                Target = null;
                if (IsOnGround())
                    PerformAction(LivingEntityAction.BURROW, 1000, 1000);
                return;
            }
            // Below a quarter of MaxHealth it flees for 3000 to 4000 ms; with MaxHealth 80 that
            // starts below 20.
            if (Health < MaxHealth * 0.25f)
            {
                PerformAction(LivingEntityAction.FLEE, 3000, 4000);
                return;
            }
            // No new move is chosen until the current action is done and it is on the ground.
            if (fn < fm || !IsOnGround())
                return;

            float dx = Target.CurGlobalCenter.X - CurGlobalCenter.X;
            // Reach is KickRange plus half the Width: with KickRange 40 and a Width of 30 a target
            // up to 55 px away is kicked, and one farther off is chased with short 300 to 600 ms
            // runs that are soon reconsidered.
            if (Math.Abs(dx) <= KickRange + Width / 2)
            {
                PerformAction(dx > 0 ? LivingEntityAction.ATTACK_RIGHT : LivingEntityAction.ATTACK_LEFT, 800, 800);
            }
            else
            {
                PerformAction(dx > 0 ? LivingEntityAction.RUN_RIGHT : LivingEntityAction.RUN_LEFT, 300, 600);
            }
        }

        /// <summary>Runs away until the flight time is over, then burrows.</summary>
        protected virtual void UpdateAI_Fleeing(GameTime gameTime, Map map)
        {
            // Once the flight action has run out and it is on the ground, it drops the target and
            // burrows.
            if (fn >= fm && IsOnGround())
            {
                Target = null;
                PerformAction(LivingEntityAction.BURROW, 1000, 1000);
            }
        }

        /// <summary>
        /// The nearest player within playerAggroRadius, or with includeMobs the nearest creature
        /// of another type within range that angered this one, in line of sight.
        /// </summary>
        protected DynamicEntity FindClosestObjectionableTarget(Vector2 from, float range, float playerAggroRadius, Map map, bool includeMobs)
        {
            DynamicEntity result = null;
            // best starts at float.MaxValue, so the first candidate that passes the tests wins
            // until a strictly nearer one is found.
            float best = float.MaxValue;
            if (map == null)
                return null;

            foreach (PlayerEntity player in map.Players)
            {
                if (!player.IsValidTarget())
                    continue;
                float dist = GeomUtils.distance(from, player.CurGlobalCenter);
                // The costly line-of-sight test comes last, so it runs only for players already
                // within playerAggroRadius and nearer than the best so far.
                if (dist <= playerAggroRadius && dist < best && map.IsLineOfSight(from, player.CurGlobalCenter, null, false))
                {
                    best = dist;
                    result = player;
                }
            }
            // Mobs are measured against the same best distance, so a mob replaces a player only if
            // strictly nearer; a player at 350 loses to an angering mob at 300, and on a tie the
            // player is kept.
            if (includeMobs && CurChunk != null)
            {
                foreach (LivingEntity mob in CurChunk.NearbyMobs)
                {
                    // Skipped are itself, mobs of its own type, invalid targets and any mob not in
                    // _pissedOffBy.
                    if (mob == this || mob.LivingEntityType == LivingEntityType || !mob.IsValidTarget() || !_pissedOffBy.Contains(mob))
                        continue;
                    float dist = GeomUtils.distance(from, mob.CurGlobalCenter);
                    if (dist <= range && dist < best && map.IsLineOfSight(from, mob.CurGlobalCenter, null, false))
                    {
                        best = dist;
                        result = mob;
                    }
                }
            }
            return result;
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            if (livingEntityAction == LivingEntityAction.RUN_LEFT || livingEntityAction == LivingEntityAction.RUN_RIGHT)
            {
                // Running right sets Direction to 1 and flips the sprite; running left sets -1 and
                // leaves it unflipped.
                Direction = livingEntityAction == LivingEntityAction.RUN_RIGHT ? 1 : -1;
                IsFlipped = Direction == 1;
                isMoving = true;
                _speed = _runSpeed;
                PlayPersistentAnimation("run", 0.25f);
                return;
            }
            // The base class handles the DIE action first, and only then is the animation switched
            // to "dieUnderground" if the rig has one; otherwise the base death animation stays.
            if (livingEntityAction == LivingEntityAction.DIE && _burrowing)
            {
                base.PerformActionHelper(livingEntityAction);
                if (_animationPlayer.Animations.ContainsKey("dieUnderground"))
                    _animationPlayer.TransitionToAnimation("dieUnderground", _defaultTransitionTime);
                return;
            }
            base.PerformActionHelper(livingEntityAction);
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
    }
}
