/*
 * Drives a hostile boss mob built on the rigged-skeleton base class. On the host, each tick walks
 * an IDLE/ANGRY/FLEEING state machine that picks actions: a beak peck at close range, a leaping
 * talon attack at middle range on a random cooldown, or a run toward the target.
 * PerformActionHelper turns each chosen action into an animation, a velocity and the set of bone
 * points that deal contact damage. Keyframe triggers from the playing animation then switch those
 * collisions on and off, end the jump, and play footstep sound and grass particles. Two timers
 * shared with the base class, completedActionTimer and completeActionTimerEnd, decide when the
 * current action counts as finished.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Entities.Mobs;
using Demina;
using SignsOfLife.Utils;
using System.Xml;
using System.Xml.Linq;
using SignsOfLife.Tiles;
using SignsOfLife.Audio;
using SignsOfLife.Network;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Types;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    class Monstralorp : RiggedMob
    {
        /// <summary>
        /// Texture dictionary loaded in the constructor; its texture is kept in _texture.
        /// </summary>
        private static String _textureDictionaryPath = "Animations/Xenoid/xenoidDict";

        /// <summary>
        /// Copied into the base WALK_SPEED and RUN_SPEED fields by the constructor, so changing
        /// these changes every new instance.
        /// </summary>
        private static float DEFAULT_WALK_SPEED = 0.4f;
        private static float DEFAULT_RUN_SPEED = 1.5f;
        private Texture2D _texture;
        /// <summary>
        /// Milliseconds since the target was last in line of sight, recomputed from
        /// _timeAtLastSeenTarget in the idle update and zeroed whenever the angry update sees the
        /// target.
        /// </summary>
        protected double _timeSinceLastSeenTarget;
        /// <summary>
        /// Taken from DateTime.Now, so it tracks wall-clock time rather than time taken from
        /// gameTime.
        /// </summary>
        protected DateTime _timeAtLastSeenTarget;
        /// <summary>
        /// True while a peck or jump attack is running; the angry AI starts no new attack until the
        /// action timer reaches its end and clears it.
        /// </summary>
        public bool Attacking = false;

        // abilities
        private float _curJumpAttackDelayMS = 0;
        
        private string lastActionString = "";

        private int MIN_MELEE_ENGAGE_RANGE = 80;
        /// <summary>
        /// Distance from centre to target centre within which the angry AI pecks instead of jumping
        /// or running.
        /// </summary>
        private int MELEE_ENGAGE_RANGE = 120;

        /// <summary>
        /// Jump attacks happen only when the target is within MAX_JUMP_ATTACK_RANGE but not within
        /// MIN_JUMP_ATTACK_RANGE, e.g. 250 units away qualifies while 150 or 350 do not.
        /// </summary>
        private int MIN_JUMP_ATTACK_RANGE = 200;
        private int MAX_JUMP_ATTACK_RANGE = 300;
        
	    /// <summary>
	    /// Sets up the animations, stats, collision bones and the beak and talon hit points, and
	    /// starts the looping "idle" animation. The beak and talon lists can be filled here because
	    /// C# runs field initializers before the constructor body. The front talon point is also
	    /// added to BoneCollisionPoints directly, so it is active before any attack swaps that
	    /// list.
	    /// </summary>
	    public Monstralorp() : base("Monstralorp", 75, 105, 12.0f)
        {
            _livingEntityType = LivingEntityType.MONSTRALORP;
            LoadAnimations();
            _animationOffsetX = 45;
            _animationOffsetY = 41;

            WALK_SPEED = DEFAULT_WALK_SPEED;
            RUN_SPEED = DEFAULT_RUN_SPEED;

            StartAnimation("idle");
            PlayPersistentAnimation("idle", 0.25f);

            BoundingRadiusRough = 200;

            _important = true;

            _agisDescriptionString = "This is some kind of monstrous chicken. It cannot be natural, and seems to be the result of some kind of genetic modification.";

            HostileToPlayer = true;

            ViewRange = 800f;
            Health = 200;
            MaxHealth = 200;
            HasFallDamage = false;

            _collidesWithPlayer = true;
            // Only these bones are used for body collision with the player; hit points for attacks
            // are the bone points set up below.
            _playerCollisionBoneNames.Add("monstralorp_ribcage");
            _playerCollisionBoneNames.Add("monstralorp_base");

            Demina.TextureDictionary dict = ContentHandler.getTextureDictionary(_textureDictionaryPath);
            _texture = dict.Texture;

            _timeAtLastSeenTarget = DateTime.Now;

            BoneCollisionPoint point = new BoneCollisionPoint();
            point.BoneName = "monstralorp_head";
            point.CollisionPointTextureOffset = new Vector2(-31, 15f);
            _beakCollisionPoints.Add(point);

            point = new BoneCollisionPoint();
            point.BoneName = "monstralorp_head";
            point.CollisionPointTextureOffset = new Vector2(-28f, 10f);
            _beakCollisionPoints.Add(point);

            point = new BoneCollisionPoint();
            point.BoneName = "monstralorp_head";
            point.CollisionPointTextureOffset = new Vector2(0f, 0f);
            _beakCollisionPoints.Add(point);

            point = new BoneCollisionPoint();
            point.BoneName = "monstralorp_frontTalon_back";
            point.CollisionPointTextureOffset = new Vector2(-10f, 4f);
            _talonCollisionPoints.Add(point);

            point = new BoneCollisionPoint();
            point.BoneName = "monstralorp_frontTalon_front";
            point.CollisionPointTextureOffset = new Vector2(-10f, 4f);
            BoneCollisionPoints.Add(point);
            _talonCollisionPoints.Add(point);

            SetBestiaryScale(1.0f);
            SetBestiaryOffset(0, 15);
	    }

        public override void DamagedByTouch(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier, DamageType damageType, Bone bone, string boneName)
        {
            // A touch from an entity of type XENOID is dropped before the base class can apply any
            // damage.
            if (entityDamager.DynamicEntityType == DynamicEntityType.XENOID)
                return;
            // we are friendly to xenoids
            base.DamagedByTouch(entityDamager, damage, collisionPoint, criticalMultiplier, damageType, bone, boneName);
        }

        private List<BoneCollisionPoint> _beakCollisionPoints = new List<BoneCollisionPoint>();
        private List<BoneCollisionPoint> _talonCollisionPoints = new List<BoneCollisionPoint>();

        protected virtual void LoadAnimations()
        {
            // The "idle" key is loaded from the sleep animation asset, so the mob looks asleep
            // whenever it idles.
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_sleep"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_walk"));
            AddAnimation("run", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_run"));
            AddAnimation("jump", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_jump"));
            AddAnimation("land", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_land"));
            AddAnimation("peck", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_peckAttack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_death"));
            AddAnimation("jumpAttack", ContentHandler.GetAnimation("Animations/Bosses/Monstralorp/monstralorp_jumpAttack"));

        }

        /// <summary>
        /// Bounds in milliseconds for the random cooldown placed on _curJumpAttackDelayMS after
        /// each jump attack.
        /// </summary>
        private int _minJumpAttackDelay = 4000;
        private int _maxJumpAttackDelay = 6000;

        protected override void StartDeath()
        {
            base.StartDeath();
            // Runs the DIE action after the base death setup so the death handling in the base
            // action helper is used.
            PerformAction(LivingEntityAction.DIE,0,0);
        }

        private Tile GetTileStandingOn()
        {
            // Probes a point 5 units below the bottom edge at the horizontal centre; for Y = 200
            // and Height = 105 it samples y = 310, the tile just under the feet.
            Vector2 globalFootLoc = new Vector2(X + Width / 2, Y + Height + 5f);
            IntPoint tileLocUnder = Map.GetTileLocAtPoint(globalFootLoc.X, globalFootLoc.Y);
            return _map.GetTileUnsafe(tileLocUnder.X, tileLocUnder.Y);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // The base trigger handling is skipped while "die" plays, but the collision and step
            // triggers below still run.
            if (_animationPlayer.CurrentAnimation != "die")
                base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "enableCollisions")
            {
                _collisionsEnabled = true;
            }
            else if (e.TriggerString == "disableCollisions")
            {
                _collisionsEnabled = false;
            }

            // The "land" trigger during a jump attack stops horizontal movement, so the leap ends
            // where the talons come down.
            if (e.TriggerString == "land" && _animationPlayer.CurrentAnimation == "jumpAttack")
            {
                isMoving = false;
            }

            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "jumpAttack")
            {
                // Forcing the timer to its end marks the jump attack as finished, so the angry AI
                // clears Attacking and picks a new action on its next update.
                completedActionTimer = completeActionTimerEnd;
            }

            if (e.TriggerString == "step")
            {
                Vector2 globalFootLoc = new Vector2(X + Width / 2, Y + Height + 5f);
                Tile tileStandingOn = GetTileStandingOn();

                if (!tileStandingOn.IsAir())
                {
                    if (tileStandingOn.CoveringType == CoveringType.GRASS
                            && _animationPlayer.CurrentAnimation == "run")
                    {
                        // Grass is kicked up 15 units ahead of the foot in the facing direction,
                        // and only while running.
                        if (Direction == 1)
                        {
                            ParticleHandler.TriggerManagedOnce("ParticleEffects/grass_kickup", new Vector2(globalFootLoc.X + 15f, globalFootLoc.Y - 5f), ParticleDepth.UNDER_LIGHTING);
                        }
                        else
                        {
                            ParticleHandler.TriggerManagedOnce("ParticleEffects/grass_kickup", new Vector2(globalFootLoc.X - 15f, globalFootLoc.Y - 5f), ParticleDepth.UNDER_LIGHTING);
                        }
                    }
                }

                // Sets the flag read by the status-effect code and plays a step sound for the tile
                // underfoot, even when that tile is air.
                LivingEntityStatusEffects.steppedThisFrame = true;
                AudioHandler.PlayStep(this, tileStandingOn);
            }
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // A jump attack lowers friction to 0.35 so the mob slides; touching ground with its
            // bottom side restores full friction.
            if (collidedSide == BoxSide.BOTTOM)
            {
                _frictionScale = 1.0f;
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // While dying, no melee, awareness or AI updates run; only the base update above does.
            if (Dying)
                return;

            UpdateMelee(gameTime);
            UpdateAwareness(gameTime);

            // Only the host makes AI decisions; other peers get the result through the base
            // class's network handling.
            if (NetworkUtils.IsHost)
                UpdateWithAI(gameTime);

            UpdateAll(gameTime, map);
        }

        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // The jump-attack cooldown counts down in game milliseconds and may go below zero,
            // which the angry AI treats as ready.
            if (_curJumpAttackDelayMS > 0)
                _curJumpAttackDelayMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // A walk into a blocked side is ended at once by forcing the action timer to its end,
            // so the state update picks something else.
            if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT && !_canMoveLeft)
            {
                completedActionTimer = completeActionTimerEnd;
            }
            if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT && !_canMoveRight)
            {
                completedActionTimer = completeActionTimerEnd;
            }

            // While DisruptTime is positive, for example the 200 set by the LAND action, no state
            // update runs at all.
            if (DisruptTime <= 0)
            {
                switch (AIState)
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
                }
            }
        }

        private void UpdateAI_Fleeing(GameTime gameTime, Map map)
        {
            // Guard so the burrow escape starts once instead of being restarted every tick.
            if (_curLivingEntityAction == LivingEntityAction.BURROW_ESCAPE)
                return;
            PerformAction(LivingEntityAction.BURROW_ESCAPE, 10000, 10000);
        }

        private void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            TimeSpan elapsedTimeSinceLastSeenTarget = DateTime.Now - _timeAtLastSeenTarget;
            _timeSinceLastSeenTarget = elapsedTimeSinceLastSeenTarget.TotalMilliseconds;

            // Idle actions count as finished after 2000 on the action timer.
            completeActionTimerEnd = 2000;

            if (Target != null)
            {
                // Having a target moves the mob to ANGRY, and the timer is set to its end so the
                // angry update can act on its first tick.
                this.AIState = AIState.ANGRY;
                completedActionTimer = completeActionTimerEnd;
                return;
            }
            // A new idle action is chosen when the current one has run its time, when either side
            // is blocked, or when the mob is frustrated.
            if (completedActionTimer >= completeActionTimerEnd || !_canMoveLeft || !_canMoveRight || _frustrated)
            {
                completedActionTimer = 0;
                switch (MathUtils.random.Next(1))
                {
                    case 0:
                        if (_curLivingEntityAction != LivingEntityAction.IDLE)
                            PerformAction(LivingEntityAction.IDLE, 1000, 2000);
                        break;
                    case 1:
                        if (_curLivingEntityAction != LivingEntityAction.WALK_LEFT)
                            PerformAction(LivingEntityAction.WALK_LEFT, 1000, 4000);
                        break;
                    case 2:
                        if (_curLivingEntityAction != LivingEntityAction.WALK_RIGHT)
                            PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 4000);
                        break;
                }
            }
        }

        protected virtual void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            // A missing or invalid target sends the mob back to IDLE.
            if (Target == null || !Target.IsValidTarget())
            {
                AIState = AIState.IDLE;
            }
            else
            {
                if (Target != null)
                {
                    PissedOffBy(Target);
                }

                // Refreshes the last-seen time only when there is a clear line between the two
                // centres.
                if (_map.IsLineOfSight(CurGlobalCenter, Target.CurGlobalCenter))
                {
                    _timeAtLastSeenTarget = DateTime.Now;
                    _timeSinceLastSeenTarget = 0;
                }

                if (Target != null)
                {
                    // An attack counts as over once the action timer reaches its end; this is what
                    // lets a new attack start.
                    if (completedActionTimer >= completeActionTimerEnd)
                    {
                        Attacking = false;
                    }

                    // Checks are in priority order: peck when close, else jump if the cooldown is
                    // done and the target is in the jump band, else run toward the target once the
                    // current action has finished.
                    if (!Attacking
                        && GeomUtils.isWithin(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y, MELEE_ENGAGE_RANGE)
                        )
                    {
                        completedActionTimer = 0;
                        DoMeleeAttack();
                    }
                    else if (_curJumpAttackDelayMS <= 0
                        && !Attacking
                        && GeomUtils.isWithin(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y, MAX_JUMP_ATTACK_RANGE)
                        && !GeomUtils.isWithin(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y, MIN_JUMP_ATTACK_RANGE)
                        )
                    {
                        // Each jump attack puts a new random cooldown of 4000 to 6000 milliseconds
                        // on the next one.
                        _curJumpAttackDelayMS = MathUtils.random.Next(_minJumpAttackDelay, _maxJumpAttackDelay);
                        completedActionTimer = 0;
                        DoJumpAttack();
                    }
                    else if (completedActionTimer >= completeActionTimerEnd)
                    {
                        DoApproachTarget();
                    }
                }
                else
                {
                    if (completedActionTimer >= completeActionTimerEnd)
                    {
                        // Turns off attack collisions before going back to idle so no hit point
                        // stays active.
                        CollisionsEnabled = false;
                        AIState = AIState.IDLE;
                    }
                }
            }
        }

        /// <summary>
        /// Runs toward the side of the target's centre; when the centres share the same X it runs
        /// right.
        /// </summary>
        private void DoApproachTarget(){
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                PerformAction(LivingEntityAction.RUN_LEFT, 250, 500);
            }
            else
            {
                PerformAction(LivingEntityAction.RUN_RIGHT, 250, 500);
            }	
        }

        /// <summary>
        /// Pecks toward the target's side, with 900 passed as both timing arguments.
        /// </summary>
        protected virtual void DoMeleeAttack()
        {
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                PerformAction(LivingEntityAction.LIGHT_MELEE_LEFT, 900, 900);
            }
            else
            {
                PerformAction(LivingEntityAction.LIGHT_MELEE_RIGHT, 900, 900);
            }	
        }

        /// <summary>
        /// Leaps toward the target; the velocity, friction and talon hit points are set in
        /// PerformActionHelper.
        /// </summary>
        private void DoJumpAttack()
        {
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                PerformAction(LivingEntityAction.JUMP_LEFT, 1000, 1000);
            }
            else
            {
                PerformAction(LivingEntityAction.JUMP_RIGHT, 1000, 1000);
            }
        }

        private void UpdateAll(GameTime gameTime, Map map)
        {
            // Once a "flinch" animation has finished transitioning, the looping idle animation
            // takes over again.
            if (!(Dying) && !_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation == "flinch")
                ContinuePersistentAnimation();
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Adds nothing to the base drawing.
            base.DrawInWorld(spriteBatch);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // Every action starts with the timer at zero, Attacking cleared and attack collisions
            // off; "enableCollisions" keyframes in the attack animations switch collisions back on
            // for the hit window.
            completedActionTimer = 0;
            Attacking = false;
            lastActionString = "UNDEFINED";

            CollisionsEnabled = false;
            switch (livingEntityAction)
            {
                case LivingEntityAction.LIGHT_MELEE_LEFT:
                    Attacking = true;
                    Direction = -1;
                    // Facing left is the unflipped pose, so IsFlipped is true only when Direction
                    // is 1.
                    IsFlipped = false;
                    isMoving = false;
                    
                    PlayAnimationOnce("peck", 0.25f, 1, null, true);
                    // The beak points become the active hit points, replacing the talon points or
                    // the startup set.
                    BoneCollisionPoints = _beakCollisionPoints;
                    AudioHandler.PlayPositionalSoundFX("monstralorp_attack", CurGlobalCenter);
                    break;
                case LivingEntityAction.LIGHT_MELEE_RIGHT:
                    Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;

                    PlayAnimationOnce("peck", 0.25f, 1, null, true);
                    BoneCollisionPoints = _beakCollisionPoints;
                    AudioHandler.PlayPositionalSoundFX("monstralorp_attack", CurGlobalCenter);
                break;
                case LivingEntityAction.JUMP_LEFT:
                    // Lower friction together with the launch velocity of (-3, -6) gives a sliding
                    // leap to the left; landing on ground restores friction in Collided.
                    _frictionScale = 0.35f;
                    Attacking = true;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = true;
                    VelY = -6;
                    VelX = -3;
                    PlayAnimationOnce("jumpAttack", 0.05f, 1, null, true);
                    BoneCollisionPoints = _talonCollisionPoints;
                    AudioHandler.PlayPositionalSoundFX("monstralorp_attack", CurGlobalCenter);
                    break;
                case LivingEntityAction.JUMP_RIGHT:
                    _frictionScale = 0.35f;
                    Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = true;
                    VelY = -6;
                    // Mirror of JUMP_LEFT with a horizontal speed of +3.
                    VelX = 3;
                    PlayAnimationOnce("jumpAttack", 0.05f, 1, null, true);
                    BoneCollisionPoints = _talonCollisionPoints;
                    AudioHandler.PlayPositionalSoundFX("monstralorp_attack", CurGlobalCenter);
                    break;
                case LivingEntityAction.LAND:
                isMoving = false;
                // The land transition plays only if a "land" animation is registered, which
                // LoadAnimations does.
                if (_animationPlayer.animations.ContainsKey("land"))
                {
                    _animationPlayer.TransitionToAnimation("land", 0.1f);
                }
                // Pauses AI decisions for 200 and marks the action as finished so a new one is
                // chosen once the pause ends.
                DisruptTime = 200;
                completedActionTimer = completeActionTimerEnd;
                break;
                default:
                    // Any other action, such as walking, running, idling, dying or burrowing, is
                    // handled by the base class.
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        /// <summary>
        /// Hits on the head or beak bone get crit level 2, any other bone level 1, and a hit with
        /// no bone also counts as level 1; boneName is not checked.
        /// </summary>
        protected override int GetBoneCritLevel(Bone bone, string boneName)
        {
            if (bone != null)
            {
                if (bone.Name == "monstralorp_head")
                {
                    return 2;
                }
                else if (bone.Name == "monstralorp_beak")
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            return 1;
        }

        protected override float GetCritMultiplier(int critLevel)
        {
            // Turns the crit level into a damage multiplier: 0 gives 0, 2 gives 2, and 1 or any
            // other value gives 1, so head and beak hits do double damage.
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
        /// Leaves the drop list empty.
        /// </summary>
        protected override void InitializeDrops()
        {

        }

        public override void DamagedByEntity(DynamicEntity entityDamager)
        {
            // Any entity that deals damage becomes the target, and the next idle update turns that
            // into the ANGRY state.
            Target = entityDamager;
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            // Saving, loading and network sync add no fields of their own; these overrides all
            // defer to the base entity.
            base.WriteXMLAttributes(xmlWriter);
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
        }

        public override void NetworkSerialize(System.IO.BinaryWriter binWriter)
        {
            base.NetworkSerialize(binWriter);
        }

        protected override void NetworkDeserialize(System.IO.BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
        }
    }
}
