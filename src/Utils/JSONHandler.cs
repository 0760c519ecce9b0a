using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.ConfigFiles;
using SignsOfLife.Crafting;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;
using SignsOfLife.Entities.Items.HeldItems.Melee;
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Flora;
using SignsOfLife.Modding;
using SignsOfLife.Particles;
using SignsOfLife.Spriter;
using SignsOfLife.UI.Containers;
using SignsOfLife.XML;
using SignsOfLife.XML.Animations;
using SignsOfLife.Prefabs.StaticPrefabs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Newtonsoft.Json;
using NLua;
using TerrainGeneratorShared.WorldGenPasses;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// All members are static, so the class holds no per-instance state; everything it builds ends
    /// up in the static fields below or in Config's dictionaries.
    /// </summary>
    class JSONHandler
    {
        /// <summary>
        /// When true, a null item or structure stops LoadJSONDirectory with a bare Exception after
        /// logging; when false that file is logged and skipped. It is private and nothing in this
        /// class assigns it after the initializer.
        /// </summary>
        static bool _strict = true;
        /// <summary>
        /// Each ModInfo deserialized by ParseJSONModInfoFromStream is appended here and never
        /// removed by this class; ParseLuaModInfoFromStream does not add to it.
        /// </summary>
        public static List<ModInfo> _modInfos = new List<ModInfo>();
        /// <summary>
        /// Collected by LoadJSONDirectory and consumed by LoadRecipes. It has no initializer here,
        /// so a list must be assigned before a folder containing recipes.xml is loaded.
        /// </summary>
        public static List<string> _recipePaths;

        /// <summary>
        /// Returns false with a null config when the file is missing or blank; otherwise true with
        /// whatever Json.NET produced from the text.
        /// </summary>
        public static bool LoadConfig(string path, out PlayerConfig playerConfig)
        {
            playerConfig = null;
            if (!File.Exists(path))
                return false;
            if (ParseJSONConfigFileFromStream(path, out playerConfig))
                return true;
            return false;
        }

        /// <summary>
        /// Same contract as the PlayerConfig overload, for world settings.
        /// </summary>
        public static bool LoadConfig(string path, out WorldConfig worldConfig)
        {
            worldConfig = null;
            if (!File.Exists(path))
                return false;
            if (ParseJSONConfigFileFromStream(path, out worldConfig))
                return true;
            return false;
        }

        /// <summary>
        /// Applies overrides found in the folder's "Config" subfolder; nothing happens if that
        /// subfolder does not exist. The search pattern selects names ending in Config.json, but
        /// the switch compares names exactly and case-sensitively, so only "playerConfig.json" and
        /// "worldConfig.json" are applied and other matches are skipped.
        /// </summary>
        static void LoadConfigs(string directoryPath)
        {
            var configPath = Path.Combine(directoryPath, "Config");

            if (Directory.Exists(configPath))
            {
                var configFiles = Directory.GetFiles(configPath, "*Config.json");

                foreach (var configFile in configFiles)
                {
                    var fileName = Path.GetFileName(configFile);
                    switch (fileName)
                    {
                        case "playerConfig.json":
                            PlayerConfig playerConfig;

                            // Config.OverrideConfig is called only when the file had non-blank
                            // text; a blank file leaves the current settings untouched.
                            if (ParseJSONConfigFileFromStream(configFile, out playerConfig))
                                Config.OverrideConfig(playerConfig);
                            break;

                        case "worldConfig.json":
                            WorldConfig worldConfig;

                            if (ParseJSONConfigFileFromStream(configFile, out worldConfig))
                                Config.OverrideConfig(worldConfig);
                            break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// Registers one mod folder's content. Order matters: configs first, then mod info and
        /// recipe paths from the top level, then FLORATYPE_ files, then all other prefixed files.
        /// Without mod info the content passes are skipped. Because registrations go into Config's
        /// dictionaries, calling this for several folders merges their content, and later items and
        /// structures replace earlier ones with the same ID.
        /// </summary>
        public static void LoadJSONDirectory(string directoryPath)
        {
            Logger.WriteLine("Loading JSON data from directory at path: " + directoryPath);
            // These stay empty when no mod info file is found, but the method returns before they
            // are used in that case.
            var uniqueModName = "";
            var displayName = "";
            var description = "";
            var modInfoLoaded = false;
            // Top-level only (no SearchOption), so mod info and recipes.xml must sit directly in
            // the folder, unlike the recursive .json search further down.
            var files = Directory.GetFiles(directoryPath);
            // Runs before the mod-info check, so config overrides apply even if the folder turns
            // out to have no mod info.
            LoadConfigs(directoryPath);

            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);

                // File names are upper-cased before comparing, so "ModInfo.lua" and "modinfo.LUA"
                // both match. If both a Lua and a JSON mod info exist, both are read and the out
                // values from whichever comes later in GetFiles order are kept.
                if (fileName.ToUpper() == "MODINFO.LUA")
                {
                    using (var stream = File.OpenRead(file))
                    {
                        // ParseLuaModInfoFromStream disposes the stream through its own
                        // StreamReader; the using here disposes it again.
                        JSONHandler.ParseLuaModInfoFromStream(stream, out uniqueModName, out displayName, out description);
                        var modFolderPath = Path.GetDirectoryName(file);
                        modInfoLoaded = true;
                    }
                }
                else if (fileName.ToUpper() == "MODINFO.JSON")
                {
                    var modFolderPath = Path.GetDirectoryName(file);
                    // This variant also appends the parsed ModInfo to _modInfos.
                    ParseJSONModInfoFromStream(file, out uniqueModName, out displayName, out description);
                    modInfoLoaded = true;
                }
                else if (fileName.ToUpper() == "RECIPES.XML")
                {
                    // Only the path is stored; the XML is parsed when LoadRecipes runs. The path
                    // is recorded even if the folder later turns out to have no mod info, because
                    // this loop runs before that check.
                    _recipePaths.Add(file);
                }
            }

            // Without mod info the folder registers no content; only the config overrides and
            // recipe paths gathered above take effect. The same message is logged whether a Lua or
            // a JSON mod info was expected.
            if (!modInfoLoaded)
            {
                Logger.WriteLine("Lua loading error: modinfo.lua not found.");
                Logger.WriteLine("Finished loading Lua Directory from path: " + directoryPath);
                return;
            }

            // The pattern uses Lua's package-path form, where "?" stands for the module name, so a
            // module name resolves to a .lua file directly in this folder.
            LuaHandler.AddPackagePath(directoryPath + "/?.lua");

            // Recursive, so files in subfolders are loaded too, including the Config folder; those
            // config files and modinfo.json match none of the prefixes below and are ignored.
            var jsonFiles = Directory.GetFiles(directoryPath, "*.json", SearchOption.AllDirectories);

            // Flora types get their own pass so that every FLORA_ file in the next pass can find
            // its FloraType in Config._dataFloraTypeByTypeID regardless of file order.
            // Dictionary.Add throws if a TypeID is already registered, which stops loading.
            foreach (var file in jsonFiles)
            {
                var fileName = Path.GetFileName(file);

                // The length guard keeps Substring from throwing on short names; comparison is
                // case-insensitive. Example: "floratype_oak.json" gives "floratype_", upper-cased
                // to "FLORATYPE_", which matches.
                if ((fileName.Length >= "FLORATYPE_".Length) && (fileName.Substring(0, "FLORATYPE_".Length).ToUpper() == "FLORATYPE_"))
                {
                    // Every parser except the item parser appends another "/" to this, so for
                    // folder "Mods/Foo" items get "Mods/Foo/" and the other content types get
                    // "Mods/Foo//" as their ModDirectoryPath.
                    var fullPath = directoryPath + "/";
                    var floraType = ParseFloraTypeFromStream(file, fullPath, uniqueModName);
                    Config._dataFloraTypeByTypeID.Add(floraType.TypeID, floraType);
                }
            }

            // Second pass over the same list. FLORATYPE_ files fall through every branch here,
            // because their sixth character is "T" rather than the "_" that FLORA_ needs.
            foreach (var file in jsonFiles)
            {
                var fileName = Path.GetFileName(file);

                if ((fileName.Length >= "ITEM_".Length) && (fileName.Substring(0, "ITEM_".Length).ToUpper() == "ITEM_"))
                {
                    var fullPath = directoryPath + "/";
                    // A null here means the file was blank; a wrapper with content always yields
                    // an item or an exception.
                    var inventoryItem = JSONHandler.ParseJSONItemFromStream(file, fullPath, uniqueModName);
                    if (inventoryItem == null)
                    {
                        Logger.WriteLine("JSON Loading Error: Null item parsed");
                        // In strict mode the whole directory load is aborted at the first bad
                        // item; items registered earlier in the loop stay registered.
                        if (_strict)
                            throw new System.Exception();
                        continue;
                    }
                    // Items replace each other by numeric type ID, so the last file loaded wins,
                    // including over entries registered by earlier calls for other folders.
                    if (Config._dataInventoryItemByID.ContainsKey((int)inventoryItem.NewInventoryItemType))
                    {
                        Logger.WriteLine("Content Loading: An item with ID: " + inventoryItem.ItemTypeIDString + " is being replaced.");
                        Config._dataInventoryItemByID.Remove((int)inventoryItem.NewInventoryItemType);
                    }
                    Config._dataInventoryItemByID.Add((int)inventoryItem.NewInventoryItemType, inventoryItem);
                    Logger.WriteLine("Loaded item with Name: " + inventoryItem.Name + " and ID: " + inventoryItem.ItemTypeIDString + ".");
                }
                else if ((fileName.Length >= "STRUCTURE_".Length) && (fileName.Substring(0, "STRUCTURE_".Length).ToUpper() == "STRUCTURE_"))
                {
                    var fullPath = directoryPath + "/";
                    var loadedPrefab = JSONHandler.ParseJSONStructureFromStream(file, fullPath, uniqueModName);
                    if (loadedPrefab == null)
                    {
                        Logger.WriteLine("JSON Loading Error: Null structure parsed with FileName: " + fileName + ".");
                        if (_strict)
                            throw new System.Exception();
                        continue;
                    }
                    // The recipe is added only when it is not already in the list and its name is
                    // not already in the name dictionary, so an earlier recipe with the same name
                    // keeps the name entry even when its structure is replaced.
                    if (loadedPrefab.Recipe != null)
                    {
                        if (!(Config.GetRecipes().Contains(loadedPrefab.Recipe)))
                            Config.GetRecipes().Add(loadedPrefab.Recipe);
                        if (!(Config._recipeByNameDict.ContainsKey(loadedPrefab.Recipe.Name)))
                            Config._recipeByNameDict.Add(loadedPrefab.Recipe.Name, loadedPrefab.Recipe);
                    }
                    // The same hash of FullTypeIDString was already stamped on the recipe's result
                    // item in ParseJSONStructureFromString, so the recipe and this registration
                    // refer to the same ID.
                    loadedPrefab.StaticPrefabType = (StaticPrefabType)StringUtils.GetHashedIntFromString(loadedPrefab.FullTypeIDString);
                    // On replacement the name entry removed is the new prefab's name; the name Add
                    // below still throws if a prefab with a different ID already uses this name.
                    if (Config._dataStaticPrefabByID.ContainsKey((int)loadedPrefab.StaticPrefabType))
                    {
                        Logger.WriteLine("Content Loading: A structure with ID: " + loadedPrefab.FullTypeIDString + " is being replaced.");
                        Config._dataStaticPrefabByID.Remove((int)loadedPrefab.StaticPrefabType);
                        Config._dataStaticPrefabByName.Remove(loadedPrefab.Name);
                    }
                    Config._dataStaticPrefabByID.Add((int)loadedPrefab.StaticPrefabType, loadedPrefab);
                    Config._dataStaticPrefabByName.Add(loadedPrefab.Name, loadedPrefab);
                    Logger.WriteLine("Loaded structure with Name: " + loadedPrefab.Name + " and ID: " + loadedPrefab.FullTypeIDString + ".");
                }
                else if ((fileName.Length >= "FLUID_".Length) && (fileName.Substring(0, "FLUID_".Length).ToUpper() == "FLUID_"))
                {
                    var fullPath = directoryPath + "/";
                    var fluidType = JSONHandler.ParseJSONFluidFromStream(file, fullPath, uniqueModName);
                    // Fluids have no replacement path; a second fluid with the same
                    // FluidTypeString makes Add throw.
                    Config._dataFluidByName.Add(fluidType.FluidTypeString, fluidType);
                }
                else if ((fileName.Length >= "STATUS_".Length) && (fileName.Substring(0, "STATUS_".Length).ToUpper() == "STATUS_"))
                {
                    var fullPath = directoryPath + "/";
                    var status = JSONHandler.ParseJSONStatusEffectFromStream(file, fullPath, uniqueModName);
                    // Registered both by its "mod.identifier" string and by the enum value hashed
                    // from it, so either key finds the same object; a duplicate in either
                    // dictionary throws.
                    Config._dataStatusEffectByName.Add(status.StatusEffectTypeString, status);
                    Config._dataStatusEffectByType.Add(status.EffectType, status);
                }
                else if ((fileName.Length >= "FLORA_".Length) && (fileName.Substring(0, "FLORA_".Length).ToUpper() == "FLORA_"))
                {
                    var fullPath = directoryPath + "/";
                    var structure = JSONHandler.ParseJSONFloraFromStream(file, fullPath, uniqueModName);
                    // The plant's TypeID is the hash computed in ParseJSONFloraFromString;
                    // FloraType links were resolved during that call using the first pass's
                    // registrations.
                    Config._dataSpriterPlantByTypeID.Add(structure.TypeID, structure);
                }
                else if ((fileName.Length >= "PROJECTILE_".Length) && (fileName.Substring(0, "PROJECTILE_".Length).ToUpper() == "PROJECTILE_"))
                {
                    var fullPath = directoryPath + "/";
                    var loadedProjectile = JSONHandler.ParseJSONProjectileFromStream(file, fullPath, uniqueModName);
                    // Keyed by the hashed TypeID; duplicates throw rather than replace.
                    Config._dataProjectileByTypeID.Add(loadedProjectile.TypeID, loadedProjectile);
                }
                else if ((fileName.Length >= "SPFX_".Length) && (fileName.Substring(0, "SPFX_".Length).ToUpper() == "SPFX_"))
                {
                    var fullPath = directoryPath + "/";
                    var structure = JSONHandler.ParseJSONSpriterFXFromStream(file, fullPath, uniqueModName);
                    // Keyed by the hashed TypeID; duplicates throw rather than replace.
                    Config._dataSpriterFXByTypeID.Add(structure.TypeID, structure);
                }
            }
        }




        /// <summary>
        /// Loads every recorded recipe file through Config.LoadRecipeData in collection order. The
        /// list is not cleared, so a second call loads the same files again.
        /// </summary>
        public static void LoadRecipes()
        {
            foreach (var recipeFile in _recipePaths)
            {
                Config.LoadRecipeData(recipeFile);
            }
        }







        /// <summary>
        /// Executes the whole script in a new NLua interpreter and reads three global variables.
        /// "as string" yields null for a global that is missing or not a string. Blank text gives
        /// empty strings, whereas the JSON variant gives nulls.
        /// </summary>
        public static void ParseLuaModInfoFromStream(Stream stream, out string uniqueModName, out string displayName, out string description)
        {
            string myText = null;
            using (TextReader tr = new StreamReader(stream))
            {
                myText = tr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                Lua lua = new Lua();
                // "chunk" is the chunk name Lua shows in error messages; errors raised by the
                // script propagate out of this method.
                lua.DoString(myText, "chunk");

                uniqueModName = lua["uniqueModName"] as string;
                displayName = lua["displayName"] as string;
                description = lua["description"] as string;
            }
            else
            {
                uniqueModName = "";
                displayName = "";
                description = "";
            }
        }

        /// <summary>
        /// Returns null for a blank file. Invariant culture makes numbers and dates parse the same
        /// way regardless of the machine's locale, e.g. "1.5" is one and a half everywhere.
        /// </summary>
        public static WorkshopCandidateInfo ParseJSONWorkshopCandidateInfo(string filePath)
        {
            WorkshopCandidateInfo workshopInfo = null;
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(filePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var settings = new JsonSerializerSettings
                {
                    Culture = CultureInfo.InvariantCulture
                };
                workshopInfo = JsonConvert.DeserializeObject<WorkshopCandidateInfo>(myText, settings);
            }
            return workshopInfo;
        }

        /// <summary>
        /// Deserializes the whole file as a ModInfo, records it in _modInfos and copies its three
        /// name fields out. Blank text leaves all three outputs null and records nothing.
        /// </summary>
        public static void ParseJSONModInfoFromStream(string filePath, out string uniqueModName, out string displayName, out string description)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(filePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var settings = new JsonSerializerSettings
                {
                    Culture = CultureInfo.InvariantCulture
                };
                var modInfo = JsonConvert.DeserializeObject<ModInfo>(myText, settings);
                _modInfos.Add(modInfo);

                uniqueModName = modInfo.UniqueModName;
                displayName = modInfo.DisplayName;
                description = modInfo.Description;
            }
            else
            {
                uniqueModName = null;
                displayName = null;
                description = null;
            }
        }

        /// <summary>
        /// Reads the whole file as text; StreamReader picks the encoding from a byte-order mark and
        /// otherwise reads UTF-8.
        /// </summary>
        static string ReadJSONText(string path)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(path))
            {
                myText = sr.ReadToEnd();
            }
            return myText;
        }

        /// <summary>
        /// Returns true whenever the file has non-blank text; the out value is whatever Json.NET
        /// returns for it, and a missing or blank file gives false and null.
        /// </summary>
        public static bool ParseJSONConfigFileFromStream(string filePath, out PlayerConfig playerConfig)
        {
            playerConfig = null;
            if (!File.Exists(filePath))
                return false;
            var myText = ReadJSONText(filePath);
            if(!string.IsNullOrWhiteSpace(myText))
            {
                var settings = new JsonSerializerSettings
                {
                    Culture = CultureInfo.InvariantCulture
                };
                playerConfig = JsonConvert.DeserializeObject<PlayerConfig>(myText, settings);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same contract as the PlayerConfig overload.
        /// </summary>
        public static bool ParseJSONConfigFileFromStream(string filePath, out WorldConfig worldConfig)
        {
            worldConfig = null;
            if (!File.Exists(filePath))
                return false;
            var myText = ReadJSONText(filePath);
            if (!string.IsNullOrWhiteSpace(myText))
            {
                var settings = new JsonSerializerSettings
                {
                    Culture = CultureInfo.InvariantCulture
                };
                worldConfig = JsonConvert.DeserializeObject<WorldConfig>(myText, settings);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the other stream parsers, the mod path is passed on without adding a "/". Blank
        /// files return null; anything else is handed to ParseJSONItemFromString.
        /// </summary>
        public static InventoryItem ParseJSONItemFromStream(string jsonItemPath, string modDirectoryPath, string uniqueModPrefix)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonItemPath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                return ParseJSONItemFromString(myText, modDirectoryPath, uniqueModPrefix);
            }
            return null;
        }

        /// <summary>
        /// Tries the path inside the mod folder first; if that file does not exist, the path alone
        /// is resolved against the working directory. There, ".xnb" paths lose their extension and
        /// go through ContentHandler.GetTexture, others are loaded at runtime. Example:
        /// "Content/Items/sword.xnb" becomes "&lt;cwd&gt;/Content/Items/sword".
        /// </summary>
        static Texture2D LoadTextureFromPath(string modDirectoryPath, string spriteSheetPath)
        {
            var pathStr = modDirectoryPath + spriteSheetPath;
            if (File.Exists(pathStr))
            {
                using (var stream = File.OpenRead(pathStr))
                {
                    // The texture is created while the stream is still open; the stream is closed
                    // once this returns.
                    return ContentHandler.GetTextureRuntime(stream, pathStr);
                }
            }
            else
            {
                var fullSpriteSheetPath = Path.GetFullPath(spriteSheetPath);
                var spriteSheetExtension = Path.GetExtension(spriteSheetPath);
                if (spriteSheetExtension.ToUpper() == ".XNB")
                {
                    var tempSpriteSheetPath = Path.Combine(Path.GetDirectoryName(fullSpriteSheetPath), Path.GetFileNameWithoutExtension(fullSpriteSheetPath));
                    return ContentHandler.GetTexture(tempSpriteSheetPath);
                }
                else
                {
                    return ContentHandler.GetTextureRuntime(fullSpriteSheetPath);
                }
            }
        }

        /// <summary>
        /// Same lookup order as LoadTextureFromPath, for the sprite-sheet map. The stream branch
        /// passes the relative map path, not the joined one, as the name.
        /// </summary>
        static Dictionary<string, Rectangle> LoadSpriteSheetMapFromPath(string modDirectoryPath, string spriteSheetMapPath)
        {
            var pathStr = modDirectoryPath + spriteSheetMapPath;
            if (File.Exists(pathStr))
            {
                using (var stream = File.OpenRead(pathStr))
                {
                    return ContentHandler.GetRuntimeCompiledSpriteSheetMapFromStream(stream, spriteSheetMapPath);
                }
            }
            else
            {
                var fullSpriteSheetMapPath = Path.GetFullPath(spriteSheetMapPath);
                var spriteSheetMapExtension = Path.GetExtension(fullSpriteSheetMapPath);
                if (spriteSheetMapExtension.ToUpper() == ".XNB")
                {
                    var tempSpriteSheetMapPath = Path.Combine(Path.GetDirectoryName(fullSpriteSheetMapPath), Path.GetFileNameWithoutExtension(fullSpriteSheetMapPath));
                    return ContentHandler.getCompiledSpriteSheetMap(tempSpriteSheetMapPath);
                }
                else
                {
                    return ContentHandler.GetRuntimeCompiledSpriteSheetMap(fullSpriteSheetMapPath);

                }
            }
        }

        /// <summary>
        /// Builds a fully loaded item from JSON text. Order matters: the concrete item is picked,
        /// mod path and prefix are set, subtype content (held, melee, container) is loaded, then
        /// the inventory texture and map, then potion and battery data, then
        /// PostJSONInitialization, and only then are sprite bounds looked up in the map.
        /// </summary>
        public static InventoryItem ParseJSONItemFromString(string jsonText, string modDirectoryPath, string uniqueModPrefix)
        {
            InventoryItem inventoryItem = null;
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            // The wrapper has one property per item kind; the JSON is expected to fill one of
            // them.
            var wrapper = JsonConvert.DeserializeObject<JSONInventoryItemWrapper>(jsonText, settings);
            // Checked in this fixed order, so if the JSON fills several properties the earliest
            // one in this chain wins.
            if (wrapper.InventoryItem != null)
                inventoryItem = wrapper.InventoryItem;
            else if (wrapper.HeldItem != null)
                inventoryItem = wrapper.HeldItem;
            else if (wrapper.MeleeWeapon != null)
                inventoryItem = wrapper.MeleeWeapon;
            else if (wrapper.ContainerItem != null)
                inventoryItem = wrapper.ContainerItem;
            else if (wrapper.Consumable != null)
                inventoryItem = wrapper.Consumable;
            else if (wrapper.CyberneticImplant != null)
                inventoryItem = wrapper.CyberneticImplant;
            else if (wrapper.Placeable != null)
                inventoryItem = wrapper.Placeable;
            else if (wrapper.Potion != null)
                inventoryItem = wrapper.Potion;
            else if (wrapper.Vessel != null)
                inventoryItem = wrapper.Vessel;
            else if (wrapper.Throwable != null)
                inventoryItem = wrapper.Throwable;
            else if (wrapper.Battery != null)
                inventoryItem = wrapper.Battery;

            inventoryItem.ModDirectoryPath = modDirectoryPath;
            inventoryItem.UniqueModPrefix = uniqueModPrefix;

            var spriteSheetPath = inventoryItem.InventorySpriteSheetPath;
            var spriteSheetMapPath = inventoryItem.InventorySpriteSheetMapPath;
            var animationSpriteSheetPath = inventoryItem.ModDirectoryPath + spriteSheetPath;
            var animationDictionaryPath = inventoryItem.ModDirectoryPath + spriteSheetMapPath;

            // Throwable items skip the held-item animation loading done here.
            var heldItem = inventoryItem as LoadedHeldItem;
            if (heldItem != null && !(heldItem is Throwable))
            {
                ParseJson_HeldItem(heldItem, modDirectoryPath);
            }

            // This check is independent of the one above, so an item that is both a LoadedHeldItem
            // and a LoadedMeleeWeapon gets both steps.
            var meleeWeapon = inventoryItem as LoadedMeleeWeapon;
            if(meleeWeapon != null)
            {
                ParseJson_MeleeWeapon(meleeWeapon, modDirectoryPath);
            }

            var containerItem = inventoryItem as LoadedContainerItem;
            if(containerItem != null)
            {
                ParseJson_ContainerItem(containerItem, modDirectoryPath);
            }

            // Loaded from the paths read before the subtype steps, using the same
            // mod-folder-then-working-directory lookup.
            var inventoryTexture = LoadTextureFromPath(modDirectoryPath, spriteSheetPath);
            var inventoryTextureDictionary = LoadSpriteSheetMapFromPath(modDirectoryPath, spriteSheetMapPath);
            inventoryItem.Texture = inventoryTexture;
            inventoryItem.InventoryTextureDictionary = inventoryTextureDictionary;

            // Runs after Texture and InventoryTextureDictionary are assigned, so
            // ChugPotion.ParseJson sees them set.
            var chugPotion = inventoryItem as ChugPotion;
            if(chugPotion != null)
            {
                ChugPotion.ParseJson(chugPotion, modDirectoryPath);
            }

            var battery = inventoryItem as NewBattery;
            if(battery != null)
            {
                NewBattery.ParseJson(battery, modDirectoryPath);
            }

            // Runs before sprite bounds are resolved below, with the same prefix stored on the
            // item above.
            inventoryItem.PostJSONInitialization(uniqueModPrefix);

            // With several sprite names, bounds for all of them are kept as options and one is
            // chosen at random: MathUtils.random.Next(3) returns 0, 1 or 2, so with three names
            // each is a possible starting sprite.
            if(inventoryItem.InventorySpriteNames != null)
            {
                var spriteCount = inventoryItem.InventorySpriteNames.Count;
                var newBoundsList = new List<Rectangle>(spriteCount);
                for (var i = 0; i < spriteCount; i++)
                {
                    var spriteName2 = inventoryItem.InventorySpriteNames[i];
                    newBoundsList.Add(ContentHandler.GetRuntimeCompiledRectangle(inventoryItem.InventoryTextureDictionary, spriteName2));
                }
                inventoryItem.InventorySpriteBoundsOptions = newBoundsList;
                var randomIndex = MathUtils.random.Next(spriteCount);
                inventoryItem.SetSpriteBounds(newBoundsList[randomIndex]);
            }
            else
            {
                // Single-sprite case: the named rectangle is looked up in the inventory
                // sprite-sheet map.
                var spriteName = inventoryItem.InventorySpriteName;
                var spriteBounds = ContentHandler.GetRuntimeCompiledRectangle(inventoryItem.InventoryTextureDictionary, spriteName);
                inventoryItem.SetSpriteBounds(spriteBounds);
            }

            return inventoryItem;
        }

        /// <summary>
        /// Loads the animation texture and its dictionary, then registers named animations. The
        /// texture must be loaded first because the dictionary reader is given it. With a null
        /// AnimationSpriteSheetPath the joined path is just the mod folder, File.Exists is false
        /// and the null check skips the fallback, so AnimationTexture is left as it was.
        /// </summary>
        public static void ParseJson_HeldItem(LoadedHeldItem heldItem, string modDirectoryPath)
        {
            var animationSpriteSheetPath = modDirectoryPath + heldItem.AnimationSpriteSheetPath;
            var animationDictionaryPath = modDirectoryPath + heldItem.AnimationDictionaryPath;
            if (File.Exists(animationSpriteSheetPath))
            {
                using (var stream = File.OpenRead(animationSpriteSheetPath))
                {
                    heldItem.AnimationTexture = ContentHandler.GetTextureRuntime(stream, heldItem.AnimationSpriteSheetPath);
                }
            }
            else if (heldItem.AnimationSpriteSheetPath != null)
            {
                var fullAnimationSpriteSheetPath = Path.GetFullPath(heldItem.AnimationSpriteSheetPath);
                var animationSpriteSheetExtension = Path.GetExtension(fullAnimationSpriteSheetPath);

                if (animationSpriteSheetExtension.ToUpper() == ".XNB")
                {
                    var tempAnimationSpriteSheetPath = Path.Combine(Path.GetDirectoryName(fullAnimationSpriteSheetPath), Path.GetFileNameWithoutExtension(fullAnimationSpriteSheetPath));
                    heldItem.AnimationTexture = ContentHandler.GetTexture(tempAnimationSpriteSheetPath);
                }
                else
                {
                    heldItem.AnimationTexture = ContentHandler.GetTextureRuntime(fullAnimationSpriteSheetPath);
                }
            }
            // The fallback passes the full path, extension included, to
            // ContentHandler.getTextureDictionary; there is no ".xnb" stripping here as there is
            // for textures.
            if (File.Exists(animationDictionaryPath))
            {
                using (var stream = File.OpenRead(animationDictionaryPath))
                {
                    heldItem.AnimationTextureDictionary = TextureDictionaryReader.LoadTextureDictionaryFromStream(stream, heldItem.AnimationTexture);
                }
            }
            else if (heldItem.AnimationDictionaryPath != null)
            {
                var fullAnimationDictionaryPath = Path.GetFullPath(heldItem.AnimationDictionaryPath);
                var animationDictionaryExtension = Path.GetExtension(fullAnimationDictionaryPath);

                heldItem.AnimationTextureDictionary = ContentHandler.getTextureDictionary(fullAnimationDictionaryPath);
            }

            // Index i pairs a state name with its animation because both lists come from the same
            // dictionary enumerated in matching order.
            if (heldItem.AnimationData != null)
            {
                var animationDataKeys = (heldItem.AnimationData.Keys).ToList<string>();
                var animationDataVals = (heldItem.AnimationData.Values).ToList<string>();
                var animDataCount = animationDataKeys.Count;
                for (var i = 0; i < animDataCount; i++)
                {
                    var animStateStr = animationDataKeys[i];
                    var animStr = animationDataVals[i];
                    heldItem.LuaAddAnimation(animStateStr, animStr);
                }
            }
        }

        /// <summary>
        /// Same loading order as ParseJson_HeldItem, plus an attack sound and collision points.
        /// Unlike that method, the fallbacks and the AnimationData and CollisionPointData loops run
        /// without null checks, so the animation paths, AnimationData and CollisionPointData must
        /// be present in the JSON.
        /// </summary>
        public static void ParseJson_MeleeWeapon(LoadedMeleeWeapon meleeWeapon, string modDirectoryPath)
        {
            var animationSpriteSheetPath = modDirectoryPath + meleeWeapon.AnimationSpriteSheetPath;
            var animationDictionaryPath = modDirectoryPath + meleeWeapon.AnimationDictionaryPath;

            if (File.Exists(animationSpriteSheetPath))
            {
                using (var stream = File.OpenRead(animationSpriteSheetPath))
                {
                    meleeWeapon.AnimationTexture = ContentHandler.GetTextureRuntime(stream, meleeWeapon.AnimationSpriteSheetPath);
                }
            }
            else
            {
                var fullAnimationSpriteSheetPath = Path.GetFullPath(meleeWeapon.AnimationSpriteSheetPath);
                var animationSpriteSheetExtension = Path.GetExtension(fullAnimationSpriteSheetPath);

                if (animationSpriteSheetExtension.ToUpper() == ".XNB")
                {
                    var tempAnimationSpriteSheetPath = Path.Combine(Path.GetDirectoryName(fullAnimationSpriteSheetPath), Path.GetFileNameWithoutExtension(fullAnimationSpriteSheetPath));
                    meleeWeapon.AnimationTexture = ContentHandler.GetTexture(tempAnimationSpriteSheetPath);
                }
                else
                {
                    meleeWeapon.AnimationTexture = ContentHandler.GetTextureRuntime(fullAnimationSpriteSheetPath);
                }
            }
            if (File.Exists(animationDictionaryPath))
            {
                using (var stream = File.OpenRead(animationDictionaryPath))
                {
                    meleeWeapon.AnimationTextureDictionary = TextureDictionaryReader.LoadTextureDictionaryFromStream(stream, meleeWeapon.AnimationTexture);
                }
            }
            else
            {
                var fullAnimationDictionaryPath = Path.GetFullPath(meleeWeapon.AnimationDictionaryPath);
                var animationDictionaryExtension = Path.GetExtension(fullAnimationDictionaryPath);

                meleeWeapon.AnimationTextureDictionary = ContentHandler.getTextureDictionary(fullAnimationDictionaryPath);
            }

            // The sound is read only from inside the mod folder; if that file is missing the
            // weapon keeps whatever attack sound it had, with no fallback lookup.
            if(meleeWeapon.AttackSoundPath != null)
            {
                var soundEffectPath = modDirectoryPath + meleeWeapon.AttackSoundPath;
                if(File.Exists(soundEffectPath))
                {
                    using (var stream = File.OpenRead(soundEffectPath))
                    {
                        var soundEffect = ContentHandler.GetSoundEffectRuntime(soundEffectPath, stream);
                        meleeWeapon.SetAttackSound(soundEffect);
                    }
                }
            }

            var animationDataKeys = (meleeWeapon.AnimationData.Keys).ToList<string>();
            var animationDataVals = (meleeWeapon.AnimationData.Values).ToList<string>();
            var animDataCount = animationDataKeys.Count;
            for (var i = 0; i < animDataCount; i++)
            {
                var animStateStr = animationDataKeys[i];
                var animStr = animationDataVals[i];
                meleeWeapon.LuaAddAnimation(animStateStr, animStr);
            }

            // Each entry is "x,y" in whole numbers. Entries without exactly two parts are skipped,
            // and a part that fails to parse becomes 0 because TryParse sets its output to 0 on
            // failure. Examples: "12,-4" gives (12,-4), " 3, 7" gives (3,7) since surrounding
            // spaces are allowed, "3.5,2" gives (0,2).
            foreach (var collisionPointStr in meleeWeapon.CollisionPointData)
            {
                var split = collisionPointStr.Split(new char[] { ',' });
                if(split.Length == 2)
                {
                    int.TryParse(split[0], out int x);
                    int.TryParse(split[1], out int y);
                    meleeWeapon.CollisionPoints.Add(new Vector2(x, y));
                }
            }
        }

        /// <summary>
        /// Builds a container's UI from global variables of an already-run Lua script and looks its
        /// sprite up in a zip archive. The gump is attached to the item before it is configured.
        /// The sprite is found by exact entry name, so modFolderPath plus uiSpritePath must match
        /// the archive's entry name character for character; otherwise the joined path is resolved
        /// against the working directory.
        /// </summary>
        public static void ParseLuaMod_ContainerItem(Lua lua, LoadedContainerItem luaContainerItem, ZipArchive zip, string modFolderPath)
        {
            var uiSpritePath = (lua["uiSpritePath"]) as string;
            var uiSpriteFullPath = modFolderPath + uiSpritePath;
            var containerGump = new LuaContainer();
            luaContainerItem.SetContainerUI(containerGump);

            // NLua's GetInteger and GetNumber read the named globals; the four values are the item
            // area inside the container UI.
            var uiItemBoundsStartX = lua.GetInteger("uiItemBoundsStartX");
            var uiItemBoundsStartY = lua.GetInteger("uiItemBoundsStartY");
            var uiItemBoundsWidth = lua.GetInteger("uiItemBoundsWidth");
            var uiItemBoundsHeight = lua.GetInteger("uiItemBoundsHeight");
            containerGump.SetItemBounds(uiItemBoundsStartX, uiItemBoundsStartY, uiItemBoundsWidth, uiItemBoundsHeight);

            var closeButtonCenterX = (float)lua.GetNumber("uiCloseButtonCenterX");
            var closeButtonCenterY = (float)lua.GetNumber("uiCloseButtonCenterY");
            containerGump.SetCloseButtonCenter(closeButtonCenterX, closeButtonCenterY);

            var fullPath = Path.GetFullPath(uiSpriteFullPath);

            if (IsFileWithinArchive(zip, uiSpriteFullPath))
            {
                // GetEntry is safe to dereference here because IsFileWithinArchive just found an
                // entry with this exact name.
                using (var stream = zip.GetEntry(uiSpriteFullPath).Open())
                {
                    var texture = ContentHandler.GetTextureRuntime(stream, uiSpriteFullPath);
                    containerGump.SetGump(texture);
                }
            }
            else
            {
                var extension = Path.GetExtension(fullPath);
                Texture2D tex = null;
                if (extension.ToUpper() == ".XNB")
                {
                    var fullPathTwo = Path.Combine(Path.GetDirectoryName(fullPath), Path.GetFileNameWithoutExtension(fullPath));
                    tex = ContentHandler.GetTexture(fullPathTwo);
                }
                else
                {
                    tex = ContentHandler.GetTextureRuntime(fullPath);
                }
                containerGump.SetGump(tex);
            }
        }

        /// <summary>
        /// JSON counterpart of ParseLuaMod_ContainerItem: the same UI setup from deserialized
        /// properties. The sprite is read from the mod folder, and the fallback resolves
        /// uiSpritePath on its own against the working directory, not joined with the mod folder as
        /// the Lua variant does.
        /// </summary>
        public static void ParseJson_ContainerItem(LoadedContainerItem luaContainerItem, string modDirectoryPath)
        {
            var uiSpritePath = luaContainerItem.UISpritePath;
            var uiSpriteFullPath = modDirectoryPath + uiSpritePath;
            var containerGump = new LuaContainer();
            luaContainerItem.SetContainerUI(containerGump);

            var uiItemBoundsStartX = luaContainerItem.UIItemBoundsStartX;
            var uiItemBoundsStartY = luaContainerItem.UIItemBoundsStartY;
            var uiItemBoundsWidth = luaContainerItem.UIItemBoundsWidth;
            var uiItemBoundsHeight = luaContainerItem.UIItemBoundsHeight;
            containerGump.SetItemBounds(uiItemBoundsStartX, uiItemBoundsStartY, uiItemBoundsWidth, uiItemBoundsHeight);

            var closeButtonCenterX = luaContainerItem.CloseButtonCenterX;
            var closeButtonCenterY = luaContainerItem.CloseButtonCenterY;
            containerGump.SetCloseButtonCenter(closeButtonCenterX, closeButtonCenterY);

            if (File.Exists(uiSpriteFullPath))
            {
                using (var stream = File.OpenRead(uiSpriteFullPath))
                {
                    var texture = ContentHandler.GetTextureRuntime(stream, uiSpriteFullPath);
                    containerGump.SetGump(texture);
                }
            }
            else
            {
                var fullPath = Path.GetFullPath(uiSpritePath);
                var extension = Path.GetExtension(fullPath);
                Texture2D tex = null;
                if (extension.ToUpper() == ".XNB")
                {
                    var fullPathTwo = Path.Combine(Path.GetDirectoryName(fullPath), Path.GetFileNameWithoutExtension(fullPath));
                    tex = ContentHandler.GetTexture(fullPathTwo);
                }
                else
                {
                    tex = ContentHandler.GetTextureRuntime(fullPath);
                }
                containerGump.SetGump(tex);
            }
        }

        /// <summary>
        /// Appends "/" to the mod folder before parsing; a blank file returns null.
        /// </summary>
        public static LoadedPrefab ParseJSONStructureFromStream(string jsonStructurePath, string modFolderPath, string uniqueModName)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonStructurePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var fullModFolderPath = modFolderPath + "/";
                return ParseJSONStructureFromString(myText, fullModFolderPath, uniqueModName);
            }
            return null;
        }

        /// <summary>
        /// Deserializes a structure, loads the content its AnimationType calls for, initializes it,
        /// then derives its type string and recipe result. Animation types other than SPRITE,
        /// DEMINA and SPRITER load no content here. A wrapper without a Structure returns null,
        /// which LoadJSONDirectory treats as a load error.
        /// </summary>
        public static LoadedPrefab ParseJSONStructureFromString(string jsonText, string modDirectoryPath, string uniqueModName)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            var wrapper = JsonConvert.DeserializeObject<JSONStructureWrapper>(jsonText, settings);
            var loadedPrefab = wrapper.Structure;

            if (loadedPrefab == null)
                return null;

            loadedPrefab.ModDirectoryPath = modDirectoryPath;
            loadedPrefab.UniqueModPrefix = uniqueModName;

            switch (loadedPrefab.AnimationType)
            {
                case PrefabAnimationType.SPRITE:
                    LoadStructureSpriteContent(loadedPrefab);
                    break;
                case PrefabAnimationType.DEMINA:
                    LoadStructureDeminaContent(loadedPrefab);
                    break;
                case PrefabAnimationType.SPRITER:
                    LoadStructureSpriterContent(loadedPrefab);
                    break;
            }

            loadedPrefab.PostJSONInitialization();

            // Each part is cut to 32 characters: mod "CoolMod" and identifier "Lamp" give
            // "CoolMod.Lamp", and a 40-character identifier keeps only its first 32, so
            // identifiers that agree in their first 32 characters produce the same string and
            // hash.
            loadedPrefab.FullTypeIDString = uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + loadedPrefab.UniqueIdentifier.Substring(0, Math.Min(loadedPrefab.UniqueIdentifier.Length, 32));

            if (loadedPrefab.Recipe != null)
            {
                // The recipe's result list is replaced by one entry that names this structure
                // through its hashed StaticPrefabType, with InventoryItemType.NULL and a count of
                // 0; any results given in the JSON are discarded.
                var newResultItem = new ResultRecipeItem(InventoryItemType.NULL, 0);
                newResultItem.StaticPrefabType = (StaticPrefabType)StringUtils.GetHashedIntFromString(loadedPrefab.FullTypeIDString);
                loadedPrefab.Recipe.ResultItems = new List<ResultRecipeItem>();
                loadedPrefab.Recipe.ResultItems.Add(newResultItem);
            }

            return loadedPrefab;
        }

        /// <summary>
        /// Appends "/" to the mod folder before parsing; a blank file returns null.
        /// </summary>
        public static FluidType ParseJSONFluidFromStream(string jsonStructurePath, string modFolderPath, string uniqueModName)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonStructurePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var fullModFolderPath = modFolderPath + "/";
                return ParseJSONFluidFromString(myText, fullModFolderPath, uniqueModName);
            }
            return null;
        }

        /// <summary>
        /// Loads the fluid's texture and sprite-sheet map with the shared
        /// mod-folder-then-working-directory lookup, then sets FluidTypeString before
        /// PostJSONInitialization runs, so initialization can use it.
        /// </summary>
        public static FluidType ParseJSONFluidFromString(string jsonText, string modDirectoryPath, string uniqueModName)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            var wrapper = JsonConvert.DeserializeObject<JSONFluidWrapper>(jsonText, settings);
            var fluidType = wrapper.FluidType;

            if (fluidType == null)
                return null;

            fluidType.ModDirectoryPath = modDirectoryPath;
            fluidType.UniqueModPrefix = uniqueModName;

            var spriteSheetPath = fluidType.SpriteSheetPath;
            var spriteSheetMapPath = fluidType.SpriteSheetMapPath;
            var spriteName = fluidType.SpriteName;

            var baseTexture = LoadTextureFromPath(modDirectoryPath, spriteSheetPath);
            var textureDictionary = LoadSpriteSheetMapFromPath(modDirectoryPath, spriteSheetMapPath);

            fluidType.Texture = baseTexture;
            fluidType.TextureDictionary = textureDictionary;

            fluidType.FluidTypeString = uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + fluidType.UniqueIdentifier.Substring(0, Math.Min(fluidType.UniqueIdentifier.Length, 32));
            fluidType.PostJSONInitialization();

            return fluidType;
        }

        /// <summary>
        /// Appends "/" to the mod folder before parsing; a blank file returns null.
        /// </summary>
        public static StatusEffect ParseJSONStatusEffectFromStream(string jsonStructurePath, string modFolderPath, string uniqueModName)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonStructurePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var fullModFolderPath = modFolderPath + "/";
                return ParseJSONStatusEffectFromString(myText, fullModFolderPath, uniqueModName);
            }
            return null;
        }

        /// <summary>
        /// Status effects load no textures here; the result only gains its mod path, prefix, type
        /// string and hashed type.
        /// </summary>
        public static StatusEffect ParseJSONStatusEffectFromString(string jsonText, string modDirectoryPath, string uniqueModName)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            var wrapper = JsonConvert.DeserializeObject<JSONStatusEffectWrapper>(jsonText, settings);
            var status = wrapper.StatusEffect;

            if (status == null)
                return null;

            status.ModDirectoryPath = modDirectoryPath;
            status.UniqueModPrefix = uniqueModName;

            status.StatusEffectTypeString = uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + status.UniqueIdentifier.Substring(0, Math.Min(status.UniqueIdentifier.Length, 32));
            // The enum value is the hash cast to StatusEffectType, so it may match no named
            // member; it serves as the key in Config._dataStatusEffectByType.
            status.EffectType = (StatusEffectType)StringUtils.GetHashedIntFromString(status.StatusEffectTypeString);
            return status;
        }

        /// <summary>
        /// Appends "/" to the mod folder before parsing; a blank file returns null.
        /// </summary>
        public static SpriterPlant ParseJSONFloraFromStream(string jsonStructurePath, string modFolderPath, string uniqueModName)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonStructurePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var fullModFolderPath = modFolderPath + "/";
                return ParseJSONFloraFromString(myText, fullModFolderPath, uniqueModName);
            }
            return null;
        }

        /// <summary>
        /// Deserializes a plant, hashes its TypeID, links its FloraType if one is registered, and
        /// assigns particle IDs. FloraType particle effects are added first; the plant's own
        /// PFXData then replaces any entry with the same key and gets a fresh particle ID.
        /// </summary>
        public static SpriterPlant ParseJSONFloraFromString(string jsonText, string modDirectoryPath, string uniqueModName)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            var wrapper = JsonConvert.DeserializeObject<JSONFloraWrapper>(jsonText, settings);
            var fluidType = wrapper.Flora;

            if (fluidType == null)
                return null;

            fluidType.ModDirectoryPath = modDirectoryPath;
            fluidType.UniqueModPrefix = uniqueModName;

            var typeString = uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + fluidType.UniqueIdentifier.Substring(0, Math.Min(fluidType.UniqueIdentifier.Length, 32));
            fluidType.TypeID = StringUtils.GetHashedIntFromString(typeString);

            // FloraTypeUniqueID is hashed as written, so it must hold the full "mod.identifier"
            // string that the FloraType's ID was built from; an unknown ID leaves FloraType unset
            // without an error.
            if (fluidType.FloraTypeUniqueID != null)
            {
                var floraTypeHashID = StringUtils.GetHashedIntFromString(fluidType.FloraTypeUniqueID);
                FloraType floraType;
                if (Config._dataFloraTypeByTypeID.TryGetValue(floraTypeHashID, out floraType))
                {
                    fluidType.FloraType = floraType;
                    fluidType.SetFloraTypeValues(0);

                    // Every PFX key receives a new ID from ParticleHandler; two entries with the
                    // same key in this list make Add throw.
                    if (floraType.PFXData != null)
                    {
                        foreach (PFXData pfxDatum in floraType.PFXData)
                        {
                            var key = pfxDatum.Key;
                            fluidType._particleKeyToParticleID.Add(key, ParticleHandler.GetNextParticleID());
                            fluidType._particleKeyToPFXData.Add(key, pfxDatum);
                        }
                    }
                }
            }

            // A key already taken from the FloraType is removed from both maps and re-added, so
            // both maps always hold the same set of keys.
            if (fluidType.PFXData != null)
            {
                foreach (PFXData pfxDatum in fluidType.PFXData)
                {
                    var key = pfxDatum.Key;
                    if (fluidType._particleKeyToParticleID.ContainsKey(key))
                    {
                        fluidType._particleKeyToParticleID.Remove(key);
                        fluidType._particleKeyToPFXData.Remove(key);
                    }
                    fluidType._particleKeyToParticleID.Add(key, ParticleHandler.GetNextParticleID());
                    fluidType._particleKeyToPFXData.Add(key, pfxDatum);
                }
            }
            return fluidType;
        }

        /// <summary>
        /// Appends "/" to the mod folder before parsing; a blank file returns null.
        /// </summary>
        public static LoadedProjectile ParseJSONProjectileFromStream(string jsonStructurePath, string modFolderPath, string uniqueModName)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonStructurePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var fullModFolderPath = modFolderPath + "/";
                return ParseJSONProjectileFromString(myText, fullModFolderPath, uniqueModName);
            }
            return null;
        }

        /// <summary>
        /// Deserializes a projectile, hashes its TypeID, loads its texture and sprite map and
        /// resolves the named sprite's bounds, then assigns a particle ID for each PFX entry. A
        /// wrapper without a Projectile returns null.
        /// </summary>
        public static LoadedProjectile ParseJSONProjectileFromString(string jsonText, string modDirectoryPath, string uniqueModName)
        {
            Rectangle spriteBounds;
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            var wrapper = JsonConvert.DeserializeObject<JSONProjectileWrapper>(jsonText, settings);
            var loadedProjectile = wrapper.Projectile;

            if (loadedProjectile == null)
                return null;

            loadedProjectile.ModDirectoryPath = modDirectoryPath;
            loadedProjectile.UniqueModPrefix = uniqueModName;

            // Same "mod.identifier" form with 32-character parts as the other content types,
            // hashed to an int.
            var uniqueIdentifierHashedInt = StringUtils.GetHashedIntFromString(uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + loadedProjectile.UniqueIdentifier.Substring(0, Math.Min(loadedProjectile.UniqueIdentifier.Length, 32)));
            loadedProjectile.TypeID = uniqueIdentifierHashedInt;

            var spriteSheetPath = loadedProjectile.ProjectileSpriteSheetPath;
            var spriteSheetMapPath = loadedProjectile.ProjectileSpriteSheetMapPath;
            var spriteName = loadedProjectile.ProjectileSpriteName;
            var animationSpriteSheetPath = modDirectoryPath + spriteSheetPath;
            var animationDictionaryPath = modDirectoryPath + spriteSheetMapPath;

            var baseTexture = LoadTextureFromPath(modDirectoryPath, spriteSheetPath);
            var textureDictionary = LoadSpriteSheetMapFromPath(modDirectoryPath, spriteSheetMapPath);
            spriteBounds = ContentHandler.GetRuntimeCompiledRectangle(textureDictionary, spriteName);

            loadedProjectile.Texture = baseTexture;
            loadedProjectile.TextureDictionary = textureDictionary;
            loadedProjectile.SpriteBounds = spriteBounds;

            // Each PFX key gets the next ID from ParticleHandler; duplicate keys in PFXData make
            // Add throw.
            if(loadedProjectile.PFXData != null)
            {
                foreach (PFXData pfxDatum in loadedProjectile.PFXData)
                {
                    var key = pfxDatum.Key;
                    loadedProjectile._particleKeyToParticleID.Add(key, ParticleHandler.GetNextParticleID());
                    loadedProjectile._particleKeyToPFXData.Add(key, pfxDatum);
                }
            }
            
            return loadedProjectile;
        }

        /// <summary>
        /// Appends "/" to the mod folder before parsing; a blank file returns null.
        /// </summary>
        public static FloraType ParseFloraTypeFromStream(string jsonStructurePath, string modFolderPath, string uniqueModName)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonStructurePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var fullModFolderPath = modFolderPath + "/";
                return ParseFloraTypeFromString(myText, fullModFolderPath, uniqueModName);
            }
            return null;
        }

        /// <summary>
        /// Reads the FloraType property of the same wrapper type used for plants, so one wrapper
        /// class serves both file kinds. Its TypeID hash is what plant files look up through
        /// FloraTypeUniqueID.
        /// </summary>
        public static FloraType ParseFloraTypeFromString(string jsonText, string modDirectoryPath, string uniqueModName)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            var wrapper = JsonConvert.DeserializeObject<JSONFloraWrapper>(jsonText, settings);
            var fluidType = wrapper.FloraType;

            if (fluidType == null)
                return null;

            fluidType.ModDirectoryPath = modDirectoryPath;
            fluidType.UniqueModPrefix = uniqueModName;

            var typeString = uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + fluidType.UniqueIdentifier.Substring(0, Math.Min(fluidType.UniqueIdentifier.Length, 32));
            fluidType.TypeID = StringUtils.GetHashedIntFromString(typeString);

            return fluidType;
        }

        /// <summary>
        /// Appends "/" to the mod folder before parsing; a blank file returns null.
        /// </summary>
        public static SpriterFX ParseJSONSpriterFXFromStream(string jsonStructurePath, string modFolderPath, string uniqueModName)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonStructurePath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                var fullModFolderPath = modFolderPath + "/";
                return ParseJSONSpriterFXFromString(myText, fullModFolderPath, uniqueModName);
            }
            return null;
        }

        /// <summary>
        /// Only stamps the mod path and prefix and hashes the TypeID; no content is loaded here.
        /// </summary>
        public static SpriterFX ParseJSONSpriterFXFromString(string jsonText, string modDirectoryPath, string uniqueModName)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };
            var wrapper = JsonConvert.DeserializeObject<JSONFXWrapper>(jsonText, settings);
            var fluidType = wrapper.SpriterFX;

            if (fluidType == null)
                return null;

            fluidType.ModDirectoryPath = modDirectoryPath;
            fluidType.UniqueModPrefix = uniqueModName;

            var typeString = uniqueModName.Substring(0, Math.Min(uniqueModName.Length, 32)) + "." + fluidType.UniqueIdentifier.Substring(0, Math.Min(fluidType.UniqueIdentifier.Length, 32));
            fluidType.TypeID = StringUtils.GetHashedIntFromString(typeString);

            return fluidType;
        }

        /// <summary>
        /// Loads a static sprite structure: sheet and map with the
        /// mod-folder-then-working-directory lookup, then the sprite's bounds. Tile data is
        /// generated from the sprite's width and height only when the JSON gave none; otherwise
        /// CacheTriggerIDs runs on the given tile data.
        /// </summary>
        public static void LoadStructureSpriteContent(LoadedPrefab prefab)
        {
            prefab.DrawsInSpriteBatch = true;
            var spriteSheetPath = prefab.StructureSpriteSheetPath;
            var spriteSheetMapPath = prefab.StructureSpriteSheetMapPath;
            var spriteName = prefab.StructureSpriteName;

            var prefabSpriteSheetPath = prefab.ModDirectoryPath + spriteSheetPath;
            var prefabSpriteSheetMapPath = prefab.ModDirectoryPath + spriteSheetMapPath;      

            if (File.Exists(prefabSpriteSheetPath))
            {
                using (var stream = File.OpenRead(prefabSpriteSheetPath))
                {
                    prefab.StructureSpriteSheet = ContentHandler.GetTextureRuntime(stream, prefabSpriteSheetPath);
                }
            }
            else
            {
                var fullPath = Path.GetFullPath(spriteSheetPath);
                var extension = Path.GetExtension(fullPath);
                if (extension.ToUpper() == ".XNB")
                {
                    var fullPath2 = Path.Combine(Path.GetDirectoryName(fullPath), Path.GetFileNameWithoutExtension(fullPath));
                    prefab.StructureSpriteSheet = ContentHandler.GetTexture(fullPath2);
                }
                else
                {
                    prefab.StructureSpriteSheet = ContentHandler.GetTextureRuntime(fullPath);
                }
            }

            if (File.Exists(prefabSpriteSheetMapPath))
            {
                using (var stream = File.OpenRead(prefabSpriteSheetMapPath))
                {
                    // The relative map path, not the joined one, is passed as the name.
                    prefab.StructureSpriteSheetMap = ContentHandler.GetRuntimeCompiledSpriteSheetMapFromStream(stream, spriteSheetMapPath);
                }
            }
            else
            {
                var fullPath = Path.GetFullPath(spriteSheetMapPath);
                var extension = Path.GetExtension(fullPath);
                if (extension.ToUpper() == ".XNB")
                {
                    var path = Path.Combine(Path.GetDirectoryName(fullPath), Path.GetFileNameWithoutExtension(fullPath));
                    prefab.StructureSpriteSheetMap = ContentHandler.getCompiledSpriteSheetMap(path);
                }
                else
                {
                    prefab.StructureSpriteSheetMap = ContentHandler.GetRuntimeCompiledSpriteSheetMap(fullPath);
                }
            }

            Rectangle spriteBounds = ContentHandler.GetRuntimeCompiledRectangle(prefab.StructureSpriteSheetMap, prefab.StructureSpriteName);
            prefab.SetSpriteBounds(spriteBounds);

            if (prefab.TileData == null)
                prefab.AutoGenerateTileData(spriteBounds.Width, spriteBounds.Height);
            else
                prefab.CacheTriggerIDs();
        }

        /// <summary>
        /// Loads a Demina-animated structure. The texture is loaded before the dictionary because
        /// the dictionary reader is given it, and the AnimationPlayer is created before the
        /// animation registrations, SetBaseBone and StartAnimation that follow. Tile data is always
        /// generated from AnimationWidth and AnimationHeight.
        /// </summary>
        public static void LoadStructureDeminaContent(LoadedPrefab prefab)
        {
            prefab.DrawsInSpriteBatch = true;
            var prefabSpriteSheetPath = prefab.ModDirectoryPath + prefab.AnimationSpriteSheetPath;
            var prefabSpriteSheetMapPath = prefab.ModDirectoryPath + prefab.AnimationDictionaryPath;

            if (File.Exists(prefabSpriteSheetPath))
            {
                using (var stream = File.OpenRead(prefabSpriteSheetPath))
                {
                    prefab.AnimationTexture = ContentHandler.GetTextureRuntime(stream, prefabSpriteSheetPath);
                }
            }
            else
            {
                var fullPath = Path.GetFullPath(prefab.AnimationSpriteSheetPath);
                var extension = Path.GetExtension(fullPath);
                if (extension.ToUpper() == ".XNB")
                {
                    var fullPath2 = Path.Combine(Path.GetDirectoryName(fullPath), Path.GetFileNameWithoutExtension(fullPath));
                    prefab.AnimationTexture = ContentHandler.GetTexture(fullPath2);
                }
                else
                {
                    prefab.AnimationTexture = ContentHandler.GetTextureRuntime(fullPath);
                }
            }

            if (File.Exists(prefabSpriteSheetMapPath))
            {
                using (var stream = File.OpenRead(prefabSpriteSheetMapPath))
                {
                    prefab.AnimationTextureDictionary = TextureDictionaryReader.LoadTextureDictionaryFromStream(stream, prefab.AnimationTexture);
                }
            }
            else
            {
                // As for held items, the full path including its extension goes to
                // ContentHandler.getTextureDictionary.
                var fullPath = Path.GetFullPath(prefab.AnimationDictionaryPath);
                var extension = Path.GetExtension(fullPath);
                prefab.AnimationTextureDictionary = ContentHandler.getTextureDictionary(fullPath);
            }

            prefab.AnimationPlayer = new Demina.AnimationPlayer();
            var animationDataKeys = (prefab.AnimationData.Keys).ToList<string>();
            var animationDataVals = (prefab.AnimationData.Values).ToList<string>();
            var animDataCount = animationDataKeys.Count;
            // Keys and values come from the same dictionary in matching order, so index i pairs
            // each state name with its animation.
            for (var i = 0; i < animDataCount; i++)
            {
                var animStateStr = animationDataKeys[i];
                var animStr = animationDataVals[i];
                prefab.JSONAddAnimation(animStateStr, animStr);
            }

            prefab.AutoGenerateTileData(prefab.AnimationWidth, prefab.AnimationHeight);

            prefab.SetBaseBone();

            // Starts the default animation after the base bone is set.
            prefab.AnimationPlayer.StartAnimation(prefab.DefaultAnimation, false);

            // CollisionBoneIgnoreNames is replaced by a new list holding the same names, so it is
            // never null afterwards; it is empty when the JSON omitted it.
            var ignoreBonesList = new List<string>();

            if (prefab.CollisionBoneIgnoreNames != null)
                ignoreBonesList.AddRange(prefab.CollisionBoneIgnoreNames);

            prefab.CollisionBoneIgnoreNames = ignoreBonesList;
        }

        /// <summary>
        /// Loads a Spriter-animated structure from the mod folder only, with no fallback lookup.
        /// Tile data comes from AnimationWidth and AnimationHeight before the default animation
        /// starts playing, and the ignore-bone list is copied into a new non-null list as in the
        /// Demina path.
        /// </summary>
        public static void LoadStructureSpriterContent(LoadedPrefab prefab)
        {
            prefab.DrawsInSpriteBatch = true;
            var prefabSpriteSheetPath = prefab.ModDirectoryPath + prefab.AnimationPath;

            prefab.SpriterAnimator = SpriterUtils.LoadSpriterAnimator(prefabSpriteSheetPath);

            prefab.AutoGenerateTileData(prefab.AnimationWidth, prefab.AnimationHeight);
            prefab.SpriterAnimator.Play(prefab.DefaultAnimation);

            var ignoreBonesList = new List<string>();
            if (prefab.CollisionBoneIgnoreNames != null)
                ignoreBonesList.AddRange(prefab.CollisionBoneIgnoreNames);

            prefab.CollisionBoneIgnoreNames = ignoreBonesList;
        }

        /// <summary>
        /// Linear scan comparing each entry's full name with the path using exact, case-sensitive
        /// string equality; an empty archive gives false.
        /// </summary>
        public static bool IsFileWithinArchive(ZipArchive zip, string path)
        {
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                if (entry.FullName == path)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects spawn definitions from every SPWN_ file under the folder, keyed by each
        /// definition's Name; a second definition with the same Name makes Add throw. Blank files
        /// are skipped.
        /// </summary>
        public static Dictionary<string, SpawnDetails> LoadSpawnDetails(string directoryPath)
        {
            var dict = new Dictionary<string, SpawnDetails>();
            var jsonFiles = Directory.GetFiles(directoryPath, "*.json", SearchOption.AllDirectories);
            var worldGenList = new Dictionary<string, IWorldGenPass>();
            var wordGenDetailsList = new Dictionary<string, TerrainGeneratorShared.WorldGenDetails>();

            foreach (var file in jsonFiles)
            {
                var fileName = Path.GetFileName(file);

                if (fileName.ToUpper().Substring(0, "SPWN_".Length) == "SPWN_")
                {
                    using (var stream = File.OpenRead(file))
                    {
                        // Parsing reads the file again by path.
                        var spwnDetails = ParseSPWNFromStream(file);
                        if(spwnDetails != null)
                            dict.Add(spwnDetails.Name, spwnDetails);
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Blank files give null, which LoadSpawnDetails skips.
        /// </summary>
        public static SpawnDetails ParseSPWNFromStream(string jsonPath)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonPath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                return ParseSPWNFromString(myText);
            }
            return null;
        }

        /// <summary>
        /// The whole text is a SpawnDetails object, with no wrapper.
        /// </summary>
        public static SpawnDetails ParseSPWNFromString(string jsonText)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };

            return JsonConvert.DeserializeObject<SpawnDetails>(jsonText, settings);
        }

        /// <summary>
        /// Builds world-generation details in two phases. First every file under the folder is
        /// classified by prefix: WGP_ files become generation passes, OGP_ files overlay passes,
        /// both keyed by their UUID, and WGD_ or WGBD_ files become details keyed by full path.
        /// Then each details object's UUID lists are resolved, so file order does not matter. A
        /// second pass with the same UUID makes Add throw.
        /// </summary>
        public static Dictionary<string, TerrainGeneratorShared.WorldGenDetails> LoadWorldGenDetails(string directoryPath)
        {
            var jsonFiles = Directory.GetFiles(directoryPath, "*.json", SearchOption.AllDirectories);

            var genPassesDictionary = new Dictionary<string, IWorldGenPass>();
            var overlayGenPassesDictionary = new Dictionary<string, IWorldGenPass>();
            var worldGenDetailsList = new Dictionary<string, TerrainGeneratorShared.WorldGenDetails>();
            foreach (var file in jsonFiles)
            {
                var fileName = Path.GetFileName(file);

                if (fileName.ToUpper().Substring(0, "WGP_".Length) == "WGP_")
                {
                    using (var stream = File.OpenRead(file))
                    {
                        var worldGenPass = ParseWGPFromStream(file);
                        if(worldGenPass != null)
                            genPassesDictionary.Add(worldGenPass.GetUUID(), worldGenPass);
                    }
                }
                else if (fileName.ToUpper().Substring(0, "OGP_".Length) == "OGP_")
                {
                    using (var stream = File.OpenRead(file))
                    {
                        // Overlay passes use the same parser as generation passes; only the
                        // dictionary they land in differs.
                        var worldGenPass = ParseWGPFromStream(file);
                        if (worldGenPass != null)
                            overlayGenPassesDictionary.Add(worldGenPass.GetUUID(), worldGenPass);
                    }
                }
                else if (fileName.ToUpper().Substring(0, "WGD_".Length) == "WGD_" ||
                    fileName.ToUpper().Substring(0, "WGBD_".Length) == "WGBD_")
                {
                    using (var stream = File.OpenRead(file))
                    {
                        var fileFullPath = Path.GetFullPath(file);
                        var wgDetails = ParseWGDFromStream(file);
                        // Keyed by full path, so two details files with identical content are kept
                        // separately.
                        if(wgDetails != null)
                            worldGenDetailsList.Add(fileFullPath, wgDetails);
                    }
                }
            }

            // Passes are appended in the order their UUIDs are listed; a UUID with no matching
            // pass is skipped silently. The same pass object is added to every details object that
            // names it.
            if(worldGenDetailsList.Count > 0)
            {
                foreach(var details in worldGenDetailsList.Values)
                {
                    foreach(var uuid in (details as TerrainGeneratorShared.WorldGenDetails).WorldGenPassUUIDs)
                    {
                        if (genPassesDictionary.ContainsKey(uuid))
                        {
                            (details as TerrainGeneratorShared.WorldGenDetails).WorldGenPasses.Add(genPassesDictionary[uuid]);
                        }
                    }
                    // The overlay list is optional and resolved only when present, against the
                    // OGP_ passes.
                    if((details as TerrainGeneratorShared.WorldGenDetails).OreGenPassUUIDs != null)
                    {
                        foreach (var uuid in (details as TerrainGeneratorShared.WorldGenDetails).OreGenPassUUIDs)
                        {
                            if (overlayGenPassesDictionary.ContainsKey(uuid))
                            {
                                (details as TerrainGeneratorShared.WorldGenDetails).OverlayGenPasses.Add(overlayGenPassesDictionary[uuid]);
                            }
                        }
                    }
                }
            }

            return worldGenDetailsList;
        }

        /// <summary>
        /// Blank files give null, which LoadWorldGenDetails skips.
        /// </summary>
        public static TerrainGeneratorShared.WorldGenPasses.IWorldGenPass ParseWGPFromStream(string jsonPath)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonPath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                return ParseWGPFromString(myText);
            }
            return null;
        }

        /// <summary>
        /// SimplexFBM is checked before SimplexHeight, so if both are filled the FBM pass is
        /// returned; a wrapper with neither gives null and the pass is dropped.
        /// </summary>
        public static TerrainGeneratorShared.WorldGenPasses.IWorldGenPass ParseWGPFromString(string jsonText)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };

            var wrapper = JsonConvert.DeserializeObject<JSONTerrainGeneratorWrapper>(jsonText, settings);
            var simplexFBM = wrapper.SimplexFBM;
            if(simplexFBM != null)
            {
                return simplexFBM;
            }
            var simplexHeight = wrapper.SimplexHeight;
            if (simplexHeight != null)
            {
                return simplexHeight;
            }
            return null;
        }

        /// <summary>
        /// Blank files give null, which LoadWorldGenDetails skips.
        /// </summary>
        public static TerrainGeneratorShared.WorldGenDetails ParseWGDFromStream(string jsonPath)
        {
            string myText = null;
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(jsonPath))
            {
                myText = sr.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(myText))
            {
                return ParseWGDFromString(myText);
            }
            return null;
        }

        /// <summary>
        /// Returns the wrapper's WorldGenDetails, which is null when the JSON does not fill it.
        /// </summary>
        public static TerrainGeneratorShared.WorldGenDetails ParseWGDFromString(string jsonText)
        {
            var settings = new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture
            };

            var wrapper = JsonConvert.DeserializeObject<JSONTerrainGeneratorWrapper>(jsonText, settings);
            var worldGenDetails = wrapper.WorldGenDetails;
            return worldGenDetails;
        }
    }
}
