/*
 * Moves a projectile each update along its velocity and works out what it strikes: static prefabs,
 * players, mobs, inventory items, then tiles. Update counts down the lifetime and applies gravity,
 * then gathers nearby candidates by rough radius. It walks a Bresenham line from the previous
 * floored position to the next position and hands each hit to HitStaticPrefab, HitLivingEntity,
 * HitItem or Collided; if nothing is hit, the projectile moves straight to the next position or
 * goes through the physics tile and slope resolver. Damage ranges and armor piercing come from
 * per-name balance settings read in the constructors, and a sticky projectile stops moving once
 * attached. After movement, rotation follows velocity and a fading trail of past positions feeds
 * the motion blur.
 */
using System;
using System.Collections.Generic;
using Demina;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Spriter;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using Microsoft.Xna.Framework;
using ProjectMercury.Renderers;

namespace SignsOfLife.Entities
{
    internal class Projectile : DynamicEntity 
    {
        /// <summary>
        /// When set, each Update adds LightGravityVal * GravityMod to the vertical velocity before
        /// the next position is computed; for example 0.45 * 1 = 0.45 per update.
        /// </summary>
        protected bool NoticesGravity;
        public bool _isColliding;
        /// <summary>
        /// Floored position at the start of the current Update; it is the first point of the
        /// Bresenham path, so the swept segment begins where the projectile was, not where it is
        /// going.
        /// </summary>
        protected int lastX;
        protected int lastY;
        private Color _color = new Color(255, 255, 255);
        private bool _harmsPlayers = true;
        private bool _harmsMobs = true;
        private bool _harmsItems = true;

        /// <summary>
        /// Lifetimes are in milliseconds and are counted down by HandleLifetime; a LifeTime of zero
        /// or less never expires.
        /// </summary>
        public int MaxLifeTime = 2500;
        public int LifeTime = 2500;

        public DamageType DamageType = DamageType.PHYSICAL;

        public Rectangle _spriteBounds;

        public List<LivingEntityType> _ignoreLivingEntityTypes = new List<LivingEntityType>();

        private ProjectileType _projectileType;

        public ProjectileMaterial ProjectileMaterial = ProjectileMaterial.CARDBOARD;
    
        public float GravityMod = 1f;
        public float LightGravityVal = 0.45f;

        /// <summary>
        /// Damage bounds are read from balance settings by name; when both stay zero, hits still
        /// stop the projectile but no damage call is made.
        /// </summary>
        private float _minDamage;
        private float _maxDamage;

        /// <summary>
        /// Not read or written by the methods here; sticking is tracked by _isSticky and _isStuck.
        /// </summary>
        private bool _stuckToEntity;

        public bool HarmsOwner;
        public bool OnlyCheckTarget;

        /// <summary>
        /// Number of Bresenham points skipped between tests; 2 tests path indices 0, 3, 6 and so
        /// on, trading accuracy for speed.
        /// </summary>
        protected int _skipPixels;

        /// <summary>
        /// Extra offsets added to each path point when testing rigged targets, which widens the hit
        /// shape of the projectile.
        /// </summary>
        protected List<Vector2> _additionalCollisionOffsets = new List<Vector2>();

        /// <summary>
        /// Mobs of this DynamicEntityType are left out of the candidates in Update, along with
        /// GRASS.
        /// </summary>
        public DynamicEntityType _ignoreFamily = DynamicEntityType.NULL;

        /// <summary>
        /// The static prefab that fired this projectile; Update leaves it out of the candidates so
        /// the shot does not hit its own source.
        /// </summary>
        protected StaticPrefab _spOwner;

        public bool Bounces;
        private int LastTileX;
        private int LastTileY;
    
        public float GunDamageModifier = 1f;

        public float ArmorPiercingFlat;
        public float ArmorPiercingPercent;
        public bool GlancesOffArmor;

        public bool _ownSpriteBatch;
        protected bool _rotatesToVelocity;
        protected bool _simpleTileCollisions;

        protected int _motionBlurAmount = 30;
        protected bool _hasMotionBlur = true;

        protected bool _diesOnCollision = true;

        /// <summary>
        /// A sticky projectile sets _isStuck when it attaches to an entity or hits a tile; Update
        /// returns at once while both are set, so it stays where it was attached.
        /// </summary>
        protected bool _isSticky;
        protected bool _isStuck;

        /// <summary>
        /// Used in HandleMotionBlur: a gap of 20 pixels between trail entries yields 20 * 0.4 = 8
        /// filled-in entries.
        /// </summary>
        private float _stepsPerPixel = 0.4f; // steps per pixel generation of additional entries to trail
        /// <summary>
        /// Each entry holds X, Y, rotation and alpha in W; HandleMotionBlur adds entries and fades
        /// them, and entries outside (0, 1] are removed.
        /// </summary>
        protected List<Vector4> _previousPositionsRotationsAndAlpha = new List<Vector4>();

        /// <summary>
        /// Zero-sized at the origin with no owner, balance settings or velocity; the caller must
        /// set anything else it needs.
        /// </summary>
        public Projectile()
            : base(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// Copies the owner's chunk so chunk lookups work before the first move, then overrides
        /// damage range and armor piercing from the balance entry for Name if one exists; otherwise
        /// the defaults stay at zero.
        /// </summary>
        public Projectile(string name, float x, float y, int width, int height, DynamicEntity owner, StaticPrefab spOwner, float gunDamageModifier)
            : base(x, y, width, height)
        {
            Name = name;
            _spOwner = spOwner;
            Owner = owner;
            GunDamageModifier = gunDamageModifier;
            if (owner != null)
            {
                CurChunk = owner.CurChunk;
            }

            if (Config.ProjectileBalanceSettingsByNameDict.ContainsKey(Name))
            {
                ProjectileBalanceSettings pbs = Config.ProjectileBalanceSettingsByNameDict[Name];
                MinDamage = pbs.MinDamage;
                MaxDamage = pbs.MaxDamage;
                ArmorPiercingFlat = pbs.ArmorPiercingFlat;
                ArmorPiercingPercent = pbs.ArmorPiercingPercent;
            }
        }

        /// <summary>
        /// Sizes the entity from the sprite bounds and sets the starting velocity; as in the other
        /// constructor, balance settings for Name override damage and armor piercing when present.
        /// </summary>
        public Projectile(string name, float x, float y, Vector2 velocity, Rectangle spriteBounds, DynamicEntity owner)
            : base(x, y, spriteBounds.Width, spriteBounds.Height)
        {
            Name = name;
            _vel = velocity;
           _spriteBounds = spriteBounds;
            Owner = owner;
            if (Owner != null)
            {
                CurChunk = owner.CurChunk;
            }

            if (Config.ProjectileBalanceSettingsByNameDict.ContainsKey(Name))
            {
                ProjectileBalanceSettings pbs = Config.ProjectileBalanceSettingsByNameDict[Name];
                MinDamage = pbs.MinDamage;
                MaxDamage = pbs.MaxDamage;
                ArmorPiercingFlat = pbs.ArmorPiercingFlat;
                ArmorPiercingPercent = pbs.ArmorPiercingPercent;
            }
        }

        /// <summary>
        /// Subclasses can override this to play a dying phase; the base marks the projectile dead
        /// at once. Update, hit and item code call this rather than setting IsDead where a death
        /// effect might apply.
        /// </summary>
        public virtual void MakeDeadOrDying()
        {
            IsDead = true;
        }

        /// <summary>
        /// Hook run by HandleLifetime just before IsDead is set, while the projectile still has its
        /// final position.
        /// </summary>
        protected virtual void LifetimeExpired()
        {
        }

        /// <summary>
        /// The order matters: lifetime first, then gravity and the next position, candidate
        /// gathering, the path scan, movement when nothing was hit, rotation and trail, and Moved
        /// last so chunk tracking sees the final position.
        /// </summary>
        public virtual void Update(Map map, GameTime gameTime)
        {
            HandleLifetime(gameTime);
            if (IsDead)
            {
                return;
            }

            if (_isSticky && _isStuck)
            {
                return;
            }

            // Saved so the end of Update can tell whether the projectile moved and call Moved only
            // then.
            Vector2 curPos = new Vector2(X, Y);
            lastX = (int)Math.Floor(X);
            lastY = (int)Math.Floor(Y);
            // Tile coordinates use 32-pixel tiles; X = 70 gives tile 2.
            LastTileX = (int)(X / 32);
            LastTileY = (int)(Y / 32);
            LastVelX = VelX;
            LastVelY = VelY;
            Vector2 checkPos = Vector2.Zero;
            // Candidates come from the chunk under the projectile's center; with no chunk, only
            // players can be gathered and prefab, mob and item checks are skipped.
            Chunk curChunk = map.GetChunkAtPoint(GetGlobalCenter());
            if (NoticesGravity)
            {
                _vel.Y += (LightGravityVal * GravityMod);
            }
            // The next position already includes this update's gravity, so collision tests use the
            // real path.
            checkPos = _pos + _vel;

            List<StaticPrefab> nearbySpsToCheckPrecisely = new List<StaticPrefab>();

            if (curChunk != null)
            {
                foreach (StaticPrefab sp in curChunk.NearbyStaticPrefabs)
                {
                    // Prefabs with accurate collisions are only queued here for per-point tests
                    // along the path; the others hit as soon as the next position falls in their
                    // simple bounds.
                    if (sp != _spOwner && sp.CanBeShot)
                    {
                        bool hitStaticPrefab = false;
                        if (sp.AccurateProjectileCollisions)
                        {
                            // The radius is widened by the speed so a fast projectile that starts
                            // outside the rough circle but passes through it is still queued.
                            if (GeomUtils.isWithin(checkPos.X, checkPos.Y, sp.GlobalCenter.X, sp.GlobalCenter.Y, (sp.BoundingRadiusRough + Velocity.Length())))
                            {
                                nearbySpsToCheckPrecisely.Add(sp);
                            }
                        }
                        else if (sp.IsWithinSimpleBounds(checkPos, 0))
                        {
                            hitStaticPrefab = true;
                        }

                        if (hitStaticPrefab)
                        {
                            HitStaticPrefab(sp, checkPos);
                            // Returning here also skips movement, rotation, trail and Moved for
                            // this update.
                            return; //hit entity - no more work for us
                        }
                    }
                }
            }

            List<LivingEntity> nearbyEntities = new List<LivingEntity>();

            if (HarmsPlayers)
            {
                foreach (PlayerEntity p in map.Players)
                {
                    // A player is a candidate only when networked-relevant, alive, not the owner
                    // unless HarmsOwner, and within rough radius plus |VelX| + |VelY|; velocity
                    // (3, -4) adds 7 pixels.
                    if (p.IsRelevantNetworked && 
                        (HarmsOwner || p != Owner) &&
                        p.Health > 0 &&
                        GeomUtils.isWithin(p.CurGlobalCenter.X, p.CurGlobalCenter.Y, checkPos.X, checkPos.Y, (p.BoundingRadiusRough + (Math.Abs(VelX) + Math.Abs(VelY)))))
                    {
                        nearbyEntities.Add(p);
                    }
                }
            }
            if (HarmsMobs && curChunk != null)
            {
                foreach (LivingEntity le in curChunk.NearbyMobs)
                {
                    // The owner is always left out of mobs; HarmsOwner applies to players only.
                    if (le != Owner && le.Health > 0 && le.DynamicEntityType != _ignoreFamily && le.DynamicEntityType != DynamicEntityType.GRASS &&
                        GeomUtils.isWithin(le.CurGlobalCenter.X, le.CurGlobalCenter.Y, checkPos.X, checkPos.Y, (le.BoundingRadiusRough + (Math.Abs(VelX) + Math.Abs(VelY)))))
                    {
                        nearbyEntities.Add(le);
                    }
                }
            }
            
            List<InventoryItem> nearbyItems = new List<InventoryItem>();
            if (HarmsItems && curChunk != null)
            {
                foreach (InventoryItem ii in curChunk.NearbyItems)
                {
                    if (ii.ProjectileCollisions)
                    {
                        // The radius is twice the larger side plus the larger velocity component:
                        // a 16x24 item and velocity (10, -4) give 48 + 10 = 58.
                        int boundsCheckAmount = ii.Width;
                        if (ii.Width < ii.Height)
                        {
                            boundsCheckAmount = ii.Height;
                        }
                        boundsCheckAmount *= 2;
                        if (GeomUtils.isWithin(ii.CurGlobalCenter.X, ii.CurGlobalCenter.Y, checkPos.X, checkPos.Y, boundsCheckAmount + (int)Math.Max(Math.Abs(Velocity.X), Math.Abs(Velocity.Y))))
                        {
                            nearbyItems.Add(ii);
                        }
                    }
                }
            }

            // Jumps longer than 200 pixels return before any scan or move, so position, rotation
            // and trail stay unchanged for this update.
            if (GeomUtils.distance(new Vector2(lastX, lastY), new Vector2(checkPos.X, checkPos.Y)) > 200)
            {
                return;
            }
            //Bresenham
            bool hitSomething = false;
            // The path runs from the floored start to the truncated next position, so every pixel
            // crossed is tested and fast shots cannot pass through thin targets.
            List<IntPoint> points = GeomUtils.bresenham2d(lastX, lastY, (int)checkPos.X, (int)checkPos.Y);
            int count = points.Count;
            int skipAmount = 1 + _skipPixels;
            for (int i = 0; i < count; i += skipAmount)
            {
                if (i >= count)
                {
                    break;
                }
                IntPoint point = points[i];

                // When this flag is already set, the scan stops at once.
                if (_isColliding)
                {
                    break;
                }
                // A point above the world's Y or below its Height kills the projectile right away,
                // with no impact effects.
                if (point.Y < map.GetWorldBounds().Y || point.Y > map.GetWorldBounds().Height)
                {
                    IsDead = true;
                    return;
                }

                Vector2 checkedPoint = new Vector2(point.X, point.Y);
                // A prefab hit only leaves this inner loop; entity, item and tile tests still run
                // for the same point, and the outer loop stops after them.
                foreach (StaticPrefab sp in nearbySpsToCheckPrecisely)
                {
                    if (sp.IsAtPointPreciseSlow(checkedPoint))
                    {
                        HitStaticPrefab(sp, checkedPoint);
                        hitSomething = true;
                        break;
                    }
                }
                foreach (LivingEntity le in nearbyEntities)
                {
                    // An EnergySlicerBullet does not hit a target it has already hit again, so it
                    // can pass through several targets.
                    if (this is EnergySlicerBullet && (this as EnergySlicerBullet).HitSoFar.Contains(le))
                    {
                        continue;
                    }
                    if (le is RiggedEntity)
                    {
                        // When extra offsets are set, a rigged target is tested at the path point
                        // plus each offset instead of at the path point alone. The hit is still
                        // reported at the path point.
                        if (_additionalCollisionOffsets.Count > 0)
                        {
                            foreach (Vector2 offset in _additionalCollisionOffsets)
                            {
                                Vector2 realCheckedPos = checkedPoint + offset;
                                if (le.IsAtPointSemiOptimized(realCheckedPos))
                                {
                                    hitSomething = true;
                                    HitLivingEntity(le, checkedPoint);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (le.IsAtPointSemiOptimized(checkedPoint))
                            {
                                hitSomething = true;
                                HitLivingEntity(le, checkedPoint);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Non-rigged targets are tested with the integer point directly.
                        if (le.IsPointColliding(point.X, point.Y))
                        {
                            hitSomething = true;
                            HitLivingEntity(le, checkedPoint);
                            break;
                        }
                    }
                    // Stops the candidate loop once a target has been hit so that only one living
                    // entity is hit per point.
                    if (hitSomething)
                    {
                        break;
                    }
                }
                
                foreach (InventoryItem ii in nearbyItems)
                {
                    if (ii.IsAtPointInWorld(_map, checkedPoint))
                    {
                        // Items take damage only when a damage range is set, but any item hit ends
                        // the projectile, whatever _diesOnCollision says.
                        if (MinDamage > 0 || MaxDamage > 0)
                        {
                            ii.DamagedByProjectile(Owner, this, checkedPoint, DamageType);
                        }
                        MakeDeadOrDying();
                        HitItem(ii, checkedPoint);
                        hitSomething = true;
                        break;
                    }
                }

                int checkedTileX = point.X / 32;
                int checkedTileY = point.Y / 32;
                // In simple mode a non-walkable tile counts as a hit; point (70, 100) checks tile
                // (2, 3). The position is moved onto the point before Collided so impact effects
                // appear there.
                if (_simpleTileCollisions && _map != null && !_map.IsTileWalkable(checkedTileX, checkedTileY))
                {
                    Pos = checkedPoint;
                    Collided(new IntPoint(checkedTileX, checkedTileY), BoxSide.NONE, Velocity, checkedPoint);
                    hitSomething = true;
                    break;
                }

                if (hitSomething)
                {
                    break;
                }
            }

            if (!hitSomething)
            {
                // With no hit, simple mode jumps straight to the next position; otherwise the
                // velocity is handed to the physics resolver as the wanted move, which handles
                // tiles and slopes and calls Collided when it stops.
                if (_simpleTileCollisions)
                {
                    Pos = checkPos;
                }
                else
                {
                    Mod = Velocity;
                    Physics.HandleTileAndSlopeCollisions(this);
                }
            }
            EndUpdateBehavior(gameTime);

            // Dead or dying projectiles skip Moved, so chunk tracking is not updated for a
            // projectile about to be removed.
            if (Dying || IsDead)
            {
                return;
            }
            Vector2 CurPos = new Vector2(X, Y);
            if (curPos.X != CurPos.X || curPos.Y != CurPos.Y)
            {
                Moved(map, true);
            }
        }

        /// <summary>
        /// Runs after movement, so rotation and trail reflect the final position of this update.
        /// </summary>
        private void EndUpdateBehavior(GameTime gameTime)
        {
            if (_rotatesToVelocity)
            {
                if (!IsDead)
                {
                    // The angle is turned so that the sprite faces along the velocity; velocity
                    // (0, 1) gives -atan2(0, 1) - 1.5707 = -1.5707.
                    _rotation = -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f;
                }
                else //use the last vel instead
                {
                    // A dead projectile may have had its velocity changed by the hit, so the
                    // velocity from the start of the update keeps the final pose.
                    _rotation = -(float)Math.Atan2(LastVelX, LastVelY) - 1.5707f;
                }
            }

            //handle motion blur
            if (_hasMotionBlur)
            {
                HandleMotionBlur(gameTime, _motionBlurAmount);
            }
        }

        /// <summary>
        /// Milliseconds is only the milliseconds part of the elapsed time; at 16 ms per update the
        /// default 2500 lasts about 157 updates.
        /// </summary>
        protected void HandleLifetime(GameTime gameTime)
        {
            if (LifeTime > 0)
            {
                LifeTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (LifeTime <= 0)
                {
                    LifetimeExpired();
                    IsDead = true;
                    return;
                }
            }
        }
        

        /// <summary>
        /// Once the trail has entries, gaps longer than 5 pixels are filled with interpolated
        /// entries so the blur has no holes. The current position itself is only added this way, so
        /// moves of 5 pixels or less add nothing. All entries then fade by elapsed seconds times
        /// the multiplier.
        /// </summary>
        public void HandleMotionBlur(GameTime gameTime, float reductionAmountMultiplier)
        {
            if (_previousPositionsRotationsAndAlpha.Count > 0)
            {
                Vector4 prevPositionRotationAndAlpha = _previousPositionsRotationsAndAlpha[_previousPositionsRotationsAndAlpha.Count - 1];
                Vector4 curPositionRotationAndAlpha = new Vector4(Pos.X, Pos.Y, _rotation, 1f);
                float distBetween = GeomUtils.distance(prevPositionRotationAndAlpha.X, prevPositionRotationAndAlpha.Y, curPositionRotationAndAlpha.X, curPositionRotationAndAlpha.Y);
                // Since the distance is over 5, steps is at least 2 here, so perStepAmount never
                // divides by zero.
                if (distBetween > 5)
                {
                    // For a gap of 20: 8 steps of 0.125, giving lerp amounts 0.125 to 1.0, and the
                    // last entry equals the current position and rotation with alpha 1.
                    int steps = (int)(distBetween * _stepsPerPixel);
                    float lerpAmount = 0f;
                    float perStepAmount = 1 / (float)steps;
                    for (int i = 0; i < steps; i++)
                    {
                        lerpAmount += perStepAmount;
                        Vector4 result = Vector4.Lerp(prevPositionRotationAndAlpha, curPositionRotationAndAlpha, lerpAmount);
                        _previousPositionsRotationsAndAlpha.Add(result);
                    }
                }
            }
            else
            {
                float alpha = 1f;
                _previousPositionsRotationsAndAlpha.Add(new Vector4(Pos.X, Pos.Y, _rotation, alpha));
            }

            // At 16 ms and a multiplier of 30 each entry loses 0.48 alpha per update, so a fresh
            // entry is gone within three updates.
            float alphaReductionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * reductionAmountMultiplier;
            // Walking backwards keeps indices valid while entries are removed.
            for (int i = _previousPositionsRotationsAndAlpha.Count - 1; i >= 0; i--)
            {
                Vector4 posRotAlpha = _previousPositionsRotationsAndAlpha[i];
                posRotAlpha.W -= alphaReductionDelta;
                _previousPositionsRotationsAndAlpha[i] = posRotAlpha;
                if (posRotAlpha.W <= 0f || posRotAlpha.W > 1f)
                {
                    _previousPositionsRotationsAndAlpha.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Point test at the current position for sticky projectiles. A player holding a reflector
        /// in an active state sends the projectile back along the arm direction; otherwise the
        /// projectile attaches to the bone under it. Mobs are tested by Spriter bone, rig bone or
        /// sprite shape in turn.
        /// </summary>
        protected virtual void CheckStickyEntityCollisions()
        {
            Chunk curChunk = _map.GetChunkAtPoint(Pos);
            if (curChunk != null)
            {
                if (HarmsPlayers)
                {
                    foreach (PlayerEntity p in _map.Players)
                    {
                        if (!p.IsRelevantNetworked || Owner == p || !GeomUtils.isWithin(p.CurGlobalCenter.X, p.CurGlobalCenter.Y, Pos.X, Pos.Y, p.BoundingRadiusRough) || !p.IsAtPointSemiOptimized(Pos))
                        {
                            continue;
                        }
                        // When both held and quick-slot items are reflectors, the quick-slot one
                        // is used because it is checked last.
                        XenoidReflector refl = null;
                        if (p.HeldItem != null && p.HeldItem.NewInventoryItemType == InventoryItemType.XENOID_REFLECTOR)
                        {
                            refl = p.HeldItem as XenoidReflector;
                        }
                        if (p._quickSlotHeldItem != null && p._quickSlotHeldItem.NewInventoryItemType == InventoryItemType.XENOID_REFLECTOR)
                        {
                            refl = p._quickSlotHeldItem as XenoidReflector;
                        }
                        bool refelctSucceed = false;
                        // A reflect only counts when the player was just hit on the rig and the
                        // reflector animation is in one of the listed states.
                        if (refl != null && p._justHitRig)
                        {
                            if (refl._holdAnimationPlayer.CurrentAnimation == "activeIdle" || refl._holdAnimationPlayer.CurrentAnimation == "deploy" || refl._holdAnimationPlayer.CurrentAnimation == "reflect")
                            {
                                refelctSucceed = true;
                                refl._holdAnimationPlayer.TransitionToAnimation("reflect", 0.05f);
                            }
                        }
                        if (refelctSucceed)
                        {
                            Vector2 refForearmBone = refl.GetGlobalBonePosition(p, "man_forearm_front", Vector2.Zero);
                            Vector2 refUpperarmBone = refl.GetGlobalBonePosition(p, "man_upperarm_front", Vector2.Zero);
                            Vector2 refDir = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(refUpperarmBone, refForearmBone));

                            // Steps back one move before turning, then keeps the original speed
                            // along the arm direction from upper arm to forearm.
                            this.Pos -= Velocity;
                            float originalLength = Velocity.Length();
                            Velocity = refDir * originalLength;
                            AudioHandler.PlayPositionalSoundFX("xenoid_reflector", Pos);
                        }
                        else
                        {
                            Bone bone = p.GetBoneAtPoint(Pos);
                            if (bone != null)
                            {
                                p.AttachDynamicEntityToBone(this, bone);
                                // Stops at the first player attachment; after a reflect the loop
                                // continues with later players.
                                break;
                            }
                        }
                    }
                }
                if (HarmsMobs)
                {
                    foreach (LivingEntity le in curChunk.NearbyMobs)
                    {
                        if (le is RiggedEntity)
                        {
                            RiggedEntity re = le as RiggedEntity;
                            if (re is SpriterMob)
                            {
                                if (!GeomUtils.isWithin(le.CurGlobalCenter.X, le.CurGlobalCenter.Y, Pos.X, Pos.Y, le.BoundingRadiusRough))
                                {
                                    continue;
                                }
                                SpriterBoneData sbd = (re as SpriterMob).GetSpriterBoneDataAtPoint(Pos);
                                if (sbd == null)
                                {
                                    continue;
                                }
                                (re as SpriterMob).AttachDynamicEntityToSpriterBone(this, sbd);
                                break;
                            }
                            else
                            {
                                if (!GeomUtils.isWithin(le.CurGlobalCenter.X, le.CurGlobalCenter.Y, Pos.X, Pos.Y, le.BoundingRadiusRough))
                                {
                                    continue;
                                }
                                Bone bone = re.GetBoneAtPoint(Pos);
                                if (bone == null)
                                {
                                    continue;
                                }
                                re.AttachDynamicEntityToBone(this, bone);
                                break;
                            }
                        }
                        else if (le is SpriteAnimatedDynamicEntity)
                        {
                            if (GeomUtils.isWithin(le.CurGlobalCenter.X, le.CurGlobalCenter.Y, Pos.X, Pos.Y, le.BoundingRadiusRough))
                            {
                                SpriteAnimatedDynamicEntity sade = le as SpriteAnimatedDynamicEntity;
                                if (sade.IsAtPointSemiOptimized(Pos))
                                {
                                    sade.AttachDynamicEntity(this);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sweeps the segment from lastPos to curPos pixel by pixel and returns true at the first
        /// rigged-mob bone attachment or accurate prefab hit. Rigged mobs are tested before prefabs
        /// at each point. It returns false when nothing is hit, when there is no chunk, or when the
        /// segment is 30 pixels or longer.
        /// </summary>
        protected virtual bool CheckAccurateStickyEntityCollisions(Vector2 lastPos, Vector2 curPos)
        {
            Chunk curChunk = _map.GetChunkAtPoint(Pos);
            if (curChunk != null)
            {
                List<LivingEntity> targetsInRange = new List<LivingEntity>();
                if (HarmsPlayers)
                {
                    foreach (PlayerEntity p in _map.Players)
                    {
                        if (p.IsWithinRoughBoundingRadius(lastPos))
                        {
                            targetsInRange.Add(p);
                        }
                    }
                }
                List<RiggedEntity> riggedMobsInRange = new List<RiggedEntity>();
                List<SpriteAnimatedDynamicEntity> spriteMobsInRange = new List<SpriteAnimatedDynamicEntity>();
                if (HarmsMobs)
                {
                    foreach (LivingEntity le in curChunk.NearbyMobs)
                    {
                        if (le.IsWithinRoughBoundingRadius(lastPos))
                        {
                            if (le is RiggedEntity)
                            {
                                riggedMobsInRange.Add(le as RiggedEntity);
                            }
                            else if (le is SpriteAnimatedDynamicEntity)
                            {
                                spriteMobsInRange.Add(le as SpriteAnimatedDynamicEntity);
                            }
                        }
                    }
                }
                // Only shootable prefabs with accurate collisions within 128 pixels of either end
                // of the segment are tested.
                List<StaticPrefab> spsInRange = new List<StaticPrefab>();
                foreach (StaticPrefab sp in CurChunk.NearbyStaticPrefabs)
                {
                    if (!sp.CanBeShot || !sp.AccurateProjectileCollisions)
                    {
                        continue;
                    }
                    if (!sp.IsWithinSimpleBounds(lastPos, 128) && !sp.IsWithinSimpleBounds(curPos, 128))
                    {
                        continue;
                    }
                    spsInRange.Add(sp);                    
                }
                // Candidates are gathered before this check, but nothing is tested on segments of
                // 30 pixels or more.
                if (GeomUtils.distance(lastPos, curPos) >= 30)
                {
                    return false; //too fast to "sweep" effectively
                }
                List<IntPoint> interimPoints = GeomUtils.bresenham2d((int)lastPos.X, (int)lastPos.Y, (int)curPos.X, (int)curPos.Y);
                foreach (IntPoint intPoint in interimPoints)
                {
                    Vector2 interimPos = new Vector2(intPoint.X, intPoint.Y);
                    foreach (RiggedEntity re in riggedMobsInRange)
                    {
                        SpriterMob spriterMob = re as SpriterMob;
                        if (spriterMob != null)
                        {
                            SpriterBoneData sbd = spriterMob.GetSpriterBoneDataAtPoint(interimPos);
                            if (sbd == null)
                            {
                                continue;
                            }
                            spriterMob.AttachDynamicEntityToSpriterBone(this, sbd);
                            return true;
                        }
                        else
                        {
                            Bone bone = re.GetBoneAtPoint(interimPos);
                            if (bone != null)
                            {
                                re.AttachDynamicEntityToBone(this, bone);
                                return true;
                            }
                        }
                    }
                    foreach (StaticPrefab sp in spsInRange)
                    {
                        if (sp.IsAtPointPreciseSlow(interimPos)) 
                        {
                            // Thermo projectiles also affect some prefabs: rag piles react to cryo
                            // or heat, and an iced airlock door reacts to heat only. Any other
                            // prefab hit still returns true.
                            if (this is ThermoProjectile)
                            {
                                ThermoProjectile tp = this as ThermoProjectile;
                                if (sp.StaticPrefabType == StaticPrefabType.RAG_PILE)
                                {
                                    SP_RagPile ragPile = sp as SP_RagPile;
                                    if (tp._isCryo)
                                    {
                                        ragPile.HitByCryo();
                                    }
                                    else
                                    {
                                        ragPile.HitByHeat();
                                    }
                                }
                                else if (sp.StaticPrefabType == StaticPrefabType.HEPHAESTUS_HANGAR_AIRLOCK_DOOR && sp.State == "iced")
                                {
                                    SP_HephaestusAirlockDoor hephAirlockDoor = sp as SP_HephaestusAirlockDoor;
                                    if (!tp._isCryo)
                                    {
                                        hephAirlockDoor.HitByHeat();
                                    }
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Damage is taken from the configured range and credited to the owner when there is one;
        /// nothing is dealt when MinDamage is zero or less. For example, Min 4, Max 10 and a random
        /// 0.5 give 4 + 0.5 * 6 = 7.
        /// </summary>
        public void DealDamage(LivingEntity target, float piercePercent)
        {
            DynamicEntity entity = DetermineSourceEntity();
            if (MinDamage > 0)
            {
                float dmg;
                if (MinDamage == MaxDamage)
                {
                    dmg = MinDamage;
                }
                else
                {
                    dmg = (float)MathUtils.random.NextDouble() * (MaxDamage - MinDamage) + MinDamage;
                }
                target.DamagedByDirectDamage(entity, dmg, CurGlobalCenter, 1f, DamageType.PHYSICAL, null, null, piercePercent);
            }
        }

        /// <summary>
        /// Damage and kills are credited to the owner; an ownerless projectile credits itself.
        /// </summary>
        public DynamicEntity DetermineSourceEntity()
        {
            DynamicEntity entity = this;
            if (Owner != null)
            {
                entity = Owner;
            }
            return entity;
        }

        /// <summary>
        /// Moves onto the hit point first, so sticking and death effects happen at the contact
        /// point. Spriter mobs are damaged by bone name, rigged entities by bone, and others
        /// directly. A sticky projectile then tries to attach; otherwise it dies if
        /// _diesOnCollision is set.
        /// </summary>
        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            _pos.X = collisionPoint.X;
            _pos.Y = collisionPoint.Y;
            if (lE is SpriterMob)
            {
                SpriterMob sMob = lE as SpriterMob;
                string spriterBoneName = sMob.GetSpriterBoneNameAtPoint(collisionPoint);
                // With no Spriter bone at the point, no damage is dealt and the projectile is
                // neither stuck nor killed here.
                if (spriterBoneName != null)
                {
                    if (MinDamage > 0 || MaxDamage > 0)
                    {
                        sMob.DamagedBoneByProjectile(Owner, this, collisionPoint, null, spriterBoneName, DamageType);
                    }
                    if (_isSticky)
                    {
                        HandleSticking(lE);
                        return;
                    }
                    else if (_diesOnCollision)
                    {
                        MakeDeadOrDying();
                        return;
                    }
                }
            }
            else
            {
                if (lE is RiggedEntity)
                {
                    RiggedEntity rigE = lE as RiggedEntity;
                    Bone bone = rigE.GetBoneAtPoint(collisionPoint);
                    if (MinDamage > 0 || MaxDamage > 0)
                    {
                        rigE.DamagedBoneByProjectile(Owner, this, collisionPoint, bone, null, DamageType);
                    }
                }
                else
                {
                    if (MinDamage > 0 || MaxDamage > 0)
                    {
                        lE.DamagedByProjectile(Owner, this, collisionPoint, DamageType);
                    }
                }
                if (_isSticky)
                {
                    HandleSticking(lE);
                    return;
                }
                else if (_diesOnCollision)
                {
                    MakeDeadOrDying();
                }
            }
        }

        /// <summary>
        /// _isStuck is set only when an attachment point is found, so a failed attach leaves the
        /// projectile free to keep moving on the next update.
        /// </summary>
        private void HandleSticking(LivingEntity livingEntity)
        {
            if (livingEntity is SpriterMob)
            {
                SpriterMob sm = livingEntity as SpriterMob;
                SpriterBoneData sbd = sm.GetSpriterBoneDataAtPoint(Pos);
                if (sbd != null)
                {
                    sm.AttachDynamicEntityToSpriterBone(this, sbd);
                    _isStuck = true;
                    return;
                }
            }
            else if (livingEntity is RiggedEntity)
            {
                RiggedEntity rig = livingEntity as RiggedEntity;
                Bone bone = rig.GetBoneAtPoint(Pos);
                if (bone != null)
                {
                    rig.AttachDynamicEntityToBone(this, bone);
                    _isStuck = true;
                    return;
                }
            }
            else if (livingEntity is SpriteAnimatedDynamicEntity)
            {
                SpriteAnimatedDynamicEntity saDyn = livingEntity as SpriteAnimatedDynamicEntity;
                if (saDyn.IsAtPointSemiOptimized(Pos))
                {
                    saDyn.AttachDynamicEntity(this);
                    _isStuck = true;
                    return;
                }
            }
        }

        public virtual void ApplyEffects(LivingEntity lE, Vector2 collisionPoint, Bone bone)
        {
        }

        /// <summary>
        /// Prefabs take half of MinDamage, truncated: MinDamage 7 deals 3. The projectile is marked
        /// dead after every prefab hit, and a metal impact effect plays at the point.
        /// </summary>
        protected virtual void HitStaticPrefab(StaticPrefab staticPrefab, Vector2 collisionPoint)
        {
            _pos = collisionPoint;
            staticPrefab.Damage(Owner, collisionPoint, (int)(MinDamage / 2));
            if (staticPrefab.DiesWhenShot)
            {
                MakeDeadOrDying();
            }
            IsDead = true;
            ParticleHandler.TriggerManagedOnce("ParticleEffects/bullet_collision_metal", collisionPoint);
        }

        /// <summary>
        /// Called by the physics resolver or by simple tile checks. A sticky projectile freezes in
        /// place. A bouncing one reflects velocity, and any other plays impact effects. Afterwards
        /// _diesOnCollision kills it even if it bounced.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            if (_isSticky)
            {
                _isStuck = true;
                return;
            }

            if (Bounces)
            {
                // Fast impacts reflect on the side that was hit at 35% speed: VelX 10 against a
                // wall becomes -3.5. Top or bottom hits also keep 90% of the horizontal speed.
                // BoxSide.NONE changes nothing.
                if (Math.Abs(velocityAtImpact.Length()) > 1)
                {
                    if (collidedSide == BoxSide.LEFT || collidedSide == BoxSide.RIGHT)
                    {
                        this.VelX = -(velocityAtImpact.X * 0.35f);
                    }
                    else if (collidedSide == BoxSide.TOP || collidedSide == BoxSide.BOTTOM)
                    {
                        this.VelX *= 0.9f;
                        this.VelY = -(velocityAtImpact.Y * 0.35f);
                    }
                }
                else
                {
                    // Slow impacts only damp both components by 10% per collision.
                    this.VelX *= 0.9f;
                    this.VelY *= 0.9f;
                    if (this.VelX < 0.1)
                    {
                        this.VelX = 0f;
                    }
                    if (this.VelY < 0.1)
                    {
                        this.VelY = 0f;
                    }
                }
            }
            else
            {
                HitGround(collidedTileLoc, collisionPoint);
            }
            if (_diesOnCollision)
            {
                IsDead = true;
            }
        }

        /// <summary>
        /// A non-bouncing projectile struck a solid tile: impact sound and particles by the
        /// tile's density and the projectile's material.
        /// </summary>
        protected virtual void HitGround(IntPoint tileLoc, Vector2 collisionPoint)
        {
            // Air tiles give no effect; dense tiles give a metal sound unless the projectile is
            // organic or rock, and lighter tiles always give dirt sound and tile spray.
            Tile collidedTile = _map.GetTileUnsafe(tileLoc.X, tileLoc.Y);
            if (!collidedTile.IsAir())
            {
                // Tiles with density above 32 count as hard for the sound and particle choice.
                if (collidedTile.GetDensity() > 32)
                {
                    if (this.ProjectileMaterial == ProjectileMaterial.ORGANIC || this.ProjectileMaterial == ProjectileMaterial.ROCK)
                    {
                        AudioHandler.PlayPositionalSoundFX("ImpactDirt", collisionPoint);
                        TileHandler.PlaySprayTileParticle(collidedTile, collisionPoint);
                    }
                    else
                    {
                        AudioHandler.PlayPositionalSoundFX("ImpactMetal", collisionPoint);
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/bullet_collision_metal", collisionPoint);
                    }
                }
                else
                {
                    AudioHandler.PlayPositionalSoundFX("ImpactDirt", collisionPoint);
                    TileHandler.PlaySprayTileParticle(collidedTile, collisionPoint);
                }
            }
        }

        /// <summary>
        /// Base behaviour adds a metal spark only for elevators; subclasses can add more effects.
        /// </summary>
        protected virtual void HitItem(InventoryItem hitItem, Vector2 collisionPoint)
        {
            if (hitItem is Elevator)
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/bullet_collision_metal", collisionPoint);
            }
        }

        /// <summary>
        /// Returns null for any type not listed, so callers must check the result. Bullet rounds
        /// are 5x5, with rotation from the velocity direction plus a quarter turn; clod types are
        /// built by MaterialGolem.
        /// </summary>
        public static Projectile GetNewProjectile(ProjectileType projectileType, Vector2 pos, Vector2 velocity, LivingEntity owner, float gunDamageModifier)
        {
            switch (projectileType)
            {
                case ProjectileType.PUPA_SPIT:
                    return new PupaSpit(pos.X, pos.Y, velocity, owner);
                case ProjectileType.ROUND_9MM:
                    return new Round_9mm(pos.X, pos.Y, 5, 5, GeomUtils.DirectionToRotRad(velocity) + MathHelper.PiOver2, owner, gunDamageModifier);
                case ProjectileType.ROUND_9MM_HIGHVELOCITY:
                    return new Round_9mmHighVelocity(pos.X, pos.Y, 5, 5, GeomUtils.DirectionToRotRad(velocity) + MathHelper.PiOver2, owner, gunDamageModifier);
                case ProjectileType.DIRT_CLOD:
                    return MaterialGolem.GetNewClod(ProjectileType.DIRT_CLOD, pos, velocity, owner);
                case ProjectileType.GRASS_CLOD:
                    return MaterialGolem.GetNewClod(ProjectileType.GRASS_CLOD, pos, velocity, owner);
                case ProjectileType.STONE_CLOD:
                    return MaterialGolem.GetNewClod(ProjectileType.STONE_CLOD, pos, velocity, owner);
                case ProjectileType.XENITE_CLOD:
                    return MaterialGolem.GetNewClod(ProjectileType.XENITE_CLOD, pos, velocity, owner);
                case ProjectileType.XENITE_LOBBER_PROJECTILE:
                    return new XeniteLobberProjectile(pos.X, pos.Y, velocity, owner);
            }
            return null;
        }

        public ProjectileType ProjectileType
        {
            get
            {
                return _projectileType;
            }
            set
            {
                _projectileType = value;
            }
        }

        public float MinDamage
        {
            get
            {
                return _minDamage;
            }
            set
            {
                _minDamage = value;
            }
        }

        public float MaxDamage
        {
            get
            {
                return _maxDamage;
            }
            set
            {
                _maxDamage = value;
            }
        }

        /// <summary>
        /// These flags decide which candidate groups Update and the sticky checks gather; turning
        /// one off makes those targets invisible to this projectile.
        /// </summary>
        public bool HarmsPlayers
        {
            get
            {
                return _harmsPlayers;
            }
            set
            {
                _harmsPlayers = value;
            }
        }
        public bool HarmsMobs
        {
            get
            {
                return _harmsMobs;
            }
            set
            {
                _harmsMobs = value;
            }
        }
        public bool HarmsItems
        {
            get
            {
                return _harmsItems;
            }
            set
            {
                _harmsItems = value;
            }
        }
    }
}
