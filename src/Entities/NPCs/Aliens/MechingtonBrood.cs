/*
 * A hostile rigged mob that starts folded in its "default" egg animation and unfolds with a deploy
 * action once it has a target. After that it pecks a target within 90 px, lays an explosive egg
 * item, or walks toward the target. Update runs the base update and melee every frame, but runs
 * the AI state machine (IDLE, ANGRY, FLEEING) only on the network host. PerformActionHelper turns
 * each chosen action into facing, movement, collision and animation settings. Decisions are paced
 * by actionRemainingDelay against basicActionDelay, and egg laying also by a millisecond cooldown
 * ticked in Update; the egg item itself is spawned from an animation keyframe trigger.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Media;
using System.Xml.Linq;
using System.Xml;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Audio;
using System.IO;
using SignsOfLife.Network;
using Demina;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    class MechingtonBrood : RiggedMob
    {
        private Texture2D _texture;
        private static string _textureDictionaryPath = "Animations/Xenoid/xenoidDict";
        /// <summary>
        /// Written only by the AI: UpdateAI_Idle recomputes it from _timeAtLastSeenTarget, and
        /// UpdateAI_Angry zeroes it whenever the target is in line of sight.
        /// </summary>
        protected double _timeSinceLastSeenTarget;
        protected DateTime _timeAtLastSeenTarget;
        /// <summary>
        /// Set to "UNDEFINED" at the start of every PerformActionHelper call.
        /// </summary>
        private string lastActionString = "";

        /// <summary>
        /// Distance in pixels between this mob's centre and the target's centre within which
        /// UpdateAI_Angry starts a peck at once, without waiting for the action delay.
        /// </summary>
        private int MELEE_ENGAGE_RANGE = 90;
        /// <summary>
        /// True while a peck or jump action is running; UpdateAI_Angry clears it once the action
        /// delay has run out, so a new melee can start.
        /// </summary>
        public bool Attacking;

        private int MIN_JUMP_ATTACK_RANGE = 200;
        private int MAX_JUMP_ATTACK_RANGE = 300;

        /// <summary>
        /// Starts at 5000 ms, so a freshly created brood cannot lay an egg in its first five
        /// seconds; Update counts it down, and every egg laid resets it to _maxEggCooldownMS.
        /// </summary>
        private double _eggCooldownRemainingMS = 5000;
        private double _maxEggCooldownMS = 10000;

        /// <summary>
        /// Used only in the constructor; Update overwrites walkSpeed with 0.2 every frame, so walk
        /// actions use 0.2.
        /// </summary>
        private static float DEFAULT_WALK_SPEED = 0.4f;

        public MechingtonBrood() :
            base("Mechington Brood", 44, 91, 0f)
        {
            _livingEntityType = LivingEntityType.MECHINGTON_BROOD;
            // Animations must be registered before StartAnimation and PlayPersistentAnimation
            // below can refer to "default".
            LoadAnimations();
            this._animationOffsetX = 22;
            this._animationOffsetY = 53;
            this.walkSpeed = DEFAULT_WALK_SPEED;
            // "default" is the folded egg pose; UpdateAI_Angry watches for this animation to
            // decide when to deploy.
            StartAnimation("default");
            PlayPersistentAnimation("default", 0.25f);
            BoundingRadiusRough = 200;

            _important = true;

            HostileToPlayer = true;
            ViewRange = 800f;
            DamageReductionFlat = 15f;
            this.DynamicEntityType = DynamicEntityType.ROBOT_CHICKEN;
            HasFallDamage = false;

            Demina.TextureDictionary texDict = ContentHandler.getTextureDictionary(_textureDictionaryPath);
            _texture = texDict.Texture;

            // Seeds the last-seen time so the idle timer measures from creation until the target
            // is first seen.
            _timeAtLastSeenTarget = DateTime.Now;

            // Two collision points, both on the "mb_head" bone at different texture offsets, so
            // hits on the head region are tested against that bone.
            BoneCollisionPoint c;

            c = new BoneCollisionPoint();
            c.BoneName = "mb_head";
            c.CollisionPointTextureOffset = new Vector2(-20f, 3f);
            this.BoneCollisionPoints.Add(c);

            c = new BoneCollisionPoint();
            c.BoneName = "mb_head";
            c.CollisionPointTextureOffset = new Vector2(-13f, -3f);
            this.BoneCollisionPoints.Add(c);
        }

        /// <summary>
        /// Reacts only to real damage: zero or negative damage returns at once. A positive hit on
        /// the "mb_throat" bone starts the variant death, which sets Dying and Health to 0 itself;
        /// hits on any other bone, or with no bone, add nothing here.
        /// </summary>
        protected override void DamagedBone(DynamicEntity entityDamager, float damageDealt, Vector2 collisionPoint, Bone bone, string boneName, DamageType damageType)
        {
            if (damageDealt <= 0)
            {
                return;
            }

            if (bone != null)
            {
                if (bone.Name == "mb_throat")
                {
                    PerformAction(LivingEntityAction.DIE_VARIANT, 1000, 1000);
                }
            }
        }

        /// <summary>
        /// Touch damage from XENOID entities is dropped; all other touch damage goes through the
        /// base handling unchanged.
        /// </summary>
        public override void DamagedByTouch(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier, DamageType damageType, Bone bone, string boneName)
        {
            if (entityDamager.DynamicEntityType == DynamicEntityType.XENOID)
            {
                return;
            }

            base.DamagedByTouch(entityDamager, damage, collisionPoint, criticalMultiplier, damageType, bone, boneName);
        }

        /// <summary>
        /// Maps the action animation names used in PerformActionHelper and KeyframeTriggerEvent to
        /// their content paths.
        /// </summary>
        protected virtual void LoadAnimations()
        {
            AddAnimation("default", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_egg"));
            AddAnimation("deploy", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_eggDeploy"));
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_walk"));
            AddAnimation("peck", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_peck"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_death"));
            AddAnimation("dieVariant", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_death_var2"));
            AddAnimation("layEgg", ContentHandler.GetAnimation("Animations/Mobs/MechingtonBrood/mb_layEgg"));
        }

        /// <summary>
        /// Runs the base death first, then plays the normal "die" action unless the throat hit
        /// already chose DIE_VARIANT, so the variant death animation is not replaced.
        /// </summary>
        protected override void StartDeath()
        {
            base.StartDeath();
            if (_curLivingEntityAction != LivingEntityAction.DIE_VARIANT)
            {
                PerformAction(LivingEntityAction.DIE, 0, 0);
            }
        }

        /// <summary>
        /// Samples a point 5 px below the bottom centre of the bounding box; for example X = 100,
        /// Width = 44, Y = 200, Height = 91 gives (122, 296), which Map converts to a tile location
        /// before the tile is read.
        /// </summary>
        private Tile GetTileStandingOn()
        {
            Vector2 dPoint = new Vector2(X + Width / 2, Y + Height + 5);
            IntPoint tileLoc = Map.GetTileLocAtPoint(dPoint.X, dPoint.Y);
            return _map.GetTileUnsafe(tileLoc.X, tileLoc.Y);
        }

        /// <summary>
        /// The base trigger handling is skipped during "die". Separately, an "fxTrigger" keyframe
        /// inside the "layEgg" animation spawns the egg, so the egg appears at the animation's
        /// keyframe rather than when the action starts.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (_animationPlayer.CurrentAnimation != "die")
            {
                base.KeyframeTriggerEvent(sender, e);
            }

            if (e.TriggerString == "fxTrigger")
            {
                if (_animationPlayer.CurrentAnimation == "layEgg")
                {
                    // Only the host adds the egg item to the map, so each lay creates one egg
                    // rather than one per connected client.
                    if (NetworkUtils.IsHost)
                    {
                        InventoryItem mme = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.MECHINGTON_BROOD_EXPLOSIVE_EGG);
                        // Centres the egg horizontally on the mob and lines its bottom up with the
                        // mob's feet; with Y = 200, Height = 91 and an egg 20 px tall, the egg's Y
                        // is 271.
                        mme.X = this.CurGlobalCenter.X - mme.Width / 2;
                        mme.Y = this.Y + this.Height - mme.Height;
                        this._map.ServerOnlyAddItem(mme);
                        AudioHandler.PlayPositionalSoundFX("brood_egg_lay", CurGlobalCenter, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Refuses hits on any ROBOT_CHICKEN entity, the DynamicEntityType this class and
        /// MechingtonEgg both give themselves.
        /// </summary>
        protected override bool CanHitMob(LivingEntity livingEntity)
        {
            if (livingEntity.DynamicEntityType == DynamicEntityType.ROBOT_CHICKEN)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order per frame: base update, then an early exit while dying, then melee, host-only AI,
        /// animation upkeep and finally the egg cooldown tick.
        /// </summary>
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (Dying)
            {
                return;
            }

            // Reset every frame, so the walk speed set in the constructor never reaches a walk
            // action.
            walkSpeed = 0.2f;

            // Runs on every peer, unlike the AI below.
            UpdateMelee(gameTime);

            if (NetworkUtils.IsHost)
            {
                UpdateWithAI(gameTime);
            }

            UpdateAll(gameTime, map);
            // The cooldown may go below zero; UpdateAI_Angry only checks for <= 0, so the
            // overshoot is harmless.
            if (_eggCooldownRemainingMS > 0)
            {
                _eggCooldownRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
            }
        }

        protected override void UpdateWithAI(GameTime gameTime)
        {
            // The base AI update runs first; the wall check below then reads the movement flags it
            // leaves behind.
            base.UpdateWithAI(gameTime);

            //as a failsafe, forcibly stop walking into walls
            if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT && !_canMoveLeft)
            {
                // Setting the delay to its full value makes the current walk count as finished, so
                // the next angry tick can choose a new action instead of pushing into the wall.
                actionRemainingDelay = basicActionDelay;
            }
            if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT && !_canMoveRight)
            {
                actionRemainingDelay = basicActionDelay;
            }

            // While DisruptTime is positive (for example the 200 set by LAND), no state handler
            // runs and the mob keeps its current action.
            if (this.DisruptTime <= 0)
            {
                switch (this.AIState)
                {
                    case AIState.IDLE:
                        UpdateAI_Idle(gameTime, _map);              
                        break;
                    case AIState.ANGRY:
                        UpdateAI_Angry(gameTime, _map);
                        break;
                    case AIState.FLEEING:
                        UpdateAI_Fleeing(gameTime, _map);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Starts BURROW_ESCAPE once and does not restart it while that action is current.
        /// </summary>
        private void UpdateAI_Fleeing(GameTime gameTime, Map map)
        {
            if (_curLivingEntityAction != LivingEntityAction.BURROW_ESCAPE)
            {
                PerformAction(LivingEntityAction.BURROW_ESCAPE, 10000, 10000);
            }
        }

        /// <summary>
        /// Updates the time since the target was last seen and sets the decision interval to 2000.
        /// As soon as a target exists (for example one set by DamagedByEntity), it switches to
        /// ANGRY with a full delay so the first angry tick can act at once.
        /// </summary>
        private void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            TimeSpan deltaST = (DateTime.Now - _timeAtLastSeenTarget);
            _timeSinceLastSeenTarget = deltaST.TotalMilliseconds;

            this.basicActionDelay = 2000;

            if (this.Target != null)
            {
                this.AIState = AIState.ANGRY;
                
                actionRemainingDelay = basicActionDelay;
                return;
            }
        }

        /// <summary>
        /// Handles one host tick while a target exists. An invalid or missing target drops back to
        /// IDLE; otherwise the mob records line of sight and deploys from the egg pose first. After
        /// that, a target within MELEE_ENGAGE_RANGE is pecked at once, and otherwise, once the
        /// decision delay has elapsed, the mob either lays an egg or walks toward the target.
        /// </summary>
        protected virtual void UpdateAI_Angry(GameTime gameTime, Map map)
        {

            if (Target == null || !Target.IsValidTarget())
            {
                this.AIState = AIState.IDLE;
                return;
            }

            if (Target != null)
            {
                PissedOffBy(Target);
            }

            if (_map.IsLineOfSight(CurGlobalCenter, Target.CurGlobalCenter))
            {
                _timeAtLastSeenTarget = System.DateTime.Now;
                _timeSinceLastSeenTarget = 0;
            }

            // While the mob still shows the folded "default" pose and no blend is under way,
            // deploying takes priority over every other action this tick.
            if (_animationPlayer.CurrentAnimation == "default" && !_animationPlayer.Transitioning)
            {
                PerformAction(LivingEntityAction.DEPLOY, 2000, 2000);
                return;
            }

            if (Target == null)
            {
                if (actionRemainingDelay >= basicActionDelay)
                {
                    CollisionsEnabled = false;
                    this.AIState = AIState.IDLE;
                    return;
                }
              
                return;
            }

            // A full action delay means the previous peck or jump is over, so a new melee may
            // start.
            if (this.actionRemainingDelay >= this.basicActionDelay)
            {
                this.Attacking = false;
            }

            // Melee ignores the decision delay and runs whenever the mob is not already attacking,
            // not deploying, and the two centres are within 90 px.
            if (!Attacking && _curLivingEntityAction != LivingEntityAction.DEPLOY && GeomUtils.isWithin(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y,
                MELEE_ENGAGE_RANGE))
            {
                this.actionRemainingDelay = 0;
                DoMeleeAttack();
            }
            else if (this.actionRemainingDelay >= this.basicActionDelay)
            {
                // Egg laying needs an expired cooldown and then passes a 20 percent roll per
                // eligible decision; a failed roll walks toward the target instead.
                if (_eggCooldownRemainingMS <= 0 && MathUtils.random.NextDouble() < 0.2f)
                {
                    //check nearby for eggs already laid
                    bool approved = true;
                    // Without a current chunk the nearby-egg check is skipped and laying stays
                    // approved.
                    if (CurChunk != null)
                    {
                        // Any explosive egg item within 250 px of the mob's centre blocks laying,
                        // so eggs are not stacked in one spot.
                        float minDist = 250;
                        foreach (InventoryItem item in CurChunk.NearbyItems)
                        {
                            if (item.NewInventoryItemType == InventoryItemType.MECHINGTON_BROOD_EXPLOSIVE_EGG)
                            {
                                if (GeomUtils.isWithin(CurGlobalCenter, item.CurGlobalCenter, minDist))
                                {
                                    approved = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (approved)
                    {
                        // The cooldown restarts when the lay action is chosen, not when the egg
                        // item appears at the animation trigger.
                        _eggCooldownRemainingMS = _maxEggCooldownMS;
                        // The egg is laid facing the target: left when the target's centre is left
                        // of the mob's, right otherwise, including when the two are level.
                        if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
                        {
                            this.PerformAction(LivingEntityAction.LAY_EGG_LEFT, 1500, 1500);
                        }
                        else
                        {
                            this.PerformAction(LivingEntityAction.LAY_EGG_RIGHT, 1500, 1500);
                        }
                    }
                    else
                    {

                        DoApproachTarget();
                    }
                }
                else
                {
                    DoApproachTarget();
                }
            }
        }

        /// <summary>
        /// Normally walks toward the target's side, with equal X counted as right. If the last
        /// elevator was a BMPERCH item and any of three points 16 px below the feet (left edge,
        /// middle, right edge) lies on it, the mob walks left regardless of where the target is.
        /// </summary>
        private void DoApproachTarget()
        {
            if (_wasOnElevator != null && _wasOnElevator.NewInventoryItemType == InventoryItemType.BMPERCH)
            {
                if (_wasOnElevator.IsAtPointInWorld(_map, Pos + new Vector2(Width / 2, Height + 16)) ||
                    _wasOnElevator.IsAtPointInWorld(_map, Pos + new Vector2(0, Height + 16)) ||
                    _wasOnElevator.IsAtPointInWorld(_map, Pos + new Vector2(Width, Height + 16)))
                {
                    this.PerformAction(LivingEntityAction.WALK_LEFT, 250, 500);
                    return;
                }
            }
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                this.PerformAction(LivingEntityAction.WALK_LEFT, 250, 500);
            }
            else
            {
                this.PerformAction(LivingEntityAction.WALK_RIGHT, 250, 500);
            }
        }

        /// <summary>
        /// Chooses the peck direction from the target's side; equal X counts as right.
        /// </summary>
        protected virtual void DoMeleeAttack()
        {
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                this.PerformAction(LivingEntityAction.LIGHT_MELEE_LEFT, 900, 900);
            }
            else
            {
                this.PerformAction(LivingEntityAction.LIGHT_MELEE_RIGHT, 900, 900);
            }
        }

        /// <summary>
        /// Jumps toward the target's side; the velocities come from the JUMP_LEFT and JUMP_RIGHT
        /// cases of PerformActionHelper.
        /// </summary>
        private void DoJumpAttack()
        {
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                this.PerformAction(LivingEntityAction.JUMP_LEFT, 1000, 1000);
            }
            else
            {
                this.PerformAction(LivingEntityAction.JUMP_RIGHT, 1000, 1000);
            }
        }

        /// <summary>
        /// While alive and not blending, keeps a "flinch" animation going through
        /// ContinuePersistentAnimation.
        /// </summary>
        private void UpdateAll(GameTime gameTime, Map map)
        {
            if (!Dying && !_animationPlayer.Transitioning)
            {
                if (_animationPlayer.CurrentAnimation == "flinch")
                {
                    ContinuePersistentAnimation();
                }
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
        }

        /// <summary>
        /// Every action first resets the delay counter, clears Attacking and disables collisions;
        /// only the egg, peck and jump cases turn collisions back on. Facing left uses Direction -1
        /// with IsFlipped false and facing right uses Direction 1 with IsFlipped true, so the
        /// unflipped art faces left.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            this.actionRemainingDelay = 0;
            this.Attacking = false;
            lastActionString = "UNDEFINED";
            CollisionsEnabled = false;
            switch (livingEntityAction)
            {
                case LivingEntityAction.LAY_EGG_LEFT:
                    CollisionsEnabled = true;
                    this.Attacking = false;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    // Laying stands still and plays "layEgg" once; its "fxTrigger" keyframe is
                    // what spawns the egg in KeyframeTriggerEvent.
                    PlayAnimationOnce("layEgg", 0.25f, 1f, null, true);
                    break;
                case LivingEntityAction.LAY_EGG_RIGHT:
                    CollisionsEnabled = true;
                    this.Attacking = false;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    PlayAnimationOnce("layEgg", 0.25f, 1f, null, true);
                    break;
                case LivingEntityAction.LIGHT_MELEE_LEFT:
                    CollisionsEnabled = true;
                    this.Attacking = true;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    PlayAnimationOnce("peck", 0.25f, 1f, null, true);
                    // The peck sound plays when the action starts, not at a keyframe.
                    AudioHandler.PlayPositionalSoundFX("brood_peck", CurGlobalCenter);
                    break;
                case LivingEntityAction.LIGHT_MELEE_RIGHT:
                    CollisionsEnabled = true;
                    this.Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    PlayAnimationOnce("peck", 0.25f, 1f, null, true);
                    AudioHandler.PlayPositionalSoundFX("brood_peck", CurGlobalCenter);
                    break;
                case LivingEntityAction.JUMP_LEFT:
                    CollisionsEnabled = true;
                    this.Attacking = true;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = true;

                    // Jump launches with an upward speed of 6 and a horizontal speed of 8 toward
                    // the facing side.
                    this.VelY = -6f;
                    this.VelX = -8f;

                    PlayAnimationOnce("jumpAttack", 0.25f, 1f, null, true);
                    break;
                case LivingEntityAction.JUMP_RIGHT:
                    CollisionsEnabled = true;
                    this.Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = true;

                    this.VelY = -6f;
                    this.VelX = 8f;
                    PlayAnimationOnce("jumpAttack", 0.25f, 1f, null, true);
                    break;
                // Plays "land" only if such an animation is registered, then sets a 200 disruption
                // that pauses the AI switch. A full action delay lets the mob choose freely once
                // the disruption ends.
                case LivingEntityAction.LAND:
                    isMoving = false;
                    if (_animationPlayer.animations.ContainsKey("land"))
                    {
                        _animationPlayer.TransitionToAnimation("land", 0.1f);
                    }
                    DisruptTime = 200;
                    actionRemainingDelay = basicActionDelay;
                    break;
                // The throat-kill death: it sets Dying, the corpse timer and zero health here
                // instead of in the base handler, and blends quickly (0.05) into "dieVariant".
                case LivingEntityAction.DIE_VARIANT:
                    this.Dying = true;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    this.Health = 0;
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("dieVariant", 0.05f);
                    PlayDeathEffects();
                    break;
                // Starts the unfolding blend from the egg pose, then lets the base handler do its
                // own DEPLOY work.
                case LivingEntityAction.DEPLOY:
                    _animationPlayer.TransitionToAnimation("deploy", 0.25f);
                    isMoving = false;
                    base.PerformActionHelper(livingEntityAction);
                    break;
                case LivingEntityAction.WALK_LEFT:
                    Direction = -1;
                    this.IsFlipped = false;
                    this.isMoving = true;
                    // Takes walkSpeed as it is at that moment, which Update has set to 0.2.
                    this._speed = walkSpeed;
                    this.PlayPersistentAnimation("walk", 0.25f);
                    break;
                case LivingEntityAction.WALK_RIGHT:
                    Direction = 1;
                    this.IsFlipped = true;
                    this.isMoving = true;
                    this._speed = walkSpeed;
                    this.PlayPersistentAnimation("walk", 0.25f);
                    break;
                case LivingEntityAction.DIE:
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;

            }
        }

        /// <summary>
        /// Hits on the "mb_head" or "monstralorp_beak" bone count as crit level 2; any other bone,
        /// or no bone, counts as level 1.
        /// </summary>
        protected override int GetBoneCritLevel(Bone bone, string boneName)
        {
            if (bone != null)
            {
                if (bone.Name == "mb_head")
                {
                    return 2;
                }
                if (bone.Name == "monstralorp_beak")
                {
                    return 2;
                }
            }
            return 1;
        }

        /// <summary>
        /// Maps crit level to damage multiplier: 0 gives 0, 1 gives 1, 2 gives 2, and any other
        /// level falls back to 1.
        /// </summary>
        protected override float GetCritMultiplier(int critLevel)
        {
            switch (critLevel)
            {
                case 0:
                    return 0f;
                case 1:
                    return 1f;
                case 2:
                    return 2f;
                default:
                    return 1f;
            }
        }

        /// <summary>
        /// Empty, so this mob sets up no drops of its own.
        /// </summary>
        protected override void InitializeDrops()
        {
        }

        /// <summary>
        /// Only sets the attacker as Target; UpdateAI_Idle then switches to ANGRY on its next host
        /// tick.
        /// </summary>
        public override void DamagedByEntity(DynamicEntity entityDamager)
        {
            Target = entityDamager;
        }

        /// <summary>
        /// The save, load and network overrides only pass through to the base class and add no
        /// fields of their own.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
        }

        #region NetworkingCode
        public override void NetworkSerialize(BinaryWriter binWriter)
        {
            base.NetworkSerialize(binWriter);
        }

        protected override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
        }
        #endregion
    }
}
