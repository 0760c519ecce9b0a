/*
 * Moves a spell projectile each frame. When Seeking, it picks the nearest valid mob, or player if
 * it harms players, that is in range, within 45 degrees of its heading and in line of sight. It
 * then turns toward that target at up to 9 radians per second while keeping its speed. After
 * moving, it wraps horizontally around the world and tests for hits: first the target, then
 * entities along a Bresenham line from its last position, then nearby prefabs. Each frame it also
 * flickers its light and times out after LifeTime. Hits on entities, tiles or prefabs end it with
 * an impact effect. The exceptions are a player holding a reflector and the special mirror tile,
 * which only redirect it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Network;
using SignsOfLife.Audio;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Tiles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items.Weapons.Guns;
using SignsOfLife.Utils;
using ProjectMercury.Emitters;
using Demina;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class MagicProjectile : Projectile
    {
        /// <summary>
        /// Sheet and map names feed the sprite rectangle passed to the base constructor.
        /// </summary>
        private static string _textureName = "thermite_glob";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private float _damageAmountPerSecond = 3;
        /// <summary>
        /// The light level wanders between these two bounds; see HandleLighting.
        /// </summary>
        private static float LIGHT_RANGE_LOWER_BOUND = 2;
        private static float LIGHT_RANGE_UPPER_BOUND = 4;
        private Texture2D _itemTexture;
        private float _lightLevel;
        private float _nextLightLevel;
        /// <summary>
        /// Point on the _curTime clock where the light starts fading, reaching zero at LifeTime.
        /// </summary>
        protected int _startFadeOutTime;
        /// <summary>
        /// Milliseconds alive, advanced in HandleTimeout and read by HandleLighting.
        /// </summary>
        private int _curTime;
        private Cue _cue;
        private AudioListener _audioListener;
        private AudioEmitter _audioEmitter;
        /// <summary>
        /// Scale passed to Physics.ApplyGravity, used only when NoticesGravity is on.
        /// </summary>
        protected float _gravityScale = 0.5f;
        /// <summary>
        /// Reused every frame for the persistent energy-bolt trail.
        /// </summary>
        protected int _pID;
        private int _pIDPatch;
        static string _name = "Magic Projectile";

        /// <summary>
        /// Homing target. It can be set by the caller and is replaced every frame while Seeking;
        /// null means no homing.
        /// </summary>
        private LivingEntity _target;

        List<LivingEntity> _possiblyValidTargets = new List<LivingEntity>();

        //Projectile Flags:
        public bool CollidesWithGround;
        /// <summary>
        /// When true, Update re-picks the nearest candidate every frame, unless the current target
        /// is a player.
        /// </summary>
        public bool Seeking;
        /// <summary>
        /// Skips both the distance check and the cone check when choosing a seeking target.
        /// </summary>
        public bool InfiniteRange;

        public int AlienEnergyValue;

        public Spell Spell;
        public float DamageMod;

        /// <summary>
        /// Starts with a 10 s life, light fading from 8 s, no gravity, and all harm flags off;
        /// callers change these flags afterwards. lastX and lastY start at the spawn point, so the
        /// first collision sweep begins where the projectile was created.
        /// </summary>
        public MagicProjectile(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod)

            : base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            LifeTime = 10000;
            _startFadeOutTime = 8000;

            Spell = spell;
            _map = map;
            _target = target;
            AlienEnergyValue = alienEnergyValue;
            DamageMod = damageMod;

            _itemTexture = ContentHandler.GetTexture(_texturePath);
            _frictionScale = 3.0f;

            NoticesGravity = false;

            // Both the starting level and the first goal are random values in [2, 4).
            _lightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);
            _nextLightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);

            _pID = ParticleHandler.GetNextParticleID();
            _pIDPatch = ParticleHandler.GetNextParticleID();

            ProjectileMaterial = ProjectileMaterial.METAL;

            HarmsPlayers = false;
            HarmsMobs = false;
            HarmsOwner = false;

            lastX = (int)Math.Floor(X);
            lastY = (int)Math.Floor(Y);
        }

        /// <summary>
        /// Plays the FlareActive cue through a new AudioEmitter at most once per projectile, using
        /// playing as the guard. The returned listener is kept.
        /// </summary>
        private void UpdateAudio(GameTime gameTime)
        {
            Vector2 pos = SpaceGame._playerEntity.CurGlobalCenter;
            float dist = GeomUtils.distance(pos.X, pos.Y, X, Y);

            if (!playing)
            {
                playing = true;

                if (SpaceGame._playerEntity != null)
                {
                    _cue = AudioHandler.GetCue("FlareActive");
                    _audioEmitter = new AudioEmitter();

                    if (SpaceGame.AUDIO_ENABLED)
                    {
                        _audioListener = AudioHandler.PlayPositionalSoundFX(_cue, _audioEmitter, dist);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps X so the world loops. With width 1000, X = 1003 becomes 3 and X = -2 becomes 998.
        /// Only one width is added or removed per call, and Y is left alone.
        /// </summary>
        private void CorrectForWorldBounds(Map map)
        {
            Rectangle worldBounds = map.GetWorldBounds();

            if (X >= worldBounds.Width)
            {
                X -= worldBounds.Width;
            }

            if (X < 0)
            {
                X += worldBounds.Width;
            }
        }
        /// <summary>
        /// True when the projectile's position is within 32 units of the target's centre. Always
        /// false when there is no target.
        /// </summary>
        private bool TargetInRange()
        {
            if (_target == null)
            {
                return false;
            }
            return GeomUtils.isWithin(X, Y, _target.CurGlobalCenter.X, _target.CurGlobalCenter.Y, 32);
        }

        /// <summary>
        /// Direct hit test against the chosen target, run before the general entity sweep. A
        /// reflector takes priority over damage, and the sound cue is stopped on either outcome.
        /// </summary>
        private bool CheckTargetCollision()
        {
            if (TargetInRange())
            {
                if (!CheckHitEntityReflect(_target, Pos))
                {
                    HitLivingEntity(_target, Pos);
                }

                AudioHandler.StopCue(_cue, AudioStopOptions.Immediate);
                return true;
            }
            return false;
        }

        private bool playing = false;

        public override void Update(Map map, GameTime gameTime)
        {
            if (Seeking)
            {
                // A player target is never replaced, so a lock on a player lasts for the rest of
                // the projectile's life.
                if (CurChunk != null && !(_target is PlayerEntity))
                {
                    _possiblyValidTargets.Clear();

                    // Half-angle of the search cone. A candidate must also be within 128 units
                    // plus its rough radius; for example, a mob with radius 16 qualifies up to 144
                    // units away.
                    double fieldOfView = Math.PI/4;
                    float range = 128;

                    LivingEntity curTarget = null;
                    float curDist = float.MaxValue;

                    foreach (LivingEntity e in CurChunk.NearbyMobs)
                    {
                        // The owner is skipped unless HarmsOwner is set.
                        if ((e != Owner || HarmsOwner) && e.IsValidTarget())
                        {
                            if (InfiniteRange || GeomUtils.isWithin(X, Y, e.CurGlobalCenter.X, e.CurGlobalCenter.Y, range + e.BoundingRadiusRough))
                            {
                                float angleToTarget = GeomUtils.getAimAngleRad(X, Y, e.CurGlobalCenter.X, e.CurGlobalCenter.Y);
                                float diffInAngleFromPos = GeomUtils.diffAngleRadSlow(Rotation, angleToTarget);

                                if (InfiniteRange || Math.Abs(diffInAngleFromPos) < fieldOfView)
                                {
                                    if (_map.IsLineOfSight(Pos, e.CurGlobalCenter))
                                    {
                                        float dist = GeomUtils.distance(X, Y, e.CurGlobalCenter.X, e.CurGlobalCenter.Y);
                                        // Keeps the closest candidate so far. On an exact tie, the
                                        // earlier candidate stays.
                                        if (curTarget == null || dist < curDist)
                                        {
                                            curTarget = e;
                                            curDist = dist;
                                        }

                                    }
                                }
                            }
                        }
                    }

                    // Players compete in the same nearest-wins search only when the projectile
                    // harms players. Here the owner is excluded even if HarmsOwner is set.
                    if (HarmsPlayers)
                    {
                        foreach (PlayerEntity p in _map.Players)
                        {
                            if (p != Owner && p.IsValidTarget())
                            {
                                if (InfiniteRange || GeomUtils.isWithin(X, Y, p.CurGlobalCenter.X, p.CurGlobalCenter.Y, range + p.BoundingRadiusRough))
                                {
                                    float angleToTarget = GeomUtils.getAimAngleRad(X, Y, p.CurGlobalCenter.X, p.CurGlobalCenter.Y);
                                    float diffInAngleFromPos = GeomUtils.diffAngleRadSlow(Rotation, angleToTarget);

                                    if (InfiniteRange || Math.Abs(diffInAngleFromPos) < fieldOfView)
                                    {
                                        if (_map.IsLineOfSight(Pos, p.CurGlobalCenter))
                                        {
                                            float dist = GeomUtils.distance(X, Y, p.CurGlobalCenter.X, p.CurGlobalCenter.Y);
                                            if (curTarget == null || dist < curDist)
                                            {
                                                curTarget = p;
                                                curDist = dist;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Becomes null when nothing qualifies, which turns homing off for this frame.
                    _target = curTarget;
                }
            }
            
            // Records the position before moving. CheckEntityCollisions sweeps from here to the
            // new position, so fast projectiles still test every point between frames.
            lastX = (int)Math.Floor(X);
            lastY = (int)Math.Floor(Y);

            //Do gravity if flagged
            if (NoticesGravity)
            {
                // _mod is reset, then receives _vel after movement, gravity and ground friction
                // have changed it.
                _mod = Vector2.Zero;

                HandleMovement(gameTime);

                Physics.ApplyGravity(this, _gravityScale);

                if (IsOnGround())
                {
                    Physics.ApplyFriction(this);
                }

                _mod += _vel;

                float velX = VelX;
                float velY = VelY;

                if (CollidesWithGround)
                {
                    Physics.HandleTileCollisions(this);
                }

                else
                {
                    Pos += _mod;
                }
            }

            else //Just use velocity otherwise.
            {
                // Without gravity, the only ground test is a single point at the new position.
                // Collided then decides between a mirror bounce, a prefab hit or death.
                Pos += Velocity;

                if (CollidesWithGround)
                {
                    IntPoint groundCheckTile = Map.GetTileLocAtPoint(X, Y);
                    if (map.IsTileBlockingGrab(groundCheckTile.X, groundCheckTile.Y))
                    {
                        Collided(groundCheckTile, BoxSide.NONE, Velocity, Pos);
                    }
                }
            }

            //Update our rotation to whatever our velocity is.
            Rotation = GeomUtils.DirectionToRotRad(Velocity);

            // The chunk is refreshed after moving, so the seeking, entity and prefab lookups use
            // the chunk the centre now occupies.
            Chunk curChunk = map.GetChunkAtPoint(CurGlobalCenter);

            CurChunk = curChunk;

            // Wrapping happens before collision checks, so those checks use the wrapped X.
            CorrectForWorldBounds(map);

            // Runs even if the projectile died earlier this frame. The general sweep below is
            // skipped once IsDead is set.
            CheckTargetCollision();

            if (!IsDead)
            {
                CheckEntityCollisions(map);
            }

            CheckPrefabs(map);

            // Homing only turns the velocity; its length stays the same.
            if (_target != null)
            {
                HandleSeekingBehavior(gameTime);
            }

            GetGlobalCenter();

            HandleDurationFX();

            HandleLighting(gameTime);
            
            // Timeout runs last, so a projectile that expires this frame still gets its trail and
            // light for the frame.
            HandleTimeout(gameTime);
        }

        //Checks if it collides with an entity.
        private void CheckEntityCollisions(Map map)
        {
            // Candidates are gathered first. Each integer point on the line from the last position
            // to the current one is then tested against them in turn. The sweep ends at a tile
            // collision or once a hit kills the projectile.
            List<LivingEntity> entityChecks = new List<LivingEntity>();

            // OnlyCheckTarget narrows the test to the homing target alone.
            if (OnlyCheckTarget)
            {
                entityChecks.Add(_target);
            }
            else
            {
                if (HarmsPlayers)
                {
                    foreach (PlayerEntity p in map.Players)
                    {
                        if (p.IsRelevantNetworked)
                        {

                            // Players must be relevant on the network, and the owner is admitted
                            // when HarmsOwner is set. The mob loop below always skips the owner.
                            if (p != Owner || HarmsOwner)
                            {
                                if (p.Health > 0)
                                {
                                    // Prefilter: only entities whose centre lies within their own
                                    // rough radius of the projectile's current point are kept for
                                    // the point-by-point test.
                                    if (GeomUtils.isWithin(p.CurGlobalCenter.X, p.CurGlobalCenter.Y, X, Y, (float)p.BoundingRadiusRough))
                                    {
                                        entityChecks.Add(p);
                                    }
                                }
                            }
                        }
                    }
                }

                if (HarmsMobs)
                {
                    if (CurChunk != null)
                    {
                        foreach (LivingEntity mob in CurChunk.NearbyMobs)
                        {
                            if (mob != Owner)
                            {
                                if (mob.Health > 0)
                                {
                                    if (GeomUtils.isWithin(mob.CurGlobalCenter.X, mob.CurGlobalCenter.Y, X, Y, (float)mob.BoundingRadiusRough))
                                    {
                                        entityChecks.Add(mob);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            List<IntPoint> tileCheckLocs = GeomUtils.bresenham2d(lastX, lastY, (int)X, (int)Y);

            foreach (IntPoint tl in tileCheckLocs)
            {
                // Stops sweeping once tile collision handling has flagged a collision.
                if (_isColliding)
                {
                    break;
                }
                Vector2 bLoc = new Vector2(tl.X, tl.Y);

                foreach (LivingEntity e in entityChecks)
                {
                    if (e.IsAtPointSemiOptimized(bLoc))
                    {
                        // A reflected projectile is neither damaged nor killed here. Breaking
                        // leaves only the inner loop, so the sweep moves on to the next point.
                        if (CheckHitEntityReflect(e, bLoc))
                        {
                            break;
                        }

                        // Only the first matching entity at a point is hit. HitLivingEntity sets
                        // IsDead, which then ends the outer loop.
                        HitLivingEntity(e, bLoc);
                        break;
                    }
                }

                if (IsDead)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reflection needs a player holding a reflector in the main slot or the quick slot, with
        /// the quick slot winning if both hold one. The player's _justHitRig flag must also be set.
        /// In that case the reflector is handed the projectile and true is returned; every other
        /// entity returns false.
        /// </summary>
        private bool CheckHitEntityReflect(LivingEntity lE, Vector2 collisionPoint)
        {
            PlayerEntity pE = lE as PlayerEntity;

            if (pE != null)
            {
                XenoidReflector xR = null;

                if(pE.HeldItem != null && pE.HeldItem.NewInventoryItemType == InventoryItemType.XENOID_REFLECTOR)
                {
                    xR = pE.HeldItem as XenoidReflector;
                }

                if (pE._quickSlotHeldItem != null && pE._quickSlotHeldItem.NewInventoryItemType == InventoryItemType.XENOID_REFLECTOR)
                {
                    xR = pE._quickSlotHeldItem as XenoidReflector;
                }

                if (pE != null && xR != null)
                {
                    if (pE._justHitRig)
                    {
                        xR.ReflectMagicProjectile(this);
                        return true;
                    }
                }
            }

            return false;

            
        }

        //Checks if it collides with a prefab.
        private void CheckPrefabs(Map map)
        {
            // Looks one velocity step ahead: the tile at Pos + Velocity is tested against
            // shootable prefabs, and the first occupant found is hit. Collided, by contrast, hits
            // any prefab on its tile without checking CanBeShot.
            if (CurChunk != null)
            {
                IntPoint intPoint = Map.GetTileLocAtPoint(Pos + Velocity);
                foreach (StaticPrefab staticPrefab in CurChunk.NearbyStaticPrefabs)
                {
                    if (staticPrefab.CanBeShot && staticPrefab.IsTileOccupied((int)intPoint.X, (int)intPoint.Y))
                    {
                        HitStaticPrefab(staticPrefab, Pos);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Damage is skipped when MaxDamage is 0, but the impact effect and death still happen on
        /// every call. When there is damage, the position snaps to the contact point and damage
        /// takes the most specific path. A Spriter mob is damaged only if its sprite covers the
        /// point. Other rigged entities are damaged through the bone at that point, and any
        /// remaining entity is damaged directly.
        /// </summary>
        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            if (MaxDamage > 0)
            {
                _pos.X = collisionPoint.X;
                _pos.Y = collisionPoint.Y;

                RiggedEntity rE = lE as RiggedEntity;

                if (rE != null)
                {
                    SpriterMob sM = rE as SpriterMob;

                    if (sM != null)
                    {
                        if ((MinDamage > 0 || MaxDamage > 0) && sM.SpriterIsAtPoint(collisionPoint))
                        {
                            sM.DamagedByProjectile(Owner, this, collisionPoint, DamageType);
                        }
                    }

                    else
                    {
                        Bone bBeingHit = rE.GetBoneAtPoint(collisionPoint);
                        if (MinDamage > 0 || MaxDamage > 0)
                        {
                            rE.DamagedBoneByProjectile(Owner, this, collisionPoint, bBeingHit, null, DamageType);
                        }
                    }
                }
                else
                {
                    if (MinDamage > 0 || MaxDamage > 0)
                    {
                        lE.DamagedByProjectile(Owner, this, collisionPoint, DamageType);
                    }
                }
            }

            //DamagedByProjectile handles damaging things unless otherwise specified

            ExplodeFX();
            // Any entity hit ends the projectile, whether or not damage was dealt.
            IsDead = true;
        }

        /// <summary>
        /// Resolves a tile collision in priority order. The special tile flips velocity on
        /// whichever axis of the last velocity was larger, with a tie flipping Y. Failing that, a
        /// prefab occupying the tile is hit. Otherwise the projectile bursts and dies. Example:
        /// _lastVel (5, -2) flips _vel.X.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            //Legacy mirror support
            Tile newTile = _map.GetTileSafe(collidedTileLoc.X, collidedTileLoc.Y);

            if (!newTile.IsAir())
            {
                if (newTile.TileID == 313)
                {
                    //We hit a mirror, bounce it off at the opposite angle.
                    if (Math.Abs(_lastVel.X) > Math.Abs(_lastVel.Y))
                    {
                        //Left or right side
                        _vel.X *= -1;
                    }
                    else
                    {
                        _vel.Y *= -1;
                    }
                    // Returning here keeps the projectile alive; only its direction changes.
                    return;
                }
            }

            if (CurChunk != null)
            {
                foreach (StaticPrefab staticPrefab in CurChunk.NearbyStaticPrefabs)
                {
                    if (staticPrefab.IsTileOccupied((int)collidedTileLoc.X, (int)collidedTileLoc.Y))
                    {
                        HitStaticPrefab(staticPrefab, Pos);
                        return;
                    }
                }
            }

            ExplodeFX();
            IsDead = true;
        }

        /// <summary>
        /// Base handling runs first, then the projectile bursts and dies. The extra spell binding
        /// applies only to the local player's own shots while the debug view is open, and only to
        /// the two dripper prefab types.
        /// </summary>
        protected override void HitStaticPrefab(StaticPrefab staticPrefab, Vector2 collisionPoint)
        {
            base.HitStaticPrefab(staticPrefab, collisionPoint);
            ExplodeFX();
            IsDead = true;

            if (Owner == SpaceGame._playerEntity && GameInput.DebugOpen)
            {
                if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOSTONE_DRIPPER || staticPrefab.StaticPrefabType == StaticPrefabType.XENOSTONE_DRIPPER_FACING_RIGHT)
                {
                    SP_XenostoneDripper sP_XenostoneDripper = staticPrefab as SP_XenostoneDripper;

                    if (Spell != null)
                    {
                        sP_XenostoneDripper.BindSpell(Spell);
                        sP_XenostoneDripper.HitBySpell(Spell);
                    }
                }
            }
        }

        /// <summary>
        /// One-shot impact effect, played on entity, tile and prefab hits but not on timeout.
        /// </summary>
        protected virtual void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/firepot_impact", Pos, ParticleDepth.OVER_LIGHTING);
        }

        /// <summary>
        /// Called every frame. Reusing _pID keeps a single persistent trail at the current
        /// position.
        /// </summary>
        protected virtual void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_energy_bolt", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        /// <summary>
        /// Turns toward the target by at most 9 rad/s, snapping when the remaining angle fits in
        /// one step. At 16 ms a step is 0.144 rad, so a 0.5 rad error shrinks to 0.356. Velocity is
        /// rebuilt from the new angle with its old length.
        /// </summary>
        public void HandleSeekingBehavior(GameTime gameTime)
        {
            if (!IsDead)
            {
                float angleToTarget = GeomUtils.getAimAngleRad(X, Y, _target.CurGlobalCenter.X, _target.CurGlobalCenter.Y);

                float diffInAngle = GeomUtils.diffAngleRadSlow(Rotation, angleToTarget);

                float elapsed = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

                float seekSpeed = 9; //rad/sec

                if (Math.Abs(diffInAngle) > elapsed * seekSpeed)
                {
                    if (diffInAngle > 0)
                    {
                        Rotation -= elapsed * seekSpeed;
                    }
                    else if (diffInAngle < 0)
                    {
                        Rotation += elapsed * seekSpeed;
                    }
                }

                else
                {
                    Rotation = angleToTarget;
                }

                float length = Velocity.Length();
                Velocity = GeomUtils.angleRadToVector(Rotation) * length;
            }
        }

        /// <summary>
        /// Moves the light level toward a random goal in [2, 4) at 32 units per second, picking a
        /// new goal once it passes the old one; at 16 ms that is 0.512 per frame. From
        /// _startFadeOutTime to LifeTime the output scales down linearly: with 8000 and 10000, at
        /// 9000 ms it is half.
        /// </summary>
        public void HandleLighting(GameTime gameTime)
        {
            if (_lightLevel < _nextLightLevel)
            {
                _lightLevel += gameTime.ElapsedGameTime.Milliseconds / 1000f * 32;
                if (_lightLevel > _nextLightLevel)
                {
                    _nextLightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);
                }
            }
            else
            {
                _lightLevel -= gameTime.ElapsedGameTime.Milliseconds / 1000f * 32;
                if (_lightLevel < _nextLightLevel)
                {
                    _nextLightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);
                }
            }

            float lightLevel = _lightLevel;
            if (_curTime >= _startFadeOutTime)
            {
                float percent = ((float)_curTime - _startFadeOutTime) / ((float)LifeTime - _startFadeOutTime);
                lightLevel = _lightLevel * (1 - (float)percent);
            }

            // Keeps the scaled level from going negative if _curTime has passed LifeTime.
            if (lightLevel < 0)
            {
                lightLevel = 0;
            }

            _map.NaiveLightRadiusDynamic(new Vector2(X + Width / 2, Y + Height / 2), lightLevel * 1);
        }

        /// <summary>
        /// Counts whole milliseconds. Death comes on the first frame strictly past LifeTime.
        /// </summary>
        private void HandleTimeout(GameTime gameTime)
        {
            _curTime += gameTime.ElapsedGameTime.Milliseconds;

            if (_curTime > LifeTime)
            {
                IsDead = true;
            }
        }

        /// <summary>
        /// Draws nothing; the projectile is seen only through its particle trail, impact effects
        /// and dynamic light.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
        }
    }
}
