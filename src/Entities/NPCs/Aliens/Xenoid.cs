/*
 * Implements a hostile rigged alien mob that wanders, prays near xenolith prefabs, leaves through
 * a timed recall, can teleport beside its target, and dies through a staged visual sequence.
 * Update drives the mob each frame. It advances the teleport effect, the recall and dissolve
 * timers, and the death-sprite fade and mask. Then, unless the mob is dying, it runs melee,
 * awareness and, on the host only, the AI state dispatch. AI states pick actions through
 * PerformAction, and PerformActionHelper turns each action into facing, animation and timer
 * changes, while keyframe events react when animations finish. The armor state set by SetArmored
 * is the one extra value written to XML and sent over the network.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Demina;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.NPCs.Aliens {
    internal class Xenoid : RiggedMob {
        private int _curLostTargetTime;
        /// <summary>
        /// Armor flag stored as 1 or 0 rather than a bool; it is the value written by
        /// WriteXMLAttributes and tested by NetworkSerialize.
        /// </summary>
        protected int _armored;
        private int _pIDDeath;
        private int _deathParticleTime;
        private int _timeTillPort;
        /// <summary>
        /// Set when the "die" animation completes; from then on Update fades the rig out, the
        /// static death sprite in, and later crops it away.
        /// </summary>
        protected bool _deathSpriteFadeIn;
        /// <summary>
        /// Fade progress from 0 to 1, rising by 0.5 per second, so the crossfade takes 2 seconds;
        /// DrawInWorld multiplies the rig colour by one minus this value.
        /// </summary>
        protected float _deathSpriteFadeInPercent;
        /// <summary>
        /// Region of the xenoid texture atlas used for the static death sprite; its width and
        /// height also bound the crumble mask.
        /// </summary>
        protected TextureBounds _staticDeathSpriteBounds;
        protected Texture2D _xenoidTexture;

        protected static int MIN_TIME_BETWEEN_TELEPORT_MS = 5000;
        private static int MAX_LOST_TARGET_TIME = 120000;

        /// <summary>
        /// Uniform draw scale of the rig, shrunk during the dissolve in Update.
        /// </summary>
        private float _scale = 1f;
        private int _maxTimeTillPort = 2000;
        private static string _textureDictionaryPath = "Animations/Xenoid/xenoidDict";
        private bool _doMaskRemove;
        /// <summary>
        /// Pixels cropped from the top of the static death sprite; it grows at 25 per second once
        /// _doMaskRemove is set.
        /// </summary>
        protected float _maskHeight;
        private int _removeParticleID;
        /// <summary>
        /// Milliseconds since _timeAtLastSeenTarget, recomputed on each idle AI tick and compared
        /// against 15000 to trigger a recall.
        /// </summary>
        protected double _timeSinceLastSeenTarget;

        private string lastActionString = "";
        private double _recallParticleTime;
        private int _pIDRecall;
        /// <summary>
        /// When true, an idle xenoid that has gone 15 seconds without seeing a target starts
        /// BURROW_ESCAPE.
        /// </summary>
        protected bool _recallsWhenLosesTarget = true;
        /// <summary>
        /// Wall-clock time from DateTime.Now, not game time, so the 15 second recall threshold
        /// keeps counting by real time.
        /// </summary>
        protected DateTime _timeAtLastSeenTarget;

        /// <summary>
        /// Active teleport effect, or null; Update advances it each frame and drops it when it dies
        /// or when this mob is dying or dead.
        /// </summary>
        protected TeleportFX _teleportFX;
        protected double _timeSinceLastTeleport;
        protected double _timeSinceLastTeleportAttemptMS;
        /// <summary>
        /// Set by either surprise action; a praying xenoid with this flag switches to FLEEING.
        /// </summary>
        protected bool _spooked;

        /// <summary>
        /// Destination prepared by DoTeleportToTarget and consumed by FXReached; it holds
        /// Vector2.Zero until a teleport has been prepared.
        /// </summary>
        private Vector2 _teleportPosition = Vector2.Zero;

        /// <summary>
        /// Draw offset of the static death sprite relative to DisplayPos when unflipped; the
        /// flipped variant below is used when IsFlipped is true.
        /// </summary>
        protected Vector2 _deathSpriteOffset = new Vector2(0f, 0f);

        protected Vector2 _flippedDeathSpriteOffset = new Vector2(0f, 0f);

        /// <summary>
        /// The base always gets a fixed 32 by 91 box and 12f, whatever width, height and jumpHeight
        /// are passed in.
        /// </summary>
        public Xenoid(string name, int width, int height, int jumpHeight) : base(name, 32, 91, 12f) {
            // LoadAnimations is virtual and runs here before any subclass constructor body.
            // StartAnimation("idle") right after it needs an "idle" entry among the loaded
            // animations.
            LoadAnimations();
            StartAnimation("idle");
            PlayPersistentAnimation("idle", 0.25f);
            DynamicEntityType = DynamicEntityType.XENOID;
            BoundingRadiusRough = 200;
            _important = true;
            // The unarmored collision point sits 23 pixels down the front forearm texture;
            // SetArmored rebuilds this list.
            var xenoidForearmFront = new BoneCollisionPoint {
                BoneName = "xenoid_forearm_front",
                CollisionPointTextureOffset = new Vector2(-4f, 23f)
            };

            BoneCollisionPoints.Add(xenoidForearmFront);
            // Touching the player does nothing at first; DamagedByEntity turns player collision on
            // once the local player hurts this xenoid.
            _collidesWithPlayer = false;
            _playerCollisionBoneNames.Add("xenoid_stomach");
            EyeOffset = new Vector2(0f, -50f);
            HostileToPlayer = true;
            ViewRange = 800;
            HasFallDamage = false;
            // Each persistent particle effect gets its own ID once, here, and Update reuses that
            // ID on every frame it triggers the effect.
            _pIDDeath = ParticleHandler.GetNextParticleID();
            // The atlas texture and the death placeholder region are both taken from the same
            // dictionary, so DrawInWorld draws the death sprite from _xenoidTexture.
            TextureDictionary textureDictionary = ContentHandler.getTextureDictionary(_textureDictionaryPath);
            _xenoidTexture = textureDictionary.Texture;
            _staticDeathSpriteBounds = textureDictionary.TextureCollection["xenoid_scout_death_placeholder"];
            _removeParticleID = ParticleHandler.GetNextParticleID();
            _pIDRecall = ParticleHandler.GetNextParticleID();
            _timeAtLastSeenTarget = DateTime.Now;
            _deathSpriteOffset = new Vector2(-16f, 6f);
            _flippedDeathSpriteOffset = new Vector2(-28f, 6f);
            SetBestiaryScale(1f);
            SetBestiaryOffset(0, 10);
        }

        protected override void HitLivingEntity(LivingEntity livingEntity, float damageModifier) {
            base.HitLivingEntity(livingEntity, damageModifier);
            // After the base applies a hit, CollisionsEnabled is switched off, so the xenoid stops
            // colliding until something else turns it back on.
            CollisionsEnabled = false;
        }

        //No friendly fire allowed with other xenoids.
        public override void DamagedByTouch(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier, DamageType damageType, Bone bone, string boneName) {
            // The check runs before the base call, so a xenoid damager causes no damage and none
            // of the base touch handling.
            if (entityDamager.DynamicEntityType == DynamicEntityType.XENOID) {
                return;
            }
            base.DamagedByTouch(entityDamager, damage, collisionPoint, criticalMultiplier, damageType, bone, boneName);
        }

        /// <summary>
        /// The keys added here are the names PerformActionHelper and the keyframe handler compare
        /// against; subclasses override this to supply other clips under the same keys.
        /// </summary>
        protected virtual void LoadAnimations() {
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_walk"));
            AddAnimation("run", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_run"));
            AddAnimation("jump", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_jump"));
            AddAnimation("land", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_land"));
            AddAnimation("melee_light", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_meleeAtkLight"));
            AddAnimation("melee_heavy", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_meleeAtkHeavy"));
            AddAnimation("ranged", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_rangedAtk"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_death"));
            AddAnimation("recall", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_recall"));
            AddAnimation("backjumpIntoRanged", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_BackJumpIntoRangedAtk-rough"));
        }

        protected override void StartDeath() {
            base.StartDeath();
            // The base death start runs first, then the DIE action is queued, whose "die"
            // animation later fires the animationComplete that starts the death-sprite fade.
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }

        //Setting whether or not the Xenoid is armored. More operations if set true, less if false.
        public virtual void SetArmored(bool armored) {
            // All three drop lists and the collision points are cleared first, so calling this
            // more than once replaces the previous setup instead of adding to it.
            DropsTypes.Clear();
            DropsMinMax.Clear();
            DropsChance.Clear();
            // Both branches get the same drops; the arguments 1, 3 and 0, 1 are passed for alloy
            // and dynamo, each with 1f.
            AddDrop(InventoryItemType.XENOID_ALLOY_BROKEN, 1, 3, 1f);
            AddDrop(InventoryItemType.XENOID_DYNAMO_BROKEN, 0, 1, 1f);
            BoneCollisionPoints.Clear();
            BoneCollisionPoint xenoidForearmFront;
            if (armored) {
                // Armored values are a flat reduction of 15, 200 health and max health, and 40
                // melee damage. The unarmored branch below resets the reduction and damage but
                // leaves health as it was.
                DamageReductionFlat = 15f;
                Health = 200f;
                MaxHealth = 200f;
                _armored = 1;
                // Fourteen bones are reskinned with scout textures; the unarmored branch removes
                // every override at once through ClearBoneTextureOverrides.
                _animationPlayer.AddBoneTextureOverride("xenoid_head", "xenoid_scout_head");
                _animationPlayer.AddBoneTextureOverride("xenoid_foot_front", "xenoid_scout_foot");
                _animationPlayer.AddBoneTextureOverride("xenoid_foot_back", "xenoid_scout_foot");
                _animationPlayer.AddBoneTextureOverride("xenoid_forearm_front", "xenoid_scout_forearm");
                _animationPlayer.AddBoneTextureOverride("xenoid_forearm_back", "xenoid_scout_forearm");
                _animationPlayer.AddBoneTextureOverride("xenoid_pelvis", "xenoid_scout_pelvis");
                _animationPlayer.AddBoneTextureOverride("xenoid_ribcage", "xenoid_scout_ribcage");
                _animationPlayer.AddBoneTextureOverride("xenoid_stomach", "xenoid_scout_stomach");
                _animationPlayer.AddBoneTextureOverride("xenoid_thigh_front", "xenoid_scout_thigh");
                _animationPlayer.AddBoneTextureOverride("xenoid_thigh_back", "xenoid_scout_thigh");
                _animationPlayer.AddBoneTextureOverride("xenoid_upperarm_front", "xenoid_scout_upperarm");
                _animationPlayer.AddBoneTextureOverride("xenoid_upperarm_back", "xenoid_scout_upperarm");
                _animationPlayer.AddBoneTextureOverride("xenoid_lowerleg_front", "xenoid_scout_upperleg");
                _animationPlayer.AddBoneTextureOverride("xenoid_lowerleg_back", "xenoid_scout_upperleg");
                // The armored forearm carries three hit points at 68, 43 and 23 pixels down its
                // texture, against one at 23 when unarmored.
                xenoidForearmFront = new BoneCollisionPoint {
                    BoneName = "xenoid_forearm_front",
                    CollisionPointTextureOffset = new Vector2(-4f, 68f)
                };

                BoneCollisionPoints.Add(xenoidForearmFront);
                xenoidForearmFront = new BoneCollisionPoint {
                    BoneName = "xenoid_forearm_front",
                    CollisionPointTextureOffset = new Vector2(-4f, 43f)
                };

                BoneCollisionPoints.Add(xenoidForearmFront);
                xenoidForearmFront = new BoneCollisionPoint {
                    BoneName = "xenoid_forearm_front",
                    CollisionPointTextureOffset = new Vector2(-4f, 23f)
                };
                BoneCollisionPoints.Add(xenoidForearmFront);
                _meleeDamage = 40f;
                return;
            }
            DamageReductionFlat = 0f;
            _armored = 0;
            _animationPlayer.ClearBoneTextureOverrides();
            xenoidForearmFront = new BoneCollisionPoint {
                BoneName = "xenoid_forearm_front",
                CollisionPointTextureOffset = new Vector2(-4f, 23f)
            };

            BoneCollisionPoints.Add(xenoidForearmFront);
            _meleeDamage = 20f;
        }

        private Tile GetTileStandingOn() {
            // Samples the point at the horizontal centre of the box, 5 pixels below the feet, so
            // the tile found is the one just under the mob.
            Vector2 footPosition = new Vector2(X + Width / 2, Y + Height + 5f);
            IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(footPosition.X, footPosition.Y);
            return _map.GetTileUnsafe(tileLocAtPoint.X, tileLocAtPoint.Y);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            // The base handler is skipped while dying, but the "step" and "animationComplete"
            // handling below still runs during the death animation.
            if (_animationPlayer.CurrentAnimation != "die") {
                base.KeyframeTriggerEvent(sender, e);
            }
            if (e.TriggerString == "step") {
              // Same foot point as GetTileStandingOn, kept here to place the grass particles.
              var footPosition = new Vector2(X + Width / 2, Y + Height + 5f);
                Tile tileStandingOn = GetTileStandingOn();

                // Grass only kicks up while running; it spawns 15 pixels ahead of the foot in the
                // facing direction and 5 pixels up.
                if (!tileStandingOn.IsAir() && tileStandingOn.CoveringType == CoveringType.GRASS && _animationPlayer.CurrentAnimation == "run") {
                    if (Direction == 1) {
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/grass_kickup", new Vector2(footPosition.X + 15f, footPosition.Y - 5f), ParticleDepth.UNDER_LIGHTING);
                    } else {
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/grass_kickup", new Vector2(footPosition.X - 15f, footPosition.Y - 5f), ParticleDepth.UNDER_LIGHTING);
                    }
                }

                LivingEntityStatusEffects.steppedThisFrame = true;
                AudioHandler.PlayStep(this, tileStandingOn);
            }

            // Only "animationComplete" continues: the end of "die" starts the death fade, and the
            // end of "surprise" switches the AI to FLEEING.
            if (e.TriggerString != "animationComplete") {
                return;
            }
            if (_animationPlayer.CurrentAnimation == "die") {
                _deathSpriteFadeIn = true;
                return;
            }
            if (_animationPlayer.CurrentAnimation != "surprise") {
                return;
            }
            AIState = AIState.FLEEING;
        }

        public override void CollidedHard(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint) {
            base.CollidedHard(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            if (Dying) {
                return;
            }
            // LAND fires only when hitting the floor after being airborne with a previous downward
            // speed above 6. Recall and both backjump-shoot actions are excluded so the landing
            // does not cut them off.
            if (_curLivingEntityAction != LivingEntityAction.BURROW_ESCAPE && collidedSide == BoxSide.BOTTOM && _wasInAir && _lastVel.Y > 6f && _curLivingEntityAction != LivingEntityAction.BACKJUMP_RIGHT_SHOOT_LEFT && _curLivingEntityAction != LivingEntityAction.BACKJUMP_LEFT_SHOOT_RIGHT) {
                PerformAction(LivingEntityAction.LAND, 1000, 1000);
            }
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);
            // Dropping the effect here stops a pending teleport from finishing once the mob is
            // dying or dead.
            if (Dying || IsDead) {
                _teleportFX = null;
            }
            if (_teleportFX != null) {
                _teleportFX.Update(gameTime);
                if (_teleportFX.IsDead) {
                    _teleportFX = null;
                }
            }
            // Set to 3000 by BURROW_ESCAPE. Each frame subtracts elapsed milliseconds and emits
            // the recall particle at the feet, and reaching zero marks the mob dead. At 60 frames
            // per second that is about 180 frames.
            if (_recallParticleTime > 0.0) {
                _recallParticleTime -= gameTime.ElapsedGameTime.TotalMilliseconds;
                ParticleHandler.TriggerManagedPersistent(_pIDRecall, "ParticleEffects/spell_recall", new Vector2(X + Width / 2, Y + Height), ParticleDepth.OVER_LIGHTING);
                if (_recallParticleTime <= 0.0) {
                    IsDead = true;
                }
            }
            _timeTillPort -= gameTime.ElapsedGameTime.Milliseconds;
            // The dissolve runs only once _timeTillPort has counted to zero or below and while
            // _deathParticleTime is positive. The scale falls by a third per second, so it goes
            // from 1 to about 0 in 3 seconds.
            if (_timeTillPort <= 0 && _deathParticleTime > 0) {
                _deathParticleTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (_deathParticleTime <= 0) {
                    IsDead = true;
                }
                if (_scale >= 0f) {
                    _scale -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 3f;
                }
                ParticleHandler.TriggerManagedPersistent(_pIDDeath, "ParticleEffects/xenolith_death_particleWIP", CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            }
            // Death sequence: the crossfade reaches 1 after 2 seconds, then the inherited
            // _timeTillDeath counts down in seconds. Only when it drops below zero is it clamped
            // and mask removal started, so a value already at zero never starts the crop.
            if (_deathSpriteFadeIn) {
                _deathSpriteFadeInPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 2f;
                if (_deathSpriteFadeInPercent >= 1f) {
                    _deathSpriteFadeInPercent = 1f;
                    if (_timeTillDeath > 0f) {
                        _timeTillDeath -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                        if (_timeTillDeath < 0f) {
                            _timeTillDeath = 0f;
                            _doMaskRemove = true;
                        }
                    }
                }
                // The mask grows 25 pixels per second; a 100 pixel tall sprite would take 4
                // seconds. The mob is marked dead when the mask passes the sprite height.
                if (_doMaskRemove) {
                    _maskHeight += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 25f;
                    if (_maskHeight > _staticDeathSpriteBounds.Location.Height) {
                        _maskHeight = _staticDeathSpriteBounds.Location.Height;
                        IsDead = true;
                    }
                    float entityLoopOffset = _map.DetermineEntityLoopOffsetX(this);
                    Vector2 deathSpriteOffset = new Vector2(-16f, 6f);
                    // The crumble particle is centred horizontally on the sprite and follows the
                    // crop edge, 4 pixels below the current mask height.
                    Vector2 particlePosition = new Vector2(entityLoopOffset + DisplayPos.X + deathSpriteOffset.X + _staticDeathSpriteBounds.Location.Width / 2, DisplayPos.Y + deathSpriteOffset.Y + _maskHeight + 4f);
                    ParticleHandler.TriggerManagedPersistent(_removeParticleID, "ParticleEffects/xenoid_death_crumble_mockup", particlePosition, ParticleDepth.OVER_LIGHTING);
                }
            }
            // Everything above runs even while dying. The teleport clocks, melee, awareness and AI
            // below stop once death starts.
            if (Dying) {
                return;
            }
            _timeSinceLastTeleport += gameTime.ElapsedGameTime.TotalMilliseconds;
            _timeSinceLastTeleportAttemptMS += gameTime.ElapsedGameTime.TotalMilliseconds;
            UpdateMelee(gameTime);
            UpdateAwareness(gameTime);
            // AI decisions are made only on the host; other peers still run melee and awareness
            // locally.
            if (NetworkUtils.IsHost) {
                UpdateWithAI(gameTime);
            }
            UpdateAll(gameTime, map);
        }

        protected override void UpdateWithAI(GameTime gameTime) {
            base.UpdateWithAI(gameTime);
            // Walking into a blocked side sets the resume timer to its desired value, so the next
            // idle or praying tick chooses a new action at once instead of pushing against the
            // wall.
            if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT && !_canMoveLeft) {
                _timeTillResumeInAction = _desiredTimeTillResumeInAction;
            }
            if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT && !_canMoveRight) {
                _timeTillResumeInAction = _desiredTimeTillResumeInAction;
            }
            // While DisruptTime is positive, no AI state runs; LAND sets 200 and BURROW_ESCAPE
            // sets 10000.
            if (DisruptTime > 0) {
                return;
            }
            switch (AIState) {
                case AIState.IDLE:
                    UpdateAI_Idle(gameTime, _map);
                    break;
                case AIState.ANGRY:
                    UpdateAI_Angry(gameTime, _map);
                    break;
                case AIState.FLEEING:
                    UpdateAI_Fleeing(gameTime, _map);
                    break;
                case AIState.PRAYING:
                    UpdateAI_Praying(gameTime, _map);
                    break;
            }
        }

        private void UpdateAI_Fleeing(GameTime gameTime, Map map) {
            // Starts the recall only once; after that the recall timer in Update removes the mob,
            // unless a later action resets _recallParticleTime to zero.
            if (_curLivingEntityAction != LivingEntityAction.BURROW_ESCAPE) {
                PerformAction(LivingEntityAction.BURROW_ESCAPE, 10000, 10000);
            }
        }

        protected virtual void UpdateAI_Idle(GameTime gameTime, Map map) {
            // Recomputed from wall-clock time on every idle tick.
            TimeSpan ts = DateTime.Now - _timeAtLastSeenTarget;
            _timeSinceLastSeenTarget = ts.TotalMilliseconds;
            _desiredTimeTillResumeInAction = 2000;
            // Any target switches to ANGRY and primes the resume timer, so the angry logic can act
            // on its first tick.
            if (Target != null) {
                AIState = AIState.ANGRY;
                _timeTillResumeInAction = _desiredTimeTillResumeInAction;
                return;
            }
            var flag = true;
            // On an edge that is not a cliff, a new action is chosen only when _frustrated is set.
            if (IsOnEdge && !IsOnCliff) {
                flag = false;
            }
            // A new action is chosen when the resume timer reaches its 2000 target, when either
            // side is blocked, or when frustrated. The timer is then zeroed so the next choice
            // waits again.
            if ((flag && (_timeTillResumeInAction >= _desiredTimeTillResumeInAction || !_canMoveLeft || !_canMoveRight)) || _frustrated) {
                _timeTillResumeInAction = 0;
                if (_recallsWhenLosesTarget && _timeSinceLastSeenTarget > 15000.0 && _curLivingEntityAction != LivingEntityAction.BURROW_ESCAPE) {
                    PerformAction(LivingEntityAction.BURROW_ESCAPE, 10000, 10000);
                    return;
                }
                // Next(3) gives 0, 1 or 2 with equal chance: stand idle, walk left or walk right.
                // The two time arguments are 1000 and 4000, and the action is not restarted if it
                // is already the current one.
                switch (MathUtils.random.Next(3)) {
                    case 0:
                        if (_curLivingEntityAction != LivingEntityAction.IDLE) {
                            PerformAction(LivingEntityAction.IDLE, 1000, 4000);
                        }
                        break;
                    case 1:
                        if (_curLivingEntityAction != LivingEntityAction.WALK_LEFT) {
                            PerformAction(LivingEntityAction.WALK_LEFT, 1000, 4000);
                        }
                        break;
                    case 2:
                        if (_curLivingEntityAction != LivingEntityAction.WALK_RIGHT) {
                            PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 4000);
                        }
                        break;
                }
            }
        }

        protected virtual void UpdateAI_Praying(GameTime gameTime, Map map) {
            // Nothing is decided while the surprise animation plays or is being transitioned to.
            // After it, _spooked sends the mob into FLEEING.
            if (_animationPlayer.CurrentAnimation == "surprise" || _animationPlayer.TransitionAnimation == "surprise") {
                return;
            }
            if (_spooked) {
                AIState = AIState.FLEEING;
                return;
            }
            if (Target != null) {
                AIState = AIState.ANGRY;
                _timeTillResumeInAction = _desiredTimeTillResumeInAction;
                return;
            }
            var needsToBeAMove = true;
            if (IsOnEdge && !IsOnCliff) {
                needsToBeAMove = false;
            }
            if ((needsToBeAMove && (_timeTillResumeInAction >= _desiredTimeTillResumeInAction || !_canMoveLeft || !_canMoveRight)) || _frustrated) {
                _timeTillResumeInAction = 0;
                StaticPrefab closestNearbyEgg = null;
                var closestNearbyDistance = float.MaxValue;
                // Unless the debug view is open, any player within 400 pixels startles the xenoid.
                // A player to its right gives SURPRISE_LEFT, which turns it to face right toward
                // the player.
                if (!GameInput.DebugOpen) {
                    foreach (PlayerEntity _playerEntity in _map.Players) {
                        if (GeomUtils.isWithin(CurGlobalCenter, _playerEntity.CurGlobalCenter, 400f)) {
                            if (CurGlobalCenter.X < _playerEntity.CurGlobalCenter.X) {
                                PerformAction(LivingEntityAction.SURPRISE_LEFT, 2000, 2000);
                            } else {
                                PerformAction(LivingEntityAction.SURPRISE_RIGHT, 2000, 2000);
                            }
                            return;
                        }
                    }
                }
                // Picks the nearest xenolith prefab in the current chunk's nearby list that is
                // within 2000 pixels and in line of sight; having none means the xenoid flees.
                foreach (StaticPrefab staticPrefab in CurChunk.NearbyStaticPrefabs) {
                    if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOLITH && GeomUtils.isWithin(CurGlobalCenter, staticPrefab.GlobalCenter, 2000f)) {
                        if (_map.IsLineOfSight(CurGlobalCenter, staticPrefab.GlobalCenter)) {
                            float distance = GeomUtils.distance(CurGlobalCenter, staticPrefab.GlobalCenter);
                            if (closestNearbyEgg == null || distance < closestNearbyDistance) {
                                closestNearbyEgg = staticPrefab;
                                closestNearbyDistance = distance;
                            }
                        }
                    }
                }
                if (closestNearbyEgg == null) {
                    AIState = AIState.FLEEING;
                    return;
                }
                // Farther than 125 pixels, it walks toward the prefab. Within 125, it prays facing
                // it. If the wanted action is already running, nothing changes.
                if (GeomUtils.distance(CurGlobalCenter, closestNearbyEgg.GlobalCenter) > 125f) {
                    if (CurGlobalCenter.X > closestNearbyEgg.GlobalCenter.X) {
                        if (_curLivingEntityAction != LivingEntityAction.WALK_LEFT) {
                            PerformAction(LivingEntityAction.WALK_LEFT, 500, 500);
                            return;
                        }
                    } else if (_curLivingEntityAction != LivingEntityAction.WALK_RIGHT) {
                        PerformAction(LivingEntityAction.WALK_RIGHT, 500, 500);
                        return;
                    }
                } else {
                    if (CurGlobalCenter.X > closestNearbyEgg.GlobalCenter.X) {
                        if (_curLivingEntityAction != LivingEntityAction.PRAY_LEFT) {
                            PerformAction(LivingEntityAction.PRAY_LEFT, 1000, 1000);
                            return;
                        }
                    } else if (_curLivingEntityAction != LivingEntityAction.PRAY_RIGHT) {
                        PerformAction(LivingEntityAction.PRAY_RIGHT, 1000, 1000);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Empty at this level; subclasses supply the angry behaviour.
        /// </summary>
        protected virtual void UpdateAI_Angry(GameTime gameTime, Map map) { }

        /// <summary>
        /// Requires a non-null Target. Both teleport clocks are reset at the start, so a failed
        /// attempt still counts as a teleport for timing.
        /// </summary>
        protected void DoTeleportToTarget() {
            _timeSinceLastTeleportAttemptMS = 0;
            _timeSinceLastTeleport = 0;
            // Puts the mob's bottom level with the target's bottom, centred on it horizontally;
            // left and right then leave a 25 pixel gap on each side. Example: a 32 wide target at
            // X 1000 gives a left X of 943 (right edge at 975) and a right X of 1057.
            var targetLoc = new Vector2(Target.Pos.X + Target.Width / 2, Target.Pos.Y + Target.Height - Height);
            Vector2 left = targetLoc + new Vector2(-(Target.Width / 2 + Width + 25), 0f);
            Vector2 right = targetLoc + new Vector2(Target.Width / 2 + 25, 0f);
            bool fitsLeft = false;
            bool fitsRight = false;
            if (_map.CanEntityFitPrecise(this, left)) {
                fitsLeft = true;
            }
            if (_map.CanEntityFitPrecise(this, right)) {
                fitsRight = true;
            }
            Vector2 teleportLoc = Vector2.Zero;
            // When both sides fit, a coin flip chooses, and the mob always faces the target: left
            // side means Direction 1, right side means -1. If neither fits, teleportLoc stays
            // Vector2.Zero.
            if (fitsLeft && fitsRight) {
                teleportLoc = left;
                Direction = 1;
                if (MathUtils.random.NextDouble() < 0.5) {
                    teleportLoc = right;
                    Direction = -1;
                }
            } else if (fitsLeft && !fitsRight) {
                teleportLoc = left;
                Direction = 1;
            } else if (fitsRight && !fitsLeft) {
                teleportLoc = right;
                Direction = -1;
            }
            // Scans down from half a tile below the planned feet, up to 10 rows, across Width/32
            // columns, and lands on the first non-walkable tile. Example: Y 500 and Height 91 give
            // row (500+91+16)/32 = 18, so Y becomes 18*32-91 = 485. With no ground in 10 rows, Y
            // is kept.
            int startTileX = (int)(teleportLoc.X / 32f);
            int startTileY = (int)((teleportLoc.Y + Height + 16f) / 32f);
            int widthInTiles = Width / 32;
            bool foundGround = false;
            for (int i = 0; i < 10; i++) {
                for (int j = 0; j < widthInTiles; j++) {
                    if (!_map.IsTileWalkable(startTileX + j, startTileY + i)) {
                        teleportLoc.Y = (startTileY + i) * 32 - Height;
                        foundGround = true;
                        break;
                    }
                }
                if (foundGround) {
                    break;
                }
            }
            // Vector2.Zero here means no side fit. A tile path from the current tile to the
            // target's centre tile must exist, and that path is handed to TeleportFX; with no
            // path, nothing is stored or started.
            if (teleportLoc != Vector2.Zero) {
                var targetTile = new IntPoint((int)(Target.Pos.X + Target.Width / 2) / 32, (int)(Target.Pos.Y + Target.Height / 2) / 32);
                var path = _map.FindTilePath(new IntPoint(CurTile.X, CurTile.Y), targetTile);
                if (path != null) {
                    _teleportPosition = teleportLoc;
                    _teleportFX = new TeleportFX(CurGlobalCenter, path, this);
                    // The mob idles while the effect plays; the actual move happens later in
                    // FXReached.
                    PerformAction(LivingEntityAction.IDLE, 100, 100);
                }
            }
        }

        /// <summary>
        /// Carries out the move prepared by DoTeleportToTarget. It spawns an impact at the old
        /// centre, teleports to _teleportPosition, spawns an impact at the new centre (position
        /// plus half the size), then starts the TELEPORT action.
        /// </summary>
        public void FXReached() {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_homeward_impact", CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            _map.Teleport(this, _teleportPosition);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_homeward_impact", _teleportPosition + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
            PerformAction(LivingEntityAction.TELEPORT, 100, 100);
        }

        private void UpdateAll(GameTime gameTime, Map map) {
            // Keeps the persistent animation going after a "flinch" has fully played, so the
            // flinch does not freeze on its last frame.
            if (!Dying && !_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation == "flinch") {
                ContinuePersistentAnimation();
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            float entityLoopOffset = _map.DetermineEntityLoopOffsetX(this);
            Vector2 deathSpriteOffset = _deathSpriteOffset;
            if (IsFlipped) {
                deathSpriteOffset = _flippedDeathSpriteOffset;
            }
            // Begin is called here, so the batch must not already be between Begin and End. The
            // scissor rectangle is saved first and restored afterwards so other drawing is not
            // clipped.
            if (_deathSpriteFadeIn) {
                Vector2 spriteDrawableLoc = new Vector2(entityLoopOffset + DisplayPos.X + deathSpriteOffset.X, DisplayPos.Y + deathSpriteOffset.Y);
                Rectangle curScissor = spriteBatch.GraphicsDevice.ScissorRectangle;
                // The crop moves the rectangle's top down by _maskHeight and shortens it by the
                // same amount, so the death sprite disappears from the top down.
                var screenRect = new Rectangle((int)spriteDrawableLoc.X, (int)spriteDrawableLoc.Y, _staticDeathSpriteBounds.Location.Width, _staticDeathSpriteBounds.Location.Height);
                screenRect.Y += (int)_maskHeight;
                screenRect.Height -= (int)_maskHeight;
                Rectangle screenIntersection = SpaceGame.GetCamera().GetScreenIntersection(screenRect);
                // An empty intersection means the sprite is off screen or fully cropped, and then
                // nothing is drawn.
                if (screenIntersection.Width > 0 && screenIntersection.Height > 0) {
                    spriteBatch.GraphicsDevice.ScissorRectangle = screenIntersection;
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, SpaceGame.GetCamera().get_transformation());
                    SpriteEffects flipXEffect = SpriteEffects.None;
                    if (IsFlipped) {
                        flipXEffect = SpriteEffects.FlipHorizontally;
                    }
                    spriteBatch.Draw(_xenoidTexture, spriteDrawableLoc, _staticDeathSpriteBounds.Location, Color.White, 0f, Vector2.Zero, Vector2.One, flipXEffect, 0f);
                    spriteBatch.End();
                    spriteBatch.GraphicsDevice.ScissorRectangle = curScissor;
                }
            }
            // The rig is drawn with alpha one minus the fade percent, so it vanishes as the death
            // sprite appears. ReversedDirection inverts the flip used for it.
            if (!IsDead) {
                var flip = IsFlipped;
                if (ReversedDirection) {
                    flip = !flip;
                }
                _animationPlayer.Draw(spriteBatch, new Vector2(entityLoopOffset + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY), flip, false, _rotation, Color.White * (1f - _deathSpriteFadeInPercent), new Vector2(_scale, _scale), SpaceGame.GetCamera().get_transformation());
            }
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction) {
            // Every action clears the recall countdown, so any action after BURROW_ESCAPE cancels
            // the removal that Update would otherwise perform.
            _recallParticleTime = 0.0;
            lastActionString = "UNDEFINED";
            switch (livingEntityAction) {
                // Left actions set Direction -1 with IsFlipped false, and right actions set
                // Direction 1 with IsFlipped true, so an unflipped rig faces left.
                case LivingEntityAction.LIGHT_MELEE_LEFT:
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    PlayAnimationOnce("melee_light");
                    return;
                case LivingEntityAction.LIGHT_MELEE_RIGHT:
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    PlayAnimationOnce("melee_light");
                    return;
                case LivingEntityAction.HEAVY_MELEE_LEFT:
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    PlayAnimationOnce("melee_heavy");
                    return;
                case LivingEntityAction.HEAVY_MELEE_RIGHT:
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    PlayAnimationOnce("melee_heavy");
                    return;
                case LivingEntityAction.LAND:
                    isMoving = false;
                    // The transition runs only if a "land" clip is loaded. DisruptTime 200 pauses
                    // the AI briefly, and the resume timer is primed for an immediate new choice
                    // afterwards.
                    if (_animationPlayer.animations.ContainsKey("land")) {
                        _animationPlayer.TransitionToAnimation("land", 0.1f);
                    }
                    DisruptTime = 200;
                    _timeTillResumeInAction = _desiredTimeTillResumeInAction;
                    return;
                case LivingEntityAction.BURROW_ESCAPE:
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("recall", 0.25f);
                    // Making "recall" the persistent animation keeps it looping for the 3000 ms
                    // recall countdown. DisruptTime 10000 holds off the AI meanwhile, and the base
                    // handler still runs for this action.
                    _persistentAnimation = "recall";
                    _recallParticleTime = 3000.0;
                    DisruptTime = 10000;
                    base.PerformActionHelper(livingEntityAction);
                    return;
                case LivingEntityAction.PRAY_LEFT:
                    isMoving = false;
                    Direction = -1;
                    IsFlipped = false;
                    // The transition is started only if "pray" is neither current nor in progress,
                    // so repeated pray actions do not restart it; the persistent animation keeps
                    // it looping.
                    if (_animationPlayer.CurrentAnimation != "pray" && _animationPlayer.TransitionAnimation != "pray") {
                        _animationPlayer.TransitionToAnimation("pray", _defaultTransitionTime);
                    }
                    _persistentAnimation = "pray";
                    return;
                case LivingEntityAction.PRAY_RIGHT:
                    isMoving = false;
                    Direction = 1;
                    IsFlipped = true;
                    if (_animationPlayer.CurrentAnimation != "pray" && _animationPlayer.TransitionAnimation != "pray") {
                        _animationPlayer.TransitionToAnimation("pray", _defaultTransitionTime);
                    }
                    _persistentAnimation = "pray";
                    return;
                // SURPRISE_RIGHT is chosen when the player is to the left, so the mob turns left
                // (Direction -1). Both surprise actions set _spooked, which later sends it to
                // FLEEING.
                case LivingEntityAction.SURPRISE_RIGHT:
                    isMoving = false;
                    Direction = -1;
                    IsFlipped = false;
                    if (_animationPlayer.CurrentAnimation != "surprise" && _animationPlayer.TransitionAnimation != "surprise") {
                        _animationPlayer.TransitionToAnimation("surprise", _defaultTransitionTime);
                    }
                    _spooked = true;
                    break;
                case LivingEntityAction.SURPRISE_LEFT:
                    isMoving = false;
                    Direction = 1;
                    IsFlipped = true;
                    if (_animationPlayer.CurrentAnimation != "surprise" && _animationPlayer.TransitionAnimation != "surprise") {
                        _animationPlayer.TransitionToAnimation("surprise", _defaultTransitionTime);
                    }
                    _spooked = true;
                    return;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    return;
            }
        }

        protected override int GetBoneCritLevel(Bone bone, string boneName) {
            // A head bone gives crit level 2 and anything else, including a null bone, gives 1.
            // With GetCritMultiplier that means a factor of 2 for head hits and 1 otherwise.
            if (bone != null && bone.Name == "xenoid_head") {
                return 2;
            }
            return 1;
        }

        protected override float GetCritMultiplier(int critLevel) {
            switch (critLevel) {
                // Level 0 maps to 0, 1 to 1 and 2 to 2; any other level falls back to 1.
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
        /// Empty so the base drop setup is replaced; the drop table is filled by SetArmored.
        /// </summary>
        protected override void InitializeDrops() {}

        public override void DamagedByEntity(DynamicEntity entityDamager) {
            // Skipped on a client connected to a remote server, so only the host or a local game
            // retargets. Player collision is enabled only when the damager is the local player
            // entity.
            if (!NetworkUtils.IsConnectedToRemoteServer) {
                PissedOffBy(entityDamager);
                Target = entityDamager;
                if (Target == SpaceGame._playerEntity) {
                    _collidesWithPlayer = true;
                }
            }
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);
            // Written after the base attributes as "Armored", 1 or 0, in invariant culture.
            xmlWriter.WriteStartAttribute("Armored");
            xmlWriter.WriteString(_armored.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);
            try {
                // Only the value 1 applies armor, and 0 leaves the current state. A missing
                // attribute makes Attribute return null and .Value throw, and a bad number throws
                // in Parse. Both are caught and logged, and the base attributes stay as read.
                if (int.Parse(itemXMLData.Attribute("Armored").Value, CultureInfo.InvariantCulture) == 1) {
                    SetArmored(true);
                }
            } catch (Exception e) {
                Logger.WriteLine(e.ToString());
                Logger.Echo(e.ToString());
            }
        }

        public override void NetworkSerialize(System.IO.BinaryWriter binWriter) {
            base.NetworkSerialize(binWriter);
            // Appended after the base fields as a bool; NetworkDeserialize must read it in the
            // same place after the base data.
            binWriter.Write(_armored == 1);
        }

        protected override void NetworkDeserialize(System.IO.BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);
            var flag = inmsg.ReadBoolean();
            // Only true applies armor; false does not undo an armor state set earlier.
            if (flag) {
                SetArmored(true);
            }
        }
    }
}
