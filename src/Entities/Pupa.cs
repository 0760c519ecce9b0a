/*
 * A stationary creature that sits on a floor or hangs upside down from a ceiling, picks the
 * nearest visible player on the side it faces, and spits projectiles at it. Each Update runs the
 * base logic, then the AI (skipped when PooBrain is set, as network deserialization does), then
 * flinch recovery, then lights the map around its nodule bone when near the local player. A timer
 * throttles target searches; the AI state picks a forward or downward spit animation from the aim
 * angle, and that animation's "spit" keyframe calls SpitAtTarget. The hanging flag is saved to XML
 * and network data and restored through Hang. A hanging corpse finishes deathCeiling, drops, falls
 * and switches to deathFall when it lands on a tile.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using System;
using System.Linq;
using Demina;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities
{
    class Pupa : Mobs.RiggedMob
    {
        /// <summary>
        /// Milliseconds between target searches in UpdateWithAI.
        /// </summary>
        static int CHECK_FOR_TARGET_TIME = 500;
        static int MAX_LOST_TARGET_TIME = 2000;
        int _curCheckForTargetTime;
        int _curLostTargetTime;
        /// <summary>
        /// Radius passed to LightRadiusSimple around the nodule; it is also added to the distance
        /// that decides whether lighting is done at all.
        /// </summary>
        float TILE_LIGHT_RANGE = 4f;
        /// <summary>
        /// True while hanging from a ceiling. It reverses which facing looks right or left in
        /// CheckForTarget and UpdateAI_Angry, and it selects the ceiling death animation.
        /// </summary>
        public bool _isRotated;

        public Pupa() : base("Pupa", 32, 47, 0f)
        {
            _livingEntityType = LivingEntityType.PUPA;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_idle"));
            AddAnimation("deathCeiling", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_death_ceiling"));
            AddAnimation("deathFall", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_death_fall"));
            AddAnimation("deathFloor", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_death_floor"));
            AddAnimation("fall", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_fall"));
            AddAnimation("flinch", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_flinch"));
            AddAnimation("spitDown", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_spit_down"));
            AddAnimation("spitForward", ContentHandler.GetAnimation("Animations/Mobs/Pupa/pupa_spit_forward"));

            // Idle is made the persistent animation, so one-shot animations such as spits return
            // to it when they complete.
            StartAnimation("idle");
            PlayPersistentAnimation("idle", .25f);

            // These offsets suit the upright pose; Hang later overwrites the Y offset with 3.
            _animationOffsetX += 15;
            _animationOffsetY += 44;

            BloodColor = new Color(190, 255, 255);
            BoundingRadiusRough = 300;
            ViewRange = 1600f;
            CanBeTeleported = false;
            BestiaryFlip = true;
        }
        
        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.BIOFUEL, 2, 4, 1f);
        }
        
        /// <summary>
        /// Handles keyframe triggers from the animation player: ends of one-shot animations, and
        /// the "spit" moment inside the spit animations.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if(e.TriggerString == "animationComplete")
            {
                // A finished ceiling death makes the body drop, which starts the fall animation.
                // The floor and fall deaths are left on their last frame. Any other finished
                // one-shot, such as a spit, goes back to the persistent animation.
                if(_animationPlayer.CurrentAnimation == "deathCeiling")
                    Drop();
                else if (_animationPlayer.CurrentAnimation != "deathFloor" && _animationPlayer.CurrentAnimation != "deathFall" && _animationPlayer.CurrentAnimation != _persistentAnimation)
                    ContinuePersistentAnimation();
            }
            
            else if (e.TriggerString == "spit")
            {
                // The projectile fires mid-animation only if a target still exists at that frame;
                // a target lost during the wind-up means no shot.
                if (Target != null)
                    SpitAtTarget(Target);
            }
                
        }

        /// <summary>
        /// The base update runs first. A dying Pupa skips AI, flinch handling and lighting.
        /// </summary>
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (Dying)
                return;

            if (!PooBrain)
                UpdateWithAI(gameTime, map);

            UpdateAll(gameTime, map);

            // Lighting only happens when the local player is within screen width plus range plus
            // 100; with a 1280-wide screen that is 1280 + 4 + 100 = 1384 units.
            if (GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter, SpaceGame.SCREEN_WIDTH + TILE_LIGHT_RANGE + 100f))
            {
                // The same bone and offset are used as the spit origin, so the light sits where
                // projectiles leave.
                Vector2 nodulePos = GetGlobalBonePosition("pupa_nodule", new Vector2(-6, 6));
                map.LightRadiusSimple(nodulePos, TILE_LIGHT_RANGE);
            }
        }

        void UpdateWithAI(GameTime gameTime, Map map)
        {
            _curCheckForTargetTime += gameTime.ElapsedGameTime.Milliseconds;
            // With 16 ms frames, 496 accumulated becomes 512, a search runs, and 12 carries over,
            // so searches stay on a steady 500 ms rhythm.
            if (_curCheckForTargetTime >= CHECK_FOR_TARGET_TIME)
            {
                _curCheckForTargetTime = _curCheckForTargetTime - CHECK_FOR_TARGET_TIME; // Keeps leftover time for next check

                CheckForTarget(map);
            }
                
            // Only IDLE and ANGRY have behaviour here; any other state does nothing each frame.
            switch (AIState)
            {
                case AIState.IDLE:
                    UpdateAI_Idle(gameTime, map);
                    break;

                case AIState.ANGRY:
                    UpdateAI_Angry(gameTime, map);
                    break;
            }
        }

        /// <summary>
        /// Any target switches to ANGRY at once. Without one, every LongRandomActionDelay
        /// milliseconds the IDLE action is reasserted if some other action is current.
        /// </summary>
        void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            if (Target != null)
            {
                PerformAction(LivingEntityAction.STATE_CHANGE_ANGRY);
            }
            else
            {
                _curActionDelay += gameTime.ElapsedGameTime.Milliseconds;
                if (_curActionDelay >= LongRandomActionDelay)
                {
                    _curActionDelay = 0;
                    if (_curLivingEntityAction != LivingEntityAction.IDLE)
                        PerformAction(LivingEntityAction.IDLE);
                }
            }
        }

        /// <summary>
        /// With no target, the IDLE action also sets AIState back to IDLE.
        /// </summary>
        void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            if(Target == null)
            {
                PerformAction(LivingEntityAction.IDLE);
                return;
            }

            // A new spit is chosen only when no transition is running and no spit is playing, so
            // each spit finishes first. Once a spit completes and idle resumes, the next frame
            // picks again, so the Pupa fires repeatedly while a target stays on its facing side.
            if (!_animationPlayer.Transitioning)
            {
                if (_animationPlayer.CurrentAnimation != "spitForward" && _animationPlayer.CurrentAnimation != "spitDown")
                {
                    // Four cases follow, by hanging and flip; each fires only when the target's X
                    // lies on the facing side. Upright and unflipped: angles strictly between 45
                    // and 180 give forward, all others down.
                    if (!_isRotated)
                    {
                        if (!_isFlipped)
                        {
                            if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
                            {
                                float angle = GeomUtils.getAimAngleDeg(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y);
                                if (angle < 180f && angle > 45)
                                    PerformAction(LivingEntityAction.ATTACK_FORWARD);
                                else
                                    PerformAction(LivingEntityAction.ATTACK_DOWN);
                            }
                        }
                        else
                        {
                            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                            {
                                float angle = GeomUtils.getAimAngleDeg(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y);
                                // Upright and flipped: the angle is wrapped into 0..360, so -100
                                // becomes 260. Over 315 spits down, over 180 up to 315 spits
                                // forward, and 180 or below fires nothing.
                                if (angle < 0)
                                    angle += 360;
                                else if (angle > 360)
                                    angle -= 360;
                                if (angle > 180f)
                                {
                                    if (angle > 315)
                                        PerformAction(LivingEntityAction.ATTACK_DOWN);
                                    else
                                        PerformAction(LivingEntityAction.ATTACK_FORWARD);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_isFlipped)
                        {
                            if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
                            {
                                float angle = GeomUtils.getAimAngleDeg(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y);
                                // Hanging and flipped: below 180 only; over 135 spits down,
                                // otherwise forward.
                                if (angle < 180)
                                {
                                    if (angle > 135)
                                        PerformAction(LivingEntityAction.ATTACK_DOWN);
                                    else
                                        PerformAction(LivingEntityAction.ATTACK_FORWARD);
                                }
                            }
                        }
                        else
                        {
                            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
                            {
                                float angle = GeomUtils.getAimAngleDeg(CurGlobalCenter.X, CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y);
                                // Hanging and unflipped: after wrapping, over 180 and under 225
                                // spits down, 225 or more forward, and 180 or below fires nothing.
                                if (angle < 0)
                                    angle += 360;
                                else if (angle > 360)
                                    angle -= 360;
                                if (angle > 180)
                                {
                                    if (angle < 225)
                                        PerformAction(LivingEntityAction.ATTACK_DOWN);
                                    else
                                        PerformAction(LivingEntityAction.ATTACK_FORWARD);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A flinch is shown only while the transition into it runs; once it settles, the
        /// persistent animation resumes.
        /// </summary>
        void UpdateAll(GameTime gameTime, Map map)
        {
            if (!_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation == "flinch")
            {
                ContinuePersistentAnimation();
            }
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            // Only a body already playing "fall" reacts to landing on its bottom side. Hitting the
            // ground then switches it to the lying death pose.
            if(collidedSide == BoxSide.BOTTOM && !_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation == "fall")
            {
                PlayPersistentAnimation("deathFall", .125f);
            }
        }

        /// <summary>
        /// Rotation by pi turns the rig upside down. FLYING is the movement state Drop later resets
        /// to NORMAL before the fall.
        /// </summary>
        public override void Hang()
        {
            Rotation = (float)Math.PI;
            _animationOffsetY = 3;
            _isRotated = true;
            MovementState = MovementState.FLYING;
        }

        public void Drop()
        {
            // Kills the Pupa first if it is still alive. StartDeath runs the DIE action, and the
            // fall animation set below then replaces that death animation.
            if (!Dying)
            {
                Health = 0;
                StartDeath();
            }
            // Velocity is zeroed so the fall starts from rest.
            VelX = 0;
            VelY = 0;
            MovementState = MovementState.NORMAL;
            PlayPersistentAnimation("fall", .125f);
        }

        /// <summary>
        /// Picks the nearest player that is a valid target, within ViewRange and in line of sight,
        /// on the facing side. The facing side is right when upright and unflipped or hanging and
        /// flipped, otherwise left.
        /// </summary>
        void CheckForTarget(Map map)
        {
            if (Target != null)
            {
                if (!Target.IsValidTarget())
                    Target = null;
            }
                
            PlayerEntity closestTarget = null;
            // Zero is never compared on its own, because the null check on closestTarget accepts
            // the first candidate.
            float closestDistance = 0;
            foreach (PlayerEntity playerEntity in map.Players)
            {
                if(playerEntity.IsValidTarget() && GeomUtils.isWithin(playerEntity.CurGlobalCenter, CurGlobalCenter, ViewRange) && map.IsLineOfSight(CurGlobalCenter, playerEntity.CurGlobalCenter, null))
                {
                    float distance = GeomUtils.distance(playerEntity.CurGlobalCenter.X, playerEntity.CurGlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y);
                    if (!_isRotated)
                    {
                        if (!IsFlipped)
                        {
                            if (playerEntity.CurGlobalCenter.X > CurGlobalCenter.X && (closestTarget == null || distance < closestDistance))
                            {
                                closestTarget = playerEntity;
                                closestDistance = distance;
                            }
                        }
                        else
                        {
                            if (playerEntity.CurGlobalCenter.X < CurGlobalCenter.X && (closestTarget == null || distance < closestDistance))
                            {
                                closestTarget = playerEntity;
                                closestDistance = distance;
                            }
                        }
                    }
                    else
                    {
                        if (IsFlipped)
                        {
                            if (playerEntity.CurGlobalCenter.X > CurGlobalCenter.X && (closestTarget == null || distance < closestDistance))
                            {
                                closestTarget = playerEntity;
                                closestDistance = distance;
                            }
                        }
                        else
                        {
                            if (playerEntity.CurGlobalCenter.X < CurGlobalCenter.X)
                            {
                                if (closestTarget == null || distance < closestDistance)
                                {
                                    closestTarget = playerEntity;
                                    closestDistance = distance;
                                }
                            }
                        }
                    }
                }
            }

            // Target is replaced even with null, so a player who leaves view, loses line of sight
            // or moves behind is dropped at the next search.
            Target = closestTarget;
        }
        
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.IDLE:
                    // Idle is not restarted if it is already persistent, so repeated IDLE actions
                    // do not reset it.
                    if(_persistentAnimation != "idle")
                        PlayPersistentAnimation("idle", .25f);
                    AIState = AIState.IDLE;
                    break;

                case LivingEntityAction.FALL:
                    break;

                case LivingEntityAction.ATTACK_FORWARD:
                    PlayAnimationOnce("spitForward", 1.5f, 1f);
                    break;

                case LivingEntityAction.ATTACK_DOWN:
                    PlayAnimationOnce("spitDown", 1.5f, 1f);
                    break;
                    
                // Becoming angry changes only the AI state; attacks are then chosen each frame by
                // UpdateAI_Angry.
                case LivingEntityAction.STATE_CHANGE_ANGRY:
                    if (_persistentAnimation != "idle")
                        PlayPersistentAnimation("idle", .25f);
                    AIState = AIState.ANGRY;
                    break;

                // Marks the Pupa dying, starts the corpse timer and matches animation speed to the
                // simulation speed. The death animation depends on hanging: deathCeiling leads to
                // Drop through the keyframe handler.
                case LivingEntityAction.DIE:
                    Dying = true;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    Health = 0;
                    isMoving = false;
                    _animationPlayer.PlaySpeedMultiplier = _simulationSpeed;
                    if(_isRotated)
                        PlayAnimationOnce("deathCeiling", .25f);
                    else
                        PlayAnimationOnce("deathFloor", .25f);
                    break;
                    
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        void SpitAtTarget(DynamicEntity target)
        {
            // Projectiles are created only when not connected to a remote server. The local side
            // spawns the spit and then sends it to remote clients.
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                Vector2 nodulePosition = GetGlobalBonePosition("pupa_nodule", new Vector2(-6, 6));

                // 90 degrees is added here, and after conversion to degrees it is subtracted
                // again. The direction is therefore the plain aim angle: 0.5 rad becomes 2.07 rad,
                // 118.6 degrees, then 28.6 degrees.
                float angle = GeomUtils.getAimAngleRad(nodulePosition.X, nodulePosition.Y, target.CurGlobalCenter.X, target.CurGlobalCenter.Y) + (float)GeomUtils.DegreeToRadian(90);
                float spitSpeed = 20f;
                Vector2 initialSpitVelocity = GeomUtils.angleDegToVector((GeomUtils.RadianToDegree(angle)) - 90) * spitSpeed;
                PupaSpit spit = new PupaSpit(nodulePosition.X, nodulePosition.Y, initialSpitVelocity, this);
                EntityHandler.AddTopProjectile(_map, spit);
                SteamNetworkServer.SendProjectileFromCreature(spit, true);
            }
        }
        
        /// <summary>
        /// A flinch needs a hit larger than a fifth of MaxHealth; with 100 MaxHealth, 20 damage
        /// does not flinch but 21 does. It is also skipped while dying, transitioning or already
        /// flinching.
        /// </summary>
        public override void Damaged(float damage, Vector2 collisionPoint, Bone bone)
        {
            if (!Dying && !_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation != "flinch" && damage > MaxHealth/5f)
            {
                _animationPlayer.PlaySpeedMultiplier = _simulationSpeed;
                _animationPlayer.TransitionToAnimation("flinch", .1f);
            }
        }
        
        protected override void StartDeath()
        {
            base.StartDeath();
            // The base death logic runs first, then the DIE action picks the death animation.
            PerformAction(LivingEntityAction.DIE);
        }
        
        /// <summary>
        /// Collect attributes and store them in template/xml.
        /// </summary>
        /// <param name="xmlWriter"></param>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            
            // Concatenating the bool writes "True" or "False", which Boolean.Parse in
            // ReadXMLAttributes accepts.
            xmlWriter.WriteStartAttribute("Hanging");
            xmlWriter.WriteString("" + _isRotated);
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement livingEntityXMLData)
        {
            base.ReadXMLAttributes(livingEntityXMLData);

            // A missing attribute leaves _isRotated unchanged.
            if(livingEntityXMLData.Attribute("Hanging") != null)
                _isRotated = Boolean.Parse(livingEntityXMLData.Attribute("Hanging").Value);

            // Hang applies the upside-down rotation, offset and movement state that the flag alone
            // does not set.
            if (_isRotated)
                Hang();
        }

        /// <summary>
        /// Collect relevant data and send to remote clients.
        /// </summary>
        /// <param name="binWriter"></param>
        public override void NetworkSerialize(BinaryWriter binWriter)
        {
            // The field order and types must match NetworkDeserialize exactly: ID, X, Y, flip,
            // direction, hanging.
            binWriter.Write(LivingEntityID);
            binWriter.Write(X);
            binWriter.Write(Y);

            binWriter.Write(IsFlipped);
            binWriter.Write(Direction);
            binWriter.Write(_isRotated);
        }
        
        /// <summary>
        /// Receive and format data from server.
        /// </summary>
        /// <param name="inmsg"></param>
        protected override void NetworkDeserialize(BinaryReader inmsg)
        {
            LivingEntityID = inmsg.ReadInt32();
            X = inmsg.ReadSingle();
            Y = inmsg.ReadSingle();

            IsFlipped = inmsg.ReadBoolean();
            Direction = inmsg.ReadInt32();
            _isRotated = inmsg.ReadBoolean();

            // The received hanging flag also needs the pose Hang applies.
            if (_isRotated)
                Hang();

            // PooBrain stops Update from running the AI, so the client copy only mirrors state
            // sent by the server.
            PooBrain = true;
        }
    }
}
