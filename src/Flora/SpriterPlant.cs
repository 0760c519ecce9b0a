/*
 * Simulates one Spriter-animated plant in a tile world: it grows, bears fruit attached to bones,
 * can be shaken, chopped into a falling trunk and stump, tapped for sap and burned. A prototype is
 * configured first and per-placement copies come from Clone, which starts loading the animator on
 * a thread-pool thread. Until the animator arrives, animation, scale, speed and character-map
 * requests are queued, and Update applies them before it drives growth, fruiting, falling and
 * attached items. Host-only steps change game state and send it to peers through
 * SteamNetworkServer. Persistent state is written to and read from XML attributes and binary
 * network streams in a fixed field order.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SignsOfLife.Spriter;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.RiggedItems.RiggedContainers;
using SignsOfLife.Utils;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Network;
using SignsOfLife.Maps;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using SignsOfLife.XML;
using SignsOfLife.Entities.Items.Placeables.RiggedPlaceables;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Modding;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Particles;
using SignsOfLife.Particles.Gibs;

namespace SignsOfLife.Flora
{
    /// <summary>
    /// Every instance used in the world comes from Clone, which copies a configured prototype with
    /// MemberwiseClone. Any reference-typed member that Clone does not replace, such as SFXData,
    /// Drops, Tags, _particleKeyToPFXData and _soundEffectsByName, is the same object for the
    /// prototype and all of its clones.
    /// </summary>
    class SpriterPlant
    {
        /// <summary>
        /// Resolved in Clone from FruitUniqueItemIDString. TryAttachFruit uses it for the fruit's
        /// size and GetClosestAttachedFruit uses it to pick fruit from the other attached items.
        /// </summary>
        public InventoryItemType FruitItemTypeID;
        public bool OnlyStumpDamage;

        public string UniqueIdentifier { get; set; }
        public string ModDirectoryPath { get; set; }
        public string UniqueModPrefix { get; set; }

        public int TypeID { get; set; }


        /// <summary>
        /// Relative to ModDirectoryPath; Clone concatenates the two strings with no separator and
        /// passes the result to the background loader.
        /// </summary>
        public string AnimationPath { get; set; }
        /// <summary>
        /// When the loaded file's default entity has a different name, AnimatorLoaded searches the
        /// file's entities for this name and switches to it. A name that matches nothing leaves the
        /// default entity in place.
        /// </summary>
        public string AnimationEntity { get; set; }
        /// <summary>
        /// Bones that IsAtPoint skips when its ignoreBones argument is true, so those parts of the
        /// sprite never count as solid for hit tests.
        /// </summary>
        public List<string> IgnoreCollisionBoneNames { get; set; }

        /// <summary>
        /// Maps a sound label to a path under ModDirectoryPath. Clone loads every entry, and
        /// animation events whose name starts with "SFX_" play the sound stored under the event's
        /// full name.
        /// </summary>
        public Dictionary<string, string> SFXData { get; set; }
        /// <summary>
        /// Each entry is either automatic and continuous (re-emitted every frame at its point) or
        /// automatic and one-shot (fired by an animation event whose name equals its Key).
        /// </summary>
        public List<PFXData> PFXData { get; set; }

        /// <summary>
        /// Bones on which TryGrowRandom may place fruit. TryAttachFruit also requires the topmost
        /// opaque sprite at the chosen point to belong to one of these bones.
        /// </summary>
        public List<string> FruitGrowBoneNames { get; set; }
        /// <summary>
        /// The three channels are combined into _testColor in Clone and compared with sprite pixels
        /// in IsPositionColorValid.
        /// </summary>
        public byte AllowGrowColorR { get; set; }
        public byte AllowGrowColorG { get; set; }
        public byte AllowGrowColorB { get; set; }

        /// <summary>
        /// Per-channel tolerance for the fruit color test. At 255 or above the test is skipped, and
        /// below that each channel must differ by strictly less than this value.
        /// </summary>
        public int AllowGrowColorRange { get; set; } = 255;

        /// <summary>
        /// Continuous particle effects are emitted only while the absolute X scale of the animator
        /// is at or above this value.
        /// </summary>
        public float ParticleScaleThreshhold { get; set; } = 100f;

        /// <summary>
        /// A fruit spot conflicts when any inventory item in the surrounding chunks is at this
        /// distance or closer.
        /// </summary>
        public float MinFruitDistance { get; set; }

        /// <summary>
        /// StartGrowing picks a random duration with Random.Next(max - min) + min, so the maximum
        /// itself is never chosen and equal values give exactly the minimum.
        /// </summary>
        public int GrowthTimeMinMS { get; set; }
        public int GrowthTimeMaxMS { get; set; }

        /// <summary>
        /// Fruit interval bounds, rolled the same way as the growth bounds each time a fruit grows
        /// or a run of failures resets.
        /// </summary>
        public int FruitGrowTimeMinMS { get; set; }
        public int FruitGrowTimeMaxMS { get; set; }

        /// <summary>
        /// Names of the fall animations started by SetFloraState. When either one finishes, the
        /// plant fades out and spills its drops.
        /// </summary>
        public string FallLeftAnimationName { get; set; } = "fall_left";
        public string FallRightAnimationName { get; set; } = "fall_right";

        /// <summary>
        /// Width in pixels of the stump base at scale 1. CalcScale compares it, times the current
        /// scale, with the width of supporting ground under the plant.
        /// </summary>
        public int StumpBaseWidth { get; set; } = 32;

        /// <summary>
        /// When true, the plant keeps a stump after falling and loads the "stump" animation first
        /// so PreloadStump can capture its sprite and drop points.
        /// </summary>
        public bool HasStump { get; set; } = true;
        public string StumpBoneName { get; set; }

        /// <summary>
        /// Bones that SpawnAllItems drops loot from, one roll per bone, and that SpawnOneItem picks
        /// from while the trunk is still standing.
        /// </summary>
        public List<string> DropBoneNames { get; set; }
        public List<string> CheckFallingBoneNames { get; set; }

        /// <summary>
        /// Clone draws a random per-instance size multiplier uniformly between these two bounds.
        /// </summary>
        public float ScaleMin { get; set; } = 1f;
        public float ScaleMax { get; set; } = 1f;

        /// <summary>
        /// Item identifier for the plant's fruit. When null and no specific fruit locations are
        /// set, TryGrowFruit never grows anything.
        /// </summary>
        public string FruitUniqueItemIDString { get; set; }
        public string CharacterMap { get; set; }

        /// <summary>
        /// Lifetime fruit limit; -1 means unlimited. Once the limit is reached and nothing is
        /// attached or pending, Update breaks the plant.
        /// </summary>
        public int LifetimeFruitCount { get; set; } = -1;

        public int TimeBetweenDisturbDropsMS { get; set; }

        /// <summary>
        /// For each set, AnimatorLoaded applies one randomly chosen option; an empty-string option
        /// applies nothing for that set.
        /// </summary>
        public CharMapSet[] CharMapSets { get; set; }
        public CharMapSet[] BreakCharMapSets { get; set; }
        public int MaxHealth { get; set; }
        public int MaxStumpHealth { get; set; }
        /// <summary>
        /// Fraction of full growth (current time over maximum time) the plant must reach before
        /// fruit timers advance.
        /// </summary>
        public float MinGrowthPercentForFruit { get; set; }

        public int NumStumpDrops { get; set; }

        public int StumpLaserWidth { get; set; }

        /// <summary>
        /// Selects TryGrowSpecific over TryGrowRandom and turns off the periodic check in
        /// UpdateAttachedDynamicEntities that drops fruit no longer lying on the plant.
        /// </summary>
        public bool HasSpecificFruitLocations { get; set; }
        public List<SpecificFruitLocation> SpecificFruitLocations { get; set; }

        /// <summary>
        /// Bones hidden on the animator as soon as it has loaded.
        /// </summary>
        public List<string> HideBoneNames { get; set; }

        /// <summary>
        /// Bones that count as the tappable region. TryGrowSap recognizes only "SAP" and "RUBBER"
        /// as resource names; any other value does nothing when the plant drips.
        /// </summary>
        public List<string> TapBoneNames { get; set; }
        public string TapResourceItemName { get; set; }

        public string FloraTypeUniqueID { get; set; }

        /// <summary>
        /// Index of the flora type entry whose values were copied in, or -1 when none were. It is
        /// saved to XML and sent to peers so the same variant is rebuilt.
        /// </summary>
        private int _floraTypeIndex = -1;

        public FloraType FloraType { get; set; }

        public List<FloraDrop> GuaranteedFloraDrops { get; set; }

        /// <summary>
        /// Static lookup of plants by ID that outlives any one plant; CleanUp empties it.
        /// </summary>
        public static Dictionary<int, SpriterPlant> _plantByIDDict = new Dictionary<int, SpriterPlant>();
        /// <summary>
        /// Keyed by the point bone's name. The first continuous effect on a point allocates a
        /// particle ID, and later frames reuse it so the persistent effect is updated rather than
        /// re-created.
        /// </summary>
        public Dictionary<string, int> _particleKeyToParticleID = new Dictionary<string, int>();
        /// <summary>
        /// Looked up by key in GetPFXData and PlayParticleEffectOnce. Clone does not replace it, so
        /// clones share the prototype's dictionary.
        /// </summary>
        public Dictionary<string, PFXData> _particleKeyToPFXData = new Dictionary<string, PFXData>();
        private KeyValuePair<string, string> KeyValuePairs { get; set; }

        public string LuaScriptPath { get; set; }

        public List<string> Tags { get; set; }

        /// <summary>
        /// A field rather than a property, so X and Y can assign its components directly. Ground
        /// checks sample the tile 16 pixels below this point.
        /// </summary>
        public Vector2 Position = new Vector2(0, 0);

        /// <summary>
        /// Clone does not replace this dictionary, so sounds loaded for one plant are visible to
        /// the prototype and every other clone, and the ContainsKey guard in LoadSoundEffect loads
        /// each label once.
        /// </summary>
        private Dictionary<string, SoundEffect> _soundEffectsByName = new Dictionary<string, SoundEffect>();
        /// <summary>
        /// World positions of stump points whose names start with "PNT|DROP", captured once by
        /// PreloadStump and used for stump drops.
        /// </summary>
        public List<Vector2> _globalStumpDropPoints = new List<Vector2>();
        public FloraState CurFloraState = FloraState.FULLY_GROWN;

        public Map Map;
        public Chunk CurChunk;

        /// <summary>
        /// Overwritten by SetHealth in Clone and again when a saved or network state is restored.
        /// </summary>
        private float _health = 4;
        public int ID;
        /// <summary>
        /// This list and the dictionary below hold the same entities. Attach adds to both and both
        /// detach overloads remove from both, so any change must keep them in step.
        /// </summary>
        protected List<DynamicEntity> _spriterAttachedDynamicEntities = new List<DynamicEntity>();
        protected Dictionary<DynamicEntity, SpriterBoneData> _spriterAttachedDynamicEntityBoneDict = new Dictionary<DynamicEntity, SpriterBoneData>();

        /// <summary>
        /// Null until the background load assigns it. Every method that can run earlier either
        /// checks for null or queues its request.
        /// </summary>
        public MonoGameDebugAnimator Animator;

        public bool IsDead;
        public bool IsFlipped;
        public bool IsBroken;
        public List<RandomGrinderDrop> Drops = new List<RandomGrinderDrop>();
        private float _burnPercent;

        /// <summary>
        /// Added to the rotation of atlas entries stored rotated, so hit tests match how they are
        /// drawn.
        /// </summary>
        private static readonly float SpriteAtlasRotation = MathHelper.ToRadians(-90f);
        private static List<string> _gibNames = new List<string>() { "tree_bark_gib0", "tree_bark_gib1", "tree_bark_gib2", "tree_bark_gib3", "tree_bark_gib4" };
        private float _stumpHealth;

        private double _curGrowthTimeMS;

        private int _maxGrowthTimeMS;

        private double _curFruitGrowthTime;

        private int _maxFruitGrowthTime;

        private int _failFruitCount;

        /// <summary>
        /// Attachments restored from a save or a network message that still wait for their
        /// inventory item to appear. HandleCatchingGrownItems resolves them.
        /// </summary>
        protected List<AttachedItemData> _attachedItemDatas = new List<AttachedItemData>();
        /// <summary>
        /// Number of updates with pending attachments that HandleCatchingGrownItems allows before
        /// discarding whatever is still unresolved.
        /// </summary>
        private int _attachCatchTries = 10;

        private Color _testColor = Color.White;

        /// <summary>
        /// Guards SpawnAllItems, which can be reached from a fall ending, a spawn event or a fall
        /// blocked by terrain, so that it runs at most once for each of these paths.
        /// </summary>
        private bool _spawnedAllItems = false;

        /// <summary>
        /// These hold requests made while the animator is missing; HandleQueuedAnimations applies
        /// them on the next Update after loading.
        /// </summary>
        private string _queuedAnimationName;

        private bool _hasQueuedScale = false;
        private Vector2 _queuedScale = Vector2.Zero;
        private List<string> _queuedCharMapNames = new List<string>();

        private bool _hasQueuedSpeed = false;
        private float _queuedSpeed = 1f;

        /// <summary>
        /// True once the trunk has fallen or broken off. Hit tests and drops then use the captured
        /// stump sprite instead of the animated pose.
        /// </summary>
        public bool _drawingStump = false;
        private bool _fadingOut = false;

        private SpriterObject _stumpSpriteData;
        private ISprite _stumpSprite;

        /// <summary>
        /// Set by the loader when it starts the "stump" animation. While true, IsViable is false,
        /// and Update waits for frame data and then runs PreloadStump.
        /// </summary>
        private bool _preloadingStump = false;

        private bool _updatedOnce;

        /// <summary>
        /// When HasSpecificFruitLocations is false, these two time the periodic check that drops
        /// fruit no longer lying on the plant. The constructor picks the limit between 1000 and
        /// 1999 ms, and MemberwiseClone copies that value to every clone.
        /// </summary>
        private double _curCheckAttachDelayMS;
        private int _maxCheckAttachDelayMS;
        /// <summary>
        /// Pending forced fruit attempts. Each attempt runs without waiting for the fruit timer and
        /// uses up one try whether it succeeds or not.
        /// </summary>
        private int _fillFruitTries;
        /// <summary>
        /// DrawInWorld skips drawing once while this is true and then clears it. IsViable stays
        /// false until that has happened.
        /// </summary>
        private bool _isFirstDraw = false;

        /// <summary>
        /// Set by CalcScale when the plant's width would exceed its supporting ground; Grow adds no
        /// normal growth time while it is set.
        /// </summary>
        private bool _growthHalted;

        /// <summary>
        /// _freeSaps counts sap drips owed for offline time (set by HandlePassedTime).
        /// _curGrowSapTimeMS accumulates toward _growSapTimeMS, which is rerolled between the Min
        /// and Max bounds after every attempt.
        /// </summary>
        public int _curGrowSapTimeMS;
        public int _freeSaps;
        public int MinGrowSapTimeMS = 5000;
        public int MaxGrowSapTimeMS = 5000;

        public int _growSapTimeMS = 5000;

        /// <summary>
        /// MinValue marks "never disturbed", so the first Disturb on the host always spawns a drop.
        /// </summary>
        private DateTime _lastDisturbTime = DateTime.MinValue;

        /// <summary>
        /// Fades from 1 to 0 over three seconds after a fall; at 0 the plant becomes a stump or
        /// dies, and the animator is no longer drawn.
        /// </summary>
        private float _animationAlpha = 1f;
        private float _scaleVariation = 1f;

        /// <summary>
        /// Last host update time, saved as ticks. A gap of more than a minute, for example after
        /// reloading, is credited through HandlePassedTime.
        /// </summary>
        private DateTime _lastUpdateTime = DateTime.Now;

        private float _haltedScale = 1f;
        /// <summary>
        /// Character maps applied through ApplyCharMap with addToList true, in order. RemoveCharMap
        /// rebuilds the animator's stack from this list.
        /// </summary>
        private List<SpriterCharacterMap> _charMaps = new List<SpriterCharacterMap>();

        /// <summary>
        /// Number of initial updates during which neither growth, fruit nor sap is processed.
        /// </summary>
        private int _delayGrowingFrames = 10;

        /// <summary>
        /// Values above 1 add (modifier - 1) times extra growth and fruit time in Grow while the
        /// remaining time is positive. When the time runs out the modifier returns to 1.
        /// </summary>
        public float GrowthSpeedModifier = 1f;
        public double GrowthSpeedModifierTimeRemainingMS;

        /// <summary>
        /// Tile row and column span computed by CalcScale for IsTileUnderPlant; -1 means not yet
        /// computed.
        /// </summary>
        private int _occupiedTileY = -1;
        private int _occupiedTileStartX = -1;
        private int _occupiedTileEndX = -1;

        /// <summary>
        /// Stump gibs fly within a quarter turn centered on angle zero, with speeds between 4 and
        /// 8.
        /// </summary>
        private float _gibAngleRange = (float)(Math.PI / 4);
        private float _minGibVelocity = 4f;
        private float _maxGibVelocity = 8f;

        /// <summary>
        /// Set by SetLuaTable; each hook is null when the script does not define it, and callers
        /// check before calling.
        /// </summary>
        protected NLua.LuaTable _luaTable;
        protected NLua.LuaFunction Func_Update;
        protected NLua.LuaFunction Func_TrunkBreak;
        protected NLua.LuaFunction Func_AddedToWorld;
        protected NLua.LuaFunction Func_RemovedFromWorld;

        private bool _drawnOnce;

        /// <summary>
        /// Counts fruit grown over the plant's life for LifetimeFruitCount. It is saved and
        /// restored with the plant.
        /// </summary>
        private int _totalFruitGrown;

        public SpriterPlant()
        {
            // Gives the fruit position check an interval from 1000 to 1999 ms.
            this._maxCheckAttachDelayMS = 1000 + MathUtils.random.Next(1000);
        }

        public static void CleanUp()
        {
            _plantByIDDict.Clear();
        }

        public bool HasTag(string tag)
        {
            // A plant with no Tags list has no tags, so every lookup is false.
            if (Tags == null)
            {
                return false;
            }

            if (Tags.Contains(tag))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a placeable instance. floraTypeIndex -1 keeps the prototype's values; any other
        /// index copies that flora type entry in before loading, because the loader reads HasStump,
        /// AnimationEntity, CharacterMap, CharMapSets and HideBoneNames.
        /// </summary>
        public SpriterPlant Clone(int floraTypeIndex)
        {
            // MemberwiseClone is a shallow copy, so the collections replaced below are the
            // per-instance ones; everything else still refers to the prototype's objects.
            SpriterPlant returnPlant = MemberwiseClone() as SpriterPlant;
            returnPlant._queuedCharMapNames = new List<string>();

            if (floraTypeIndex != -1)
            {
                returnPlant.SetFloraTypeValues(floraTypeIndex);
            }

            string folderPath = this.ModDirectoryPath + this.AnimationPath;
            returnPlant._globalStumpDropPoints = new List<Vector2>();
            // Returns at once. The animator is assigned later from a thread-pool thread, so until
            // then Animator stays null and requests are queued.
            returnPlant.LoadAnimation(folderPath);

            returnPlant._spriterAttachedDynamicEntities = new List<DynamicEntity>();
            returnPlant._spriterAttachedDynamicEntityBoneDict = new Dictionary<DynamicEntity, SpriterBoneData>();
            returnPlant._particleKeyToParticleID = new Dictionary<string, int>();
            returnPlant._attachedItemDatas = new List<AttachedItemData>();

            // Loads every sound label into the shared _soundEffectsByName dictionary; labels
            // already present are skipped inside LoadSoundEffect.
            string[] keys = SFXData.Keys.ToArray();
            string[] values = SFXData.Values.ToArray();
            int num = keys.Length;
            for (int i = 0; i < num; i++)
            {
                string sfxKey = keys[i];
                string sfxPath = values[i];
                this.LoadSoundEffect(sfxKey, sfxPath);
            }

            returnPlant._testColor = new Color(this.AllowGrowColorR,
                                                this.AllowGrowColorG,
                                                this.AllowGrowColorB);

            returnPlant.SetHealth(this.MaxHealth);
            returnPlant.SetStumpHealth(this.MaxStumpHealth);

            if (this.FruitUniqueItemIDString != null)
            {
                returnPlant.FruitItemTypeID = InventoryItemHandler.GetNewInventoryItemTypeByUUID(this.FruitUniqueItemIDString);
            }

            // Uniform size between ScaleMin and ScaleMax; for example, 0.8 and 1.2 with NextDouble
            // 0.5 give 1.0.
            returnPlant.SetScaleVariation((float)(this.ScaleMin + (MathUtils.random.NextDouble() * (this.ScaleMax - this.ScaleMin))));
            // Even chance of mirroring. SetScale reads IsFlipped to negate the X scale, so
            // flipping takes effect from the next scale update.
            if (MathUtils.random.NextDouble() < 0.5)
            {
                returnPlant.SetFlipped(true);
            }
            else
            {
                returnPlant.SetFlipped(false);
            }

            returnPlant.SetLastUpdateTime(DateTime.Now);

            // Clears the first-update and first-draw flags that MemberwiseClone copied from the
            // prototype, and gives the clone its own _charMaps list.
            returnPlant.ResetValues();

            // A script runs only when its file exists under ModDirectoryPath; SetLuaTable then
            // binds hooks and runs its initializer.
            if (this.LuaScriptPath != null && File.Exists(this.ModDirectoryPath + this.LuaScriptPath))
            {
                returnPlant.SetLuaTable(LuaHandler.GetLuaTable(this.ModDirectoryPath + this.LuaScriptPath));
            }

            return returnPlant;
        }

        private void ResetValues()
        {
            this._updatedOnce = false;
            this._isFirstDraw = true;
            this._drawnOnce = false;
            this._charMaps = new List<SpriterCharacterMap>();
        }

        /// <summary>
        /// Caches the four lifecycle hooks, exposes this plant to the script as "flora", and then
        /// calls "initialize" with the table as its argument, so the initializer can already use
        /// the flora reference.
        /// </summary>
        public void SetLuaTable(NLua.LuaTable luaTable)
        {
            this._luaTable = luaTable;
            this.Func_Update = this._luaTable["update"] as NLua.LuaFunction;
            this.Func_TrunkBreak = this._luaTable["trunkBreak"] as NLua.LuaFunction;
            this.Func_AddedToWorld = this._luaTable["addedToWorld"] as NLua.LuaFunction;
            this.Func_RemovedFromWorld = this._luaTable["removedFromWorld"] as NLua.LuaFunction;

            luaTable["flora"] = this;

            NLua.LuaFunction luaFunction_Init = this._luaTable["initialize"] as NLua.LuaFunction;
            if (luaFunction_Init != null)
            {
                luaFunction_Init.Call(this._luaTable);
            }
        }

        /// <summary>
        /// Picks a random flora type entry, copies its values into this plant, and records the
        /// index so saves and peers rebuild the same variant. It does nothing when FloraType is
        /// null.
        /// </summary>
        public void SetFloraTypeValuesRandomly()
        {
            if (this.FloraType != null)
            {
                int randomIndex = MathUtils.random.Next(this.FloraType.FloraTypeEntities.Count);

                this.FloraType.CopyValues(this, randomIndex);

                this._floraTypeIndex = randomIndex;
            }
        }

        /// <summary>
        /// Same as the random variant but with a given index; any index check is left to
        /// FloraType.CopyValues.
        /// </summary>
        public void SetFloraTypeValues(int index)
        {
            if (this.FloraType != null)
            {
                this.FloraType.CopyValues(this, index);

                this._floraTypeIndex = index;
            }
        }

        public virtual void PostClone()
		{

		}

        /// <summary>
        /// A plant is viable only after the animator has loaded and has frame data, the first
        /// Update has run, the stump capture is done, and one draw has been skipped. Update calls
        /// the Lua update hook only when all of these hold.
        /// </summary>
        public bool IsViable()
        {
            if (this.Animator == null)
            {
                return false;
            }

            if (this.Animator.FrameData == null)
            {
                return false;
            }

            if (this._updatedOnce == false)
            {
                return false;
            }

            if (this._preloadingStump)
            {
                return false;
            }

            if (this._isFirstDraw)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the map's horizontal wrap offset for this position to X, so drawing and bone
        /// lookups use the copy of the plant nearest the view; Y is unchanged.
        /// </summary>
        private Vector2 GetDrawPosition()
        {
            return new Vector2(Map.DetermineLoopOffsetX(this.Position) + this.X, this.Y);
        }

        /// <summary>
        /// Bone position in world space, based on the wrapped draw position rather than the raw
        /// Position.
        /// </summary>
        public Vector2 GetGlobalBonePosition(string boneName)
        {
            Vector2 playerPosition = this.GetDrawPosition();
            Vector2 globalBonePosition = SpriterUtils.GetSpriterGlobalBonePosition(this.Animator, boneName, playerPosition);
            return globalBonePosition;
        }

        public void EmitLight(Vector2 position, float distance, bool accurate = true)
        {
        }

        public void SetLastUpdateTime(DateTime dateTime)
        {
            this._lastUpdateTime = dateTime;
        }

        public void SetFlipped(bool flipped)
        {
            this.IsFlipped = flipped;
        }

        public void SetScaleVariation(float scaleVariation)
        {
            this._scaleVariation = scaleVariation;
        }

        public void SetGrowthTime(double growthTime)
        {
            this._curGrowthTimeMS = growthTime;
        }

        public void SetMaxGrowthTime(int maxGrowthTime)
        {
            this._maxGrowthTimeMS = maxGrowthTime;
        }

        /// <summary>
        /// Resets the plant to a seedling at zero scale, rolls new growth and fruit durations, and
        /// starts the growth clock at a share of the new maximum. For example, bounds 60000 and
        /// 120000 with a roll of 30000 give 90000, and growthPercent 0.25 starts at 22500 ms.
        /// </summary>
        public void StartGrowing(float growthPercent)
        {
            this.SetScale(new Vector2(0.0f, 0.0f));
            this.SetFloraState(FloraState.GROWING);
            this._curGrowthTimeMS = 0;
            this._maxGrowthTimeMS = MathUtils.random.Next(this.GrowthTimeMaxMS - this.GrowthTimeMinMS) + this.GrowthTimeMinMS;

            this._curFruitGrowthTime = 0;
            // Random.Next throws for a negative argument, so FruitGrowTimeMaxMS must not be below
            // FruitGrowTimeMinMS; equal bounds give exactly the minimum.
            this._maxFruitGrowthTime = MathUtils.random.Next(this.FruitGrowTimeMaxMS - this.FruitGrowTimeMinMS) + this.FruitGrowTimeMinMS;

            this._curGrowthTimeMS = growthPercent * this._maxGrowthTimeMS;
        }

        /// <summary>
        /// Queues forced fruit attempts that Update runs one per frame, ignoring the fruit timer,
        /// until they are used up.
        /// </summary>
        public void FillFruits(int fruitTries)
        {
            this._fillFruitTries = fruitTries;
        }

        /// <summary>
        /// Returns the attached item of the fruit type whose center is nearest to testPoint, or
        /// null when none is attached. Other attached entities, such as taps, are skipped.
        /// </summary>
        public InventoryItem GetClosestAttachedFruit(Vector2 testPoint)
        {
            InventoryItem returnFruitInventoryItem = null;

            float closestFruitDistance = float.MaxValue;

            foreach (DynamicEntity dynamicEntity in this._spriterAttachedDynamicEntities)
            {
                InventoryItem inventoryItem = dynamicEntity as InventoryItem;

                if (inventoryItem != null && inventoryItem.NewInventoryItemType == this.FruitItemTypeID)
                {
                    float curDist = GeomUtils.distance(new Vector2(inventoryItem.X + inventoryItem.Width / 2, inventoryItem.Y + inventoryItem.Height / 2), testPoint);

                    if (returnFruitInventoryItem == null || curDist < closestFruitDistance)
                    {
                        returnFruitInventoryItem = inventoryItem;
                        closestFruitDistance = curDist;
                    }
                }
            }

            return returnFruitInventoryItem;
        }

        /// <summary>
        /// True when the point lies on an opaque pixel of a tap bone's sprite, or of the stump
        /// sprite once the trunk has fallen.
        /// </summary>
        public bool IsLocationTappable(Vector2 locationToCheck)
        {
            return this.IsAtPointFiltered(locationToCheck, this.TapBoneNames);
        }

        /// <summary>
        /// Sets the state and the matching animation. Growing and grown play "idle"; falling
        /// switches to stump drawing (when HasStump), starts a 250 ms transition into the fall
        /// animation and marks the plant broken; the stump state only switches drawing. On the host
        /// the new state is sent to peers.
        /// </summary>
        public void SetFloraState(FloraState growthState)
        {
            this.CurFloraState = growthState;

            switch (this.CurFloraState)
            {
                case FloraState.GROWING:
                    this.PlayAnimation("idle", 1f);
                    break;
                case FloraState.FULLY_GROWN:
                    this.PlayAnimation("idle", 1f);
                    break;
                case FloraState.FALLING_LEFT:

                    if (this.HasStump)
                    {
                        this._drawingStump = true;
                    }

                    this.TransitionAnimation(this.FallLeftAnimationName, 250);
                    this.IsBroken = true;
                    break;
                case FloraState.FALLING_RIGHT:

                    if (this.HasStump)
                    {
                        this._drawingStump = true;
                    }

                    this.TransitionAnimation(this.FallRightAnimationName, 250);
                    this.IsBroken = true;
                    break;
                case FloraState.STUMP:
                    if (this.HasStump)
                    {
                        this._drawingStump = true;
                    }

                    break;
            }

            if (NetworkUtils.IsHost)
            {
                SteamNetworkServer.SendFloraStateToPeers(this.ID, this.CurFloraState);
            }
        }

        /// <summary>
        /// Plays at once when the animator exists and the host sends it to peers. Otherwise only
        /// the name is queued, and HandleQueuedAnimations plays it at speed 1.
        /// </summary>
        public void PlayAnimation(string animationName, float animationSpeed = 1f)
        {
            if (this.Animator != null)
            {
                this.Animator.Play(animationName);

                if (NetworkUtils.IsHost)
                {
                    SteamNetworkServer.SendFloraAnimation(ID, animationName, animationSpeed, false, 0f);
                }
            }
            else
            {
                this._queuedAnimationName = animationName;
            }
        }

        /// <summary>
        /// Blends into the animation over transitionTime, or plays it directly when nothing is
        /// playing yet. Without an animator the name is queued and later played without a blend.
        /// </summary>
        public void TransitionAnimation(string animationName, float transitionTime, float animationSpeed = 1f)
        {
            if (this.Animator != null)
            {
                if (this.Animator.CurrentAnimation == null)
                {
                    this.Animator.Play(animationName);
                }
                else
                {
                    this.Animator.Transition(animationName, transitionTime);
                }

                SteamNetworkServer.SendFloraAnimation(ID, animationName, animationSpeed, true, transitionTime);
            }
            else
            {
                this._queuedAnimationName = animationName;
            }
        }

        /// <summary>
        /// Mirrors X when IsFlipped, so callers pass positive scales. The queued value is stored
        /// unmirrored and mirrored when applied.
        /// </summary>
        public void SetScale(Vector2 scale)
        {
            if (this.Animator != null)
            {
                if (this.IsFlipped)
                {
                    this.Animator.Scale = new Vector2(-scale.X, scale.Y);
                }
                else
                {
                    this.Animator.Scale = scale;
                }
            }
            else
            {
                this._queuedScale = scale;
                this._hasQueuedScale = true;
            }
        }

        /// <summary>
        /// Speed is queued unless an animation is already playing; HandleQueuedAnimations applies
        /// it only after one has started.
        /// </summary>
        public void SetAnimationSpeed(float speed)
        {
            if (this.Animator != null && this.Animator.CurrentAnimation != null)
            {
                this.Animator.Speed = speed;
            }
            else
            {
                this._queuedSpeed = speed;
                this._hasQueuedSpeed = true;
            }
        }

        public SpriterBoneData GetTappableBoneDataAtPoint(Vector2 globalPosition)
        {
            return this.GetSpriterBoneDataAtPoint(globalPosition, this.TapBoneNames);
        }

        /// <summary>
        /// Returns the bone of the first sprite, walking from the last SpriteData entry to the
        /// first, whose source rectangle contains the point on an opaque pixel, after applying the
        /// optional white and black lists. Unlike IsAtPointFiltered, it checks neither sprite alpha
        /// nor stump mode, and Animator must be non-null.
        /// </summary>
        public SpriterBoneData GetSpriterBoneDataAtPoint(Vector2 globalPosition, List<string> whiteListBoneNames = null, List<string> blackListBoneNames = null)
        {
            if (this.Animator.FrameData == null)
            {
                return null;
            }

            for (int i = this.Animator.FrameData.SpriteData.Count - 1; i >= 0; i--)
            {
                SpriterObject info = this.Animator.FrameData.SpriteData[i];

                if (blackListBoneNames != null)
                {
                    if (blackListBoneNames.Contains(info.BoneName))
                    {
                        continue;
                    }
                }
                if (whiteListBoneNames != null)
                {
                    if (!whiteListBoneNames.Contains(info.BoneName))
                    {
                        continue;
                    }
                }

                var sprite = this.Animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite;

                if (sprite != null)
                {
                    Vector2 spriterPoint = this.ConvertGlobalPositionToTexturePosition(globalPosition, info, sprite);
                    // The converted point must be strictly inside the source rectangle; a point
                    // exactly on an edge counts as outside.
                    if (spriterPoint.X > 0 && spriterPoint.Y > 0 && spriterPoint.X < sprite.sourceRectangle.Width && spriterPoint.Y < sprite.sourceRectangle.Height)
                    {
                        // Adds the sprite's offset in the atlas so the pixel lookup reads the
                        // shared texture at the right place.
                        int pixelLocX = (int)sprite.sourceRectangle.X + (int)spriterPoint.X;
                        int pixelLocY = (int)sprite.sourceRectangle.Y + (int)spriterPoint.Y;

                        if (!TextureUtils.IsPixelOnTextureTransparent(sprite.texture, pixelLocX, pixelLocY))
                        {
                            return new SpriterBoneData(info.BoneName, info, sprite);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads a sound once per label from a path under ModDirectoryPath; a missing file is
        /// skipped without error and the label stays unset.
        /// </summary>
        public void LoadSoundEffect(string label, string path)
        {
            if (this._soundEffectsByName.ContainsKey(label))
            {
                return;
            }

            string fullPath = this.ModDirectoryPath + path;
            if (File.Exists(fullPath))
            {
                using (Stream stream = File.OpenRead(fullPath))
                {
                    this._soundEffectsByName.Add(label, ContentHandler.GetSoundEffectRuntime(this.ModDirectoryPath + path, stream));
                }
            }
        }

        /// <summary>
        /// Volume falls linearly to zero at 1500 pixels from the player, then scales with half the
        /// plant's size, and is capped at 1. For example, volume 1 at 300 pixels with scale 1 gives
        /// 0.8 × 0.5 = 0.4. Smaller plants also sound higher: scale 0.5 adds 0.2 to the pitch.
        /// </summary>
        public void PlaySoundEffect(string label, float volume = 1f, float pitch = 0f)
        {
            float finalVolume = volume;

            float dist = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter, this.Position);
            finalVolume *= 1f - (dist / 1500);

            if (this.Animator == null)
            {
                return;
            }

            finalVolume *= Math.Abs(this.Animator.Scale.X) * 0.5f;

            // Beyond 1500 pixels the factor goes negative and the sound is skipped.
            if (finalVolume < 0)
            {
                return;
            }

            if (finalVolume > 1f)
            {
                finalVolume = 1f;
            }

            SoundEffect soundEffect;
            // An unknown label leaves soundEffect null, so nothing plays.
            this._soundEffectsByName.TryGetValue(label, out soundEffect);

            if (soundEffect != null)
            {
                float scaleDiff = (1f - Math.Abs(this.Animator.Scale.X)) * 0.4f;
                soundEffect.Play(finalVolume, pitch + scaleDiff, 0f);
            }
        }

        /// <summary>
        /// Each channel must differ by strictly less than its delta. With delta 30, a red
        /// difference of exactly 30 already fails.
        /// </summary>
        private bool IsSimilar(Color original, Color test, int redDelta, int blueDelta, int greenDelta)
        {
            return (Math.Abs(original.R - test.R) < redDelta && Math.Abs(original.G - test.G) < greenDelta && Math.Abs(original.B - test.B) < blueDelta);
        }

        /// <summary>
        /// Attempts one fruit. Animator and its current animation must exist. Fruit grows only
        /// during "idle" and only when the plant belongs to a chunk.
        /// </summary>
        public bool TryGrowFruit()
        {
            if (this.Animator.CurrentAnimation.Name != "idle")
            {
                return false;
            }

            if (this.CurChunk == null)
            {
                return false;
            }

            if (this.HasSpecificFruitLocations)
            {
                return this.TryGrowSpecific();
            }
            else
            {
                if (this.FruitUniqueItemIDString != null)
                {
                    return this.TryGrowRandom();
                }
            }

            return false;
        }

        /// <summary>
        /// Picks one configured location at random. A zero bone position is taken as a missing bone
        /// and fails the attempt. The conflict test uses the anchored spawn point, while
        /// TryAttachFruit receives the bone point and applies the same anchor offset itself.
        /// </summary>
        private bool TryGrowSpecific()
        {
            int count = this.SpecificFruitLocations.Count();
            int randomIndex = MathUtils.random.Next(count);

            SpecificFruitLocation fruitLocation = this.SpecificFruitLocations[randomIndex];
            Vector2 globalBonePosition = SpriterUtils.GetSpriterGlobalBonePosition(this.Animator, fruitLocation.BoneName, this.GetDrawPosition());

            IntPoint itemSize = InventoryItemHandler.GetItemSize(this.FruitItemTypeID);
            Vector2 fruitSpawnPosition = globalBonePosition + this.GetFruitGrowOffset(itemSize.X, itemSize.Y, fruitLocation.HorizontalAnchor, fruitLocation.VerticalAnchor);

            if (globalBonePosition != Vector2.Zero &&
                this.IsConflictingPosition(fruitSpawnPosition, fruitLocation.HorizontalAnchor, fruitLocation.VerticalAnchor) == false &&
                this.TryAttachFruit(globalBonePosition, fruitLocation.HorizontalAnchor, fruitLocation.VerticalAnchor))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses a random grow bone and a uniform point inside its world bounding rectangle. The
        /// point must be free of nearby items, pass the color test, and lie on an opaque pixel of a
        /// grow bone.
        /// </summary>
        private bool TryGrowRandom()
        {
            int count = this.FruitGrowBoneNames.Count();

            if (count > 0)
            {
                int randomIndex = MathUtils.random.Next(count);
                string dropBoneName = this.FruitGrowBoneNames[randomIndex];
                Rectangle percent = SpriterUtils.GetGlobalBoneBoundingRect(this.Animator, dropBoneName);
                Vector2 fruitSpawnPosition = new Vector2(percent.X + (float)MathUtils.random.NextDouble() * percent.Width, percent.Y + (float)MathUtils.random.NextDouble() * percent.Height);

                if (this.IsConflictingPosition(fruitSpawnPosition) == false && this.IsPositionColorValid(fruitSpawnPosition))
                {
                    if (this.TryAttachFruit(fruitSpawnPosition))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the nearest inventory item in the chunk around the point and its neighbors. The
        /// spot conflicts when that distance is at most MinFruitDistance; with no items at all the
        /// distance stays at float.MaxValue and there is no conflict.
        /// </summary>
        public bool IsConflictingPosition(Vector2 newFruitSpawnPosition, SpecificFruitLocation.FruitAnchorHorizontal horizontalAnchor = SpecificFruitLocation.FruitAnchorHorizontal.CENTER_ALIGNED,
            SpecificFruitLocation.FruitAnchorVertical verticalAnchor = SpecificFruitLocation.FruitAnchorVertical.CENTER_ALIGNED)
        {
            List<Chunk> chunks = this.Map.GetChunkAndSurroundingChunks(newFruitSpawnPosition);
            float closestDistance = float.MaxValue;
            foreach (Chunk chunk in chunks)
            {
                foreach (InventoryItem inventoryItem in chunk.InventoryItems)
                {
                    float curDist = GeomUtils.distance(newFruitSpawnPosition, inventoryItem.Pos);
                    if (curDist < closestDistance)
                    {
                        closestDistance = curDist;
                    }
                }
            }

            if (closestDistance > this.MinFruitDistance)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The four points 8 pixels left, right, above and below must not read zero alpha;
        /// GetColorAtPoint returns opaque black when no sprite covers a point, so such points pass.
        /// The center pixel must then match _testColor within AllowGrowColorRange unless the range
        /// is 255 or more.
        /// </summary>
        public bool IsPositionColorValid(Vector2 position)
        {
            int checkSides = 8;

            List<Vector2> checkPoints = new List<Vector2>();
            checkPoints.Add(new Vector2(position.X - checkSides, position.Y));
            checkPoints.Add(new Vector2(position.X + checkSides, position.Y));
            checkPoints.Add(new Vector2(position.X, position.Y - checkSides));
            checkPoints.Add(new Vector2(position.X, position.Y + checkSides));

            foreach (Vector2 checkPoint in checkPoints)
            {
                Color checkColor = this.GetColorAtPoint(checkPoint);
                if (checkColor.A <= 0)
                {
                    return false;
                }
            }

            if (this.AllowGrowColorRange >= 255)
            {
                return true;
            }

            Color testColor = this.GetColorAtPoint(position);

            if (IsSimilar(this._testColor, testColor, this.AllowGrowColorRange, this.AllowGrowColorRange, this.AllowGrowColorRange))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Offset from an anchor point to the fruit's top-left corner. Centered uses integer
        /// halves, so a 15-pixel-wide fruit gets -7; left and top give 0; bottom gives minus the
        /// full height; right gives plus the full width.
        /// </summary>
        private Vector2 GetFruitGrowOffset(int fruitWidth, int fruitHeight, SpecificFruitLocation.FruitAnchorHorizontal horizontalAnchor, SpecificFruitLocation.FruitAnchorVertical verticalAnchor)
        {
            Vector2 returnVector = new Vector2();
            switch (horizontalAnchor)
            {
                case SpecificFruitLocation.FruitAnchorHorizontal.CENTER_ALIGNED:
                    returnVector.X = -(fruitWidth / 2);
                    break;
                case SpecificFruitLocation.FruitAnchorHorizontal.LEFT_ALIGNED:
                    returnVector.X = 0;
                    break;
                case SpecificFruitLocation.FruitAnchorHorizontal.RIGHT_ALIGNED:
                    returnVector.X = fruitWidth;
                    break;
            }

            switch (verticalAnchor)
            {
                case SpecificFruitLocation.FruitAnchorVertical.CENTER_ALIGNED:
                    returnVector.Y = -(fruitHeight / 2);
                    break;
                case SpecificFruitLocation.FruitAnchorVertical.TOP_ALIGNED:
                    returnVector.Y = 0;
                    break;
                case SpecificFruitLocation.FruitAnchorVertical.BOTTOM_ALIGNED:
                    returnVector.Y = -fruitHeight;
                    break;
            }

            return returnVector;
        }

        /// <summary>
        /// Hit-tests the anchor point itself without filters, so the topmost opaque sprite there
        /// must be a grow bone, unless specific locations are in use. On success the item is added
        /// to the map, bound to that bone, sent to peers and counted toward the lifetime limit.
        /// </summary>
        public bool TryAttachFruit(Vector2 loc, SpecificFruitLocation.FruitAnchorHorizontal horizontalAnchor = SpecificFruitLocation.FruitAnchorHorizontal.CENTER_ALIGNED,
            SpecificFruitLocation.FruitAnchorVertical verticalAnchor = SpecificFruitLocation.FruitAnchorVertical.CENTER_ALIGNED)
        {
            IntPoint itemSize = InventoryItemHandler.GetItemSize(this.FruitItemTypeID);

            Vector2 fruitSpawnPosition = loc + this.GetFruitGrowOffset(itemSize.X, itemSize.Y, horizontalAnchor, verticalAnchor);

            SpriterBoneData spriterBoneData = this.GetSpriterBoneDataAtPoint(loc);

            if (spriterBoneData != null)
            {
                if (this.HasSpecificFruitLocations || this.FruitGrowBoneNames.Contains(spriterBoneData.BoneName))
                {
                    InventoryItem createdInventoryItem;

                    // One attempt in a hundred creates the "sol.beehive" item instead of the
                    // plant's own fruit.
                    if (MathUtils.random.NextDouble() < 0.01)
                    {
                        createdInventoryItem = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.beehive");

                    }
                    else
                    {
                        createdInventoryItem = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(this.FruitUniqueItemIDString);
                    }

                    createdInventoryItem.Pos = fruitSpawnPosition;
                    this.Map.ServerOnlyAddItem(createdInventoryItem);

                    this.AttachDynamicEntityToSpriterBone(createdInventoryItem, spriterBoneData);

                    AttachedItemData attachedItemData = new AttachedItemData(createdInventoryItem.InventoryItemGuid,
                                                                             createdInventoryItem._diffPos,
                                                                             createdInventoryItem._diffAngle,
                                                                             spriterBoneData.BoneName);

                    SteamNetworkServer.SendFloraAttachedItemData(this.ID, attachedItemData);

                    this._totalFruitGrown++;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Records where the entity sits relative to the bone so it can follow the bone. Its
        /// position is rotated back by the bone's angle around the bone origin, the offset is taken
        /// (reversed and Y-negated when mirrored), and the result is divided by the bone and
        /// animator scales. The angle difference is stored as well. Nothing happens without a
        /// playing animation, an entity or bone data.
        /// </summary>
        public void AttachDynamicEntityToSpriterBone(DynamicEntity dynamicEntity, SpriterBoneData boneData)
        {
            if (this.Animator == null || this.Animator.CurrentAnimation == null || dynamicEntity == null || boneData == null)
            {
                return;
            }

            bool isAnimatorFlipped = this.Animator.Scale.X < 0;

            dynamicEntity._attachedToSpriterPlant = this;

            float posX;
            float posY;
            float rotation;
            this.Animator.GetPositionAndRotation(boneData.SpriterObject, out posX, out posY, out rotation);

            Vector2 stumpBaseLocation = new Vector2(posX, posY);

            Vector2 rotatedGlobalItemPixelPosition;
            if (isAnimatorFlipped)
            {
                rotatedGlobalItemPixelPosition = GeomUtils.rotatePoint(dynamicEntity.Pos, stumpBaseLocation, -rotation);
            }
            else
            {
                rotatedGlobalItemPixelPosition = GeomUtils.rotatePoint(dynamicEntity.Pos, stumpBaseLocation, -rotation);
            }

            Vector2 diffPos;

            if (isAnimatorFlipped)
            {
                diffPos = stumpBaseLocation - rotatedGlobalItemPixelPosition;
            }
            else
            {
                diffPos = rotatedGlobalItemPixelPosition - stumpBaseLocation;
            }

            if (isAnimatorFlipped)
            {
                diffPos.Y *= -1;
            }

            // Stores the offset in unscaled bone space; UpdateAttachedDynamicEntities multiplies
            // the same scales back in, so fruit keeps its place on the bone as the plant grows.
            dynamicEntity._diffPos = diffPos / new Vector2(boneData.SpriterObject.ScaleX, boneData.SpriterObject.ScaleY) / this.Animator.Scale;

            if (isAnimatorFlipped)
            {
                dynamicEntity._diffAngle = (float)(Math.PI) - GeomUtils.diffAngleRadSlow(dynamicEntity._rotation, rotation);
            }
            else
            {
                dynamicEntity._diffAngle = GeomUtils.diffAngleRadSlow(dynamicEntity._rotation, rotation);
            }

            // Adding an entity that is already a key in the dictionary throws, so each entity can
            // be attached only once.
            this._spriterAttachedDynamicEntities.Add(dynamicEntity);
            this._spriterAttachedDynamicEntityBoneDict.Add(dynamicEntity, boneData);
        }

        /// <summary>
        /// Moves every attached entity to follow its bone in the current frame, using the reverse
        /// of the math in AttachDynamicEntityToSpriterBone. The loop runs backwards because
        /// attached items can be detached by index during it.
        /// </summary>
        public void UpdateAttachedDynamicEntities()
        {

            bool isAnimatorFlipped = this.Animator.Scale.X < 0;

            if (this.Animator.FrameData == null)
            {
                return;
            }

            bool doVerifyFruitPosition = false;

            // Without specific locations, fruit is checked once per interval; any item whose
            // center is no longer over an opaque part of the plant is dropped, with
            // collision-ignored bones included in the test.
            if (this.HasSpecificFruitLocations == false)
            {
                this._curCheckAttachDelayMS += SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds;
                if (this._curCheckAttachDelayMS >= this._maxCheckAttachDelayMS)
                {
                    this._curCheckAttachDelayMS = 0;
                    doVerifyFruitPosition = true;
                }
            }

            for (int i = this._spriterAttachedDynamicEntities.Count - 1; i >= 0; i--)
            {
                DynamicEntity dynamicEntity = this._spriterAttachedDynamicEntities[i];

                if (dynamicEntity is InventoryItem)
                {
                    InventoryItem inventoryItem = dynamicEntity as InventoryItem;
                    inventoryItem.Floating = true;

                    if (doVerifyFruitPosition)
                    {
                        Vector2 fruitGlobalCenter = inventoryItem.GlobalCenter();

                        if (this.IsAtPoint(fruitGlobalCenter, false) == false)
                        {
                            this.DetachDynamicEntity(i);
                            continue;
                        }
                    }
                }

                SpriterBoneData spriterBoneData = this._spriterAttachedDynamicEntityBoneDict[dynamicEntity];
                SpriterObject info = null;
                // Without a break, the last SpriteData entry with the bone's name is used.
                foreach (SpriterObject spriterObject in this.Animator.FrameData.SpriteData)
                {
                    if (spriterObject.BoneName == spriterBoneData.BoneName)
                    {
                        info = spriterObject;
                    }
                }

                // A bone missing from the current frame ends the whole pass, so entities not yet
                // processed keep last frame's position.
                if (info == null)
                {
                    return;
                }

                float boneX, boneY, boneRot;
                this.Animator.GetPositionAndRotation(info, out boneX, out boneY, out boneRot);
                Vector2 boneCenter = new Vector2(boneX, boneY);

                float normalizedRot = boneRot;
                // Brings the bone rotation into range by adding or subtracting 6.28318548 once
                // before rotating the offset.
                if (normalizedRot < 0f)
                {
                    normalizedRot += 6.28318548f;
                }
                else if (normalizedRot > 6.28318548f)
                {
                    normalizedRot -= 6.28318548f;
                }

                float diffX = dynamicEntity._diffPos.X * (info.ScaleX * Animator.Scale.X);
                float diffY = dynamicEntity._diffPos.Y * (info.ScaleY * Animator.Scale.Y);

                var globalPixelPosition = boneCenter + new Vector2(diffX, diffY);

                if (isAnimatorFlipped)
                {
                    // When mirrored, the scaled X offset is subtracted instead of added, matching
                    // the reversed offset stored when attaching.
                    globalPixelPosition = new Vector2(boneCenter.X - diffX, boneCenter.Y + diffY);
                }

                Vector2 rotatedGlobalPixelPosition = GeomUtils.rotatePoint(globalPixelPosition, boneCenter, normalizedRot);

                if (rotatedGlobalPixelPosition.X != float.NaN && rotatedGlobalPixelPosition.Y != float.NaN)
                {
                    dynamicEntity.X = rotatedGlobalPixelPosition.X;
                    dynamicEntity.Y = rotatedGlobalPixelPosition.Y;
                }
                else
                {
                    Logger.Echo("Arrow position NaN");
                }

                // Rebuilds the entity's angle from the bone angle and the stored difference. The
                // mirrored case adds half a turn and subtracts the stored difference, matching how
                // it was stored.
                if (isAnimatorFlipped)
                {
                    dynamicEntity._rotation = (float)Math.PI + (boneRot - dynamicEntity._diffAngle);
                    dynamicEntity._displayRot = dynamicEntity._rotation;
                }
                else
                {
                    dynamicEntity._rotation = boneRot + dynamicEntity._diffAngle;
                    dynamicEntity._displayRot = dynamicEntity._rotation;
                }
            }
        }

        /// <summary>
        /// Places the animator at the wrapped draw position and advances it by the frame's elapsed
        /// milliseconds from the shared game clock rather than the gameTime argument.
        /// </summary>
        public void UpdateAnimations(GameTime gameTime)
        {
            float moveModifier = 0;

            float growthPcnt = (float)(this._curGrowthTimeMS / this._maxGrowthTimeMS);
            if (growthPcnt < this.MinGrowthPercentForFruit)
            {
                float remainingPcntGrowth = 1f - (float)(growthPcnt / this.MinGrowthPercentForFruit);

                moveModifier = remainingPcntGrowth * 7;
            }

            this.Animator.Position = this.Position + new Vector2(0, -moveModifier);
            this.Animator.Position = this.GetDrawPosition();

            this.Animator.Update((float)SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds);
        }

        /// <summary>
        /// Splits the owed free saps evenly among attached taps over a tap bone that can drip, then
        /// makes one randomly chosen tap drip the configured resource. With no tap attached, the
        /// owed saps are discarded. For example, 7 owed saps and 2 ready taps give each tap 3.
        /// </summary>
        public void TryGrowSap()
        {
            if (this.TapBoneNames == null || this.TapResourceItemName == null)
            {
                return;
            }

            if (this._delayGrowingFrames > 0)
            {
                return;
            }

            List<TreeTap> inTapingRangeTrees = new List<TreeTap>();

            bool isTapAttached = false;

            foreach (DynamicEntity dynamicEntity in this._spriterAttachedDynamicEntities)
            {
                TreeTap treeTap = dynamicEntity as TreeTap;
                if (treeTap != null)
                {
                    isTapAttached = true;

                    if (this.IsAtPointFiltered(treeTap.CurGlobalCenter, this.TapBoneNames))
                    {
                        if (treeTap.CanDrip())
                        {
                            inTapingRangeTrees.Add(treeTap);
                        }
                    }
                }
            }

            if (isTapAttached == false)
            {
                this._freeSaps = 0;
                return;
            }

            int numTrees = inTapingRangeTrees.Count;

            if (numTrees > 0)
            {
                // Integer division leaves a remainder, and the whole balance is cleared once
                // dripping has been handled.
                int freeSapPerTree = this._freeSaps / numTrees;

                foreach (TreeTap treeTap in inTapingRangeTrees)
                {
                    treeTap._freeSaps = freeSapPerTree;
                }

                int randomIndex = MathUtils.random.Next(numTrees);

                TreeTap treeTapToUse = inTapingRangeTrees[randomIndex];

                if (treeTapToUse.CanDrip())
                {
                    switch (this.TapResourceItemName)
                    {
                        case "SAP":
                            treeTapToUse.DripSap();
                            break;
                        case "RUBBER":
                            treeTapToUse.DripRubber();
                            break;
                    }
                }

                this._freeSaps = 0;
            }
        }

        /// <summary>
        /// Runs the script's addedToWorld hook when one is defined.
        /// </summary>
        public void AddedToWorld()
        {
            if (this.Func_AddedToWorld != null)
            {
                this.Func_AddedToWorld.Call(this._luaTable);
            }
        }

        public void RemovedFromWorld()
        {
            if (this.Func_RemovedFromWorld != null)
            {
                this.Func_RemovedFromWorld.Call(this._luaTable);
            }
        }

        /// <summary>
        /// Detaches a specific entity, removes it from both attachment collections and, on the
        /// host, sends the detach to peers. The entity is cast to InventoryItem for the message, so
        /// entities of other types are sent as null.
        /// </summary>
        public void DetachDynamicEntity(DynamicEntity dynamicEntity)
        {
            dynamicEntity.DetachFrom(this);
            this._spriterAttachedDynamicEntities.Remove(dynamicEntity);
            this._spriterAttachedDynamicEntityBoneDict.Remove(dynamicEntity);

            if (NetworkUtils.IsHost)
            {
                SteamNetworkServer.SendFloraDetachDynamicEntity(this.ID, dynamicEntity as InventoryItem);
            }
        }

        /// <summary>
        /// Index form of the detach, used by the backward loops that walk the attachment list.
        /// </summary>
        public void DetachDynamicEntity(int index)
        {
            DynamicEntity dynamicEntity = this._spriterAttachedDynamicEntities[index];
            dynamicEntity.DetachFrom(this);
            this._spriterAttachedDynamicEntities.RemoveAt(index);
            this._spriterAttachedDynamicEntityBoneDict.Remove(dynamicEntity);

            if (NetworkUtils.IsHost)
            {
                SteamNetworkServer.SendFloraDetachDynamicEntity(this.ID, dynamicEntity as InventoryItem);
            }
        }

        /// <summary>
        /// Queues loading on the thread pool. The animator becomes visible only when AnimatorLoaded
        /// assigns it at the end of its setup.
        /// </summary>
        private void LoadAnimation(string animationPath)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadedLoadAnimators), animationPath);
        }

        /// <summary>
        /// Loads the animator on a worker thread, subscribes to its events, and starts "stump"
        /// (marking the stump for capture) or "idle". AnimatorLoaded then finishes setup, and
        /// plants with a FloraType start the same animation a second time after that setup.
        /// </summary>
        private void ThreadedLoadAnimators(object stateInfo)
        {
            MonoGameDebugAnimator animator = SpriterUtils.LoadSpriterAnimator((string)stateInfo);

            animator.EventTriggered += _animator_EventTriggered;
            animator.AnimationFinished += _animator_AnimationFinished;

            if (this.HasStump)
            {
                animator.Play("stump");
                this._preloadingStump = true;
            }
            else
            {
                animator.Play("idle");
            }

            this.AnimatorLoaded(animator);

            if (this.FloraType != null)
            {
                if (this.HasStump)
                {
                    animator.Play("stump");
                    this._preloadingStump = true;
                }
                else
                {
                    animator.Play("idle");
                }
            }
        }

        /// <summary>
        /// Switches to the configured entity if needed, hides bones, applies the fixed character
        /// map and one random choice from each CharMapSet, sets scale to zero, and assigns Animator
        /// last. The plant stays invisible until CalcScale sets a size in Update.
        /// </summary>
        private void AnimatorLoaded(MonoGameDebugAnimator animator)
        {
            if (animator.Entity.Name != this.AnimationEntity)
            {
                foreach (SpriterEntity entity in animator.Entity.Spriter.Entities)
                {
                    if (entity.Name == this.AnimationEntity)
                    {
                        animator.SetEntity(entity);
                        break;
                    }
                }
            }

            if (this.HideBoneNames != null)
            {
                foreach (string boneName in this.HideBoneNames)
                {
                    animator.HideBone(boneName);
                }
            }

            if (this.CharacterMap != null)
            {
                this.ApplyCharMap(animator, this.CharacterMap);
            }

            if (this.CharMapSets != null)
            {
                int numCharMapSets = this.CharMapSets.Length;

                if (numCharMapSets > 0)
                {
                    for (int i = 0; i < numCharMapSets; i++)
                    {
                        CharMapSet curCharMapSet = this.CharMapSets[i];
                        int optionsCount = curCharMapSet.CharMapOptions.Length;
                        int randomIndex = MathUtils.random.Next(optionsCount);
                        string curCharMapOption = curCharMapSet.CharMapOptions[randomIndex];
                        if (curCharMapOption != "")
                        {
                            this.ApplyCharMap(animator, curCharMapOption);
                        }
                    }
                }
            }

            animator.Scale = new Vector2(0f, 0f);

            this.Animator = animator;
        }

        /// <summary>
        /// After a shake, the plant blends back to idle and resets speed to 1, which replaces the
        /// random speed given on the first update. When a fall animation ends, fading starts and
        /// the drops are spilled once.
        /// </summary>
        protected virtual void _animator_AnimationFinished(string obj)
        {
            if (this.Animator == null || this.Animator.CurrentAnimation == null)
            {
                return;
            }

            if (obj == "disturb")
            {
                this.TransitionAnimation("idle", 100);
                this.Animator.Speed = 1f;
                return;
            }

            if (obj == this.FallLeftAnimationName || obj == this.FallRightAnimationName)
            {
                this._fadingOut = true;

                if (this._spawnedAllItems == false)
                {
                    this._spawnedAllItems = true;
                    this.SpawnAllItems();
                }
            }
        }

        /// <summary>
        /// Ignores events fired during a blend. One-shot automatic particle effects whose Key
        /// equals the event name fire at their named point, and the first match returns before the
        /// sound and spawn checks. Names starting with "SFX_" in any letter case play the sound
        /// stored under the whole event name, and "spawn_item_all" spills the drops once.
        /// </summary>
        protected virtual void _animator_EventTriggered(string obj)
        {
            if (this.Animator == null)
            {
                return;
            }

            if (this.Animator.NextAnimation != null)
            {
                return;
            }

            if (this.PFXData != null)
            {
                foreach (PFXData particleEffectData in this.PFXData)
                {
                    if (particleEffectData.Automatic)
                    {
                        if (particleEffectData.Continuous == false)
                        {
                            if (particleEffectData.Key == obj)
                            {
                                foreach (SpriterObject info in this.Animator.FrameData.PointData.Values)
                                {
                                    if (info.BoneName == particleEffectData.PointName)
                                    {
                                        float rotation;
                                        float posX;
                                        float posY;
                                        this.Animator.GetPositionAndRotation(info, out posX, out posY, out rotation);

                                        ParticleHandler.TriggerManagedOnce("ParticleEffects/" + particleEffectData.PFXPath,
                                            new Vector2(posX, posY),
                                            particleEffectData.ParticleDepth,
                                            rotation);

                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (obj.Length >= 4 && obj.Substring(0, 4).ToUpper() == "SFX_")
            {
                this.PlaySoundEffect(obj);
            }

            if (obj == "spawn_item_all")
            {
                if (this._spawnedAllItems == false)
                {
                    this._spawnedAllItems = true;
                    this.SpawnAllItems();
                }
            }
        }

        public void ApplyCharMap(string charMapName)
        {
            this.ApplyCharMap(this.Animator, charMapName);
        }

        /// <summary>
        /// Without an animator, the name is queued once for HandleQueuedAnimations. Otherwise the
        /// map is looked up by name on the current entity and pushed only if it is not already on
        /// the stack; unknown names do nothing. addToList false leaves _charMaps alone, which
        /// RemoveCharMap relies on when it reapplies maps.
        /// </summary>
        public void ApplyCharMap(MonoGameDebugAnimator animator, string charMapName, bool addToList = true)
        {
            if (animator == null)
            {
                if (!this._queuedCharMapNames.Contains(charMapName))
                {
                    this._queuedCharMapNames.Add(charMapName);
                }

                return;
            }

            SpriterCharacterMap curCharMap = null;
            foreach (SpriterCharacterMap charMap in animator.Entity.CharacterMaps)
            {
                if (charMap.Name == charMapName)
                {
                    curCharMap = charMap;
                    break;
                }
            }

            if (curCharMap != null)
            {
                if (animator.SpriteProvider.GetCurrentCharMaps().Contains(curCharMap) == false)
                {
                    if (addToList)
                    {
                        this._charMaps.Add(curCharMap);
                    }
                    animator.SpriteProvider.PushCharMap(curCharMap);
                }
            }
        }

        /// <summary>
        /// Character maps can only be popped from the stack, so removing one pops every map and
        /// reapplies those remaining in _charMaps in their original order. The name is also removed
        /// from the queue in case the animator has not loaded yet.
        /// </summary>
        public virtual void RemoveCharMap(string charMapName)
        {
            if (this._queuedCharMapNames.Contains(charMapName))
            {
                this._queuedCharMapNames.Remove(charMapName);
            }

            if (this.Animator == null)
            {
                return;
            }

            SpriterCharacterMap curCharMap = null;
            foreach (SpriterCharacterMap charMap in this.Animator.Entity.CharacterMaps)
            {
                if (charMap.Name == charMapName)
                {
                    curCharMap = charMap;
                    break;
                }
            }

            this.ClearCharmap();
            this._charMaps.Remove(curCharMap);

            List<SpriterCharacterMap> newCharMaps = new List<SpriterCharacterMap>();

            foreach (SpriterCharacterMap charMap in _charMaps)
            {
                newCharMaps.Add(charMap);
            }

            foreach (SpriterCharacterMap charMap in newCharMaps)
            {
                this.ApplyCharMap(this.Animator, charMap.Name, false);
            }
        }

        /// <summary>
        /// Pops every map from the animator's stack but leaves _charMaps and the queue untouched;
        /// ClearCharMaps also clears the queue.
        /// </summary>
        public void ClearCharmap()
        {
            if (this.Animator == null)
            {
                return;
            }

            int numCharMaps = this.Animator.SpriteProvider.GetCurrentCharMaps().Count;
            for (int i = 0; i < numCharMaps; i++)
            {
                this.Animator.SpriteProvider.PopCharMap();
            }
        }

        /// <summary>
        /// Spawns one loot roll: from a random captured stump point once the trunk is gone,
        /// otherwise from a random drop bone. With no points or bones, nothing spawns.
        /// </summary>
        private void SpawnOneItem()
        {
            if (this._drawingStump)
            {
                if (this._globalStumpDropPoints.Count > 0)
                {
                    Vector2 randomGlobalPoint = this._globalStumpDropPoints[MathUtils.random.Next(this._globalStumpDropPoints.Count)];
                    this.SpawnItemAt(randomGlobalPoint);
                }
            }
            else
            {
                if (this.DropBoneNames.Count > 0)
                {
                    string dropBoneName = this.DropBoneNames[MathUtils.random.Next(this.DropBoneNames.Count)];
                    this.SpawnItemAtBone(dropBoneName);
                }
            }
        }

        private void SpawnOneItemFromStump()
        {
            if (this._globalStumpDropPoints.Count > 0)
            {
                Vector2 randomGlobalPoint = this._globalStumpDropPoints[MathUtils.random.Next(this._globalStumpDropPoints.Count)];
                this.SpawnItemAt(randomGlobalPoint);
            }
        }

        /// <summary>
        /// On the host, rolls loot once per drop bone and creates every guaranteed drop at its
        /// bone's center. Stackable drops become one item carrying the quantity; others become one
        /// item each. All attached inventory items are then released on every peer.
        /// </summary>
        private void SpawnAllItems()
        {
            if (NetworkUtils.IsHost)
            {
                foreach (string dropBoneName in this.DropBoneNames)
                {
                    this.SpawnItemAtBone(dropBoneName);
                }

                if (this.GuaranteedFloraDrops != null)
                {
                    foreach (FloraDrop floraDrop in this.GuaranteedFloraDrops)
                    {
                        string dropBoneName = floraDrop.DropBoneName;
                        string itemUniqueIDString = floraDrop.FullUniqueIdentifier;
                        int quantity = floraDrop.Quantity;

                        InventoryItem createdInventoryItem = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(itemUniqueIDString);

                        Vector2 globalBonePosition = SpriterUtils.GetSpriterGlobalBonePosition(this.Animator, dropBoneName, this.GetDrawPosition());
                        createdInventoryItem.X = globalBonePosition.X - createdInventoryItem.Width / 2;
                        createdInventoryItem.Y = globalBonePosition.Y - createdInventoryItem.Height / 2;

                        if (createdInventoryItem.Stackable == true)
                        {
                            createdInventoryItem.Amount = quantity;
                            this.Map.ServerOnlyAddItem(createdInventoryItem);
                        }
                        else
                        {
                            // The first pass reuses the item created above. Setting the variable
                            // to null after adding it makes each later pass create a fresh item.
                            for (int i = 0; i < quantity; i++)
                            {
                                //not stackable, make a new one on each loop
                                if (createdInventoryItem == null)
                                {
                                    createdInventoryItem = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(itemUniqueIDString);
                                }

                                createdInventoryItem.X = globalBonePosition.X - createdInventoryItem.Width / 2;
                                createdInventoryItem.Y = globalBonePosition.Y - createdInventoryItem.Height / 2;
                                this.Map.ServerOnlyAddItem(createdInventoryItem);
                                createdInventoryItem = null;
                            }
                        }
                    }
                }
            }

            this.DropAttached();
        }

        /// <summary>
        /// Walks backwards because DetachDynamicEntity(int) removes by index. Entities that are not
        /// inventory items, such as taps, stay attached.
        /// </summary>
        private void DropAttached()
        {
            for (int i = this._spriterAttachedDynamicEntities.Count - 1; i >= 0; i--)
            {
                InventoryItem inventoryItem = this._spriterAttachedDynamicEntities[i] as InventoryItem;

                if (inventoryItem != null)
                {
                    this.DetachDynamicEntity(i);
                }
            }
        }

        /// <summary>
        /// Spawns loot for one drop point, measured from a base point 16 pixels above Position.
        /// With a clear line of sight, items pop at the point. Otherwise a ray from the base stops
        /// at the first obstacle, and items are moved back toward the base by their largest side so
        /// they do not spawn inside terrain.
        /// </summary>
        private void SpawnItemAt(Vector2 globalBonePosition)
        {
            Vector2 stumpBaseLocation = this.Position + new Vector2(0, -16);

            if (this.Map.IsLineOfSight(stumpBaseLocation, globalBonePosition))
            {
                // While the autumn event runs, each drop has a one-in-ten chance to become a
                // single mote of random size instead of the normal loot. The method then returns,
                // so no regular loot is rolled.
                if (this.Map.AutumnEventTimeRemainingMS > 0)
                {
                    if (MathUtils.random.NextDouble() < 0.1)
                    {
                        int randomMoteIndex = MathUtils.random.Next(3);
                        InventoryItemType moteItemType = InventoryItemType.NULL;

                        switch (randomMoteIndex)
                        {
                            case 0:
                                moteItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.small_mote_of_thanks");
                                break;
                            case 1:
                                moteItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.medium_mote_of_thanks");
                                break;
                            case 2:
                                moteItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.large_mote_of_thanks");
                                break;
                        }

                        InventoryItem itemToSpawn = InventoryItemHandler.GetNewItemByItemType(moteItemType);
                        if (itemToSpawn != null)
                        {
                            itemToSpawn.X = globalBonePosition.X - itemToSpawn.Width / 2;
                            itemToSpawn.Y = globalBonePosition.Y - itemToSpawn.Height / 2;

                            this.Map.PopItemAt(itemToSpawn.X, itemToSpawn.Y, itemToSpawn, minVelocity:7, maxVelocity:12);
                            return;
                        }
                    }
                }

                // LootUtils rolls the Drops table; each resulting item is centered on the point
                // and popped with a speed between 5 and 7.
                foreach (InventoryItem createdInventoryItem in LootUtils.GetRandomDrops(this.Drops))
                {
                    this.Map.PopItemAt(globalBonePosition.X - createdInventoryItem.Width / 2,
                        globalBonePosition.Y - createdInventoryItem.Height / 2,
                        createdInventoryItem, minVelocity: 5, maxVelocity: 7);
                }
            }
            else
            {
                // Casts the ray along the base-to-point direction over the same distance, so
                // rayEndPoint is the last free position short of the obstacle.
                float distance = GeomUtils.distance(stumpBaseLocation, globalBonePosition);
                float radAngle = GeomUtils.getAimAngleRad(stumpBaseLocation, globalBonePosition);

                LivingEntity hitEntity;
                StaticPrefab hitPrefab;

                Vector2 rayEndPoint = this.Map.GetRayEndPoint(stumpBaseLocation, radAngle, distance, false, false, false, null, out hitEntity, null, out hitPrefab);

                if (this.Map.AutumnEventTimeRemainingMS > 0)
                {
                    if (MathUtils.random.NextDouble() < 0.1)
                    {
                        int randomMoteIndex = MathUtils.random.Next(3);
                        InventoryItemType moteItemType = InventoryItemType.NULL;

                        switch (randomMoteIndex)
                        {
                            case 0:
                                moteItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.small_mote_of_thanks");
                                break;
                            case 1:
                                moteItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.medium_mote_of_thanks");
                                break;
                            case 2:
                                moteItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.large_mote_of_thanks");
                                break;
                        }

                        InventoryItem itemToSpawn = InventoryItemHandler.GetNewItemByItemType(moteItemType);
                        if (itemToSpawn != null)
                        {
                            int itemSize = Math.Max(itemToSpawn.Width, itemToSpawn.Height);
                            // The push-back direction runs from the item's current center toward
                            // the stump base, and the push length is the item's largest dimension.
                            Vector2 diffPosition = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(new Vector2(itemToSpawn.X + itemToSpawn.Width / 2,
                                itemToSpawn.Y + itemToSpawn.Height / 2), stumpBaseLocation));

                            Vector2 finalSpawnPosition = rayEndPoint + (diffPosition * itemSize);

                            itemToSpawn.X = finalSpawnPosition.X;
                            itemToSpawn.Y = finalSpawnPosition.Y;

                            this.Map.PopItemAt(finalSpawnPosition.X, finalSpawnPosition.Y, itemToSpawn, minVelocity: 5, maxVelocity: 7);
                            return;
                        }
                    }
                }

                foreach (InventoryItem createdInventoryItem in LootUtils.GetRandomDrops(this.Drops))
                {
                    int itemSize = Math.Max(createdInventoryItem.Width, createdInventoryItem.Height);
                    Vector2 diffPosition = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(new Vector2(createdInventoryItem.X + createdInventoryItem.Width / 2,
                        createdInventoryItem.Y + createdInventoryItem.Height / 2), stumpBaseLocation));

                    Vector2 finalSpawnPosition = rayEndPoint + (diffPosition * itemSize);

                    this.Map.PopItemAt(finalSpawnPosition.X, finalSpawnPosition.Y, createdInventoryItem, minVelocity: 5, maxVelocity: 7);
                }
            }
        }

        /// <summary>
        /// Resolves the bone's world position at the wrapped draw position and spawns there.
        /// </summary>
        private void SpawnItemAtBone(string boneName)
        {
            Vector2 globalBonePosition = SpriterUtils.GetSpriterGlobalBonePosition(this.Animator, boneName, this.GetDrawPosition());
            this.SpawnItemAt(globalBonePosition);
        }

        /// <summary>
        /// Re-emits continuous effects on every point of the current frame. Update skips this while
        /// the plant fades out.
        /// </summary>
        protected void HandleContinuousParticleEffects(Map map)
        {
            if (this.Animator == null)
            {
                return;
            }

            if (this.Animator.FrameData != null)
            {
                foreach (SpriterObject info in this.Animator.FrameData.PointData.Values)
                {
                    this.HandleContinuousParticleEffectsOnPoint(this.Animator, info);
                }
            }
        }

        /// <summary>
        /// The scale threshold is checked per point before looking at any effect. Flipped plants
        /// add half a turn to the emission angle so effects face the mirrored direction.
        /// </summary>
        private void HandleContinuousParticleEffectsOnPoint(MonoGameDebugAnimator animator, SpriterObject pointObject)
        {
            if (Math.Abs(this.Animator.Scale.X) < this.ParticleScaleThreshhold)
            {
                return;
            }

            if (this.PFXData != null)
            {
                foreach (PFXData particleEffectData in this.PFXData)
                {
                    if (particleEffectData.Automatic)
                    {
                        if (particleEffectData.Continuous)
                        {
                            if (particleEffectData.PointName == pointObject.BoneName)
                            {
                                int particleEffectID;
                                if (this._particleKeyToParticleID.ContainsKey(pointObject.BoneName))
                                {
                                    particleEffectID = this._particleKeyToParticleID[pointObject.BoneName];
                                }
                                else
                                {
                                    particleEffectID = ParticleHandler.GetNextParticleID();
                                    this._particleKeyToParticleID.Add(pointObject.BoneName, particleEffectID);
                                }

                                float rotation;
                                float posX;
                                float posY;
                                this.Animator.GetPositionAndRotation(pointObject, out posX, out posY, out rotation);
                                if (this.IsFlipped)
                                {
                                    rotation += (float)Math.PI;
                                }

                                ParticleHandler.TriggerManagedPersistent(particleEffectID, "ParticleEffects/" + particleEffectData.PFXPath,
                                    new Vector2(posX, posY),
                                    particleEffectData.ParticleDepth, rotation);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fires a one-shot effect by key at a given point; unknown keys do nothing.
        /// </summary>
        public void PlayParticleEffectOnce(string key, Vector2 emitPoint)
        {
            if (this._particleKeyToPFXData != null)
            {
                if (this._particleKeyToPFXData.ContainsKey(key))
                {
                    PFXData pfxData = this._particleKeyToPFXData[key];
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/" + pfxData.PFXPath, emitPoint, pfxData.ParticleDepth);
                }
            }
        }

        /// <summary>
        /// Only "UND_LGT" maps to under-lighting depth; every other string, including null, gives
        /// over-lighting.
        /// </summary>
        protected ParticleDepth PFXStringToLightingDepth(string lightingTypeString)
        {
            switch (lightingTypeString)
            {
                case "UND_LGT":
                    return ParticleDepth.UNDER_LIGHTING;
                case "OVR_LGT":
                    return ParticleDepth.OVER_LIGHTING;
            }

            return ParticleDepth.OVER_LIGHTING;
        }

        /// <summary>
        /// Plays the shake animation when one is playing. On the host, each attached entity has a
        /// one-in-four chance to fall off, and a single loot roll spawns when at least
        /// TimeBetweenDisturbDropsMS have passed since the last one.
        /// </summary>
        public void Disturb()
        {
            if (this.Animator == null || this.Animator.CurrentAnimation == null)
            {
                return;
            }

            this.TransitionAnimation("disturb", 250);

            if (NetworkUtils.IsHost)
            {
                this.FruitDisturbed();

                TimeSpan timeSinceLastDisturb = DateTime.Now - this._lastDisturbTime;

                if (this._lastDisturbTime == DateTime.MinValue || timeSinceLastDisturb.TotalMilliseconds > this.TimeBetweenDisturbDropsMS)
                {
                    this._lastDisturbTime = DateTime.Now;
                    this.SpawnOneItem();
                }
            }
        }

        /// <summary>
        /// Collects the entities to release first and detaches them afterwards, because detaching
        /// inside the first loop would change the list being enumerated.
        /// </summary>
        private void FruitDisturbed()
        {
            if (this._spriterAttachedDynamicEntities.Count > 0)
            {
                List<DynamicEntity> dynamicEntities = new List<DynamicEntity>();
                foreach (DynamicEntity dynamicEntity in this._spriterAttachedDynamicEntities)
                {
                    if (MathUtils.random.NextDouble() < 0.25)
                    {
                        dynamicEntities.Add(dynamicEntity);
                    }
                }

                foreach (DynamicEntity dynamicEntity in dynamicEntities)
                {
                    this.DetachDynamicEntity(dynamicEntity);
                }
            }
        }

        public void SetHealth(int health)
        {
            this._health = health;
        }

        public void SetStumpHealth(int health)
        {
            this._stumpHealth = health;
        }

        /// <summary>
        /// Host only. After a fall, damage goes to stump health and breaks the stump at zero or
        /// below. Before that, trunk damage shakes fruit loose and breaks the trunk at zero or
        /// below when a player holds the tool, otherwise it plays the shake animation. A pool
        /// already at zero or below ignores further hits. For example, health 4 minus 1.5 leaves
        /// 2.5 and shakes.
        /// </summary>
        public void Damage(HeldItem heldItemDamager, float damageAmount)
        {
            if (!NetworkUtils.IsHost)
            {
                return;
            }

            if (this._drawingStump)
            {
                if (this._stumpHealth > 0f)
                {
                    this._stumpHealth -= damageAmount;

                    if (this._stumpHealth <= 0f)
                    {
                        this.BreakStump(heldItemDamager.CurPlayerEntity);
                    }
                }
            }
            else
            {
                if (this._health > 0f)
                {
                    this._health -= damageAmount;

                    this.FruitDisturbed();

                    if (this._health <= 0f)
                    {
                        if (heldItemDamager.CurPlayerEntity != null)
                        {
                            this.Break(heldItemDamager.CurPlayerEntity);
                        }
                    }
                    else
                    {
                        if (heldItemDamager.CurPlayerEntity != null)
                        {
                            bool fallLeft = false;
                            if (heldItemDamager.CurPlayerEntity.CurGlobalCenter.X > this.Position.X)
                            {
                                fallLeft = true;
                            }

                            if (this.IsFlipped)
                            {
                                fallLeft = !fallLeft;
                            }

                            if (fallLeft)
                            {
                                this.TransitionAnimation("disturb", 250);
                            }
                            else
                            {
                                this.TransitionAnimation("disturb", 250);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// completely kills the plant at once and spills everything. Otherwise the trunk falls away
        /// from the damager: a damager right of the plant makes it fall left, and a flipped plant
        /// swaps the side. With no damager it falls right, or left when flipped. The script's
        /// trunkBreak hook runs afterwards.
        /// </summary>
        public void Break(Entity entityDamager, bool completely = false)
        {
            if (completely)
            {
                this.IsDead = true;
                this.SpawnAllItems();
            }
            else
            {
                bool fallLeft = false;
                if (entityDamager != null)
                {
                    if (entityDamager.CurGlobalCenter.X > this.Position.X)
                    {
                        fallLeft = true;
                    }
                }

                if (this.IsFlipped)
                {
                    fallLeft = !fallLeft;
                }

                if (fallLeft)
                {
                    this.SetFloraState(FloraState.FALLING_LEFT);
                }
                else
                {
                    this.SetFloraState(FloraState.FALLING_RIGHT);
                }

                if (this.Func_TrunkBreak != null)
                {
                    this.Func_TrunkBreak.Call(this._luaTable);
                }
            }
        }

        /// <summary>
        /// Uses the first point whose name starts with "PNT|MEG" in the current frame, and
        /// otherwise a spot 32 pixels above Position.
        /// </summary>
        public Vector2 GetGlobalBurnPosition()
        {
            Vector2 returnPosition = this.Position + new Vector2(0f, -32f);
            if (this.Animator == null || ((this.Animator.CurrentAnimation == null && this.Animator.FrameData != null)))
            {
                return returnPosition;
            }

            SpriterObject[] keyPairs = this.Animator.FrameData.PointData.Values.ToArray();

            foreach (SpriterObject info in keyPairs)
            {
                if (info.BoneName.StartsWith("PNT|MEG", StringComparison.Ordinal))
                {
                    float rotation;
                    float posX;
                    float posY;
                    this.Animator.GetPositionAndRotation(info, out posX, out posY, out rotation);

                    return new Vector2(posX, posY);
                }
            }

            return returnPosition;
        }

        /// <summary>
        /// Host only. Releases attached items, rolls NumStumpDrops drops from the stump points,
        /// marks the plant dead, clears the covering of the solid tile just below the base, and
        /// scatters bark gibs over the stump.
        /// </summary>
        private void BreakStump(Entity entityDamager)
        {
            if (!NetworkUtils.IsHost)
            {
                return;
            }

            this.DropAttached();

            for (int i = 0; i < this.NumStumpDrops; i++)
            {
                this.SpawnOneItemFromStump();
            }


            this.IsDead = true;

            IntPoint tileLoc = Map.GetTileLocAtPoint(this.Position + new Vector2(0, 16f));
            Tile tile = this.Map.GetTileSafe(tileLoc.X, tileLoc.Y);
            if (tile.IsAir() == false)
            {
                tile.CoveringType = CoveringType.NULL;
                this.Map.SetTile(tileLoc.X, tileLoc.Y, tile, true);
            }

            SpawnStumpGibs();
        }

        /// <summary>
        /// Returns the texture color under the point from the first sprite, walking from the last
        /// SpriteData entry to the first, whose source rectangle contains it, even where that pixel
        /// is transparent. With no animation, no frame data or no covering sprite, the result is
        /// opaque black.
        /// </summary>
        public Color GetColorAtPoint(Vector2 globalPosition)
        {
            if ((this.Animator == null || this.Animator.CurrentAnimation == null))
            {
                return Color.Black;
            }

            if (this.Animator.FrameData == null)
            {
                return Color.Black;
            }

            for (int i = this.Animator.FrameData.SpriteData.Count - 1; i >= 0; i--)
            {
                SpriterObject info = this.Animator.FrameData.SpriteData[i];
                var sprite = this.Animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite;

                if (sprite != null)
                {
                    Vector2 spriterPoint = this.ConvertGlobalPositionToTexturePosition(globalPosition, info, sprite);
                    if (spriterPoint.X > 0 && spriterPoint.Y > 0 && spriterPoint.X < sprite.sourceRectangle.Width && spriterPoint.Y < sprite.sourceRectangle.Height)
                    {
                        int pixelLocX = (int)sprite.sourceRectangle.X + (int)spriterPoint.X;
                        int pixelLocY = (int)sprite.sourceRectangle.Y + (int)spriterPoint.Y;

                        return TextureUtils.GetColorAtPoint(sprite.texture, new IntPoint(pixelLocX, pixelLocY));
                    }
                }
            }

            return Color.Black;
        }

        /// <summary>
        /// Pixel-exact hit test with optional white and black bone lists. Once the trunk has
        /// fallen, only the captured stump sprite is tested and the lists are ignored; otherwise
        /// sprites with zero alpha are skipped. False until the animator, sprite provider, frame
        /// data and map all exist.
        /// </summary>
        public bool IsAtPointFiltered(Vector2 globalPosition, List<string> whiteListBoneNames = null, List<string> blackListBoneNames = null)
        {
            if ((this.Animator == null || this.Animator.CurrentAnimation == null || this.Animator.SpriteProvider == null || this.Animator.FrameData == null))
            {
                return false;
            }

            if (this.Map == null)
            {
                return false;
            }

            if (this._drawingStump)
            {
                SpriterObject info = this._stumpSpriteData;
                if (info == null) { return false; }

                var sprite = Animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite;
                if (sprite == null) { return false; }

                // The stump is placed from its captured offset relative to Position, without the
                // map's wrap offset, and its angle is converted from degrees, rather than using
                // the animator's current pose.
                Vector2 spriterPoint = this.ConvertGlobalPositionToTexturePosition(globalPosition, info, sprite, this.Position.X + info.X, this.Position.Y + info.Y, (float)GeomUtils.DegreeToRadian(info.Angle));
                if (spriterPoint.X > 0 && spriterPoint.Y > 0 && spriterPoint.X < sprite.sourceRectangle.Width && spriterPoint.Y < sprite.sourceRectangle.Height)
                {
                    int pixelLocX = (int)sprite.sourceRectangle.X + (int)spriterPoint.X;
                    int pixelLocY = (int)sprite.sourceRectangle.Y + (int)spriterPoint.Y;

                    if (!TextureUtils.IsPixelOnTextureTransparent(sprite.texture, pixelLocX, pixelLocY))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (this.Animator.FrameData == null)
                {
                    return false;
                }

                for (int i = this.Animator.FrameData.SpriteData.Count - 1; i >= 0; i--)
                {
                    SpriterObject info = this.Animator.FrameData.SpriteData[i];

                    if (blackListBoneNames != null)
                    {
                        if (blackListBoneNames.Contains(info.BoneName))
                        {
                            continue;
                        }
                    }
                    if (whiteListBoneNames != null)
                    {
                        if (!whiteListBoneNames.Contains(info.BoneName))
                        {
                            continue;
                        }
                    }

                    var sprite = Animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite;

                    if (sprite != null)
                    {
                        if (info.Alpha > 0)
                        {
                            Vector2 spriterPoint = this.ConvertGlobalPositionToTexturePosition(globalPosition, info, sprite);
                            if (spriterPoint.X > 0 && spriterPoint.Y > 0 && spriterPoint.X < sprite.sourceRectangle.Width && spriterPoint.Y < sprite.sourceRectangle.Height)
                            {
                                int pixelLocX = (int)sprite.sourceRectangle.X + (int)spriterPoint.X;
                                int pixelLocY = (int)sprite.sourceRectangle.Y + (int)spriterPoint.Y;

                                if (!TextureUtils.IsPixelOnTextureTransparent(sprite.texture, pixelLocX, pixelLocY))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same test as IsAtPointFiltered, except that the only filter is IgnoreCollisionBoneNames,
        /// applied while ignoreBones is true.
        /// </summary>
        public bool IsAtPoint(Vector2 globalPosition, bool ignoreBones = true)
        {
            if ((this.Animator == null || this.Animator.CurrentAnimation == null || this.Animator.SpriteProvider == null || this.Animator.FrameData == null))
            {
                return false;
            }

            if (this.Map == null)
            {
                return false;
            }

            if (this._drawingStump)
            {
                SpriterObject info = this._stumpSpriteData;
                if (info == null) { return false; }

                var sprite = Animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite;
                if (sprite == null) { return false; }

                Vector2 spriterPoint = this.ConvertGlobalPositionToTexturePosition(globalPosition, info, sprite, this.Position.X + info.X, this.Position.Y + info.Y, (float)GeomUtils.DegreeToRadian(info.Angle));
                if (spriterPoint.X > 0 && spriterPoint.Y > 0 && spriterPoint.X < sprite.sourceRectangle.Width && spriterPoint.Y < sprite.sourceRectangle.Height)
                {
                    int pixelLocX = (int)sprite.sourceRectangle.X + (int)spriterPoint.X;
                    int pixelLocY = (int)sprite.sourceRectangle.Y + (int)spriterPoint.Y;

                    if (!TextureUtils.IsPixelOnTextureTransparent(sprite.texture, pixelLocX, pixelLocY))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (this.Animator.FrameData == null)
                {
                    return false;
                }

                for (int i = this.Animator.FrameData.SpriteData.Count - 1; i >= 0; i--)
                {
                    SpriterObject info = this.Animator.FrameData.SpriteData[i];

                    if (ignoreBones)
                    {
                        if (this.IgnoreCollisionBoneNames != null)
                        {
                            if (this.IgnoreCollisionBoneNames.Contains(info.BoneName))
                            {
                                continue;
                            }
                        }
                    }

                    var sprite = Animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite;

                    if (sprite != null)
                    {
                        if (info.Alpha > 0) 
                        {
                            Vector2 spriterPoint = this.ConvertGlobalPositionToTexturePosition(globalPosition, info, sprite);
                            if (spriterPoint.X > 0 && spriterPoint.Y > 0 && spriterPoint.X < sprite.sourceRectangle.Width && spriterPoint.Y < sprite.sourceRectangle.Height)
                            {
                                int pixelLocX = (int)sprite.sourceRectangle.X + (int)spriterPoint.X;
                                int pixelLocY = (int)sprite.sourceRectangle.Y + (int)spriterPoint.Y;

                                if (!TextureUtils.IsPixelOnTextureTransparent(sprite.texture, pixelLocX, pixelLocY))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the sprite's current world position and rotation from the animator and converts the
        /// point in that pose.
        /// </summary>
        private Vector2 ConvertGlobalPositionToTexturePosition(Vector2 globalTestPosition, SpriterObject info, TexturePackerSprite sprite)
        {
            float posX;
            float posY;
            float rotation;
            Animator.GetPositionAndRotation(info, out posX, out posY, out rotation);
            return this.ConvertGlobalPositionToTexturePosition(globalTestPosition, info, sprite, posX, posY, rotation);
        }

        /// <summary>
        /// Maps a world point into pixel coordinates inside the sprite's source rectangle, or
        /// outside it when the point misses. It finds the sprite's corner from the pivot and the
        /// trimmed edges, removes bone and animator scale, rotates back by the sprite angle, and
        /// mirrors inside the rectangle for flips. Atlas entries stored rotated swap the axes.
        /// </summary>
        private Vector2 ConvertGlobalPositionToTexturePosition(Vector2 globalTestPosition, SpriterObject info, TexturePackerSprite sprite, float posX, float posY, float rotation)
        {
            bool horizontalFlip = info.ScaleX < 0;
            bool verticalFlip = info.ScaleY < 0;

            // A mirrored animator toggles the vertical flip flag; the mirroring itself is undone
            // later by the extra half turn and the reflection below.
            if (this.Animator.Scale.X < 0)
            {
                verticalFlip = !verticalFlip;
            }

            // Turns the pivot's Y into a distance from the top, so the edge distances below are
            // measured the same way as the source rectangle.
            Vector2 actualPivot = new Vector2(info.PivotX, 1 - info.PivotY);

            // Distances from the pivot to each trimmed edge of the sprite; the horizontal and
            // vertical flips decide which edge becomes the corner.
            float parentToOriginLeftX = actualPivot.X * sprite.Width - sprite.trimLeft;
            float parentToOriginRightX = (1 - actualPivot.X) * sprite.Width - sprite.trimRight;
            float parentToOriginTopY = actualPivot.Y * sprite.Height - sprite.trimTop;
            float parentToOriginBottomY = (1 - actualPivot.Y) * sprite.Height - sprite.trimBottom;

            float upperLeftX;
            float upperLeftY;
            if (sprite.rotated)
            {
                upperLeftX = verticalFlip ? parentToOriginTopY : parentToOriginBottomY;
                upperLeftY = horizontalFlip ? parentToOriginLeftX : parentToOriginRightX;
            }
            else
            {
                upperLeftX = horizontalFlip ? parentToOriginRightX : parentToOriginLeftX;
                upperLeftY = verticalFlip ? parentToOriginBottomY : parentToOriginTopY;
            }

            Vector2 upperLeft = new Vector2(upperLeftX, upperLeftY);

            if (sprite.rotated)
            {
                rotation += SpriteAtlasRotation;
            }

            Vector2 quadCenter = globalTestPosition - new Vector2(posX - upperLeft.X, posY - upperLeft.Y);

            bool animatorFlipped = this.Animator.Scale.X < 0;

            Vector2 reverseRotVec;

            float offsetX = quadCenter.X - upperLeft.X;
            float offsetY = quadCenter.Y - upperLeft.Y;

            // Dividing by the absolute bone and animator scales turns world distances into texture
            // pixels; at scale 0.5, a point 10 world pixels from the corner maps to 20 texture
            // pixels.
            offsetX /= Math.Abs(info.ScaleX);
            offsetY /= Math.Abs(info.ScaleY);

            offsetX /= Math.Abs(Animator.Scale.X);
            offsetY /= Math.Abs(Animator.Scale.Y);

            quadCenter.X = upperLeft.X + offsetX;
            quadCenter.Y = upperLeft.Y + offsetY;

            if (animatorFlipped)
            {
                reverseRotVec = GeomUtils.rotatePoint(quadCenter, new Vector2(upperLeft.X, upperLeft.Y), -(rotation + (float)(Math.PI)));
            }
            else
            {
                reverseRotVec = GeomUtils.rotatePoint(quadCenter, new Vector2(upperLeft.X, upperLeft.Y), -rotation);
            }

            if (animatorFlipped)
            {
                if (sprite.rotated)
                {
                    reverseRotVec.X = sprite.sourceRectangle.Width - reverseRotVec.X;
                }
                else
                {
                    reverseRotVec.Y = sprite.sourceRectangle.Height - reverseRotVec.Y;
                }
            }

            if (horizontalFlip)
            {
                if (sprite.rotated)
                {
                    reverseRotVec.Y = sprite.sourceRectangle.Height - reverseRotVec.Y;
                }
                else
                {
                    reverseRotVec.X = sprite.sourceRectangle.Width - reverseRotVec.X;
                }
            }

            return reverseRotVec;
        }

        /// <summary>
        /// Runs once, after the "stump" animation has frame data and after UpdateAnimations has
        /// moved the animator into the world. It copies the stump bone's sprite fields into a new
        /// object and records every "PNT|DROP" point's world position, so the stump and its drop
        /// points keep this pose after other animations play.
        /// </summary>
        private void PreloadStump()
        {
            this._preloadingStump = false;
            FrameData frameData = this.Animator.FrameData;
            foreach (SpriterObject info in frameData.SpriteData)
            {
                if (info.BoneName == this.StumpBoneName)
                {
                    this._stumpSpriteData = new SpriterObject();
                    _stumpSpriteData.Alpha = info.Alpha;
                    _stumpSpriteData.Angle = info.Angle;
                    _stumpSpriteData.AnimationId = info.AnimationId;
                    _stumpSpriteData.BoneName = info.BoneName;
                    _stumpSpriteData.EntityId = info.EntityId;
                    _stumpSpriteData.FileId = info.FileId;
                    _stumpSpriteData.FolderId = info.FolderId;
                    _stumpSpriteData.PivotX = info.PivotX;
                    _stumpSpriteData.PivotY = info.PivotY;
                    _stumpSpriteData.ScaleX = info.ScaleX;
                    _stumpSpriteData.ScaleY = info.ScaleY;
                    _stumpSpriteData.T = info.T;
                    _stumpSpriteData.X = info.X;
                    _stumpSpriteData.Y = info.Y;
                    break;
                }
            }

            foreach (SpriterObject info in frameData.PointData.Values.ToArray())
            {
                if (info.BoneName.StartsWith("PNT|DROP", StringComparison.Ordinal))
                {
                    float rotation;
                    float posX;
                    float posY;
                    this.Animator.GetPositionAndRotation(info, out posX, out posY, out rotation);

                    this._globalStumpDropPoints.Add(new Vector2(posX, posY));
                }
            }

            ISprite stumpSprite = this.Animator.SpriteProvider.Get(this._stumpSpriteData.FolderId, _stumpSpriteData.FileId);
            this._stumpSprite = stumpSprite;
        }

        /// <summary>
        /// Applies requests made before the animator loaded: the queued animation (sent to peers on
        /// the host), queued character maps, and the queued scale, mirrored if flipped. Speed waits
        /// until an animation is actually playing.
        /// </summary>
        private void HandleQueuedAnimations()
        {
            if (this._queuedAnimationName != null)
            {
                this.Animator.Play(this._queuedAnimationName);

                if (NetworkUtils.IsHost)
                {
                    SteamNetworkServer.SendFloraAnimation(this.ID, this._queuedAnimationName, 1f, false, 0f);
                }

                this._queuedAnimationName = null;
            }

            if (this._queuedCharMapNames.Count > 0)
            {
                foreach (string charMapName in this._queuedCharMapNames)
                {
                    this.ApplyCharMap(this.Animator, charMapName, true);
                }

                this._queuedCharMapNames.Clear();
            }

            if (this._hasQueuedScale)
            {
                if (this.IsFlipped)
                {
                    this.Animator.Scale = new Vector2(-this._queuedScale.X, this._queuedScale.Y);
                }
                else
                {
                    this.Animator.Scale = this._queuedScale;
                }

                this._hasQueuedScale = false;
            }

            if (this.Animator.CurrentAnimation == null)
            {
                return;
            }

            if (this._hasQueuedSpeed)
            {
                this.Animator.Speed = this._queuedSpeed;

                this._hasQueuedSpeed = false;
            }
        }

        /// <summary>
        /// Credits time that passed while the plant was not updated. Growth and fruit timers
        /// advance and are capped at their maximums, and sap drips are owed for each full interval.
        /// For example, 180000 ms with a 5000 ms interval owes 36 drips; the interval timer is then
        /// filled so UpdateSap fires on the next update.
        /// </summary>
        private void HandlePassedTime(TimeSpan passedTime)
        {
            float passedMilliseconds = (float)passedTime.TotalMilliseconds;

            this._curGrowthTimeMS += passedMilliseconds;

            if (this._curGrowthTimeMS >= this._maxGrowthTimeMS)
            {
                this._curGrowthTimeMS = this._maxGrowthTimeMS;
            }

            this._curFruitGrowthTime += passedMilliseconds;

            if (this._curFruitGrowthTime > this._maxFruitGrowthTime)
            {
                this._curFruitGrowthTime = this._maxFruitGrowthTime;
            }

            this._freeSaps = (int)(passedMilliseconds / this._growSapTimeMS);
            if (this._freeSaps > 0)
            {
                this._curGrowSapTimeMS = this._growSapTimeMS;
            }
        }

        /// <summary>
        /// Runs one frame. The order matters: the animator must be placed and advanced before the
        /// stump capture reads frame data. Queued requests are applied before scaling and the
        /// first-update randomization, and the fall checks run before growth, fruit, sap, pending
        /// attachments and attached-item following.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (this.Animator == null)
            {
                return;
            }

            if (NetworkUtils.IsHost)
            {
                TimeSpan timeDiff = DateTime.Now - this._lastUpdateTime;
                // Only gaps longer than a minute are credited, so normal frames are timed by
                // gameTime alone.
                if (timeDiff.TotalMinutes > 1)
                {
                    this.HandlePassedTime(timeDiff);
                }
                this._lastUpdateTime = DateTime.Now;
            }

            this.Animator.SpriteProvider.GetCurrentCharMaps();

            this.UpdateAnimations(gameTime);

            if (this._preloadingStump)
            {
                if (this.Animator.FrameData == null)
                {
                    return;
                }

                this.PreloadStump();
            }

            this.HandleQueuedAnimations();

            this.CalcScale(this.Map);

            if (this._updatedOnce == false)
            {
                this._updatedOnce = true;
                // Randomizes the starting point and gives a speed between 0.8 and 1.2 for idle
                // plants, so neighboring plants do not sway in step.
                if (this.Animator.CurrentAnimation.Name == "idle")
                {
                    this.Animator.Progress = (float)MathUtils.random.NextDouble();
                    this.Animator.Speed = 0.8f + (float)(MathUtils.random.NextDouble() * 0.4f);
                }
            }

            if (this._fadingOut)
            {
                // Alpha drops by elapsed seconds divided by three; at 60 frames per second each
                // frame removes about 0.0056.
                this._animationAlpha -= ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) / 3; // 3 seconds

                if (this._animationAlpha <= 0f)
                {
                    this._animationAlpha = 0f;

                    if (this.HasStump)
                    {
                        this.SetFloraState(FloraState.STUMP);
                    }
                    else
                    {
                        this.IsDead = true;
                    }
                }
            }

            if (this.CurFloraState == FloraState.FALLING_LEFT ||
                this.CurFloraState == FloraState.FALLING_RIGHT)
            {
                if (this._fadingOut == false)
                {
                    // While falling, steps from 16 pixels above the base toward the "PNT|COL"
                    // point in 24-pixel steps. A distance of 100 tests offsets 0, 24, 48 and 72.
                    // The first solid tile stops the animation, starts the fade, shows the stump,
                    // spills drops once on the host and plays "pfx_fall_interrupt" when it and its
                    // point exist.
                    if (this.Animator.FrameData.PointData.ContainsKey("PNT|COL"))
                    {
                        SpriterObject info = this.Animator.FrameData.PointData["PNT|COL"];

                        float rotation;
                        float posX;
                        float posY;
                        this.Animator.GetPositionAndRotation(info, out posX, out posY, out rotation);


                        Vector2 pointPosition = new Vector2(posX, posY);
                        Vector2 basePosition = this.Position + new Vector2(0, -16f);

                        float distance = GeomUtils.distance(basePosition, pointPosition);

                        int tileSize = 24;
                        int step = (int)(distance / tileSize);

                        Vector2 direction = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(basePosition, pointPosition));

                        for (int i = 0; i < step; i++)
                        {
                            Vector2 testPosition = basePosition + direction * (i * tileSize);

                            Tile testTile = this.Map.GetTileAtPoint(testPosition);

                            if (!testTile.IsAir())
                            {
                                this.Animator.Speed = 0.0f;
                                this._fadingOut = true;
                                if (this.HasStump)
                                {
                                    this._drawingStump = true;
                                }

                                if (NetworkUtils.IsHost)
                                {
                                    if (this._spawnedAllItems == false)
                                    {
                                        this._spawnedAllItems = true;
                                        this.SpawnAllItems();
                                    }
                                }

                                PFXData pfxData = this.GetPFXData("pfx_fall_interrupt");

                                if (pfxData == null)
                                {
                                    break;
                                }

                                SpriterObject pointObject = this.GetPointObject(pfxData.PointName);

                                if (pointObject == null)
                                {
                                    break;
                                }

                                float pointRotation;
                                float pointPosX;
                                float pointPosY;
                                this.Animator.GetPositionAndRotation(pointObject, out pointPosX, out pointPosY, out pointRotation);

                                ParticleHandler.TriggerManagedOnce("ParticleEffects/" + pfxData.PFXPath,
                                            new Vector2(pointPosX, pointPosY),
                                            pfxData.ParticleDepth, pointRotation);

                                break;
                            }
                        }
                    }

                    // Fruit carried by a falling trunk is tested at its left, right, top and
                    // bottom midpoints. A solid tile pushes it just outside that tile and then
                    // releases it. For example, a solid tile at column 5 on the left moves X to 5
                    // × 32 + 32 + 1 = 193.
                    for (int i = this._spriterAttachedDynamicEntities.Count - 1; i >= 0; i--)
                    {
                        InventoryItem inventoryItem = this._spriterAttachedDynamicEntities[i] as InventoryItem;

                        if (inventoryItem != null)
                        {
                            bool tileCollision = false;
                            IntPoint tileLoc = Map.GetTileLocAtPoint(new Vector2(inventoryItem.X, inventoryItem.Y + inventoryItem.Height / 2));
                            Tile testTile = this.Map.GetTileSafe(tileLoc.X, tileLoc.Y);
                            if (!testTile.IsAir())
                            {
                                tileCollision = true;
                                inventoryItem.X = tileLoc.X * 32 + 32 + 1;
                            }
                            tileLoc = Map.GetTileLocAtPoint(new Vector2(inventoryItem.X + inventoryItem.Width , inventoryItem.Y + inventoryItem.Height / 2));
                            testTile = this.Map.GetTileSafe(tileLoc.X, tileLoc.Y);
                            if (!testTile.IsAir())
                            {
                                tileCollision = true;
                                inventoryItem.X = tileLoc.X * 32 - inventoryItem.Width - 1;
                            }
                            tileLoc = Map.GetTileLocAtPoint(new Vector2(inventoryItem.X + inventoryItem.Width / 2, inventoryItem.Y));
                            testTile = this.Map.GetTileSafe(tileLoc.X, tileLoc.Y);
                            if (!testTile.IsAir())
                            {
                                tileCollision = true;
                                inventoryItem.Y = tileLoc.Y * 32 + 32 + 1;
                            }
                            tileLoc = Map.GetTileLocAtPoint(new Vector2(inventoryItem.X + inventoryItem.Width / 2, inventoryItem.Y + inventoryItem.Height));
                            testTile = this.Map.GetTileSafe(tileLoc.X, tileLoc.Y);
                            if (!testTile.IsAir())
                            {
                                tileCollision = true;
                                inventoryItem.Y = tileLoc.Y * 32 - inventoryItem.Height - 1;
                            }
                            if (tileCollision)
                            {
                                this.DetachDynamicEntity(i);
                            }
                        }
                    }
                }
            }

            bool okToGrow = true;

            // During the first frames after creation, growth, fruit and sap are held back.
            if (this._delayGrowingFrames > 0)
            {
                this._delayGrowingFrames--;
                okToGrow = false;
            }

            if (this.CurFloraState == FloraState.GROWING)
            {
                if (okToGrow)
                {
                    this.Grow(gameTime);
                }
            }

            // Fruit grows on the host only, while growing or fully grown, below the lifetime
            // limit, and after MinGrowthPercentForFruit is reached. The fruit timer runs until it
            // passes its interval or a forced try is pending.
            if (okToGrow && (this.CurFloraState == FloraState.GROWING || this.CurFloraState == FloraState.FULLY_GROWN))
            {
                if (NetworkUtils.IsHost)
                {
                    bool fruitLimitReached = false;
                    if (this.LifetimeFruitCount != -1)
                    {
                        if (this._totalFruitGrown >= this.LifetimeFruitCount)
                        {
                            fruitLimitReached = true;
                        }
                    }

                    if (fruitLimitReached == false)
                    {
                        float pcntGrown = (float)(this._curGrowthTimeMS / this._maxGrowthTimeMS);
                        if (pcntGrown >= this.MinGrowthPercentForFruit)
                        {
                            this._curFruitGrowthTime += gameTime.ElapsedGameTime.TotalMilliseconds;

                            if (this._curFruitGrowthTime > this._maxFruitGrowthTime || this._fillFruitTries > 0)
                            {
                                if (this.TryGrowFruit())
                                {
                                    this._failFruitCount = 0;
                                    // Subtracting the interval rather than resetting keeps any
                                    // overflow, so time credited offline can pay for several fruit
                                    // on later frames.
                                    this._curFruitGrowthTime -= this._maxFruitGrowthTime;

                                    if (this._curGrowthTimeMS <= 0)
                                    {
                                        this._curGrowthTimeMS = 0;
                                    }

                                    this._maxFruitGrowthTime = MathUtils.random.Next(this.FruitGrowTimeMaxMS - this.FruitGrowTimeMinMS) + this.FruitGrowTimeMinMS;
                                }
                                else
                                {
                                    this._failFruitCount++;

                                    // After more than 100 failures in a row, the fruit timer
                                    // restarts with a new interval, so a crowded plant does not
                                    // retry every frame.
                                    if (this._failFruitCount > 100)
                                    {
                                        this._failFruitCount = 0;
                                        this._curFruitGrowthTime = 0;
                                        this._maxFruitGrowthTime = MathUtils.random.Next(this.FruitGrowTimeMaxMS - this.FruitGrowTimeMinMS) + this.FruitGrowTimeMinMS;
                                    }
                                }

                                if (this._fillFruitTries > 0)
                                {
                                    this._fillFruitTries--;
                                }
                            }
                        }
                    }
                }
            }

            if (this._fadingOut == false)
            {
                this.HandleContinuousParticleEffects(this.Map);
            }

            this.UpdateSap(gameTime);

            this.HandleCatchingGrownItems();

            this.UpdateAttachedDynamicEntities();

            if (this.IsViable())
            {
                if (this.Func_Update != null)
                    this.Func_Update.Call(this._luaTable);
            }

            if (this.CurFloraState == FloraState.GROWING || this.CurFloraState == FloraState.FULLY_GROWN)
            {
                // A plant with a finite fruit limit breaks itself once it has grown all its fruit,
                // no fruit is attached and no restored attachment is pending. The null damager
                // makes it fall right, or left if flipped.
                if (this.LifetimeFruitCount != -1 && this._totalFruitGrown >= this.LifetimeFruitCount && this._spriterAttachedDynamicEntities.Count <= 0 && this._attachedItemDatas.Count <= 0)
                {
                    this.Break(null);
                }
            }
        }

        /// <summary>
        /// Counts the frame's milliseconds toward the next sap attempt, or attempts at once when
        /// free saps are owed. A new interval is rolled each time; equal Min and Max, both 5000 by
        /// default, give exactly 5000.
        /// </summary>
        private void UpdateSap(GameTime gameTime)
        {
            if (this.TapBoneNames == null || this.TapResourceItemName == null)
            {
                return;
            }

            this._curGrowSapTimeMS += gameTime.ElapsedGameTime.Milliseconds;

            if (this._curGrowSapTimeMS >= this._growSapTimeMS || this._freeSaps > 0)
            {
                this._curGrowSapTimeMS = 0;
                this.TryGrowSap();

                this._growSapTimeMS = MathUtils.random.Next(this.MaxGrowSapTimeMS - this.MinGrowSapTimeMS) + this.MinGrowSapTimeMS;
            }
        }

        /// <summary>
        /// Returns the effect registered under the key, or null when there is none.
        /// </summary>
        private PFXData GetPFXData(string key)
        {
            if (this._particleKeyToPFXData.ContainsKey(key))
            {
                return this._particleKeyToPFXData[key];
            }

            return null;
        }

        /// <summary>
        /// Returns the current frame's point with this name, or null when the frame has no such
        /// point.
        /// </summary>
        private SpriterObject GetPointObject(string name)
        {
            if (this.Animator.FrameData.PointData.ContainsKey(name))
            {
                return this.Animator.FrameData.PointData[name];
            }

            return null;
        }

        /// <summary>
        /// Binds restored attachments to their inventory items once those exist in the world and
        /// the bone can be found. The saved offset and angle then replace the values computed by
        /// the attach call. The entry is also sent to peers. Every update with anything still
        /// pending uses up one of the limited tries; when they run out, all unresolved entries are
        /// discarded.
        /// </summary>
        private void HandleCatchingGrownItems()
        {
            if (this.Animator.FrameData != null)
            {
                int attachedItemDataCount = this._attachedItemDatas.Count;
                if (attachedItemDataCount > 0)
                {
                    for (int i = attachedItemDataCount - 1; i >= 0; i--)
                    {
                        AttachedItemData attachedItemData = this._attachedItemDatas[i];
                        InventoryItem inventoryItem = InventoryItem.GetInventoryItemByGuid(attachedItemData.InventoryItemGuid);

                        if (inventoryItem != null && this._spriterAttachedDynamicEntities.Contains(inventoryItem) == false)
                        {
                            SpriterBoneData spriterBoneData = SpriterUtils.GetSpriterBoneDataByName(this.Animator, attachedItemData.BoneName);
                            if (spriterBoneData != null)
                            {
                                this.AttachDynamicEntityToSpriterBone(inventoryItem, spriterBoneData);

                                SteamNetworkServer.SendFloraAttachedItemData(this.ID, attachedItemData);

                                inventoryItem._diffPos = attachedItemData.DiffPos;
                                inventoryItem._diffAngle = attachedItemData.DiffAngle;

                                this._attachedItemDatas.RemoveAt(i);
                            }
                        }
                    }

                    this._attachCatchTries--;
                    if (this._attachCatchTries <= 0)
                    {
                        this._attachedItemDatas.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every pending entry for the item, so a saved or sent attachment for an item that
        /// has been taken is not bound again.
        /// </summary>
        public void RemoveAttachedItemData(Guid inventoryItemGuid)
        {
            for (int i = this._attachedItemDatas.Count - 1; i >= 0; i--)
            {
                if (this._attachedItemDatas[i].InventoryItemGuid == inventoryItemGuid)
                {
                    this._attachedItemDatas.RemoveAt(i);
                }
            }
        }

        public bool IsFullyGrown()
        {
            if (this._curGrowthTimeMS >= this._maxGrowthTimeMS)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Advances growth time unless halted: double speed during the "halloween" event, 150 extra
        /// times per frame (fruit too) while the debug view is open, and (modifier - 1) extra when
        /// GrowthSpeedModifier is above 1. The total is capped at the maximum and the scale is
        /// recomputed.
        /// </summary>
        private void Grow(GameTime gameTime)
        {
            if (this.GrowthSpeedModifierTimeRemainingMS > 0)
            {
                this.GrowthSpeedModifierTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this.GrowthSpeedModifierTimeRemainingMS <= 0)
                {
                    this.GrowthSpeedModifier = 1f;
                }
            }

            if ((this.Animator == null || this.Animator.CurrentAnimation == null))
            {
                return;
            }

            if (this._growthHalted == false)
            {
                if (this.Map.IsEventActive("halloween"))
                {
                    this._curGrowthTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds * 2;
                }
                else
                {
                    this._curGrowthTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;
                }
            }

            if(GameInput.DebugOpen)
            {
                this._curGrowthTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds * 150;
            }

            if (GameInput.DebugOpen)
            {
                this._curFruitGrowthTime += gameTime.ElapsedGameTime.TotalMilliseconds * 150;
            }

            if (this.GrowthSpeedModifier > 1f)
            {
                this._curGrowthTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds * (this.GrowthSpeedModifier - 1);
                this._curFruitGrowthTime += gameTime.ElapsedGameTime.TotalMilliseconds * (this.GrowthSpeedModifier - 1);
            }

            if (this._curGrowthTimeMS >= this._maxGrowthTimeMS)
            {
                this._curGrowthTimeMS = this._maxGrowthTimeMS;
            }

            this.CalcScale(this.Map);
        }

        /// <summary>
        /// Sets scale from growth (current over maximum, times the size variation), clamped to the
        /// width of supporting ground under the base. The scan spreads outward up to 9 tiles each
        /// way while both sides are tile ID 2. It stops at the first side that fails; a failing
        /// left side stops before the right side at that distance is checked.
        /// </summary>
        public void CalcScale(Map map)
        {
            float scale = (float)(this._curGrowthTimeMS / this._maxGrowthTimeMS);
            scale *= this._scaleVariation;

            float testScale = scale;

            IntPoint stumpTileSpot = Map.GetTileLocAtPoint(this.Position + new Vector2(0, 16f));
            int startScanLocX = stumpTileSpot.X;

            int endScanLocX = stumpTileSpot.X;

            for (int i = 0; i < 10; i++)
            {
                Tile testTileStart = map.GetTileSafe(stumpTileSpot.X - i, stumpTileSpot.Y);
                Tile testTileEnd = map.GetTileSafe(stumpTileSpot.X + i, stumpTileSpot.Y);

                if (testTileStart.IsAir() || testTileStart.TileID != 2)
                {
                    break;
                }

                startScanLocX = stumpTileSpot.X - i;

                if (testTileEnd.IsAir() || testTileEnd.TileID != 2)
                {
                    break;
                }

                endScanLocX = stumpTileSpot.X + i;
            }

            // For example, matches at distances 0 to 2 but not 3 give columns X-2 to X+2, and a
            // width of 4 × 32 = 128; a single matching tile gives 0, which is raised to 32.
            int detectedWidth = (endScanLocX - startScanLocX) * 32;

            if (detectedWidth < 32)
            {
                detectedWidth = 32;
            }

            this._occupiedTileY = stumpTileSpot.Y;

            float newWidth = this.StumpBaseWidth * (float)(Math.Abs(scale));
            // When the plant would be wider than its ground, the scale is fixed at the ground
            // width over StumpBaseWidth, and growth time is set back so that current over maximum
            // times variation equals that scale. Growth then halts until the ground widens.
            if (newWidth > detectedWidth)
            {
                newWidth = detectedWidth;

                testScale = (float)detectedWidth / (float)this.StumpBaseWidth;

                this._curGrowthTimeMS = testScale * this._maxGrowthTimeMS / this._scaleVariation;

                this._growthHalted = true;
            }
            else
            {
                this._growthHalted = false;
            }

            // Marks the tile columns under the plant, using testScale times the clamped width in
            // tiles on each side. A scale of 0.6 with width 19.2 gives 11.52 / 32, which rounds
            // down to 0, so only the base column is occupied.
            this._occupiedTileStartX = stumpTileSpot.X - (int)((testScale * newWidth) / 32);
            this._occupiedTileEndX = stumpTileSpot.X + (int)((testScale * newWidth) / 32);

            this.SetScale(new Vector2(testScale, testScale));
        }

        /// <summary>
        /// True when every tile in the base's row across the width the plant would have at this
        /// scale is tile ID 2; a null map counts as valid.
        /// </summary>
        private bool IsValidPlacementAtScale(float scale, Map map)
        {
            if (map == null)
            {
                return true;
            }

            float baseWidth = this.StumpBaseWidth * (float)(Math.Abs(scale));

            int startScanLocX = (int)((this.Position.X - baseWidth * 0.5f) / 32f);
            int endScanLocX = (int)((this.Position.X + baseWidth * 0.5f) / 32f);
            int scanLocY = (int)((this.Position.Y + 16f) / 32f);

            for (int scanLoc = startScanLocX; scanLoc <= endScanLocX; scanLoc++)
            {
                Tile testTile = map.GetTileSafe(scanLoc, scanLocY);

                if (testTile.IsAir() || testTile.TileID != 2)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds two temporary debug points at the edges of the base width for the current animator
        /// scale.
        /// </summary>
        private void ShowStumpBounds(float scale)
        {
            float baseWidth = this.StumpBaseWidth * (float)(Math.Abs(this.Animator.Scale.X));

            Graphics.AddTemporaryDrawPoint(new Vector2(this.Position.X - baseWidth * 0.5f, this.Position.Y));
            Graphics.AddTemporaryDrawPoint(new Vector2(this.Position.X + baseWidth * 0.5f, this.Position.Y));
        }

        /// <summary>
        /// True only for tiles in the occupied row from the start column to the end column
        /// inclusive; false until CalcScale has run.
        /// </summary>
        public bool IsTileUnderPlant(int tileX, int tileY)
        {
            if (this._occupiedTileStartX == -1 || this._occupiedTileEndX == -1)
            {
                return false;
            }

            if (tileY != this._occupiedTileY)
            {
                return false;
            }

            if (tileX >= this._occupiedTileStartX && tileX <= this._occupiedTileEndX)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds elapsed seconds to the burn total; after one second of accumulated burning, the
        /// host breaks the trunk toward the damager.
        /// </summary>
        public void Burn(GameTime gameTime, Entity entityDamager)
        {
            this._burnPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);

            if (this._burnPercent >= 1f)
            {
                this._burnPercent = 1f;

                if (NetworkUtils.IsHost)
                {
                    this.Break(entityDamager);
                }
            }
        }

        /// <summary>
        /// Tries 50 random points inside the stump's scaled bounding box and keeps those that are
        /// at least 20 pixels from every kept point and lie on an opaque stump pixel. Each kept
        /// point emits one gib of every bark type.
        /// </summary>
        private void SpawnStumpGibs()
        {
            if (this._stumpSprite != null && this._stumpSpriteData != null)
            {
                float xScale = Math.Abs(this.Animator.Scale.X);
                float yScale = Math.Abs(this.Animator.Scale.X);

                Vector2 upperLeft = new Vector2(this.X - (this._stumpSpriteData.PivotX * this._stumpSprite.Width * xScale),
                    this.Y - (this._stumpSpriteData.PivotY * this._stumpSprite.Height * yScale));

                Vector2 lowerRight = new Vector2(upperLeft.X + this._stumpSprite.Width * xScale, upperLeft.Y + this._stumpSprite.Height * yScale);

                List<Vector2> gibLocations = new List<Vector2>();
                int numTries = 50;
                for (int i = 0; i < numTries; i++)
                {
                    float randX = (float)MathUtils.random.Next((int)upperLeft.X, (int)lowerRight.X);
                    float randY = (float)MathUtils.random.Next((int)upperLeft.Y, (int)lowerRight.Y);
                    Vector2 loc = new Vector2(randX, randY);

                    bool tooClose = false;
                    foreach (Vector2 oldGibLoc in gibLocations)
                    {
                        if (GeomUtils.distance(oldGibLoc, loc) < 20)
                        {
                            tooClose = true;
                            break;
                        }
                    }

                    if(!tooClose && this.IsAtPoint(loc)) 
                    {
                        gibLocations.Add(loc);
                    }
                }

                foreach (Vector2 gibLoc in gibLocations)
                {
                    this.EmitGibs(gibLoc, _gibNames, this._gibAngleRange, this._minGibVelocity, this._maxGibVelocity);
                }
            }
        }

        /// <summary>
        /// Each gib gets an angle spread evenly around zero within the range, a speed between the
        /// two bounds, and a random size from 0.5 to 1. The gibs are added to the map's
        /// below-lighting particles.
        /// </summary>
        protected void EmitGibs(Vector2 emitPoint, List<string> gibNames, float gibAngleRange, float minGibVelocity, float maxGibVelocity)
        {
            foreach (string gibName in gibNames)
            {
                float angle = (float)(0 + (MathUtils.random.NextDouble() * gibAngleRange - gibAngleRange / 2f));

                float diff = (float)(MathUtils.random.NextDouble()) * (maxGibVelocity - minGibVelocity) + minGibVelocity;

                Vector2 velocity = GeomUtils.angleRadToVector(angle) * diff;

                Gib newGib = new Gib(null, emitPoint, velocity, gibName, 5000);
                
                float scale = (float)(MathUtils.random.NextDouble() * 0.5f) + 0.5f;
                newGib.Scale = new Vector2(scale, scale);
                this.Map.BelowLightingManualParticles.Add(newGib);
            }
        }

        /// <summary>
        /// Draws the captured stump first once the trunk has fallen. The animator is drawn after it
        /// unless it is fully faded or playing "stump", so the preload pose never shows. The first
        /// draw of a loaded plant is skipped so IsViable becomes true only after a full update.
        /// </summary>
        public virtual void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (this._drawingStump)
            {
                if (this._stumpSprite != null && this._stumpSpriteData != null)
                {
                    // Moves the stump sprite up by the height times (1 - 2 × pivot Y), scaled by
                    // the animator's Y. A 64-pixel stump with pivot 0.25 is moved up by 32.
                    Vector2 pivotOffset = new Vector2(0, -(this._stumpSprite.Height * (1 - this._stumpSpriteData.PivotY) - (this._stumpSprite.Height * this._stumpSpriteData.PivotY)));
                    pivotOffset *= this.Animator.Scale.Y;
                    SpriterUtils.DrawAtPosition(spriteBatch, this.GetDrawPosition() + pivotOffset, this._stumpSprite, this._stumpSpriteData, this.Animator.Scale);
                }
            }

            if (this.Animator == null || this.Animator.CurrentAnimation == null)
            {
                return;
            }

            if (this._animationAlpha <= 0)
            {
                return;
            }

            if (this._animationAlpha < 1)
            {
                this.Animator.OverrideAlphaThisFrame(this._animationAlpha);
            }

            if (this.Animator.CurrentAnimation.Name != "stump")
            {
                if (this._isFirstDraw)
                {
                    this._isFirstDraw = false;
                    return;
                }

                this._drawnOnce = true;
                this.Animator.Draw(spriteBatch);
            }
            else
            {
                return;
            }
        }

        public void AddAttachedItemData(AttachedItemData attachedItemData)
        {
            this._attachedItemDatas.Add(attachedItemData);
        }

        /// <summary>
        /// Replaces the pending list with the caller's list, which the plant then owns and modifies
        /// as entries are resolved.
        /// </summary>
        public void SetAttachedItemDatas(List<AttachedItemData> attachedItemDatas)
        {
            this._attachedItemDatas = attachedItemDatas;
        }

        public void SetTotalGrownFruit(int totalGrownFruit)
        {
            this._totalFruitGrown = totalGrownFruit;
        }

        public void SetHalted(bool halted, float haltedScale)
        {
            this._growthHalted = halted;
            this._haltedScale = haltedScale;
        }

        public void ClearCharMaps()
        {
            this._queuedCharMapNames.Clear();

            if (this.Animator != null)
            {
                if (this.Animator.SpriteProvider != null)
                {
                    int numCharMaps = this.Animator.SpriteProvider.GetCurrentCharMaps().Count;
                    for (int i = 0; i < numCharMaps; i++)
                    {
                        this.Animator.SpriteProvider.PopCharMap();
                    }
                }
            }
        }

        /// <summary>
        /// Shortcuts that read and write Position's components in place, which works because
        /// Position is a field.
        /// </summary>
        public float X
        {
            get { return this.Position.X; }
            set { this.Position.X = value; }
        }

        public float Y
        {
            get { return this.Position.Y; }
            set { this.Position.Y = value; }
        }

        /// <summary>
        /// Stored as its integer value in saves and network messages, so reordering members changes
        /// what those numbers mean.
        /// </summary>
        public enum FloraState
        {
            NULL,
            GROWING,
            FULLY_GROWN,
            FALLING_LEFT,
            FALLING_RIGHT,
            STUMP
        }

        /// <summary>
        /// Writes the plant's state as attributes on the current element, followed by one CharMap
        /// element per applied or queued map and one AttachedDynamicEntity element per attached
        /// inventory item and per pending attachment. Attributes must come before the child
        /// elements for the XmlWriter to accept them.
        /// </summary>
        public virtual void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartAttribute("TypeID");
            xmlWriter.WriteString(this.TypeID.ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("X");
            xmlWriter.WriteString(this.Position.X.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("Y");
            xmlWriter.WriteString(this.Position.Y.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("CurGrowthTime");
            xmlWriter.WriteString(this._curGrowthTimeMS.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("MaxGrowthTime");
            xmlWriter.WriteString(this._maxGrowthTimeMS.ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("CurHealth");
            xmlWriter.WriteString(this._health.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("CurStumpHealth");
            xmlWriter.WriteString(((int)Math.Ceiling(this._stumpHealth)).ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("FillFruitTries");
            xmlWriter.WriteString(this._fillFruitTries.ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("ScaleVariation");
            xmlWriter.WriteString(this._scaleVariation.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("IsFlipped");
            xmlWriter.WriteString(this.IsFlipped.ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("IsBroken");
            xmlWriter.WriteString(this.IsBroken.ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("LastUpdateTicks");
            xmlWriter.WriteString(this._lastUpdateTime.Ticks.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("FloraTypeIndex");
            xmlWriter.WriteString(this._floraTypeIndex.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("TotalFruitGrown");
            xmlWriter.WriteString(this._totalFruitGrown.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();

            if (this.Animator != null)
            {
                if (this.Animator.SpriteProvider != null)
                {
                    foreach (SpriterCharacterMap charMap in this.Animator.SpriteProvider.GetCurrentCharMaps())
                    {
                        xmlWriter.WriteStartElement("CharMap");

                        xmlWriter.WriteStartAttribute("Name");
                        xmlWriter.WriteString(charMap.Name);
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteEndElement();
                    }

                    foreach (string charMap in this._queuedCharMapNames)
                    {
                        xmlWriter.WriteStartElement("CharMap");

                        xmlWriter.WriteStartAttribute("Name");
                        xmlWriter.WriteString(charMap);
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteEndElement();
                    }
                }
            }

            // A dictionary's Keys and Values enumerate in the same order, so index i of the two
            // arrays refers to the same attachment.
            SpriterBoneData[] data = this._spriterAttachedDynamicEntityBoneDict.Values.ToArray();
            DynamicEntity[] dynEnts = this._spriterAttachedDynamicEntityBoneDict.Keys.ToArray();

            int num = data.Length;

            if (num > 0)
            {
                for (int i = 0; i < num; i++)
                {
                    SpriterBoneData boneData = data[i];

                    InventoryItem inventoryItem = dynEnts[i] as InventoryItem;
                    if (inventoryItem != null)
                    {
                        xmlWriter.WriteStartElement("AttachedDynamicEntity");

                        xmlWriter.WriteStartAttribute("GUID");
                        xmlWriter.WriteString(inventoryItem.InventoryItemGuid.ToString());
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteStartAttribute("DiffPosX");
                        xmlWriter.WriteString(inventoryItem._diffPos.X.ToString(CultureInfo.InvariantCulture));
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteStartAttribute("DiffPosY");
                        xmlWriter.WriteString(inventoryItem._diffPos.Y.ToString(CultureInfo.InvariantCulture));
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteStartAttribute("DiffAngle");
                        xmlWriter.WriteString(inventoryItem._diffAngle.ToString(CultureInfo.InvariantCulture));
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteStartAttribute("BoneName");
                        xmlWriter.WriteString(boneData.BoneName);
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteEndElement();
                    }
                }
            }

            int num2 = this._attachedItemDatas.Count;

            if (num2 > 0)
            {
                for (int i = 0; i < num2; i++)
                {
                    AttachedItemData attachedItemData = this._attachedItemDatas[i];

                    xmlWriter.WriteStartElement("AttachedDynamicEntity");

                    xmlWriter.WriteStartAttribute("GUID");
                    xmlWriter.WriteString(attachedItemData.InventoryItemGuid.ToString());
                    xmlWriter.WriteEndAttribute();

                    xmlWriter.WriteStartAttribute("DiffPosX");
                    xmlWriter.WriteString(attachedItemData.DiffPos.X.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndAttribute();

                    xmlWriter.WriteStartAttribute("DiffPosY");
                    xmlWriter.WriteString(attachedItemData.DiffPos.Y.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndAttribute();

                    xmlWriter.WriteStartAttribute("DiffAngle");
                    xmlWriter.WriteString(attachedItemData.DiffAngle.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndAttribute();

                    xmlWriter.WriteStartAttribute("BoneName");
                    xmlWriter.WriteString(attachedItemData.BoneName);
                    xmlWriter.WriteEndAttribute();

                    xmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Rebuilds a saved plant. TypeID, X, Y, CurGrowthTime and MaxGrowthTime must be present;
        /// every other attribute has a default, and a missing FloraState gives GROWING. The plant
        /// may not have an animator yet, so character maps and the state's animation are queued and
        /// applied on its first Update.
        /// </summary>
        public static SpriterPlant DeserializeFlora(Map map, XElement floraXMLData)
        {
            int typeID = int.Parse(floraXMLData.Attribute("TypeID").Value, CultureInfo.InvariantCulture);
            float x = float.Parse(floraXMLData.Attribute("X").Value, CultureInfo.InvariantCulture);
            float y = float.Parse(floraXMLData.Attribute("Y").Value, CultureInfo.InvariantCulture);

            float curGrowthTime = float.Parse(floraXMLData.Attribute("CurGrowthTime").Value, CultureInfo.InvariantCulture);
            int maxGrowthTime = int.Parse(floraXMLData.Attribute("MaxGrowthTime").Value, CultureInfo.InvariantCulture);

            FloraState floraState = FloraState.GROWING;
            if (floraXMLData.Attribute("FloraState") != null)
            {
                floraState = (FloraState)int.Parse(floraXMLData.Attribute("FloraState").Value, CultureInfo.InvariantCulture);
            }

            int fillFruitTries = 0;
            if (floraXMLData.Attribute("FillFruitTries") != null)
            {
                fillFruitTries = int.Parse(floraXMLData.Attribute("FillFruitTries").Value, CultureInfo.InvariantCulture);
            }

            float scaleVariation = 1f;
            if (floraXMLData.Attribute("ScaleVariation") != null)
            {
                scaleVariation = float.Parse(floraXMLData.Attribute("ScaleVariation").Value, CultureInfo.InvariantCulture);
            }
            List<AttachedItemData> attachedItemDatas = new List<AttachedItemData>();
            foreach (XElement attachedItemData in floraXMLData.Descendants("AttachedDynamicEntity"))
            {
                Guid itemGuid = Guid.Parse(attachedItemData.Attribute("GUID").Value);
                Vector2 diffPos = new Vector2(float.Parse(attachedItemData.Attribute("DiffPosX").Value, CultureInfo.InvariantCulture),
                                              float.Parse(attachedItemData.Attribute("DiffPosY").Value, CultureInfo.InvariantCulture));
                float diffAngle = float.Parse(attachedItemData.Attribute("DiffAngle").Value, CultureInfo.InvariantCulture);
                string boneName = attachedItemData.Attribute("BoneName").Value;

                AttachedItemData data = new AttachedItemData(itemGuid, diffPos, diffAngle, boneName);
                attachedItemDatas.Add(data);
            }

            int floraTypeIndex = -1;
            if (floraXMLData.Attribute("FloraTypeIndex") != null)
            {
                floraTypeIndex = int.Parse(floraXMLData.Attribute("FloraTypeIndex").Value, CultureInfo.InvariantCulture);
            }

            int totalGrownFruit = 0;
            if (floraXMLData.Attribute("TotalFruitGrown") != null)
            {
                totalGrownFruit = int.Parse(floraXMLData.Attribute("TotalFruitGrown").Value, CultureInfo.InvariantCulture);
            }

            SpriterPlant spriterPlant = Config.GetNewLoadedFlora(typeID, floraTypeIndex);

            // Removes the randomly chosen maps given to the new instance so only the saved maps
            // remain; maps are applied by name and queued when the animator is missing.
            spriterPlant.ClearCharMaps();
            foreach (XElement charMap in floraXMLData.Descendants("CharMap"))
            {
                string charMapName = charMap.Attribute("Name").Value;
                spriterPlant.ApplyCharMap(spriterPlant.Animator, charMapName);
            }

            int health = spriterPlant.MaxHealth;
            if (floraXMLData.Attribute("CurHealth") != null)
            {
                // Rounds fractional saved health up, so 2.5 restores as 3.
                health = (int)Math.Ceiling(float.Parse(floraXMLData.Attribute("CurHealth").Value, CultureInfo.InvariantCulture));
            }

            int stumpHealth = spriterPlant.MaxStumpHealth;
            if (floraXMLData.Attribute("CurStumpHealth") != null)
            {
                stumpHealth = int.Parse(floraXMLData.Attribute("CurStumpHealth").Value, CultureInfo.InvariantCulture);
            }

            bool flipped = false;
            if (floraXMLData.Attribute("IsFlipped") != null)
            {
                flipped = bool.Parse(floraXMLData.Attribute("IsFlipped").Value);
            }

            bool isBroken = false;
            if (floraXMLData.Attribute("IsBroken") != null)
            {
                isBroken = bool.Parse(floraXMLData.Attribute("IsBroken").Value);
            }

            DateTime lastUpdateTime = DateTime.Now;
            if (floraXMLData.Attribute("LastUpdateTicks") != null)
            {
                lastUpdateTime = new DateTime(long.Parse(floraXMLData.Attribute("LastUpdateTicks").Value, CultureInfo.InvariantCulture));
            }
            spriterPlant.SetLastUpdateTime(lastUpdateTime);

            spriterPlant.SetHealth(health);
            spriterPlant.SetStumpHealth(stumpHealth);
            spriterPlant.FillFruits(fillFruitTries);
            spriterPlant.SetScaleVariation(scaleVariation);
            spriterPlant.SetFlipped(flipped);

            spriterPlant.IsBroken = isBroken;

            spriterPlant.Position = new Vector2(x, y);
            // The position must be set before CalcScale, and the maximum growth time before it as
            // well, since the scale is computed from the saved growth ratio and the ground under
            // the restored position.
            spriterPlant.SetFloraState(floraState);
            spriterPlant.SetGrowthTime(curGrowthTime);
            spriterPlant.SetMaxGrowthTime(maxGrowthTime);
            spriterPlant.CalcScale(map);
            spriterPlant.SetAttachedItemDatas(attachedItemDatas);
            spriterPlant.SetTotalGrownFruit(totalGrownFruit);

            return spriterPlant;
        }

        /// <summary>
        /// Sends the full plant state to a peer in a fixed order that NetworkDeserialize reads back
        /// field by field: type and variant, character maps, position, growth, state, ID, size,
        /// flags, current animation and attachments. Any change here must be mirrored there.
        /// </summary>
        public void NetworkSerialize(BinaryWriter outmsg)
        {
            outmsg.Write(this.TypeID);

            if (this.FloraType != null)
            {
                outmsg.Write(true);
                outmsg.Write(this._floraTypeIndex);
            }
            else
            {
                outmsg.Write(false);
            }

            if ((this.Animator != null && this.Animator.SpriteProvider != null))
            {
                Stack<SpriterCharacterMap> curCharMapStack = this.Animator.SpriteProvider.GetCurrentCharMaps();
                // The count covers both the maps on the stack and the queued names, since both
                // lists are written below.
                int curCharMapCount = curCharMapStack.Count + this._queuedCharMapNames.Count;

                outmsg.Write(curCharMapCount);

                foreach (SpriterCharacterMap charMap in curCharMapStack)
                {
                    outmsg.Write(charMap.Name);
                }

                foreach (string charMapName in this._queuedCharMapNames)
                {
                    outmsg.Write(charMapName);
                }
            }
            else
            {
                outmsg.Write(0);
            }

            outmsg.Write(this.X);
            outmsg.Write(this.Y);

            outmsg.Write(this._curGrowthTimeMS);
            outmsg.Write(this._maxGrowthTimeMS);

            outmsg.Write((int)this.CurFloraState);

            outmsg.Write(this.ID);

            outmsg.Write(this._scaleVariation);

            outmsg.Write(this.IsFlipped);

            outmsg.Write(this.IsBroken);

            // Prefers the animation actually playing, then falls back to the queued name; a flag
            // precedes the string so null can be encoded.
            string currentAnimationName = this._queuedAnimationName;
            if ((this.Animator != null && this.Animator.CurrentAnimation != null))
            {
                currentAnimationName = this.Animator.CurrentAnimation.Name;
            }

            if (currentAnimationName == null)
            {
                outmsg.Write(false);
            }
            else
            {
                outmsg.Write(true);
                outmsg.Write(currentAnimationName);
            }

            NetworkSerializeAttachments(outmsg);
        }

        /// <summary>
        /// Builds a plant from a host message in the field order written by NetworkSerialize.
        /// Without flora types, variant index 0 is requested.
        /// </summary>
        public static SpriterPlant NetworkDeserialize(BinaryReader inmsg)
        {
            int typeID = inmsg.ReadInt32();
            bool usesFloraTypes = inmsg.ReadBoolean();

            SpriterPlant returnPlant;
            int floraTypeIndex = -1;
            if (usesFloraTypes)
            {
                floraTypeIndex = inmsg.ReadInt32();
                returnPlant = Config.GetNewLoadedFlora(typeID, floraTypeIndex);
            }
            else
            {
                returnPlant = Config.GetNewLoadedFlora(typeID, 0);
            }

            returnPlant.ClearCharMaps();

            int numCharMaps = inmsg.ReadInt32();
            if (numCharMaps > 0)
            {
                for (int i = 0; i < numCharMaps; i++)
                {
                    string charMapName = inmsg.ReadString();
                    returnPlant.ApplyCharMap(returnPlant.Animator, charMapName);
                }
            }

            float x = inmsg.ReadSingle();
            float y = inmsg.ReadSingle();
            returnPlant.Position = new Vector2(x, y);

            double curGrowthTime = inmsg.ReadDouble();
            int maxGrowthTime = inmsg.ReadInt32();
            returnPlant.SetGrowthTime(curGrowthTime);
            returnPlant.SetMaxGrowthTime(maxGrowthTime);

            FloraState floraState = (FloraState)inmsg.ReadInt32();
            int id = inmsg.ReadInt32();

            float scaleVariation = inmsg.ReadSingle();
            returnPlant.SetScaleVariation(scaleVariation);

            bool flipped = inmsg.ReadBoolean();
            returnPlant.SetFlipped(flipped);

            bool isBroken = inmsg.ReadBoolean();
            returnPlant.IsBroken = isBroken;

            bool hasCurAnimName = inmsg.ReadBoolean();
            string currentAnimationName = null;
            if (hasCurAnimName)
            {
                currentAnimationName = inmsg.ReadString();
            }

            // The state is applied before the sent animation, so a specific animation such as a
            // shake overrides the state's default. When the animator has not loaded, the later
            // request replaces the earlier one in the single queued-animation slot.
            returnPlant.SetFloraState(floraState);

            if (currentAnimationName != null)
            {
                returnPlant.PlayAnimation(currentAnimationName);
            }

            returnPlant.ID = id;

            returnPlant.NetworkDeserializeAttachments(inmsg);

            return returnPlant;
        }

        /// <summary>
        /// Counts qualifying attachments in a first pass so the count can be written before the
        /// entries. Each entry is then written as a 16-byte GUID, the X and Y offsets, the angle
        /// and the bone name.
        /// </summary>
        private void NetworkSerializeAttachments(BinaryWriter outmsg)
        {
            SpriterBoneData[] data = this._spriterAttachedDynamicEntityBoneDict.Values.ToArray();
            DynamicEntity[] dynEnts = this._spriterAttachedDynamicEntityBoneDict.Keys.ToArray();

            int num = 0;
            for (int i = 0; i < dynEnts.Length; i++)
            {
                InventoryItem inventoryItem = dynEnts[i] as InventoryItem;
                if (inventoryItem != null)
                {
                    if (data[i].BoneName != null)
                    {
                        num++;
                    }
                }
            }

            outmsg.Write(num);
            if (num > 0)
            {
                for (int i = 0; i < dynEnts.Length; i++)
                {
                    SpriterBoneData boneData = data[i];

                    InventoryItem inventoryItem = dynEnts[i] as InventoryItem;
                    if (inventoryItem != null)
                    {
                        if (data[i].BoneName != null)
                        {
                            outmsg.Write(inventoryItem.InventoryItemGuid.ToByteArray());
                            outmsg.Write(inventoryItem._diffPos.X);
                            outmsg.Write(inventoryItem._diffPos.Y);
                            outmsg.Write(inventoryItem._diffAngle);
                            outmsg.Write(boneData.BoneName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the entries into a new pending list that HandleCatchingGrownItems binds later. A
        /// count of zero leaves the existing pending list unchanged.
        /// </summary>
        private void NetworkDeserializeAttachments(BinaryReader inmsg)
        {
            int length = inmsg.ReadInt32();
            if (length > 0)
            {
                List<AttachedItemData> attachedItemDatas = new List<AttachedItemData>();
                for (int i = 0; i < length; i++)
                {
                    Guid guid = new Guid(inmsg.ReadBytes(16));
                    float diffX = inmsg.ReadSingle();
                    float diffY = inmsg.ReadSingle();
                    float diffAngle = inmsg.ReadSingle();
                    string boneName = inmsg.ReadString();
                    AttachedItemData data = new AttachedItemData(guid, new Vector2(diffX, diffY), diffAngle, boneName);
                    attachedItemDatas.Add(data);
                }
                this.SetAttachedItemDatas(attachedItemDatas);
            }
        }

        /// <summary>
        /// Periodic sync of growth, animation progress and attachments, preceded by a flag that is
        /// false when nothing is playing.
        /// </summary>
        public void NetworkSerializeUpdate(BinaryWriter binWriter)
        {
            if ((this.Animator != null && this.Animator.CurrentAnimation != null))
            {
                binWriter.Write(true);

                binWriter.Write(this._curGrowthTimeMS);
                binWriter.Write(this._maxGrowthTimeMS);

                binWriter.Write(this.Animator.Progress);

                this.NetworkSerializeAttachments(binWriter);
            }
            else
            {
                binWriter.Write(false);
            }
        }

        /// <summary>
        /// Reads every field whenever the flag is set, even without a playing animation, so the
        /// stream stays aligned; the progress value is then discarded.
        /// </summary>
        public void NetworkDeserializeUpdate(BinaryReader inmsg)
        {
            bool doValues = inmsg.ReadBoolean();
            if (doValues)
            {
                this.SetGrowthTime(inmsg.ReadDouble());
                this.SetMaxGrowthTime(inmsg.ReadInt32());

                float progress = inmsg.ReadSingle();
                if ((this.Animator != null && this.Animator.CurrentAnimation != null))
                {
                    this.Animator.Progress = progress;
                }

                this.NetworkDeserializeAttachments(inmsg);
            }
        }
    }
}
