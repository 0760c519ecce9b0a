/*
 * Defines a ground mob whose host-side AI wanders while idle. Once it has a target, it picks by
 * horizontal distance between kicking, a tongue lash, a butt slam that scatters stones, or walking
 * closer. PerformActionHelper turns each chosen action into an animation, and the animation's
 * keyframe triggers (slam, tongueEmerge, tongueRetract) drive the stones and the tongue's extend
 * and retract phases. Update advances the tongue on every peer, tracing its tip to stop at walls
 * or hurt the first creature it touches, and DrawInWorld renders it from three shared textures.
 * The tongue's aim angle travels with the tongue actions over the network so clients extend it the
 * same way.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// Hostile mob that kicks, slams its butt into the ground and lashes out with its tongue.
    /// </summary>
    class Leaper : RiggedMob
    {
        #region Constructors

        public Leaper()
            : base("Leaper", 46, 118, 12f)
        {
            _livingEntityType = LivingEntityType.LEAPER;

            #region Initialize animations

            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Leaper/leaper_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Leaper/leaper_walk"));
            AddAnimation("kick", ContentHandler.GetAnimation("Animations/Mobs/Leaper/leaper_kick"));
            AddAnimation("buttslam", ContentHandler.GetAnimation("Animations/Mobs/Leaper/leaper_buttSlam"));
            AddAnimation("teabag", ContentHandler.GetAnimation("Animations/Mobs/Leaper/leaper_teabag"));
            AddAnimation("tongueAttack", ContentHandler.GetAnimation("Animations/Mobs/Leaper/leaper_tongueAtk"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Leaper/leaper_death"));

            StartAnimation("idle");

            #endregion

            // ReversedDirection is set here; PerformActionHelper pairs facing right with IsFlipped
            // true and facing left with IsFlipped false.
            ReversedDirection = true;
            // fp is assigned before it is copied into _speed, so _speed starts at 0.25.
            fp = 0.25f;
            _speed = fp;

            BoundingRadiusRough = 256;

            _animationOffsetX += 23;
            _animationOffsetY += 54;

            // The head and jaw bones are registered as critical-hit bones.
            _critBoneNames.Add("leaper_head");
            _critBoneNames.Add("leaper_jaw");

            #region Collision points

            // The front foot and the tongue tip are registered as bone collision points; the
            // tongue tip point is shifted 15 units left in texture space.
            BoneCollisionPoint collisionPoints = new BoneCollisionPoint();
            collisionPoints.BoneName = "leaper_foot_front";
            collisionPoints.CollisionPointTextureOffset = new Vector2(0, 0);
            BoneCollisionPoints.Add(collisionPoints);

            collisionPoints = new BoneCollisionPoint();
            collisionPoints.BoneName = "leaper_tongue_tip";
            collisionPoints.CollisionPointTextureOffset = new Vector2(-15, 0);
            BoneCollisionPoints.Add(collisionPoints);

            #endregion

            TextureDictionary dict = ContentHandler.getTextureDictionary(_textureDictionaryPath);

            // The rig's own tongue bones are hidden because DrawInWorld draws the tongue itself,
            // stretched between the base bone and _tongueTipPosition.
            Hide(_tongueBaseBoneName);
            Hide(_tongueCenterBoneName);
            Hide(_tongueEndBoneName);

            // The bounds and the sheet are static and shared by every Leaper. Because only the
            // base bounds are tested for null, the first instance constructed loads all four
            // values and later instances reuse them.
            if (_tongueBaseTextureBounds == null)
            {
                _tongueBaseTextureBounds = dict.TextureCollection[_tongueBaseTextureName];
                _tongueCenterTextureBounds = dict.TextureCollection[_tongueCenterTextureName];
                _tongueEndTextureBounds = dict.TextureCollection[_tongueEndTextureName];
                _texture = dict.Texture;
            }

            ViewRange = 1000;
            HasFallDamage = false;
            HostileToPlayer = true;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs the base handling first. A slam trigger spawns the impact effect and stones, while
        /// tongueEmerge and tongueRetract switch the flag that Update uses to extend or pull back
        /// the tongue.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);
            if (e.TriggerString == "slam")
            {
                Vector2 buttPos = GetGlobalBonePosition("leaper_buttcheek_back", Vector2.Zero);
                // The impact effect is placed 15 units below the back buttcheek bone.
                ParticleHandler.TriggerManagedOnce("ParticleEffects/buttSlam_impact", buttPos + new Vector2(0, 15), ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);

                // Scatter stones alternately to the left and to the right
                for (int i = 0; i < 6; i++)
                {
                    // Each angle starts as a random offset in [-π/8, π/8). Even indices then
                    // subtract 3π/8 and odd indices add it, giving three stones in [-π/2, -π/4)
                    // and three in [π/4, π/2), alternating between the two sides.
                    float angle = (float)(MathUtils.random.NextDouble() * (Math.PI / 4) - Math.PI / 8);
                    if (i % 2 == 0)
                    {
                        angle -= (float)(Math.PI * 3 / 8);
                    }
                    else
                    {
                        angle += (float)(Math.PI * 3 / 8);
                    }
                    EmitBullet(_map, buttPos, angle);
                }
            }
            else if (e.TriggerString == "tongueEmerge")
            {
                _tongueEmerging = true;
            }
            else if (e.TriggerString == "tongueRetract")
            {
                _tongueEmerging = false;
            }
        }

        /// <summary>
        /// Spawns one stone 16 units above pos, moving along the direction from the given angle
        /// scaled by 16, with this Leaper passed as its owner.
        /// </summary>
        private void EmitBullet(Map map, Vector2 pos, float rotation)
        {
            Vector2 velocity = GeomUtils.angleRadToVector(rotation) * 16f;
            ProjectileStone stone = new ProjectileStone(pos.X, pos.Y - 16, velocity, this);
            EntityHandler.AddBottomProjectile(map, stone);
        }

        /// <summary>
        /// Every kill yields one Leaper skin; a joint is added with probability 0.35 per call.
        /// </summary>
        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.LEAPER_SKIN, 1, 1, 1f);
            if (MathUtils.random.NextDouble() < 0.35)
            {
                AddDrop(InventoryItemType.LEAPER_JOINT, 1, 1, 1f);
            }
        }
        #endregion

        #region Update and draw methods

        /// <summary>
        /// Runs the base update first and stops there while dying. The tongue section runs on every
        /// peer so clients animate it from the synced angle, while only the host runs the AI that
        /// chooses actions.
        /// </summary>
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (Dying)
            {
                return;
            }

            UpdateAwareness(gameTime);
            UpdateMelee(gameTime);

            #region Tongue

            // The tongue is simulated only while the tongueAttack animation plays; its direction
            // of motion depends on _tongueEmerging, which keyframe triggers, walls and hits
            // switch.
            if (_animationPlayer.CurrentAnimation == "tongueAttack")
            {
                Vector2 tongueBase = GetGlobalBonePosition(_tongueBaseBoneName, Vector2.Zero);
                // Elapsed seconds scale the tongue speed: at 1600 units per second, an update of
                // about 16.7 ms extends the tongue about 26.7 units.
                float elapsedSeconds = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);

                if (_tongueEmerging)
                {
                    Vector2 tongueDirection = GeomUtils.angleRadToVector(_tongueAngleToTarget);
                    _tongueLength += elapsedSeconds * TONGUE_SPEED_PER_SECOND;
                    // The tip lies _tongueLength along the fixed aim angle from the current base
                    // bone, so the tongue follows the mouth if the body moves while keeping its
                    // aim.
                    _tongueTipPosition = tongueBase + tongueDirection * _tongueLength;

                    // Gather everything the tongue could hit
                    List<LivingEntity> potentialVictims = new List<LivingEntity>();
                    // Candidates are the other mobs in the current chunk, plus all players, whose
                    // rough bounding radius contains the new tip and that have line of sight from
                    // the tongue base. The per-point tests below run only against this short list.
                    if (_curChunk != null)
                    {
                        foreach (LivingEntity mob in _curChunk.Mobs)
                        {
                            if (mob != this
                                && mob.IsWithinRoughBoundingRadius(_tongueTipPosition)
                                && _map.IsLineOfSight(tongueBase, mob.CurGlobalCenter, null, false))
                            {
                                potentialVictims.Add(mob);
                            }
                        }
                    }
                    foreach (PlayerEntity player in _map.Players)
                    {
                        if (player.IsWithinRoughBoundingRadius(_tongueTipPosition)
                            && _map.IsLineOfSight(tongueBase, player.CurGlobalCenter, null, false))
                        {
                            potentialVictims.Add(player);
                        }
                    }

                    // Trace the path of the tongue tip since last update
                    if (GeomUtils.isWithin(_lastTongueTipPosition, _tongueTipPosition, 500))
                    {
                        // The tip's path since the last update is walked point by point on a
                        // Bresenham line, so a fast tongue cannot skip past a thin victim or wall.
                        // The path is not traced when the two tips are not within 500 units of
                        // each other.
                        foreach (IntPoint point in GeomUtils.bresenham2d((int)_lastTongueTipPosition.X, (int)_lastTongueTipPosition.Y, (int)_tongueTipPosition.X, (int)_tongueTipPosition.Y))
                        {
                            Vector2 pointPos = new Vector2(point.X, point.Y);
                            // The first non-walkable point ends extension, so the tongue turns
                            // back at walls instead of passing through them.
                            if (!_map.IsPointWalkable(pointPos))
                            {
                                _tongueEmerging = false;
                                break;
                            }

                            foreach (LivingEntity victim in potentialVictims)
                            {
                                // The first victim found at a point takes 30 half-pierce touch
                                // damage and extension ends. The outer loop then breaks too, so
                                // one extension hits at most one victim.
                                if (victim.IsAtPointSemiOptimized(pointPos))
                                {
                                    victim.DamagedByTouch(this, 30, pointPos, 1f, DamageType.HALF_PIERCE, null, null);
                                    _tongueEmerging = false;
                                    break;
                                }
                            }

                            if (!_tongueEmerging)
                            {
                                break;
                            }
                        }
                    }

                    // Stored on every extending update, even when tracing was skipped, so the next
                    // trace starts from this tip.
                    _lastTongueTipPosition = _tongueTipPosition;
                }
                else
                {
                    // Retraction shortens the tongue at the same speed and clamps at zero; once
                    // the length is zero, the tip is pinned to the base bone.
                    if (_tongueLength > 0)
                    {
                        Vector2 tongueDirection = GeomUtils.angleRadToVector(_tongueAngleToTarget);
                        _tongueLength -= elapsedSeconds * TONGUE_SPEED_PER_SECOND;
                        if (_tongueLength < 0)
                        {
                            _tongueLength = 0;
                        }
                        _tongueTipPosition = tongueBase + tongueDirection * _tongueLength;
                    }
                    else
                    {
                        _tongueTipPosition = tongueBase;
                    }
                }
            }

            #endregion

            if (NetworkUtils.IsHost)
            {
                UpdateWithAI(gameTime);
            }
        }

        /// <summary>
        /// Runs only on the host; after the base AI update it dispatches to the idle or angry
        /// routine according to AIState.
        /// </summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);

            #region Handle barriers in the way

            if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT && !_canMoveLeft)
            {
                // When the current walk is blocked, fn is set to fm so the next fn >= fm test in
                // the AI routines passes at once and a new action is picked.
                fn = fm;
            }
            if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT && !_canMoveRight)
            {
                fn = fm;
            }

            #endregion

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

        /// <summary>
        /// Spotting a target always switches the AI to ANGRY.
        /// </summary>
        protected override void FoundTarget(DynamicEntity foundTarget)
        {
            base.FoundTarget(foundTarget);

            if (AIState != AIState.ANGRY)
            {
                AIState = AIState.ANGRY;
            }
        }
        #endregion

        #region AI methods

        /// <summary>
        /// AI used when idle.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="map"></param>
        private void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            // Wandering is suppressed while IsOnEdge is set, unless IsOnCliff is also set.
            bool shouldWander = true;
            if (IsOnEdge && !IsOnCliff)
            {
                shouldWander = false;
            }

            // Each time fn reaches fm, a new action is rolled. The mob idles with probability
            // 0.35; otherwise it walks left half the time if left is open, else walks right if
            // right is open. Left therefore wins 0.65 × 0.5 = 0.325 of rolls. If nothing applies,
            // fn is still reset and no new action starts.
            if (shouldWander && fn >= fm)
            {
                fn = 0;

                // Idle
                if (MathUtils.random.NextDouble() < 0.35)
                {
                    PerformAction(LivingEntityAction.IDLE, 1000, 2000);
                }
                // Move left
                else if (MathUtils.random.NextDouble() < 0.5 && _canMoveLeft)
                {
                    PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
                }
                // Move right
                else if (_canMoveRight)
                {
                    PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
                }
            }
        }

        /// <summary>
        /// AI used when angry.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="map"></param>
        private void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            // Losing the target returns the mob to IDLE and disables collisions, but only once fn
            // has reached fm.
            if (Target == null && fn >= fm)
            {
                CollisionsEnabled = false;
                AIState = AIState.IDLE;
                return;
            }
            if (Target != null && fn >= fm)
            {
                fn = 0;

                // Distance is measured along X only, from the mob's center to targetX, which is
                // the target's horizontal center by default.
                float targetX = Target.X + Target.Width / 2;
                bool targeted = false;
                // For a dying player, targetX moves 160 units beyond the side the player faces,
                // for example X - 160 when facing left. Setting targeted makes the in-range
                // response a teabag instead of a kick.
                if (Target.Dying && Target is PlayerEntity)
                {
                    PlayerEntity player = Target as PlayerEntity;
                    if (player.FacingLeft)
                    {
                        targetX = Target.X - 160;
                    }
                    else
                    {
                        targetX = Target.X + 160 + player.Width;
                    }
                    targeted = true;
                }

                float distance = GeomUtils.distance(X + Width / 2, 0, targetX, 0);
                // Distance bands: below 35 it moves away, from 35 to under 100 it kicks or
                // teabags, from 100 to under 300 it picks a tongue lash or a butt slam, and at 300
                // or more it walks toward targetX. For example, a distance of 150 lands in the
                // tongue-or-slam band.
                if (distance < 300)
                {
                    if (distance < 100)
                    {
                        if (distance < 35)
                        {
                            if (targetX > CurGlobalCenter.X)
                            {
                                if (_canMoveRight && _curLivingEntityAction != LivingEntityAction.WALK_LEFT)
                                {
                                    PerformAction(LivingEntityAction.WALK_LEFT, 1000, 1000);
                                }
                            }
                            else
                            {
                                if (_canMoveLeft && _curLivingEntityAction != LivingEntityAction.WALK_RIGHT)
                                {
                                    PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 1000);
                                }
                            }
                        }
                        else
                        {
                            if (targeted)
                            {
                                PerformAction(LivingEntityAction.TEABAG, 3000, 3000);
                            }
                            else
                            {
                                // Kick direction uses the target's actual center, not targetX.
                                if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
                                {
                                    PerformAction(LivingEntityAction.ATTACK_RIGHT, 1000, 1000);
                                }
                                else
                                {
                                    PerformAction(LivingEntityAction.ATTACK_LEFT, 1000, 1000);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Next(2) returns 0 or 1, so the tongue lash and the butt slam are equally
                        // likely.
                        int attackChoice = MathUtils.random.Next(2);
                        if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
                        {
                            if (attackChoice == 0)
                            {
                                // The aim angle is computed from the tongue base to the target's
                                // center before PerformAction. The later tongue updates, drawing
                                // and network serialization all read _tongueAngleToTarget.
                                Vector2 tongueBase = GetGlobalBonePosition(_tongueBaseBoneName, Vector2.Zero);
                                _tongueAngleToTarget = GeomUtils.getAimAngleRad(tongueBase.X, tongueBase.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y);
                                PerformAction(LivingEntityAction.TONGUE_RIGHT, 1000, 1000);
                            }
                            else
                            {
                                PerformAction(LivingEntityAction.BUTTSLAM, 2000, 2000);
                            }
                        }
                        else
                        {
                            if (attackChoice == 0)
                            {
                                Vector2 tongueBase = GetGlobalBonePosition(_tongueBaseBoneName, Vector2.Zero);
                                _tongueAngleToTarget = GeomUtils.getAimAngleRad(tongueBase.X, tongueBase.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y);
                                PerformAction(LivingEntityAction.TONGUE_LEFT, 1000, 1000);
                            }
                            else
                            {
                                PerformAction(LivingEntityAction.BUTTSLAM, 2000, 2000);
                            }
                        }
                    }
                }
                else
                {
                    // Walk actions are issued only when the mob is not already walking that way,
                    // so an ongoing walk is not restarted each cycle.
                    if (targetX > CurGlobalCenter.X)
                    {
                        if (_canMoveRight && _curLivingEntityAction != LivingEntityAction.WALK_RIGHT)
                        {
                            PerformAction(LivingEntityAction.WALK_RIGHT, 250, 250);
                        }
                    }
                    else
                    {
                        if (_canMoveLeft && _curLivingEntityAction != LivingEntityAction.WALK_LEFT)
                        {
                            PerformAction(LivingEntityAction.WALK_LEFT, 250, 250);
                        }
                    }
                }
            }
        }

        #endregion

        #region Network methods

        /// <summary>
        /// Appends the tongue aim angle after the base action data for tongue actions only, so
        /// clients draw the tongue at the host's angle.
        /// </summary>
        public override void NetworkSerializeCurrentAction(BinaryWriter outmsg)
        {
            base.NetworkSerializeCurrentAction(outmsg);
            if (_curLivingEntityAction == LivingEntityAction.TONGUE_LEFT || _curLivingEntityAction == LivingEntityAction.TONGUE_RIGHT)
            {
                outmsg.Write(_tongueAngleToTarget);
            }
        }

        /// <summary>
        /// Reads the action as one byte and then, for tongue actions, the float angle before
        /// performing it. The angle is therefore set before the tongue starts, and these reads must
        /// stay in step with what the host writes.
        /// </summary>
        public override void NetworkDeserializeCurrentAction(BinaryReader inmsg)
        {
            LivingEntityAction action = (LivingEntityAction)inmsg.ReadByte();
            if (action == LivingEntityAction.TONGUE_LEFT || action == LivingEntityAction.TONGUE_RIGHT)
            {
                _tongueAngleToTarget = inmsg.ReadSingle();
            }
            PerformAction(action, 0, 0);
        }

        #endregion

        #region Action methods

        /// <summary>
        /// Maps each action to a facing and an animation with a 0.25 blend. Kicks and tongue lashes
        /// stop movement and set Direction and IsFlipped; butt slam and teabag keep the current
        /// facing; any other action goes to the base class.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                #region Kick

                case LivingEntityAction.ATTACK_LEFT:
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("kick", 0.25f);
                    break;
                case LivingEntityAction.ATTACK_RIGHT:
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("kick", 0.25f);
                    break;

                #endregion

                #region Tongue

                case LivingEntityAction.TONGUE_LEFT:
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("tongueAttack", 0.25f);
                    // The tip and last tip start at the base bone with zero length, so the first
                    // trace begins at the mouth instead of where the previous lash ended.
                    _lastTongueTipPosition = _tongueTipPosition = GetGlobalBonePosition(_tongueBaseBoneName, Vector2.Zero);
                    _tongueLength = 0;
                    break;
                case LivingEntityAction.TONGUE_RIGHT:
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("tongueAttack", 0.25f);
                    _lastTongueTipPosition = _tongueTipPosition = GetGlobalBonePosition(_tongueBaseBoneName, Vector2.Zero);
                    _tongueLength = 0;
                    break;

                #endregion

                #region Butt slam

                case LivingEntityAction.BUTTSLAM:
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("buttslam", 0.25f);
                    break;

                #endregion

                #region Teabag

                case LivingEntityAction.TEABAG:
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("teabag", 0.25f);
                    break;

                #endregion

                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        /// <summary>
        /// Starting death also performs the DIE action, which PerformActionHelper passes to the
        /// base class.
        /// </summary>
        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
        #endregion

        #region Drawing methods

        /// <summary>
        /// While the tongueAttack animation plays, the tongue is drawn in its own sprite batch with
        /// the camera transform, before the base draw.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (_animationPlayer.CurrentAnimation == "tongueAttack")
            {
                Vector2 tongueBase = GetGlobalBonePosition(_tongueBaseBoneName, Vector2.Zero);
                // The middle section is stretched along X so its texture width covers the
                // base-to-tip distance; for example, a 320-unit tongue over a 32-pixel section
                // gives scale 10.
                float tongueScaleX = GeomUtils.distance(tongueBase.X, tongueBase.Y, _tongueTipPosition.X, _tongueTipPosition.Y) / _tongueCenterTextureBounds.Location.Width;
                float rotation = _tongueAngleToTarget - MathHelper.PiOver2;

                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                spriteBatch.Draw(_texture, tongueBase, _tongueBaseTextureBounds.Location, Color.White, rotation, _tongueBaseTextureBounds.Origin, Vector2.One, SpriteEffects.None, 0f);
                spriteBatch.Draw(_texture, tongueBase, _tongueCenterTextureBounds.Location, Color.White, rotation, _tongueCenterTextureBounds.Origin, new Vector2(tongueScaleX, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(_texture, _tongueTipPosition, _tongueEndTextureBounds.Location, Color.White, rotation, _tongueEndTextureBounds.Origin, Vector2.One, SpriteEffects.None, 0f);
                spriteBatch.End();
            }

            base.DrawInWorld(spriteBatch);
        }
        #endregion

        #region Member fields

        /// <summary>
        /// Per-instance tongue state: the aim angle set by the AI or the network, whether the
        /// tongue is extending, its current length, and the tip positions of this and the previous
        /// update used for path tracing.
        /// </summary>
        private float _tongueAngleToTarget;
        private bool _tongueEmerging;
        private float _tongueLength;
        private Vector2 _tongueTipPosition = Vector2.Zero;
        private Vector2 _lastTongueTipPosition = Vector2.Zero;

        /// <summary>
        /// Static names and bounds shared by all Leapers; the bone names locate tongue parts on the
        /// rig and the texture names select regions of the shared sheet.
        /// </summary>
        private static string _textureDictionaryPath = "Animations/Mobs/Leaper/leaperDict";

        private static string _tongueBaseBoneName = "leaper_tongue_base";
        private static string _tongueBaseTextureName = "leaper_tongue_base";
        private static TextureBounds _tongueBaseTextureBounds = null;

        private static string _tongueCenterBoneName = "leaper_tongue_section";
        private static string _tongueCenterTextureName = "leaper_tongue_section";
        private static TextureBounds _tongueCenterTextureBounds = null;

        private static string _tongueEndBoneName = "leaper_tongue_tip";
        private static string _tongueEndTextureName = "leaper_tongue_tip";
        private static TextureBounds _tongueEndTextureBounds = null;

        /// <summary>
        /// Speed of both tongue extension and retraction, in world units per second.
        /// </summary>
        private static float TONGUE_SPEED_PER_SECOND = 1600f;

        private static Texture2D _texture = null;
        #endregion
    }
}
