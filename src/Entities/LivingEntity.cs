/*
 * Holds what every creature and the player share: health, damage and death, loot, status effects,
 * the action timer, the AI target and anger, sounds, saving and network state. Each Update
 * advances the timers. When health is at zero, it runs StartDeath (loot) and then the DIE action,
 * and HandleDying counts the corpse time down until IsDead. All damage entry points funnel through
 * DealDamage, which uses GetAdjustedDamage and then Damaged for sound and blood. DamagedByEntity
 * then angers the creature through PissedOffBy. PerformAction resets fn, picks a length fm and
 * lets PerformActionHelper move the body. Copies built by NetworkDeserializeNew are marked
 * PooBrain and follow state sent by the host.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using Demina;
using SignsOfLife.Entities.Bosses;
using SignsOfLife.Entities.Enemies;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Mobs.Golems;
using SignsOfLife.Entities.Mobs.TestBots;
using SignsOfLife.Entities.NPCs;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.NPCs.Dog;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// Base of every creature and of the player: health and damage, death and drops, status
    /// effects, the timed action loop (PerformAction/fn/fm) that the AI drives, an AI target, and
    /// the input flags that the game input sets on players.
    /// </summary>
    abstract class LivingEntity : DynamicEntity
    {
        #region Statics

        /// <summary>
        /// Milliseconds a body stays after dying. It is copied into _dieTimeRemaining at
        /// construction and again by the DIE action, so a change affects every later death.
        /// </summary>
        public static int CORPSE_STAY_TIME = 5000;

        /// <summary>Owner of damage and projectiles that come from the world itself.</summary>
        public static DynamicEntity World = null;

        public static Dictionary<int, LivingEntity> _livingEntityByID = new Dictionary<int, LivingEntity>();

        protected static int MIN_TIME_SINCE_SETORCLEAR_AISTATE = 2000;

        /// <summary>
        /// Cache for GetLivingEntityBounds: one entry per type, filled on first request and kept.
        /// </summary>
        private static Dictionary<LivingEntityType, Rectangle> _boundsByType = new Dictionary<LivingEntityType, Rectangle>();

        #endregion

        /// <summary>
        /// NULL until a subclass constructor sets its own type, as LarvalEgg does.
        /// </summary>
        protected LivingEntityType _livingEntityType = LivingEntityType.NULL;
        /// <summary>
        /// -1 until assigned; it is the first value NetworkSerialize writes.
        /// </summary>
        private int _livingEntityID = -1;

        private float _health = 100f;
        /// <summary>
        /// The base value only. MaxHealth adds the status-effect bonus when read.
        /// </summary>
        private float _maxHealth = 100f;
        /// <summary>
        /// Armour points subtracted by GetAdjustedDamage for physical, explosion, fall, half-pierce
        /// and xenite damage. DamageReductionPercent then scales that result.
        /// </summary>
        public float DamageReductionFlat = 0f;
        public float DamageReductionPercent = 0f;

        protected int _dieTimeRemaining;
        /// <summary>
        /// Keeps StartDeath to one run per death. Update clears it when health is above zero again
        /// and the creature is not dying.
        /// </summary>
        private bool _deathStarted;

        public bool _important;
        public bool ProtectedFromDespawn;
        public bool SpawnsInLight = false;
        public long LastSeen;
        /// <summary>
        /// An intangible creature cannot be targeted, damaged or hurt by melee weapons.
        /// </summary>
        public bool Intangible;
        /// <summary>
        /// Set on copies built from network data. Update then leaves DisplayPos alone.
        /// </summary>
        public bool PooBrain;
        public bool CanBleed = true;
        public bool CanBeTeleported = true;
        public bool CanScan = true;
        public bool Scanned;
        public bool HasFallDamage = true;
        public bool HostileToPlayer;
        public bool HostileToDecoyIfAngry;
        /// <summary>On the xenoid side: xenoid-side creatures are not angered by each other.</summary>
        public bool _isXenoid;
        public bool _canShoveAround = true;
        public bool IgnoreGravityThisUpdate;
        public float _gravityMod = 1f;
        /// <summary>
        /// Filled by DetermineJumpHeight: whole 32 px tiles a jump clears.
        /// </summary>
        protected int _physTileJumpHeight;
        protected bool _standingOnItem;
        public float ViewRange = 800f;
        public Vector2 EyeOffset = Vector2.Zero;
        public Color BloodColor = new Color(204, 0, 0);
        /// <summary>
        /// -1 until a subclass records a tile; LarvalEgg rewrites both every update.
        /// </summary>
        public int AttachedTileX = -1;
        public int AttachedTileY = -1;
        public int LastTileTypeID;
        /// <summary>
        /// Counted down only while positive, so it stops at the first value at or below zero, for
        /// example 5 - 16.67 = -11.67.
        /// </summary>
        public float _timeSinceLastStep;
        public string BestiaryCategory = "UNKNOWN";
        public bool BestiaryFlip;
        public bool DoOverrideBestiaryScale;
        public float OverrideBestiaryScale = 1f;
        public bool DoOverrideBestiaryOffset;
        public Vector2 OverrideBestiaryOffset = Vector2.Zero;

        // Status effects
        public List<StatusEffect> _statusEffects = new List<StatusEffect>();
        /// <summary>
        /// Per-frame sums that status effects add to. UpdateStatusEffects resets them at the start
        /// of each frame.
        /// </summary>
        private LivingEntityStatusEffects _livingEntityStatusEffects = new LivingEntityStatusEffects();
        public List<StatusEffectType> DisplayingStatusEffectTypes = new List<StatusEffectType>();

        // AI
        public DynamicEntity Target;
        /// <summary>
        /// Write through the AIState property so the state timer restarts on a real change.
        /// </summary>
        protected AIState _aiState = AIState.IDLE;
        protected LivingEntityAction _curLivingEntityAction = LivingEntityAction.IDLE;
        /// <summary>
        /// fn: ms since the last PerformAction; Update adds elapsed time and PerformAction sets it
        /// to 0.
        /// </summary>
        protected float fn;
        /// <summary>
        /// fm: the length in ms that PerformAction picked for the current action.
        /// </summary>
        protected float fm;
        /// <summary>
        /// fo is the speed RUN_LEFT and RUN_RIGHT give to _speed.
        /// </summary>
        protected float fo = 1f;
        /// <summary>
        /// fp is the speed WALK_LEFT and WALK_RIGHT give to _speed.
        /// </summary>
        protected float fp = 0.35f;
        protected int _timeSinceSetOrClearAIState;
        /// <summary>
        /// Entities that angered this creature, without duplicates. Calm empties it.
        /// </summary>
        protected List<DynamicEntity> _pissedOffBy = new List<DynamicEntity>();
        /// <summary>
        /// Counts down in Update; while above zero IsCalm is true and CheckForTarget picks no
        /// player.
        /// </summary>
        private float _calmTimeMS;
        /// <summary>
        /// Raised by UpdateAll on every peer.
        /// </summary>
        protected int _curCheckForTargetTime;
        protected int _checkForTargetTime = 1000;

        // Time in the current action, counted up each update for the AI loops that measure
        // their own action lengths (each is compared with its end value by the creature).
        protected float completedActionTimer;
        protected float completeActionTimerEnd = 1000f;
        /// <summary>
        /// Update raises this and the next counters by the elapsed ms on every frame and never
        /// zeroes them. Code that wants a per-action time has to reset them itself.
        /// </summary>
        protected float actionDurationMin;
        protected float actionDurationMax = 1000f;
        protected float actionRemainingDelay;
        protected float basicActionDelay = 1000f;
        protected float _curUpdateDelayAccumulatorMS;
        protected float _curUpdateDelayMS = 1000f;
        protected float _timeTillResumeInAction;
        protected float _desiredTimeTillResumeInAction = 1000f;
        protected float _curActionTime;
        protected float _maxActionTime = 1000f;
        protected float _curActionDelay;
        protected float LongRandomActionDelay = 5000f;
        protected float _timeTillDeath;

        // Movement speeds the creatures pick from
        protected float walkSpeed = 0.35f;
        protected float runSpeed = 1f;
        protected float _walkSpeed = 0.35f;
        protected float _runSpeed = 1f;
        protected float _moveSpeed = 0.35f;
        protected float _baseSpeed = 0.35f;

        protected float _alpha = 1f;
        protected float _simulationSpeed = 1f;
        protected float _deathAnimationSpeed = 1f;
        protected const float ANIM_TO_SECS = 1f;
        protected bool _showDamageNumbers = true;
        protected bool _bloodSpray = true;

        // Drops
        public List<InventoryItemType> DropsTypes = new List<InventoryItemType>();
        public List<IntPoint> DropsMinMax = new List<IntPoint>();
        public List<float> DropsChance = new List<float>();

        // Input flags (set by the game input for players, by the AI for creatures)
        public bool HoldingClimb;
        public bool HoldingDown;
        public bool HoldingRun;
        public bool HoldingCrouch;
        public bool HoldingKick;
        public bool LeftMouseDown;
        public bool RightMouseDown;
        public bool MiddleMouseDown;
        public bool HoldingShield;
        public bool QuickSlot0Active;
        public bool QuickSlot1Active;
        public bool GrappleButtonDown;
        public bool HoldingLight;
        public bool HoldingMap;

        /// <summary>
        /// The corpse timer starts full, and LastSeen is stamped with the game time at creation.
        /// </summary>
        public LivingEntity(float x, float y, int width, int height)
            : base(x, y, width, height)
        {
            _dieTimeRemaining = CORPSE_STAY_TIME;
            LastSeen = SpaceGame._curTime;
        }

        #region Properties

        public LivingEntityType LivingEntityType
        {
            get { return _livingEntityType; }
            set { _livingEntityType = value; }
        }

        public int LivingEntityID
        {
            get { return _livingEntityID; }
            set { _livingEntityID = value; }
        }

        public float Health
        {
            get { return _health; }
            set { _health = value; }
        }

        /// <summary>Includes the max health that status effects add.</summary>
        public float MaxHealth
        {
            // Example: _maxHealth 100 with a +20 effect bonus reads 120. Assigning MaxHealth = 120
            // stores 120 as the base, so it then reads 140.
            get { return _maxHealth + _livingEntityStatusEffects.MaxHealthMod; }
            set { _maxHealth = value; }
        }

        public LivingEntityStatusEffects LivingEntityStatusEffects
        {
            get { return _livingEntityStatusEffects; }
        }

        public List<StatusEffect> StatusEffects
        {
            get { return _statusEffects; }
        }

        public LivingEntityAction CurLivingEntityAction
        {
            get { return _curLivingEntityAction; }
        }

        public AIState AIState
        {
            get { return _aiState; }
            set
            {
                // Assigning the state it already has keeps the timer running.
                if (_aiState != value)
                    _timeSinceSetOrClearAIState = 0;
                _aiState = value;
            }
        }

        public bool IsCalm
        {
            get { return _calmTimeMS > 0f; }
        }

        #endregion

        #region Creation

        /// <summary>
        /// Returns a new creature of the given type, or null for types that have no creature.
        /// </summary>
        public static LivingEntity CreateNew(LivingEntityType livingEntityType)
        {
            // Each type maps to a fresh instance. XENOID_SPECIALIST_ARMORED is the only case that
            // configures the new object before returning it.
            switch (livingEntityType)
            {
                case LivingEntityType.DUGLETTE: return new Duglette();
                case LivingEntityType.BUFFMECHINGTON: return new BuffMechington();
                case LivingEntityType.CRAWLER: return new CrawlMob();
                case LivingEntityType.SPITTER: return new Spitter();
                case LivingEntityType.PUNCHER: return new Puncher();
                case LivingEntityType.HOG: return new Hog();
                case LivingEntityType.ANT: return new NewAnt();
                case LivingEntityType.DOG: return new DogNPC();
                case LivingEntityType.GEOGUY: return new GeoGuy();
                case LivingEntityType.POPPER: return new Popper();
                case LivingEntityType.FLYER: return new Flyer();
                case LivingEntityType.PUPA: return new Pupa();
                case LivingEntityType.LARVAL_EGG: return new LarvalEgg();
                case LivingEntityType.SULFUR_POLYP: return new SulfurPolyp();
                case LivingEntityType.CRICKET_DRONE: return new CricketDrone();
                case LivingEntityType.PINDLEBAG: return new Pindlebag();
                case LivingEntityType.PIONEER_MAINTENANCE_WORKER: return new PioneerMaintenanceWorker();
                case LivingEntityType.IMPALER: return new Impaler();
                case LivingEntityType.ANT_VOLATILE: return new VolatileAnt();
                case LivingEntityType.SOLDIER_ANT: return new SoldierAnt();
                case LivingEntityType.ANT_QUEEN: return new AntQueen();
                case LivingEntityType.NECTAR_GRUB: return new NectarGrub();
                case LivingEntityType.XENOID_SCOUT: return new XenoidScout();
                case LivingEntityType.XENITE_REMNANT: return new XeniteRemnant();
                case LivingEntityType.XENOID_IRONBACK: return new XenoidIronback();
                case LivingEntityType.DRIPPER: return new Dripper();
                case LivingEntityType.LEAPER: return new Leaper();
                case LivingEntityType.DART_CRAWLER: return new DartCrawler();
                case LivingEntityType.MEDUSA_SPIKE: return new MedusaSpike();
                case LivingEntityType.CRAWLER_POD: return new CrawlerPod();
                case LivingEntityType.GOLEM_DIRT: return new DirtGolem();
                case LivingEntityType.GOLEM_STONE: return new StoneGolem();
                case LivingEntityType.GOLEM_GRASS: return new GrassGolem();
                case LivingEntityType.GOLEM_XENITE: return new XeniteGolem();
                case LivingEntityType.CRYSTAL_NUG: return new CrystalNug();
                case LivingEntityType.CRYSTAL_NUG_BABY: return new CrystalNugBaby();
                case LivingEntityType.XENOSTONE_COLOSSUS: return new XenostoneColossus();
                case LivingEntityType.TALL_GRASS_0: return new TallGrass();
                case LivingEntityType.XENOID_TOTEM: return new XenoidTotem();
                case LivingEntityType.XENOID_CHURL: return new XenoidChurl();
                case LivingEntityType.XENOID_CHURL_SCRAPPER: return new XenoidChurlScrapper();
                case LivingEntityType.XENOID_SPECIALIST: return new XenoidSpecialist();
                case LivingEntityType.XENOID_SPECIALIST_ARMORED:
                {
                    XenoidSpecialist specialist = new XenoidSpecialist();
                    specialist.SetArmored(true);
                    return specialist;
                }
                case LivingEntityType.NPC_HUMAN: return new NPCEntity();
                case LivingEntityType.SCANNING_DRONE: return new ScanningDrone();
                case LivingEntityType.TEST_BOT_GAUSS: return new TestBot_Gauss();
                case LivingEntityType.TEST_BOT_BOMB: return new TestBot_Bomb();
                case LivingEntityType.TEST_BOT_TESLA: return new TestBot_Tesla();
                case LivingEntityType.TEST_BOT_HOOKSHOT: return new TestBot_Hookshot();
                case LivingEntityType.TEST_BOT_KINETIC: return new TestBot_Kinetic();
                case LivingEntityType.GREYGUY: return new GreyGuy();
                case LivingEntityType.MONSTRALORP: return new Monstralorp();
                case LivingEntityType.MECHINGTON_BROOD: return new MechingtonBrood();
                case LivingEntityType.BUFFMECHINGTON_MK2: return new BuffMechingtonMk2();
                case LivingEntityType.MECHINGTON_EGG: return new MechingtonEgg();
                case LivingEntityType.XENOID: return new Xenoid("Xenoid", 32, 91, 12);
                case LivingEntityType.POD_FRUIT: return new PodFruit();
                case LivingEntityType.RUINS_HOUND: return new RuinsHound();
                case LivingEntityType.BEE_SWARM: return new BeeSwarm();
                case LivingEntityType.SMALL_PARASITE: return new SmallParasite();
                case LivingEntityType.PRACTICE_DUMMY: return new PracticeDummy();
            }
            // NULL and any type without a case return null. GetLivingEntityBounds and
            // NetworkDeserializeNew both check for it.
            return null;
        }

        /// <summary>
        /// Matches a typed name against the type names, ignoring case, spaces and underscores.
        /// "ARMOREDXENOID" resolves to XENOID. Unknown names give NULL.
        /// </summary>
        public static LivingEntityType GetLivingEntityTypeByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return LivingEntityType.NULL;

            // Example: "soldier ant" becomes "SOLDIERANT", which matches SOLDIER_ANT once the enum
            // name loses its underscore.
            string key = name.ToUpperInvariant().Replace("_", "").Replace(" ", "");
            // This alias is checked before the enum search.
            if (key == "ARMOREDXENOID")
                return LivingEntityType.XENOID;

            foreach (LivingEntityType type in Enum.GetValues(typeof(LivingEntityType)))
            {
                // The first enum value whose name matches without underscores wins.
                if (type.ToString().Replace("_", "") == key)
                    return type;
            }
            return LivingEntityType.NULL;
        }

        /// <summary>
        /// The size of a creature of the given type at (0, 0). Built once per type.
        /// </summary>
        public static Rectangle GetLivingEntityBounds(LivingEntityType livingEntityType)
        {
            Rectangle bounds;
            if (!_boundsByType.TryGetValue(livingEntityType, out bounds))
            {
                // Builds a throwaway instance, so its constructor runs once per type; LarvalEgg's,
                // for one, loads animations.
                LivingEntity livingEntity = CreateNew(livingEntityType);
                // Types without a creature are cached as 32x32.
                bounds = livingEntity != null ? new Rectangle(0, 0, livingEntity.Width, livingEntity.Height) : new Rectangle(0, 0, 32, 32);
                _boundsByType[livingEntityType] = bounds;
            }
            return bounds;
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime, Map map)
        {
            // Stored before anything else, because DealDamage, BloodSpray, EmitGibs and DropLoot
            // do nothing while _map is null.
            _map = map;
            base.Update(gameTime, map);
            // Drawn where it now is; a peer's copies are placed by what the host sends.
            if (!PooBrain)
                DisplayPos = Pos;

            float elapsedMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            fn += elapsedMS;
            completedActionTimer += elapsedMS;
            actionDurationMin += elapsedMS;
            actionRemainingDelay += elapsedMS;
            _curUpdateDelayAccumulatorMS += elapsedMS;
            _timeTillResumeInAction += elapsedMS;
            _curActionTime += elapsedMS;
            // The cast drops the fraction: a 16.67 ms frame adds 16, so this counter falls about
            // 0.67 ms behind per frame at 60 fps.
            _timeSinceSetOrClearAIState += (int)elapsedMS;
            if (_timeSinceLastStep > 0f)
                _timeSinceLastStep -= elapsedMS;
            if (_calmTimeMS > 0f)
                _calmTimeMS -= elapsedMS;

            // Runs once per death thanks to _deathStarted. StartDeath drops the loot, and the DIE
            // action covers creatures whose StartDeath does not make them dying.
            if (!Dying && !IsDead && Health <= 0f && !_deathStarted)
            {
                _deathStarted = true;
                StartDeath();
                // Those that do not play their own death here just fall dead.
                if (!Dying && !IsDead)
                    PerformAction(LivingEntityAction.DIE, 0, 0);
            }
            else if (Health > 0f && !Dying)
            {
                // Health raised above zero before dying re-arms the death check.
                _deathStarted = false;
            }

            // After the death check, so healing effects cannot lift a creature from zero health.
            UpdateStatusEffects(gameTime);

            if (Dying)
            {
                HandleDying(gameTime);
            }
        }

        /// <summary>
        /// Counts the corpse time down; the creature is removed once it runs out.
        /// </summary>
        protected virtual void HandleDying(GameTime gameTime)
        {
            // Milliseconds is the whole-ms part, so a 16.67 ms frame counts 16. At 60 fps a 5000
            // ms corpse lasts 313 frames, about 5.2 s.
            _dieTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
            if (_dieTimeRemaining <= 0)
            {
                _dieTimeRemaining = 0;
                IsDead = true;
            }
        }

        /// <summary>
        /// Runs each status effect for this frame. Per-frame modifiers are reset first, so each
        /// effect adds its share again every frame while it lasts.
        /// </summary>
        protected virtual void UpdateStatusEffects(GameTime gameTime)
        {
            // Without the reset, each effect's additions would pile up frame after frame.
            _livingEntityStatusEffects.Reset(gameTime);
            DisplayingStatusEffectTypes.Clear();
            if (_statusEffects.Count == 0)
                return;

            // Loops over a copy, so an effect that adds or removes effects during its update
            // cannot break the enumeration.
            List<StatusEffect> effects = new List<StatusEffect>(_statusEffects);
            foreach (StatusEffect statusEffect in effects)
            {
                // Every effect applies its resists before any effect updates, so each update sees
                // all resists whatever the list order.
                statusEffect.ApplyResists(gameTime);
            }
            foreach (StatusEffect statusEffect in effects)
            {
                if (!statusEffect.IsDead)
                    statusEffect.Update(gameTime, !Dying);
            }
            foreach (StatusEffect statusEffect in effects)
            {
                if (!statusEffect.IsDead)
                    statusEffect.ApplyLast(gameTime);
            }
            // Effects marked dead during these passes, or replaced by AddStatusEffect, leave the
            // list only here.
            _statusEffects.RemoveAll(s => s.IsDead);

            _livingEntityStatusEffects.ApplyGrowth(gameTime);
        }

        /// <summary>
        /// The AI tick: runs on the host only. Subclasses call this first, then act on AIState.
        /// </summary>
        protected virtual void UpdateWithAI(GameTime gameTime)
        {
            // A target that died, vanished or became intangible is dropped at the next AI tick.
            if (Target != null && !Target.IsValidTarget())
            {
                Target = null;
            }
        }

        /// <summary>
        /// Per-frame work that runs on every peer, host or not: counts the time to the next
        /// target check.
        /// </summary>
        protected virtual void UpdateAll(GameTime gameTime, Map map)
        {
            _curCheckForTargetTime += gameTime.ElapsedGameTime.Milliseconds;
        }

        /// <summary>
        /// Takes the nearest player in sight within ViewRange as the target, for creatures hostile
        /// to players; keeps the current target while it is still valid.
        /// </summary>
        protected void CheckForTarget(Map map)
        {
            // The current target is kept while valid and within ViewRange, without rechecking line
            // of sight or hostility. A target set by PissedOffBy therefore stays while in range.
            if (Target != null && Target.IsValidTarget() && GeomUtils.isWithin(Target.CurGlobalCenter, CurGlobalCenter, ViewRange))
                return;
            // Cleared before the hostility check, so a calm or non-hostile creature also loses a
            // target that moved out of range.
            Target = null;
            if (!HostileToPlayer || map == null || IsCalm)
                return;

            float best = float.MaxValue;
            PlayerEntity found = null;
            foreach (PlayerEntity player in map.Players)
            {
                if (!player.IsValidTarget())
                    continue;
                float dist = GeomUtils.distance(player.CurGlobalCenter, CurGlobalCenter);
                // Distance is tested first, so line of sight is checked only for closer
                // candidates. With the strict comparison, a tie keeps the earlier player in
                // map.Players.
                if (dist <= ViewRange && dist < best && map.IsLineOfSight(CurGlobalCenter, player.CurGlobalCenter, null, false))
                {
                    best = dist;
                    found = player;
                }
            }
            if (found != null)
                FoundTarget(found);
        }

        protected void ClearAIState()
        {
            Target = null;
            AIState = AIState.IDLE;
            // The setter restarts the timer only on a change; this also restarts it when the
            // creature was already IDLE.
            _timeSinceSetOrClearAIState = 0;
        }

        /// <summary>
        /// Sets the target and turns angry. Subclasses add their own reaction.
        /// </summary>
        protected virtual void FoundTarget(DynamicEntity foundTarget)
        {
            Target = foundTarget;
            _timeSinceSetOrClearAIState = 0;
        }

        /// <summary>
        /// Remembers that the entity angered this creature, so it is taken as a target.
        /// </summary>
        public virtual void PissedOffBy(DynamicEntity entity)
        {
            // Null and self are ignored.
            if (entity == null || entity == this)
                return;
            // Anger ends any calm at once.
            _calmTimeMS = 0f;
            if (!_pissedOffBy.Contains(entity))
                _pissedOffBy.Add(entity);
            // An existing target is kept; the angering entity becomes the target only when there
            // is none.
            if (Target == null)
                Target = entity;
            if (AIState != AIState.ANGRY)
                AIState = AIState.ANGRY;
        }

        /// <summary>
        /// Calms the creature for the given time: it forgets its target and grudges.
        /// </summary>
        public virtual void Calm(float timeMS)
        {
            // A shorter calm never cuts a longer one: with 5000 ms left, Calm(2000) keeps 5000.
            _calmTimeMS = Math.Max(_calmTimeMS, timeMS);
            _pissedOffBy.Clear();
            // Only a creature with a target goes back to IDLE here; one that is ANGRY with no
            // target stays ANGRY.
            if (Target != null)
            {
                ClearAIState();
            }
        }

        /// <summary>Turns the creature upside down to cling to a ceiling.</summary>
        public virtual void Hang()
        {
            Rotation = (float)Math.PI;
            MovementState = MovementState.FLYING;
        }

        public virtual void Disrupt()
        {
            // The double-jump pack refuses to fire while the wearer's DisruptTime is above zero.
            DisruptTime = 3000;
            Target = null;
        }

        /// <summary>
        /// A creature lives in its chunk's mob list (players are kept by the map): it leaves the
        /// old chunk's list and joins the new one's.
        /// </summary>
        public override void EnteredChunk(Chunk newChunk, bool activateChunk)
        {
            // Read before the base call, which handles the move to the new chunk.
            Chunk oldChunk = CurChunk;
            base.EnteredChunk(newChunk, activateChunk);
            if (newChunk == null || this is PlayerEntity)
                return;
            // Re-entering the same chunk does not remove the creature first; MoveMobToChunk still
            // runs.
            if (oldChunk != null && oldChunk != newChunk)
                oldChunk.RemoveMobFromChunk(this);
            newChunk.MoveMobToChunk(this);
        }

        public override bool IsValidTarget()
        {
            return !Dying && !IsDead && !Intangible && base.IsValidTarget();
        }

        #endregion

        #region Actions

        public void PerformAction(LivingEntityAction livingEntityAction)
        {
            PerformAction(livingEntityAction, 0, 0);
        }

        /// <summary>
        /// Starts an action that lasts a random time between min and max ms (fm); fn counts the
        /// time spent in it. The host sends the action to the peers.
        /// </summary>
        public virtual void PerformAction(LivingEntityAction livingEntityAction, int minDurationMS, int maxDurationMS)
        {
            // A max below the min becomes the min, so the length is fixed.
            if (maxDurationMS < minDurationMS)
                maxDurationMS = minDurationMS;

            // Restarts the time counted in the action.
            fn = 0;
            // Random.Next excludes the upper bound: Next(1000, 2000) gives 1000 to 1999. Equal
            // bounds skip the roll.
            fm = minDurationMS == maxDurationMS ? minDurationMS : MathUtils.random.Next(minDurationMS, maxDurationMS);
            _curLivingEntityAction = livingEntityAction;

            // Runs after the action and length are stored, so overrides can read
            // _curLivingEntityAction and fm.
            PerformActionHelper(livingEntityAction);
        }

        /// <summary>
        /// What each action does to the body. Subclasses handle their own actions and pass the
        /// rest down here.
        /// </summary>
        protected virtual void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.WALK_LEFT:
                    Direction = -1;
                    // Facing left is unflipped for normal sprites; ReversedDirection swaps this
                    // for sprites drawn the other way.
                    IsFlipped = ReversedDirection;
                    isMoving = true;
                    _speed = fp;
                    break;
                case LivingEntityAction.WALK_RIGHT:
                    Direction = 1;
                    IsFlipped = !ReversedDirection;
                    isMoving = true;
                    _speed = fp;
                    break;
                case LivingEntityAction.RUN_LEFT:
                    Direction = -1;
                    IsFlipped = ReversedDirection;
                    isMoving = true;
                    _speed = fo;
                    break;
                case LivingEntityAction.RUN_RIGHT:
                    Direction = 1;
                    IsFlipped = !ReversedDirection;
                    isMoving = true;
                    _speed = fo;
                    break;
                case LivingEntityAction.IDLE:
                case LivingEntityAction.STUN:
                    // STUN only stops movement; how long it lasts is held in fm.
                    isMoving = false;
                    break;
                case LivingEntityAction.JUMP:
                    Jump();
                    break;
                case LivingEntityAction.DIE:
                    isMoving = false;
                    // Restarts the corpse timer, so HandleDying counts a full CORPSE_STAY_TIME
                    // from here.
                    Dying = true;
                    Health = 0;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    break;
            }
        }

        public virtual void PerformAdditionalAction(byte[] data, AdditionalLivingEntityAction additionalAction)
        {
        }

        /// <summary>
        /// Stuns the creature for the given time: it stops and cannot act until the time ends.
        /// </summary>
        public virtual void Flinch(int flinchTimeMS)
        {
            // A dying creature, or a zero or negative time, is not stunned.
            if (Dying || flinchTimeMS <= 0)
                return;
            // Equal bounds make fm exactly flinchTimeMS.
            PerformAction(LivingEntityAction.STUN, flinchTimeMS, flinchTimeMS);
        }

        public override void Jump()
        {
            // A jump starts only from the ground.
            if (!_isOnGround)
                return;
            // The modifier is floored at 0.1. With JumpHeight 10, a modifier of 0.5 gives VelY -5,
            // and a modifier of 0 still gives -1.
            VelY = -JumpHeight * Math.Max(LivingEntityStatusEffects.JumpHeightModifier, 0.1f);
            // Leaving the ground at once makes a second Jump in the same frame do nothing.
            SetOnGround(false);
        }

        /// <summary>
        /// Works out how many whole tiles a jump at JumpHeight clears, stepping the jump speed
        /// down by normal gravity each frame.
        /// </summary>
        protected void DetermineJumpHeight()
        {
            float height = 0f;
            float speed = JumpHeight;
            // Adds each frame's upward speed until it is spent. With JumpHeight 10 and a gravity
            // step of 1: 10 + 9 + ... + 1 = 55 px, and floor(55 / 32) gives 1 tile.
            while (speed > 0f)
            {
                height += speed;
                speed -= Physics.NORMAL_GRAVITY;
            }
            _physTileJumpHeight = (int)Math.Floor(height / 32f);
        }

        #endregion

        #region Damage

        /// <summary>
        /// Damage after resistances and armour; never below zero.
        /// </summary>
        public virtual float GetAdjustedDamage(float unadjustedDamage, float armorPiercingFlat, float armorPiercingPercent, DamageType damageType, Vector2 collisionPoint, Bone bone = null, string boneName = "")
        {
            float damage = unadjustedDamage;
            // Protection cuts first: 50 damage with 0.2 protection becomes 40.
            damage *= 1f - _livingEntityStatusEffects.Protection;
            // Vulnerability below 1 has no effect, since it is raised to 1.
            damage *= Math.Max(_livingEntityStatusEffects.Vulnerability, 1f);

            // Piercing subtracts first and armour cannot go below zero. Example: 10 flat + 5 from
            // effects - 3 piercing = 12; then 50 % percent-piercing halves it to 6.
            float armor = Math.Max(DamageReductionFlat + _livingEntityStatusEffects.Armored - armorPiercingFlat, 0f);
            armor *= 1f - armorPiercingPercent;

            switch (damageType)
            {
                case DamageType.PHYSICAL:
                case DamageType.EXPLOSION:
                case DamageType.FALL:
                    // Armour can cut at most to 20 % of the hit, then DamageReductionPercent
                    // applies. Example: max(40 - 6, 8) = 34, and 34 x (1 - 0.1) = 30.6.
                    damage = Math.Max(damage - armor, damage * 0.2f) * (1f - DamageReductionPercent);
                    break;
                case DamageType.HALF_PIERCE:
                    // Half-pierce counts half the armour, and xenite below counts a third.
                    damage = Math.Max(damage - armor / 2f, damage * 0.2f) * (1f - DamageReductionPercent);
                    break;
                case DamageType.XENITE:
                    damage = Math.Max(damage - armor / 3f, damage * 0.2f) * (1f - DamageReductionPercent);
                    damage *= 1f - _livingEntityStatusEffects.XeniteResistPercent;
                    break;
                case DamageType.HEAT:
                    // Heat ignores armour and DamageReductionPercent. It loses a flat fire resist,
                    // then a percent.
                    damage -= _livingEntityStatusEffects.FireResist;
                    damage *= 1f - _livingEntityStatusEffects.FireResistPercent;
                    break;
                // The last three types also skip armour; types without a case keep the damage left
                // after protection and vulnerability.
                case DamageType.CORROSIVE:
                    damage *= 1f - _livingEntityStatusEffects.CorrosiveResistPercent;
                    break;
                case DamageType.POISON_GAS:
                    damage *= 1f - _livingEntityStatusEffects.PoisonGasResistPercent;
                    break;
                case DamageType.POISON:
                    damage *= 1f - _livingEntityStatusEffects.PoisonResistPercent;
                    break;
            }

            // Flat fire resist or resist percentages above 1 can push the value below zero.
            if (damage < 0f)
                damage = 0f;
            return damage;
        }

        /// <summary>
        /// Takes health off after adjustment. A creature at zero health starts dying on its next
        /// update; killing it credits the source.
        /// </summary>
        public virtual void DealDamage(float unadjustedDamage, float armorPiercingFlat, float armorPiercingPercent, DynamicEntity source, DamageType damageType, Vector2 collisionPoint, Bone bone = null, string boneName = null)
        {
            // Dying, dead and intangible creatures take nothing.
            if (Dying || IsDead || Intangible)
                return;

            float damage = GetAdjustedDamage(unadjustedDamage, armorPiercingFlat, armorPiercingPercent, damageType, collisionPoint, bone, boneName);
            // A fully absorbed hit shows no number, plays no sound, sprays no blood and credits no
            // kill. The callers still run DamagedByEntity afterwards.
            if (damage <= 0f)
                return;

            // Only the hit that crosses zero credits a killer. A creature already at zero and
            // waiting for its next update does not give a second credit.
            bool wasAlive = Health > 0f;
            Health -= damage;
            if (_showDamageNumbers && _map != null)
            {
                // The player's damage numbers show in red, everyone else's in white.
                SignsOfLife.UI.NewHUD.AddFloatingText(_map, collisionPoint, damage, this is PlayerEntity ? Color.Red : Color.White);
            }
            Damaged(damage, collisionPoint, bone);

            if (wasAlive && Health <= 0f)
            {
                // Health stays at zero; the death itself starts in the next Update.
                Health = 0f;
                // Only a living source other than the creature itself is credited.
                LivingEntity killer = source as LivingEntity;
                if (killer != null && killer != this)
                {
                    killer.KilledMob(this);
                }
            }
        }

        /// <summary>Run after health was taken: the hurt sound and a spray of blood.</summary>
        public virtual void Damaged(float damage, Vector2 collisionPoint, Bone bone)
        {
            PlayDamageSound(collisionPoint);

            if (CanBleed && _bloodSpray)
            {
                // Blood flies outward from the body. A hit exactly at the center sprays straight
                // up, as screen Y grows downward.
                Vector2 away = collisionPoint - CurGlobalCenter;
                // Strength is 2 + damage / 5, capped at 12: 10 damage gives 4, while 50 or more
                // gives 12.
                BloodSpray(collisionPoint, away == Vector2.Zero ? new Vector2(0f, -1f) : away, Math.Min(2f + damage / 5f, 12f));
            }
        }

        /// <summary>
        /// Sprays drops of blood from a point, fanned around the given direction; strength sets
        /// how many drops and how fast they fly.
        /// </summary>
        public void BloodSpray(Vector2 origin, Vector2 direction, float strength)
        {
            if (_map == null || !CanBleed)
                return;
            float baseAngle = (float)Math.Atan2(direction.Y, direction.X);
            // At least one drop, truncated: strength 4.8 gives 4 drops.
            int count = (int)Math.Max(strength, 1f);
            for (int i = 0; i < count; i++)
            {
                // Spread over 90 degrees in all, 45 either side of the direction.
                float angle = baseAngle + (float)(MathUtils.random.NextDouble() - 0.5) * MathHelper.PiOver2;
                // Speed runs from 1 to 1 + 0.4 x strength: strength 4 gives 1 to 2.6.
                float speed = 1f + (float)MathUtils.random.NextDouble() * strength * 0.4f;
                _map.BelowLightingManualParticles.Add(new BloodParticle(this, origin, GeomUtils.angleRadToVector(angle) * speed, BloodColor));
            }
        }

        protected virtual void PlayDamageSound(Vector2 collisionPoint)
        {
        }

        /// <summary>Plays a hurt cue at the creature when the local player is within range.</summary>
        protected void PlayDamageSound(string cueName, float range)
        {
            // Without a local player, or out of range, no sound plays.
            if (SpaceGame._playerEntity != null && GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter, range))
            {
                AudioHandler.PlayPositionalSoundFX(cueName, CurGlobalCenter, 0f);
            }
        }

        /// <summary>
        /// Throws gibs of the named sprites up from the body, within angleRange either side of
        /// straight up, at speeds between the two given.
        /// </summary>
        protected void EmitGibs(List<string> gibNames, float angleRange, float minVelocity, float maxVelocity)
        {
            if (_map == null)
                return;
            foreach (string gibName in gibNames)
            {
                // -pi/2 points up on screen; the offset is up to angleRange radians either way.
                double angle = -Math.PI / 2 + (MathUtils.random.NextDouble() * 2 - 1) * angleRange;
                float speed = minVelocity + (float)MathUtils.random.NextDouble() * (maxVelocity - minVelocity);
                _map.AboveLightingManualParticles.Add(new SignsOfLife.Particles.Gibs.Gib(this, CurGlobalCenter, GeomUtils.angleRadToVector(angle) * speed, gibName, 4000));
            }
        }

        /// <summary>Hook run when something hurts this creature: it is angered by the source.</summary>
        public virtual void DamagedByEntity(DynamicEntity entityDamager)
        {
            LivingEntity livingDamager = entityDamager as LivingEntity;
            // Xenoid-side creatures do not anger each other.
            if (livingDamager != null && livingDamager._isXenoid && _isXenoid)
                return;
            // World damage angers no one, and a peer connected to a remote server does not anger
            // its copies.
            if (entityDamager != null && entityDamager != this && entityDamager != World && !NetworkUtils.IsConnectedToRemoteServer)
            {
                PissedOffBy(entityDamager);
            }
        }

        public virtual void DamagedByTouch(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier, DamageType damageType = DamageType.PHYSICAL, Bone bone = null, string boneName = null)
        {
            // The critical multiplier applies before armour, with no piercing.
            DealDamage(damage * criticalMultiplier, 0f, 0f, entityDamager, damageType, collisionPoint, bone, boneName);
            DamagedByEntity(entityDamager);
        }

        /// <summary>
        /// Rolls the projectile's damage between its min and max and deals it with the
        /// projectile's armour piercing.
        /// </summary>
        public virtual void DamagedByProjectile(DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, DamageType damageType)
        {
            DealDamage(RollProjectileDamage(projectile), projectile.ArmorPiercingFlat, projectile.ArmorPiercingPercent, entityDamager, damageType, collisionPoint, null, null);
            // Runs whatever DealDamage did, even when the creature was dying or absorbed the hit.
            projectile.ApplyEffects(this, collisionPoint, null);
            DamagedByEntity(entityDamager);
        }

        protected static float RollProjectileDamage(Projectile projectile)
        {
            // A min at or above the max gives the min.
            if (projectile.MinDamage >= projectile.MaxDamage)
                return projectile.MinDamage;
            // Uniform between min, included, and max.
            return (float)MathUtils.random.NextDouble() * (projectile.MaxDamage - projectile.MinDamage) + projectile.MinDamage;
        }

        public void DamagedByDirectDamage(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, DamageType damageType)
        {
            // Defaults: critical multiplier 1, no bone and no percent piercing.
            DamagedByDirectDamage(entityDamager, damage, collisionPoint, 1f, damageType, null, null, 0f);
        }

        /// <summary>
        /// Damage with no projectile or body behind it (falls, fire, tools, explosions).
        /// </summary>
        public virtual void DamagedByDirectDamage(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier, DamageType damageType, Bone bone, string boneName, float armorPiercingPercent)
        {
            // Only percent piercing applies here; flat piercing is always 0.
            DealDamage(damage * criticalMultiplier, 0f, armorPiercingPercent, entityDamager, damageType, collisionPoint, bone, boneName);
            DamagedByEntity(entityDamager);
        }

        public virtual bool CanMeleeWeaponHurt(MeleeWeapon meleeWeapon)
        {
            return !Dying && !Intangible;
        }

        /// <summary>Hook for creatures that react to killing another one.</summary>
        public virtual void KilledMob(LivingEntity livingEntity)
        {
        }

        /// <summary>
        /// Runs once when health reaches zero: drops loot. Subclasses then play their death.
        /// </summary>
        protected virtual void StartDeath()
        {
            isMoving = false;
            // A peer connected to a remote server drops nothing here.
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                // The drop table is built right before DropLoot, which empties it again, so each
                // death rolls a fresh table.
                InitializeDrops();
                DropLoot();
            }
        }

        /// <summary>Kills the creature at once.</summary>
        public virtual void Die()
        {
            if (Dying || IsDead)
                return;
            Health = 0f;
            // Setting this stops Update's zero-health check from running StartDeath a second time.
            _deathStarted = true;
            StartDeath();
            if (!Dying && !IsDead)
            {
                PerformAction(LivingEntityAction.DIE, 0, 0);
            }
        }

        #endregion

        #region Drops

        protected virtual void InitializeDrops()
        {
        }

        /// <summary>
        /// The three lists stay index-aligned. Min and max are both inclusive.
        /// </summary>
        protected void AddDrop(InventoryItemType itemType, int min, int max, float chance = 1f)
        {
            DropsTypes.Add(itemType);
            DropsMinMax.Add(new IntPoint(min, max));
            DropsChance.Add(chance);
        }

        private void DropLoot()
        {
            if (_map == null)
                return;
            for (int i = 0; i < DropsTypes.Count; i++)
            {
                // NextDouble is in [0, 1), so a chance of 1 always drops, 0 never does, and 0.25
                // drops a quarter of the time.
                if (MathUtils.random.NextDouble() >= DropsChance[i])
                    continue;
                // The upper bound gets +1 so max is included: min 1 and max 3 give 1 to 3 items.
                int amount = MathUtils.random.Next(DropsMinMax[i].X, DropsMinMax[i].Y + 1);
                for (int n = 0; n < amount; n++)
                {
                    InventoryItem item = InventoryItemHandler.GetNewItemByItemType(DropsTypes[i]);
                    // Item types with no item are skipped.
                    if (item != null)
                    {
                        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, item, 5.0f, 8.0f);
                    }
                }
            }
            // Emptied, so another call drops nothing until InitializeDrops fills the lists again.
            DropsTypes.Clear();
            DropsMinMax.Clear();
            DropsChance.Clear();
        }

        #endregion

        #region Status effects

        /// <summary>
        /// Adds an effect. An effect that does not stack replaces a running one of its type.
        /// </summary>
        public virtual void AddStatusEffect(StatusEffect statusEffect)
        {
            // A dying creature takes no new effects.
            if (statusEffect == null || Dying)
                return;

            statusEffect.AffectedLivingEntity = this;
            if (!statusEffect.Stacks)
            {
                foreach (StatusEffect existing in _statusEffects)
                {
                    // A match needs the same type and the same FromArmor value, so an armour
                    // effect and a non-armour one of the same type run side by side. The replaced
                    // one is removed at the next status update.
                    if (!existing.IsDead && existing.EffectType == statusEffect.EffectType && existing.FromArmor == statusEffect.FromArmor)
                    {
                        existing.IsDead = true;
                    }
                }
            }
            _statusEffects.Add(statusEffect);
        }

        /// <summary>Ends every running effect except those that come from worn armour.</summary>
        public void ClearStatusEffects()
        {
            foreach (StatusEffect statusEffect in _statusEffects)
            {
                // Effects from worn armour survive, and parasite growth goes back to zero.
                if (!statusEffect.FromArmor)
                    statusEffect.IsDead = true;
            }
            LivingEntityStatusEffects._parasiteGrowthLevel = 0f;
        }

        public bool HasStatusEffect(StatusEffectType statusEffectType)
        {
            foreach (StatusEffect statusEffect in _statusEffects)
            {
                // Effects marked dead but not yet removed do not count.
                if (!statusEffect.IsDead && statusEffect.EffectType == statusEffectType)
                    return true;
            }
            return false;
        }

        /// <summary>Ends every harmful effect (bleeding, poison, fire, slows, goo, parasites...).</summary>
        public void ClearNegativeStatusEffects()
        {
            foreach (StatusEffect statusEffect in _statusEffects)
            {
                // As with ClearStatusEffects, effects from armour are kept.
                if (IsNegativeStatusEffect(statusEffect.EffectType) && !statusEffect.FromArmor)
                {
                    statusEffect.IsDead = true;
                }
            }
        }

        public static bool IsNegativeStatusEffect(StatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case StatusEffectType.SPITTER_SPIT:
                case StatusEffectType.SLOW:
                case StatusEffectType.FIRE:
                case StatusEffectType.ANTGOO:
                case StatusEffectType.STINKY:
                case StatusEffectType.FREEZE:
                case StatusEffectType.BLEED:
                case StatusEffectType.DUGLETTE_POISON:
                case StatusEffectType.STUN:
                case StatusEffectType.REDUCE_HEALTH_REGEN:
                case StatusEffectType.THE_HUNGER:
                case StatusEffectType.VULNERABILITY:
                case StatusEffectType.POISON:
                case StatusEffectType.PARASITE_PHASE_ONE:
                case StatusEffectType.PARASITE_PHASE_TWO:
                case StatusEffectType.PARASITE_PHASE_THREE:
                    return true;
            }
            return false;
        }

        #endregion

        #region Hit tests and bestiary

        /// <summary>Fast hit test: inside the bounding box.</summary>
        public virtual bool IsAtPointSemiOptimized(Vector2 point)
        {
            // All four edges count as inside.
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }

        public virtual bool IsPointColliding(int checkX, int checkY)
        {
            // Dying creatures are never hit here.
            return !Dying && IsAtPointSemiOptimized(new Vector2(checkX, checkY));
        }

        public virtual void UpdateAttachedParticlePositions()
        {
        }

        public virtual void UpdateAttachedDynamicEntities()
        {
        }

        protected void SetBestiaryScale(float scale)
        {
            DoOverrideBestiaryScale = true;
            OverrideBestiaryScale = scale;
        }

        protected void SetBestiaryOffset(float offsetX, float offsetY)
        {
            DoOverrideBestiaryOffset = true;
            OverrideBestiaryOffset = new Vector2(offsetX, offsetY);
        }

        public virtual bool CanUpdate()
        {
            return true;
        }

        public virtual bool CanDraw()
        {
            return true;
        }

        public virtual bool IsLoaded()
        {
            return true;
        }

        public virtual void LoadAnimatorIfNecessary()
        {
        }

        /// <summary>Draws the health bar above a hurt creature.</summary>
        public virtual void DrawHUD(SpriteBatch spriteBatch)
        {
            // Shown only while hurt. The MaxHealth check also keeps the division below from
            // dividing by zero.
            if (Dying || IsDead || Health >= MaxHealth || MaxHealth <= 0f)
                return;
            Texture2D pixel = Graphics.GetColorTexture(Color.White);
            // At least 24 px wide, and placed 10 px above the top edge.
            int barWidth = Math.Max(Width, 24);
            Vector2 pos = new Vector2(CurGlobalCenter.X - barWidth / 2, Y - 10);
            spriteBatch.Draw(pixel, new Rectangle((int)pos.X, (int)pos.Y, barWidth, 4), Color.Black * 0.6f);
            // Example: 30 of 120 health on a 32 px bar fills 8 px.
            spriteBatch.Draw(pixel, new Rectangle((int)pos.X, (int)pos.Y, (int)(barWidth * MathHelper.Clamp(Health / MaxHealth, 0f, 1f)), 4), Color.Red);
        }

        #endregion

        #region Sounds

        private Dictionary<string, SoundEffect> _soundEffectsByName = new Dictionary<string, SoundEffect>();

        /// <summary>Loads a sound under a label; a sound that is not there is left out.</summary>
        protected void LoadSoundEffect(string label, string path)
        {
            // Each label loads once; a second call with another path is ignored.
            if (_soundEffectsByName.ContainsKey(label))
                return;
            try
            {
                _soundEffectsByName.Add(label, ContentHandler.GetSoundEffect(path));
            }
            catch (Exception e)
            {
                // A failed load leaves the label out, so PlaySoundEffect for it stays silent.
                Logger.WriteLine("Sound not loaded: " + path + " " + e.Message);
            }
        }

        /// <summary>The volume falls off with the distance to the local player, to nothing at minDist.</summary>
        protected float GetDistanceVolume(float volume, float minDist)
        {
            // No local player, or this is the local player: full volume.
            if (SpaceGame._playerEntity == null || SpaceGame._playerEntity == this)
                return volume;
            float distance = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter);
            // Linear falloff: volume 1 at 750 of 1500 px gives 0.5, and 1500 px or more gives 0.
            // The result is clamped to 1.
            return MathHelper.Clamp(volume * (1f - distance / minDist), 0f, 1f);
        }

        protected void PlaySoundEffect(string label, float volume = 1f, float pitch = 0f, float minDist = 1500f)
        {
            SoundEffect effect;
            if (_soundEffectsByName.TryGetValue(label, out effect) && effect != null)
            {
                float trueVolume = GetDistanceVolume(volume, minDist);
                // Sounds that would be silent are not started.
                if (trueVolume > 0f)
                    effect.Play(trueVolume, pitch, 0f);
            }
        }

        /// <summary>Starts a looping sound; null when the label was never loaded.</summary>
        protected SoundEffectInstance PlayLoopingSoundEffect(string label, float volume = 1f, float pitch = 0f)
        {
            SoundEffect effect;
            if (!_soundEffectsByName.TryGetValue(label, out effect) || effect == null)
                return null;
            SoundEffectInstance instance = effect.CreateInstance();
            instance.IsLooped = true;
            instance.Volume = GetDistanceVolume(volume, 1500f);
            instance.Pitch = pitch;
            instance.Play();
            // Keeps the requested volume, so UpdateSFXPosition recomputes from it and not from the
            // already-lowered value.
            _loopingVolumes[instance] = volume;
            AudioHandler.AddLoopingInstance(instance);
            return instance;
        }

        private Dictionary<SoundEffectInstance, float> _loopingVolumes = new Dictionary<SoundEffectInstance, float>();

        /// <summary>Keeps a looping sound's volume in step with the distance to the local player.</summary>
        protected void UpdateSFXPosition(SoundEffectInstance instance)
        {
            float volume;
            if (instance != null && _loopingVolumes.TryGetValue(instance, out volume))
            {
                // Call each frame while the loop plays, so its volume follows the distance.
                instance.Volume = GetDistanceVolume(volume, 1500f);
            }
        }

        protected void CleanUpSFXInstance(SoundEffectInstance instance)
        {
            if (instance == null)
                return;
            // Pairs with PlayLoopingSoundEffect: the stored volume goes before the instance is
            // stopped and disposed.
            _loopingVolumes.Remove(instance);
            instance.Stop();
            instance.Dispose();
        }

        #endregion

        #region Saving and network

        public virtual void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartAttribute("MaxHealth");
            // Invariant culture keeps the decimal point a dot on every system. The value written
            // includes the status-effect bonus.
            xmlWriter.WriteString(MaxHealth.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("AIState");
            xmlWriter.WriteString(((int)AIState).ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public virtual void ReadXMLAttributes(XElement livingEntityXMLData)
        {
            // Both attributes are optional; a missing one keeps the current value.
            if (livingEntityXMLData.Attribute("MaxHealth") != null)
                _maxHealth = float.Parse(livingEntityXMLData.Attribute("MaxHealth").Value, CultureInfo.InvariantCulture);
            if (livingEntityXMLData.Attribute("AIState") != null)
                AIState = (AIState)int.Parse(livingEntityXMLData.Attribute("AIState").Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Full state for a peer that sees this creature for the first time.</summary>
        public virtual void NetworkSerialize(BinaryWriter outmsg)
        {
            // The order and types must match NetworkDeserialize exactly: int, two floats, bool,
            // float, bool.
            outmsg.Write(LivingEntityID);
            outmsg.Write(X);
            outmsg.Write(Y);
            outmsg.Write(IsFlipped);
            outmsg.Write(Health);
            outmsg.Write(_important);
        }

        protected virtual void NetworkDeserialize(BinaryReader inmsg)
        {
            LivingEntityID = inmsg.ReadInt32();
            X = inmsg.ReadSingle();
            Y = inmsg.ReadSingle();
            IsFlipped = inmsg.ReadBoolean();
            Health = inmsg.ReadSingle();
            _important = inmsg.ReadBoolean();
        }

        /// <summary>
        /// Builds a creature that a peer sent: the type, then what NetworkSerialize wrote. The
        /// host drives it, so it runs no AI of its own.
        /// </summary>
        public static LivingEntity NetworkDeserializeNew(LivingEntityType livingEntityType, BinaryReader inmsg)
        {
            LivingEntity livingEntity = CreateNew(livingEntityType);
            if (livingEntity != null)
            {
                livingEntity.NetworkDeserialize(inmsg);
                // Marked after reading, so this copy follows the host and does not set its own
                // display position.
                livingEntity.PooBrain = true;
            }
            return livingEntity;
        }

        public virtual void NetworkSerializeSpatialState(BinaryWriter outmsg)
        {
            outmsg.Write(X);
            outmsg.Write(Y);
            outmsg.Write(VelX);
            outmsg.Write(VelY);
            outmsg.Write(IsFlipped);
            // Direction travels as a signed byte, which holds -1 and 1.
            outmsg.Write((sbyte)Direction);
        }

        public virtual void NetworkDeserializeSpatialState(BinaryReader inmsg)
        {
            X = inmsg.ReadSingle();
            Y = inmsg.ReadSingle();
            VelX = inmsg.ReadSingle();
            VelY = inmsg.ReadSingle();
            IsFlipped = inmsg.ReadBoolean();
            Direction = inmsg.ReadSByte();
        }

        public virtual void NetworkSerializeCurrentAction(BinaryWriter outmsg)
        {
            // The action goes as one byte; the length is not sent.
            outmsg.Write((byte)_curLivingEntityAction);
        }

        public virtual void NetworkDeserializeCurrentAction(BinaryReader inmsg)
        {
            // Replayed with no length, so fm on the receiving side is 0.
            PerformAction((LivingEntityAction)inmsg.ReadByte(), 0, 0);
        }

        #endregion
    }
}
