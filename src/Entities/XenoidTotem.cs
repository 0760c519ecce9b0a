/*
 * Runs a wall-mounted Xenoid totem mob whose behavior depends on its XeniteSymbol element. Each
 * Update pins the totem when the tile in its latch direction blocks grabbing, lights its orb and
 * dispatches to one per-element routine. Timed elements count down the shared _fireDelay and, on
 * the host, request the FIRE action; PerformActionHelper turns that into the single_action
 * animation plus a call to Fire, which spawns chaos bolts, calm-mind bolts or flame walls. Frost
 * and energy instead track the target from FindClosestValidTarget, store a beam for DrawOver, and
 * freeze or damage the target on each timer expiry. Deaths end in the retract animation, whose
 * finish sets IsDead. RotByte, element and Spriter entity name persist through XML attributes and
 * network serialization, and SetEntity defers the entity switch until the animator is loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Flora;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities {
    /// <summary>
    /// RotByte in 0..3 sets the sprite angle, the latch direction and the flame-wall side. Any
    /// other value leaves the latch point at the center, flame walls at BoxSide.NONE and the
    /// rotation unchanged.
    /// </summary>
    class XenoidTotem : SpriterMob {
        #region System
        /// <summary>
        /// Kept even before the animator exists, so that AnimatorLoaded, XML saving and network
        /// serialization can all use it.
        /// </summary>
        string _entityName = "xenoid_totem_00";
        /// <summary>
        /// The constructor picks one of these five at random. Loaded saves and network spawns
        /// replace the choice through SetEntity.
        /// </summary>
        List<String> _allEntityNames = new List<string>() {
            "xenoid_totem_00",
            "xenoid_totem_01",
            "xenoid_totem_02",
            "xenoid_totem_03",
            "xenoid_totem_04",
        };
        #endregion
        #region Particles
        int _pIDEmerge;
        #endregion
        #region Behavior
        bool _latched = true;
        bool _playerSpawned = false;
        PlayerEntity _playerOwner;
        //how long unpowered before totem auto-removes
        double _timeWithoutOwner = 0;
        float t;
        int _aiStepCount;
        int _aiStepLimit;
        #endregion
        #region Elements
        /// <summary>
        /// Holds the XeniteSymbol default until SetTotemType runs. UpdateCharMap,
        /// UpdateTotemBehavior and Fire all switch on it.
        /// </summary>
        XeniteSymbol _totemElement;
        /// <summary>
        /// SetTotemType resets this to null on every call and fills it only for ELEMENT_CHAOS.
        /// </summary>
        Spell _curSpell;
        #endregion
        #region Particle Releases
        int _pID0;
        #endregion
        #region Abilities
        #region Fire delays
        /// <summary>
        /// Intervals in milliseconds between timed actions. DEFAULT_FROST_ENERGY_DELAY_MS is the
        /// damage tick used by the energy beam.
        /// </summary>
        static int DEFAULT_CHAOS_FIRE_DELAY_MS = 500;
        static int DEFAULT_HEAT_FIRE_DELAY_MS = 3000;
        static int DEFAULT_FROST_FIRE_DELAY_MS = 3000;
        static int DEFAULT_FROST_ENERGY_DELAY_MS = 1000;
        static int DEFAULT_MIND_FIRE_DELAY_MS = 5000;
        #endregion
        #region Range
        /// <summary>
        /// Pixel radius of the target search in FindClosestValidTarget, so it bounds frost, energy
        /// and mind targeting alike.
        /// </summary>
        static int BEAM_RANGE = 500;
        /// <summary>
        /// Pixel radius around the orb within which a matter totem boosts plant growth.
        /// </summary>
        static int MATTER_RANGE = 500;
        #endregion
        #region Chaos Bolts
        /// <summary>
        /// Millisecond countdown shared by every timed element. It starts at 0, so the first shot,
        /// freeze or damage tick happens on the first eligible update. Each expiry reloads the full
        /// delay and drops any overshoot.
        /// </summary>
        double _fireDelay = 0;
        #endregion
        #region Heat - Flame Walls
        /// <summary>
        /// Walls spawned by Fire_Heat. TotemBehavior_Heat updates each one every frame and removes
        /// it once IsDead.
        /// </summary>
        List<FlameWallInstance> _flameWallInstances = new List<FlameWallInstance>();
        #endregion
        #region Beam
        /// <summary>
        /// Cleared and set again each frame by the frost and energy behaviors, then read by
        /// DrawOver. The start and end points keep the values from the last update that had a
        /// target.
        /// </summary>
        bool _drawBeam = false;
        Vector2 _beamStart = Vector2.Zero;
        Vector2 _beamEnd = Vector2.Zero;
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// True when SetEntity ran before the animator existed. AnimatorLoaded clears it and
        /// reapplies _entityName.
        /// </summary>
        bool _cachedEntityName = false;

        /// <summary>
        /// The base call gives a 24 by 24 body. _pID0 is the particle handle later passed to the
        /// body heal and to the spacetime orb effect.
        /// </summary>
        public XenoidTotem()
            : base("Xenoid Totem", "Spriter/Xenoid/XenoidTotem/xenoidTotem", 24, 24, 0) {
            _livingEntityType = LivingEntityType.XENOID_TOTEM;
            _important = true;
            BoundingRadiusRough = 100;
            HostileToDecoyIfAngry = true;
            ViewRange = 800;
            _pIDEmerge = ParticleHandler.GetNextParticleID();

            CanBleed = false;
            _isXenoid = true;

            //random entity
            int randomIndex = MathUtils.random.Next(_allEntityNames.Count);
            String randomEntityName = _allEntityNames[randomIndex];
            // If the animator is not loaded yet, SetEntity only records the name here.
            SetEntity(randomEntityName);

            _pID0 = ParticleHandler.GetNextParticleID();

            SetBestiaryScale(1.0f);
            SetBestiaryOffset(0, 20);
        }

        public XeniteSymbol GetTotemElement() {
            return _totemElement;
        }

        /// <summary>
        /// Records the name and, once the animator exists, switches to the Spriter entity with
        /// exactly that name. An unknown name leaves the current entity showing, while _entityName
        /// still holds the new name that gets saved and sent.
        /// </summary>
        public void SetEntity(String entityName) {
            _entityName = entityName;
            if (_animator == null) {
                _cachedEntityName = true;
                return;
            }
            
            if (_animator.Entity.Name != entityName) {
                //loop through until we find entity name
                foreach (var spriterEntity in _animator.Entity.Spriter.Entities) {
                    if (spriterEntity.Name == entityName) {
                        _animator.SetEntity(spriterEntity);
                        break;
                    }
                }
            }            
        }

        /// <summary>
        /// The element is stored before UpdateCharMap reads it. CHAOS_BOLTS is the only spell
        /// assigned, and it is the spell that chaos bolts are created with.
        /// </summary>
        public void SetTotemType(XeniteSymbol symbol) {
            _curSpell = null;
            _totemElement = symbol;
            UpdateCharMap();

            if (symbol == XeniteSymbol.ELEMENT_CHAOS) {
                _curSpell = Spell.GetNewSpellBySpellType(SpellType.CHAOS_BOLTS);
            }
        }

        void UpdateCharMap() {
            // Clearing first keeps two element skins from stacking. A value outside the eight
            // cases leaves no character map applied.
            ClearCharmap();
            switch (_totemElement) {
                case XeniteSymbol.ELEMENT_BODY:
                    ApplyCharMap("body");
                    break;
                case XeniteSymbol.ELEMENT_CHAOS:
                    ApplyCharMap("chaos");
                    break;
                case XeniteSymbol.ELEMENT_ENERGY:
                    ApplyCharMap("energy");
                    break;
                case XeniteSymbol.ELEMENT_HEAT:
                    ApplyCharMap("flame");
                    break;
                case XeniteSymbol.ELEMENT_MATTER:
                    ApplyCharMap("matter");
                    break;
                case XeniteSymbol.ELEMENT_MIND:
                    ApplyCharMap("mind");
                    break;
                case XeniteSymbol.ELEMENT_SPACETIME:
                    ApplyCharMap("spacetime");
                    break;
                case XeniteSymbol.ELEMENT_FROST:
                    ApplyCharMap("frost");
                    break;
            }
        }

        /// <summary>
        /// Player-Spawned Totems and Decoys
        /// </summary>
        /// <param name="playerEntity"></param>
        public void SetOwner(PlayerEntity playerEntity) {
            // _playerSpawned turns on the ownership timeout in Update. Owner is the damager that
            // the energy beam passes to DamagedByDirectDamage.
            _playerOwner = playerEntity;
            _playerSpawned = true;
            Owner = playerEntity;
        }

        public Vector2 GetLatchLocation() {
            int latchX = 0;
            int latchY = 0;

            // Maps RotByte to a unit step, with positive Y downward: 0 down, 1 left, 2 up, 3
            // right.
            switch (RotByte) {
                case 0:
                    latchX = 0;
                    latchY = 1;
                    break;
                case 1:
                    latchX = -1;
                    latchY = 0;
                    break;
                case 2:
                    latchX = 0;
                    latchY = -1;
                    break;
                case 3:
                    latchX = 1;
                    latchY = 0;
                    break;
            }

            //actual bl center is most important effective point
            var c = Pos + new Vector2(Width / 2, Height / 2);
            // Steps one 32-pixel tile from the center in that direction. For example, Pos (100,
            // 200) with a 24 by 24 size and RotByte 0 gives center (112, 212) and latch point
            // (112, 244).
            var latchLoc = c + new Vector2(32 * latchX, 32 * latchY);
            return latchLoc;
        }
        //blocks beneath
        public Tiles.Tile GetLatchedTile() {
            var l = GetLatchLocation();
            return _map.GetTileAtPoint(l);
        }

        /// <summary>
        /// Tests the given point rather than the totem itself. It returns true when the tile
        /// containing the point blocks grabbing, and Update uses that result to hold the totem in
        /// place.
        /// </summary>
        public bool IsLatched(Vector2 latchPoint) {
            IntPoint i = Map.GetTileLocAtPoint(latchPoint);

            if (_map.IsTileBlockingGrab(i.X, i.Y)) {
                return true;
            }
            return false;

        }
        #endregion
        #region Overrides
        /// <summary>
        /// Runs once the Spriter animator has loaded. It first applies any entity name cached by
        /// SetEntity, then plays emerge.
        /// </summary>
        protected override void AnimatorLoaded() {
            base.AnimatorLoaded();
            if (_cachedEntityName && _animator != null) {
                _cachedEntityName = false;
                SetEntity(_entityName);
            }
            PerformAction(LivingEntityAction.EMERGE, 1000, 1000);
        }

        protected override void InitializeDrops() {

        }

        /// <summary>
        /// Drives the action cycle. Emerge, flinch and single_action all return to idle. Retract,
        /// reached through DIE or DESPAWN, is the last step and marks the entity dead.
        /// </summary>
        protected override void _animator_AnimationFinished(string animationName) {
            switch (animationName) {
                case "flinch":
                    PerformAction(LivingEntityAction.IDLE, 500, 500);
                    break;
                case "emerge":
                    PerformAction(LivingEntityAction.IDLE, 500, 500);
                    break;
                case "retract":
                    IsDead = true;
                    break;
                case "single_action":
                    PerformAction(LivingEntityAction.IDLE, 500, 500);
                    break;
            }
        }

        protected override void _animator_EventTriggered(string eventName) {
            base._animator_EventTriggered(eventName);
        }

        public override void Update(GameTime gameTime, Map map) {
            //prevent smashing due to gravity
            var latched = IsLatched(GetLatchLocation());
            if(latched) {
                IgnoreGravityThisUpdate = true;
                Velocity = Vector2.Zero;
            }
            base.Update(gameTime, map);
            //readjust after movement
            if (latched) {
                IgnoreGravityThisUpdate = true;
                Velocity = Vector2.Zero;
            }

            //handle light            
            var emitPoint = GetSpriterGlobalBonePosition("xenite_totem_var0_orb");
            _map.LightRadiusSimple(emitPoint, 5f);

            #region Rotate
            HandleRotation();
            // The animator gets the RotByte-derived angle every frame.
            _animator.Rotation = Rotation;
            #endregion
            #region AI
            // A dying totem skips AI, the owner timeout and every elemental behavior, so it stops
            // acting while retract plays.
            if (Dying) {
                return;
            }

            if (NetworkUtils.IsHost) {
                UpdateWithAI(gameTime);
            }
            #endregion
            #region Player-Spawned Totems/Decoys timeout
            // A player-spawned totem stays alive only while some player lists it in Pets. Once it
            // has gone unclaimed for more than 1000 ms it is given DIE, and being claimed again
            // resets the timer to 0.
            if (_playerSpawned) {
                bool foundOwner = false;
                foreach (var p in _map.Players) {
                    if (p.Pets.Contains(this)) {
                        foundOwner = true;
                    }
                }
                if (!foundOwner) {
                    _timeWithoutOwner += gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (_timeWithoutOwner > 1000) {                        
                        PerformAction(LivingEntityAction.DIE, 1000, 1000);
                    }
                }
                else {
                    _timeWithoutOwner = 0;
                }
            }
            #endregion
            #region Elemental Behaviors
            // Runs on every peer. Each behavior decides for itself whether it needs the host
            // check.
            UpdateTotemBehavior(gameTime);
            #endregion
        }

        void UpdateTotemBehavior(GameTime gameTime) {
            switch (_totemElement) {
                case XeniteSymbol.ELEMENT_BODY:
                    TotemBehavior_Body(gameTime);
                    break;
                case XeniteSymbol.ELEMENT_CHAOS:
                    TotemBehavior_Chaos(gameTime);
                    break;
                case XeniteSymbol.ELEMENT_HEAT:
                    TotemBehavior_Heat(gameTime);
                    break;
                case XeniteSymbol.ELEMENT_SPACETIME:
                    TotemBehavior_Spacetime(gameTime);
                    break;
                case XeniteSymbol.ELEMENT_FROST:
                    TotemBehavior_Frost(gameTime);
                    break;
                case XeniteSymbol.ELEMENT_ENERGY:
                    TotemBehavior_Energy(gameTime);
                    break;
                case XeniteSymbol.ELEMENT_MIND:
                    TotemBehavior_Mind(gameTime);
                    break;
                case XeniteSymbol.ELEMENT_MATTER:
                    TotemBehavior_Matter(gameTime);
                    break;
            }
        }

        /// <summary>
        /// The orb bone is the origin for projectiles, beams, the heal area, particles and target
        /// distances.
        /// </summary>
        public Vector2 GetEmitPoint() {
            var emitPoint = GetSpriterGlobalBonePosition("xenite_totem_var0_orb");
            return emitPoint;
        }

        /// <summary>
        /// Reached from the FIRE action. Only heat, chaos and mind produce anything; the other
        /// elements do nothing here.
        /// </summary>
        void Fire() {
            switch (_totemElement) {
                case XeniteSymbol.ELEMENT_HEAT:
                    Fire_Heat();
                    break;
                case XeniteSymbol.ELEMENT_CHAOS:
                    Fire_Chaos();
                    break;
                case XeniteSymbol.ELEMENT_MIND:
                    Fire_Mind();
                    break;
            }
        }

        /// <summary>
        /// Not host-gated. It heals within a radius of 256 around the orb every frame and passes
        /// _pID0 as the particle ID.
        /// </summary>
        void TotemBehavior_Body(GameTime gameTime) {
            var e = GetEmitPoint();
            MS_MendArea.HealArea(_map, gameTime, _pID0, e, 256);
        }

        /// <summary>
        /// Host only. Every 500 ms it requests FIRE, whose handler spawns one chaos bolt, and no
        /// target is needed.
        /// </summary>
        void TotemBehavior_Chaos(GameTime gameTime) {
            if (NetworkUtils.IsHost) {
                _fireDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_fireDelay <= 0) {
                    _fireDelay = DEFAULT_CHAOS_FIRE_DELAY_MS;

                    PerformAction(LivingEntityAction.FIRE, -1, -1);
                }
            }
        }

        /// <summary>
        /// Host only, every 5000 ms. The timer is reloaded even when no target is found, so a
        /// failed check still waits the full interval before trying again.
        /// </summary>
        void TotemBehavior_Mind(GameTime gameTime) {
            if (NetworkUtils.IsHost) {
                _fireDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_fireDelay <= 0) {
                    _fireDelay = DEFAULT_MIND_FIRE_DELAY_MS;

                    //valid target check
                    if (FindClosestValidTarget() != null) {
                        PerformAction(LivingEntityAction.FIRE, -1, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every peer and needs the current chunk for its plant list.
        /// </summary>
        void TotemBehavior_Matter(GameTime gameTime) {
            if (CurChunk == null) {
                return;
            }
            var e = GetEmitPoint();            
            foreach (var p in CurChunk.NearbySpriterPlants) {
                if (GeomUtils.isWithin(p.Position, e, MATTER_RANGE)) {
                    // The modifier of 32 and its 2000 ms are refreshed every frame the plant is in
                    // range, so the boost outlasts the totem or the plant leaving range by up to
                    // two seconds.
                    p.GrowthSpeedModifier = 32;
                    p.GrowthSpeedModifierTimeRemainingMS = 2000;
                }
            }
        }

        void Fire_Chaos() {
            var e = GetEmitPoint();
            // NextDouble times pi gives an angle in [0, pi), and subtracting pi/2 shifts it to
            // [-pi/2, pi/2), a half circle. For example, a draw of 0.25 gives -pi/4. The speed is
            // uniform in [5, 9).
            var rand = MathUtils.random.NextDouble() * Math.PI;
            rand = -Math.PI / 2 + rand;
            Vector2 aimVector = GeomUtils.angleRadToVector(rand);
            var speed = (float)MathUtils.random.NextDouble() * 4 + 5;
            // The float argument is drawn from [15, 19), and the bool is true half the time.
            var p = new ChaosBolt(_curSpell, _map, e.X, e.Y, aimVector * speed, this, null, 0, 
                (float)MathUtils.random.NextDouble() * 4 + 15, MathUtils.random.NextDouble() < 0.5, 1f);
            EntityHandler.AddTopProjectile(_map, p);
        }

        void Fire_Mind() {
            var e = GetEmitPoint();
            // Searches again instead of reusing the check in TotemBehavior_Mind. It aims at
            // whichever target is closest now and does nothing if none remains.
            var lastTarget = FindClosestValidTarget();
            if(lastTarget != null) {
                Vector2 aimVector = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(e, lastTarget.CurGlobalCenter));
                var speed = (float)MathUtils.random.NextDouble() * 4 + 5;
                var p = new CalmMindBolt(_curSpell, _map, e.X, e.Y, aimVector * speed, this, lastTarget, 0, 1f);
                EntityHandler.AddTopProjectile(_map, p);
            }
        }

        void TotemBehavior_Heat(GameTime gameTime) {
            // Only the fire timer is host-only. Existing walls are updated on every peer.
            if (NetworkUtils.IsHost) {                
                _fireDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_fireDelay <= 0) {
                    _fireDelay = DEFAULT_HEAT_FIRE_DELAY_MS;

                    PerformAction(LivingEntityAction.FIRE, -1, -1);
                }
            }

            //flame wall
            for (int i = _flameWallInstances.Count - 1; i >= 0; i--) {
                var wall = _flameWallInstances[i];
                wall.Update(gameTime);
                if (wall.IsDead) {
                    _flameWallInstances.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Places a wall relative to the horizontal center and bottom edge, offset 8 pixels along
        /// the RotByte axis. The sum is cast to int before the integer division by 32. For example,
        /// X 100, Y 200, size 24 by 24 and RotByte 0 give placeX 112/32 = 3, placeY 232/32 = 7 and
        /// side TOP.
        /// </summary>
        void Fire_Heat() {
            var spawnX = 0;
            var spawnY = 0;
            int dist = 8;
            var dir = BoxSide.NONE;
            switch (RotByte) {
                case 0:
                    spawnY = dist;
                    dir = BoxSide.TOP;
                    break;
                case 1:
                    spawnX = -dist;
                    dir = BoxSide.RIGHT;
                    break;
                case 2:
                    spawnY = -dist;
                    dir = BoxSide.BOTTOM;
                    break;
                case 3:
                    spawnX = dist;
                    dir = BoxSide.LEFT;
                    break;
            }

            int placeX = (int)(X + Width / 2 + spawnX) / 32;
            int placeY = (int)(Y + Height + spawnY) / 32;
            FlameWallInstance fw = new FlameWallInstance(_map, this,
                placeX, placeY, dir);
            _flameWallInstances.Add(fw);
        }

        /// <summary>
        /// Gets the closest mob or player (other than the owner)
        /// in range with line of sight.
        /// </summary>
        /// <returns></returns>
        LivingEntity FindClosestValidTarget() {
            var e = GetEmitPoint();
            LivingEntity closestValidTarget = null;
            float closestDist = float.MaxValue;
            // Mobs come only from the current chunk's nearby list, so with no chunk only players
            // are searched. A mob must pass IsValidTarget and must not be this totem or any other
            // totem.
            if (CurChunk != null) {
                foreach (var m in CurChunk.NearbyMobs) {
                    if (m != this && m.LivingEntityType != LivingEntityType.XENOID_TOTEM && m.IsValidTarget()) {
                        if (GeomUtils.isWithin(e, m.CurGlobalCenter, BEAM_RANGE)) {
                            float dist = GeomUtils.distance(e, m.CurGlobalCenter);
                            // A candidate replaces the best only if it is strictly closer and in
                            // line of sight. Line of sight is tested last, after the cheaper
                            // distance checks.
                            if (closestValidTarget == null || dist < closestDist) {
                                if (_map.IsLineOfSight(e, m.CurGlobalCenter, null, false)) {
                                    closestValidTarget = m;
                                    closestDist = dist;
                                }
                            }
                        }
                    }
                }
            }
            //then the players
            foreach (var p in _map.Players) {
                if (!p.Pets.Contains(this)) {
                    if (GeomUtils.isWithin(e, p.CurGlobalCenter, BEAM_RANGE)) {
                        float dist = GeomUtils.distance(e, p.CurGlobalCenter);
                        if (closestValidTarget == null || dist < closestDist) {
                            if (_map.IsLineOfSight(e, p.CurGlobalCenter, null, false)) {
                                closestValidTarget = p;
                                closestDist = dist;
                            }
                        }
                    }
                }
            }

            return closestValidTarget;
        }
        /// <summary>
        /// Not host-gated: every peer finds the target and updates the beam for drawing, and the
        /// freeze call is reached on every peer too. The timer only counts down while a target
        /// exists.
        /// </summary>
        void TotemBehavior_Frost(GameTime gameTime) {
            var e = GetEmitPoint();
            _drawBeam = false;
            var target = FindClosestValidTarget();

            //Update beam and freeze
            if(target != null) {
                _drawBeam = true;
                _beamStart = e;
                _beamEnd = target.CurGlobalCenter;

                _fireDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_fireDelay <= 0) {
                    _fireDelay = DEFAULT_FROST_FIRE_DELAY_MS;
                    //freeze
                    StatusEffect freeze = StatusEffect.GetStatusEffectByType(StatusEffectType.FREEZE,
                        target, DEFAULT_FROST_FIRE_DELAY_MS + 500, 1f, false);
                    target.AddStatusEffect(freeze);
                }
            }
        }
        /// <summary>
        /// Beam tracking works as in frost. Each expiry deals 5 energy damage at the target's
        /// center, credited to Owner, which is 5 per second while the target is held.
        /// </summary>
        void TotemBehavior_Energy(GameTime gameTime) {
            var e = GetEmitPoint();
            _drawBeam = false;
            var target = FindClosestValidTarget();
            //Update beam and damage
            if (target != null) {
                _drawBeam = true;
                _beamStart = e;
                _beamEnd = target.CurGlobalCenter;

                _fireDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_fireDelay <= 0) {
                    _fireDelay = DEFAULT_FROST_ENERGY_DELAY_MS;
                    target.DamagedByDirectDamage(Owner, 5, _beamEnd, DamageType.ENERGY);
                }
            }
        }

        void TotemBehavior_Spacetime(GameTime gameTime) {
            var e = GetEmitPoint();
            // Called every frame at the orb's current position on the _pID0 handle, drawn over
            // lighting.
            ParticleHandler.TriggerManagedPersistent(_pID0,
                "ParticleEffects/xenite_totem_spacetime_orb",
                e,
                ParticleDepth.OVER_LIGHTING);
        }
        //rotation of sprite
        public void HandleRotation() {
            // Quarter turns: RotByte 0, 1, 2 and 3 give 0, pi/2, pi and -pi/2. Any other value
            // keeps the last rotation.
            switch (RotByte) {
                case 0:
                    Rotation = 0;
                    break;
                case 1:
                    Rotation = (float)(Math.PI / 2);
                    break;
                case 2:
                    Rotation = (float)(Math.PI);
                    break;
                case 3:
                    Rotation = (float)(-Math.PI / 2);
                    break;
            }
        }

        protected override void UpdateWithAI(GameTime gameTime) {
            // Update calls this only on the host.
            base.UpdateWithAI(gameTime);
            UpdateAI_Owned(gameTime, _map);
        }
        #endregion

        #region Owned AI
        void UpdateAI_Owned(GameTime gameTime, Map map) {
            t -= gameTime.ElapsedGameTime.Milliseconds;
            if (_aiStepCount >= _aiStepLimit) {
                _aiStepCount = 0;
            }
        }
        #endregion

        #region Drawing
        public override void DrawOver(SpriteBatch spriteBatch) {
            base.DrawOver(spriteBatch);
            // The beam is drawn only for frost or energy. Two translucent strokes 12 and 8 wide
            // form the glow, and a 3-wide white stroke forms the core.
            if (_drawBeam) {
                if (GetTotemElement() == XeniteSymbol.ELEMENT_FROST) {
                    Graphics.DrawLaser(spriteBatch, _beamStart, _beamEnd, Color.Cyan * 0.75f, 12, false);
                    Graphics.DrawLaser(spriteBatch, _beamStart, _beamEnd, Color.Cyan * 0.75f, 8, false);
                    Graphics.DrawLaser(spriteBatch, _beamStart, _beamEnd, Color.White * 0.75f, 3, false);
                }
                else if (GetTotemElement() == XeniteSymbol.ELEMENT_ENERGY) {
                    Graphics.DrawLaser(spriteBatch, _beamStart, _beamEnd, Color.Purple * 0.75f, 12, false);
                    Graphics.DrawLaser(spriteBatch, _beamStart, _beamEnd, Color.Purple * 0.75f, 8, false);
                    Graphics.DrawLaser(spriteBatch, _beamStart, _beamEnd, Color.White * 0.75f, 3, false);
                }
            }
        }
        #endregion

        #region Attacked Behavior (Flinch)
        public override void DamagedByEntity(DynamicEntity entityDamager) {
            base.DamagedByEntity(entityDamager);
            // Flinching is decided on the host only and never while dying.
            if (NetworkUtils.IsHost && !Dying) {
                if (CanFlinch()) {
                    PerformAction(LivingEntityAction.FLINCH, 2000, 2000);
                }
            }
        }
        #endregion

        #region Actions
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction) {
            switch (livingEntityAction) {
                // EMERGE and FIRE stop motion and play one-shot animations whose finish returns to
                // idle.
                case LivingEntityAction.EMERGE:
                    VelX = 0;
                    VelY = 0;
                    isMoving = false;
                    PlayAnimationOnce("emerge", 0.0f, 1f);
                    break;
                case LivingEntityAction.FIRE:
                    VelX = 0;
                    VelY = 0;
                    isMoving = false;
                    PlayAnimationOnce("single_action", 0.0f, 1f);                    
                    // Fire is called as the single_action animation starts, not at its end.
                    Fire();
                    break;
                case LivingEntityAction.FLINCH:
                    CollisionsEnabled = false;
                    isMoving = false;
                    // The flinch animation is played with 125 as its second argument.
                    PlayAnimationOnce("flinch", 125f, 1f);
                    break;
                // DESPAWN and DIE do the same thing: mark the totem dying, start the corpse timer
                // and play retract.
                case LivingEntityAction.DESPAWN:
                    Dying = true;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    PlayAnimationOnce("retract", 250, 1f);
                    break;
                case LivingEntityAction.DIE:
                    Dying = true;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    PlayAnimationOnce("retract", 250, 1f);
                    break;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }
        #endregion

        #region Network can flinch

        bool CanFlinch() {
            // Refuses during emerge, retract, die, forward attack and DO_STUFF, and while flinch
            // is playing or queued next, so repeated hits cannot restart it.
            if (_curLivingEntityAction != LivingEntityAction.EMERGE &&
                        _curLivingEntityAction != LivingEntityAction.RETRACT &&
                        _curLivingEntityAction != LivingEntityAction.DIE &&
                        _curLivingEntityAction != LivingEntityAction.ATTACK_FORWARD &&
                        _curLivingEntityAction != LivingEntityAction.DO_STUFF &&
                        _animator.CurrentAnimation.Name != "flinch" &&
                        (_animator.NextAnimation == null || _animator.NextAnimation.Name != "flinch")) {
                return true;
            }
            return false;
        }
        #endregion
        #region Networking

        public override void NetworkSerializeCurrentAction(BinaryWriter outmsg) {
            base.NetworkSerializeCurrentAction(outmsg);
            switch (_curLivingEntityAction) {

            }
        }

        public override void NetworkDeserializeCurrentAction(BinaryReader inmsg) {
            base.NetworkDeserializeCurrentAction(inmsg);
            switch (_curLivingEntityAction) {

            }

        }
        #endregion
        #region Death Behavior
        protected override void StartDeath() {
            base.StartDeath();
            // Routes every death through DIE, so it plays retract, and the finish of retract sets
            // IsDead.
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
        #endregion

        #region Save Properties
        /// <summary>
        /// RotByte and the element are written as invariant-culture integers, the spawned flag with
        /// bool.ToString, and the entity name as given. ReadXMLAttributes reads the same four
        /// attribute names.
        /// </summary>
        public override void WriteXMLAttributes(System.Xml.XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("RotByte");
            xmlWriter.WriteString(RotByte.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("PlayerSpawned");
            xmlWriter.WriteString(_playerSpawned.ToString());
            xmlWriter.WriteEndAttribute();

            int totemElementInt = (int) _totemElement;
            xmlWriter.WriteStartAttribute("TotemElement");
            xmlWriter.WriteString(totemElementInt.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("EntityName");
            xmlWriter.WriteString(_entityName);
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(System.Xml.Linq.XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);
            // Each attribute is optional and skipped when absent.
            if (itemXMLData.Attribute("RotByte") != null) {
                RotByte = byte.Parse(itemXMLData.Attribute("RotByte").Value, CultureInfo.InvariantCulture);
            }

            if (itemXMLData.Attribute("PlayerSpawned") != null) {
                _playerSpawned = bool.Parse(itemXMLData.Attribute("PlayerSpawned").Value);
            }

            // A TotemElement value that fails to parse is swallowed, leaving the element as it
            // was.
            try {
                if (itemXMLData.Attribute("TotemElement") != null) {
                    int totemElementInt = int.Parse(itemXMLData.Attribute("TotemElement").Value, CultureInfo.InvariantCulture);
                    SetTotemType((XeniteSymbol)totemElementInt);
                }
            } catch (Exception) {

            }

            // The entity name is applied last. It is cached if the animator has not loaded yet.
            if (itemXMLData.Attribute("EntityName") != null) {
                String entityName = itemXMLData.Attribute("EntityName").Value;
                SetEntity(entityName);
            }
        }
        #endregion
        #region Network Save/Spawn
        public override void NetworkSerialize(BinaryWriter binWriter) {
            // The order written here, RotByte, one byte of element and then the length-prefixed
            // entity name string, must match NetworkDeserialize exactly.
            base.NetworkSerialize(binWriter);
            binWriter.Write(RotByte);
            byte totemByte = (byte) (int) _totemElement;
            binWriter.Write(totemByte);
            binWriter.Write(_entityName);
        }

        protected override void NetworkDeserialize(BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);
            // Reads in the order NetworkSerialize wrote. SetTotemType then rebuilds the character
            // map and spell on the receiving side.
            RotByte = inmsg.ReadByte();

            byte totemByte = inmsg.ReadByte();
            SetTotemType((XeniteSymbol)totemByte);

            string entityName = inmsg.ReadString();
            SetEntity(entityName);
        }
        #endregion

        public override float GetAdjustedDamage(float unadjustedDamage, float armorPiercingFlat, float armorPiercingPercent, DamageType damageType, Vector2 collisionPoint, Bone bone = null, string boneName = "") {
            return base.GetAdjustedDamage(unadjustedDamage, armorPiercingFlat, armorPiercingPercent, damageType, collisionPoint, bone, boneName);
        }
    }
}
