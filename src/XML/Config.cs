/*
 * Loads the game's static content tables once per launch and keeps them in static collections that
 * the rest of the game queries. LoadData runs a fixed sequence: JSON player and world configs,
 * then the TSV and CSV balance sheets and the XML files for containers, weapons, tiles, biomes,
 * music, dialogue and smelting, then tile prefabs and blueprints, then JSON vanilla and mod
 * content through JSONHandler, and last the XML recipes and armor. Many loaders put each parsed
 * row or element into a dictionary with Add, where a repeated key throws. Later steps read what
 * earlier ones stored: bushes resolve trunk and leaf-cluster IDs, and recipes extend the shared
 * crafting category list. The getters at the end return either the stored shared object or a fresh
 * clone for callers that will change it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SignsOfLife.Entities.Items.Consumables.Potions;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;
using SignsOfLife.Flora;
using SignsOfLife.Particles;
using SignsOfLife.Entities.StatusEffects;
using System.IO.Compression;
using SignsOfLife.Utils;
using SignsOfLife.Crafting;
using SignsOfLife.Dialogue;
using SignsOfLife.Steam;
using SignsOfLife.Entities;
using SignsOfLife.ConfigFiles;
using SignsOfLife.IO;
using SignsOfLife.Entities.Items.Armor.SetBonuses;
using SignsOfLife.Network;
using SignsOfLife.Background;
using SignsOfLife.States;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Tiles;
using SignsOfLife.Audio;
using SignsOfLife.Types;

namespace SignsOfLife.XML
{
    /// <summary>
    /// Handle all typles of XML configurations
    /// </summary>
    class Config
    {
        //Paths for each of the different configuration files
        private const string ContainerDataPath = "Content/XML/ContainerGumpData.xml";
        private const string ArmorSetDataPath = "Content/XML/ArmorSetData.xml";
        private const string WeaponDataPath = "Content/XML/WeaponData.xml";
        private const string TileDataPath = "Content/XML/TileData.xml";
        private const string BiomeDataPath = "Content/XML/BiomeData.xml";
        private const string MusicDataPath = "Content/XML/MusicData.xml";
        private const string RecentUpdatesDataPath = "Content/XML/recentUpdates.xml";
        /// <summary>
        /// Unlike the paths opened through TitleContainer, LoadData passes this one to
        /// LoadRecipeData, which resolves it with Path.GetFullPath, so it depends on the process's
        /// current working directory.
        /// </summary>
        private const string RecipeDataPath = "Content/XML/RecipeData.xml";
        /// <summary>
        /// Read lazily by GetBlueprints through Path.GetFullPath; when the file is missing the
        /// blueprint list stays empty.
        /// </summary>
        private const string BlueprintDataPath = "Content/XML/BlueprintData.xml";
        private const string DialogueDataPath = "Content/XML/DialogueData.xml";
        private const string DatapadTextDataPath = "Content/XML/DatapadTextData.xml";
        private const string SmeltingDataPath = "Content/XML/SmeltingRecipes.xml";
        /// <summary>
        /// Loaded by LoadSalvageRecipeData with XDocument.Load on this relative path, so it is
        /// resolved against the current working directory rather than through TitleContainer.
        /// </summary>
        private const string SalvageRecipeDataPath = "Content/XML/SalvageRecipeData.xml";
        private const string CookingRecipeDataPath = "Content/XML/CookingRecipes.xml";
        private const string StaticPrefabDataPath = "Content/XML/StaticPrefabData.xml";
        private const string InventoryItemDataPath = "Content/XML/InventoryItemData.xml";
        private const string NewBiomeDataPath = "Content/XML/NewBiomeData.xml";

        /// <summary>
        /// Both JSON config paths are made absolute with Path.GetFullPath in LoadConfigs, and a
        /// failed load there throws instead of falling back to defaults.
        /// </summary>
        private const string DEFAULT_PLAYERCONFIG_PATH = "Content/Config/playerConfig.json";
        private const string DEFAULT_WORLDCONFIG_PATH = "Content/Config/worldConfig.json";

        /// <summary>
        /// Content names without file extensions, passed to ContentHandler.GetTexture and
        /// ContentHandler.GetCompiledRectangle by the bush and tree loaders.
        /// </summary>
        private static string _bushSpriteSheetPath = "SpriteSheets/Biomes/bushSpriteSheet";
        private static string _bushSpriteSheetMapPath = "SpriteSheets/Biomes/bushSpriteSheetMap";

        /// <summary>
        /// Keyed by each container's name element; GetContainerConfigData indexes it directly, so
        /// an unknown name throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, ContainerConfigData> _containerConfigDictionary = new Dictionary<string, ContainerConfigData>();
        /// <summary>
        /// Filled by the first pass of LoadArmorSetData; the second pass appends each armor piece
        /// to the ArmorSetPieces list of the set it names.
        /// </summary>
        private static Dictionary<string, ArmorSetData> _armorSetConfigDictionary = new Dictionary<string, ArmorSetData>();
        /// <summary>
        /// Armor piece data keyed by the piece's name element; a piece whose parse fails is logged
        /// and left out.
        /// </summary>
        private static Dictionary<string, ArmorPieceData> _armorPieceConfigDictionary = new Dictionary<string, ArmorPieceData>();
        private static Dictionary<int, ArmorPieceData> _armorPieceConfigDictionaryById = new Dictionary<int, ArmorPieceData>();
        /// <summary>
        /// Melee weapon data keyed by the name attribute of each meleeWeapon element in the weapon
        /// XML.
        /// </summary>
        private static Dictionary<string, MeleeWeaponData> _meleeWeaponConfigDictionary = new Dictionary<string, MeleeWeaponData>();
        /// <summary>
        /// Gun data from the ranged weapon sheet; each GunData object is stored in this name
        /// dictionary and in the ID dictionary below, so both lookups return the same instance.
        /// </summary>
        private static Dictionary<string, GunData> _gunConfigDictionaryByName = new Dictionary<string, GunData>();
        private static Dictionary<int, GunData> _gunConfigDictionaryByID = new Dictionary<int, GunData>();
        /// <summary>
        /// TileData by tile ID. Besides the tiles from the XML it holds remapped IDs that point at
        /// another tile's object and a placeholder entry at ID 999; LoadTileData copies it into
        /// _tileConfigArray.
        /// </summary>
        private static Dictionary<int, TileData> _tileConfigDictionary = new Dictionary<int, TileData>();
        /// <summary>
        /// TileData keyed by the upper-cased tile name; when two tiles share a name the first one
        /// loaded keeps the key.
        /// </summary>
        private static Dictionary<string, TileData> _tileDataByTileNameDictionary = new Dictionary<string, TileData>();
        /// <summary>
        /// Biomes from the older element-based biome file, keyed by name and read by
        /// GetBiomeConfigData.
        /// </summary>
        private static Dictionary<string, BiomeData> _biomeConfigDictionary = new Dictionary<string, BiomeData>();
        private static Dictionary<string, ProjectileData> _projectileConfigDictionary = new Dictionary<string, ProjectileData>();
        /// <summary>
        /// Background object types keyed by image name. LoadBiomeData adds ground scatters with
        /// Add, and LoadBiomeBackgroundObjects adds parallax items only for names not yet present.
        /// </summary>
        private static Dictionary<string, BackgroundObjectType> _backgroundObjectConfigDictionary = new Dictionary<string, BackgroundObjectType>();
        /// <summary>
        /// All recipes in load order. The recipe loaders keep this list and _recipeByNameDict in
        /// step so a name appears only once, with a later definition replacing the earlier one.
        /// </summary>
        private static List<Recipe> _recipes = new List<Recipe>();
        /// <summary>
        /// Left null until the first call to GetBlueprints, which builds and caches the list.
        /// </summary>
        private static List<Blueprint> _blueprints;
        private static Dictionary<int, DialogueData> _dialogueDataDictionary = new Dictionary<int, DialogueData>();
        /// <summary>
        /// Trunk and leaf-cluster data keyed by ID. LoadBushes fills both before it reads the bush
        /// elements, which resolve their trunk and leaf-cluster references through these
        /// dictionaries.
        /// </summary>
        private static Dictionary<int, BushTrunkData> _bushTrunkDataDictionary = new Dictionary<int, BushTrunkData>();
        private static Dictionary<int, BushLeafClusterData> _bushLeafClusterDataDictionary = new Dictionary<int, BushLeafClusterData>();
        private static Dictionary<int, DatapadTextData> _datapadTextDataByIDDict = new Dictionary<int, DatapadTextData>();
        private static Dictionary<string, BiomeData> _newBiomeConfigDictionary = new Dictionary<string, BiomeData>();
        /// <summary>
        /// Maps an image name to the biome sprite sheet texture it comes from; the biome helpers
        /// register a name only if it is absent, so the first biome that uses an image decides its
        /// texture.
        /// </summary>
        public static Dictionary<string, Texture2D> _backgroundObjectName2Texture = new Dictionary<string, Texture2D>();

        /// <summary>
        /// TileData indexed directly by tile ID, with null in slots that no tile uses; built at the
        /// end of LoadTileData and grown by AddTileConfig.
        /// </summary>
        public static List<TileData> _tileConfigArray;

        /// <summary>
        /// Smelting recipes in file order, with a second index by recipe ID; LoadSmeltingData
        /// appends to both without clearing them first.
        /// </summary>
        public static List<SmeltingRecipe> SmeltingRecipes = new List<SmeltingRecipe>();
        public static Dictionary<int, SmeltingRecipe> SmeltingRecipesByID = new Dictionary<int, SmeltingRecipe>();

        /// <summary>
        /// Cooking recipes reuse the SmeltingRecipe type and are kept apart from the smelting ones
        /// in these two collections.
        /// </summary>
        public static List<SmeltingRecipe> CookingRecipes = new List<SmeltingRecipe>();
        public static Dictionary<int, SmeltingRecipe> CookingRecipesByID = new Dictionary<int, SmeltingRecipe>();

        /// <summary>
        /// Null until LoadSalvageRecipeData runs; it then maps an item ID to the salvage recipe
        /// that item breaks down into.
        /// </summary>
        public static Dictionary<int, SalvageRecipe> ItemIDToSalvageRecipeDict;

        /// <summary>
        /// Prefabs from the Slate and Limestone content folders, filled by the public
        /// LoadTilePrefabs.
        /// </summary>
        public static List<TilePrefab> SlatePrefabs = new List<TilePrefab>();
        public static List<TilePrefab> LimestonePrefabs = new List<TilePrefab>();

        /// <summary>
        /// These loaded-data dictionaries stay null until InitializeLoadedDataDictionaries assigns
        /// empty ones; the clone and lookup getters near the end of the class read them.
        /// </summary>
        public static Dictionary<int, StaticPrefab> _dataStaticPrefabByID;
        public static Dictionary<string, StaticPrefab> _dataStaticPrefabByName;
        public static Dictionary<string, FluidType> _dataFluidByName;
        public static Dictionary<string, StatusEffect> _dataStatusEffectByName;
        public static Dictionary<StatusEffectType, StatusEffect> _dataStatusEffectByType;
        public static Dictionary<int, SpriterPlant> _dataSpriterPlantByTypeID;
        public static Dictionary<int, LoadedProjectile> _dataProjectileByTypeID;
        public static Dictionary<int, FloraType> _dataFloraTypeByTypeID;
        public static Dictionary<int, SpriterFX> _dataSpriterFXByTypeID;
        public static Dictionary<int, InventoryItem> _dataInventoryItemByID;

        /// <summary>
        /// Tile blueprints keyed by the name attribute of each blueprint file's first blueprint
        /// element.
        /// </summary>
        private static Dictionary<string, TileBlueprint> _tileBlueprints = new Dictionary<string, TileBlueprint>();

        private static bool _ranOnce = false; //just to make sure this really only loads once per game launch

        /// <summary>
        /// Name-to-recipe index kept in step with _recipes; a recipe with an existing name replaces
        /// the entry here.
        /// </summary>
        public static Dictionary<string, Recipe> _recipeByNameDict = new Dictionary<string, Recipe>();
        /// <summary>
        /// Surname pool filled from the comma-separated surname file by LoadSurnames.
        /// </summary>
        public static List<string> CommonSurnames = new List<string>();

        /// <summary>
        /// Replaces each loaded-data dictionary with a new empty one, dropping anything loaded
        /// before. InitializeLoadedData calls it before JSON content loads, and until it has run
        /// the getters that read these dictionaries hit null fields.
        /// </summary>
        public static void InitializeLoadedDataDictionaries()
        {
            _dataStaticPrefabByID = new Dictionary<int, StaticPrefab>();
            _dataStaticPrefabByName = new Dictionary<string, StaticPrefab>();
            _dataFluidByName = new Dictionary<string, FluidType>();
            _dataStatusEffectByName = new Dictionary<string, StatusEffect>();
            _dataStatusEffectByType = new Dictionary<StatusEffectType, StatusEffect>();
            _dataSpriterPlantByTypeID = new Dictionary<int, SpriterPlant>();
            _dataProjectileByTypeID = new Dictionary<int, LoadedProjectile>();
            _dataFloraTypeByTypeID = new Dictionary<int, FloraType>();
            _dataSpriterFXByTypeID = new Dictionary<int, SpriterFX>();
            _dataInventoryItemByID = new Dictionary<int, InventoryItem>();
        }

        /// <summary>
        /// Entry point for content loading. The order of calls matters: configs and inventory item
        /// data come first, then the non-JSON tables, then prefabs and blueprints, then JSON
        /// content, armor and recipes, with loading-bar updates between the stages.
        /// </summary>
        public static void LoadData(ContentManager contentManager)
        {
            Logger.WriteLine("Config LoadData");

            //just to make sure this really only loads once per game launch
            if (_ranOnce) return;
            // The flag is set before any loader runs, so later calls return without reloading,
            // even when the first call stopped part way.
            _ranOnce = true;

            // The start time is kept only to log the total load duration at the end.
            DateTime start = DateTime.Now;

            //This is a special text line that will stay on the loading bar that i insert directly into the status lines
            LaunchLoadState.AddLoadingTextLine("Loading Base Game Content", "lbc", false);
            // The "initContent" loading line moves through 40, 50, 90, 95 and 99 percent in this
            // method, with InitializeLoadedData adding 60, 80 and 85 in between.
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 40);

            //NOTE: These configs are used while loading json data, so they have to get loaded first
            LoadConfigs();
            // Surnames are read from a CSV file through TitleContainer; they need nothing else
            // from this class, so their place in the order is free.
            LoadSurnames(); //these are used in ssb
            LoadInventoryItemData(); //can be used in loading

            //load data that is not json templates (still in XML format)
            LoadCombatBalanceData();
            // Help text is loaded here, between the creature and projectile balance sheets; each
            // of these table loaders clears its own dictionary before filling it.
            LoadHelpData();
            LoadProjectileBalanceData();
            LoadArrowBalanceData();
            LoadMeleeWeaponBalanceData();
            LoadContainerData();
            LoadWeaponData();
            LoadTileData();
            // LoadBiomeData must stay before LoadNewBiomeData: it adds ground scatters to
            // _backgroundObjectConfigDictionary with Add, while the newer loader skips names
            // already present. Reversing them would make the Add throw on any image name the newer
            // file had already registered.
            LoadBiomeData();
            LoadNewBiomeData();
            LoadRecentUpdatesData();
            LoadMusicData();
            LoadDialogueData();
            LoadDatapadTextData();
            // Smelting and cooking recipes are added to public lists that are never cleared here,
            // which is one more reason the _ranOnce guard keeps LoadData from running twice.
            LoadSmeltingData();
            LoadCookingData();

            //load tileprefabs and blueprints, these are category 5 XML formats
            LoadTilePrefabs(contentManager);
            // Blueprint files refer to tile prefab files that LoadTilePrefabFromPath reads, so
            // this step builds Tile objects through TileHandler just as the prefab step above
            // does.
            LoadTileBlueprints(contentManager);

            // Marks the end of the non-JSON tables on the shared loading line before JSON content
            // starts.
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 50);

            //Initialize the json template and recipe dictionaries
            InitializeLoadedData();

            //load armor sets, pieces etc, new format that is not json templates
            LoadArmorSetData();

            //x load recipe data from the template directory
            LoadRecipeData(RecipeDataPath);

            //x load the various json templates
            JSONHandler.LoadRecipes();

            // Armor, XML recipes and JSON recipes are all loaded by this point.
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 90);

            Logger.WriteLine("Finished Loading Runtime Content");

            // Progress moves on again before the crafting categories are sorted.
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 95);

            //Sort crafting categoires
            CraftingWindow.AllCategories.Sort();

            //print the time it took to do this
            TimeSpan timeToLoad = DateTime.Now - start;
            // TotalSeconds is a fractional value, so a load of 2.5 seconds logs as "2.5 seconds".
            Logger.WriteLine(@"Time to load config files: " + timeToLoad.TotalSeconds + " seconds");

            // Progress stops at 99 here; this method does not set 100 on the line.
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 99);
        }

        /// <summary>
        /// Prepares the JSON and Lua pipeline and then loads vanilla JSON content followed by mod
        /// content. Vanilla failures propagate to the caller, while mod failures are caught and
        /// logged so vanilla content still loads.
        /// </summary>
        public static void InitializeLoadedData()
        {
            InitializeLoadedDataDictionaries();
            
            // A fresh list means recipe paths from an earlier call are dropped before any JSON
            // directory is read.
            JSONHandler._recipePaths = new List<string>();
            LuaHandler.Initialize();

            LaunchLoadState.SetLoadingTextLinePercent("initContent", 60);

            // The list is created only if missing, so categories added earlier stay.
            // LoadRecipeData and LoadItemData call Contains and Add on it, so it has to be
            // non-null before either runs.
            if (CraftingWindow.AllCategories == null)
                CraftingWindow.AllCategories = new List<string>();

            Logger.WriteLine("Loading Runtime Content");
            // Runs outside the try block, so an exception while loading vanilla JSON escapes this
            // method and LoadData.
            LoadJSONVanillaContent();

            //complete load the lbc line
            LaunchLoadState.FinishTextLine("lbc");
            
            //this will be for the "loading " tect line progress
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 80);

            //Load mods
            try
            {
                // A separate loading line is opened for mods so their progress shows apart from
                // the base content line.
                LaunchLoadState.AddLoadingTextLine("Loading Mod Content", "lmc", false);

                // Loose mod folders are loaded first, then the extracted zip archives; see
                // LoadJSONMods.
                LoadJSONMods();

                //complete load the lmc line
                LaunchLoadState.FinishTextLine("lmc");
            }
            catch(Exception e)
            {
                // The mod line is closed on failure too, so the loading screen does not stay on an
                // unfinished mod line.
                LaunchLoadState.FinishTextLine("lmc");
                Logger.WriteLine("Failed to load mods: " + e.ToString());
            }

            // Progress is set after the try block, so it moves on whether or not mods loaded.
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 85);
        }

        /// <summary>
        /// Reads the surname file line by line and adds every comma-separated piece to
        /// CommonSurnames.
        /// </summary>
        public static void LoadSurnames()
        {
            // Clearing first keeps a second call from adding the same surnames twice.
            CommonSurnames.Clear();
            using (Stream fileStream = TitleContainer.OpenStream("Content/CSV/commonSurnames.csv"))
            {
                string currentLine;
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    while((currentLine = streamReader.ReadLine()) != null)
                    {
                        // Each line may hold several names: "Smith,Jones" adds two entries, and a
                        // trailing comma as in "Smith," adds "Smith" and an empty string.
                        string[] names = currentLine.Split(',');
                        foreach(string s in names)
                        {
                            CommonSurnames.Add(s);
                        }
                    }

                    streamReader.Close();
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// Loads the default player and world configs from JSON into the static PlayerConfig and
        /// WorldConfig fields. Either file failing to load throws, which stops LoadData.
        /// </summary>
        public static void LoadConfigs()
        {
            //Load PlayerConfig
            PlayerConfig playerConfig;
            // GetFullPath resolves the relative path against the current working directory, and
            // the same full path appears in the exception message on failure.
            if(JSONHandler.LoadConfig(Path.GetFullPath(DEFAULT_PLAYERCONFIG_PATH), out playerConfig))
            {
                // The loaded object replaces the static PlayerConfig field declared near the end
                // of the class; OverrideConfig later changes this same object in place.
                PlayerConfig = playerConfig;
            }
            else throw new Exception("Failed to load ConfigFile at path: " + Path.GetFullPath(DEFAULT_PLAYERCONFIG_PATH));

            //Load WorldConfig
            WorldConfig worldConfig;
            // World config loads the same way; both must succeed before the inventory item and
            // balance tables are read.
            if (JSONHandler.LoadConfig(Path.GetFullPath(DEFAULT_WORLDCONFIG_PATH), out worldConfig))
            {
                WorldConfig = worldConfig;
            }
            else throw new Exception("Failed to load ConfigFile at path: " + Path.GetFullPath(DEFAULT_WORLDCONFIG_PATH));
        }

        /// <summary>
        /// Copies into the loaded PlayerConfig every value of the given config that is not -1, so
        /// -1 works as "keep the current value". For example, BaseHealth 150 with BaseStamina -1
        /// changes only the health.
        /// </summary>
        public static void OverrideConfig(PlayerConfig overrideWithConfig)
        {
            // Each field is checked on its own; a value of exactly -1 can never be used as an
            // override, since it always means "unset".
            if (overrideWithConfig.BaseHealth != -1)
                PlayerConfig.BaseHealth = overrideWithConfig.BaseHealth;

            if (overrideWithConfig.BaseHealthRegenPerSecond != -1)
                PlayerConfig.BaseHealthRegenPerSecond = overrideWithConfig.BaseHealthRegenPerSecond;

            if (overrideWithConfig.BaseStamina != -1)
                PlayerConfig.BaseStamina = overrideWithConfig.BaseStamina;

            if (overrideWithConfig.BaseStaminaRegenPerSecond != -1)
                PlayerConfig.BaseStaminaRegenPerSecond = overrideWithConfig.BaseStaminaRegenPerSecond;

            if (overrideWithConfig.BaseShieldStaminaRegenPerSecond != -1)
                PlayerConfig.BaseShieldStaminaRegenPerSecond = overrideWithConfig.BaseShieldStaminaRegenPerSecond;

            if (overrideWithConfig.BaseShieldStaminaBlockCost != -1)
                PlayerConfig.BaseShieldStaminaBlockCost = overrideWithConfig.BaseShieldStaminaBlockCost;

            if (overrideWithConfig.BaseStaminaRecoveryThreshhold != -1)
                PlayerConfig.BaseStaminaRecoveryThreshhold = overrideWithConfig.BaseStaminaRecoveryThreshhold;

            if (overrideWithConfig.BaseEnergy != -1)
                PlayerConfig.BaseEnergy = overrideWithConfig.BaseEnergy;

            if (overrideWithConfig.BaseEnergyRegenPerSecond != -1)
                PlayerConfig.BaseEnergyRegenPerSecond = overrideWithConfig.BaseEnergyRegenPerSecond;

            if (overrideWithConfig.BasePoweredEnergyRegenPerSecond != -1)
                PlayerConfig.BasePoweredEnergyRegenPerSecond = overrideWithConfig.BasePoweredEnergyRegenPerSecond;

            if(overrideWithConfig.BaseAlienEnergy != -1)
                PlayerConfig.BaseAlienEnergy = overrideWithConfig.BaseAlienEnergy;

            if (overrideWithConfig.StaminaDrainPerSecond_Run != -1)
                PlayerConfig.StaminaDrainPerSecond_Run = overrideWithConfig.StaminaDrainPerSecond_Run;

            if (overrideWithConfig.StaminaDrain_Jump != -1)
                PlayerConfig.StaminaDrain_Jump = overrideWithConfig.StaminaDrain_Jump;

            if (overrideWithConfig.StaminaDrain_DodgeRoll != -1)
                PlayerConfig.StaminaDrain_DodgeRoll = overrideWithConfig.StaminaDrain_DodgeRoll;

            if (overrideWithConfig.StaminaDrain_BackJump != -1)
                PlayerConfig.StaminaDrain_BackJump = overrideWithConfig.StaminaDrain_BackJump;

            if (overrideWithConfig.StaminaExhaustTimeMS != -1)
                PlayerConfig.StaminaExhaustTimeMS = overrideWithConfig.StaminaExhaustTimeMS;

            if (overrideWithConfig.StaminaConsumptionRegenDelayMS != -1)
                PlayerConfig.StaminaConsumptionRegenDelayMS = overrideWithConfig.StaminaConsumptionRegenDelayMS;

            if (overrideWithConfig.StaminaDrainMeleeDefault != -1)
                PlayerConfig.StaminaDrainMeleeDefault = overrideWithConfig.StaminaDrainMeleeDefault;

            if (overrideWithConfig.StaminaDrainAimPerSecond != -1)
                PlayerConfig.StaminaDrainAimPerSecond = overrideWithConfig.StaminaDrainAimPerSecond;

            if (overrideWithConfig.BatteryDrainModifier != -1)
                PlayerConfig.BatteryDrainModifier = overrideWithConfig.BatteryDrainModifier;

            if (overrideWithConfig.CapacitorDrainModifier != -1)
                PlayerConfig.CapacitorDrainModifier = overrideWithConfig.CapacitorDrainModifier;
        }

        /// <summary>
        /// Same -1 rule for the world config, where only BatteryDrainModifier can be overridden.
        /// </summary>
        public static void OverrideConfig(WorldConfig overrideWithConfig)
        {
            if (overrideWithConfig.BatteryDrainModifier != -1)
                WorldConfig.BatteryDrainModifier = overrideWithConfig.BatteryDrainModifier;
        }
        
        /// <summary>
        /// Reads the tab-separated inventory item sheet, finds the item ID and complexity columns
        /// by their header names, and stores one InventoryItemData per row.
        /// </summary>
        public static void LoadInventoryItemData()
        {
            // LoadMods clears this same dictionary again.
            InventoryItemDataByIDDict.Clear();

            using (Stream fileStream = TitleContainer.OpenStream("Content/CSV/InventoryItemData.tsv"))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    // The first line is the header; the columns are found by name, so they can be
                    // reordered in the sheet without changing code.
                    List<string> headerLine = streamReader.ReadLine().Split('\t').ToList();

                    // IndexOf gives -1 when a header is missing, and indexing chunks with -1 then
                    // throws on the first data row.
                    int indexOfItemID = headerLine.IndexOf("Item ID");
                    int indexOfComplexity = headerLine.IndexOf("Complexity");

                    List<string> complexityStrings = new List<string>();

                    string currentLine;
                    while ((currentLine = streamReader.ReadLine()) != null)
                    {
                        string[] chunks = currentLine.Split('\t');
                        string itemIdString = chunks[indexOfItemID];
                        string complexityString = chunks[indexOfComplexity];

                        // int.Parse throws on blank or non-numeric cells, which stops the load;
                        // unlike the balance sheets, nothing falls back to 0.
                        int itemID = int.Parse(itemIdString);
                        int complexity = int.Parse(complexityString);

                        InventoryItemData itemData = new InventoryItemData(itemID, complexity);
                        // Add throws when two rows share an item ID.
                        InventoryItemDataByIDDict.Add(itemID, itemData);
                    }

                    streamReader.Close();
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// Numbers use TryParse with the invariant culture. Text that fails to parse gives 0 instead
        /// of an error.
        /// </summary>
        public static void LoadCombatBalanceData()
        {
            // Reads the tab-separated creature sheet into one CreatureBalanceSettings per row and
            // builds the sorted list of codex categories for the Bestiary.
            CreatureBalanceSettingsByNameDict.Clear();

            using (Stream fileStream = TitleContainer.OpenStream("Content/CSV/creatureBalanceSettings.tsv"))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    List<string> headerLine = streamReader.ReadLine().Split('\t').ToList();

                    // Columns are found by header text, so "Melee DMG" and "Melee DMG 2" are
                    // separate columns matched by their exact names.
                    int indexOfName = headerLine.IndexOf("Creature");
                    int indexOfDesc = headerLine.IndexOf("Description");
                    int indexOfCategory = headerLine.IndexOf("Codex Category");
                    int indexOfHealth = headerLine.IndexOf("Health");
                    int indexOfMeleeDP1 = headerLine.IndexOf("Melee DMG");
                    int indexOfMeleeDP2 = headerLine.IndexOf("Melee DMG 2");
                    int indexOfExplosionPower = headerLine.IndexOf("Expl. Power");
                    int indexOfExplosionRange = headerLine.IndexOf("Expl. Range");
                    int indexOfDmgReduction = headerLine.IndexOf("DMG Reduction");
                    int indexOfDmgReductionPercent = headerLine.IndexOf("DMG Reduction %");

                    List<string> codexCategories = new List<string>();

                    string currentLine;
                    while ((currentLine = streamReader.ReadLine()) != null)
                    {
                        string[] chunks = currentLine.Split('\t');
                        string name = chunks[indexOfName];
                        string desc = chunks[indexOfDesc];
                        string codexCategory = chunks[indexOfCategory];

                        float health;
                        // AllowThousands lets a cell such as "1,250.5" parse as 1250.5, since the
                        // invariant culture uses comma for thousands and period for decimals.
                        float.TryParse(chunks[indexOfHealth], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out health);
                        float meleeDamagePartOne;
                        float.TryParse(chunks[indexOfMeleeDP1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out meleeDamagePartOne);
                        float meleeDamagePartTwo;
                        float.TryParse(chunks[indexOfMeleeDP2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out meleeDamagePartTwo);
                        float explosionPower;
                        float.TryParse(chunks[indexOfExplosionPower], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out explosionPower);
                        float explosionRange;
                        float.TryParse(chunks[indexOfExplosionRange], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out explosionRange);

                        float dmgReduction;
                        float.TryParse(chunks[indexOfDmgReduction], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dmgReduction);

                        float dmgReductionPercent;
                        float.TryParse(chunks[indexOfDmgReductionPercent], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dmgReductionPercent);

                        CreatureBalanceSettings balanceSettings = new CreatureBalanceSettings(name, health, meleeDamagePartOne, meleeDamagePartTwo, explosionPower, explosionRange,
                            dmgReduction, dmgReductionPercent);

                        balanceSettings.Description = desc;

                        // Blank categories are skipped, and each other category is recorded once,
                        // in the order it is first seen.
                        if (!string.IsNullOrWhiteSpace(codexCategory))
                        {
                            balanceSettings.CodexCategory = codexCategory;
                            if (!codexCategories.Contains(codexCategory))
                            {
                                codexCategories.Add(codexCategory);
                            }
                        }

                        // Add throws when two rows share a creature name.
                        CreatureBalanceSettingsByNameDict.Add(name, balanceSettings);
                    }
                    // The list built here replaces the Bestiary's category list and is then sorted
                    // alphabetically.
                    Bestiary.AllCategories = codexCategories;
                    Bestiary.AllCategories.Sort();

                    streamReader.Close();
                }
                fileStream.Close();
            }
        }

        public static void LoadHelpData()
        {
            // Loads help entries from a tab-separated file under Content/XML, converting escaped
            // newlines in the text and gathering the help menu's categories.
            HelpDataByKeyDict.Clear();

            using (Stream fileStream = TitleContainer.OpenStream("Content/XML/helpData.tsv"))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    List<string> headerLine = streamReader.ReadLine().Split('\t').ToList();

                    int indexOfKey = headerLine.IndexOf("Key");
                    int indexOfIsDefault = headerLine.IndexOf("Is Default");
                    int indexOfCategory = headerLine.IndexOf("Category");
                    int indexOfLabel= headerLine.IndexOf("Label");
                    int indexOfText = headerLine.IndexOf("Text");

                    List<string> allCategories = new List<string>();

                    string currentLine;
                    while ((currentLine = streamReader.ReadLine()) != null)
                    {
                        string[] chunks = currentLine.Split('\t');
                        string Key = chunks[indexOfKey];
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // anything else, including an empty cell.
                        bool IsDefault = bool.Parse(chunks[indexOfIsDefault]);
                        string Category = chunks[indexOfCategory];
                        string Label = chunks[indexOfLabel];
                        string Text = chunks[indexOfText];

                        // Keywords are filtered before the newline conversion below, so the filter
                        // sees the two-character escape rather than real line breaks.
                        Text = StringUtils.FilterKeyWords(Text);

                        //parse newlines, we cant put them in our csv since it breaks our line formatting
                        int indexOfNewLine = Text.IndexOf("\\n");
                        // Each two-character backslash-n sequence becomes a real newline. For
                        // "Line one\nLine two", the escape is found at index 8, and the text
                        // becomes Substring(0, 8) + '\n' + the part after index 10, so the loop
                        // stops once no escape is left.
                        while (indexOfNewLine != -1)
                        {
                            Text = Text.Substring(0, indexOfNewLine) + '\n' + Text.Substring(indexOfNewLine + 2, Text.Length - indexOfNewLine - 2);
                            indexOfNewLine = Text.IndexOf("\\n");

                        }
                        // Categories are kept once each in first-seen order and sorted when the
                        // file is done.
                        if (!allCategories.Contains(Category))
                            allCategories.Add(Category);

                        HelpData helpData = new HelpData(Key, IsDefault, Label, Category, Text);
                        // AllHelpDatas keeps file order, while HelpDataByKeyDict gives lookup by
                        // key; this method clears only the dictionary.
                        AllHelpDatas.Add(helpData);
                        // Add throws when two rows share a key.
                        HelpDataByKeyDict.Add(Key, helpData);
                    }

                    // The menu's category list is replaced by the one built here and then sorted.
                    GUMP_HelpMenu.AllCategories = allCategories;
                    GUMP_HelpMenu.AllCategories.Sort();

                    streamReader.Close();
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads melee weapon balance rows from a comma-separated file by fixed column position:
        /// name in column 0, stamina drain per swing in column 2 and per block in column 3. Column
        /// 1 is not read.
        /// </summary>
        public static void LoadMeleeWeaponBalanceData()
        {
            MeleeWeaponBalanceSettingsByNameDict.Clear();

            using (Stream fileStream = TitleContainer.OpenStream("Content/CSV/meleeWeaponBalanceSettings.csv"))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    //skip this one first line
                    streamReader.ReadLine();

                    string currentLine;
                    while ((currentLine = streamReader.ReadLine()) != null)
                    {
                        // Splitting on commas means no field, including the name, can contain a
                        // comma.
                        string[] chunks = currentLine.Split(',');
                        string name = chunks[0];

                        float stamDrainPerSwing;
                        // TryParse without a culture argument uses the current culture, and a cell
                        // that fails to parse gives 0.
                        float.TryParse(chunks[2], out stamDrainPerSwing);
                        float stamDrainPerBlock;
                        float.TryParse(chunks[3], out stamDrainPerBlock);

                        MeleeWeaponBalanceSettings MWBS = new MeleeWeaponBalanceSettings(name, stamDrainPerSwing, stamDrainPerBlock);

                        // Add throws when two rows share a weapon name.
                        MeleeWeaponBalanceSettingsByNameDict.Add(name, MWBS);
                    }

                    streamReader.Close();
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads projectile balance rows from a comma-separated file by fixed column position, one
        /// ProjectileBalanceSettings per name.
        /// </summary>
        public static void LoadProjectileBalanceData()
        {
            ProjectileBalanceSettingsByNameDict.Clear();

            using (Stream fileStream = TitleContainer.OpenStream("Content/CSV/projectileBalanceSettings.csv"))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    //skip this one first line
                    streamReader.ReadLine();

                    string currentLine;
                    while ((currentLine = streamReader.ReadLine()) != null)
                    {
                        string[] chunks = currentLine.Split(',');
                        string name = chunks[0];
                        float standardDamageModifier;
                        // Columns 1 to 6 hold damage modifier, elemental damage modifier,
                        // velocity, gravity, power and explosive range; a cell that fails to parse
                        // gives 0.
                        float.TryParse(chunks[1], out standardDamageModifier);
                        float standardElementalDamageModifier;
                        float.TryParse(chunks[2], out standardElementalDamageModifier);
                        float standardVelocity;
                        float.TryParse(chunks[3], out standardVelocity);
                        float standardGravity;
                        float.TryParse(chunks[4], out standardGravity);
                        float standardPower;
                        float.TryParse(chunks[5], out standardPower);

                        float explosiveRange;
                        float.TryParse(chunks[6], out explosiveRange);

                        ProjectileBalanceSettings PBS = new ProjectileBalanceSettings(name, standardDamageModifier, standardElementalDamageModifier,
                            standardVelocity, standardGravity, standardPower, explosiveRange);

                        // Add throws when two rows share a projectile name.
                        ProjectileBalanceSettingsByNameDict.Add(name, PBS);
                    }

                    streamReader.Close();
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads arrow balance rows from a tab-separated file; each row combines melee-style
        /// stamina values and projectile-style flight values.
        /// </summary>
        public static void LoadArrowBalanceData()
        {
            ArrowBalanceSettingsByNameDict.Clear();

            using (Stream fileStream = TitleContainer.OpenStream("Content/CSV/arrowBalanceSettings.tsv"))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    //skip this one first line
                    streamReader.ReadLine();

                    string currentLine;
                    while ((currentLine = streamReader.ReadLine()) != null)
                    {
                        string[] chunks = currentLine.Split('\t');
                        string name = chunks[0];

                        // Column 1 is the material sprite name, columns 2 and 3 the stamina
                        // drains, and columns 4 to 9 the same six projectile values as the
                        // projectile sheet.
                        string materialSpriteName = chunks[1];

                        float stamDrainPerSwing;
                        float.TryParse(chunks[2], out stamDrainPerSwing);
                        float stamDrainPerBlock;
                        float.TryParse(chunks[3], out stamDrainPerBlock);

                        float standardDamageModifier;
                        float.TryParse(chunks[4], out standardDamageModifier);
                        float standardElementalDamageModifier;
                        float.TryParse(chunks[5], out standardElementalDamageModifier);
                        float standardVelocity;
                        float.TryParse(chunks[6], out standardVelocity);
                        float standardGravity;
                        float.TryParse(chunks[7], out standardGravity);
                        float standardPower;
                        float.TryParse(chunks[8], out standardPower);

                        float explosiveRange;
                        float.TryParse(chunks[9], out explosiveRange);

                        ArrowBalanceSettings ABS = new ArrowBalanceSettings(name, stamDrainPerSwing, stamDrainPerBlock, standardDamageModifier, standardElementalDamageModifier,
                            standardVelocity, standardGravity, standardPower, explosiveRange, materialSpriteName);

                        // Add throws when two rows share an arrow name.
                        ArrowBalanceSettingsByNameDict.Add(name, ABS);
                    }

                    streamReader.Close();
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// Replaces both prefab lists with the prefabs found in the Slate and Limestone folders
        /// under the content root.
        /// </summary>
        public static void LoadTilePrefabs(ContentManager contentManager)
        {
            SlatePrefabs = new List<TilePrefab>();
            LimestonePrefabs = new List<TilePrefab>();

            // The private overload below throws DirectoryNotFoundException when either folder is
            // missing.
            SlatePrefabs = LoadTilePrefabs(contentManager, "XML/TilePrefabs/Slate");
            LimestonePrefabs = LoadTilePrefabs(contentManager, "XML/TilePrefabs/Limestone");
        }

        /// <summary>
        /// Builds a TilePrefab from one schematic file: foreground and background tile grids from
        /// the Row elements, plus the unparsed child elements for items, static prefabs, entities,
        /// flora and decal tiles.
        /// </summary>
        public static TilePrefab LoadTilePrefabFromPath(string path)
        {
            // The path is a file system path, not a content name, so it is not resolved through
            // TitleContainer.
            XDocument xDocument = XDocument.Load(path);
            var schematicElements = xDocument.Descendants("Schematic");

            int width = 0;
            int height = 0;

            // Only the first Schematic element's size is read. The attributes hold one less than
            // the grid size, so TileWidth 9 and TileHeight 4 give a grid of 10 columns and 5 rows.
            foreach (var xElement in schematicElements)
            {
                width = 1 + int.Parse(xElement.Attribute("TileWidth").Value, CultureInfo.InvariantCulture);
                height = 1 + int.Parse(xElement.Attribute("TileHeight").Value, CultureInfo.InvariantCulture);
                break;
            }

            // Both grids are indexed [row, column], so [height, width] matches i for the row and j
            // for the column below.
            Tile[,] tiles = new Tile[height, width];
            Tile[,] backgroundTiles = new Tile[height, width];

            int i = 0;
            // Row elements fill the grid top to bottom in document order; more rows or cells than
            // the declared size throw IndexOutOfRangeException.
            foreach (var xElement in xDocument.Descendants("Row"))
            {
                // A row is a comma-separated list of cells, each "foreground@background", and each
                // side "id", "id|rotation|flipped" or "id|rotation|flipped|covering".
                var tileStrings = xElement.Value.Split(',');
                int j = 0;
                foreach (string s in tileStrings)
                {
                    // A cell without '@' has no data[1] and throws.
                    var data = s.Split('@');

                    string foregroundData = data[0];
                    string backgroundData = data[1];

                    var foregroundValues = foregroundData.Split('|');

                    int fgID = int.Parse(foregroundValues[0], CultureInfo.InvariantCulture);

                    byte fgRot = 0;
                    bool fgFlipped = false;
                    // With three or more parts the rotation byte and flipped flag are read:
                    // "12|2|true" gives tile 12, rotation 2, flipped. With only "12" both stay at
                    // 0 and false.
                    if (foregroundValues.Length >= 3)
                    {
                        fgRot = byte.Parse(foregroundValues[1]);
                        fgFlipped = bool.Parse(foregroundValues[2]);
                    }

                    CoveringType fgCoveringType = CoveringType.NULL;
                    // The fourth part is a covering material ID, turned into a CoveringType
                    // through GetMaterialTypeByID.
                    if(foregroundValues.Length >= 4)
                    {
                        fgCoveringType = CoveringType.GetMaterialTypeByID(byte.Parse(foregroundValues[3]));
                    }

                    var backgroundValues = backgroundData.Split('|');

                    int bgID = int.Parse(backgroundValues[0], CultureInfo.InvariantCulture);

                    byte bgRot = 0;
                    bool bgFlipped = false;
                    if (backgroundValues.Length >= 3)
                    {
                        bgRot = byte.Parse(backgroundValues[1]);
                        bgFlipped = bool.Parse(backgroundValues[2]);
                    }

                    CoveringType bgCoveringType = CoveringType.NULL;
                    if (backgroundValues.Length >= 4)
                    {
                        bgCoveringType = CoveringType.GetMaterialTypeByID(byte.Parse(backgroundValues[3]));
                    }

                    // Both cells start as SpaceGame.DummyTile, and ID 999 leaves them that way, so
                    // 999 marks a placeholder cell rather than a real tile.
                    Tile fgTile = SpaceGame.DummyTile;
                    Tile bgTile = SpaceGame.DummyTile;

                    if (fgID != 999)
                    {
                        fgTile = TileHandler.GetNewTileByID(fgID);

                        // Rotation, flip and covering are applied only to non-air tiles; an air
                        // tile keeps its defaults.
                        if (!fgTile.IsAir())
                        {
                            fgTile.Flipped = fgFlipped;
                            fgTile.RotByte = fgRot;

                            if (fgCoveringType != null)
                                fgTile.CoveringType = fgCoveringType;
                        }
                    }

                    if (bgID != 999)
                    {
                        bgTile = TileHandler.GetNewTileByID(bgID);

                        if (!bgTile.IsAir())
                        {
                            bgTile.Flipped = bgFlipped;
                            bgTile.RotByte = bgRot;

                            if (bgCoveringType != null)
                                bgTile.CoveringType = bgCoveringType;
                        }
                    }

                    tiles[i, j] = fgTile;
                    backgroundTiles[i, j] = bgTile;

                    j++;
                }

                i++;
            }

            // Element("Schematic") looks only at the root, so these child lists are found only
            // when the root element is Schematic.
            var inventoryItemElements = xDocument.Element("Schematic").Elements("inventoryItem");

            var staticPrefabElements = xDocument.Element("Schematic").Elements("staticPrefab");

            var livingEntityElements = xDocument.Element("Schematic").Elements("livingEntity");

            var decalTileElements = xDocument.Element("Schematic").Elements("decalTile");

            var floraElements = xDocument.Element("Schematic").Elements("Flora");

            // The child element lists go to TilePrefab unparsed; this method handles only the tile
            // grids.
            var tilePrefab = new TilePrefab(tiles, backgroundTiles, inventoryItemElements, staticPrefabElements, livingEntityElements, floraElements, decalTileElements);
            return tilePrefab;
        }

        /// <summary>
        /// Reads every .blueprint file in the blueprint folder under the content root. Each file's
        /// first blueprint element names a tile prefab file plus optional pivot and entrance
        /// positions, and the result is stored in _tileBlueprints by name.
        /// </summary>
        public static void LoadTileBlueprints(ContentManager contentManager)
        {
            // The content root and the blueprint folder are combined and normalized through a
            // Uri's LocalPath to get an absolute folder path.
            var fullPath = Path.GetFullPath(new Uri(Path.GetFullPath(Path.Combine(contentManager.RootDirectory, BlueprintFolderPath))).LocalPath);
            DirectoryInfo di = new DirectoryInfo(fullPath);

            // A missing folder throws, which stops LoadData.
            if (!di.Exists)
                throw new DirectoryNotFoundException();

            foreach (FileInfo fileInfo in di.GetFiles("*.blueprint"))
            {
                var xDocument = XDocument.Load(Path.Combine(fullPath, fileInfo.Name));

                var blueprintElements = xDocument.Descendants("blueprint");

                string blueprintName = null;
                string TilePrefabPath = null;
                int pivotTileXRel = 0;
                int pivotTileYRel = 0;

                int pivotTileXRel2 = 0;
                int pivotTileYRel2 = 0;

                IntPoint entranceLeftTileRelPos = TileBlueprint.NullIntPoint;
                IntPoint entranceRightTileRelPos = TileBlueprint.NullIntPoint;

                IntPoint entranceLeftTileRelPos2 = TileBlueprint.NullIntPoint;
                IntPoint entranceRightTileRelPos2 = TileBlueprint.NullIntPoint;

                IntPoint entranceTopTileRelPos = TileBlueprint.NullIntPoint;
                IntPoint entranceBottomTileRelPos = TileBlueprint.NullIntPoint;

                IntPoint entranceTopTileRelPos2 = TileBlueprint.NullIntPoint;

                // The loop breaks after the first blueprint element, so any further ones in the
                // same file are ignored.
                foreach (var xElement in blueprintElements)
                {
                    // name and tilePrefabPath are required; reading Value on a missing attribute
                    // throws.
                    blueprintName = xElement.Attribute("name").Value;
                    TilePrefabPath = xElement.Attribute("tilePrefabPath").Value;

                    // Each pivot coordinate is optional and stays 0 when absent.
                    if (xElement.Attribute("pivotTileXRel") != null)
                        pivotTileXRel = int.Parse(xElement.Attribute("pivotTileXRel").Value, CultureInfo.InvariantCulture);

                    if (xElement.Attribute("pivotTileYRel") != null)
                        pivotTileYRel = int.Parse(xElement.Attribute("pivotTileYRel").Value, CultureInfo.InvariantCulture);

                    if (xElement.Attribute("pivotTileXRel2") != null)
                        pivotTileXRel2 = int.Parse(xElement.Attribute("pivotTileXRel2").Value, CultureInfo.InvariantCulture);

                    if (xElement.Attribute("pivotTileYRel2") != null)
                        pivotTileYRel2 = int.Parse(xElement.Attribute("pivotTileYRel2").Value, CultureInfo.InvariantCulture);

                    // Each entrance is enabled by its X attribute; when X is present the matching
                    // Y must be present too, or reading its Value throws. Without X the entrance
                    // stays TileBlueprint.NullIntPoint.
                    if (xElement.Attribute("entranceLeftTileX") != null)
                        entranceLeftTileRelPos = new IntPoint(int.Parse(xElement.Attribute("entranceLeftTileX").Value, CultureInfo.InvariantCulture),
                            int.Parse(xElement.Attribute("entranceLeftTileY").Value, CultureInfo.InvariantCulture));

                    if (xElement.Attribute("entranceRightTileX") != null)
                        entranceRightTileRelPos = new IntPoint(int.Parse(xElement.Attribute("entranceRightTileX").Value, CultureInfo.InvariantCulture),
                            int.Parse(xElement.Attribute("entranceRightTileY").Value, CultureInfo.InvariantCulture));

                    if (xElement.Attribute("entranceLeftTileX2") != null)
                        entranceLeftTileRelPos2 = new IntPoint(int.Parse(xElement.Attribute("entranceLeftTileX2").Value, CultureInfo.InvariantCulture),
                            int.Parse(xElement.Attribute("entranceLeftTileY2").Value, CultureInfo.InvariantCulture));

                    if (xElement.Attribute("entranceRightTileX2") != null)
                        entranceRightTileRelPos2 = new IntPoint(int.Parse(xElement.Attribute("entranceRightTileX2").Value, CultureInfo.InvariantCulture),
                            int.Parse(xElement.Attribute("entranceRightTileY2").Value, CultureInfo.InvariantCulture));

                    if (xElement.Attribute("entranceTopTileX") != null)
                        entranceTopTileRelPos = new IntPoint(int.Parse(xElement.Attribute("entranceTopTileX").Value, CultureInfo.InvariantCulture),
                            int.Parse(xElement.Attribute("entranceTopTileY").Value, CultureInfo.InvariantCulture));

                    if (xElement.Attribute("entranceTopTileX2") != null)
                        entranceTopTileRelPos2 = new IntPoint(int.Parse(xElement.Attribute("entranceTopTileX2").Value, CultureInfo.InvariantCulture),
                            int.Parse(xElement.Attribute("entranceTopTileY2").Value, CultureInfo.InvariantCulture));

                    if (xElement.Attribute("entranceBottomTileX") != null)
                        entranceBottomTileRelPos = new IntPoint(int.Parse(xElement.Attribute("entranceBottomTileX").Value, CultureInfo.InvariantCulture),
                            int.Parse(xElement.Attribute("entranceBottomTileY").Value, CultureInfo.InvariantCulture));

                    break;
                }

                // A file with no blueprint element leaves TilePrefabPath null and adds nothing.
                if (TilePrefabPath != null)
                {
                    // The prefab path is taken relative to the blueprint folder itself.
                    string prefabFullPath = Path.Combine(fullPath, TilePrefabPath);

                    var TilePrefab = LoadTilePrefabFromPath(prefabFullPath);

                    //Load the blueprint files
                    List<IntPoint> pivotTilePositions = new List<IntPoint>();
                    // Two pivot positions are always stored; when the second pair of attributes is
                    // absent it is (0, 0).
                    pivotTilePositions.Add(new IntPoint(pivotTileXRel, pivotTileYRel));
                    pivotTilePositions.Add(new IntPoint(pivotTileXRel2, pivotTileYRel2));
                    TileBlueprint currentWorkingTileBlueprint = new TileBlueprint(blueprintName, TilePrefab, pivotTilePositions);

                    // Entrance positions not given in the file keep the NullIntPoint value they
                    // were set to above.
                    currentWorkingTileBlueprint.LeftEntranceTileRelPos = entranceLeftTileRelPos;
                    currentWorkingTileBlueprint.LeftEntranceTileRelPos2 = entranceLeftTileRelPos2;

                    currentWorkingTileBlueprint.RightEntranceTileRelPos = entranceRightTileRelPos;
                    currentWorkingTileBlueprint.RightEntranceTileRelPos2 = entranceRightTileRelPos2;

                    currentWorkingTileBlueprint.TopEntranceTileRelPos = entranceTopTileRelPos;
                    currentWorkingTileBlueprint.TopEntranceTileRelPos2 = entranceTopTileRelPos2;

                    currentWorkingTileBlueprint.BottomEntranceTileRelPos = entranceBottomTileRelPos;

                    // Add throws when two blueprint files use the same name.
                    _tileBlueprints.Add(blueprintName, currentWorkingTileBlueprint);
                }
            }
        }

        /// <summary>
        /// Builds one foreground-only TilePrefab per .tileprefab file in a content folder; the
        /// background grid and the other TilePrefab arguments are null.
        /// </summary>
        private static List<TilePrefab> LoadTilePrefabs(ContentManager contentManager, string contentFolderPath)
        {
            List<TilePrefab> tilePrefabs = new List<TilePrefab>();

            // The folder path is normalized the same way as the blueprint folder.
            var fullPath = Path.GetFullPath(new Uri(Path.GetFullPath(Path.Combine(contentManager.RootDirectory, contentFolderPath))).LocalPath);
            DirectoryInfo di = new DirectoryInfo(fullPath);

            // Unlike the blueprint loader, the exception here carries the full folder path.
            if (!di.Exists)
                throw new DirectoryNotFoundException(di.FullName);

            foreach (FileInfo fileInfo in di.GetFiles("*.tileprefab"))
            {
                var xDocument = XDocument.Load(Path.Combine(fullPath, fileInfo.Name));

                int i = 0;

                var schematicElements = xDocument.Descendants("Schematic");

                int width = 0;
                int height = 0;

                foreach (var xElement in schematicElements)
                {
                    // Same size rule as LoadTilePrefabFromPath: the attribute plus one gives the
                    // grid size.
                    width = 1 + int.Parse(xElement.Attribute("TileWidth").Value, CultureInfo.InvariantCulture);
                    height = 1 + int.Parse(xElement.Attribute("TileHeight").Value, CultureInfo.InvariantCulture);
                    break;
                }

                Tile[,] tiles = new Tile[height, width];

                foreach (var xElement in xDocument.Descendants("Row"))
                {
                    var tileStrings = xElement.Value.Split(',');
                    int j = 0;
                    foreach (string s in tileStrings)
                    {
                        var data = s.Split('@');

                        string foregroundData = data[0];
                        string backgroundData = data[1];

                        var foregroundValues = foregroundData.Split('|');

                        int fgID = int.Parse(foregroundValues[0], CultureInfo.InvariantCulture);

                        byte fgRot = 0;
                        bool fgFlipped = false;
                        // Here rotation and flip are read only when a side has exactly three
                        // parts.
                        if (foregroundValues.Length == 3)
                        {
                            fgRot = byte.Parse(foregroundValues[1]);
                            fgFlipped = bool.Parse(foregroundValues[2]);
                        }

                        var backgroundValues = backgroundData.Split('|');

                        int bgID = int.Parse(backgroundValues[0], CultureInfo.InvariantCulture);

                        byte bgRot = 0;
                        bool bgFlipped = false;
                        if (backgroundValues.Length == 3)
                        {
                            bgRot = byte.Parse(backgroundValues[1]);
                            bgFlipped = bool.Parse(backgroundValues[2]);
                        }

                        // Each grid cell is a new tile built from the foreground ID.
                        var tile = TileHandler.GetNewTileByID(fgID);
                        tiles[i, j] = tile;

                        j++;
                    }

                    i++;
                }

                // Only the foreground grid is passed; every other TilePrefab argument is null.
                TilePrefab tilePrefab = new TilePrefab(tiles, null, null, null, null, null, null);
                tilePrefabs.Add(tilePrefab);
            }

            return tilePrefabs;
        }

        /// <summary>
        /// Reads container layouts from XML into ContainerConfigData objects keyed by container
        /// name. Each container is parsed in its own try block, so one bad entry is logged and
        /// skipped while the rest load.
        /// </summary>
        public static void LoadContainerData()
        {
            Logger.WriteLine("Config LoadContainerData");

            using (Stream fileStream = TitleContainer.OpenStream(ContainerDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                foreach (var element in xDocument.Descendants("container"))
                {
                    // The name is read outside the try block so the error message can use it; a
                    // container without a name element throws out of the whole method.
                    string containerName = element.Element("name").Value;

                    try
                    {
                        string textureName = element.Element("textureName").Value;

                        // autoOrganizeString is optional and stays null when the element is
                        // absent.
                        string autoOrganizeString = null;
                        if (element.Element("autoOrganizeString") != null)
                        {
                            autoOrganizeString = element.Element("autoOrganizeString").Value;
                        }

                        // Integer bounds are parsed with the invariant culture; a missing element
                        // or non-integer text throws and is caught below.
                        int itemBoundsStartX = int.Parse(element.Element("itemBoundsStartX").Value,
                                                        NumberStyles.Integer, CultureInfo.InvariantCulture);
                        int itemBoundsStartY = int.Parse(element.Element("itemBoundsStartY").Value,
                                                        NumberStyles.Integer, CultureInfo.InvariantCulture);

                        int itemBoundsWidth = int.Parse(element.Element("itemBoundsWidth").Value,
                                                        NumberStyles.Integer, CultureInfo.InvariantCulture);
                        int itemBoundsHeight = int.Parse(element.Element("itemBoundsHeight").Value,
                                                        NumberStyles.Integer, CultureInfo.InvariantCulture);

                        float maxItemWeight = float.Parse(element.Element("maxItemWeight").Value,
                                                        NumberStyles.Float, CultureInfo.InvariantCulture);

                        // The item area is a Rectangle built from start X, start Y, width and
                        // height in that order.
                        Rectangle itemBounds = new Rectangle(itemBoundsStartX, itemBoundsStartY, itemBoundsWidth, itemBoundsHeight);


                        float closeButtonCenterX = float.Parse(element.Element("closeButtonCenterX").Value,
                                                        NumberStyles.Float, CultureInfo.InvariantCulture);
                        float closeButtonCenterY = float.Parse(element.Element("closeButtonCenterY").Value,
                                                        NumberStyles.Float, CultureInfo.InvariantCulture);

                        // The close button is a circle: a center point here and a radius below.
                        Vector2 closeButtonCenter = new Vector2(closeButtonCenterX, closeButtonCenterY);

                        float closeButtonRadius = float.Parse(element.Element("closeButtonRadius").Value,
                                                        NumberStyles.Float, CultureInfo.InvariantCulture);

                        ContainerConfigData newConfig = new ContainerConfigData(textureName, itemBounds,
                                                                        closeButtonCenter, closeButtonRadius, autoOrganizeString, maxItemWeight);

                        // A repeated container name makes Add throw inside the try, so the first
                        // entry is kept and the repeat is logged as a parse error.
                        _containerConfigDictionary.Add(containerName, newConfig);
                    }

                    catch (Exception e)
                    {
                        Logger.WriteLine("ERROR: Failed to parse XML for container with Name: " + containerName);
                        Logger.WriteLine(e.ToString());
                    }
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads the armor XML in two passes: armorSet elements first, so that each armorPiece in
        /// the second pass can attach itself to its set's piece list.
        /// </summary>
        public static void LoadArmorSetData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(ArmorSetDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                foreach (var element in xDocument.Descendants("armorSet"))
                {
                    // A set without a name element throws, and this pass has no try block.
                    string setName = element.Element("name").Value;

                    //Create Armor Set
                    ArmorSetData armorSet = new ArmorSetData(setName);

                    //Parse set bonuses
                    foreach (var bonus in element.Descendants("setBonus"))
                    {
                        StatusEffectType effectType = StatusEffect.GetStatusEffectTypeByName(bonus.Attribute("effect").Value);

                        // A set bonus naming an effect that maps to StatusEffectType.NULL throws,
                        // and since the set pass has no try block, the whole armor load stops.
                        if(effectType != StatusEffectType.NULL)
                        {
                            // numPieces, effectIntensity and description are required attributes
                            // for every recognized set bonus.
                            int numPieces = int.Parse(bonus.Attribute("numPieces").Value, CultureInfo.InvariantCulture);
                            float effectIntensity = Convert.ToSingle(bonus.Attribute("effectIntensity").Value, CultureInfo.InvariantCulture);
                            string description = bonus.Attribute("description").Value;

                            armorSet.ArmorSetBonuses.Add(new ArmorSetBonus(numPieces, effectType, effectIntensity, description));
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    // Add throws when two sets share a name.
                    _armorSetConfigDictionary.Add(setName, armorSet);
                }

                // Second pass: pieces are parsed inside a try block, so a bad piece is logged and
                // skipped.
                foreach (var element in xDocument.Descendants("armorPiece"))
                {
                    string armorPieceName = element.Element("name").Value;

                    try
                    {
                        ArmorPieceData armorPieceData = new ArmorPieceData();
                        armorPieceData.Name = armorPieceName;

                        // The set element is optional. A name that matches no loaded set returns
                        // null and leaves the piece unattached, but the piece is still stored
                        // below.
                        if(element.Element("set") != null)
                        {
                            armorPieceData.SetString = element.Element("set").Value;

                            //Add armor piece to its set
                            ArmorSetData setData = GetArmorSetConfigData(armorPieceData.SetString);

                            if (setData != null)
                                setData.ArmorSetPieces.Add(armorPieceData); 
                        }

                        // Both damage reductions are optional and keep ArmorPieceData's defaults
                        // when absent.
                        if (element.Element("damageReductionPercent") != null)
                            armorPieceData.DamageReductionPercent = float.Parse(element.Element("damageReductionPercent").Value, CultureInfo.InvariantCulture);

                        if (element.Element("damageReductionFlat") != null)
                            armorPieceData.DamageReductionFlat = float.Parse(element.Element("damageReductionFlat").Value, CultureInfo.InvariantCulture);

                        // description and encumbrance are required; a missing one throws into the
                        // catch below.
                        armorPieceData.Description = element.Element("description").Value;

                        armorPieceData.Encumbrance = float.Parse(element.Element("encumbrance").Value, CultureInfo.InvariantCulture);

                        List<ArmorSetBonus> bonuses = new List<ArmorSetBonus>();

                        // Per-piece bonuses use the same ArmorSetBonus type as set bonuses, built
                        // with a piece count of 1.
                        foreach (var bonus in element.Descendants("armorBonus"))
                        {
                            string effectString = bonus.Attribute("effect").Value;

                            float effectIntensity = float.Parse(bonus.Attribute("effectIntensity").Value,
                            CultureInfo.InvariantCulture);

                            string description = bonus.Attribute("description").Value;
                            
                            // Unlike the set bonuses above, an unknown effect name is not rejected
                            // here; whatever GetStatusEffectTypeByName returns is stored.
                            ArmorSetBonus newBonus = new ArmorSetBonus(1, StatusEffect.GetStatusEffectTypeByName(effectString), effectIntensity, description);
                            bonuses.Add(newBonus);
                        }

                        armorPieceData.Bonuses = bonuses;

                        // A repeated piece name makes Add throw inside the try, so the repeat is
                        // logged and the first piece kept.
                        _armorPieceConfigDictionary.Add(armorPieceName, armorPieceData);
                    }
                    catch
                    {
                        // The catch has no exception variable, so only the piece name reaches the
                        // log.
                        Logger.WriteLine("ERROR: Failed to parse XML for armor set with name: " + armorPieceName);
                    }

                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Loads melee weapons and projectiles from the weapon XML, then guns from the
        /// tab-separated ranged weapon sheet. The XML dictionaries are added to without clearing,
        /// while the gun dictionaries are cleared first.
        /// </summary>
        public static void LoadWeaponData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(WeaponDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);
                foreach (var element in xDocument.Descendants("meleeWeapon"))
                {
                    // The name attribute is read outside the try, so a meleeWeapon element without
                    // one throws out of the method.
                    string meleeWeaponName = element.Attribute("name").Value;

                    try
                    {
                        MeleeWeaponData weaponData = new MeleeWeaponData();
                        weaponData.Description = element.Attribute("description").Value;
                        // weight, minDamage, maxDamage, attackSpeed and description are required;
                        // any missing or badly formed attribute sends this weapon to the catch.
                        weaponData.Weight = float.Parse(element.Attribute("weight").Value, CultureInfo.InvariantCulture);
                        weaponData.MinDamage = float.Parse(element.Attribute("minDamage").Value, CultureInfo.InvariantCulture);
                        weaponData.MaxDamage = float.Parse(element.Attribute("maxDamage").Value, CultureInfo.InvariantCulture);
                        weaponData.AttackSpeed = float.Parse(element.Attribute("attackSpeed").Value, CultureInfo.InvariantCulture);

                        List<Vector2> collisionPoints = new List<Vector2>();

                        // Collision points keep document order and need both x and y child
                        // elements.
                        foreach (var collisionPoint in element.Descendants("collisionPoint"))
                        {
                            float x = float.Parse(collisionPoint.Element("x").Value,
                                CultureInfo.InvariantCulture);
                            float y = float.Parse(collisionPoint.Element("y").Value,
                                CultureInfo.InvariantCulture);
                            collisionPoints.Add(new Vector2(x, y));
                        }
                       
                        weaponData.CollisionPoints = collisionPoints;

                        // A repeated weapon name makes Add throw inside the try and is logged.
                        _meleeWeaponConfigDictionary.Add(meleeWeaponName, weaponData);
                    }

                    catch
                    {
                        Logger.WriteLine("ERROR: Failed to parse XML for melee weapon with name: " + meleeWeaponName);
                    }
                }

                // Projectiles use a name child element, where melee weapons use a name attribute.
                foreach (var element in xDocument.Descendants("projectile"))
                {
                    string projectileName = element.Element("name").Value;

                    try
                    {
                        ProjectileData projectileData = new ProjectileData();
                        projectileData.MinDamage = float.Parse(element.Element("minDamage").Value,
                                                        CultureInfo.InvariantCulture);
                        projectileData.MaxDamage = float.Parse(element.Element("maxDamage").Value,
                                                        CultureInfo.InvariantCulture);

                        // Only minimum and maximum damage are read for a projectile.
                        _projectileConfigDictionary.Add(projectileName, projectileData);
                    }
                    catch
                    {
                        Logger.WriteLine("ERROR: Failed to parse XML for melee weapon with name: " + projectileName);
                    }
                }

                fileStream.Close();
            }

            // Clearing both gun dictionaries before reading the sheet keeps them matched to the
            // current file.
            _gunConfigDictionaryByName.Clear();
            _gunConfigDictionaryByID.Clear();

            using (Stream fileStream = TitleContainer.OpenStream("Content/CSV/rangedWeaponsBalanceSettings.tsv"))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    // The header row is skipped by this flag rather than by a separate ReadLine
                    // before the loop.
                    bool firstLine = true;
                    string currentLine;
                    while ((currentLine = streamReader.ReadLine()) != null)
                    {
                        //skip the first line
                        if (firstLine)
                        {
                            firstLine = false;
                            continue;
                        }

                        string[] chunks = currentLine.Split('\t');

                        GunData gunData = new GunData();

                        //check for the itemID's XD
                        int itemID = -1;
                        // A row whose first cell is not an integer is skipped entirely, so blank
                        // rows or section rows in the sheet add nothing.
                        if (int.TryParse(chunks[0], out itemID))
                        {
                            string weaponName = chunks[1];
                            string desc = chunks[2];

                            gunData.ItemID = itemID;
                            gunData.Description = desc;
                            gunData.Name = weaponName;

                            int clipSize;
                            // Each value is assigned only when its cell parses, so an empty or
                            // unparsable cell leaves GunData's default instead of setting 0.
                            if (int.TryParse(chunks[3], out clipSize))
                                gunData.ClipSize = clipSize;

                            float minDamage;
                            // From here the columns follow a fixed order: 4 to 9 damage and
                            // spread, 10 handling, 11 and 12 kick, 13 to 16 fire and burst delays,
                            // 17 weight, 18 energy cost, 19 pellets, 20 movement penalty, 21 and
                            // 22 recoil flags, 23 and 24 damage modifiers, 25 and 26 charge times.
                            if (float.TryParse(chunks[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out minDamage))
                                gunData.MinDamage = minDamage;

                            float maxDamage;
                            if (float.TryParse(chunks[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out maxDamage))
                                gunData.MaxDamage = maxDamage;

                            float minSpread;
                            if (float.TryParse(chunks[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out minSpread))
                                gunData.MinSpread = minSpread;

                            float maxSpread;
                            if (float.TryParse(chunks[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out maxSpread))
                                gunData.MaxSpread = maxSpread;

                            float altMinSpread;
                            if (float.TryParse(chunks[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out altMinSpread))
                                gunData.AltMinSpread = altMinSpread;

                            float altMaxSpread;
                            if (float.TryParse(chunks[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out altMaxSpread))
                                gunData.AltMaxSpread = altMaxSpread;

                            float handlingSpeed;
                            if (float.TryParse(chunks[10], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out handlingSpeed))
                                gunData.HandlingSpeed = handlingSpeed;

                            float kick;
                            if (float.TryParse(chunks[11], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out kick))
                                gunData.Kick = kick;

                            float altKick;
                            if (float.TryParse(chunks[12], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out altKick))
                                gunData.AltKick = altKick;

                            float fireDelay;
                            if (float.TryParse(chunks[13], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fireDelay))
                                gunData.FireDelay = fireDelay;

                            float altFireDelay;
                            if (float.TryParse(chunks[14], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out altFireDelay))
                                gunData.AltFireDelay = altFireDelay;

                            float burstInterval;
                            if (float.TryParse(chunks[15], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out burstInterval))
                                gunData.BurstIntervalDelay = burstInterval;

                            float altBurstInterval;
                            if (float.TryParse(chunks[16], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out altBurstInterval))
                                gunData.AltBurstIntervalDelay = altBurstInterval;

                            float weight;
                            if (float.TryParse(chunks[17], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out weight))
                                gunData.Weight = weight;

                            float energyCost;
                            if (float.TryParse(chunks[18], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out energyCost))
                                gunData.EnergyCostPerShot = energyCost;

                            int numPellets;
                            // Pellet count uses int.TryParse without a culture argument, so it
                            // parses with the current culture.
                            if (int.TryParse(chunks[19], out numPellets))
                                gunData.NumPellets = numPellets;

                            float movementAimPenalty;
                            if (float.TryParse(chunks[20], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out movementAimPenalty))
                                gunData.MovementAimingPenalty = movementAimPenalty;

                            bool recoilOnFire;
                            // bool.TryParse accepts "true" or "false" in any case; other text
                            // leaves the default.
                            if (bool.TryParse(chunks[21], out recoilOnFire))
                                gunData.RecoilOnFire = recoilOnFire;

                            bool altRecoilOnFire;
                            if (bool.TryParse(chunks[22], out altRecoilOnFire))
                                gunData.AltRecoilOnFire = altRecoilOnFire;

                            float gunDamageMod;
                            if (float.TryParse(chunks[23], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out gunDamageMod))
                                gunData.GunDamageModifier = gunDamageMod;

                            float altGunDamageMod;
                            if (float.TryParse(chunks[24], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out altGunDamageMod))
                                gunData.AltGunDamageModifier = altGunDamageMod;

                            float chargeTime;
                            if (float.TryParse(chunks[25], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out chargeTime))
                                gunData.ChargeTime = chargeTime;

                            float altChargeTime;
                            if (float.TryParse(chunks[26], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out altChargeTime))
                                gunData.AltChargeTime = altChargeTime;

                            //and add it to the library of guns
                            _gunConfigDictionaryByName.Add(gunData.Name, gunData);
                            // The same GunData object goes into both dictionaries, and Add throws
                            // on a repeated name or item ID.
                            _gunConfigDictionaryByID.Add(gunData.ItemID, gunData);
                        }
                    }

                    streamReader.Close();
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads every tile element into a TileData with sprite bounds and optional flags, builds
        /// the sprite-name-to-ID map for TileHandler, resolves remapped IDs to existing tiles, adds
        /// the placeholder at 999, and finally copies everything into the ID-indexed
        /// _tileConfigArray.
        /// </summary>
        public static void LoadTileData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(TileDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                // Sprite name to tile ID, handed to TileHandler at the end; the first tile to use
                // a sprite name keeps it.
                Dictionary<string, int> spriteName2IdDict = new Dictionary<string, int>();
                // Remapped tiles are held back until every ordinary tile is in the dictionary, so
                // a remap can point at a tile defined later in the file.
                List<TileData> remappedTileDatas = new List<TileData>();

                foreach (var element in xDocument.Descendants("tile"))
                {
                    TileData tileData = new TileData();

                    // id, name, category and itemTextureName are required for every tile, remapped
                    // or not.
                    tileData.ID = int.Parse(element.Element("id").Value, CultureInfo.InvariantCulture);

                    tileData.Name = element.Element("name").Value;
                    
                    tileData.Category = element.Element("category").Value;

                    tileData.ItemTextureName = element.Element("itemTextureName").Value;

                    // Casting an XElement to string gives null when the element is missing, which
                    // is how each optional setting below is detected.
                    string remapTileIDString = (string)element.Element("remapTileID");
                    if (remapTileIDString != null)
                    {
                        // A remapped tile reads nothing further; it is stored only as an alias in
                        // the pass after this loop.
                        tileData.RemapTileID = int.Parse(remapTileIDString, CultureInfo.InvariantCulture);
                        remappedTileDatas.Add(tileData);
                        continue;
                    }

                    //Load the tile drops
                    foreach (var drop in element.Descendants("drop"))
                    {
                        // Each drop needs itemID and percentChance; the amount range is optional.
                        int itemID = Convert.ToInt32(drop.Attribute("itemID").Value, CultureInfo.InvariantCulture);

                        float percentChance = float.Parse(drop.Attribute("percentChance").Value, CultureInfo.InvariantCulture);

                        // The amount range defaults to exactly one item, so a drop without
                        // amountMin or amountMax yields 1.
                        int dropAmountMin = 1;
                        int dropAmountMax = 1;

                        string amountMinString = (string)drop.Attribute("amountMin");
                        if (amountMinString != null)
                        {
                            dropAmountMin = int.Parse(amountMinString, CultureInfo.InvariantCulture);
                        }

                        string amountMaxString = (string)drop.Attribute("amountMax");
                        if (amountMaxString != null)
                        {
                            dropAmountMax = int.Parse(amountMaxString, CultureInfo.InvariantCulture);
                        }

                        // The item ID is cast straight to InventoryItemType without checking that
                        // the value is defined.
                        tileData.Drops.Add(new TileDrop((InventoryItemType)itemID, percentChance, dropAmountMin, dropAmountMax));
                    }


                    // DropId stays 0 unless a dropId element is present.
                    tileData.DropId = 0;
                    {
                        string dropIDString = (string)element.Element("dropId");
                        if (dropIDString != null)
                        {
                            tileData.DropId = int.Parse(dropIDString, CultureInfo.InvariantCulture);
                        }
                    }

                    string upThroughString = (string)element.Element("upThrough");
                    if (upThroughString != null)
                    {
                        // bool.Parse accepts "true" or "false" in any case and throws on other
                        // text, which stops the whole tile load.
                        tileData.UpThrough = bool.Parse(upThroughString);
                    }
                    

                    {
                        string walkThroughString = (string)element.Element("walkThrough");
                        if (walkThroughString != null)
                        {
                            tileData.WalkThrough = bool.Parse(walkThroughString);
                        }
                    }

                    {
                        string canPickUpString = (string)element.Element("canPickUp");
                        if (canPickUpString != null)
                        {
                            tileData.CanPickUp = bool.Parse(canPickUpString);
                        }
                    }

                    {
                        string backgroundBreakableString = (string)element.Element("backgroundBreakable");
                        if (backgroundBreakableString != null)
                        {
                            tileData.BackgroundBreakable = bool.Parse(backgroundBreakableString);
                        }
                    }

                    {
                        string drawBehindEntitiesString = (string)element.Element("drawBehindEntities");
                        if (drawBehindEntitiesString != null)
                        {
                            tileData.DrawBehindEntities = bool.Parse(drawBehindEntitiesString);
                        }
                    }

                    // An alternate texture is detected by its own element; its map element is read
                    // with it and is null when absent.
                    if ((string)element.Element("alternateTexture") != null)
                    {
                        tileData.TexturePath = (string)element.Element("alternateTexture");

                        tileData.TextureMapPath = (string)element.Element("alternateTextureMap");
                    }

                    {
                        string isBackgroundString = (string)element.Element("isBackground");  
                        if (isBackgroundString != null)
                        {
                            tileData.IsBackground = bool.Parse(isBackgroundString);
                        }
                    }
                    

                    {
                        string isLadderString = (string)element.Element("isLadder");    
                        if (isLadderString != null)
                        {
                            // The three ladder sprite bounds are looked up whenever isLadder is
                            // present, even when its value is false.
                            tileData.IsLadder = bool.Parse(isLadderString);

                            tileData.LadderTopSpriteBounds = ContentHandler.GetCompiledRectangle(
                                "SpriteSheets/tileSpriteSheetMap",
                                    (string)element.Element("ladderTopSpriteName"));

                            tileData.LadderTopWithRailSpriteBounds = ContentHandler.GetCompiledRectangle(
                                "SpriteSheets/tileSpriteSheetMap",
                                    (string)element.Element("ladderTopWithRailSpriteName"));

                            tileData.LadderBottomBitSpriteBounds = ContentHandler.GetCompiledRectangle(
                                "SpriteSheets/tileSpriteSheetMap",
                                    (string)element.Element("ladderBottomBitSpriteName"));
                        }
                    }
                    

                    {
                        string canFlipString = (string)element.Element("canFlip");                   
                        if (canFlipString != null)
                        {
                            // These flags compare against lowercase "true" exactly, so "True" is
                            // read as false; the elevator and stretch flags further down use
                            // ToUpper and accept any case.
                            if (canFlipString == @"true")
                                tileData.CanFlip = true;
                            else tileData.CanFlip = false;
                        }
                    }

                    {
                        string canRotateString = (string)element.Element("canRotate");
                        if (canRotateString != null)
                        {
                            if (canRotateString == @"true")
                                tileData.CanRotate = true;
                            else tileData.CanRotate = false;
                        }
                    }

                    {
                        string isSlopeString = (string)element.Element("isSlope");
                        if (isSlopeString != null)
                        {
                            if (isSlopeString == @"true")
                                tileData.IsSlope = true;
                            else tileData.IsSlope = false;
                        }
                    }

                    {
                        string isBlobString = (string)element.Element("isBlob");
                        if (isBlobString != null)
                        {
                            if (isBlobString == @"true")
                                tileData.IsBlob = true;
                            else tileData.IsBlob = false;
                        }
                    }

                    {
                        string densityString = (string)element.Element("density");

                        if (densityString != null)
                        {
                            // Density is parsed as an integer only when the element is present.
                            int density = int.Parse(densityString, CultureInfo.InvariantCulture);
                            tileData.Density = density;
                        }
                    }

                    // One rectangle per tileImageName element, in document order, all looked up in
                    // the tile sprite sheet map.
                    var elements = element.Descendants("tileImageName");

                    Rectangle[] rectangles = new Rectangle[elements.Count()];

                    int count = 0;

                    foreach (var element1 in elements)
                    {
                        rectangles[count] = ContentHandler.GetCompiledRectangle("SpriteSheets/tileSpriteSheetMap",
                            element1.Value);
                        count++;

                        // A sprite name already claimed by an earlier tile is not reassigned, so
                        // the map points at the first tile that listed it.
                        if (!spriteName2IdDict.ContainsKey(element1.Value))
                            spriteName2IdDict.Add(element1.Value, tileData.ID);
                    }

                    tileData.SpriteBounds = rectangles;

                    // hasFringe must be present on every non-remapped tile, or reading Value
                    // throws. Only "1" turns fringes on; any other value leaves them off.
                    if (element.Element("hasFringe").Value == @"1")
                    {
                        tileData.FringePriority = int.Parse(element.Element("fringePriority").Value, CultureInfo.InvariantCulture);

                        tileData.CenterFringeBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/oreSpriteSheetMap",
                            element.Element("fringeCenterImage").Value);

                        tileData.EdgeFringeBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/oreSpriteSheetMap",
                            element.Element("fringeEdgeImage").Value);

                        tileData.SingleFringeBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/oreSpriteSheetMap",
                            element.Element("fringeSingleImage").Value);

                        tileData.HasFringe = true;

                        // Center fringe variants are optional; with none listed,
                        // FringeCenterSpriteBounds keeps its default.
                        var fringeImageNameElements = element.Descendants("fringeCenterName");

                        int numFringeSprites = fringeImageNameElements.Count();

                        if (numFringeSprites > 0)
                        {
                            Rectangle[] fringeImages = new Rectangle[numFringeSprites];
                            int fringeCount = 0;
                            foreach (var fringeElement in fringeImageNameElements)
                            {
                                fringeImages[fringeCount] = ContentHandler.GetCompiledRectangle(
                                    "SpriteSheets/oreSpriteSheetMap",
                                    fringeElement.Value);
                                fringeCount++;
                            }

                            tileData.FringeCenterSpriteBounds = fringeImages;
                        }
                    }


                    // Corner fringes depend only on fringeCornerImage being present, not on
                    // hasFringe.
                    string fringeCornerImageString = (string)element.Element("fringeCornerImage");
                    if (fringeCornerImageString != null)
                    {
                        tileData.HasCornerFringe = true;

                        tileData.CornerFringeBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/oreSpriteSheetMap",
                            fringeCornerImageString);
                    }

                    {
                        string drawShadedCornersString = (string)element.Element("drawShadedCorners");
                        if (drawShadedCornersString != null &&
                            drawShadedCornersString == @"true")
                        {
                            tileData.DrawShadedCorners = true;
                        }
                    }

                    // A meshing tile also loads the three stretch textures from the tile sheet.
                    string meshesWithTileIDString = (string)element.Element("meshesWithTileID");    
                    if (meshesWithTileIDString != null)
                    {
                        tileData.MeshesWithTileID = int.Parse(meshesWithTileIDString, CultureInfo.InvariantCulture);

                        tileData.StretchLeftSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap",
                            (string)element.Element("stretchLeftTexture"));

                        tileData.StretchRightSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap",
                            (string)element.Element("stretchRightTexture"));

                        tileData.StretchCenterSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap",
                            (string)element.Element("stretchCenterTexture"));
                    }

                    string stretchesString = (string)element.Element("stretches");
                    // The stretch textures are looked up whenever stretches is present, but the
                    // flag is set only for "true" in any case. The hover and press variants are
                    // optional.
                    if (stretchesString != null)
                    {
                        if (stretchesString.ToUpper() == "TRUE")
                            tileData.Stretches = true;

                        tileData.StretchLeftSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap",
                            (string)element.Element("stretchLeftTexture"));

                        tileData.StretchRightSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap",
                            (string)element.Element("stretchRightTexture"));

                        tileData.StretchCenterSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap",
                            (string)element.Element("stretchCenterTexture"));

                        if (element.Element("stretchLeftHoverTexture") != null)
                        {
                            tileData.StretchLeftHoverSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap", (string)element.Element("stretchLeftHoverTexture"));
                        }

                        if (element.Element("stretchLeftPressTexture") != null)
                        {
                            tileData.StretchLeftPressSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap", (string)element.Element("stretchLeftPressTexture"));
                        }

                        if (element.Element("stretchCenterHoverTexture") != null)
                        {
                            tileData.StretchCenterHoverSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap", (string)element.Element("stretchCenterHoverTexture"));
                        }

                        if (element.Element("stretchCenterPressTexture") != null)
                        {
                            tileData.StretchCenterPressSpriteBounds = ContentHandler.GetCompiledRectangle(
                            "SpriteSheets/tileSpriteSheetMap", (string)element.Element("stretchCenterPressTexture"));
                        }
                    }

                    {
                        string slopeMatchingTileIDString = (string)element.Element("slopeMatchingTileID");
                        // Both slope IDs are optional and parsed as integers with the invariant
                        // culture.
                        if (slopeMatchingTileIDString != null)
                        {
                            tileData.SlopeMatchingTileID = int.Parse(element.Element("slopeMatchingTileID").Value,
                                CultureInfo.InvariantCulture);
                        }
                    }

                    {
                        string naturalSlopeTileIDString = (string)element.Element("naturalSlopeTileID");
                        if (naturalSlopeTileIDString != null)
                        {
                            tileData.NaturalSlopeTileID = int.Parse(element.Element("naturalSlopeTileID").Value,
                                CultureInfo.InvariantCulture);
                        }
                    }

                    {
                        string centerHorizontallyString = (string)element.Element("centerHorizontally");
                        if (centerHorizontallyString != null &&
                            centerHorizontallyString == @"true")
                        {
                            tileData.CenterHorizontally = true;
                        }
                    }

                    {
                        string centerVerticallyString =  (string)element.Element("centerVertically");
                        if (centerVerticallyString != null &&
                            centerVerticallyString.ToUpper() == "TRUE")
                        {
                            tileData.CenterVertically = true;
                        }
                    }

                    {
                        string isElevatorShaftString = (string)element.Element("isElevatorShaft");
                        if (isElevatorShaftString != null)
                        {
                            // An elevator shaft also loads the stretch textures. When
                            // meshesWithTileID, stretches and isElevatorShaft are all present,
                            // each later block assigns the same three bounds again from the same
                            // elements.
                            if (isElevatorShaftString.ToUpper() == "TRUE")
                            {
                                tileData.IsElevatorShaft = true;

                                tileData.StretchLeftSpriteBounds = ContentHandler.GetCompiledRectangle(
                                    "SpriteSheets/tileSpriteSheetMap",
                                    (string)element.Element("stretchLeftTexture"));

                                tileData.StretchRightSpriteBounds = ContentHandler.GetCompiledRectangle(
                                    "SpriteSheets/tileSpriteSheetMap",
                                    (string)element.Element("stretchRightTexture"));

                                tileData.StretchCenterSpriteBounds = ContentHandler.GetCompiledRectangle(
                                    "SpriteSheets/tileSpriteSheetMap",
                                    (string)element.Element("stretchCenterTexture"));
                            }
                            else
                            {
                                tileData.IsElevatorShaft = false;
                            }
                        }
                    }

                    {
                        string isElevatorFloorString = (string)element.Element("isElevatorFloor");
                        if (isElevatorFloorString != null)
                        {
                            if (isElevatorFloorString.ToUpper() == "TRUE")
                            {
                                tileData.IsElevatorFloor = true;
                            }
                            else
                            {
                                tileData.IsElevatorFloor = false;
                            }
                        }
                    }

                    {
                        string stretchesVerticalString = (string)element.Element("stretchesVertical");
                        if (stretchesVerticalString != null)
                        {
                            if (stretchesVerticalString.ToUpper() == "TRUE")
                                tileData.StretchesVertical = true;
                            else tileData.StretchesVertical = false;
                        }
                    }

                    // Add throws when two tiles share an ID.
                    _tileConfigDictionary.Add(tileData.ID, tileData);
                    // Names are stored upper-cased, so GetTileDataByTileName finds a tile only
                    // when given the upper-cased name.
                    if (!_tileDataByTileNameDictionary.ContainsKey(tileData.Name.ToUpper()))
                    {
                        _tileDataByTileNameDictionary.Add(tileData.Name.ToUpper(), tileData);
                    }
                }

                //Load remapped tile datas that reference an existing/already loaded tileData
                foreach (TileData remapTileData in remappedTileDatas)
                {
                    // Remapping shares the object: a tile with ID 300 and remapTileID 12 makes
                    // entry 300 the same TileData as entry 12. The target must be an ordinary
                    // tile, or the lookup throws KeyNotFoundException, and the new ID must not be
                    // in use, or Add throws.
                    int remapToID = remapTileData.ID;
                    int remapFromID = remapTileData.RemapTileID;
                    TileData existingTileData = _tileConfigDictionary[remapFromID];

                    _tileConfigDictionary.Add(remapToID, existingTileData);
                }


                TileData dummyTileData = new TileData(); //used by construction system to compare against placeholder tiles
                _tileConfigDictionary.Add(999, dummyTileData);

                // The map built above replaces TileHandler's sprite-name map.
                TileHandler._tileSpriteName2ID = spriteName2IdDict;

                fileStream.Close();
            }

            // A Dictionary's Keys and Values enumerate in matching order, so ids[i] is the ID of
            // tileDatas[i].
            int[] ids = _tileConfigDictionary.Keys.ToArray();
            TileData[] tileDatas = _tileConfigDictionary.Values.ToArray();

            // The highest ID sets the list length; the placeholder at 999 makes it at least 1000.
            int maxTileId = 0;
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] > maxTileId)
                {
                    maxTileId = ids[i];
                }
            }

            // The constructor argument sets only capacity; Count starts at 0 and grows through the
            // loop below.
            _tileConfigArray = new List<TileData>(maxTileId + 1);
            for (int i = 0; i < ids.Length; i++)
            {
                int tileId = ids[i];
                TileData tileData = tileDatas[i];
                // Slots are padded with null up to each ID. With IDs 0, 1, 5 and 999, slots 2 to 4
                // and 6 to 998 stay null and Count ends at 1000.
                while (_tileConfigArray.Count < tileId + 1)
                {
                    _tileConfigArray.Add(null);
                }

                _tileConfigArray[tileId] = tileData;
            }
        }



        /// <summary>
        /// Reads the older biome XML, where settings are child elements: parallax items and ground
        /// scatters per biome, stored in _biomeConfigDictionary by name.
        /// </summary>
        public static void LoadBiomeData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(BiomeDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                foreach (var element in xDocument.Descendants("biome"))
                {
                    string biomeName = element.Element("name").Value;

                    BiomeData biomeData = new BiomeData();
                    biomeData.Name = biomeName;

                    // The texture map path read here is the one every sprite bounds lookup for
                    // this biome uses.
                    biomeData.BackgroundObjectsTexturePath = element.Element("backgroundObjectsTexturePath").Value;
                    biomeData.BackgroundObjectsTextureMapPath = (element.Element("backgroundObjectsTextureMapPath").Value);

                    List<BackgroundObjectType> bgObjectTypes = new List<BackgroundObjectType>();

                    // Parallax items keep document order and need every child element read below.
                    foreach (var parallexElement in element.Descendants("parallaxItem"))
                    {
                        BackgroundObjectType bgObjectType = new BackgroundObjectType();

                        bgObjectType.ImageName = parallexElement.Element("imageName").Value;
                        bgObjectType.SpriteBounds = ContentHandler.GetCompiledRectangle(biomeData.BackgroundObjectsTextureMapPath,
                            parallexElement.Element("imageName").Value);

                        bgObjectType.BaseStartX = int.Parse(parallexElement.Element("baseStartX").Value,
                            CultureInfo.InvariantCulture);
                        bgObjectType.BaseEndX = int.Parse(parallexElement.Element("baseEndX").Value,
                            CultureInfo.InvariantCulture);

                        bgObjectType.MinScale = float.Parse(parallexElement.Element("minScale").Value,
                            CultureInfo.InvariantCulture);
                        bgObjectType.MaxScale = float.Parse(parallexElement.Element("maxScale").Value,
                            CultureInfo.InvariantCulture);

                        bgObjectType.Weight = int.Parse(parallexElement.Element("randomWeight").Value,
                            CultureInfo.InvariantCulture);

                        bgObjectType.Type = parallexElement.Element("type").Value;

                        bgObjectTypes.Add(bgObjectType);
                    }

                    biomeData.BackgroundObjectTypes = bgObjectTypes;

                    List<BackgroundObjectType> groundScatterTypes = new List<BackgroundObjectType>();

                    // Ground scatters are grouped by their type text; the grouped dictionary is
                    // what the biome keeps.
                    Dictionary<string, List<BackgroundObjectType>> groundScatterTypeDict = new Dictionary<string, List<BackgroundObjectType>>();

                    foreach (var parallexElement in element.Descendants("groundScatter"))
                    {
                        BackgroundObjectType bgObjectType = new BackgroundObjectType();

                        // Ground scatters are never scaled, so both scale limits are fixed at 1.
                        bgObjectType.MinScale = 1;
                        bgObjectType.MaxScale = 1;

                        bgObjectType.ImageName = parallexElement.Element("imageName").Value;
                        bgObjectType.SpriteBounds = ContentHandler.GetCompiledRectangle(biomeData.BackgroundObjectsTextureMapPath,
                            bgObjectType.ImageName);

                        bgObjectType.BaseStartX = int.Parse(parallexElement.Element("baseStartX").Value,
                            CultureInfo.InvariantCulture);
                        bgObjectType.BaseEndX = int.Parse(parallexElement.Element("baseEndX").Value,
                            CultureInfo.InvariantCulture);

                        bgObjectType.Weight = int.Parse(parallexElement.Element("randomWeight").Value,
                            CultureInfo.InvariantCulture);

                        groundScatterTypes.Add(bgObjectType);

                        string type = parallexElement.Element("type").Value;

                        if (groundScatterTypeDict.ContainsKey(type))
                        {
                            groundScatterTypeDict[type].Add(bgObjectType);
                        }
                        else
                        {
                            List<BackgroundObjectType> bgObjectTypesByType = new List<BackgroundObjectType>();
                            bgObjectTypesByType.Add(bgObjectType);
                            groundScatterTypeDict.Add(type, bgObjectTypesByType);
                        }

                        // Add throws when an image name repeats, including across different biomes
                        // in this file.
                        _backgroundObjectConfigDictionary.Add(bgObjectType.ImageName, bgObjectType);
                    }

                    biomeData.GroundScatterTypeDict = groundScatterTypeDict;

                    // Add throws when two biomes share a name.
                    _biomeConfigDictionary.Add(biomeName, biomeData);
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads the newer biome XML, where settings are attributes. Bushes and trees are loaded
        /// from the same document first, then each biome gets its grass, scatters, background
        /// objects and clusters and is passed to BiomeHandler.
        /// </summary>
        public static void LoadNewBiomeData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(NewBiomeDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                LoadBushes(xDocument);
                LoadTrees(xDocument);

                foreach (var biomeElement in xDocument.Descendants("biome"))
                {
                    string name = biomeElement.Attribute("name").Value;
                    // The biome type is an integer attribute cast straight to BiomeType.
                    BiomeType biomeType = (BiomeType)int.Parse(biomeElement.Attribute("biomeTypeID").Value, CultureInfo.InvariantCulture);

                    string backgroundObjectsTexturePath = biomeElement.Attribute("backgroundObjectsTexturePath").Value;
                    Texture2D backgroundObjectTexture = ContentHandler.GetTexture(backgroundObjectsTexturePath);
                    string backgroundObjectsTextureMapPath = biomeElement.Attribute("backgroundObjectsTextureMapPath").Value;

                    BiomeData biomeData = new BiomeData();
                    biomeData.Name = name;
                    biomeData.BiomeType = biomeType;
                    biomeData.BackgroundObjectsTexture = ContentHandler.GetTexture(backgroundObjectsTexturePath);
                    biomeData.BackgroundObjectsTexturePath = backgroundObjectsTexturePath;
                    biomeData.BackgroundObjectsTextureMapPath = backgroundObjectsTextureMapPath;



                    // The helpers fill biomeData in place; all but the cluster loader also record
                    // which texture each image name belongs to.
                    LoadBiomeGrass(biomeElement, biomeData, backgroundObjectTexture);
                    LoadBiomeGroundScatters(biomeElement, biomeData, backgroundObjectTexture);
                    LoadBiomeBackgroundObjects(biomeElement, biomeData, backgroundObjectTexture);
                    LoadBiomeClusters(biomeElement, biomeData);

                    // Biomes from this file go to BiomeHandler instead of _biomeConfigDictionary.
                    BiomeHandler.AddBiomeDataToDict(biomeData);
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Sets the biome's tall grass image names by size and records each image's sprite sheet
        /// texture.
        /// </summary>
        private static void LoadBiomeGrass(XElement biomeXMLData, BiomeData biomeData, Texture2D backgroundObjectsTexture)
        {
            foreach (var groundScatterElement in biomeXMLData.Descendants("tallGrass"))
            {
                int size = int.Parse(groundScatterElement.Attribute("size").Value, CultureInfo.InvariantCulture);
                string imageName = groundScatterElement.Attribute("imageName").Value;

                // Sizes 32, 64 and 128 fill the matching name; any other size sets no name, but
                // the image is still registered below.
                switch (size)
                {
                    case 32:
                        biomeData.TallGrass32Name = imageName;
                        break;
                    case 64:
                        biomeData.TallGrass64Name = imageName;
                        break;
                    case 128:
                        biomeData.TallGrass128Name = imageName;
                        break;
                }

                // The first biome to register an image name decides its texture.
                if (!_backgroundObjectName2Texture.ContainsKey(imageName))
                {
                    _backgroundObjectName2Texture.Add(imageName, backgroundObjectsTexture);
                }
            }
        }

        /// <summary>
        /// Groups the biome's ground scatters by type, registers each with BiomeHandler, and
        /// records its texture.
        /// </summary>
        private static void LoadBiomeGroundScatters(XElement biomeXMLData, BiomeData biomeData, Texture2D backgroundObjectsTexture)
        {
            Dictionary<string, List<BackgroundObjectType>> groundScatterTypeDict = new Dictionary<string, List<BackgroundObjectType>>();

            List<BackgroundObjectType> allGroundScatterTypes = new List<BackgroundObjectType>();

            foreach (var groundScatterElement in biomeXMLData.Descendants("groundScatter"))
            {
                string imageName = groundScatterElement.Attribute("imageName").Value;
                int baseStartX = int.Parse(groundScatterElement.Attribute("baseStartX").Value, CultureInfo.InvariantCulture);
                int baseEndX = int.Parse(groundScatterElement.Attribute("baseEndX").Value, CultureInfo.InvariantCulture);
                int randomWeight = int.Parse(groundScatterElement.Attribute("randomWeight").Value, CultureInfo.InvariantCulture);

                string type = groundScatterElement.Attribute("type").Value;

                BackgroundObjectType groundScatterType = new BackgroundObjectType();
                groundScatterType.ImageName = imageName;
                groundScatterType.BaseStartX = baseStartX;
                groundScatterType.BaseEndX = baseEndX;
                groundScatterType.Weight = randomWeight;
                groundScatterType.MinScale = 1;
                groundScatterType.MaxScale = 1;

                groundScatterType.SpriteBounds
                    = ContentHandler.GetCompiledRectangle(biomeData.BackgroundObjectsTextureMapPath, groundScatterType.ImageName);

                // Grouping example: scatters of types "rock", "rock", "flower" give a "rock" list
                // of two and a "flower" list of one, each in document order.
                if (groundScatterTypeDict.ContainsKey(type))
                {
                    groundScatterTypeDict[type].Add(groundScatterType);
                }
                else
                {
                    List<BackgroundObjectType> bgObjectTypes = new List<BackgroundObjectType>();
                    bgObjectTypes.Add(groundScatterType);
                    groundScatterTypeDict.Add(type, bgObjectTypes);
                }

                if (!_backgroundObjectName2Texture.ContainsKey(imageName))
                {
                    _backgroundObjectName2Texture.Add(imageName, backgroundObjectsTexture);
                }

                // Each scatter is also registered with BiomeHandler, alongside the grouped
                // dictionary stored on the biome.
                BiomeHandler.AddBackgroundObjectToDict(groundScatterType);
            }

            // The grouped dictionary replaces whatever the biome held before.
            biomeData.GroundScatterTypeDict = groundScatterTypeDict;
        }

        /// <summary>
        /// Builds the biome's parallax background objects from attributes, registering each with
        /// BiomeHandler and, if the name is new, in this class's name and texture maps.
        /// </summary>
        private static void LoadBiomeBackgroundObjects(XElement biomeXMLData, BiomeData biomeData, Texture2D backgroundObjectsTexture)
        {
            List<BackgroundObjectType> parallaxBackgroundObjectTypes = new List<BackgroundObjectType>();

            foreach (var parallexElement in biomeXMLData.Descendants("parallaxItem"))
            {
                BackgroundObjectType newType = new BackgroundObjectType();

                newType.ImageName = parallexElement.Attribute("imageName").Value;
                newType.SpriteBounds = ContentHandler.GetCompiledRectangle(biomeData.BackgroundObjectsTextureMapPath,
                    parallexElement.Attribute("imageName").Value);

                newType.BaseStartX = int.Parse(parallexElement.Attribute("baseStartX").Value, CultureInfo.InvariantCulture);
                newType.BaseEndX = int.Parse(parallexElement.Attribute("baseEndX").Value, CultureInfo.InvariantCulture);

                newType.MinScale = float.Parse(parallexElement.Attribute("minScale").Value, CultureInfo.InvariantCulture);
                newType.MaxScale = float.Parse(parallexElement.Attribute("maxScale").Value, CultureInfo.InvariantCulture);

                newType.Weight = int.Parse(parallexElement.Attribute("randomWeight").Value, CultureInfo.InvariantCulture);

                newType.Type = parallexElement.Attribute("type").Value;

                parallaxBackgroundObjectTypes.Add(newType);

                BiomeHandler.AddBackgroundObjectToDict(newType);

                // The guard keeps an entry an earlier biome or the older biome file registered, so
                // the first definition of an image name wins here.
                if (!_backgroundObjectConfigDictionary.ContainsKey(newType.ImageName))
                {
                    _backgroundObjectConfigDictionary.Add(newType.ImageName, newType);
                }

                if (!_backgroundObjectName2Texture.ContainsKey(newType.ImageName))
                {
                    _backgroundObjectName2Texture.Add(newType.ImageName, backgroundObjectsTexture);
                }
            }

            biomeData.BackgroundObjectTypes = parallaxBackgroundObjectTypes;
        }

        

        /// <summary>
        /// Reads cluster definitions (type, weight, width, count range) into the biome's cluster
        /// list.
        /// </summary>
        private static void LoadBiomeClusters(XElement biomeXMLData, BiomeData biomeData)
        {
            List<BackgroundObjectCluster> bgClusters = new List<BackgroundObjectCluster>();

            foreach (var clusterElement in biomeXMLData.Descendants("cluster"))
            {
                string type = clusterElement.Attribute("type").Value;
                // Every attribute is required, and each count is parsed as an integer with the
                // invariant culture.
                int weight = int.Parse(clusterElement.Attribute("weight").Value, CultureInfo.InvariantCulture);

                float clusterWidth = float.Parse(clusterElement.Attribute("clusterWidth").Value, CultureInfo.InvariantCulture);

                int clusterCountMin = int.Parse(clusterElement.Attribute("clusterCountMin").Value, CultureInfo.InvariantCulture);
                int clusterCountMax = int.Parse(clusterElement.Attribute("clusterCountMax").Value, CultureInfo.InvariantCulture);

                BackgroundObjectCluster backgroundObjectCluster = new BackgroundObjectCluster(type, weight, clusterWidth,
                    clusterCountMin, clusterCountMax);

                bgClusters.Add(backgroundObjectCluster);
            }

            biomeData.BackgroundObjectClusters = bgClusters;
        }

        /// <summary>
        /// Reads bush trunks, then leaf clusters, then bushes. The order is required because each
        /// bush resolves its trunk and leaf-cluster IDs through the static dictionaries filled by
        /// the first two loops.
        /// </summary>
        private static void LoadBushes(XDocument biomesXMLData)
        {
            // All trunks and leaf clusters share this one sprite sheet texture.
            Texture2D bushSpriteSheet = ContentHandler.GetTexture(_bushSpriteSheetPath);

            //Load trunks first
            List<BushTrunkData> bushTrunkDataList = new List<BushTrunkData>();
            // The local collections are handed to BiomeHandler, while _bushTrunkDataDictionary
            // gets the same objects for the lookups made further down.
            Dictionary<int, BushTrunkData> bushTrunkDataDict = new Dictionary<int, BushTrunkData>();

            foreach (var trunkElement in biomesXMLData.Descendants("trunk"))
            {
                BushTrunkData newBushTrunkData = new BushTrunkData();

                newBushTrunkData.ID = int.Parse(trunkElement.Attribute("id").Value, CultureInfo.InvariantCulture);
                newBushTrunkData.ImageName = trunkElement.Attribute("imageName").Value;

                newBushTrunkData.BaseStartX = int.Parse(trunkElement.Attribute("baseStartX").Value, CultureInfo.InvariantCulture);
                newBushTrunkData.BaseEndX = int.Parse(trunkElement.Attribute("baseEndX").Value, CultureInfo.InvariantCulture);

                // Optional and required leaf-cluster counts are separate min/max ranges, matching
                // the optional and required limb tip lists read below.
                newBushTrunkData.MinOptionalLeafClusters = int.Parse(trunkElement.Attribute("minOptionalLeafClusters").Value, CultureInfo.InvariantCulture);
                newBushTrunkData.MaxOptionalLeafClusters = int.Parse(trunkElement.Attribute("maxOptionalLeafClusters").Value, CultureInfo.InvariantCulture);

                newBushTrunkData.MinRequiredLeafClusters = int.Parse(trunkElement.Attribute("minRequiredLeafClusters").Value, CultureInfo.InvariantCulture);
                newBushTrunkData.MaxRequiredLeafClusters = int.Parse(trunkElement.Attribute("maxRequiredLeafClusters").Value, CultureInfo.InvariantCulture);

                newBushTrunkData.TipDeviationX = float.Parse(trunkElement.Attribute("tipDeviationX").Value, CultureInfo.InvariantCulture);
                newBushTrunkData.TipDeviationY = float.Parse(trunkElement.Attribute("tipDeviationY").Value, CultureInfo.InvariantCulture);

                newBushTrunkData.SpriteSheet = bushSpriteSheet;

                newBushTrunkData.SpriteBounds = ContentHandler.GetCompiledRectangle(
                    _bushSpriteSheetMapPath, newBushTrunkData.ImageName);

                _bushSpriteSheetPath = "SpriteSheets/Biomes/bushSpriteSheet";
                _bushSpriteSheetMapPath = "SpriteSheets/Biomes/bushSpriteSheetMap";

                // Direct fruit data is kept in three parallel lists, so index i of each describes
                // the same fruit spot.
                IEnumerable<XElement> elements = trunkElement.Descendants("directFruitPosition");

                List<Vector2> directFruitPositions = new List<Vector2>();
                List<InventoryItemType> directFruitTypes = new List<InventoryItemType>();
                List<Vector2> directFruitTimes = new List<Vector2>();
                foreach (var directProductionElement in elements)
                {
                    int posX = int.Parse(directProductionElement.Attribute("posX").Value, CultureInfo.InvariantCulture);
                    int posY = int.Parse(directProductionElement.Attribute("posY").Value, CultureInfo.InvariantCulture);

                    InventoryItemType fruitItemType = (InventoryItemType)int.Parse(directProductionElement.Attribute("fruitItemTypeID").Value, 
                        CultureInfo.InvariantCulture);

                    int fruitGrowTimeMinSeconds = int.Parse(directProductionElement.Attribute("fruitGrowTimeMinSeconds").Value, CultureInfo.InvariantCulture);

                    int fruitGrowTimeMaxSeconds = int.Parse(directProductionElement.Attribute("fruitGrowTimeMaxSeconds").Value, CultureInfo.InvariantCulture);

                    directFruitPositions.Add(new Vector2(posX, posY));
                    directFruitTypes.Add(fruitItemType);
                    // Grow times are packed into a Vector2 with X as the minimum and Y as the
                    // maximum seconds, so 30 and 90 give (30, 90).
                    directFruitTimes.Add(new Vector2(fruitGrowTimeMinSeconds, fruitGrowTimeMaxSeconds));
                }

                List<IntPoint> optionalLimbTips = new List<IntPoint>();

                // limbTip elements go to the optional list and requiredLimbTip elements to the
                // required list, each in document order.
                foreach (var element in trunkElement.Descendants("limbTip"))
                {
                    int locX = int.Parse(element.Attribute("locX").Value, CultureInfo.InvariantCulture);
                    int locY = int.Parse(element.Attribute("locY").Value, CultureInfo.InvariantCulture);
                    IntPoint pt = new IntPoint(locX, locY);
                    optionalLimbTips.Add(pt);
                }
                newBushTrunkData.OptionalLimbTips = optionalLimbTips;

                List<IntPoint> requiredLimbTips = new List<IntPoint>();

                foreach (var element in trunkElement.Descendants("requiredLimbTip"))
                {
                    int locX = int.Parse(element.Attribute("locX").Value, CultureInfo.InvariantCulture);
                    int locY = int.Parse(element.Attribute("locY").Value, CultureInfo.InvariantCulture);
                    IntPoint pt = new IntPoint(locX, locY);
                    requiredLimbTips.Add(pt);
                }
                newBushTrunkData.RequiredLimbTips = requiredLimbTips;

                newBushTrunkData.DirectFruitPositions = directFruitPositions;
                newBushTrunkData.DirectFruitTypes = directFruitTypes;
                newBushTrunkData.DirectFruitTimes = directFruitTimes;

                bushTrunkDataList.Add(newBushTrunkData);
                bushTrunkDataDict.Add(newBushTrunkData.ID, newBushTrunkData);
                // Add throws when two trunks share an ID, in either dictionary.
                _bushTrunkDataDictionary.Add(newBushTrunkData.ID, newBushTrunkData);
            }

            BiomeHandler.BushTrunkDataList = bushTrunkDataList;
            BiomeHandler.BushTrunkDataDict = bushTrunkDataDict;

            List<BushLeafClusterData> bushLeafClusterDataList = new List<BushLeafClusterData>();
            Dictionary<int, BushLeafClusterData> bushLeafClusterDataDict = new Dictionary<int, BushLeafClusterData>();
            // Leaf clusters follow the same pattern: a list and a dictionary for BiomeHandler plus
            // the static dictionary used for lookups.
            foreach (var leafClusterElement in biomesXMLData.Descendants("leafCluster"))
            {
                BushLeafClusterData newBushLeafClusterData = new BushLeafClusterData();

                newBushLeafClusterData.ID = int.Parse(leafClusterElement.Attribute("id").Value, CultureInfo.InvariantCulture);
                newBushLeafClusterData.ImageName = leafClusterElement.Attribute("imageName").Value;

                int originX = int.Parse(leafClusterElement.Attribute("originX").Value, CultureInfo.InvariantCulture);
                int originY = int.Parse(leafClusterElement.Attribute("originY").Value, CultureInfo.InvariantCulture);
                newBushLeafClusterData.Origin = new Vector2(originX, originY);

                newBushLeafClusterData.MinScale = float.Parse(leafClusterElement.Attribute("minScale").Value, CultureInfo.InvariantCulture);
                newBushLeafClusterData.MaxScale = float.Parse(leafClusterElement.Attribute("maxScale").Value, CultureInfo.InvariantCulture);

                newBushLeafClusterData.RandAngle = float.Parse(leafClusterElement.Attribute("randAngle").Value, CultureInfo.InvariantCulture);

                newBushLeafClusterData.SpriteSheet = bushSpriteSheet;

                newBushLeafClusterData.SpriteBounds = ContentHandler.GetCompiledRectangle(
                                    _bushSpriteSheetMapPath, newBushLeafClusterData.ImageName);

                List<InventoryItemType> fruitTypes = new List<InventoryItemType>();

                // Each fruit element adds one item type the cluster can bear, cast from an
                // integer.
                foreach (var element in leafClusterElement.Descendants("fruit"))
                {
                    InventoryItemType inventoryItemType = (InventoryItemType)int.Parse(element.Attribute("inventoryItemTypeID").Value, CultureInfo.InvariantCulture);
                    fruitTypes.Add(inventoryItemType);
                }

                newBushLeafClusterData.FruitTypes = fruitTypes;

                bushLeafClusterDataList.Add(newBushLeafClusterData);
                bushLeafClusterDataDict.Add(newBushLeafClusterData.ID, newBushLeafClusterData);
                _bushLeafClusterDataDictionary.Add(newBushLeafClusterData.ID, newBushLeafClusterData);
            }

            BiomeHandler.BushLeafClusterDataList = bushLeafClusterDataList;
            BiomeHandler.BushLeafClusterDataDict = bushLeafClusterDataDict;

            //Bush Data
            Dictionary<int, BushData> bushDataDict = new Dictionary<int, BushData>();
            Dictionary<int, BushData> bushDataBySeedIDDict = new Dictionary<int, BushData>();
            Dictionary<int, BushData> bushDataByFruitTypeIDDict = new Dictionary<int, BushData>();

            // Bushes come last because they refer to trunk and leaf-cluster IDs loaded above.
            foreach (var bushElement in biomesXMLData.Descendants("bush"))
            {
                int id = int.Parse(bushElement.Attribute("id").Value, CultureInfo.InvariantCulture);
                string name = bushElement.Attribute("name").Value;

                int seedItemTypeID = int.Parse(bushElement.Attribute("seedItemTypeID").Value, CultureInfo.InvariantCulture);
                int fruitItemTypeID = int.Parse(bushElement.Attribute("fruitItemTypeID").Value, CultureInfo.InvariantCulture);

                int minSeedlingGrowSeconds = int.Parse(bushElement.Attribute("minSeedlingGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxSeedlingGrowSeconds = int.Parse(bushElement.Attribute("maxSeedlingGrowSeconds").Value, CultureInfo.InvariantCulture);

                // GetBushLeafClusterData returns null for an unknown ID, so a bad reference adds a
                // null to the list rather than throwing.
                IEnumerable<XElement> leafClusterElements = bushElement.Descendants("validLeafCluster");
                List<BushLeafClusterData> bushLeafCLuster = new List<BushLeafClusterData>();
                foreach (var element in leafClusterElements)
                {
                    int bushLeafClusterId = int.Parse(element.Attribute("id").Value, CultureInfo.InvariantCulture);
                    bushLeafCLuster.Add(GetBushLeafClusterData(bushLeafClusterId));
                }

                // Small, medium and large trunk lists are resolved the same way, and an unknown
                // trunk ID also adds null.
                IEnumerable<XElement> validSmallTrunkElement = bushElement.Descendants("validSmallTrunk");
                List<BushTrunkData> smallBushTrunkDatas = new List<BushTrunkData>();
                foreach (var element in validSmallTrunkElement)
                {
                    int bushTrunkDataId = int.Parse(element.Attribute("id").Value, CultureInfo.InvariantCulture);
                    smallBushTrunkDatas.Add(GetBushTrunkData(bushTrunkDataId));
                }

                IEnumerable<XElement> validMediumTrunkElement = bushElement.Descendants("validMediumTrunk");
                List<BushTrunkData> mediumBushTrunkDatas = new List<BushTrunkData>();
                foreach (var element in validMediumTrunkElement)
                {
                    int bushTrunkDataId = int.Parse(element.Attribute("id").Value, CultureInfo.InvariantCulture);
                    mediumBushTrunkDatas.Add(GetBushTrunkData(bushTrunkDataId));
                }

                IEnumerable<XElement> validLargeTrunkElement = bushElement.Descendants("validLargeTrunk");
                List<BushTrunkData> largeBushTrunkDatas = new List<BushTrunkData>();
                foreach (var element in validLargeTrunkElement)
                {
                    int bushTrunkDataId = int.Parse(element.Attribute("id").Value, CultureInfo.InvariantCulture);
                    largeBushTrunkDatas.Add(GetBushTrunkData(bushTrunkDataId));
                }

                BushData bushData = new BushData(id, name, bushLeafCLuster, smallBushTrunkDatas,
                    mediumBushTrunkDatas, largeBushTrunkDatas, seedItemTypeID, fruitItemTypeID, 
                    minSeedlingGrowSeconds, maxSeedlingGrowSeconds);

                // Bushes are indexed three ways, so bush ID, seed item type and fruit item type
                // must each be unique across bushes or Add throws.
                bushDataDict.Add(bushData._id, bushData);
                bushDataBySeedIDDict.Add(seedItemTypeID, bushData);
                bushDataByFruitTypeIDDict.Add(fruitItemTypeID, bushData);
            }

            // All three dictionaries replace BiomeHandler's existing ones.
            BiomeHandler.BushDataDict = bushDataDict;
            BiomeHandler.BushDataBySeedTypeIDDict = bushDataBySeedIDDict;
            BiomeHandler.BushDataByFruitTypeIDDict = bushDataByFruitTypeIDDict;
        }

        /// <summary>
        /// Reads tree definitions from the biome document into TreeData objects indexed by ID and
        /// by seed item type.
        /// </summary>
        private static void LoadTrees(XDocument biomesXMLData)
        {
            Texture2D bushSpriteSheet = ContentHandler.GetTexture(_bushSpriteSheetPath);

            //Tree Data
            Dictionary<int, TreeData> treeDataByIDDict = new Dictionary<int, TreeData>();
            Dictionary<int, TreeData> treeDataByseedTypeIDDict = new Dictionary<int, TreeData>();

            foreach (var treeElement in biomesXMLData.Descendants("tree"))
            {
                int id = int.Parse(treeElement.Attribute("id").Value, CultureInfo.InvariantCulture);
                string name = treeElement.Attribute("name").Value;

                int seedItemTypeID = int.Parse(treeElement.Attribute("seedItemTypeID").Value, CultureInfo.InvariantCulture);

                // Every timing is a required min/max pair in seconds, passed to TreeData in the
                // order listed.
                int minGrowSeconds = int.Parse(treeElement.Attribute("minGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxGrowSeconds = int.Parse(treeElement.Attribute("maxGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minSeedlingGrowSeconds = int.Parse(treeElement.Attribute("minSeedlingGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxSeedlingGrowSeconds = int.Parse(treeElement.Attribute("maxSeedlingGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minGrowFruitSeconds = int.Parse(treeElement.Attribute("minGrowFruitSeconds").Value, CultureInfo.InvariantCulture);
                int maxGrowFruitSeconds = int.Parse(treeElement.Attribute("maxGrowFruitSeconds").Value, CultureInfo.InvariantCulture);

                int minGrowSapSeconds = int.Parse(treeElement.Attribute("minGrowSapSeconds").Value, CultureInfo.InvariantCulture);
                int maxGrowSapSeconds = int.Parse(treeElement.Attribute("maxGrowSapSeconds").Value, CultureInfo.InvariantCulture);

                int minPrimaryLimbGrowSeconds = int.Parse(treeElement.Attribute("minPrimaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxPrimaryLimbGrowSeconds = int.Parse(treeElement.Attribute("maxPrimaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minSecondaryLimbGrowSeconds = int.Parse(treeElement.Attribute("minSecondaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxSecondaryLimbGrowSeconds = int.Parse(treeElement.Attribute("maxSecondaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minTertiaryLimbGrowSeconds = int.Parse(treeElement.Attribute("minTertiaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxTertiaryLimbGrowSeconds = int.Parse(treeElement.Attribute("maxTertiaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minTipLimbGrowSeconds = int.Parse(treeElement.Attribute("minTipLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxTipLimbGrowSeconds = int.Parse(treeElement.Attribute("maxTipLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                string woodType = treeElement.Attribute("woodType").Value;

                TreeData treeData = new TreeData(id, name, seedItemTypeID, minGrowSeconds, maxGrowSeconds,
                    minSeedlingGrowSeconds, maxSeedlingGrowSeconds, minGrowFruitSeconds, maxGrowFruitSeconds, minGrowSapSeconds, maxGrowSapSeconds,
                    minPrimaryLimbGrowSeconds, maxPrimaryLimbGrowSeconds, minSecondaryLimbGrowSeconds, maxSecondaryLimbGrowSeconds,
                    minTertiaryLimbGrowSeconds, maxTertiaryLimbGrowSeconds, minTipLimbGrowSeconds, maxTipLimbGrowSeconds, woodType);

                // Add throws when two trees share an ID or a seed item type.
                treeDataByIDDict.Add(treeData._id, treeData);
                treeDataByseedTypeIDDict.Add(seedItemTypeID, treeData);
            }

            // Both dictionaries replace BiomeHandler's existing ones.
            BiomeHandler.TreeDataDict = treeDataByIDDict;
            BiomeHandler.TreeDataBySeedTypeIDDict = treeDataByseedTypeIDDict;
        }

        private static void LoadItemPlants(XDocument biomesXMLData)
        {
            Texture2D bushSpriteSheet = ContentHandler.GetTexture(_bushSpriteSheetPath);

            //Tree Data
            Dictionary<int, TreeData> treeDataByIDDict = new Dictionary<int, TreeData>();
            Dictionary<int, TreeData> treeDataByseedTypeIDDict = new Dictionary<int, TreeData>();

            foreach (var treeElement in biomesXMLData.Descendants("tree"))
            {
                int id = int.Parse(treeElement.Attribute("id").Value, CultureInfo.InvariantCulture);
                string name = treeElement.Attribute("name").Value;

                int seedItemTypeID = int.Parse(treeElement.Attribute("seedItemTypeID").Value, CultureInfo.InvariantCulture);

                int minGrowSeconds = int.Parse(treeElement.Attribute("minGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxGrowSeconds = int.Parse(treeElement.Attribute("maxGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minSeedlingGrowSeconds = int.Parse(treeElement.Attribute("minSeedlingGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxSeedlingGrowSeconds = int.Parse(treeElement.Attribute("maxSeedlingGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minGrowFruitSeconds = int.Parse(treeElement.Attribute("minGrowFruitSeconds").Value, CultureInfo.InvariantCulture);
                int maxGrowFruitSeconds = int.Parse(treeElement.Attribute("maxGrowFruitSeconds").Value, CultureInfo.InvariantCulture);

                int minGrowSapSeconds = int.Parse(treeElement.Attribute("minGrowSapSeconds").Value, CultureInfo.InvariantCulture);
                int maxGrowSapSeconds = int.Parse(treeElement.Attribute("maxGrowSapSeconds").Value, CultureInfo.InvariantCulture);

                int minPrimaryLimbGrowSeconds = int.Parse(treeElement.Attribute("minPrimaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxPrimaryLimbGrowSeconds = int.Parse(treeElement.Attribute("maxPrimaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minSecondaryLimbGrowSeconds = int.Parse(treeElement.Attribute("minSecondaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxSecondaryLimbGrowSeconds = int.Parse(treeElement.Attribute("maxSecondaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minTertiaryLimbGrowSeconds = int.Parse(treeElement.Attribute("minTertiaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxTertiaryLimbGrowSeconds = int.Parse(treeElement.Attribute("maxTertiaryLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                int minTipLimbGrowSeconds = int.Parse(treeElement.Attribute("minTipLimbGrowSeconds").Value, CultureInfo.InvariantCulture);
                int maxTipLimbGrowSeconds = int.Parse(treeElement.Attribute("maxTipLimbGrowSeconds").Value, CultureInfo.InvariantCulture);

                string woodType = treeElement.Attribute("woodType").Value;

                TreeData treeData = new TreeData(id, name, seedItemTypeID, minGrowSeconds, maxGrowSeconds,
                    minSeedlingGrowSeconds, maxSeedlingGrowSeconds, minGrowFruitSeconds, maxGrowFruitSeconds, minGrowSapSeconds, maxGrowSapSeconds,
                    minPrimaryLimbGrowSeconds, maxPrimaryLimbGrowSeconds, minSecondaryLimbGrowSeconds, maxSecondaryLimbGrowSeconds,
                    minTertiaryLimbGrowSeconds, maxTertiaryLimbGrowSeconds, minTipLimbGrowSeconds, maxTipLimbGrowSeconds, woodType);

                treeDataByIDDict.Add(treeData._id, treeData);
                treeDataByseedTypeIDDict.Add(seedItemTypeID, treeData);
            }

            BiomeHandler.TreeDataDict = treeDataByIDDict;
            BiomeHandler.TreeDataBySeedTypeIDDict = treeDataByseedTypeIDDict;
        }

        /// <summary>
        /// Reads song entries from the music XML and passes each to AudioHandler; each song is
        /// parsed in its own try block.
        /// </summary>
        public static void LoadMusicData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(MusicDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                foreach (var element in xDocument.Descendants("song"))
                {
                    // The name is read outside the try, so a song without a name element throws
                    // out of the method.
                    string name = element.Element("name").Value;

                    try
                    {
                        SongData songData = new SongData();

                        songData.Name = name;
                        songData.Author = element.Element("author").Value;
                        songData.Path = element.Element("path").Value;
                        songData.Time = element.Element("time").Value;
                        songData.Location = element.Element("location").Value;

                        // Every song needs author, path, time, location and volumeModifier; a
                        // missing one sends it to the catch.
                        songData.VolumeModifier = float.Parse(element.Element("volumeModifier").Value, CultureInfo.InvariantCulture);

                        AudioHandler.AddSongData(songData);
                    }
                    catch (Exception e)
                    {
                        // Only the stack trace is logged here, not the exception message.
                        Logger.WriteLine("ERROR: Failed to parse XML for Song: " + name + ", " + e.StackTrace);
                    }
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads the main menu's recent update notes into _recentUpdates as alternating entries: a
        /// date, then that update's text.
        /// </summary>
        public static void LoadRecentUpdatesData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(RecentUpdatesDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);
                foreach (var element in xDocument.Descendants("recentUpdate"))
                {
                    string dateString = element.Attribute("date").Value;
                    string updateString = element.Value;

                    // Pairs are appended without clearing, so even indices hold dates and odd
                    // indices the text that follows them.
                    _recentUpdates.Add(dateString);
                    _recentUpdates.Add(updateString);
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads XML recipes into _recipes and _recipeByNameDict, replacing any earlier recipe with
        /// the same name, and adds newly seen categories to CraftingWindow.AllCategories.
        /// </summary>
        public static void LoadRecipeData(string recipeDataPath)
        {
            // The path is made absolute against the current working directory.
            using (XmlReader reader = XmlReader.Create(Path.GetFullPath(recipeDataPath)))
            {
                XDocument xDocument = XDocument.Load(reader);

                // Collects only categories not already in the crafting window list, so each is
                // added once after the loop.
                List<string> categories = new List<string>();

                foreach (var element in xDocument.Descendants("recipe"))
                {
                    // name and category are required attributes; a missing one throws and stops
                    // the whole file.
                    string name = element.Attribute("name").Value;

                    Recipe recipe = new Recipe();
                    recipe.Name = name;

                    string categoryName = element.Attribute("category").Value;
                    recipe.Category = categoryName;

                    // A blank category is kept on the recipe but never added to the category list.
                    if (!string.IsNullOrWhiteSpace(recipe.Category) && !categories.Contains(recipe.Category) && !CraftingWindow.AllCategories.Contains(recipe.Category))
                    {
                        categories.Add(recipe.Category);
                    }

                    if (element.Attribute("craftingCategory") != null)
                    {
                        recipe.SubCategory = element.Attribute("craftingCategory").Value;

                        if (!string.IsNullOrWhiteSpace(recipe.SubCategory) && !categories.Contains(recipe.SubCategory) && 
                            !CraftingWindow.AllCategories.Contains(recipe.SubCategory))
                        {
                            categories.Add(recipe.SubCategory);
                        }

                    }

                    if (element.Attribute("priority") != null)
                    {
                        // Optional numbers use Convert.ToInt32 with the invariant culture and
                        // throw on non-integer text.
                        recipe.Priority = Convert.ToInt32(element.Attribute("priority").Value, CultureInfo.InvariantCulture);
                    }

                    if (element.Attribute("salvageLevel") != null)
                    {
                        recipe.SalvageLevel = Convert.ToInt32(element.Attribute("salvageLevel").Value, CultureInfo.InvariantCulture);
                    }

                    if (element.Attribute("autoGrant") != null)
                    {
                        // bool.Parse accepts "true" or "false" in any case and throws on other
                        // text.
                        recipe.AutoGrant = bool.Parse(element.Attribute("autoGrant").Value);
                    }

                    if (element.Attribute("acquireThroughScan") != null)
                    {
                        recipe.AcquireThroughScan = bool.Parse(element.Attribute("acquireThroughScan").Value);
                    }

                    if (element.Attribute("show") != null)
                    {
                        recipe.Show = bool.Parse(element.Attribute("show").Value);
                    }

                    if (element.Attribute("overrideDescription") != null)
                    {
                        recipe.OverrideDescription = element.Attribute("overrideDescription").Value;
                    }
                    
                    // "hide" is compared case-insensitively; any other value leaves
                    // HideUnlessDebug unset.
                    if(element.Attribute("hide") != null && element.Attribute("hide").Value.ToUpper() == "TRUE")
                    {
                        recipe.HideUnlessDebug = true;
                    }

                    // Option groups and plain materials are merged into one slot-ordered list; see
                    // ParseRequiredRecipeMaterials.
                    List<RequiredRecipeMaterial> requiredRecipeMaterials = ParseRequiredRecipeMaterials(element.Descendants("requiredOptionMaterials"), element.Descendants("requiredMaterial"));

                    List<ResultRecipeItem> resultRecipeItems = ParseResultRecipeItem(element.Descendants("result"));

                    if (element.Element("tool") != null)
                    {
                        // A tool type that is an integer naming a defined InventoryItemType is
                        // cast directly; any other text is looked up through
                        // InventoryItemHandler.GetNewInventoryItemTypeByUUID.
                        string toolTypeString = element.Element("tool").Attribute("inventoryItemType").Value;
                        InventoryItemType toolItemType = InventoryItemType.NULL;
                        int itemTypeInt = -1;
                        if (int.TryParse(toolTypeString, out itemTypeInt) && Enum.IsDefined(typeof(InventoryItemType), itemTypeInt))
                        {
                            toolItemType = (InventoryItemType)itemTypeInt;
                        }
                        else
                        {
                            toolItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(toolTypeString);
                        }
                        InventoryItemType requiredToolType = (toolItemType);
                        recipe.RequiredToolType = requiredToolType;
                    }

                    if (element.Element("additionalRequirement") != null)
                    {
                        string requirement = element.Element("additionalRequirement").Attribute("type").Value;
                        recipe.AdditionalRequirement = requirement;
                    }

                    // A recipe with no required materials is dropped here and never reaches either
                    // collection.
                    if (requiredRecipeMaterials.Count > 0)
                    {
                        recipe.RequiredMaterials = requiredRecipeMaterials;
                        recipe.ResultItems = resultRecipeItems;

                        // For a new name the recipe is added to both collections; the Contains
                        // check compares against recipe objects already in the list.
                        if (!_recipeByNameDict.ContainsKey(recipe.Name))
                        {
                            if (!_recipes.Contains(recipe))
                            {
                                _recipes.Add(recipe);
                            }
                            _recipeByNameDict.Add(recipe.Name, recipe);
                        }
                        else
                        {
                            // A repeated name replaces the old recipe: with "Torch" at index 3 of
                            // 10 recipes, index 3 is removed and the new one is appended, so it
                            // ends at index 9 and the dictionary points to it.
                            _recipeByNameDict[recipe.Name] = recipe;

                            for (int i = _recipes.Count - 1; i >= 0; i--)
                            {
                                if (_recipes[i].Name == recipe.Name)
                                {
                                    _recipes.RemoveAt(i);
                                }
                            }

                            _recipes.Add(recipe);
                        }
                    }
                }

                // New categories are added after all recipes are read; they are not sorted here,
                // and LoadData sorts the list at the end.
                foreach (string s in categories)
                {
                    if (!CraftingWindow.AllCategories.Contains(s))
                    {
                        CraftingWindow.AllCategories.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Reads inventoryItem elements into template items stored in _dataInventoryItemByID, with
        /// an optional crafting recipe per item. Pass modDirectoryPath for mod files, whose
        /// textures and maps are loaded at run time from that folder.
        /// </summary>
        public static void LoadItemData(string path, string modDirectoryPath = null)
        {
            using (XmlReader reader = XmlReader.Create(path))
            {
                //Parse
                XDocument xDocument = XDocument.Load(reader);
                foreach (var itemElement in xDocument.Descendants("inventoryItem"))
                {
                    // id, name, sprite paths, sprite name, description, category and stackable are
                    // required; a missing one throws and stops the file.
                    int id = int.Parse(itemElement.Attribute("id").Value);
                    string nameString = itemElement.Attribute("name").Value;
                    string spriteSheetPath = itemElement.Attribute("spriteSheetPath").Value;
                    string spriteSheetMapPath = itemElement.Attribute("spriteSheetMapPath").Value;
                    string spriteName = itemElement.Attribute("spriteName").Value;
                    string desc = itemElement.Attribute("description").Value;
                    string category = itemElement.Attribute("category").Value;
                    bool stackable = bool.Parse(itemElement.Attribute("stackable").Value);

                    //Load the texture and map for our new item
                    Rectangle map;
                    // Vanilla items use compiled content, and mod items use a map file read at run
                    // time.
                    if (modDirectoryPath == null)
                    {
                        map = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, spriteName);
                    }
                    else
                    {
                        // Mod paths are joined with a backslash and given an ".xml" extension, so
                        // spriteSheetMapPath must be written without one.
                        map = ContentHandler.GetRuntimeCompiledRectangle(modDirectoryPath + '\\' + spriteSheetMapPath + ".xml", spriteName);
                    }

                    string typeString = null;
                    if(itemElement.Attribute("type") != null)
                    {
                        typeString = itemElement.Attribute("type").Value;
                    }

                    // The type attribute picks the item class; without it a null type string is
                    // passed.
                    InventoryItem newItem = InventoryItemHandler.GetNewItemByItemTypeString(typeString);

                    //Load Texture
                    if (modDirectoryPath == null)
                    {
                        newItem.Texture = ContentHandler.GetTexture(spriteSheetPath);
                    }
                    else
                    {
                        // Mod textures get ".png" appended in the same way.
                        newItem.Texture = ContentHandler.GetTextureRuntime(modDirectoryPath + '\\' + spriteSheetPath + ".png");
                    }

                    // The XML id becomes the item's type value, so it must not clash with other
                    // items.
                    newItem.NewInventoryItemType = ((InventoryItemType)id);
                    newItem.Name = nameString;
                    newItem.SetSpriteBounds(map);
                    newItem.Description = desc;
                    newItem.Category = category;
                    newItem.Stackable = stackable;

                    // Add throws when an ID is already loaded, whether from vanilla data or
                    // another mod.
                    _dataInventoryItemByID.Add(id, newItem);

                    bool hasRecipe = false;

                    // hasRecipe is optional; without it the item has no recipe.
                    if (itemElement.Attribute("hasRecipe") != null)
                    {
                        hasRecipe = bool.Parse(itemElement.Attribute("hasRecipe").Value);
                    }

                    if (hasRecipe)
                    {
                        List<RequiredRecipeMaterial> requiredRecipeMaterials = ParseRequiredRecipeMaterials(itemElement.Descendants("requiredOptionMaterials"), itemElement.Descendants("requiredMaterial"));

                        Recipe newRecipe = new Recipe();
                        newRecipe.Name = newItem.Name;

                        // When hasRecipe is true, recipeCategory and recipeCraftingCategory are
                        // both required, and unlike LoadRecipeData they are added to the category
                        // list even when blank.
                        string categoryName = itemElement.Attribute("recipeCategory").Value;
                        newRecipe.Category = categoryName;
                        if (!CraftingWindow.AllCategories.Contains(newRecipe.Category))
                        {
                            CraftingWindow.AllCategories.Add(newRecipe.Category);
                        }

                        //There's a similar duplicate handler as Load Recipe Data
                        string subCategoryName = itemElement.Attribute("recipeCraftingCategory").Value;
                        newRecipe.SubCategory = subCategoryName;
                        if (!CraftingWindow.AllCategories.Contains(newRecipe.SubCategory))
                        {
                            CraftingWindow.AllCategories.Add(newRecipe.SubCategory);
                        }

                        if (itemElement.Attribute("recipePriority") != null)
                        {
                            newRecipe.Priority = Convert.ToInt32(itemElement.Attribute("recipePriority").Value, CultureInfo.InvariantCulture);
                        }

                        if (itemElement.Attribute("recipeSalvageLevel") != null)
                        {
                            newRecipe.SalvageLevel = Convert.ToInt32(itemElement.Attribute("recipeSalvageLevel").Value, CultureInfo.InvariantCulture);
                        }

                        if (itemElement.Attribute("recipeAutoGrant") != null)
                        {
                            newRecipe.AutoGrant = bool.Parse(itemElement.Attribute("recipeAutoGrant").Value);
                        }

                        if (itemElement.Attribute("recipeShow") != null)
                        {
                            newRecipe.Show = bool.Parse(itemElement.Attribute("recipeShow").Value);
                        }

                        if (itemElement.Attribute("recipeOverrideDescription") != null)
                        {
                            newRecipe.OverrideDescription = itemElement.Attribute("recipeOverrideDescription").Value;
                        }

                        if(itemElement.Attribute("recipeHide") != null)
                        {
                            // recipeHide uses bool.Parse, so it can also set HideUnlessDebug back
                            // to false.
                            newRecipe.HideUnlessDebug = bool.Parse(itemElement.Attribute("recipeHide").Value);
                        }

                        //Parse Results
                        List<ResultRecipeItem> resultRecipeItems = ParseResultRecipeItem(itemElement.Descendants("result"));

                        //NOTE: Only support one tool req for this gump
                        newRecipe.RequiredMaterials = requiredRecipeMaterials;
                        newRecipe.ResultItems = resultRecipeItems;

                        if (itemElement.Element("tool") != null)
                        {
                            // Unlike LoadRecipeData, the tool here must be an integer item type;
                            // UUID text throws.
                            InventoryItemType requiredTool = (InventoryItemType)Convert.ToInt32(itemElement.Element("tool").Attribute("inventoryItemType").Value, CultureInfo.InvariantCulture);
                            newRecipe.RequiredToolType = requiredTool;
                        }

                        if (itemElement.Element("additionalRequirement") != null)
                        {
                            string requirement = itemElement.Element("additionalRequirement").Attribute("type").Value;
                            newRecipe.AdditionalRequirement = requirement;
                        }

                        // Same replacement rule as LoadRecipeData, but a recipe with no materials
                        // is still kept.
                        if (!_recipeByNameDict.ContainsKey(newRecipe.Name))
                        {
                            if (!_recipes.Contains(newRecipe))
                            {
                                _recipes.Add(newRecipe);
                            }
                            _recipeByNameDict.Add(newRecipe.Name, newRecipe);
                        }
                        else
                        {
                            _recipeByNameDict[newRecipe.Name] = newRecipe;

                            for (int i = _recipes.Count - 1; i >= 0; i--)
                            {
                                if (_recipes[i].Name == newRecipe.Name)
                                {
                                    _recipes.RemoveAt(i);
                                }
                            }

                            _recipes.Add(newRecipe);
                        }
                    }
                }

                // The category list is sorted after every item in the file.
                CraftingWindow.AllCategories.Sort();
            }
        }

        /// <summary>
        /// Scans each folder in the mods directory for files named modinfo or itemdefinitions, with
        /// any extension and in any case, and parses them.
        /// </summary>
        public static void LoadMods(ContentManager contentManager)
        {
            // This clears the table LoadInventoryItemData filled from the item sheet.
            InventoryItemDataByIDDict.Clear();

            //for each mod directory
            foreach (string modPath in Directory.GetDirectories(IOHandler.FullModsPath))
            {
                string uniqueID = null;

                foreach(string path in Directory.GetDirectories(modPath))
                {
                    string folderName = Path.GetFileName(path).ToUpper();
                    switch (folderName)
                    {
                        case "SPRITESHEETS":
                            break;
                        case "ANIMATIONS":
                            break;
                    }
                }

                // Only files directly inside the mod folder are checked; "modInfo.xml" matches
                // because the name is taken without extension and upper-cased.
                string[] filesInModDirectory = Directory.GetFiles(modPath);
                foreach (string path in filesInModDirectory)
                {
                    string fileName = Path.GetFileNameWithoutExtension(path).ToUpper();
                    switch (fileName)
                    {
                        case "MODINFO":
                            ParseModInfo(path, out uniqueID);
                            break;
                        case "ITEMDEFINITIONS":
                            // The mod folder becomes the base path for that mod's textures and
                            // sprite maps.
                            ParseItemDefinitions(path, modPath);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the uniqueName attribute of the first modInfo element; First throws
        /// InvalidOperationException when the file has none.
        /// </summary>
        private static void ParseModInfo(string path, out string uniqueID)
        {
            uniqueID = null;
            using (XmlReader reader = XmlReader.Create(path))
            {
                //Parse
                XDocument xRoot = XDocument.Load(reader);
                XElement xModInfo = xRoot.Descendants("modInfo").First();
                uniqueID = xModInfo.Attribute("uniqueName").Value;
            }
        }

        /// <summary>
        /// Item definitions from a mod use the shared item loader with the mod folder as base.
        /// </summary>
        private static void ParseItemDefinitions(string path, string modDirectoryPath)
        {
            LoadItemData(path, modDirectoryPath);
        }

        /// <summary>
        /// Extracts mod archives into a SignsOfLife folder under the system temp path and returns
        /// one expected folder per extracted archive. Sources are .zip files in the mods folder
        /// and, with Steam ready, the first .zip and first .bin in each workshop folder.
        /// </summary>
        public static List<string> UnzipModFiles(string[] alreadyProcessedDirectories)
        {
            List<string> modPaths = new List<string>();

            //Clear temp directory
            string modTempDir = Path.Combine(Path.GetTempPath(), "SignsOfLife");
            if (Directory.Exists(modTempDir))
            {
                Directory.Delete(modTempDir, true);

                //wait for deletion to happen
                while (Directory.Exists(modTempDir)) { };

                Directory.CreateDirectory(modTempDir);
            }

            //Get directory mods
            string[] directoryModPaths = Directory.GetFiles(IOHandler.FullModsPath, "*.zip");

            //Determine steam mods to extract
            List<string> steamModFilesToProcess = new List<string>();

            // Loose zips in the mods folder are always candidates, whether or not Steam is
            // running.
            steamModFilesToProcess.AddRange(directoryModPaths);

            if (SteamHandler.Initialized)
            {
                foreach (string steamModPath in SteamWorkshopHandler.singleton.GetWorkshopModDirectories())
                {
                    //try to find a zip
                    string[] modFiles = Directory.GetFiles(steamModPath, "*.zip");
                    // Only the first .zip in a workshop folder is taken.
                    if (modFiles.Length > 0)
                    {
                        steamModFilesToProcess.Add(Path.Combine(steamModPath, modFiles[0]));
                    }

                    //if not, just unzip a .bin
                    string[] modBinFiles = Directory.GetFiles(steamModPath, "*.bin");
                    // The .bin check runs on its own, so a workshop folder with both a .zip and a
                    // .bin adds both.
                    if (modBinFiles.Length > 0)
                    {
                        steamModFilesToProcess.Add(Path.Combine(steamModPath, modBinFiles[0]));
                    }
                }
            }

            //Extract mods
            foreach (string modToLoadZip in steamModFilesToProcess)
            {
                //check this file against our already loaded files
                bool alreadyExtracted = true;
                // An archive is skipped when a directory in the given list has the same name as
                // the archive's file name without extension; for example, "MyMod.zip" is skipped
                // when a "MyMod" folder was passed in.
                foreach(string alreadyProcessedDirectory in alreadyProcessedDirectories)
                {
                    string compressedFileName = Path.GetFileNameWithoutExtension(modToLoadZip);
                    string loadedFileName = Path.GetFileName(alreadyProcessedDirectory);
                    if (compressedFileName.Equals(loadedFileName))
                    {
                        alreadyExtracted = false;
                        break;
                    }
                }

                //If we should process a mod zip, we will extract it in a subdirectory of the temp directory
                //This way we know what path to look for the json files later
                if (alreadyExtracted)
                {
                    // All archives extract into the same temp folder, and the returned path is
                    // that folder joined with the archive's name, so an archive's content is found
                    // only when its top folder has the archive's name.
                    ZipFile.ExtractToDirectory(modToLoadZip, modTempDir);
                    string parsedModDir = Path.Combine(modTempDir, Path.GetFileNameWithoutExtension(modToLoadZip));
                    modPaths.Add(parsedModDir);
                }
            }

            //Return a list of modded directory paths to load
            return modPaths;
        }

        /// <summary>
        /// Passes each directory under the vanilla content path to JSONHandler, which loads the
        /// JSON templates inside.
        /// </summary>
        public static void LoadJSONVanillaContent()
        {
            Logger.WriteLine("Loading JSON Vanilla Content");

            string[] directoriesInVanillaPath = Directory.GetDirectories(IOHandler.LoadedVanillaPath);
            foreach (string jsonPath in directoriesInVanillaPath)
            {
                JSONHandler.LoadJSONDirectory(jsonPath);
            }

            Logger.WriteLine("Finished Loading JSON Vanilla Content");
        }

        /// <summary>
        /// Loads JSON content from loose mod folders first, then from zipped mods extracted to
        /// temp.
        /// </summary>
        public static void LoadJSONMods()
        {
            //Load mod JSON templates
            Logger.WriteLine("Loading JSON Mod Content From Directories");

            // The loose folders loaded here are passed to UnzipModFiles so a zip with the same
            // name as one of them is not loaded a second time.
            string[] allCurrentlyDirectoriesInModsFolder = Directory.GetDirectories(IOHandler.FullModsPath);
            foreach (string jsonPath in allCurrentlyDirectoriesInModsFolder)
            {
                JSONHandler.LoadJSONDirectory(jsonPath);
            }

            Logger.WriteLine("Loading JSON Mod Content From Mod Zips");
            List<string> modPaths = UnzipModFiles(allCurrentlyDirectoriesInModsFolder);
            foreach (string modPath in modPaths)
            {
                JSONHandler.LoadJSONDirectory(modPath);
            }

            Logger.WriteLine("Finished Unzipping Mod Files");

            Logger.WriteLine("Finished Loading JSON Mod Content");
        }
        
        /// <summary>
        /// Returns a fresh copy of the stored static prefab with the given ID, or null.
        /// </summary>
        public static StaticPrefab GetNewLoadedStaticPrefab(int id)
        {
            StaticPrefab prefab = null;
            
            // TryGetValue leaves prefab null when the ID is unknown.
            _dataStaticPrefabByID.TryGetValue(id, out prefab);

            // Only LoadedPrefab entries are cloned; any other StaticPrefab stored under the ID
            // yields null.
            LoadedPrefab loadedPrefab = prefab as LoadedPrefab;
            if (loadedPrefab != null)
            {
                // The template stays untouched; the copy goes through PostClone before it is
                // returned.
                LoadedPrefab newPrefab = loadedPrefab.Clone();
                newPrefab.PostClone();
                return newPrefab;
            }

            return null;
        }

        /// <summary>
        /// The unique ID string is turned into the integer key with
        /// StringUtils.GetHashedIntFromString, so it finds the flora stored under that hashed
        /// value.
        /// </summary>
        public static SpriterPlant GetNewLoadedFloraByUniqueID(string fullUniqueID)
        {
            return GetNewLoadedFlora(StringUtils.GetHashedIntFromString(fullUniqueID));
        }

        /// <summary>
        /// floraTypeIndex is passed to Clone to choose a variant; it defaults to the first one.
        /// </summary>
        public static SpriterPlant GetNewLoadedFlora(int id, int floraTypeIndex = 0)
        {
            SpriterPlant projectile = null;

            _dataSpriterPlantByTypeID.TryGetValue(id, out projectile);

            if (projectile != null)
            {
                SpriterPlant newFlora = projectile.Clone(floraTypeIndex);
                newFlora.PostClone();
                return newFlora;
            }
            return null;
        }

        /// <summary>
        /// Returns a cloned projectile template after PostClone, or null when the ID is unknown.
        /// </summary>
        public static LoadedProjectile GetNewLoadedProjectile(int id)
        {
            LoadedProjectile projectile = null;

            _dataProjectileByTypeID.TryGetValue(id, out projectile);

            if (projectile != null)
            {
                LoadedProjectile newProjectile = projectile.Clone();
                newProjectile.PostClone();
                return newProjectile;
            }

            return null;
        }

        /// <summary>
        /// Same string hashing as the flora lookup, used to reach the integer-keyed FX dictionary.
        /// </summary>
        public static SpriterFX GetNewSpriterFX(string uniqueIDString)
        {
            return GetNewSpriterFX(StringUtils.GetHashedIntFromString(uniqueIDString));
        }

        /// <summary>
        /// Unlike the other clone getters, FX copies are returned without a PostClone call.
        /// </summary>
        public static SpriterFX GetNewSpriterFX(int id)
        {
            SpriterFX particleFX = null;
            _dataSpriterFXByTypeID.TryGetValue(id, out particleFX);

            if (particleFX != null)
            {
                return particleFX.Clone();
            }

            return null;
        }

        /// <summary>
        /// Returns the shared template itself, not a copy, so any change to it shows in every later
        /// clone.
        /// </summary>
        public static SpriterPlant GetExistingLoadedFlora(int id)
        {
            SpriterPlant existingFlora = null;

            _dataSpriterPlantByTypeID.TryGetValue(id, out existingFlora);

            return existingFlora;
        }

        /// <summary>
        /// Also returns the shared template; use GetNewDataInventoryItem to get a separate item.
        /// </summary>
        public static InventoryItem GetExistingLoadedInventoryItem(int id)
        {
            InventoryItem existingInventoryItem = null;

            _dataInventoryItemByID.TryGetValue(id, out existingInventoryItem);

            return existingInventoryItem;
        }

        /// <summary>
        /// Returns a new item copied from the template with the given ID, or null. The lock
        /// serializes calls to this method on the dictionary object.
        /// </summary>
        public static InventoryItem GetNewDataInventoryItem(int id)
        {
            lock (_dataInventoryItemByID)
            {
                InventoryItem existingInventoryItem = null;

                _dataInventoryItemByID.TryGetValue(id, out existingInventoryItem);

                if (existingInventoryItem != null)
                {
                    InventoryItem newInventoryItem = existingInventoryItem.Clone();
                    // Every copy gets its own new Guid, so two items cloned from the same template
                    // can be told apart.
                    newInventoryItem.InventoryItemGuid = Guid.NewGuid();
                    newInventoryItem.PostClone();
                    return newInventoryItem;
                }

                return null;
            }
        }

        /// <summary>
        /// Merges recipe material definitions into one list with a fixed slot per entry. Option
        /// groups name their slot with a slot attribute, and plain materials fill the remaining
        /// empty slots in document order.
        /// </summary>
        private static List<RequiredRecipeMaterial> ParseRequiredRecipeMaterials(IEnumerable<XElement> requiredOptionalMaterials, IEnumerable<XElement> requiredMaterials)
        {
            // The list holds one slot per element of either kind.
            int numEntries = requiredOptionalMaterials.Count() + requiredMaterials.Count();

            List<RequiredRecipeMaterial> orderedElements = new List<RequiredRecipeMaterial>(numEntries);
            // Pre-filling with null lets option groups write to any slot index before the plain
            // materials fill the gaps.
            for (int i = 0; i < numEntries; i++)
            {
                orderedElements.Add(null);
            }

            foreach (var requiredOptionalMaterialElement in requiredOptionalMaterials)
            {
                // slot must be between 0 and the total entry count minus one, or the assignment
                // below throws ArgumentOutOfRangeException.
                int index = int.Parse(requiredOptionalMaterialElement.Attribute("slot").Value);

                // slotName defaults to an empty string when absent.
                string slotName = "";
                if (requiredOptionalMaterialElement.Attribute("slotName") != null)
                {
                    slotName = requiredOptionalMaterialElement.Attribute("slotName").Value;
                }

                var requiredRecipeOptionMaterialsElements = requiredOptionalMaterialElement.Descendants("requiredOptionMaterial");

                // The six lists are parallel, so index i in each describes the same option within
                // the group.
                List<InventoryItemType> itemTypes = new List<InventoryItemType>();
                List<int> amounts = new List<int>();
                List<int> blockIDs = new List<int>();
                List<InventoryItemType> adjustedResults = new List<InventoryItemType>();
                List<int> adjustedResultQuantities = new List<int>();
                List<string> fluidTypeStrings = new List<string>();

                foreach (var requiredMaterialElement in requiredRecipeOptionMaterialsElements)
                {
                    int amount = Convert.ToInt32(requiredMaterialElement.Attribute("requiredAmount").Value, CultureInfo.InvariantCulture);

                    InventoryItemType adjustedResultType = InventoryItemType.NULL;
                    if (requiredMaterialElement.Attribute("adjustedResult") != null)
                    {
                        string itemTypeIDString = requiredMaterialElement.Attribute("adjustedResult").Value;
                        InventoryItemType newAdjustedResult = InventoryItemType.NULL;
                        int itemTypeInt = -1;
                        if (int.TryParse(itemTypeIDString, out itemTypeInt) && Enum.IsDefined(typeof(InventoryItemType), itemTypeInt))
                        {
                            newAdjustedResult = (InventoryItemType)itemTypeInt;
                        }
                        else
                        {
                            newAdjustedResult = InventoryItemHandler.GetNewInventoryItemTypeByUUID(itemTypeIDString);
                        }
                        adjustedResultType = newAdjustedResult;
                    }

                    // -1 marks an option without an adjusted result quantity.
                    int adjustedResultQuantity = -1;
                    if (requiredMaterialElement.Attribute("adjustedResultQuantity") != null)
                    {
                        adjustedResultQuantity = Convert.ToInt32(requiredMaterialElement.Attribute("adjustedResultQuantity").Value, CultureInfo.InvariantCulture);
                    }

                    string fluidString = null;
                    if (requiredMaterialElement.Attribute("fluidTypeString") != null)
                    {
                        fluidString = requiredMaterialElement.Attribute("fluidTypeString").Value;
                    }

                    // An option without inventoryItemType adds nothing to any of the lists.
                    if (requiredMaterialElement.Attribute("inventoryItemType") != null)
                    {
                        string inventoryItemTypeString = requiredMaterialElement.Attribute("inventoryItemType").Value;
                        InventoryItemType inventoryItemType = InventoryItemType.NULL;
                        int itemTypeInt = -1;
                        if (int.TryParse(inventoryItemTypeString, out itemTypeInt) && Enum.IsDefined(typeof(InventoryItemType), itemTypeInt))
                        {
                            inventoryItemType = (InventoryItemType)itemTypeInt;
                        }
                        else
                        {
                            inventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(requiredMaterialElement.Attribute("inventoryItemType").Value);
                        }

                        // Block items need a blockId attribute; other items record -1 in its place
                        // so the lists stay aligned.
                        if (inventoryItemType == InventoryItemType.BLOCK_ITEM)
                        {
                            int blockID = Convert.ToInt32(requiredMaterialElement.Attribute("blockId").Value, CultureInfo.InvariantCulture);
                            itemTypes.Add(inventoryItemType);
                            amounts.Add(amount);
                            blockIDs.Add(blockID);
                            adjustedResults.Add(adjustedResultType);
                            adjustedResultQuantities.Add(adjustedResultQuantity);
                            fluidTypeStrings.Add(fluidString);
                        }
                        else
                        {
                            itemTypes.Add(inventoryItemType);
                            amounts.Add(amount);
                            blockIDs.Add(-1);
                            adjustedResults.Add(adjustedResultType);
                            adjustedResultQuantities.Add(adjustedResultQuantity);
                            fluidTypeStrings.Add(fluidString);
                        }
                    }
                }

                RequiredRecipeMaterial requiredRecipeMaterial = new RequiredRecipeMaterial(itemTypes, amounts, blockIDs, adjustedResults,
                    adjustedResultQuantities, fluidTypeStrings);

                requiredRecipeMaterial.SlotName = slotName;

                // Two option groups with the same slot number leave only the later one.
                orderedElements[index] = requiredRecipeMaterial;
            }

            // Plain materials take the remaining slots in document order.
            foreach (var requiredMaterialElement in requiredMaterials)
            {
                int amount = Convert.ToInt32(requiredMaterialElement.Attribute("requiredAmount").Value, CultureInfo.InvariantCulture);
                RequiredRecipeMaterial requiredRecipeMaterial = null;

                string slotName = "";
                if (requiredMaterialElement.Attribute("slotName") != null)
                {
                    slotName = requiredMaterialElement.Attribute("slotName").Value;
                }

                if (requiredMaterialElement.Attribute("inventoryItemType") != null)
                {
                    string inventoryItemTypeString = requiredMaterialElement.Attribute("inventoryItemType").Value;
                    InventoryItemType inventoryItemType = InventoryItemType.NULL;
                    int itemTypeInt = -1;
                    if (int.TryParse(inventoryItemTypeString, out itemTypeInt) && Enum.IsDefined(typeof(InventoryItemType), itemTypeInt))
                    {
                        inventoryItemType = (InventoryItemType)itemTypeInt;
                    }
                    else
                    {
                        inventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(requiredMaterialElement.Attribute("inventoryItemType").Value);
                    }

                    if (inventoryItemType == InventoryItemType.BLOCK_ITEM)
                    {
                        int blockID = Convert.ToInt32(requiredMaterialElement.Attribute("blockId").Value, CultureInfo.InvariantCulture);
                        // A block material stores its block ID and block name in the first
                        // position of the material's arrays.
                        requiredRecipeMaterial = new RequiredRecipeMaterial(inventoryItemType, amount);
                        requiredRecipeMaterial.BlockIDs[0] = blockID;
                        requiredRecipeMaterial.Names[0] = InventoryItemHandler.GetBlockItemName(blockID);
                        requiredRecipeMaterial.SlotName = slotName;
                    }
                    else
                    {
                        requiredRecipeMaterial = new RequiredRecipeMaterial(inventoryItemType, amount);
                        requiredRecipeMaterial.SlotName = slotName;
                    }
                }

                // The material goes into the first empty slot. With three entries and one option
                // group at slot 1, the two plain materials land in slots 0 and 2.
                for (int i = 0; i < orderedElements.Count; i++)
                {
                    if (orderedElements[i] == null)
                    {
                        orderedElements[i] = requiredRecipeMaterial;
                        break;
                    }
                }
            }

            return orderedElements;
        }

        /// <summary>
        /// Turns result elements into ResultRecipeItem objects, either a static prefab result or an
        /// inventory item result with an amount.
        /// </summary>
        public static List<ResultRecipeItem> ParseResultRecipeItem(IEnumerable<XElement> resultItems)
        {
            List<ResultRecipeItem> resultRecipeItems = new List<ResultRecipeItem>();

            foreach (var resultElement in resultItems)
            {
                // A staticPrefabType attribute makes a prefab result with item type NULL and
                // amount 0, and nothing else on the element is read.
                if (resultElement.Attribute("staticPrefabType") != null)
                {
                    StaticPrefabType staticPrefabType
                        = StaticPrefab.GetPrefabType(resultElement.Attribute("staticPrefabType").Value);

                    ResultRecipeItem prefabItem = new ResultRecipeItem(InventoryItemType.NULL, 0);
                    prefabItem.StaticPrefabType = staticPrefabType;

                    resultRecipeItems.Add(prefabItem);
                    continue;
                }

                // Item types resolve as elsewhere: an integer naming a defined enum value is cast,
                // and any other text is looked up by UUID.
                string inventoryItemTypeString = resultElement.Attribute("inventoryItemType").Value;
                InventoryItemType inventoryItemType = InventoryItemType.NULL;
                int itemTypeInt = -1;
                if(int.TryParse(inventoryItemTypeString, out itemTypeInt) && Enum.IsDefined(typeof(InventoryItemType), itemTypeInt))
                {
                    inventoryItemType = (InventoryItemType)itemTypeInt;
                }
                else
                {
                    inventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(resultElement.Attribute("inventoryItemType").Value);
                }

                // resultAmount is required for item results.
                int resultAmount = Convert.ToInt32(resultElement.Attribute("resultAmount").Value, CultureInfo.InvariantCulture);

                ResultRecipeItem recipeItem = new ResultRecipeItem(inventoryItemType, resultAmount);

                if (inventoryItemType == InventoryItemType.BLOCK_ITEM)
                {
                    // Block item results need a blockId attribute.
                    recipeItem._blockID = Convert.ToInt32(resultElement.Attribute("blockId").Value, CultureInfo.InvariantCulture);
                }

                // The fluid type string is optional and passed through unchanged.
                if(resultElement.Attribute("fluidTypeString") != null)
                {
                    recipeItem.FluidTypeString = resultElement.Attribute("fluidTypeString").Value;
                }

                resultRecipeItems.Add(recipeItem);
            }

            return resultRecipeItems;
        }
        
        /// <summary>
        /// Builds ItemIDToSalvageRecipeDict from the salvage XML, one recipe per source item; a
        /// recipe that fails to parse is logged and skipped.
        /// </summary>
        public static void LoadSalvageRecipeData()
        {
            // A new dictionary on each call drops any earlier salvage recipes.
            ItemIDToSalvageRecipeDict = new Dictionary<int, SalvageRecipe>();

            // Loaded straight from the relative path, so it resolves against the current working
            // directory.
            var xDocument = XDocument.Load(SalvageRecipeDataPath);

            foreach (var recipeElement in xDocument.Descendants("recipe"))
            {
                string name = recipeElement.Attribute("name").Value;

                try
                {
                    // The itemID attribute is the key: the item that salvages into the drops
                    // listed below.
                    int itemId = Convert.ToInt32(recipeElement.Attribute("itemID").Value, CultureInfo.InvariantCulture);

                    List<InventoryItemType> resultItems = new List<InventoryItemType>();
                    List<float> resultItemDropChances = new List<float>();
                    List<int> resultItemMinAmounts = new List<int>();
                    List<int> resultItemMaxAmounts = new List<int>();

                    var dropElements = recipeElement.Descendants("drop");
                    foreach(var dropElement in dropElements)
                    {
                        int dropItemId = Convert.ToInt32(dropElement.Attribute("itemID").Value, CultureInfo.InvariantCulture);
                        float dropChance = float.Parse(dropElement.Attribute("dropChance").Value, CultureInfo.InvariantCulture);
                        int dropAmountMin = Convert.ToInt32(dropElement.Attribute("dropAmountMin").Value, CultureInfo.InvariantCulture);
                        int dropAmountMax = Convert.ToInt32(dropElement.Attribute("dropAmountMax").Value, CultureInfo.InvariantCulture);

                        // Drops are stored in four parallel lists, so index i of each describes
                        // one drop: item, chance, minimum and maximum amount.
                        resultItems.Add((InventoryItemType)dropItemId);
                        resultItemDropChances.Add(dropChance);
                        resultItemMinAmounts.Add(dropAmountMin);
                        resultItemMaxAmounts.Add(dropAmountMax);
                    }

                    SalvageRecipe recipe = new SalvageRecipe(resultItems, resultItemDropChances,
                        resultItemMinAmounts, resultItemMaxAmounts);

                    // A repeated item ID makes Add throw inside the try, so it is logged and the
                    // first recipe is kept.
                    ItemIDToSalvageRecipeDict.Add(itemId, recipe);

                }

                catch(Exception e)
                {
                    // Both the stack trace and the full exception text are logged.
                    Logger.WriteLine("ERROR: Failed to parse XML for Salvage Recipe: " + name + ", " + e.StackTrace);
                    Logger.WriteLine(e.ToString());
                }

            }
        }

        /// <summary>
        /// Reads dialogue trees from XML: each dialogue element becomes a DialogueData holding its
        /// nodes, and each node has a message, options, speaker and portrait.
        /// </summary>
        public static void LoadDialogueData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(DialogueDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                foreach (var element in xDocument.Descendants("dialogue"))
                {
                    int id = Convert.ToInt32(element.Attribute("id").Value, CultureInfo.InvariantCulture);
                    DialogueData dialogueData = new DialogueData();

                    foreach (var nodeElement in element.Descendants("node"))
                    {
                        int nodeID = Convert.ToInt32(nodeElement.Attribute("id").Value, CultureInfo.InvariantCulture);
                        // id and nextNode are required on every node; both are integers parsed
                        // with the invariant culture.
                        int nextNodeID = Convert.ToInt32(nodeElement.Attribute("nextNode").Value, CultureInfo.InvariantCulture);

                        bool moveToSubTarget = false;
                        if (nodeElement.Attribute("moveToSubTarget") != null)
                        {
                            // moveToSubTarget is optional and defaults to false.
                            moveToSubTarget = Convert.ToBoolean(nodeElement.Attribute("moveToSubTarget").Value, CultureInfo.InvariantCulture);
                        }

                        string message = nodeElement.Element("message").Value;

                        List<DialogueOption> options = new List<DialogueOption>();
                        // Options keep document order, and each needs a nextNode attribute naming
                        // the node a click goes to.
                        foreach (var optionElement in nodeElement.Descendants("option"))
                        {
                            string optionString = optionElement.Value;
                            int nextOptionNodeClick = Convert.ToInt32(optionElement.Attribute("nextNode").Value, CultureInfo.InvariantCulture);
                            options.Add(new DialogueOption(optionString, nextOptionNodeClick));
                        }

                        DialogueNode dialogueNode;
                        if(nodeElement.Attribute("emotionalState") != null)
                        {
                            // The emotional state is an integer cast straight to
                            // AIEmotionalStateType; without the attribute the node is built
                            // without one.
                            AIEmotionalStateType emotionalStateType = (AIEmotionalStateType)Convert.ToInt32(nodeElement.Attribute("emotionalState").Value, CultureInfo.InvariantCulture);

                            dialogueNode = new DialogueNode(nodeID, nextNodeID, message, emotionalStateType);
                        }
                        else
                        {
                            dialogueNode = new DialogueNode(nodeID, nextNodeID, message);
                        }

                        // The speaker falls back to a fixed default portrait name when the
                        // attribute is absent.
                        string portraitName = "AGIS";
                        if (nodeElement.Attribute("speaker") != null)
                        {
                            portraitName = nodeElement.Attribute("speaker").Value;
                        }

                        string portraitPath = null;
                        // The portrait path stays null when the attribute is absent.
                        if (nodeElement.Attribute("portrait") != null)
                        {
                            portraitPath = nodeElement.Attribute("portrait").Value;
                        }

                        dialogueNode.PortraitPath = portraitPath;
                        dialogueNode.PortraitName = portraitName;
                        dialogueNode.SetOptions(options);
                        dialogueNode.MoveToSubTarget = moveToSubTarget;

                        // Nodes are added to the dialogue under their own node ID.
                        dialogueData.AddNode(dialogueNode, nodeID);
                    }

                    // Add throws when two dialogues share an ID.
                    _dialogueDataDictionary.Add(id, dialogueData);
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads datapad texts into _datapadTextDataByIDDict and builds the sorted category list
        /// the Bestiary uses for datapads.
        /// </summary>
        public static void LoadDatapadTextData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(DatapadTextDataPath))
            {
                //Text from our Datapads, organized by ID
                XDocument xDocument = XDocument.Load(fileStream);
                
                List<string> AllDatapadCategories = new List<string>();

                foreach (var element in xDocument.Descendants("datapadText"))
                {
                    int id = Convert.ToInt32(element.Attribute("id").Value, CultureInfo.InvariantCulture);

                    // Each entry needs an id attribute and a text element.
                    string text = element.Element("text").Value;

                    DatapadTextData mDTD = new DatapadTextData() { _id = id, _text = text };

                    //Copied from bestiary, mostly for creatures etc
                    mDTD.BestiaryCategory = element.Attribute("category").Value;
                    // category and title attributes are required; a missing one throws and stops
                    // the file.
                    mDTD.BestiaryTitle = element.Attribute("title").Value;
                    // Categories are collected once each, then sorted when all entries are read.
                    if (!AllDatapadCategories.Contains(mDTD.BestiaryCategory))
                    {
                        AllDatapadCategories.Add(mDTD.BestiaryCategory);
                    }

                    // Add throws when two entries share an ID.
                    _datapadTextDataByIDDict.Add(mDTD._id, mDTD);
                }

                // The built list replaces the Bestiary's datapad category list.
                Bestiary.AllDatapadCategories = AllDatapadCategories;
                Bestiary.AllDatapadCategories.Sort();
                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads smelting recipes from XML into SmeltingRecipes and SmeltingRecipesByID; each
        /// recipe has a material, an optional additive and a result, with quantities and a
        /// processing time.
        /// </summary>
        public static void LoadSmeltingData()
        {
            using (Stream fileStream = TitleContainer.OpenStream(SmeltingDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                foreach (var element in xDocument.Descendants("recipe"))
                {
                    // id and name are required; id uses int.Parse without a culture argument.
                    int id = int.Parse(element.Attribute("id").Value);
                    string name = element.Attribute("name").Value;

                    InventoryItemType material = InventoryItemType.NULL;
                    int materialBlockID = 0;
                    int materialRequiredQuantity = 0;
                    InventoryItemType additive = InventoryItemType.NULL;
                    int additiveBlockID = 0;
                    int additiveRequiredQuantity = 0;
                    InventoryItemType resultType = InventoryItemType.NULL;
                    int resultBlockID = 0;
                    int resultQuantity = 0;
                    float processingTime = 0;

                    if(element.Attribute("material") != null)
                    {
                        // The material may be an integer item type or text looked up through
                        // GetNewInventoryItemTypeByUUID; unlike the recipe parser, any integer is
                        // cast without checking that it is a defined value.
                        string materialString = element.Attribute("material").Value;
                        int id_int = 0;
                        if(int.TryParse(materialString, out id_int))
                        {
                            material = (InventoryItemType)id_int;
                        }
                        else
                        {
                            material = InventoryItemHandler.GetNewInventoryItemTypeByUUID(materialString);
                        }
                    }

                    // A block ID is read only when the material is a block item; otherwise it
                    // stays 0 even if the attribute exists.
                    if(material == InventoryItemType.BLOCK_ITEM &&
                        element.Attribute("materialBlockID") != null)
                    {
                        // Casting an XAttribute to int parses its text as an XML integer and
                        // throws on anything else.
                        materialBlockID = (int)element.Attribute("materialBlockID");
                    }

                    if(element.Attribute("materialRequiredQuantity") != null)
                    {
                        materialRequiredQuantity = (int)element.Attribute("materialRequiredQuantity");
                    }

                    if(element.Attribute("additive") != null)
                    {
                        // The additive and result must be integer item types; UUID text is not
                        // accepted for them.
                        additive = (InventoryItemType)(int)element.Attribute("additive");
                    }

                    if (additive == InventoryItemType.BLOCK_ITEM &&
                        element.Attribute("additiveBlockID") != null)
                    {
                        additiveBlockID = (int)element.Attribute("additiveBlockID");
                    }

                    if (element.Attribute("additiveRequiredQuantity") != null)
                    {
                        additiveRequiredQuantity = (int)element.Attribute("additiveRequiredQuantity");
                    }

                    if (element.Attribute("result") != null)
                    {
                        resultType = (InventoryItemType)(int)element.Attribute("result");
                    }

                    if (resultType == InventoryItemType.BLOCK_ITEM &&
                        element.Attribute("resultBlockID") != null)
                    {
                        resultBlockID = (int)element.Attribute("resultBlockID");
                    }

                    if(element.Attribute("resultQuantity") != null)
                    {
                        resultQuantity = (int)element.Attribute("resultQuantity");
                    }

                    // processingTime is required and parsed with the invariant culture.
                    processingTime = float.Parse(element.Attribute("processingTime").Value, CultureInfo.InvariantCulture);

                    SmeltingRecipe newRecipe = new SmeltingRecipe(id, material, materialBlockID, materialRequiredQuantity,
                        additive, additiveBlockID, additiveRequiredQuantity, resultType, resultBlockID, resultQuantity, processingTime);

                    if(element.Attribute("canGlaze") != null)
                    {
                        // The bool cast parses XML booleans, so "true", "false", "1" and "0" are
                        // accepted.
                        newRecipe.CanGlaze = (bool)element.Attribute("canGlaze");
                    }

                    // requiresSmelter is compared case-insensitively and can only turn the flag
                    // on.
                    if (element.Attribute("requiresSmelter") != null &&
                        element.Attribute("requiresSmelter").Value.ToUpper() == "TRUE")
                    {
                        newRecipe.RequiresSmelter = true;
                    }

                    // Recipes are appended to both collections, and a repeated ID makes Add throw.
                    SmeltingRecipes.Add(newRecipe);
                    SmeltingRecipesByID.Add(id, newRecipe);
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Same format and parsing as LoadSmeltingData, without the requiresSmelter flag; results
        /// go to the cooking collections.
        /// </summary>
        public static void LoadCookingData()
        {
            using(Stream fileStream = TitleContainer.OpenStream(CookingRecipeDataPath))
            {
                XDocument xDocument = XDocument.Load(fileStream);

                foreach(var element in xDocument.Descendants("recipe"))
                {
                    int id = int.Parse(element.Attribute("id").Value);
                    string name = element.Attribute("name").Value;

                    InventoryItemType material = InventoryItemType.NULL;
                    int materialBlockID = 0;
                    int materialRequiredQuantity = 0;
                    InventoryItemType additive = InventoryItemType.NULL;
                    int additiveBlockID = 0;
                    int additiveRequiredQuantity = 0;
                    InventoryItemType resultType = InventoryItemType.NULL;
                    int resultBlockID = 0;
                    int resultQuantity = 0;
                    float processingTime = 0;

                    if (element.Attribute("material") != null)
                    {
                        string materialString = element.Attribute("material").Value;
                        int id_int = 0;
                        if (int.TryParse(materialString, out id_int))
                        {
                            material = (InventoryItemType)id_int;
                        }
                        else
                        {
                            material = InventoryItemHandler.GetNewInventoryItemTypeByUUID(materialString);
                        }
                    }

                    if (material == InventoryItemType.BLOCK_ITEM &&
                        element.Attribute("materialBlockID") != null)
                    {
                        materialBlockID = (int)element.Attribute("materialBlockID");
                    }

                    if (element.Attribute("materialRequiredQuantity") != null)
                    {
                        materialRequiredQuantity = (int)element.Attribute("materialRequiredQuantity");
                    }

                    if (element.Attribute("additive") != null)
                    {
                        additive = (InventoryItemType)(int)element.Attribute("additive");
                    }

                    if (additive == InventoryItemType.BLOCK_ITEM &&
                        element.Attribute("additiveBlockID") != null)
                    {
                        additiveBlockID = (int)element.Attribute("additiveBlockID");
                    }

                    if (element.Attribute("additiveRequiredQuantity") != null)
                    {
                        additiveRequiredQuantity = (int)element.Attribute("additiveRequiredQuantity");
                    }

                    if (element.Attribute("result") != null)
                    {
                        resultType = (InventoryItemType)(int)element.Attribute("result");
                    }

                    if (resultType == InventoryItemType.BLOCK_ITEM &&
                        element.Attribute("resultBlockID") != null)
                    {
                        resultBlockID = (int)element.Attribute("resultBlockID");
                    }

                    if (element.Attribute("resultQuantity") != null)
                    {
                        resultQuantity = (int)element.Attribute("resultQuantity");
                    }

                    processingTime = float.Parse(element.Attribute("processingTime").Value, CultureInfo.InvariantCulture);

                    SmeltingRecipe newRecipe = new SmeltingRecipe(id, material, materialBlockID, materialRequiredQuantity,
                        additive, additiveBlockID, additiveRequiredQuantity, resultType, resultBlockID, resultQuantity, processingTime);

                    if (element.Attribute("canGlaze") != null)
                    {
                        newRecipe.CanGlaze = (bool)element.Attribute("canGlaze");
                    }

                    // Add throws when two cooking recipes share an ID.
                    CookingRecipes.Add(newRecipe);
                    CookingRecipesByID.Add(id, newRecipe);
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// Indexes the dictionary directly, so an unknown container name throws
        /// KeyNotFoundException.
        /// </summary>
        public static ContainerConfigData GetContainerConfigData(string containerName)
        {
            return _containerConfigDictionary[containerName];
        }

        /// <summary>
        /// Returns null for a null or unknown set name instead of throwing.
        /// </summary>
        public static ArmorSetData GetArmorSetConfigData(string armorSetName)
        {
            if (armorSetName == null)
                return null;

            if (_armorSetConfigDictionary.ContainsKey(armorSetName))
            {
                return _armorSetConfigDictionary[armorSetName];
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown name; a null name makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static ArmorPieceData GetArmorPieceConfigData(string armorPieceName)
        {
            ArmorPieceData existingStaticPrefab = null;

            _armorPieceConfigDictionary.TryGetValue(armorPieceName, out existingStaticPrefab);

            return existingStaticPrefab;
        }

        public static ArmorPieceData GetArmorPieceConfigDataById(int id)
        {
            return _armorPieceConfigDictionaryById[id];
        }

        /// <summary>
        /// Returns null when no melee weapon with that name was loaded.
        /// </summary>
        public static MeleeWeaponData GetMeleeWeaponConfigData(string meleeWeaponName)
        {
            if (_meleeWeaponConfigDictionary.ContainsKey(meleeWeaponName))
            {
                return _meleeWeaponConfigDictionary[meleeWeaponName];
            }
            return null;
        }

        /// <summary>
        /// Gun lookup by the name column of the ranged weapon sheet; null when absent.
        /// </summary>
        public static GunData GetGunConfigData(string gunName)
        {
            if (_gunConfigDictionaryByName.ContainsKey(gunName))
            {
                return _gunConfigDictionaryByName[gunName];
            }
            return null;
        }

        /// <summary>
        /// Gun lookup by the item ID column; returns the same object as the name lookup for that
        /// row.
        /// </summary>
        public static GunData GetGunConfigData(int itemID)
        {
            if (_gunConfigDictionaryByID.ContainsKey(itemID))
            {
                return _gunConfigDictionaryByID[itemID];
            }
            return null;
        }

        /// <summary>
        /// Indexes directly, so an unknown biome name throws; only biomes from the older file are
        /// in this dictionary.
        /// </summary>
        public static BiomeData GetBiomeConfigData(string biomeConfigName)
        {
            return _biomeConfigDictionary[biomeConfigName];
        }

        /// <summary>
        /// A direct list index: an unused ID within range returns null, and an ID past the end
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static TileData GetTileConfigData(int id)
        {
            return _tileConfigArray[id];
        }

        /// <summary>
        /// Stores a tile in the ID-indexed list, growing it with nulls as needed and replacing any
        /// tile already at that ID.
        /// </summary>
        public static void AddTileConfig(TileData tileData)
        {
            // With Count 1000 and ID 1200, 201 nulls are added so Count becomes 1201 and index
            // 1200 exists.
            while (_tileConfigArray.Count <= tileData.ID)
            {
                _tileConfigArray.Add(null);
            }

            _tileConfigArray[tileData.ID] = tileData;
        }

        /// <summary>
        /// The key must be upper-cased, as the names were stored that way; other casings return
        /// null.
        /// </summary>
        public static TileData GetTileDataByTileName(string tileName)
        {
            if (_tileDataByTileNameDictionary.ContainsKey(tileName))
            {
                return _tileDataByTileNameDictionary[tileName];
            }
            return null;
        }

        /// <summary>
        /// Projectile lookup by the name element from the weapon XML; null when absent.
        /// </summary>
        public static ProjectileData GetProjectileData(string projectileName)
        {
            if (_projectileConfigDictionary.ContainsKey(projectileName))
            {
                return _projectileConfigDictionary[projectileName];
            }
            return null;
        }

        /// <summary>
        /// Background object lookup by image name; null when absent.
        /// </summary>
        public static BackgroundObjectType GetBackgroundObjectType(string backgroundObjectName)
        {
            if (_backgroundObjectConfigDictionary.ContainsKey(backgroundObjectName))
            {
                return _backgroundObjectConfigDictionary[backgroundObjectName];
            }
            return null;
        }

        /// <summary>
        /// Dialogue lookup by dialogue ID; null when absent.
        /// </summary>
        public static DialogueData GetDialogueData(int dialogueId)
        {
            if (_dialogueDataDictionary.ContainsKey(dialogueId))
            {
                return _dialogueDataDictionary[dialogueId];
            }
            return null;
        }

        /// <summary>
        /// Used by LoadBushes while resolving bush references, so a trunk ID must be loaded before
        /// any bush that names it.
        /// </summary>
        public static BushTrunkData GetBushTrunkData(int bushTrunkDataID)
        {
            if (_bushTrunkDataDictionary.ContainsKey(bushTrunkDataID))
            {
                return _bushTrunkDataDictionary[bushTrunkDataID];
            }
            return null;
        }

        /// <summary>
        /// Same lookup for leaf clusters, also used while bushes are loaded.
        /// </summary>
        public static BushLeafClusterData GetBushLeafClusterData(int bushLeafClusterDataID)
        {
            if (_bushLeafClusterDataDictionary.ContainsKey(bushLeafClusterDataID))
            {
                return _bushLeafClusterDataDictionary[bushLeafClusterDataID];
            }
            return null;
        }

        /// <summary>
        /// Returns the blueprint list, building it on the first call.
        /// </summary>
        public static List<Blueprint> GetBlueprints()
        {
            // BlueprintData.xml is read on first use; without the file there are no blueprints.
            if (_blueprints == null)
            {
                _blueprints = new List<Blueprint>();
                if (File.Exists(Path.GetFullPath(BlueprintDataPath)))
                {
                    XDocument xDocument = XDocument.Load(Path.GetFullPath(BlueprintDataPath));
                    foreach (var element in xDocument.Descendants("blueprint"))
                    {
                        Blueprint blueprint = new Blueprint();
                        blueprint.Name = element.Attribute("name").Value;
                        blueprint.Description = element.Attribute("description")?.Value;
                        // hidden is optional, and when present it is parsed with bool.Parse,
                        // accepting "true" or "false" in any case.
                        blueprint.Hidden = element.Attribute("hidden") != null && bool.Parse(element.Attribute("hidden").Value);
                        // staticPrefabType is required and names the prefab the blueprint builds.
                        blueprint.ResultStaticPrefab = new ResultBlueprintStaticPrefab(StaticPrefab.GetPrefabType(element.Attribute("staticPrefabType").Value));
                        // Materials use the same slot merging as crafting recipes.
                        blueprint.RequiredMaterials = ParseRequiredRecipeMaterials(element.Descendants("requiredOptionMaterials"), element.Descendants("requiredMaterial"));
                        _blueprints.Add(blueprint);
                    }
                }
            }
            // The cached list is returned on every later call, so changes to the file after the
            // first call are not seen.
            return _blueprints;
        }

        /// <summary>
        /// Returns the live list itself; changes made by callers show up for every user of the
        /// recipes.
        /// </summary>
        public static List<Recipe> GetRecipes()
        {
            return _recipes;
        }

        /// <summary>
        /// Returns a new list of the stored entries: adding or removing items does not affect the
        /// dictionary, but the entries are the same objects.
        /// </summary>
        public static List<DatapadTextData> GetAllDatapadData()
        {
            List<DatapadTextData> datas = new List<DatapadTextData>(_datapadTextDataByIDDict.Values);
            return datas;
        }

        /// <summary>
        /// Datapad lookup by ID; null when absent.
        /// </summary>
        public static DatapadTextData GetDatapadTextDataByID(int id)
        {
            if (_datapadTextDataByIDDict.ContainsKey(id))
            {
                return _datapadTextDataByIDDict[id];
            }
            return null;
        }

        /// <summary>
        /// Tile blueprint lookup by the name from the blueprint file; null when absent.
        /// </summary>
        public static TileBlueprint GetTileBlueprintByName(string name)
        {
            if (_tileBlueprints.ContainsKey(name))
            {
                return _tileBlueprints[name];
            }
            return null;
        }

        //Configuration data for player
        public static PlayerConfig PlayerConfig = null;  //Each player should have one of these

        //Configuration data for world
        public static WorldConfig WorldConfig = null;  //Each world should have one of these, but they shouldn't be identical.

        /// <summary>
        /// Filled by LoadInventoryItemData from the item sheet and cleared again by LoadMods.
        /// </summary>
        public static Dictionary<int, InventoryItemData> InventoryItemDataByIDDict = new Dictionary<int, InventoryItemData>();

        /// <summary>
        /// Filled by LoadCombatBalanceData and keyed by the creature name column.
        /// </summary>
        public static Dictionary<string, CreatureBalanceSettings> CreatureBalanceSettingsByNameDict = new Dictionary<string, CreatureBalanceSettings>();

        /// <summary>
        /// Filled by LoadHelpData: the dictionary gives lookup by key, and the list below keeps
        /// file order.
        /// </summary>
        public static Dictionary<string, HelpData> HelpDataByKeyDict = new Dictionary<string, HelpData>();
        public static List<HelpData> AllHelpDatas = new List<HelpData>();

        /// <summary>
        /// Filled by LoadMeleeWeaponBalanceData, keyed by weapon name.
        /// </summary>
        public static Dictionary<string, MeleeWeaponBalanceSettings> MeleeWeaponBalanceSettingsByNameDict = new Dictionary<string, MeleeWeaponBalanceSettings>();

        /// <summary>
        /// Filled by LoadProjectileBalanceData, keyed by projectile name.
        /// </summary>
        public static Dictionary<string, ProjectileBalanceSettings> ProjectileBalanceSettingsByNameDict = new Dictionary<string, ProjectileBalanceSettings>();

        /// <summary>
        /// Filled by LoadArrowBalanceData, keyed by arrow name.
        /// </summary>
        public static Dictionary<string, ArrowBalanceSettings> ArrowBalanceSettingsByNameDict = new Dictionary<string, ArrowBalanceSettings>();

        //The update we show on the main menu
        public static List<string> _recentUpdates = new List<string>();

        //BlueprintPath
        private const string BlueprintFolderPath = "XML/Blueprints";
    }
}
