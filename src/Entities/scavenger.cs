/*
 * A rigged mob that wanders while idle and tracks the nearest visible player. Update runs the base
 * update, then the AI or the PooBrain path, then UpdateAll, which ends jumps and updates
 * awareness. In the idle state, each time its random delay elapses it re-checks for a target and
 * picks standing or walking. CheckForTarget picks the closest player in view range with line of
 * sight, treating the map as wrapping at its chunk edges, and drops the target after it stays
 * unseen long enough. Damage is reduced by flat armor for most damage types, and death spawns hide
 * items locally.
 */
using Demina;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Entities
{
    class Scavenger : Mobs.RiggedMob
    {
        /// <summary>
        /// The amount added to the lost-target time per failed check. With 500 and 2000, four
        /// consecutive checks without a visible player clear Target.
        /// </summary>
        private static int CHECK_FOR_TARGET_TIME = 500;
        private static int MAX_LOST_TARGET_TIME = 2000;

        private int _curCheckForTargetTime;
        private float _walkSpeed = 0.065f;
        private int _noJumpTime = 0;

        private Vector2 _lastJumpPos = new Vector2(0, 0);

        /// <summary>
        /// _nextActionTime accumulates milliseconds toward _nextActionDelay. Both start at 0, so
        /// the first idle update acts immediately.
        /// </summary>
        private int _nextActionTime = 0;
        private int _nextActionDelay = 0;

        /// <summary>
        /// Only the IDLE case in UpdateWithAI does anything.
        /// </summary>
        private AIState _aiState;
        private int _curLostTargetTime = 0;
        private ScavengerAction _curAction = ScavengerAction.STAND;

        public Scavenger() : base("Scavenger", 57, 37, 7)
        {
            _livingEntityType = LivingEntityType.POPPER;
            AddAnimation("stand", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_walk"));
            AddAnimation("run", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_run"));
            AddAnimation("jump", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_leap"));
            AddAnimation("cling", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_cling"));
            AddAnimation("scavenge", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_scavenge"));
            AddAnimation("meleeAttack", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_atkMelee"));
            AddAnimation("clingFlinch", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_cling_flinch"));
            AddAnimation("clingLand", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_cling_land"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Scavenger/scavenger_death"));
            StartAnimation("stand");
            _speed = _walkSpeed;

            JumpHeight = 7f;
            DamageReductionFlat = 10;

            // These shift the drawn animation relative to the body box.
            _animationOffsetX += 28;
            _animationOffsetY += 15;
            // Eye point 35 units above the body centre, used as the origin for line-of-sight
            // checks.
            EyeOffset = new Vector2(Width / 2, (Height / 2) - 35);

            MaxHealth = 30;

            IsFlipped = true;

            BoundingRadiusRough = 100;
            ViewRange = 1600;
        }

        /// <summary>
        /// The flat reduction applies unless the type is ENERGY, HEAT, CORROSIVE, XENITE or
        /// FULL_PIERCE; HALF_PIERCE takes half of it. The percent reduction then applies and the
        /// result is floored at 0. For example, 25 damage with flat 10 and percent 0.2 gives
        /// (25-10)*0.8 = 12, or (25-5)*0.8 = 16 for HALF_PIERCE.
        /// </summary>
        public override float GetAdjustedDamage(float unadjustedDamage, float armorPiercingFlat, float armorPiercingPercent, DamageType damageType, Vector2 collisionPoint, Bone bone, string boneName)
        {
            if (damageType != DamageType.ENERGY &&
                damageType != DamageType.HEAT &&
                damageType != DamageType.CORROSIVE &&
                damageType != DamageType.XENITE &&
                damageType != DamageType.FULL_PIERCE)
            {
                if (damageType == DamageType.HALF_PIERCE)
                {
                    unadjustedDamage -= DamageReductionFlat / 2;
                }
                else
                {
                    unadjustedDamage -= DamageReductionFlat;
                }
            }

            float adjustedDamage = unadjustedDamage * (1 - DamageReductionPercent);

            // Armor larger than the hit would otherwise make it negative.
            if (adjustedDamage < 0)
                adjustedDamage = 0;

            return adjustedDamage;
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            switch (e.TriggerString)
            {
                // A finished one-shot animation returns to the persistent one, except for "pop"
                // and when the persistent animation is already playing.
                case "animationComplete":
                    if (_animationPlayer.CurrentAnimation != "pop" && _animationPlayer.CurrentAnimation != _persistentAnimation)
                    {
                        ContinuePersistentAnimation();
                    }
                    break;

                case "emitPop":

                    break;
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (Dying)
                return;

            if (!PooBrain)
                UpdateWithAI(gameTime, map);
            else
                UpdatePooBrain(gameTime, map);
            // UpdateAll runs whichever brain path was taken.
            UpdateAll(gameTime, map);
        }

        private void UpdateWithAI(GameTime gameTime, Map map)
        {
            switch (_aiState)
            {
                case AIState.IDLE:
                    UpdateAI_Idle(gameTime, map);
                    break;
                case AIState.ANGRY:
                    break;
                default:
                    break;
            }

            UpdateAction(map);
        }

        private void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            // Adds the Milliseconds part of the frame's elapsed time.
            _nextActionTime += gameTime.ElapsedGameTime.Milliseconds;

            if (_nextActionTime >= _nextActionDelay)
            {
                _nextActionTime = 0;
                
                CheckForTarget(map);
                // 35% of the time the scavenger stands for 1000–1999 ms. Otherwise it walks left
                // or right with equal odds for 2000–3999 ms, since Next's upper bound is
                // exclusive.
                if (MathUtils.random.NextDouble() < 0.35)
                {
                    PerformAction(ScavengerAction.STAND);
                    _nextActionDelay = MathUtils.random.Next(1000, 2000);

                }
                else
                {
                    if (MathUtils.random.NextDouble() < 0.5)
                    {
                        PerformAction(ScavengerAction.WALK_LEFT);
                        _nextActionDelay = MathUtils.random.Next(2000, 4000);
                    }
                    else
                    {
                        PerformAction(ScavengerAction.WALK_RIGHT);
                        _nextActionDelay = MathUtils.random.Next(2000, 4000);
                    }
                }
            }
        }

        private void UpdatePooBrain(GameTime gameTime, Map map)
        {

        }


        public void UpdateAction(Map map)
        {

        }

        private void UpdateAll(GameTime gameTime, Map map)
        {
            // Once landed and not mid-transition, a leftover jump animation gives way to the
            // persistent one.
            if (!_animationPlayer.Transitioning && _isOnGround && _animationPlayer.CurrentAnimation == "jump")
            {
                ContinuePersistentAnimation();
            }

            UpdateAwareness(gameTime);
        }

        /// <summary>
        /// Records the action and sets facing and movement. Walk animations start only in IDLE,
        /// while STAND always switches to "stand".
        /// </summary>
        private void PerformAction(ScavengerAction action)
        {
            _curAction = action;
            switch (action)
            {
                case ScavengerAction.WALK_LEFT:
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = true;

                    if (_aiState == AIState.IDLE)
                        PlayPersistentAnimation("walk", 0.25f);

                    break;
                case ScavengerAction.WALK_RIGHT:
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = true;

                    if (_aiState == AIState.IDLE)
                        PlayPersistentAnimation("walk", 0.25f);

                    break;
                case ScavengerAction.STAND:
                    isMoving = false;
                    PlayPersistentAnimation("stand", 0.25f);

                    break;
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.IMPURE_BIOFUEL, 0, 1);
            AddDrop(InventoryItemType.CHITINOUS_PLATE, 0, 1);
        }

        protected override void StartDeath()
        {
            base.StartDeath();

            isMoving = false;
            // Speed multiplier and transition for the death animation.
            _animationPlayer.PlaySpeedMultiplier = ANIM_TO_SECS;
            _animationPlayer.TransitionToAnimation("die", 0.25f);

            // Hides are spawned only when not connected to a remote server. Next(1, 3) yields 1 or
            // 2 hides, each popped from the bottom centre of the body.
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                int numHides = MathUtils.random.Next(1, 3);

                for (int i = 0; i < numHides; ++i)
                {
                    InventoryItem hide = new MaterialPlatedHide();
                    hide._mobDropped = true;

                    GetMap().PopItemAt(X + (Width / 2), Y + Height - hide.Height, hide, 5, 7);
                }
            }
        }


        /// <summary>
        /// Finds the closest player within ViewRange that has line of sight from the eye point,
        /// then updates Target. A missing player only counts toward losing the current target.
        /// </summary>
        private void CheckForTarget(Map map)
        {
            List<PlayerEntity> players = new List<PlayerEntity>();
            PlayerEntity closestPlayer = null;

            float closestPlayerDist = float.MaxValue;
            IntPoint deerPoint = new IntPoint((int)System.Math.Floor(X + EyeOffset.X), (int)System.Math.Floor(Y + EyeOffset.Y));

            foreach (PlayerEntity e in map.Players)
            {
                float xOffset = 0f;

                // player is on far right chunk and scavenger is close to left portal
                if (e.CurChunk.X > _map.GetChunkCols() - 1 - 2 && CurChunk.X < 2)
                {
                    // wrap around
                    xOffset = -(_map.GetChunkCols() * 2048);
                }
                // reverse
                if (e.CurChunk.X < 2 && CurChunk.X > _map.GetChunkCols() - 1 - 2)
                {
                    // wrap around
                    xOffset = (_map.GetChunkCols() * 2048);
                }

                // Range is tested between body centres using the wrapped X. Line of sight and
                // distance use eye points.
                if (GeomUtils.isWithin(xOffset + e.CurGlobalCenter.X, e.CurGlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y, ViewRange))
                {
                    IntPoint playerPoint = new IntPoint((int)System.Math.Floor(xOffset + e.X + e.EyeOffset.X), (int)System.Math.Floor(e.Y + e.EyeOffset.Y));

                    if (HasLOSTo(deerPoint, playerPoint, map))
                    {
                        float d = GeomUtils.distance(deerPoint.X, deerPoint.Y, playerPoint.X, playerPoint.Y);

                        if (d < closestPlayerDist)
                        {
                            closestPlayer = e;
                            closestPlayerDist = d;
                        }
                    }

                    players.Add(e);
                }
            }

            // A visible closest player replaces the current target at once. _curLostTargetTime
            // resets only when a target is acquired from none.
            if (Target != null)
            {
                if (closestPlayer == null)
                {
                    _curLostTargetTime += CHECK_FOR_TARGET_TIME;
                    if (_curLostTargetTime >= MAX_LOST_TARGET_TIME)
                        Target = null;
                }
                else if (closestPlayer != Target)
                {
                    Target = closestPlayer;
                }
            }
            else
            {
                if (closestPlayer != null)
                {
                    _curLostTargetTime = 0;
                    Target = closestPlayer;
                }
            }
        }

        /// <summary>
        /// Each point on the line is mapped to a 32-unit tile, and the first non-walkable tile
        /// blocks sight. A line that crosses none returns true.
        /// </summary>
        private bool HasLOSTo(IntPoint source, IntPoint dest, Map map)
        {
            IEnumerable<IntPoint> line = GeomUtils.bresenham2d(source.X, source.Y, dest.X, dest.Y);

            foreach (IntPoint e in line)
            {
                // non walkable tiles block visibility
                int tileX = e.X / 32;
                int tileY = e.Y / 32;

                if (!map.IsTileWalkable(tileX, tileY)) {
                    return false;
                }
            }

            return true;
        }
    }
}
