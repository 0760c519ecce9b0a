/*
 * A large boss mob that starts as a grey statue and, once awake, walks and swings a hammer. On the
 * host, UpdateWithAI drives it: while no target is set and it is still a statue, a nearby player
 * holding an alien device starts a three-second thaw, after which it transitions out of statue
 * stance. Once awake it targets the first player in range and in sight, and UpdateAI_Angry walks
 * it into a 250 to 300 band of horizontal distance before it attacks. Keyframe triggers handled in
 * KeyframeTriggerEvent switch the hammer collisions on and off, play sounds and effects, and crack
 * nearby xenostone blocks. DrawInWorld fades the statue tint as _thawPercent climbs to 1.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using TiledSharp;
using Demina;

namespace SignsOfLife.Entities
{
    class XenoidIronback : RiggedMob
    {
        /// <summary>
        /// Stays true until the transitionOutOfStatueStance animation completes. While it is true,
        /// UpdateWithAI looks for a thaw trigger instead of a target, and UpdateAI_Idle chooses no
        /// new action.
        /// </summary>
        bool _statue = true;
        /// <summary>
        /// Set by an attack action and cleared when the attack animation completes or any other
        /// action starts. UpdateAI_Angry makes no new decision while it is set.
        /// </summary>
        bool _attacking = false;
        /// <summary>
        /// Once a nearby player with an alien device sets it, it stays set until the statue
        /// transition starts, so walking away does not pause the thaw.
        /// </summary>
        bool _thawing = false;
        /// <summary>
        /// Runs from 0 to 1 over three seconds of thawing. While it is below 1, DrawInWorld uses
        /// the grayscale shader.
        /// </summary>
        float _thawPercent = 0;

        Vector2 _projectedDamageLocationOffset = new Vector2(252, 143);

        /// <summary>
        /// The hammer swings only when the horizontal distance between centres is above
        /// MELEE_ATTACK_MIN_DISTANCE and below MELEE_ATTACK_DISTANCE. Closer targets make it back
        /// off, and farther ones make it approach.
        /// </summary>
        float MELEE_ATTACK_DISTANCE = 300;
        float MELEE_ATTACK_MIN_DISTANCE = 250;

        public XenoidIronback()
            : base("Xenoid Ironback", 80, 257, 0f)
        {
            _livingEntityType = LivingEntityType.XENOID_IRONBACK;

            // statueStance plays from construction; the other animations are started by actions
            // and keyframe handling.
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Bosses/XenoidIronback/xenoid_ironback_idle"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Bosses/XenoidIronback/xenoid_ironback_standardAtk"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Bosses/XenoidIronback/xenoid_ironback_walkForward"));
            AddAnimation("fall", ContentHandler.GetAnimation("Animations/Bosses/XenoidIronback/xenoid_ironback_fall"));
            AddAnimation("land", ContentHandler.GetAnimation("Animations/Bosses/XenoidIronback/xenoid_ironback_land"));
            AddAnimation("statueStance", ContentHandler.GetAnimation("Animations/Bosses/XenoidIronback/xenoid_ironback_statueStance"));
            AddAnimation("transitionOutOfStatueStance", ContentHandler.GetAnimation("Animations/Bosses/XenoidIronback/xenoid_ironback_transitionOutOfStatueStance"));
            StartAnimation("statueStance");

            _baseSpeed = 0.35f;
            _speed = _baseSpeed;
            JumpHeight = 0;

            _animationOffsetX += 40;
            _animationOffsetY += 130;

            HasFallDamage = false;

            Health = MaxHealth = 9999999F;

            BoundingRadiusRough = 500;

            _canShoveAround = false;

            // Starts facing right, since the attack and landing actions pair IsFlipped true with
            // Direction 1.
            IsFlipped = true;

            // Add some hitboxes!
            BoneCollisionPoint tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-127, -23);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-127, 0);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-108, 0);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-127, 23);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-152, 0);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-94, 0);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-72, 0);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-52, 0);
            BoneCollisionPoints.Add(tempCollisionPoint);
            tempCollisionPoint = new BoneCollisionPoint();
            tempCollisionPoint.BoneName = "xenoid_ironback_hammer";
            tempCollisionPoint.CollisionPointTextureOffset = new Vector2(-32, 0);
            BoneCollisionPoints.Add(tempCollisionPoint);

            CanBeTeleported = false;

            _important = true;

            SetBestiaryScale(0.5f);
            SetBestiaryOffset(0, 5);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "hammerImpact")
            {
                AudioHandler.PlayPositionalSoundFX("xenoid_ironback_hammer_impact", CurGlobalCenter);
            }
            else if (e.TriggerString == "step")
            {
                AudioHandler.PlayPositionalSoundFX("xenoid_ironback_footstep", CurGlobalCenter);
            }

            if (e.TriggerString == "animationComplete")
            {
                // Finishing a swing clears _attacking and idles for one second; when that idle
                // runs out, UpdateAI_Angry decides again.
                if (_animationPlayer.CurrentAnimation == "attack")
                {
                    _attacking = false;

                    PerformAction(LivingEntityAction.IDLE, 1000, 1000);
                }
                else if (_animationPlayer.CurrentAnimation == "transitionOutOfStatueStance")
                {
                    // The transition action is issued while _statue is still true. Only after that
                    // is _statue cleared, and from then on the AI hunts for targets.
                    PerformAction(LivingEntityAction.IDLE, 1000, 1000);
                    _statue = false;
                }
            }
            else if (e.TriggerString == "enableCollisions")
            {
                // The hammer's collisions are on only between the enableCollisions and
                // disableCollisions keyframes. Walk, idle and any hit turn them off again.
                CollisionsEnabled = true;
            }
            else if (e.TriggerString == "disableCollisions")
            {
                CollisionsEnabled = false;

                // The hammer-head world position, at nearly the same offset as the collision
                // cross's centre (-127, 0), anchors the screen shake, the impact particles and the
                // block checks.
                Vector2 pos = GetGlobalBonePosition("xenoid_ironback_hammer", new Vector2(-126, 0));

                CameraHandler.ShakeScreen(5, 500);
                ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_greathammer_impact", pos, ParticleDepth.UNDER_LIGHTING);

                // Blocks whose reference point, 32 to the right of the block's X, lies within 80
                // of the hammer head get IronbackHit; every other nearby xenostone block only
                // shakes. For a block at X = 950, the tested point is x = 982.
                if (CurChunk != null)
                {
                    foreach (StaticPrefab sp in CurChunk.NearbyStaticPrefabs)
                    {
                        if (sp is SP_XenostonePlatformBlock)
                        {
                            SP_XenostonePlatformBlock xenostoneBlock = sp as SP_XenostonePlatformBlock;

                            Vector2 blockPos = new Vector2(xenostoneBlock.X + 32, xenostoneBlock.Y);

                            if (GeomUtils.isWithin(blockPos.X, blockPos.Y, pos.X, pos.Y, 80))
                            {
                                xenostoneBlock.IronbackHit();
                            }
                            else
                            {
                                xenostoneBlock.IronbackShake();
                            }
                        }
                    }
                }
            }
            else if (e.TriggerString == "fxTrigger")
            {
                // The two foot triggers place the same footstep effect at the front and back foot
                // bones.
                Vector2 footstepPos = GetGlobalBonePosition("xenoid_ironback_foot_front", Vector2.Zero);

                ParticleHandler.TriggerManagedOnce("ParticleEffects/xenoid_ironback_footstepFX", footstepPos, ParticleDepth.UNDER_LIGHTING);
            }
            else if (e.TriggerString == "fxTrigger2")
            {
                Vector2 footstepPos = GetGlobalBonePosition("xenoid_ironback_foot_back", Vector2.Zero);

                ParticleHandler.TriggerManagedOnce("ParticleEffects/xenoid_ironback_footstepFX", footstepPos, ParticleDepth.UNDER_LIGHTING);
            }
        }

        public override void Update(GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            // Health is refilled before base.Update, so damage does not build up from one frame to
            // the next.
            Health = MaxHealth;

            base.Update(gameTime, map);

            if (Dying)
            {
                return;
            }

            // Do the thawing
            if (_thawing)
            {
                // Adds the elapsed seconds divided by 3. A 16.67 ms frame adds about 0.0056, so
                // the value goes from 0 to 1 in three seconds of game time.
                _thawPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 3.0f;

                if (_thawPercent > 1)
                {
                    _thawPercent = 1;
                }
            }

            // Once awake, an airborne fall with VelY above 3 blends into the fall animation;
            // CollidedHard plays the landing.
            if (!_statue && !_isOnGround && VelY > 3)
            {
                _animationPlayer.TransitionToAnimation("fall", 0.25f);
            }

            // Only the host runs the AI, but the melee update runs on every peer.
            if (NetworkUtils.IsHost)
            {
                UpdateWithAI(gameTime);
            }

            UpdateMelee(gameTime);
        }

        public override void CollidedHard(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.CollidedHard(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            if (Dying)
            {
                return;
            }

            if (!_statue)
            {
                // Check to see if we fell, and are now landing
                if (collidedSide == BoxSide.BOTTOM && _wasInAir && _lastVel.Y > 6)
                {
                    if (IsFlipped)
                    {
                        PerformAction(LivingEntityAction.LAND_RIGHT, 3000, 3000);
                    }
                    else
                    {
                        PerformAction(LivingEntityAction.LAND_LEFT, 3000, 3000);
                    }
                }
            }
        }

        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);

            // Walking into a blocked side ends the current action at once by making min equal max,
            // so the next state update chooses a new one.
            if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT && !_canMoveLeft)
            {
                actionDurationMin = actionDurationMax;
            }
            if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT && !_canMoveRight)
            {
                actionDurationMin = actionDurationMax;
            }

            // If we don't have a target detected, see if we have an opportunity to grab one
            if (Target == null)
            {
                if (_statue)
                {
                    // We're in statue mode, make us unshatter from proximity and alien gadgets
                    if (_curLivingEntityAction != LivingEntityAction.TRANSITION_OUT_OF_STATUE)
                    {
                        // A single player within 1000 who holds an alien device is enough to start
                        // the thaw.
                        foreach (PlayerEntity player in _map.Players)
                        {
                            if (GeomUtils.isWithin(player.CurGlobalCenter.X, player.CurGlobalCenter.Y,
                                CurGlobalCenter.X, CurGlobalCenter.Y, 1000) && player.HasAlienDevice())
                            {
                                _thawing = true;
                                break;
                            }
                        }

                        // The thaw itself advances in Update; this check starts the transition
                        // once it is complete, and clearing _thawing leaves the percent at 1.
                        if (_thawing && _thawPercent >= 1)
                        {
                            _thawing = false;

                            PerformAction(LivingEntityAction.TRANSITION_OUT_OF_STATUE, 3000, 3000);
                        }
                    }
                }
                else
                {
                    // We're actually live, let's go murder some dudes

                    foreach (PlayerEntity player in _map.Players)
                    {
                        if (GeomUtils.isWithin(player.CurGlobalCenter.X, player.CurGlobalCenter.Y,
                            CurGlobalCenter.X, CurGlobalCenter.Y, 1000) && _map.IsLineOfSight(CurGlobalCenter, player.CurGlobalCenter))
                        {
                            Target = player;
                            AIState = AIState.ANGRY;

                            PissedOffBy(player);
                            break;
                        }
                    }
                }
            }

            // The state handler runs right after target selection, so a target chosen above is
            // acted on in the same frame.
            switch (AIState)
            {
                case AIState.IDLE:
                    UpdateAI_Idle(gameTime, _map);
                    break;
                case AIState.ANGRY:
                    UpdateAI_Angry(gameTime, _map);
                    break;
            }
        }

        private void UpdateAI_Idle(GameTime gameTime, Maps.Map map)
        {
            bool okToIdle = true;

            // Standing on an edge that is not a cliff blocks any new idle choice here.
            if (IsOnEdge && !IsOnCliff)
            {
                okToIdle = false;
            }

            if (okToIdle)
            {
                // A new idle of 1 to 2 seconds is chosen when the current action has run out or
                // either side is blocked, but never while _statue is set.
                if (actionDurationMin >= actionDurationMax || !_canMoveLeft || !_canMoveRight)
                {
                    if (!_statue)
                    {
                        actionDurationMin = 0;

                        double randDouble = MathUtils.random.NextDouble();
                        PerformAction(LivingEntityAction.IDLE, 1000, 2000);
                    }
                }
            }
        }

        private void UpdateAI_Angry(GameTime gameTime, Maps.Map map)
        {
            if (Target is LivingEntity)
            {
                LivingEntity targetLiving = Target as LivingEntity;

                // A dead or dying target ends the chase at once: the hammer collisions go off and
                // the state returns to IDLE.
                if (targetLiving.Health <= 0 || targetLiving.Dying || targetLiving.IsDead)
                {
                    Target = null;
                    CollisionsEnabled = false;
                    AIState = AIState.IDLE;
                    return;
                }
            }

            // With no target, the angry state lasts only until the current action runs out.
            if (Target == null && actionDurationMin >= actionDurationMax)
            {
                CollisionsEnabled = false;
                AIState = AIState.IDLE;
            }

            if (Target != null && !_attacking)
            {
                // Decisions happen only when the current action's time is up, and the counter is
                // reset to 0 first.
                if (actionDurationMin >= actionDurationMax)
                {
                    actionDurationMin = 0;

                    // Uses horizontal distance between centres only. With X = 1000, Width 80 and a
                    // target at X = 1300, Width 20, the centres are 1040 and 1310, giving 270,
                    // which is inside the band, so with less than 100 of vertical gap it swings
                    // right. At 200 it walks left, away from the target; at 400 it walks right,
                    // toward it. A vertical gap of 100 or more sends it to the approach branch
                    // even when close.
                    float dist = GeomUtils.distance(X + Width / 2, 0, Target.X + Target.Width / 2, 0);
                    if (dist < MELEE_ATTACK_DISTANCE && System.Math.Abs(CurGlobalCenter.Y - Target.CurGlobalCenter.Y) < 100)
                    {
                        if (dist > MELEE_ATTACK_MIN_DISTANCE)
                        {
                            // Target right in front of us, so attack!
                            if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
                            {
                                // Attack to the right
                                PerformAction(LivingEntityAction.ATTACK_RIGHT, 2500, 2500);
                            }
                            else
                            {
                                // Attack to the left
                                PerformAction(LivingEntityAction.ATTACK_LEFT, 2500, 2500);
                            }
                        }
                        else
                        {
                            // Near target, walk away for better effect!
                            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                            {
                                // Walk right to avoid target
                                if (_curLivingEntityAction != LivingEntityAction.WALK_RIGHT)
                                {
                                    // A walk already under way in this direction is left running
                                    // rather than issued again.
                                    PerformAction(LivingEntityAction.WALK_RIGHT, 500, 500);
                                }
                            }
                            else
                            {
                                // Walk left to avoid target
                                if (_curLivingEntityAction != LivingEntityAction.WALK_LEFT)
                                {
                                    PerformAction(LivingEntityAction.WALK_LEFT, 500, 500);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Target isn't in range to attack, so walk towards them
                        if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
                        {
                            // Walk right to get closer to target
                            if (_curLivingEntityAction != LivingEntityAction.WALK_RIGHT)
                            {
                                PerformAction(LivingEntityAction.WALK_RIGHT, 500, 500);
                            }
                        }
                        else
                        {
                            // Walk left to get closer to target
                            if (_curLivingEntityAction != LivingEntityAction.WALK_LEFT)
                            {
                                PerformAction(LivingEntityAction.WALK_LEFT, 500, 500);
                            }
                        }
                    }
                }
            }
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // Any new action ends an attack in progress; the attack cases below set it again.
            _attacking = false;

            switch (livingEntityAction)
            {
                // Walk and idle turn the hammer collisions off and then continue to the base
                // handling.
                case LivingEntityAction.WALK_LEFT:
                    CollisionsEnabled = false;
                    break;
                case LivingEntityAction.WALK_RIGHT:
                    CollisionsEnabled = false;
                    break;
                case LivingEntityAction.IDLE:
                    CollisionsEnabled = false;
                    break;
                case LivingEntityAction.ATTACK_LEFT:
                    // Sets facing and stops movement, keeps idle as the persistent animation under
                    // a one-shot attack, and sets the action window to 0 to 1000. It returns, so
                    // the base helper never sees the attack.
                    Direction = -1;
                    IsFlipped = false;

                    isMoving = false;

                    PlayPersistentAnimation("idle", 0.25f);
                    PlayAnimationOnce("attack", 0.25f, 1f, null, true);

                    actionDurationMin = 0;
                    actionDurationMax = 1000;

                    _attacking = true;

                    return;
                case LivingEntityAction.ATTACK_RIGHT:
                    Direction = 1;
                    IsFlipped = true;

                    isMoving = false;

                    PlayPersistentAnimation("idle", 0.25f);
                    PlayAnimationOnce("attack", 0.25f, 1f, null, true);

                    actionDurationMin = 0;
                    actionDurationMax = 1000;

                    _attacking = true;

                    return;
                case LivingEntityAction.TRANSITION_OUT_OF_STATUE:
                    // Only starts the animation; _statue stays true until KeyframeTriggerEvent
                    // sees the animation complete.
                    _animationPlayer.StartAnimation("transitionOutOfStatueStance", true);
                    return;
                case LivingEntityAction.LAND_RIGHT:
                    // Landing keeps the facing chosen in CollidedHard and plays land once, with
                    // its sound.
                    Direction = 1;
                    IsFlipped = true;

                    isMoving = false;

                    PlayAnimationOnce("land", 0.125f, 1f, null, true);
                    AudioHandler.PlayPositionalSoundFX("xenoid_ironback_land", CurGlobalCenter);
                    return;
                case LivingEntityAction.LAND_LEFT:
                    Direction = -1;
                    IsFlipped = false;

                    isMoving = false;

                    PlayAnimationOnce("land", 0.125f, 1f, null, true);
                    AudioHandler.PlayPositionalSoundFX("xenoid_ironback_land", CurGlobalCenter);
                    return;
            }

            base.PerformActionHelper(livingEntityAction);
        }

        protected override void HitLivingEntity(LivingEntity livingEntity, float damageModifier)
        {
            // A player who is hit is thrown into the faceplant animation with a DisruptTime of
            // 2000. Any hit also switches collisions off, so the hammer stays inactive until the
            // next enableCollisions keyframe.
            base.HitLivingEntity(livingEntity, damageModifier);

            if (livingEntity is PlayerEntity)
            {
                PlayerEntity playerEnt = livingEntity as PlayerEntity;

                playerEnt._animationPlayer.TransitionToAnimation("faceplant", 0.1f);
                
                playerEnt.DisruptTime = 2000;
            }

            CollisionsEnabled = false;
        }

        protected override void InitializeDrops()
        {
        }

        protected override void StartDeath()
        {
            base.StartDeath();

            PerformAction(LivingEntityAction.DIE, -1, -1);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float offsetX = _map.DetermineEntityLoopOffsetX(this);

            // Until fully thawed, the rig draws through GrayscaleFX. HueAmount is 1 -
            // _thawPercent, so 0.75 when a quarter thawed; the same amount feeds Grayscale through
            // MathUtils.lerp, and R, G and B give the tint as 0 to 1 channels.
            if (_thawPercent < 1)
            {
                float grayscale = MathUtils.lerp(1 - _thawPercent, 0, 1);

                Graphics.GrayscaleFX.Parameters["Grayscale"].SetValue(grayscale);
                Graphics.GrayscaleFX.Parameters["R"].SetValue((float)248 / 255);
                Graphics.GrayscaleFX.Parameters["G"].SetValue((float)188 / 255);
                Graphics.GrayscaleFX.Parameters["B"].SetValue((float)120 / 255);
                Graphics.GrayscaleFX.Parameters["HueAmount"].SetValue(1 - _thawPercent);

                //Translate the matrix of the camera to draw its contents
                if (!IsDead)
                {
                    _animationPlayer.Draw(spriteBatch, new Vector2(offsetX + DisplayPos.X + _animationOffsetX,
                        DisplayPos.Y + _animationOffsetY), IsFlipped, false, 0F, Color.White * _alpha,
                        new Vector2(1, 1), SpaceGame.GetCamera().get_transformation(), Graphics.GrayscaleFX);
                }
            }
            else
            {
                //Translate the matrix of the camera to draw its contents
                if (!IsDead)
                {
                    _animationPlayer.Draw(spriteBatch, new Vector2(offsetX + DisplayPos.X + _animationOffsetX,
                        DisplayPos.Y + _animationOffsetY), IsFlipped, false, 0F, Color.White * _alpha,
                        new Vector2(1, 1), SpaceGame.GetCamera().get_transformation());
                }
            }
        }

        public override void DamagedByEntity(DynamicEntity entityDamager)
        {
            // Skipped when connected to a remote server. Otherwise it turns angry at the damager
            // and ends the current action by making min equal max, so UpdateAI_Angry decides on
            // the next AI update. This happens even while _statue is set, and the base method is
            // not called.
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                AIState = AIState.ANGRY;
                Target = entityDamager;
                actionDurationMin = 0;
                actionDurationMin = actionDurationMax;
            }
        }
    }
}
