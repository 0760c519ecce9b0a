/*
 * Gives a skeleton-animated creature its shared behaviour: balance stats looked up by name,
 * nearest-target search, landing on elevators, ledge and wall sensing, melee hits from points on
 * its bones, and animation control. Each frame Update runs the base update, snaps the creature
 * onto any elevator under its feet and, when _wanderAttackRange is zero or more, calls
 * UpdateCreature. UpdateCreature senses the surroundings, tests the melee points and, on the
 * network host, runs the AI. UpdateAwareness resets _canMoveLeft and _canMoveRight before the
 * obstacle and cliff checks clear them, and the AI reads them afterwards, so this order matters.
 * Melee points are armed by the attack action or keyframe triggers and disarmed by the next action
 * or by 'animationComplete'. A weighted table of random actions, grouped by category, is kept for
 * subclasses to draw from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using SignsOfLife;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Bosses;
using SignsOfLife.Entities.Enemies;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.Mobs.Actions;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using Demina;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using SignsOfLife.Entities.NPCs.Aliens;

namespace SignsOfLife.Entities.Mobs {
    /// <summary>
    /// Base for creatures with a rig. Subclasses customise it through virtual hooks such as
    /// HitLivingEntity, CanHitMob, ProgressBlocked, LandedOnElevator and PlayDeathEffects, and by
    /// filling the bone collision point lists.
    /// </summary>
    class RiggedMob : RiggedEntity {
        /// <summary>
        /// Milliseconds to wait after an obstacle jump before another is tried. _curJumpRepeatDelay
        /// counts down toward zero, and only while the creature is moving.
        /// </summary>
        protected float _jumpRepeatDelay = 250f;
        private float _curJumpRepeatDelay = 0f;

        /// <summary>
        /// The looping animation the creature goes back to after a one-off animation ends. It is
        /// set by PlayPersistentAnimation and also by the STUN action, and replayed by
        /// ContinuePersistentAnimation.
        /// </summary>
        protected string _persistentAnimation;
        protected float _persistentAnimationSpeedMultiplier;
        protected float _persistentAnimationTransitionTime;

        /// <summary>
        /// Both flags are cleared at the start of each UpdateAwareness and set again by
        /// HandleCliffs. An edge is open ground just ahead of the leading foot; a cliff is an edge
        /// with no ground within reach below.
        /// </summary>
        private bool _isOnCliff = false;
        private bool _isOnEdge = false;
        /// <summary>
        /// Milliseconds left in a flinch from a countered hit. Update counts it down and clamps it
        /// at zero.
        /// </summary>
        protected int _blockFlinchTimeRemaining;

        private int _maxTileJumpHeight = 2; // The max size wall this creature can jump over (in tiles)
        private Vector2 _lastJumpPos = new Vector2(0f, 0f);
        protected float RangedDamage = 0f;
        /// <summary>
        /// Both are loaded from the creature's balance settings in LoadBalanceSettings.
        /// </summary>
        protected float ExplosionPower = 0f;
        protected float ExplosionRange = 0f;
        public string TargetBoneName;
        public byte RotByte;
        /// <summary>
        /// Gates the creature's own bone collision points in UpdateMelee. The attack action and the
        /// 'enableCollisions' trigger turn it on. Every PerformActionHelper call, plus
        /// 'disableCollisions' and 'animationComplete', turn it off.
        /// </summary>
        protected bool _collisionsEnabled = false;
        /// <summary>
        /// Passed as the speed multiplier by the two-argument PlayPersistentAnimation overload.
        /// </summary>
        protected float fx = 1f;
        /// <summary>
        /// Each point is a bone name plus a texture offset. Its world position is tested against
        /// players and mobs every frame while _collisionsEnabled is set.
        /// </summary>
        private List<BoneCollisionPoint> _boneCollisionPoints = new List<BoneCollisionPoint>();
        /// <summary>
        /// Points on additional rigs. Each is tested while its own rig's CollisionsEnabled is set,
        /// whatever this creature's flag is, and the rig is disarmed after its first hit.
        /// </summary>
        private List<AddRigBoneCollisionPoint> _addRigBoneCollisionPoints = new List<AddRigBoneCollisionPoint>();
        /// <summary>
        /// Parallel lists: _damagedRecentlyTimes[i] holds the milliseconds left before
        /// _damagedRecentlyEntities[i] can be hit again. Entries are added together in
        /// CheckMeleeCollisionPoint and removed together in UpdateMelee, so the two lists must keep
        /// the same length and order.
        /// </summary>
        public List<LivingEntity> _damagedRecentlyEntities = new List<LivingEntity>();
        public List<int> _damagedRecentlyTimes = new List<int>();
        /// <summary>
        /// Consumed by UpdateAwareness, which clears it and blocks movement in the facing direction
        /// for that frame.
        /// </summary>
        public bool DamagedRecently = false;
        /// <summary>
        /// Damage per melee hit. The same value also sets the knockback strength and the length of
        /// the flinch after a counter.
        /// </summary>
        public float _meleeDamage = 10f;
        /// <summary>
        /// Entity types that the bone points pass through without hitting.
        /// </summary>
        private List<LivingEntityType> _ignoreCollisionBoneEntities = new List<LivingEntityType>();
        /// <summary>
        /// Scales the knockback given to players. It has no effect when HasOverrideKnockback is
        /// set.
        /// </summary>
        protected float KnockbackMultiplier = 1f;
        /// <summary>
        /// When false, melee points test only players and hologram decoys.
        /// </summary>
        public bool MeleeHitsMobs = true;
        /// <summary>
        /// A negative value (the default) keeps Update from running UpdateCreature. Zero or more
        /// opts the creature into the plain AI and is its attack reach beyond half its width.
        /// </summary>
        protected float _wanderAttackRange = -1f;

        /// <summary>
        /// Entity types that FindTarget skips when it looks at mobs. Players are never filtered by
        /// this list.
        /// </summary>
        protected List<LivingEntityType> _blacklistTargetTypes = new List<LivingEntityType>();
        /// <summary>
        /// When set, a hit player's velocity is replaced by GetOverrideKnockback instead of the
        /// computed push.
        /// </summary>
        protected bool HasOverrideKnockback;
        /// <summary>
        /// Movement permissions the AI checks. UpdateAwareness resets them to true each frame;
        /// obstacle, cliff and damage checks clear them for the rest of that frame.
        /// </summary>
        protected bool _canMoveLeft = true;
        protected bool _canMoveRight = true;
        /// <summary>
        /// Cliff-block cooldown in milliseconds. Blocking is applied only on a cliff frame where
        /// this has run out, and it then restarts at _maxPreventMovementTime (500).
        /// </summary>
        private int _curPreventMovementTime = 0;
        private int _maxPreventMovementTime = 500;

        /// <summary>
        /// Transition time used by PerformActionHelper for its action animations.
        /// </summary>
        protected float _defaultTransitionTime = 0.25f;

        /// <summary>
        /// Integer position of the last obstacle jump. Jumping again from the same spot increments
        /// _sameJumpCount; on the second repeat the creature becomes _frustrated.
        /// </summary>
        private int _lastJumpX;
        private int _lastJumpY;
        private int _sameJumpCount = 0;
        public bool _frustrated = false;

        /// <summary>
        /// Weighted random actions keyed by category name. A list is created on the first add for
        /// its category.
        /// </summary>
        private Dictionary<string, List<RandomAction>> _randomActionsByCategory = new Dictionary<string, List<RandomAction>>();

        public List<BoneCollisionPoint> BoneCollisionPoints {
            get { return _boneCollisionPoints; }
            set { _boneCollisionPoints = value; }
        }

        public List<AddRigBoneCollisionPoint> AddRigBoneCollisionPoints {
            get { return _addRigBoneCollisionPoints; }
            set { _addRigBoneCollisionPoints = value; }
        }

        public List<LivingEntityType> IgnoreCollisionBoneEntities {
            get { return _ignoreCollisionBoneEntities; }
            set { _ignoreCollisionBoneEntities = value; }
        }

        /// <summary>
        /// Shares its backing field with the keyframe triggers, which set _collisionsEnabled
        /// directly.
        /// </summary>
        public bool CollisionsEnabled {
            get { return _collisionsEnabled; }
            set { _collisionsEnabled = value; }
        }

        public bool IsOnCliff {
            get { return _isOnCliff; }
            set { _isOnCliff = value; }
        }

        public bool IsOnEdge {
            get { return _isOnEdge; }
            set { _isOnEdge = value; }
        }

        public RiggedMob(string name, int width, int height, float jumpHeight)
            : base(width, height) {
            // Set the name of the creature
            Name = name;

            // JumpHeight is assigned before DetermineJumpHeight runs, because that call follows
            // the assignment.
            JumpHeight = jumpHeight;
            DetermineJumpHeight();

            // Process balance settings (optional)
            if(Config.CreatureBalanceSettingsByNameDict.ContainsKey(Name)) {
                // The lookup is keyed by Name, so Name has to be set first. Creatures without an
                // entry keep their field defaults.
                CreatureBalanceSettings settings = Config.CreatureBalanceSettingsByNameDict[Name];

                Health = MaxHealth = settings.Health;
                LoadBalanceSettings(settings);
            }
        }

        /// <summary>
        /// Returns the nearest candidate within range that has a clear line of sight from this
        /// creature's centre, or null if none qualifies. Players come first, and because a later
        /// candidate must be strictly nearer to replace the current one, a player wins a tie. Mobs
        /// must not be this creature and must be of another type, a valid target and not
        /// blacklisted. For example, with range 250, a player at 200 px and a valid mob at 120 px,
        /// the mob is returned.
        /// </summary>
        public LivingEntity FindTarget(float range, bool findPlayers = true, bool findMobs = true) {
            LivingEntity result = null;
            float smallestSightDist = float.MaxValue;

            if(findPlayers) {
                foreach(PlayerEntity player in _map.Players) {
                    if(GeomUtils.isWithin(player.CurGlobalCenter, CurGlobalCenter, range) && _map.IsLineOfSight(CurGlobalCenter, player.CurGlobalCenter, null, false)) {
                        float dist = GeomUtils.distance(player.CurGlobalCenter, CurGlobalCenter);

                        if(result == null || dist < smallestSightDist) {
                            result = player;
                            smallestSightDist = dist;
                        }
                    }
                }
            }
            if(findMobs) {
                // With no current chunk, mobs are not searched; players are.
                if (CurChunk != null) {
                    foreach (LivingEntity mob in CurChunk.NearbyMobs) {
                        if (mob != this && mob.LivingEntityType != this.LivingEntityType && mob.IsValidTarget() && !_blacklistTargetTypes.Contains(mob.LivingEntityType) && GeomUtils.isWithin(mob.CurGlobalCenter, CurGlobalCenter, range) && _map.IsLineOfSight(CurGlobalCenter, mob.CurGlobalCenter, null, false)) {
                            float dist = GeomUtils.distance(mob.CurGlobalCenter, CurGlobalCenter);

                            if (result == null || dist < smallestSightDist) {
                                result = mob;
                                smallestSightDist = dist;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Virtual, so subclasses can read extra settings. The codex category is replaced only when
        /// the settings give a non-blank one.
        /// </summary>
        public virtual void LoadBalanceSettings(CreatureBalanceSettings balanceSettings)
        {
            Health = MaxHealth = balanceSettings.Health;

            _meleeDamage = balanceSettings.MeleeDamage;
            DamageReductionFlat = balanceSettings.DamageReduction;
            DamageReductionPercent = balanceSettings.DamageReductionPercent;
            ExplosionPower = balanceSettings.ExplosionPower;
            ExplosionRange = balanceSettings.ExplosionRange;

            _agisDescriptionString = balanceSettings.Description;
            if (!string.IsNullOrWhiteSpace(balanceSettings.CodexCategory)) {
                BestiaryCategory = balanceSettings.CodexCategory;
            }
        }

        public override void CollidedHard(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.CollidedHard(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            // A creature already dying takes no fall damage.
            if (Dying)
                return;

            // Calculate fall damage, if applicable
            if (HasFallDamage) {
                if (collidedSide == BoxSide.BOTTOM) {
                    // Damage scales with the fall speed remembered from before impact: 8 or less
                    // does nothing, and each 24 above that is a full MaxHealth. For example, a
                    // speed of 20 gives (20 - 8) / 24 = 0.5, which is half of MaxHealth.
                    float damagePercent = (_lastVel.Y - 8f) / 24f;

                    if (damagePercent > 0f) {
                        // The damage has no source entity and lands 6 px above the creature's
                        // bottom edge, on its centre line.
                        DamagedByDirectDamage(null, (MaxHealth * damagePercent), new Vector2(CurGlobalCenter.X, Y + Height - 6f), DamageType.FALL);
                    }
                }
            }
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            base.KeyframeTriggerEvent(sender, e);

            // Check for the special 'animationComplete' event to transition back to our default animation
            if (e.TriggerString == "animationComplete") {
                // Turn off the hitboxes
                CollisionsEnabled = false;

                // Return to the persistent animation
                if (_animationPlayer.CurrentAnimation != _persistentAnimation) {
                    ContinuePersistentAnimation();
                }
            } else if(e.TriggerString == "enableCollisions") {
                _collisionsEnabled = true;
            } else if(e.TriggerString == "disableCollisions"){
                _collisionsEnabled = false;
            }
        }

        protected virtual void LandedOnElevator(Elevator elevator) {
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);

            // Probe point on the centre line, 2 px below the creature's feet.
            Vector2 tempFootPos = new Vector2(X + Width / 2, Y + Height + 2);

            // Handle elevators
            if(CurChunk != null) {
                foreach(Chunk chunk in CurChunk.NearbyChunks) {
                    foreach(Elevator elevator in chunk.Elevators) {
                        // The probe is shifted by twice the elevator's vertical speed to meet a
                        // moving platform early. It counts only while the creature moves downward.
                        if(elevator.IsAtPointInWorld(map, tempFootPos + new Vector2(0f, elevator.VelY * 2f), true) && VelY > 0f) {
                            // Collided is called only when the fall is faster than 1, so slow
                            // settling does not count as an impact.
                            if(VelY > 1f) {
                                // Only run collided for elevators when the fall speed exceeds a threshold
                                Collided(new IntPoint(-1, -1), BoxSide.BOTTOM, _lastVel, CurGlobalCenter);
                            }
                            // The creature is snapped onto the elevator's top with vertical speed
                            // zeroed. DisplayY is set too, so the drawn position matches the
                            // physical one in the same frame.
                            Y = elevator.Y - Height;
                            DisplayY = Y;
                            VelY = 0f;
                            SetOnGround(true);
                            LandedOnElevator(elevator);
                            _wasOnElevator = elevator;
                        }
                    }
                }
            }

            // Creatures with no AI of their own run the plain one.
            if (_wanderAttackRange >= 0f) {
                UpdateCreature(gameTime);
            }

            // Update flinch timer
            if(_blockFlinchTimeRemaining > 0) {
                _blockFlinchTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
                if(_blockFlinchTimeRemaining <= 0) {
                    _blockFlinchTimeRemaining = 0;
                }
            }
        }

        /// <summary>
        /// Recomputes edge, cliff and movement permissions each frame. With PooBrain set it returns
        /// before the reset, leaving the previous values in place.
        /// </summary>
        public void UpdateAwareness(GameTime gameTime) {
            if (PooBrain) {
                return;
            }

            _isOnEdge = false;
            _isOnCliff = false;
            _canMoveLeft = true;
            _canMoveRight = true;

            HandleJumpingOverObstacles(gameTime);
            HandleCliffs(gameTime);

            // Right after taking damage, the creature may not move the way it faces for this
            // frame, so the hit does not carry it further in that direction.
            if(DamagedRecently) {
                DamagedRecently = false;
                // Prevent backing into cliffs when being damaged
                if(Direction == -1) {
                    _canMoveLeft = false;
                } else if(Direction == 1) {
                    _canMoveRight = false;
                }
            }
        }

        /// <summary>
        /// Null, dead or dying entities are invalid, as are living ones with negative health. A
        /// living target at exactly 0 health still passes unless it is Dying. Entities that are not
        /// LivingEntity only need to be non-null and not dead.
        /// </summary>
        protected bool TargetStillValid(DynamicEntity target) {
            if (target == null || target.IsDead)
                return false;

            if (target is LivingEntity) {
                LivingEntity livingEnt = target as LivingEntity;

                // A dying target is no longer valid
                if (livingEnt.Dying || livingEnt.Health < 0)
                    return false;
            }

            return true;
        }

        public void UpdateFlyingAwareness(GameTime gameTime) {
        }

        public void UpdateMelee(GameTime gameTime) {
            // Update the recently damaged by list
            for(int i = _damagedRecentlyEntities.Count - 1; i >= 0; i--) {
                int r_time = _damagedRecentlyTimes[i];
                r_time -= gameTime.ElapsedGameTime.Milliseconds;
                if(r_time <= 0) {
                    _damagedRecentlyEntities.RemoveAt(i);
                    _damagedRecentlyTimes.RemoveAt(i);
                } else {
                    _damagedRecentlyTimes[i] = r_time;
                }
            }

            // Update add rig bone collisions
            foreach (AddRigBoneCollisionPoint boneCollisionPoint in _addRigBoneCollisionPoints) {
                if (boneCollisionPoint.AdditionalRig.CollisionsEnabled) {
                    Vector2 globalPosition = boneCollisionPoint.AdditionalRig.GetGlobalBonePosition(boneCollisionPoint.BoneName, boneCollisionPoint.CollisionPointTextureOffset);

                    if (CheckMeleeCollisionPoint(globalPosition)) {
                        // Disarming the rig after a hit limits it to one hit per arming.
                        boneCollisionPoint.AdditionalRig.CollisionsEnabled = false;
                    }
                }
            }

            // Check for collisions with melee weapons first
            if (!_collisionsEnabled)
                return;

            // Loop through each bone collision point
            foreach (BoneCollisionPoint boneCollisionPoint in _boneCollisionPoints) {
                Vector2 globalPosition = GetGlobalBonePosition(boneCollisionPoint.BoneName, boneCollisionPoint.CollisionPointTextureOffset);

                CheckMeleeCollisionPoint(globalPosition);
            }
        }

        /// <summary>
        /// Default push of zero. It is used only when HasOverrideKnockback is set.
        /// </summary>
        protected virtual Vector2 GetOverrideKnockback() {
            return Vector2.Zero;
        }

        /// <summary>
        /// Subclass filter for which mobs the melee points may hit. Players are not checked by it.
        /// </summary>
        protected virtual bool CanHitMob(LivingEntity livingEntity) { 
            return true;
        }

        /// <summary>
        /// Applies one melee point's hit and returns true if it damaged any player or mob.
        /// Disrupting a decoy does not count. The point must be visible from the creature's centre,
        /// top centre or bottom centre; if none of the three sees it, nothing is hit, so attacks do
        /// not pass through walls.
        /// </summary>
        protected bool CheckMeleeCollisionPoint(Vector2 globalPosition) {
            if (!_map.IsLineOfSight(CurGlobalCenter, globalPosition, null, false) &&
                !_map.IsLineOfSight(new Vector2(CurGlobalCenter.X, Y), globalPosition, null, false) &&
                !_map.IsLineOfSight(new Vector2(CurGlobalCenter.X, Y + Height), globalPosition, null, false)) {
                return false;
            }

            bool didDamagePlayer = false;
            bool didDamageMobs = false;

            // First, find any hologram decoys to disrupt
            if (CurChunk != null) {
                foreach (HologramDecoy decoy in CurChunk.NearbyDecoys) {
                    if (decoy.IsDrawingHologram() && decoy.IsWithinBounds(globalPosition)) {
                        decoy.Disrupt();
                    }
                }
            }

            if (MeleeHitsMobs && _curChunk != null) {
                // Find damage/collision with mobs
                foreach (LivingEntity levEnt in _curChunk.NearbyMobs) {
                    // Skipped: intangible or ignored types, this creature, anything still on its
                    // hit cooldown, grass entities, and mobs refused by CanHitMob.
                    if (levEnt.Intangible || IgnoreCollisionBoneEntities.Contains(levEnt.LivingEntityType) || levEnt == this || _damagedRecentlyEntities.Contains(levEnt)
                        || levEnt.DynamicEntityType == DynamicEntityType.GRASS || !CanHitMob(levEnt))
                        continue;

                    if (!levEnt.IsAtPointSemiOptimized(globalPosition))
                        continue;

                    // Collided
                    HitLivingEntity(levEnt, 1f);
                    float damage = _meleeDamage;
                    // Special clause to make certain creatures more effective at killing Chasebug swarms
                    if(this is Flyer && levEnt is NewAnt) {
                        // Against NewAnt, a Flyer deals triple damage; for example, 10 becomes 30.
                        damage *= 3;
                    }
                    // XeniteRemnant and Xenoid deal XENITE damage; every other creature deals
                    // PHYSICAL.
                    if (this is XeniteRemnant || this is Xenoid) {
                        levEnt.DamagedByTouch(this, damage, globalPosition, 1f, DamageType.XENITE, null);
                    } else {
                        levEnt.DamagedByTouch(this, damage, globalPosition, 1f, DamageType.PHYSICAL, null);
                    }

                    // Mobs get a fixed 250 ms cooldown before this creature can hit them again.
                    _damagedRecentlyEntities.Add(levEnt);
                    _damagedRecentlyTimes.Add(250);

                    // Log collision for bones
                    didDamageMobs = true;
                }
            }


            // Find damage/collision with the player
            foreach (PlayerEntity playerEntity in _map.Players) {
                if (_damagedRecentlyEntities.Contains(playerEntity) || playerEntity.Intangible || !playerEntity.IsAtPointSemiOptimized(globalPosition))
                    continue;

                // Stays at 1 in this method. It still scales the damage, the knockback strength
                // and the flinch time below.
                float playerArmorMod = 1f;
                Shield playerShield = playerEntity.GetUsingShield();
                bool playerIsCounter = false;
                // If they are blocking, check for a counter
                if (playerShield != null && playerEntity._heldItemRig != null && playerEntity._justHitRig) {
                    playerIsCounter = true;
                }


                // Collided
                HitLivingEntity(playerEntity, playerArmorMod);
                if (this is XeniteRemnant || this is Xenoid) {
                    playerEntity.DamagedByTouch(this, _meleeDamage * playerArmorMod, globalPosition, 1f, DamageType.XENITE, null);
                } else {
                    playerEntity.DamagedByTouch(this, _meleeDamage * playerArmorMod, globalPosition, 1f, DamageType.PHYSICAL, null);
                }

                // The cooldown is chosen by creature type: 1000 ms for the listed types, 5000 ms
                // for MEDUSA_SPIKE, and 250 ms otherwise. This sets how often the same player can
                // be hit.
                _damagedRecentlyEntities.Add(playerEntity);
                // Increase Damage By Touch timer by 4x for some creatures ('Hit Hard' design specification)
                if (this is Flyer || this is Puncher || this is Spitter || this is SoldierAnt || this is Hog || this is GeoGuy || this is BuffMechington || this is DartCrawler || this is CrawlerPod) {
                    _damagedRecentlyTimes.Add(1000);
                } else if (LivingEntityType == LivingEntityType.MEDUSA_SPIKE) {
                    _damagedRecentlyTimes.Add(5000);
                }
                else
                {
                    _damagedRecentlyTimes.Add(250);
                }
                

                // Calculate knockback direction
                Vector2 knockDir = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(CurGlobalCenter.X, CurGlobalCenter.Y, playerEntity.CurGlobalCenter.X, playerEntity.CurGlobalCenter.Y));
                knockDir = Vector2.Normalize(knockDir);

                // Strength is the damage capped at 5, times KnockbackMultiplier. For example,
                // damage 10 with multiplier 1 gives 5, and damage 3 gives 3.
                float knockbackStrength = Math.Min((_meleeDamage * playerArmorMod), 5f) * KnockbackMultiplier;

                // Don't apply knockback if the counter succeeded
                if (!playerIsCounter) {
                    // Special clause for some creatures with unique knockback (Salamander thrust)
                    if (HasOverrideKnockback) {
                        playerEntity.Velocity = GetOverrideKnockback();
                    }
                    else {
                        // The vertical part of the push is halved, so the player is knocked mostly
                        // sideways.
                        playerEntity.Velocity = knockDir * knockbackStrength;
                        playerEntity.VelY = playerEntity.Velocity.Y * 0.5f;
                    }
                }

                // If the player countered the attack, flinch this creature
                if (playerIsCounter) {
                    float grenadeHP = 100f;
                    float flinchMagnitude = 4000;

                    // Flinch milliseconds are damage / 100 * 4000, truncated to an int. For
                    // example, damage 10 gives 400 ms.
                    int blockFlinchTime = (int)((_meleeDamage * playerArmorMod) / grenadeHP * flinchMagnitude);

                    // Flinch this creature
                    Flinch(blockFlinchTime);

                    // Perfect block causes shoving
                    if (_canShoveAround) {
                        if (IsOnGround()) {
                            if (this.CurGlobalCenter.X < playerEntity.CurGlobalCenter.X) {
                                VelX = -Math.Max(knockbackStrength, 16f);
                            }
                            else {
                                VelX = Math.Max(knockbackStrength, 16f);
                            }
                        }
                        else {
                            Velocity = knockDir * -1f * Math.Max(knockbackStrength, 8);
                        }
                    }
                } 

                // Log collision for bones
                didDamagePlayer = true;
            }

            if (didDamagePlayer || didDamageMobs) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hook called before each melee damage, with the modifier in use (1 for both mobs and
        /// players in CheckMeleeCollisionPoint).
        /// </summary>
        protected virtual void HitLivingEntity(LivingEntity livingEntity, float damageModifier) {
        }

        /// <summary>
        /// Tile-based sight check: false when the map is null or when any tile that
        /// GridTraversingRay returns for the two points is not walkable.
        /// </summary>
        public bool HasLOSTo(IntPoint source, IntPoint dest, Map map) {
            if (map == null)
                return false;

            // Use grid traversing ray to check for walls
            List<IntPoint> tiles = GeomUtils.GridTraversingRay(source, dest);

            foreach (IntPoint point in tiles) {
                if (!map.IsTileWalkable(point.X, point.Y)) {
                    return false;
                }
            }

            return true;
        }

        protected virtual void HandleCliffs(GameTime gameTime) {
            // The cliff-block cooldown runs down every frame, even when the creature is off the
            // ground or standing still.
            if(_curPreventMovementTime > 0) {
                _curPreventMovementTime -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // Don't consider finding cliffs if we are not on the ground (no platforms) (altered for Hummy)
            if(!IsOnGround()) {
                return;
            }
            // Also no cliffs if standing on an item (altered for Hummy)
            if (_standingOnItem) {
                return;
            }
                                        

            Vector2 footPos;

            // Figure out which side we're considering
            if (VelX > 0) {
                // Probe point 5 px inside the leading side at foot level. A creature with no
                // horizontal speed skips the cliff check.
                footPos = new Vector2(X + Width - 5, Y + Height);
            } else if (VelX < 0) {
                footPos = new Vector2(X + 5, Y + Height);
            } else {
                return;
            }

            // Always return if we are not overlapping and empty tile (i.e. we are not on an edge)
            IntPoint tileSide = Map.GetTileLocAtPoint(footPos.X, footPos.Y);
            // A solid tile under the leading foot means there is ground ahead, so the creature is
            // neither on an edge nor on a cliff.
            if(!_map.IsTileWalkable(tileSide.X, tileSide.Y)) {
                return;
            }
            _isOnEdge = true;

            // If we don't have jump ability, consider ourselves on a cliff
            if(_physTileJumpHeight > 0) {
                // Get the creature width in terms of tiles (round up to be safe)
                int creatureTileWidth = (int)Math.Ceiling(Width / 32f);

                int maxJumpHeight = _physTileJumpHeight + 1; // Add one so we don't barrel forward when a jump will safely get us up the wall
                for(int x = 0; x < creatureTileWidth; x++) {
                    int checkX;
                    if (VelX > 0) {
                        checkX = tileSide.X + x;
                    } else if (VelX < 0) {
                        checkX = tileSide.X - x;
                    } else {
                        return;
                    }
                    for (int y = 0; y < maxJumpHeight; y++) {
                        int checkY = tileSide.Y + y;

                        if(!_map.IsTileWalkable(checkX, checkY)) {
                            // WE HAVE FOUND GROUND
                            return;
                        }
                    }
                }
            }

            _isOnCliff = true;

            // Blocking only happens when the cooldown has run out, and the cooldown then restarts.
            // Since UpdateAwareness restores the permissions each frame, the block holds for that
            // frame.
            if(_curPreventMovementTime <= 0) {
                _curPreventMovementTime = _maxPreventMovementTime;

                // Prevent moving over the cliff
                if(VelX < 0) {
                    _canMoveLeft = false;
                }
                if(VelX > 0) {
                    _canMoveRight = false;
                }
            }
        }

        /// <summary>
        /// Screen shake fades linearly with distance from the local player and is dropped beyond
        /// distanceFalloff. For example, magnitude 10 and falloff 800 at a distance of 200 give 10
        /// * (1 - 0.25) = 7.5, and the duration is scaled by the same 0.75.
        /// </summary>
        public void ShakeScreen(float magnitude, float duration, float distanceFalloff) {
            float distance = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter);

            if(distance > distanceFalloff) return; // Out of range

            float finalMagnitude = magnitude * (1f - distance / distanceFalloff);
            float finalDuration = duration * (1f - distance / distanceFalloff);

            // Screenshake function that handles falloff with distance
            CameraHandler.ShakeScreen(finalMagnitude, finalDuration);
        }

        /// <summary>
        /// While moving and pressed against a side on the ground, the creature tests whether a jump
        /// can reach free space ahead. It jumps if so; otherwise it calls ProgressBlocked. Repeated
        /// jumps from the same spot set _frustrated.
        /// </summary>
        public void HandleJumpingOverObstacles(GameTime gameTime) {
            bool jumpPerformed = false;

            if(isMoving) {

                if (_curJumpRepeatDelay > 0)
                    _curJumpRepeatDelay -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // Only try to jump if we are on the top of something
                if(_isOnGround && _pressedSide != 0 && _curLivingEntityAction != LivingEntityAction.JUMP) {
                    if (_curJumpRepeatDelay <= 0) {
                        // Check how high we can jump
                        float remainingJumpHeight = JumpHeight / _gravityMod;
                        Vector2 curJumpPos = new Vector2(Pos.X, Pos.Y);

                        // Count down the jump (based on ideal physics number, not what we'll actually do in-game (to avoid gravity mod issues))
                        bool canJumpToSafePos = false;
                        // Each step lowers the remaining rise by one gravity unit and lifts the
                        // probe by what is left. For example, starting from 3 units the probe
                        // rises 2 units, then 1 more, and the loop then ends. At each height the
                        // body must fit, and a spot 16 px ahead in the facing direction must be
                        // free.
                        while (remainingJumpHeight > 0) {
                            // Note: this is normal gravity for a reason (smaller values later need more specific hitboxes)
                            remainingJumpHeight -= Physics.NORMAL_GRAVITY;

                            // Offset the jump position
                            curJumpPos = new Vector2(curJumpPos.X, curJumpPos.Y - remainingJumpHeight);

                            // Stop if we can't fit at this height
                            if (!_map.CanEntityFitPrecise(this, curJumpPos, Height, true))
                                break;

                            // Check walls
                            Vector2 jumpPos = curJumpPos;
                            if (Direction == -1) {
                                jumpPos = new Vector2(curJumpPos.X - 16, curJumpPos.Y);
                            } else if (Direction == 1) {
                                jumpPos = new Vector2(curJumpPos.X + 16, curJumpPos.Y);
                            }

                            // If there is a safe position for us to jump to, do it!
                            if (_map.CanEntityFitPrecise(this, jumpPos, Height, true)) {
                                canJumpToSafePos = true;
                                break;
                            }
                        }

                        // No reachable free spot means the wall is too high, so movement that way
                        // is blocked instead of jumping.
                        if (!canJumpToSafePos) {
                            ProgressBlocked();
                            return;
                        }

                        PerformAction(LivingEntityAction.JUMP, -1, -1);
                        _curJumpRepeatDelay = _jumpRepeatDelay;
                        jumpPerformed = true;

                        // Frustration tracking: the first jump from a spot resets the count to 0,
                        // the next jump there makes it 1, and the one after makes it 2, which sets
                        // _frustrated. Jumping from any other spot clears it.
                        int intX = (int)X;
                        int intY = (int)Y;
                        if(_lastJumpX == intX && _lastJumpY == intY) {
                            _sameJumpCount++;

                            if(_sameJumpCount >= 2) {
                                _frustrated = true;
                            }
                        } else {
                            _sameJumpCount = 0;
                            _frustrated = false;
                        }
                        _lastJumpX = intX;
                        _lastJumpY = intY;
                    }
                } else {
                    // Droppers don't have this problem.
                    if (!(this is Dripper) && _pressedSide == 0) {
                        _sameJumpCount = 0;
                        _frustrated = false;
                    }
                }
            }
            // During the repeat delay, a creature still pressed against a wall on the ground is
            // also blocked, so it does not keep walking into the wall between attempts. The delay
            // counts down only while moving, so it stays pending when the creature stops.
            if (!jumpPerformed && _isOnGround && _pressedSide != 0 && _curJumpRepeatDelay > 0 && _curLivingEntityAction != LivingEntityAction.JUMP) {
                ProgressBlocked();
            }
        }

        /// <summary>
        /// Default reaction to a blocked path: forbid movement in the facing direction until
        /// UpdateAwareness resets the permissions on the next frame.
        /// </summary>
        protected virtual void ProgressBlocked() {
            if (Direction == 1) {
                _canMoveRight = false;
            } else if (Direction == -1) {
                _canMoveLeft = false;
            }
        }

        private bool HandleJumpingOverHoles(int checkDepth) {

            if (_isOnGround && isMoving) {
                Vector2 footPos = new Vector2(X + Width / 2, Y + Height + 16);
                int tileX = (int)Math.Floor(footPos.X / 32f);
                int tileY = (int)Math.Floor(footPos.Y / 32f);

                // Only check the hole if we are standing on valid ground
                if (_map.IsTileWalkable(tileX, tileY)) {

                    // Get the creature width in terms of tiles (round up to be safe)
                    int creatureTileWidth = (int)Math.Ceiling(Width / 32f);

                    // Check for the valid checkDepth validation (hole)
                    // The check depth determines how big of a hole we are willing to jump across
                    // Negative numbers == walls (vs. holes)
                    int maxCheckDepth = checkDepth;
                    bool jumpHole = true;
                    for (int x = 0; x < creatureTileWidth; x++) {
                        // X a positive for the left direction, negative for right
                        int checkX;
                        if (IsFlipped) {
                            checkX = tileX + x;
                        } else {
                            checkX = tileX - x;
                        }
                        for (int y = 0; y < maxCheckDepth; y++) {
                            // Negative numbers == down
                            int checkY = tileY + y;

                            // Break as soon as we have found an obstacle
                            if (!_map.IsTileWalkable(checkX, checkY)) {
                                jumpHole = false;
                                break;
                            }
                        }

                        if (!jumpHole)
                            break;
                    }

                    // Validate we can meet all jumping conditions for jumping the wall
                    if (jumpHole) {
                        // WE WILL JUMP A HOLE!
                        PerformAction(LivingEntityAction.JUMP, -1, -1);
                        return true;
                    }
                }
            }

            return false;
        }

        protected void PlayPersistentAnimation(string animationName, float animationTransitionTime) { // This is necessary to overwrite the now-unused animationSpeedMultiplier parameter. You can pass it in, and it will not change the animation speed.
            PlayPersistentAnimation(animationName, animationTransitionTime, fx);
        }

        /// <summary>
        /// The name, speed and transition are recorded even when there is no animation player yet,
        /// so ContinuePersistentAnimation can use them later. The speed multiplier is applied
        /// straight away. A transition starts only if the animation is neither playing nor already
        /// being transitioned to, so repeat calls do not restart it.
        /// </summary>
        protected virtual void PlayPersistentAnimation(string animationName, float animationTransitionTime = 125f, float animationSpeedMultiplier = 1f) {
            _persistentAnimation = animationName;
            _persistentAnimationSpeedMultiplier = animationSpeedMultiplier;
            _persistentAnimationTransitionTime = animationTransitionTime;

            if (_animationPlayer != null) {
                _animationPlayer.PlaySpeedMultiplier = animationSpeedMultiplier;

                if (_animationPlayer.CurrentAnimation != animationName && _animationPlayer.TransitionAnimation != animationName) {
                    _animationPlayer.TransitionToAnimation(animationName, animationTransitionTime);
                }
            }
        }

        protected void ContinuePersistentAnimation() {
            ContinuePersistentAnimation(_persistentAnimationTransitionTime);
        }

        /// <summary>
        /// Does nothing when no persistent animation was ever set. It compares only with the
        /// current animation, not with one being transitioned to.
        /// </summary>
        protected virtual void ContinuePersistentAnimation(float transitionSpeed) {
            if (_persistentAnimation == null)
                return;

            _animationPlayer.PlaySpeedMultiplier = _persistentAnimationSpeedMultiplier;

            if (_animationPlayer.CurrentAnimation != _persistentAnimation) {
                _animationPlayer.TransitionToAnimation(_persistentAnimation, transitionSpeed);
            }
        }

        /// <summary>
        /// Starts the animation with the given speed. Going back to the persistent loop depends on
        /// the animation raising the 'animationComplete' keyframe trigger.
        /// </summary>
        protected virtual void PlayAnimationOnce(string animationName, float transitionTime, float animationSpeedMultiplier = 1f, string returnAnimationName = null, bool doReturnTransition = true) {
            _animationPlayer.PlaySpeedMultiplier = animationSpeedMultiplier;
            _animationPlayer.TransitionToAnimation(animationName, transitionTime);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction) {
            // Every action first disarms the melee points; only the attack case turns them back
            // on, so a hit cannot carry over into another action.
            CollisionsEnabled = false;

            switch (livingEntityAction) {
                case LivingEntityAction.WALK_LEFT: {
                    // Facing left means Direction -1 with IsFlipped false. Facing right is
                    // Direction 1 with IsFlipped true, and every case below keeps to this pairing.
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = true;
                    _speed = fp;
                    // The guard keeps a walk already playing or on its way in from being restarted
                    // each time the action is repeated.
                    if (_animationPlayer.CurrentAnimation != "walk" && _animationPlayer.TransitionAnimation != "walk") {
                        _animationPlayer.TransitionToAnimation("walk", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.WALK_RIGHT: {
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = true;
                    _speed = fp;
                    if (_animationPlayer.CurrentAnimation != "walk" && _animationPlayer.TransitionAnimation != "walk") {
                        _animationPlayer.TransitionToAnimation("walk", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.RUN_LEFT: {
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = true;
                    _speed = fo;
                    if (_animationPlayer.CurrentAnimation != "run" && _animationPlayer.TransitionAnimation != "run") {
                        _animationPlayer.TransitionToAnimation("run", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.RUN_RIGHT: {
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = true;
                    _speed = fo;
                    if (_animationPlayer.CurrentAnimation != "run" && _animationPlayer.TransitionAnimation != "run") {
                        _animationPlayer.TransitionToAnimation("run", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.IDLE: {
                    isMoving = false;
                    if (_animationPlayer.CurrentAnimation != "idle" && _animationPlayer.TransitionAnimation != "idle") {
                        _animationPlayer.TransitionToAnimation("idle", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.IDLE_LEFT: {
                    isMoving = false;
                    Direction = -1;
                    IsFlipped = false;
                    if (_animationPlayer.CurrentAnimation != "idle" && _animationPlayer.TransitionAnimation != "idle") {
                        _animationPlayer.TransitionToAnimation("idle", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.IDLE_RIGHT: {
                    isMoving = false;
                    Direction = 1;
                    IsFlipped = true;
                    if (_animationPlayer.CurrentAnimation != "idle" && _animationPlayer.TransitionAnimation != "idle") {
                        _animationPlayer.TransitionToAnimation("idle", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.DIE: {
                    // Marks the creature dying, starts the corpse timer and zeroes health. The die
                    // animation is started without the guard used by the other cases, and then the
                    // death-effects hook runs.
                    Dying = true;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    Health = 0;
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("die", _defaultTransitionTime);

                    PlayDeathEffects();
                    break;
                }
                case LivingEntityAction.JUMP: {
                        Jump();
                        break;
                    }
                case LivingEntityAction.ATTACK_LEFT:
                case LivingEntityAction.ATTACK_RIGHT: {
                    Direction = livingEntityAction == LivingEntityAction.ATTACK_RIGHT ? 1 : -1;
                    IsFlipped = Direction == 1;
                    isMoving = false;
                    // Without an 'attack' animation, the creature only turns to face the side and
                    // its melee points stay off.
                    if (_animationPlayer.Animations.ContainsKey("attack")) {
                        CollisionsEnabled = true;
                        _animationPlayer.TransitionToAnimation("attack", _defaultTransitionTime);
                    }
                    break;
                }
                case LivingEntityAction.STUN: {
                    isMoving = false;
                    if (!Dying && _animationPlayer.Animations.ContainsKey("idle")) {
                        // Stunning makes idle the persistent animation, so later returns from
                        // one-off animations go to idle.
                        _persistentAnimation = "idle";
                        if (_animationPlayer.CurrentAnimation != "idle" && _animationPlayer.TransitionAnimation != "idle") {
                            _animationPlayer.TransitionToAnimation("idle", _defaultTransitionTime);
                        }
                    }
                    break;
                }
                default: {
                    base.PerformActionHelper(livingEntityAction);
                    break;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, called once from the DIE action.
        /// </summary>
        protected virtual void PlayDeathEffects() {
        }

        /// <summary>Adds a melee hit point at the origin of the named bone.</summary>
        protected void AddBoneCollisionPoint(string boneName) {
            BoneCollisionPoint point = new BoneCollisionPoint();
            point.BoneName = boneName;
            point.CollisionPointTextureOffset = Vector2.Zero;
            _boneCollisionPoints.Add(point);
        }

        /// <summary>True for a valid target within range that can be seen from fromPoint.</summary>
        protected bool CanShootAt(DynamicEntity target, Vector2 fromPoint, float range) {
            // Validity is checked first, so a null target is never dereferenced for its centre.
            return TargetStillValid(target) && GeomUtils.isWithin(fromPoint, target.CurGlobalCenter, range)
                && _map.IsLineOfSight(fromPoint, target.CurGlobalCenter, null, false);
        }

        /// <summary>
        /// The per-frame work of a creature run by UpdateWanderAndAttack (those that set
        /// _wanderAttackRange): its senses, its melee
        /// hit boxes, and on the host its AI.
        /// </summary>
        protected void UpdateCreature(GameTime gameTime) {
            if (Dying) {
                return;
            }
            // Sensing runs before the AI, so the AI sees this frame's edge, cliff and movement
            // permissions.
            UpdateAwareness(gameTime);
            UpdateMelee(gameTime);
            // The AI runs only on the network host and only when PooBrain is not set.
            if (NetworkUtils.IsHost && !PooBrain) {
                UpdateWithAI(gameTime);
                UpdateWanderAndAttack(gameTime, _wanderAttackRange);
            }
        }

        /// <summary>
        /// The plain creature AI, for creatures with none of their own: wander while there is no
        /// target; look for one (players when hostile, creatures when a player owns it, which
        /// otherwise follows its owner); walk up to the target and attack within attackRange.
        /// </summary>
        protected void UpdateWanderAndAttack(GameTime gameTime, float attackRange) {
            // Creatures with PooBrain set, disrupted creatures and dying ones take no AI action
            // this frame.
            if (PooBrain || DisruptTime > 0 || Dying) {
                return;
            }

            PlayerEntity owner = Owner as PlayerEntity;
            // An owned creature keeps by its owner: left 300 px behind, it calms (drops its fight
            // and follows), and it takes up fights only within the 150 px it follows at.
            if (owner != null && !GeomUtils.isWithin(owner.CurGlobalCenter, CurGlobalCenter, 300f)) {
                Calm(_checkForTargetTime);
            }
            // The target is re-evaluated only once per _checkForTargetTime milliseconds; between
            // checks the current target is kept.
            _curCheckForTargetTime += gameTime.ElapsedGameTime.Milliseconds;
            if (_curCheckForTargetTime >= _checkForTargetTime) {
                _curCheckForTargetTime = 0;
                // The owner is never kept as a target, and invalid targets are dropped.
                if (!TargetStillValid(Target) || Target == owner) {
                    Target = null;
                }
                if (Target == null && !IsCalm && (HostileToPlayer || owner != null)) {
                    // An owned creature searches within 150 px for mobs only. An unowned hostile
                    // creature searches within ViewRange for players only. A calm creature does
                    // not search.
                    Target = FindTarget(owner != null ? 150f : ViewRange, owner == null, owner != null);
                }
                AIState = Target != null ? AIState.ANGRY : AIState.IDLE;
            }

            if (fn < fm || !_isOnGround) {
                return;
            }

            // The creature moves toward its target if it has one. Otherwise it follows its owner
            // when more than 150 px away, and if neither applies it wanders.
            DynamicEntity goal = Target ?? (owner != null && !GeomUtils.isWithin(owner.CurGlobalCenter, CurGlobalCenter, 150f) ? owner : null);
            if (goal != null) {
                float dx = goal.CurGlobalCenter.X - CurGlobalCenter.X;
                // The creature attacks when the horizontal gap is within attackRange plus half its
                // width; vertical distance is ignored. For example, Width 40 and range 30 give an
                // attack reach of 50 px.
                if (goal == Target && Math.Abs(dx) <= attackRange + Width / 2) {
                    PerformAction(dx > 0 ? LivingEntityAction.ATTACK_RIGHT : LivingEntityAction.ATTACK_LEFT, 1000, 1000);
                } else if (dx > 0 && _canMoveRight) {
                    PerformAction(LivingEntityAction.WALK_RIGHT, 500, 1000);
                } else if (dx < 0 && _canMoveLeft) {
                    PerformAction(LivingEntityAction.WALK_LEFT, 500, 1000);
                } else {
                    PerformAction(LivingEntityAction.IDLE, 500, 1000);
                }
                return;
            }

            // Wander roll: below 0.4 it idles, from 0.4 to 0.7 it walks left, and the rest walks
            // right. A blocked left side sends the middle band to the right check, and if both
            // sides are blocked no action is taken. On an edge that is not a cliff it always
            // idles.
            double roll = MathUtils.random.NextDouble();
            if (roll < 0.4 || (IsOnEdge && !IsOnCliff)) {
                PerformAction(LivingEntityAction.IDLE, 1000, 3000);
            } else if (roll < 0.7 && _canMoveLeft) {
                PerformAction(LivingEntityAction.WALK_LEFT, 1000, 3000);
            } else if (_canMoveRight) {
                PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 3000);
            }
        }

        public void AddRandomAction(LivingEntityAction action, float weighting, int minDurationMS, int maxDurationMS, string category) {
            AddRandomAction(new RandomAction(action, weighting, minDurationMS, maxDurationMS), category);
        }

        public void AddRandomAction(RandomAction randomAction, string category) {
            List<RandomAction> catList = null;
            // The category list is created on first use. The same action may be added more than
            // once, which adds its weight again.
            if (!_randomActionsByCategory.TryGetValue(category, out catList)) {
                catList = new List<RandomAction>();
                _randomActionsByCategory.Add(category, catList);
            }

            catList.Add(randomAction);
        }

        /// <summary>
        /// Returns an action with probability proportional to its weight, or null for an unknown
        /// category. For example, weights 1 and 3 give a roll in [0, 4): below 1 picks the first
        /// (25%), otherwise the second. If the weights sum to 0, no comparison succeeds and null is
        /// returned.
        /// </summary>
        public RandomAction GetRandomAction(string category) {
            List<RandomAction> catList = null;
            if (_randomActionsByCategory.TryGetValue(category, out catList)) {
                // Choose a random action using weighting
                float weighting = 0f;
                foreach (RandomAction possibleAction in catList) {
                    weighting += possibleAction.RandomWeighting;
                }

                // Select in the range of summed weighting (upper bound exclusive to ensure 100% of the range is selected from)
                double curRoll = MathUtils.random.NextDouble() * weighting;

                // Use that rolled float to find the corresponding weighted value
                float curWeighting = 0f;
                foreach (RandomAction possibleAction in catList) {
                    curWeighting += possibleAction.RandomWeighting;

                    // The comparison is strict, so an action with zero weight is never picked.
                    if (curRoll < curWeighting) {
                        return possibleAction;
                    }
                }
            }

            return null;
        }
    }
}
