/*
 * Holds one player's state (identity, networking, vitals, looks, inventory, movement, aiming and
 * world interaction) and the per-frame helpers that act on it. The constructor creates the
 * inventory, equipment and AI helper, loads the shared rig animations, fills the vitals to their
 * maxima and puts four pouches into the inventory. Held items change in two steps: EquipHeldItem
 * only queues _nextHeldItem, HandleRotation lowers the arm while the held and queued items differ,
 * and ActuallyEquipNextHeldItem does the swap; quick slots follow the same current/next pattern.
 * Collision helpers land the falling player on items or on creatures, and equipment crosses the
 * network slot by slot in EquipSlot order. The last xenolith used is kept per map, keyed by the
 * map's Guid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens;
using SignsOfLife.UI;
using SignsOfLife.Audio;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Player;
using SignsOfLife.Maps;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SignsOfLife.Entities
{
    partial class PlayerEntity : RiggedEntity, IDisposable
    {
        public const float HOLD_ANGLE_UPDATE_THRESHHOLD_DEG = 0.1f;
        public const float CROUCH_WALK_SPEED = 0.2f, COMBAT_WALK_SPEED = 0.3f;
        public const double NETWORK_RELEVANCE_SECONDS = 5.0;
        public const int NETWORK_SPATIAL_UPDATE_TIME = 50;
        /// <summary>
        /// Static and not readonly, so one value is shared by every player and can be changed at
        /// run time.
        /// </summary>
        public static bool DEFAULT_NUDE = false;

        /// <summary>
        /// _idleString starts as the first of these, and both are in PLAYER_ANIMATION_NAMES, so
        /// they are always loaded.
        /// </summary>
        private const string _defaultIdleString = "idle", _defaultIdleExhaustedString = "idleExhausted";

        /// <summary>
        /// Used as glow sprite keys in LoadAnimations and as the bone list in UnHideAll, whatever
        /// the player's gender.
        /// </summary>
        private const string
            _maleHeadBoneName = "man_head", _maleNeckBoneName = "man_neck", _maleRibcageBoneName = "man_ribcage",
            _maleStomachBoneName = "man_stomach", _malePelvisBoneName = "man_pelvis", _maleBackBoneName = "man_back",
            _maleBackThighBoneName = "man_thigh_back", _maleFrontThighBoneName = "man_thigh_front",
            _maleBackLowerLegBoneName = "man_lowerleg_back", _maleFrontLowerLegBoneName = "man_lowerleg_front",
            _maleBackFootBoneName = "man_foot_back", _maleFrontFootBoneName = "man_foot_front",
            _maleBackUpperArmBoneName = "man_upperarm_back", _maleFrontUpperArmBoneName = "man_upperarm_front",
            _maleBackForearmBoneName = "man_forearm_back", _maleFrontForearmBoneName = "man_forearm_front",
            _maleBackHandBoneName = "man_hand_back", _maleFrontHandBoneName = "man_hand_front";

        private const string
            _femaleHeadBoneName = "female_head", _femaleNeckBoneName = "female_neck", _femaleRibcageBoneName = "female_ribcage",
            _femaleStomachBoneName = "female_stomach", _femalePelvisBoneName = "female_pelvis",
            _femaleBackThighBoneName = "female_thigh_back", _femaleFrontThighBoneName = "female_thigh_front",
            _femaleBackLowerLegBoneName = "female_lowerleg_back", _femaleFrontLowerLegBoneName = "female_lowerleg_front",
            _femaleBackFootBoneName = "female_foot_back", _femaleFrontFootBoneName = "female_foot_front",
            _femaleBackUpperArmBoneName = "female_upperarm_back", _femaleFrontUpperArmBoneName = "female_upperarm_front",
            _femaleBackForearmBoneName = "female_forearm_back", _femaleFrontForearmBoneName = "female_forearm_front",
            _femaleBackHandBoneName = "female_hand_back", _femaleFrontHandBoneName = "female_hand_front";

        /// <summary>
        /// The effects sheet is loaded from this path in the constructor and again when the
        /// graphics are reloaded.
        /// </summary>
        private string _effectTexturePath = "SpriteSheets/EffectsSpriteSheet";

        // Identity and network.
        public Guid PlayerUUID = Guid.NewGuid();
        /// <summary>
        /// Read once, when the player object is created.
        /// </summary>
        public string MachineName = Environment.MachineName;
        public string LastMapName;
        public bool IsRelevantNetworked = true;
        public long LastSpatialUpdateFromServerTicks;
        private int _curNetworkSpatialUpdateTime;
        private int _playerId, _localPlayerId;
        private Steamworks.CSteamID _steamID;
        public HeldItem[] _remoteQuickSlotItems = new HeldItem[2];
        private bool[] _inputStatebooleanArray1 = new bool[8], _inputStatebooleanArray2 = new bool[8];

        // Vitals.
        public float Energy, MaxEnergy;
        public int AlienEnergy, MaxAlienEnergy, EarnedAlienEnergy;
        public float AlienEnergyCharge;
        public float MaxStamina;
        private float _curStamina;
        public float BaseEnergyRegenRatePerSecond, BaseStaminaRegenRatePerSecond, BaseShieldStaminaRegenRatePerSecond;
        private float _staminaExhaustTimeMS, _staminaRegenDelayTimeMS;
        /// <summary>
        /// Starts at 1, full.
        /// </summary>
        private float _fullnessPercent = 1f;
        /// <summary>
        /// At this rate per second, a full 1.0 would drop to zero in 1 / 0.0005 = 2000 seconds.
        /// </summary>
        public float fullnessPercentLossPerSecond = 0.0005f;

        /// <summary>
        /// No clamping: any value is stored as given. Dodge refuses only at or below zero, so a
        /// player with 5 stamina can still roll.
        /// </summary>
        public float Stamina
        {
            get { return _curStamina; }
            set { _curStamina = value; }
        }

        // Appearance.
        public PlayerGender _playerGender = PlayerGender.MALE;
        private SkinColor _skinColor;
        private HairColor _hairColor;
        /// <summary>
        /// Static, so every player shares one dictionary; LoadAnimations loads it only while it is
        /// still null.
        /// </summary>
        public static Demina.TextureDictionary _playerTextureDictionary;
        private Texture2D _manCompiledTexture, _effectsTexture, _itemTexture;
        private RenderTarget2D _myRenderTarget;
        private int _renderTargetWidth = 256, _renderTargetHeight = 256;
        public Effect _curEffect;
        public BlendState BlendState = BlendState.AlphaBlend;
        public bool _missingHead, _stomachBurst;
        private float _stomachBurstPercent;
        private SignsOfLife.Spriter.MonoGameDebugAnimator _tendrilAnimator;
        public bool HasRatTail;
        /// <summary>
        /// Filled by LoadAnimations; each is an empty rectangle when the sheet has no matching
        /// "_glow" sprite.
        /// </summary>
        private Demina.TextureBounds _glowHeadBounds, _glowNeckBounds, _glowRibcageBounds, _glowStomachBounds, _glowPelvisBounds,
            _glowUpperArmBounds, _glowForearmBounds, _glowHandBounds, _glowThighBounds, _glowLowerLegBounds, _glowFootBounds;
        private Rectangle _circularGradientBounds, _trajectoryPointBounds, _whiteTriangleFadeBounds, _lastLaserBounds;
        private float _xenolithDeathOverlayPercent, _overlayShowTimeMS, _respawnParticleTimeMS;
        private int _pIDXenolithPlayerDeath0, _pIDXenolithPlayerDeath1, _pIDXenolithPlayerDeath2, _pIDXenolithRespawned, _pIDRecall, _pIDRecallEntry;

        // Bandages.
        private InventoryItemType _bandageType;
        /// <summary>
        /// One timer and one alpha serve all three parts, so bandaging a second part restarts the
        /// time for the first.
        /// </summary>
        private bool _torsoBandaged, _thighBandaged, _upperArmBandaged;
        private float _bandageAlpha;
        /// <summary>
        /// Each Bandage method resets the current time to this full value of 60000.
        /// </summary>
        private double _curBandageTime, _maxBandageTime = 60000;

        // Inventory, equipment and held items.
        public Inventory _inventory;
        private Equipment _equipment;
        public CraftingSatchel _craftingPouch;
        public BlockSatchel _blockPouch;
        public KeyItemSatchel _keyItemPouch;
        public TrashSatchel _trashPouch;
        /// <summary>
        /// Each pair is the item in use and the item asked for; the update swaps them once they
        /// differ and the arm has lowered.
        /// </summary>
        public HeldItem _heldItem, _nextHeldItem, _quickSlotHeldItem, _nextQuickSlotHeldItem;
        /// <summary>
        /// Set to the new item on every main-hand swap.
        /// </summary>
        public HeldItem _displayingHeldItem;
        /// <summary>
        /// Kept free of nulls and duplicates by AddDerivedHeldItem.
        /// </summary>
        private List<HeldItem> _derivedWeapons = new List<HeldItem>();
        private List<HeldItem> _activeQuickSlotHeldItems = new List<HeldItem>();
        public bool holstered;
        private float _forceSwitchTimeout;
        public Items.HeldItems.Gadgets.WristLaser _wristLaser;
        public Items.HeldItems.Gadgets.GrabLaser _grabLaser;
        public Items.HeldItems.Gadgets.WristScanner _wristScanner;
        public Items.HeldItems.Gadgets.GrappleLaser _grappleLaser;
        public Items.HeldItems.Gadgets.WristLight _wristLight;
        public bool HasMEGTool;
        public List<Items.Armor.SetBonuses.ArmorSetBonus> ArmorSetBonuses = new List<Items.Armor.SetBonuses.ArmorSetBonus>();
        private List<InventoryItemType> _organTypes = new List<InventoryItemType>();
        /// <summary>
        /// Keyed by the research data's key; AddResearchProgress uses Dictionary.Add, so a key that
        /// is already present throws.
        /// </summary>
        private Dictionary<string, ResearchProgress> _researchProgress = new Dictionary<string, ResearchProgress>();
        public bool ResearchChanged;
        /// <summary>
        /// Maps a map's Guid to the Guid of the last xenolith set on that map; at most one entry
        /// per map.
        /// </summary>
        private Dictionary<Guid, Guid> _mapGUIDToLastXenolithGUIDDict = new Dictionary<Guid, Guid>();
        private Serializer _serializer = new Serializer();
        private bool _hasAlienDevice;
        public bool DummyHasAlienDevice;
        public List<LivingEntity> Pets = new List<LivingEntity>();
        public List<PlayerChatLine> ChatLines = new List<PlayerChatLine>();

        public HeldItem HeldItem
        {
            get { return _heldItem; }
            set { _heldItem = value; }
        }

        public HeldItem NextHeldItem
        {
            get { return _nextHeldItem; }
            set { _nextHeldItem = value; }
        }

        /// <summary>
        /// True when the player really has the device, or when the dummy flag is set.
        /// </summary>
        public bool HasAlienDevice()
        {
            return _hasAlienDevice || DummyHasAlienDevice;
        }

        // Aiming and lasers.
        private float _holdRotation, _headRotation, _destHoldRotation, _pointRotation, _destPointRotation, _overrideDestHoldRotation, _destHeadRotation;
        /// <summary>
        /// While _limitedAimAngleTime is above zero, HandleRotation clamps the aim to plus or minus
        /// _limitedAimAngle.
        /// </summary>
        private float _limitedAimAngle, _limitedAimAngleTime, _curLaserRot;
        public float CenteringHeadMS, CenteringHoldMS;
        public float _headMatchAnimationTime;
        public Vector2 _laserGlobalCenter;
        /// <summary>
        /// Cleared at the start of every UpdateLasers call, so it only holds targets added since
        /// then.
        /// </summary>
        public List<LaserTarget> _laserGlobalTargets = new List<LaserTarget>();
        private Vector2 _trajectoryPoint;
        public List<Vector2> _previewTrajectoryPoints = new List<Vector2>();
        /// <summary>
        /// World-space mouse position; HandleRotation uses it for facing, arm aim and head tilt,
        /// and UpdateLasers for the laser angle.
        /// </summary>
        public int GlobalMouseX, GlobalMouseY;
        private int _lastMouseX, _lastMouseY;

        public float HoldRotation
        {
            get { return _holdRotation; }
            set { _holdRotation = value; }
        }

        // Input state.
        public bool HoldingReload, HoldingOreScan, IsMenuOpen, GhostModeEnabled, BlockStand, DoingIntroFlags;
        private bool _wasHoldingLight, _wasHoldingMap, _wasHoldingSpace, _wasGrappleButtonDown, _wasMiddleMouseButtonDown;
        private double _holdingLightTime, _holdingScannerTime;
        public bool _lightToggledOn, _mapToggledOn, _scanning;
        private int _lightTicks, _maxLightTicks = 10;
        private int _curCheckLightTime, _maxCheckLightTime = 250;
        public float GrabRange = 256;
        /// <summary>
        /// DateTime.MinValue stands for "never activated".
        /// </summary>
        public DateTime LastMobilitySpecialActivatedTime = DateTime.MinValue;

        // Screen.
        public Rectangle ScreenBounds, ScreenBoundsWithBuffer;

        // Movement, ladders and mounting.
        private IntPoint _ladderTile;
        private bool _attachedToLadder, _ladderFlipped, _reachedTileDest, _steppingUp, _steppingDown;
        private string _steppingUpAnim;
        public Vector2 _gravLiftVel;
        public Vector2 _lastVelocity, _lastPosition, _recallLocation;
        public Vector2 curOffsetFromCenter;
        public bool _turned, _switchedSides, _justFlipped, _facingLeft, _canJump, _landed, _doJumpTimer, _ignoringCollisions;
        /// <summary>
        /// _jumpTimeout is 150; the value's use is not in this part.
        /// </summary>
        private int _jumpTimer, _jumpTimeout = 150;
        public bool _rolling, _dodgeright;
        /// <summary>
        /// Dodge loads _rolltimer with _rollTime (400) when a roll starts.
        /// </summary>
        private int _rolltimer, _rollTime = 400;
        /// <summary>
        /// HandleEntityCollisions sets _bounceImmuneTime to 250 after a stomp and skips stomps
        /// while it is above zero.
        /// </summary>
        private float _bounceImmuneTime, _anchorTimeMS;
        private float _ghostVerticalSpeed = 600f;
        /// <summary>
        /// In rising order: land soft 10, medium and freefall 18, heavy 22, very heavy 26.
        /// </summary>
        private float _freefallVelocityCutoff = 18f, _veryHeavyFallVelocityCutoff = 26f, _heavyFallVelocityCutoff = 22f,
            _mediumFallVelocityCutoff = 18f, _landSoftCutoff = 10f;
        private int _freezeInPlaceTime;
        public bool IsMounted;
        public Entity _entityMountedOn;
        private StaticPrefab _prefabMountedOn;
        private string _mountAnimation;
        private int _recallEntryTimeRemaining, _recallExitTimeRemaining;
        private List<IntPoint> _extendedBottomPoints = new List<IntPoint>();

        public string MountAnimation
        {
            get { return _mountAnimation; }
            set { _mountAnimation = value; }
        }

        // Animation and combat.
        private string _idleString = _defaultIdleString;
        /// <summary>
        /// While _playingOverrideAnimation is set, Dodge refuses and HandleRotation leaves the aim
        /// alone.
        /// </summary>
        public bool _playingOverrideAnimation, _newAnimationSystem, _doingMelee, _meleeCollisions;
        public int _overrideTimeout;
        public bool _attacking, _attackingAlternate;
        private int _comboFailureTime, _warTime;
        private double _jiggleDelayMS;

        // World interaction.
        public bool _hidden, IsHiding, VisibleToMobs = true;
        private int _curCheckHidingTimeMS, _maxCheckHidingTimeMS = 500;
        private int _curDamageTileCooldownTime, _maxDamageTileCooldownTime = 500;
        /// <summary>
        /// MinValue means no radiation damage has been taken yet.
        /// </summary>
        private DateTime _lastRadDamageTime = DateTime.MinValue;
        private double _floorRadDamageDelayMS = 1000;
        private List<Items.HeldItems.Gadgets.LitTile> _litTiles = new List<Items.HeldItems.Gadgets.LitTile>();
        private int _curTutorialPopupCheckTimeMS, _maxTutorialPopupCheckTimeMS = 1000;
        private bool _currentlyRespawning, _respawningXenolith, _downed;
        public bool _hasDoneIntro;
        /// <summary>
        /// Created in the constructor for this player.
        /// </summary>
        private AIEntity _aiEntity;
        private bool _isDisplayingAIThisFrame;

        /// <summary>
        /// An animation's asset path is this prefix plus its name, so "walk" loads
        /// "Animations/HumanMale/humanMale_walk".
        /// </summary>
        private const string PLAYER_ANIMATION_PATH = "Animations/HumanMale/humanMale_";
        private const string PLAYER_TEXTURE_DICTIONARY_PATH = "Animations/HumanMale/humanMale_Dict";

        /// <summary>
        /// LoadAnimations adds only the names the animation player lacks, so loading again (gender
        /// change, graphics reload) keeps the animations already loaded.
        /// </summary>
        private static readonly string[] PLAYER_ANIMATION_NAMES =
        {
            _defaultIdleString, _defaultIdleExhaustedString, "walk", "walkBack", "walkExhausted", "run", "runBack", "runHeavy",
            "turn", "skid", "skidReverse", "decelerate", "jump", "jumpBegin", "jumpKick", "leap", "fall", "freefall", "land",
            "landHard", "landSoft", "faceplant", "standUp", "crouch", "crouchTurn", "crouchWalk", "crouchWalkBack", "lookUp",
            "lookDown", "kick", "highKick", "stomp", "flinch", "blowBack", "salute", "bow", "dance", "rockOut", "rollbegin", "rollend",
            "combatIdle", "combatWalk", "combatBackpedal", "combatAttackFwd", "manAttackHeavy", "manCrouchAttack",
            "shieldBash", "shieldFlinch", "shieldTransition", "backpack", "backpackEnter", "backpackExit", "recall",
            "recallEntry", "recallExit", "respawnerStepUp", "respawnerStepDown", "dieStomachBurst", "grappleAnchorWall",
            "suspend", "suspendAscend", "suspendDescend", "getInBed", "inBed", "getOutBed", "getInChair", "sit", "sitToilet", "getOutChair",
            "getInMedBay", "cStationMount", "cStationIncline", "cStationDismount", "ladderIdle", "ladderUp", "ladderDown",
            "ladderSlideDown", "ladderMidairSnap", "ladderDismountBelow", "ladderStandingMountAbove",
            "ladderStandingMountAbove_fast", "ladderStandingMountBelow", "ladderStandingDismountAbove",
            "ladderStandingDismountAbove_fast", "ladderStandingDismountAbovePlatform", "ladderCrouchingDismountAbove",
            "bandageSelf"
        };

        public PlayerEntity(float x, float y, int width, int height)
            : base(x, y, width, height)
        {
            // The inventory must exist before the pouches at the end of the constructor are added
            // to it.
            _inventory = new Inventory(this, 0, 0);
            _equipment = new Equipment(this);
            // The AI helper is built for this player.
            _aiEntity = new AIEntity(this);
            // The player's rig is drawn mirrored while not flipped (DrawInWorld), the reverse of a
            // creature's, so its bones and attached rigs are placed the same way.
            ReversedDirection = true;
            _itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            _effectsTexture = ContentHandler.GetTexture(_effectTexturePath);
            // Loads the male rig by default, since _playerGender starts as MALE.
            LoadAnimations(_playerGender);
            SetCrouchOffset(false);
            UpdateConfigValues();
            // The player starts with full energy, stamina and alien energy, copied from the maxima
            // as they stand after UpdateConfigValues.
            Energy = MaxEnergy;
            Stamina = MaxStamina;
            AlienEnergy = MaxAlienEnergy;
            // Each pouch goes into the new inventory at a random place and is kept in its own
            // field for direct access, as GetKeyItemIfExists does.
            CreateKeyItemsPouch();
            CreateBlockPouch();
            CreateCraftingPouch();
            CreateTrashPouch();
        }

        /// <summary>
        /// Loads the player's rig animations and skin texture dictionary. Both genders share the
        /// male skeleton (see UpdateBoneNames).
        /// </summary>
        public void LoadAnimations(PlayerGender gender)
        {
            // Only the first load fills the shared dictionary; later players and reloads reuse it.
            if (_playerTextureDictionary == null)
            {
                _playerTextureDictionary = ContentHandler.getTextureDictionary(PLAYER_TEXTURE_DICTIONARY_PATH);
            }
            // The xenolith death overlay draws a glow sprite, "<bone>_glow", over each body part.
            _manCompiledTexture = _playerTextureDictionary.Texture;
            _glowHeadBounds = GetGlowBounds(_maleHeadBoneName);
            _glowNeckBounds = GetGlowBounds(_maleNeckBoneName);
            _glowRibcageBounds = GetGlowBounds(_maleRibcageBoneName);
            _glowStomachBounds = GetGlowBounds(_maleStomachBoneName);
            _glowPelvisBounds = GetGlowBounds(_malePelvisBoneName);
            // Limbs have front and back bones but one glow sprite, so the key drops the side:
            // "man_upperarm" looks up "man_upperarm_glow".
            _glowUpperArmBounds = GetGlowBounds("man_upperarm");
            _glowForearmBounds = GetGlowBounds("man_forearm");
            _glowHandBounds = GetGlowBounds("man_hand");
            _glowThighBounds = GetGlowBounds("man_thigh");
            _glowLowerLegBounds = GetGlowBounds("man_lowerleg");
            _glowFootBounds = GetGlowBounds("man_foot");
            // Bone names are set before any animation is added or started.
            UpdateBoneNames(gender);
            foreach (string animationName in PLAYER_ANIMATION_NAMES)
            {
                if (!_animationPlayer.Animations.ContainsKey(animationName))
                {
                    AddAnimation(animationName, ContentHandler.GetAnimation(PLAYER_ANIMATION_PATH + animationName));
                }
            }
            // Starts the current idle animation, which can differ from the default, looping.
            _animationPlayer.StartAnimation(_idleString, true);
        }

        /// <summary>
        /// A missing sprite gives an empty rectangle with a zero origin instead of failing the
        /// lookup.
        /// </summary>
        private static Demina.TextureBounds GetGlowBounds(string boneName)
        {
            Demina.TextureBounds bounds;
            if (_playerTextureDictionary.TextureCollection.TryGetValue(boneName + "_glow", out bounds))
            {
                return bounds;
            }
            return new Demina.TextureBounds(Rectangle.Empty, Vector2.Zero);
        }

        public Map Map
        {
            get { return _map; }
        }

        public Minimap Minimap { get; set; }

        public Inventory GetInventory()
        {
            return _inventory;
        }

        /// <summary>
        /// The point the camera follows: the body centre plus the current look-ahead offset.
        /// </summary>
        public Vector2 GetCameraCenter()
        {
            // The body centre (100, 200) with an offset of (30, 0) puts the camera at (130, 200).
            return CurGlobalCenter + curOffsetFromCenter;
        }

        /// <summary>
        /// Queues the item to be taken in hand; the swap happens in the update once the arm has
        /// lowered (or at once when nothing is held). Null puts the held item away. Asking again
        /// for the item already queued keeps its wait, so the forced switch still comes.
        /// </summary>
        public void EquipHeldItem(HeldItem heldItem, bool notifyNetwork)
        {
            // Only a different request restarts the 500 timeout.
            if (heldItem != _nextHeldItem)
            {
                _forceSwitchTimeout = 500f;
            }
            _nextHeldItem = heldItem;
            // The holstered flag changes at once, before the swap happens.
            holstered = heldItem == null;
            // Remote copies never flag a state update, even when asked to.
            if (notifyNetwork && IsLocalPlayer)
            {
                SendStateUpdate = true;
            }
        }

        public void holster()
        {
            // The empty request is sent to the network.
            EquipHeldItem(null, true);
        }

        /// <summary>
        /// Drops whatever is in hand at once, without the lowering animation.
        /// </summary>
        public void ResetHeldItem()
        {
            // Unlike ActuallyEquipNextHeldItem, the old item's Unequipped is not called and
            // holstered is left as it was.
            _heldItem = null;
            _nextHeldItem = null;
            _heldItemRig = null;
        }

        /// <summary>
        /// The item of this type in the key item pouch, or null.
        /// </summary>
        public InventoryItem GetKeyItemIfExists(InventoryItemType itemType)
        {
            // Null before the key item pouch exists.
            if (_keyItemPouch == null)
            {
                return null;
            }
            // Linear scan; the first item of the type wins.
            foreach (InventoryItem item in _keyItemPouch.GetContainerUI().Contents)
            {
                if (item.NewInventoryItemType == itemType)
                {
                    return item;
                }
            }
            return null;
        }

        public List<HeldItem> getDerivedWeapons()
        {
            // Hands out the list itself, so the caller sees later changes and changes it sees
            // here.
            return _derivedWeapons;
        }

        public void AddDerivedHeldItem(HeldItem heldItem)
        {
            if (heldItem != null && !_derivedWeapons.Contains(heldItem))
            {
                _derivedWeapons.Add(heldItem);
            }
        }

        /// <summary>
        /// Removing the item in hand or the one queued also puts it away and tells the network.
        /// </summary>
        public void RemoveDerivedHeldItem(HeldItem heldItem)
        {
            _derivedWeapons.Remove(heldItem);
            if (_heldItem == heldItem || _nextHeldItem == heldItem)
            {
                holster();
            }
        }

        private const float DODGE_STAMINA_COST = 20f;

        /// <summary>
        /// Starts a roll to the given side; the update drives the roll's speed while the timer
        /// runs.
        /// </summary>
        public void Dodge(bool right)
        {
            // No roll while already rolling, out of stamina, mounted, on a ladder or in an
            // override animation.
            if (_rolling || Stamina <= 0f || IsMounted || _attachedToLadder || _playingOverrideAnimation)
            {
                return;
            }
            _rolling = true;
            _dodgeright = right;
            // The roll lasts _rollTime, 400, counted down by the update.
            _rolltimer = _rollTime;
            AdjustStamina(-DODGE_STAMINA_COST);
            _animationPlayer.StartAnimation("rollbegin", true);
            SendStateUpdate = true;
        }

        /// <summary>
        /// Performs the swap that EquipHeldItem queued. The old item is unequipped before the new
        /// one is taken; the new one is tied to this player, reset and then told it was equipped.
        /// Afterwards _heldItem equals _nextHeldItem, so HandleRotation stops treating the arm as
        /// switching.
        /// </summary>
        private void ActuallyEquipNextHeldItem()
        {
            if (_heldItem != null)
            {
                _heldItem.Unequipped();
            }
            _heldItem = _nextHeldItem;
            _displayingHeldItem = _heldItem;
            holstered = _heldItem == null;
            if (_heldItem != null)
            {
                _heldItem.CurPlayerEntity = this;
                _heldItem.Reset();
                _heldItem.Equipped(this);
            }
        }

        /// <summary>
        /// The quick slot version of the swap, with QuickUnequip and QuickEquipped in place of the
        /// main-hand calls.
        /// </summary>
        private void ActuallyEquipNextQuickSlotHeldItem()
        {
            if (_quickSlotHeldItem != null)
            {
                _quickSlotHeldItem.QuickUnequip();
            }
            _quickSlotHeldItem = _nextQuickSlotHeldItem;
            if (_quickSlotHeldItem != null)
            {
                _quickSlotHeldItem.CurPlayerEntity = this;
                _quickSlotHeldItem.QuickEquipped();
            }
        }

        /// <summary>
        /// At a 16.7 ms frame the easing step is 0.015 × 16.7 ≈ 0.25, a quarter of the gap per
        /// frame; from 66.7 ms on it reaches 1 and snaps. 0.6 rad is about 34 degrees.
        /// </summary>
        private const float AIM_TURN_RATE_PER_MS = 0.015f, MAX_HEAD_TILT_RAD = 0.6f;

        /// <summary>
        /// The local player faces the mouse, the arm aims at it (rotation 0 points straight ahead,
        /// whichever way the player faces) and the head tilts toward it; both ease toward their
        /// targets, and snap when the player turns. While an unequip animation plays the arm is
        /// left to the animation.
        /// </summary>
        private void HandleRotation(GameTime gameTime, bool animTransition)
        {
            // Remote players, dying, mounted or override-animated players keep their angles as
            // they are.
            if (!IsLocalPlayer || Dying || IsMounted || _playingOverrideAnimation)
            {
                return;
            }

            bool oldTurned = _turned;
            Vector2 mousePos = new Vector2(GlobalMouseX, GlobalMouseY);
            FacingLeft = mousePos.X < CurGlobalCenter.X;
            // Turned means facing against the move direction: moving right (_direction 1) with the
            // mouse to the left is turned, as in walking backward.
            _turned = (FacingLeft && _direction == 1) || (!FacingLeft && _direction == -1);
            IsFlipped = FacingLeft;

            Vector2 shoulder = GetGlobalBonePosition(_frontUpperArmBoneName, Vector2.Zero);
            Vector2 toMouse = mousePos - shoulder;
            // Adding pi when facing left makes 0 mean "ahead": a mouse straight left of the
            // shoulder gives atan2 = pi, plus pi is 2pi, which wraps to 0.
            float aim = MathHelper.WrapAngle((float)Math.Atan2(toMouse.Y, toMouse.X) + (FacingLeft ? MathHelper.Pi : 0f));
            if (_limitedAimAngleTime > 0f)
            {
                // The clamp is applied before the switching check, so the lowered rest angle is
                // not limited by it.
                aim = MathHelper.Clamp(aim, -_limitedAimAngle, _limitedAimAngle);
            }
            if (!animTransition)
            {
                // While an item is put away the arm lowers to rest (70 degrees below ahead),
                // where the update makes the switch.
                bool switching = _nextHeldItem != _heldItem || _nextQuickSlotHeldItem != _quickSlotHeldItem;
                DestHoldRotation = switching ? MathHelper.ToRadians(FacingLeft ? -70f : 70f) : aim;
            }
            // Using the absolute X makes the tilt depend only on height and distance; the sign is
            // then flipped for a left-facing rig.
            float headTilt = MathHelper.Clamp((float)Math.Atan2(toMouse.Y, Math.Abs(toMouse.X)), -MAX_HEAD_TILT_RAD, MAX_HEAD_TILT_RAD);
            DestHeadRotation = FacingLeft ? -headTilt : headTilt;

            // A change in the turned state snaps both angles and skips the easing for this frame.
            if (oldTurned != _turned)
            {
                HoldRotation = DestHoldRotation;
                HeadRotation = DestHeadRotation;
                return;
            }
            float step = Math.Min(1f, AIM_TURN_RATE_PER_MS * (float)gameTime.ElapsedGameTime.TotalMilliseconds);
            // WrapAngle takes the short way: from 3 rad toward -3 rad the raw gap is -6, which
            // wraps to about 0.28, so the arm turns 0.28 rad instead of nearly a full circle. The
            // head needs no wrap, as its target stays within ±0.6.
            HoldRotation += MathHelper.WrapAngle(DestHoldRotation - HoldRotation) * step;
            HeadRotation += (DestHeadRotation - HeadRotation) * step;
        }

        private const float STOMP_BOUNCE_VELOCITY = 8f, STOMP_BOUNCE_IMMUNE_MS = 250f;

        public AdditionalRig _heldItemRig;

        /// <summary>
        /// Set by the last hit test when the point was on the held item's rig (a raised shield),
        /// cleared every update.
        /// </summary>
        public new bool _justHitRig;

        /// <summary>
        /// A hit on the held item's rig short-circuits, so the body test runs only when the rig
        /// missed or there is none.
        /// </summary>
        public override bool IsAtPointSemiOptimized(Vector2 point)
        {
            _justHitRig = _heldItemRig != null && _heldItemRig.IsAtPoint(point);
            return _justHitRig || base.IsAtPointSemiOptimized(point);
        }

        public List<Chunk> NearbyChunks
        {
            // With no current chunk a new empty list is returned each call.
            get { return CurChunk != null ? CurChunk.NearbyChunks : new List<Chunk>(); }
        }

        public bool TransitioningToAnimation(string animationName)
        {
            return _animationPlayer.Transitioning && _animationPlayer.TransitionAnimation == animationName;
        }

        /// <summary>
        /// Lands the falling player on top of items that can be stood on, when the feet crossed
        /// the item's top since lastPos.
        /// </summary>
        private void HandleItemCollisions(Vector2 lastPos)
        {
            // Negative VelY is upward, so a rising player never lands here.
            if (CurChunk == null || VelY < 0f)
            {
                return;
            }
            float lastBottom = lastPos.Y + Height;
            foreach (InventoryItem item in CurChunk.NearbyItems)
            {
                if (!item.StandOn || item.IsDead || !item.IsInWorld)
                {
                    continue;
                }
                // The one-pixel tolerance lets a bottom that was just at the top still count. Item
                // top 100, Height 64: last Y 35 gives lastBottom 99 ≤ 101, new Y 40 gives bottom
                // 104 ≥ 100, so Y snaps to 36.
                if (lastBottom <= item.Y + 1f && Y + Height >= item.Y && X + Width > item.X && X < item.X + item.Width)
                {
                    Y = item.Y - Height;
                    VelY = 0f;
                    SetOnGround(true);
                    // Only the first matching item is landed on.
                    break;
                }
            }
        }

        /// <summary>
        /// Falling onto a stompable creature hurts it and bounces the player up; a short
        /// immunity stops one landing from counting twice.
        /// </summary>
        private void HandleEntityCollisions()
        {
            // Only a player falling (VelY above zero) and not immune can stomp.
            if (CurChunk == null || VelY <= 0f || _bounceImmuneTime > 0f)
            {
                return;
            }
            float feetY = Y + Height;
            foreach (LivingEntity mob in CurChunk.NearbyMobs)
            {
                if (!mob.CanStomp || mob.IsDead || mob == this)
                {
                    continue;
                }
                bool overlapsX = X + Width > mob.X && X < mob.X + mob.Width;
                // The feet must be in the mob's top third: Y 200 and Height 60 allow feet from 200
                // to 220.
                bool onTop = feetY >= mob.Y && feetY <= mob.Y + mob.Height / 3f;
                if (overlapsX && onTop)
                {
                    mob.DamagedByEntity(this);
                    // Sends the player upward at 8, and the break hits only one mob per landing.
                    VelY = -STOMP_BOUNCE_VELOCITY;
                    _bounceImmuneTime = STOMP_BOUNCE_IMMUNE_MS;
                    break;
                }
            }
        }

        private void HandleHeldItem(GameTime gameTime)
        {
            if (_heldItem != null)
            {
                // State first, then attacks, then the item's own update.
                _heldItem.HandleState(this);
                _heldItem.HandleAttacks(gameTime, this);
                _heldItem.Update(gameTime, _map, this);
            }
        }

        /// <summary>
        /// The item of a pressed quick slot is taken up and updated until its quick use ends
        /// (QuickUsing cleared after it was taken up, or the item gone from the slot); then the
        /// slot lets go and the item is put away.
        /// </summary>
        private void HandleQuickSlots(GameTime gameTime)
        {
            if (IsLocalPlayer)
            {
                // The choice is rebuilt each frame for the local player; remote players keep
                // whatever _nextQuickSlotHeldItem was set to elsewhere.
                _nextQuickSlotHeldItem = null;
                foreach (QuickSlot quickSlot in NewHUD._quickSlots)
                {
                    HeldItem item = quickSlot.GetItem();
                    // A slot keeps its item while the item is still in quick use or has not yet
                    // been taken up; otherwise the slot is turned off. When several slots qualify,
                    // the last one in NewHUD._quickSlots wins.
                    if (quickSlot.Active && item != null && (item.QuickUsing || item != _quickSlotHeldItem))
                    {
                        _nextQuickSlotHeldItem = item;
                    }
                    else
                    {
                        quickSlot.Active = false;
                    }
                }
            }
            // Only the item already taken up and still wanted is updated; a new choice waits for
            // the swap.
            if (_quickSlotHeldItem != null && _quickSlotHeldItem == _nextQuickSlotHeldItem)
            {
                _quickSlotHeldItem.UpdateQuickSlot(gameTime, _map, this);
            }
        }

        /// <summary>
        /// Ability items granted by equipment keep ticking while they are not in hand.
        /// </summary>
        private void HandleTemporaryHelditems(GameTime gameTime)
        {
            foreach (HeldItem derivedWeapon in _derivedWeapons)
            {
                // The item in hand is skipped because HandleHeldItem updates it.
                if (derivedWeapon != _heldItem)
                {
                    derivedWeapon.AbilityUpdate(gameTime);
                }
            }
        }

        /// <summary>
        /// The wrist laser sits on the front hand, or the back hand when asked.
        /// </summary>
        private Vector2 CalculateLaserGlobalPos(HeldItem heldItem, bool backHand)
        {
            return GetGlobalBonePosition(backHand ? _backHandBoneName : _frontHandBoneName, Vector2.Zero);
        }

        /// <summary>
        /// Clears last frame's laser targets (items add theirs each frame) and turns the laser
        /// toward the mouse.
        /// </summary>
        private void UpdateLasers()
        {
            _laserGlobalTargets.Clear();
            // Radians from the laser centre to the mouse, 0 pointing right.
            _curLaserRot = (float)Math.Atan2(GlobalMouseY - _laserGlobalCenter.Y, GlobalMouseX - _laserGlobalCenter.X);
        }

        public List<InventoryItem> GetAllEquipment()
        {
            List<InventoryItem> items = new List<InventoryItem>();
            foreach (EquipSlot equipSlot in Enum.GetValues(typeof(EquipSlot)))
            {
                InventoryItem item = _equipment.GetItemEquippedInSlot(equipSlot);
                // An item filling several slots is listed once.
                if (item != null && !items.Contains(item))
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Every equipment slot in EquipSlot order; an empty slot is written as no item.
        /// </summary>
        public void NetworkSerializeEquipment(BinaryWriter outmsg)
        {
            // The order must match NetworkDeserializeEquipment, which reads the slots in the same
            // EquipSlot order.
            foreach (EquipSlot equipSlot in Enum.GetValues(typeof(EquipSlot)))
            {
                InventoryItemHandler.NetworkSerializeInventoryItem(outmsg, _equipment.GetItemEquippedInSlot(equipSlot));
            }
        }

        public void NetworkDeserializeEquipment(BinaryReader inmsg)
        {
            foreach (EquipSlot equipSlot in Enum.GetValues(typeof(EquipSlot)))
            {
                // Each read item, or none, equips or empties its slot, so the whole set is
                // replaced from the message.
                InventoryItem item = InventoryItemHandler.NetworkDeSerializeInventoryItem(inmsg);
                _equipment.EquipNewOrUnequip(item, equipSlot);
            }
        }

        public void UnHideAll()
        {
            // The male names are used for either gender, following the shared male skeleton.
            foreach (string boneName in new[] { _maleHeadBoneName, _maleNeckBoneName, _maleRibcageBoneName, _maleStomachBoneName,
                _malePelvisBoneName, _maleBackBoneName, _maleBackThighBoneName, _maleFrontThighBoneName, _maleBackLowerLegBoneName,
                _maleFrontLowerLegBoneName, _maleBackFootBoneName, _maleFrontFootBoneName, _maleBackUpperArmBoneName,
                _maleFrontUpperArmBoneName, _maleBackForearmBoneName, _maleFrontForearmBoneName, _maleBackHandBoneName, _maleFrontHandBoneName })
            {
                Unhide(boneName);
            }
        }

        /// <summary>
        /// Throws the item out of the player into the world.
        /// </summary>
        public void PopItem(InventoryItem item)
        {
            // Centres the item on the player before handing it to the map.
            _map.PopItemAt(CurGlobalCenter.X - item.Width / 2f, CurGlobalCenter.Y - item.Height / 2f, item, 3f, 6f);
        }

        /// <summary>
        /// Whether the bag holds anything that drops on death (key items stay with the player).
        /// </summary>
        private bool DoesContainerContainDroppableItem(ContainerItem containerItem)
        {
            // Returns at the first non-key item; an empty bag or one holding only key items gives
            // false.
            foreach (InventoryItem item in containerItem.GetContainerUI().Contents)
            {
                if (!item.IsKeyItem)
                {
                    return true;
                }
            }
            return false;
        }

        public Dictionary<string, ResearchProgress> GetResearchProgress()
        {
            // Hands out the dictionary itself, not a copy.
            return this._researchProgress;
        }

        public ResearchProgress GetResearchProgress(String key)
        {
            // Null when no progress is recorded under the key.
            if (this._researchProgress.ContainsKey(key))
            {
                return this._researchProgress[key];
            }
            return null;
        }

        public void AddResearchProgress(ResearchProgress researchProgress)
        {
            this._researchProgress.Add(researchProgress._researchData._key, researchProgress);
            // The change flag is set on SpaceGame._playerEntity, not on this instance.
            SpaceGame._playerEntity.ResearchChanged = true;
        }

        public void BandageTorso()
        {
            // With nothing in hand the previous bandage type is kept.
            if(this.HeldItem != null)
            {
                this._bandageType = this.HeldItem.NewInventoryItemType;
            }
            this._torsoBandaged = true;
            this._bandageAlpha = 1.0f;
            this._curBandageTime = _maxBandageTime;
        }

        public void BandageThigh()
        {
            if (this.HeldItem != null)
            {
                this._bandageType = this.HeldItem.NewInventoryItemType;
            }
            this._thighBandaged = true;
            this._bandageAlpha = 1.0f;
            this._curBandageTime = _maxBandageTime;
        }

        public void BandageUpperArm()
        {
            if (this.HeldItem != null)
            {
                this._bandageType = this.HeldItem.NewInventoryItemType;
            }
            this._upperArmBandaged = true;
            this._bandageAlpha = 1.0f;
            this._curBandageTime = _maxBandageTime;
        }

        public void SetLastXenolithGUID(SP_Xenolith xenolith)
        {
            // Done under the inventory's lock. Remove then Add overwrites this map's entry instead
            // of throwing on a duplicate key.
            lock (this._inventory.LockObject)
            {
                if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
                {
                    this._mapGUIDToLastXenolithGUIDDict.Remove(this._map.MapGuid);
                }
                this._mapGUIDToLastXenolithGUIDDict.Add(this._map.MapGuid, xenolith.Guid);
            }
        }

        /// <summary>
        /// Same as the overload above, for a Guid known without the xenolith object.
        /// </summary>
        public void SetLastXenolithGUID(Guid xenolithGuid)
        {
            lock (this._inventory.LockObject)
            {
                if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
                {
                    this._mapGUIDToLastXenolithGUIDDict.Remove(this._map.MapGuid);
                }
                this._mapGUIDToLastXenolithGUIDDict.Add(this._map.MapGuid, xenolithGuid);
            }
        }

        public Guid GetLastXenolithGuid()
        {
            // Guid.Empty when nothing is recorded for the current map.
            if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
            {
                return this._mapGUIDToLastXenolithGUIDDict[this._map.MapGuid];
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Null when no entry exists for this map, the entry is Guid.Empty, or no xenolith on the
        /// map has that Guid.
        /// </summary>
        public SP_Xenolith GetLastXenolith() {

            if (this._mapGUIDToLastXenolithGUIDDict.ContainsKey(this._map.MapGuid))
            {
                Guid lastXenolithGuid = this._mapGUIDToLastXenolithGUIDDict[this._map.MapGuid];
                if (lastXenolithGuid != Guid.Empty)
                {
                    foreach (SP_Xenolith xenolith in this._map._xenoliths)
                    {
                        if (xenolith.Guid == lastXenolithGuid)
                        {
                            return xenolith;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan of the map's xenoliths; null when there are none, and on equal distances the
        /// earlier one is kept.
        /// </summary>
        public SP_Xenolith GetClosestXenolith() {

            SP_Xenolith closest = null;
            float closestDistance = float.MaxValue;

            foreach (SP_Xenolith xenolith in this._map._xenoliths)
            {
                float curDistance = GeomUtils.distance(xenolith.GlobalCenter,this.CurGlobalCenter);
                if (closest == null || curDistance < closestDistance)
                {
                    closest = xenolith;
                    closestDistance = curDistance;
                }
            }
            return closest;
        }

        /// <summary>
        /// Creates the pouch, adds it at a random place and keeps it in its own field; the other
        /// three pouch methods work the same way.
        /// </summary>
        public void CreateCraftingPouch()
        {
            CraftingSatchel pouch = new CraftingSatchel();
            this._inventory.AddItemRandom(pouch, false);
            this._craftingPouch = pouch;
        }

        public void CreateBlockPouch()
        {
            BlockSatchel pouch = new BlockSatchel();
            this._inventory.AddItemRandom(pouch, false);
            this._blockPouch = pouch;
        }

        public void CreateKeyItemsPouch()
        {
            KeyItemSatchel pouch = new KeyItemSatchel();
            this._inventory.AddItemRandom(pouch, false);
            this._keyItemPouch = pouch;
        }

        public void CreateTrashPouch()
        {
            TrashSatchel pouch = new TrashSatchel();
            this._inventory.AddItemRandom(pouch, false);
            this._trashPouch = pouch;
        }

        /// <summary>
        /// Reloads the item and effects textures and reruns LoadAnimations, which re-adds only
        /// animations not already loaded.
        /// </summary>
        public void FixGraphicsDispose()
        {
            this._itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            this._effectsTexture = ContentHandler.GetTexture(_effectTexturePath);
            this.LoadAnimations(this._playerGender);
        }

        public void ChangeGender(PlayerGender gender)
        {
            this._playerGender = gender;
            this.LoadAnimations(this._playerGender);
            // Crouch offset is reapplied after the reload, using the current crouch state.
            this.SetCrouchOffset(isCrouched);
        }
    }
}
