/*
 * Loads, caches and hands out the game's assets through one static class: fonts, textures,
 * sprite-sheet rectangle maps, animations, Spriter data, sound effects, particle effects and
 * cursors. Assets that go through the XNA/MonoGame ContentManager are cached by that manager.
 * Runtime assets are read from disk under Content/Runtime/Base/ or Content/ and kept in the
 * class's own path-keyed dictionaries. Startup must run BasicInitialize first, to bake the fonts,
 * and then Initialize, which loads the prefab and inventory rectangle maps that the symbol and
 * spell-icon tables are built from. Per-item data (sprite, texture, name, damage) is filled in
 * lazily the first time any item getter is asked about a type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Demina;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

using ProjectMercury;

using FontStashSharp;
using SpriterDotNet;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.IO;
using SignsOfLife.Utils;
using System.Linq;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities;
using SignsOfLife.XML.Animations;
using System.Xml.Linq;

namespace SignsOfLife
{
    /// <summary>
    /// All state is static, so every caller shares one content manager, one set of font choices and
    /// one set of caches. Nothing here is per-instance.
    /// </summary>
    static class ContentHandler
    {
        /// <summary>
        /// These are content-manager asset names with no extension. The map paths are loaded once
        /// in Initialize, while the texture path is loaded on each read of LargeItemTileSheet.
        /// </summary>
        public static string INVENTORY_ITEMTEXTURE_MAP_PATH = "SpriteSheets/InventorySpriteSheetMap";
        public static string INVENTORY_ITEMTEXTURE_PATH = "SpriteSheets/InventorySpriteSheet";

        public static Texture2D LargeItemTileSheet
        {
            // Goes through GetTexture on every read, which relies on the content manager keeping
            // the texture after its first load. It needs _contentManager to be set by
            // BasicInitialize, Initialize or SetContent.
            get { return GetTexture(INVENTORY_ITEMTEXTURE_PATH); }
        }

        public static string PREFAB_TEXTURE_PATH = "SpriteSheets/prefabSpriteSheet";
        public static string PREFAB_MAP_PATH = "SpriteSheets/prefabSpriteSheetMap";
        /// <summary>
        /// Each of the four map paths is turned into its own name-to-rectangle dictionary in
        /// Initialize. The matching Get...PrefabTextureBounds method looks names up in that
        /// dictionary.
        /// </summary>
        public static string ALIEN_SHIP_PREFAB_MAP_PATH = "SpriteSheets/alienShipPrefabSpriteSheetMap";
        public static string INTRO_PREFAB_MAP_PATH = "SpriteSheets/introPrefabSpriteSheetMap";
        public static string PIONEER_STATION_PREFAB_MAP_PATH = "SpriteSheets/pioneerStationPrefabSpriteSheetMap";

        public static Color _hotPinkColor = new Color(236, 41, 214);

        // All of the font stuff is terrible.
        private static Dictionary<SpriteFontBase, int> _spriteFontHeightDict = new Dictionary<SpriteFontBase, int>();
        /// <summary>
        /// Measures a font's line height once and caches it per font instance. A cache hit returns
        /// the stored value. A miss measures, stores and returns the height.
        /// </summary>
        public static int GetSpriteFontHeight(SpriteFontBase spriteFont)
        {
            var height = -1;
            if (_spriteFontHeightDict.TryGetValue(spriteFont, out height))
            {
                return height;
            }
            else
            {
                // The height of a single "#" stands for the font's line height. Only the Y
                // component of the measured size is kept, truncated to an int.
                var measuredHeight = (int)spriteFont.MeasureString("#").Y;
                _spriteFontHeightDict.Add(spriteFont, measuredHeight);
                return measuredHeight;
            }
        }

        /// <summary>
        /// These three tables are filled once by InitializeXeniteSymbols and
        /// InitializePrefabSpellIcons during Initialize. Their getters return Rectangle.Empty for
        /// any key that was never registered.
        /// </summary>
        private static Dictionary<XeniteSymbol, Rectangle> _smallSymbolBoundsBySymbol = new Dictionary<XeniteSymbol, Rectangle>();
        private static Dictionary<XeniteSymbol, Rectangle> _largePrefabSymbolBoundsBySymbol = new Dictionary<XeniteSymbol, Rectangle>();
        private static Dictionary<SpellType, Rectangle> _prefabSpellBindIconBoundsBySpellType = new Dictionary<SpellType, Rectangle>();

        /// <summary>
        /// Keyed by the exact path string passed to GetSoundEffectRuntime, so two spellings of the
        /// same file are cached twice. ClearSoundEffectDict empties it.
        /// </summary>
        public static Dictionary<string, SoundEffect> _soundEffectByPathDict = new Dictionary<string, SoundEffect>();

        private static SpriteFontBase _spriteFont;
        private static SpriteFontBase _spriteFontLarge;
        private static SpriteFontBase _spriteFontMedium;
        private static SpriteFontBase _spriteFontSmall;
        private static Microsoft.Xna.Framework.Graphics.SpriteFont _titleFont;
        public static FontSystem CourierFontSystem;

        /// <summary>
        /// Relative runtime paths are joined to this prefix and given an extension, then made
        /// absolute. For example, "Items/gun" becomes the full path of
        /// Content/Runtime/Base/Items/gun.png under the working directory.
        /// </summary>
        private const string CONTENT_RUNTIME_BASE = "Content/Runtime/Base/";

        public static Microsoft.Xna.Framework.Graphics.SpriteFont TitleFont
        {
            get { return _titleFont; }
            set { _titleFont = value; }
        }

        public static SpriteFontBase SpriteFontSmall
        {
            get { return _spriteFontSmall; }
            set { _spriteFontSmall = value; }
        }

        public static SpriteFontBase SpriteFontMedium
        {
            get { return _spriteFontMedium; }
            set { _spriteFontMedium = value; }
        }

        public static SpriteFontBase SpriteFontLarge
        {
            get { return _spriteFontLarge; }
            set { _spriteFontLarge = value; }
        }

        public static SpriteFontBase SpriteFont
        {
            get { return _spriteFont; }
            set { _spriteFont = value; }
        }

        /// <summary>
        /// These three caches are created only in Initialize. The runtime texture, animation and
        /// texture-dictionary lookups dereference them, so calling those lookups before Initialize
        /// throws a NullReferenceException.
        /// </summary>
        private static Dictionary<string, Texture2D> _textureDict;
        private static Dictionary<string, Animation> _animationDict;
        private static Dictionary<string, TextureDictionary> _textureDictionaryDict;
        private static Dictionary<string, Dictionary<string, Rectangle>> _compiledSpriteSheetMapByPathDict = new Dictionary<string, Dictionary<string, Rectangle>>();

        /// <summary>
        /// These five per-item caches are filled together by CacheItemData the first time any item
        /// getter sees a type. Entries are never removed.
        /// </summary>
        private static Dictionary<InventoryItemType, Rectangle> _itemSpritesByType = new Dictionary<InventoryItemType, Rectangle>();
        private static Dictionary<InventoryItemType, Texture2D> _itemTexturesByType = new Dictionary<InventoryItemType, Texture2D>();
        private static Dictionary<InventoryItemType, string> _itemNamesByType = new Dictionary<InventoryItemType, string>();
        private static Dictionary<InventoryItemType, float> _itemMinDamageByType = new Dictionary<InventoryItemType, float>();
        private static Dictionary<InventoryItemType, float> _itemMaxDamageByType = new Dictionary<InventoryItemType, float>();

        /// <summary>
        /// These maps are loaded in Initialize and indexed directly by name. An unknown sprite name
        /// throws KeyNotFoundException rather than returning an empty rectangle.
        /// </summary>
        private static Dictionary<string, Rectangle> _inventoryItemTextureMap;
        private static Dictionary<string, Rectangle> _prefabTextureMap;
        private static Dictionary<string, Rectangle> _alienShipPrefabTextureMap;
        private static Dictionary<string, Rectangle> _introPrefabTextureMap;
        private static Dictionary<string, Rectangle> _pioneerStationPrefabTextureMap;

        private static Dictionary<string, MouseCursor> Cursors = new Dictionary<string, MouseCursor>();

        private static ContentManager _contentManager;

        /// <summary>
        /// Guards only the insert into _textureDict inside GetTextureRuntimeFromStream. The cache
        /// hit checks in GetTextureRuntime read the dictionary without it.
        /// </summary>
        private static object getTextureLock = new object();

        private static Dictionary<string, SpriterDotNet.Spriter> _cachedSpriterObjectByPath = new Dictionary<string, SpriterDotNet.Spriter>();

        public static Rectangle GetSmallSymbolBoundsBySymbol(XeniteSymbol xeniteSymbol)
        {
            // A missing symbol yields Rectangle.Empty, so callers must treat an empty rectangle as
            // "no sprite".
            if (_smallSymbolBoundsBySymbol.ContainsKey(xeniteSymbol))
            {
                return _smallSymbolBoundsBySymbol[xeniteSymbol];
            }

            return Rectangle.Empty;
        }

        public static Rectangle GetLargePrefabSymbolBoundsBySymbol(XeniteSymbol xeniteSymbol)
        {
            if (_largePrefabSymbolBoundsBySymbol.ContainsKey(xeniteSymbol))
            {
                return _largePrefabSymbolBoundsBySymbol[xeniteSymbol];
            }

            return Rectangle.Empty;
        }

        public static Rectangle GetPrefabSpellBindIconBoundsBySpellType(SpellType spellType)
        {
            if (_prefabSpellBindIconBoundsBySpellType.ContainsKey(spellType))
            {
                return _prefabSpellBindIconBoundsBySpellType[spellType];
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Sets the content manager, builds the fonts from disk, and points the public font slots
        /// at them. HackyLoadFonts only copies _baseFont* fields, so BakeFonts has to come first or
        /// the slots stay null.
        /// </summary>
        public static void BasicInitialize(ContentManager contentManager)
        {
            _contentManager = contentManager;
            BakeFonts(contentManager);
            HackyLoadFonts();
        }

        public static void BakeFonts(ContentManager contentManager)
        {
            // Builds the Courier system with a 1024x1024 atlas (FontStashSharp 1.3 strokes at DrawText). The graphics device must
            // already exist when this runs.
            CourierFontSystem = new FontSystem(new FontSystemSettings { TextureWidth = 1024, TextureHeight = 1024, PremultiplyAlpha = true });
            CourierFontSystem.AddFont(File.ReadAllBytes("Content/Fonts/courbd.ttf"));
            // Each BMFont is built from its .fnt text plus a single page image. The callback
            // ignores the requested file name and always opens the one .tga given, so each font
            // must have exactly one page. All four need the graphics device to exist.
            _baseFontMedium = StaticSpriteFont.FromBMFont(File.ReadAllText("Content/Fonts/kimMedium.fnt"), (fileName) => File.OpenRead("Content/Fonts/kimMedium_0.tga"), SpaceGame.GetGraphicsDevice());
            _baseFontSmall = StaticSpriteFont.FromBMFont(File.ReadAllText("Content/Fonts/kimSmall.fnt"), (fileName) => File.OpenRead("Content/Fonts/kimSmall_0.tga"), SpaceGame.GetGraphicsDevice());
            _baseFontLarge = StaticSpriteFont.FromBMFont(File.ReadAllText("Content/Fonts/kimLarge.fnt"), (fileName) => File.OpenRead("Content/Fonts/kimLarge_0.tga"), SpaceGame.GetGraphicsDevice());
            _baseFontVeryLarge = StaticSpriteFont.FromBMFont(File.ReadAllText("Content/Fonts/kimVeryLarge.fnt"), (fileName) => File.OpenRead("Content/Fonts/kimVeryLarge_0.tga"), SpaceGame.GetGraphicsDevice());
        }

        public static SpriteFontBase _baseFontSmall;
        public static SpriteFontBase _baseFontMedium;
        public static SpriteFontBase _baseFontLarge;
        public static SpriteFontBase _baseFontVeryLarge;

        /// <summary>
        /// Maps the baked fonts onto the public slots: small, medium and large to their namesakes,
        /// and the default SpriteFont to medium. The very large font is not assigned to any slot
        /// here.
        /// </summary>
        public static void HackyLoadFonts()
        {
            _spriteFontSmall = _baseFontSmall;
            _spriteFontMedium = _baseFontMedium;
            _spriteFontLarge = _baseFontLarge;
            _spriteFont = _baseFontMedium;
        }

        /// <summary>
        /// Full setup after fonts exist. It replaces the content manager and creates the runtime
        /// caches. It loads the five rectangle maps, then builds the symbol and spell-icon tables
        /// from them. That order matters because those tables index the maps directly.
        /// </summary>
        public static void Initialize(string rootDirectory, ContentManager contentManager)
        {
            _contentManager = contentManager;
            _textureDict = new Dictionary<string, Texture2D>();
            _animationDict = new Dictionary<string, Animation>();
            _textureDictionaryDict = new Dictionary<string, TextureDictionary>();
            HackyLoadFonts();
            _inventoryItemTextureMap = contentManager.Load<Dictionary<string, Rectangle>>(INVENTORY_ITEMTEXTURE_MAP_PATH);
            _prefabTextureMap = contentManager.Load<Dictionary<string, Rectangle>>(PREFAB_MAP_PATH);
            _alienShipPrefabTextureMap = contentManager.Load<Dictionary<string, Rectangle>>(ALIEN_SHIP_PREFAB_MAP_PATH);
            _introPrefabTextureMap = contentManager.Load<Dictionary<string, Rectangle>>(INTRO_PREFAB_MAP_PATH);
            _pioneerStationPrefabTextureMap = contentManager.Load<Dictionary<string, Rectangle>>(PIONEER_STATION_PREFAB_MAP_PATH);

            // The returned texture is discarded. Loading it here makes the content manager cache
            // the particle sheet up front, so later loads of the same asset name are served from
            // that cache.
            GetTexture("SpriteSheets/particles");

            // Both tables use Add on dictionaries that Initialize does not recreate, so a second
            // call to Initialize throws ArgumentException on the first duplicate key.
            InitializeXeniteSymbols();
            InitializePrefabSpellIcons();
        }

        /// <summary>
        /// Registers two sprites for each of the 18 symbols. The "_small" name is looked up in the
        /// inventory map and the bare name in the prefab map. A name missing from either map throws
        /// during Initialize.
        /// </summary>
        private static void InitializeXeniteSymbols()
        {
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_AFFECT, GetItemTextureBounds("xenite_symbol_affect_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_ANIMATE, GetItemTextureBounds("xenite_symbol_animate_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_BODY, GetItemTextureBounds("xenite_symbol_body_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_CHAOS, GetItemTextureBounds("xenite_symbol_chaos_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_CREATE, GetItemTextureBounds("xenite_symbol_create_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_ENERGY, GetItemTextureBounds("xenite_symbol_energy_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_FROST, GetItemTextureBounds("xenite_symbol_frost_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_HARM, GetItemTextureBounds("xenite_symbol_harm_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_HEAT, GetItemTextureBounds("xenite_symbol_heat_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_MATTER, GetItemTextureBounds("xenite_symbol_matter_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_MEND, GetItemTextureBounds("xenite_symbol_mend_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_MIND, GetItemTextureBounds("xenite_symbol_mind_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_SPACETIME, GetItemTextureBounds("xenite_symbol_spacetime_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_DUMBFIRE, GetItemTextureBounds("xenite_symbol_targetDumbFire_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_AREA, GetItemTextureBounds("xenite_symbol_targetArea_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_SEEKING, GetItemTextureBounds("xenite_symbol_targetSeeking_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_TELEPORT, GetItemTextureBounds("xenite_symbol_teleport_small"));
            _smallSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_TOTEM, GetItemTextureBounds("xenite_symbol_totem_small"));

            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_AFFECT, GetPrefabTextureBounds("xenite_symbol_affect"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_ANIMATE, GetPrefabTextureBounds("xenite_symbol_animate"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_BODY, GetPrefabTextureBounds("xenite_symbol_body"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_CHAOS, GetPrefabTextureBounds("xenite_symbol_chaos"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_CREATE, GetPrefabTextureBounds("xenite_symbol_create"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_ENERGY, GetPrefabTextureBounds("xenite_symbol_energy"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_FROST, GetPrefabTextureBounds("xenite_symbol_frost"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_HARM, GetPrefabTextureBounds("xenite_symbol_harm"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_HEAT, GetPrefabTextureBounds("xenite_symbol_heat"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_MATTER, GetPrefabTextureBounds("xenite_symbol_matter"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_MEND, GetPrefabTextureBounds("xenite_symbol_mend"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_MIND, GetPrefabTextureBounds("xenite_symbol_mind"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ELEMENT_SPACETIME, GetPrefabTextureBounds("xenite_symbol_spacetime"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_DUMBFIRE, GetPrefabTextureBounds("xenite_symbol_targetDumbFire"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_AREA, GetPrefabTextureBounds("xenite_symbol_targetArea"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_SEEKING, GetPrefabTextureBounds("xenite_symbol_targetSeeking"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.ACTION_TELEPORT, GetPrefabTextureBounds("xenite_symbol_teleport"));
            _largePrefabSymbolBoundsBySymbol.Add(XeniteSymbol.TARGET_TOTEM, GetPrefabTextureBounds("xenite_symbol_totem"));
        }

        private static void InitializePrefabSpellIcons()
        {
            // Several spell types share one icon. For example, ENERGYBOLT and ENERGYBOLT_SEEKING
            // both resolve to the "xenoid_tablet_iconEnergyBolt" rectangle, so the seeking
            // variants are not drawn differently here.
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.ANIMATE_MATERIAL_GOLEM, GetPrefabTextureBounds("xenoid_tablet_iconAnimateMatter"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.ENERGYBOLT_SEEKING, GetPrefabTextureBounds("xenoid_tablet_iconEnergyBolt"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.ENERGYBOLT, GetPrefabTextureBounds("xenoid_tablet_iconEnergyBolt"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.FIREBALL, GetPrefabTextureBounds("xenoid_tablet_iconFireball"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.FIREBALL_SEEKING, GetPrefabTextureBounds("xenoid_tablet_iconFireball"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.ICEDART, GetPrefabTextureBounds("xenoid_tablet_iconIceDart"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.ICEDART_SEEKING, GetPrefabTextureBounds("xenoid_tablet_iconIceDart"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.HOMEWARD, GetPrefabTextureBounds("xenoid_tablet_iconHomeward"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.CHAOS_BOLTS, GetPrefabTextureBounds("xenoid_tablet_iconChaosVolley"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.FLARE, GetPrefabTextureBounds("xenoid_tablet_iconLumen"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.CALM_MIND, GetPrefabTextureBounds("xenoid_tablet_iconCalmMind"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.CALM_MIND_SEEKING, GetPrefabTextureBounds("xenoid_tablet_iconCalmMind"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.MEND_AREA, GetPrefabTextureBounds("xenoid_tablet_iconMendArea"));

            // Totem spells use the orb sprites. Their names follow the prefab sheet, so TOTEM_HEAT
            // looks up "xenite_totem_orb_flame".
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_BODY, GetPrefabTextureBounds("xenite_totem_orb_body"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_CHAOS, GetPrefabTextureBounds("xenite_totem_orb_chaos"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_ENERGY, GetPrefabTextureBounds("xenite_totem_orb_energy"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_FROST, GetPrefabTextureBounds("xenite_totem_orb_frost"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_HEAT, GetPrefabTextureBounds("xenite_totem_orb_flame"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_MATTER, GetPrefabTextureBounds("xenite_totem_orb_matter"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_MIND, GetPrefabTextureBounds("xenite_totem_orb_mind"));
            _prefabSpellBindIconBoundsBySpellType.Add(SpellType.TOTEM_SPACETIME, GetPrefabTextureBounds("xenite_totem_orb_spacetime"));
        }

        /// <summary>
        /// Swaps the manager only when a different instance is passed, and logs the change. Maps
        /// and caches that were loaded through the old manager are kept as they are.
        /// </summary>
        public static void SetContent(ContentManager content)
        {
            if (_contentManager != content)
            {
                _contentManager = content;
                Logger.WriteLine("ContentManager changed, updated.");
            }
        }

        public static ContentManager GetContent()
        {
            return _contentManager;
        }

        /// <summary>
        /// Resets the font slots from the baked fonts, then picks the default font from the size
        /// setting.
        /// </summary>
        public static void ManuallyVerifyContent()
        {
            Logger.WriteLine("Reloading Fonts...");
            HackyLoadFonts();
            
            // A setting of 0 selects small, and 1 keeps the medium font that HackyLoadFonts just
            // assigned. Any other value, such as 2 or a negative number, selects large.
            if (SignsOfLife.IO.Settings.SpriteFontSize == 0)
            {
                _spriteFont = SpriteFontSmall;
            }
            else if (SignsOfLife.IO.Settings.SpriteFontSize == 1)
            {
                _spriteFont = SpriteFont;
            }
            else
            {
                _spriteFont = SpriteFontLarge;
            }

            Logger.WriteLine("Fonts reloaded.");
        }

        /// <summary>
        /// Stores the new default font. It pushes the font to the crafting window and bestiary only
        /// while the game is in GameState and the HUD and crafting window exist, so other screens
        /// pick it up later from SpriteFont.
        /// </summary>
        public static void SetBasicFont(SpriteFontBase spriteFont)
        {
            _spriteFont = spriteFont;
            if (SpaceGame.GetState() is SignsOfLife.States.GameState && SpaceGame._hud != null && SpaceGame._hud._craftingWindow != null)
            {
                SpaceGame._hud._craftingWindow.SetBasicFont(_spriteFont);
                SpaceGame._hud._bestiary.SetBasicFont(_spriteFont);
            }
        }

        public static Effect GetEffect(string path)
        {
            // Effects, sound effects, songs and fonts go straight to the content manager. Repeat
            // loads of one asset name rely on that manager's own cache, not on a dictionary here.
            return _contentManager.Load<Effect>(path);
        }

        public static SoundEffect GetSoundEffect(string path)
        {
            return _contentManager.Load<SoundEffect>(path);
        }

        public static void ClearSoundEffectDict()
        {
            _soundEffectByPathDict.Clear();
        }

        /// <summary>
        /// Caches decoded sound effects by path under _lockObject, the same lock that
        /// getTextureDictionary uses. A cache hit returns the stored SoundEffect and ignores any
        /// stream passed in.
        /// </summary>
        public static SoundEffect GetSoundEffectRuntime(string path, Stream stream = null)
        {
            lock (_lockObject)
            {
                if (_soundEffectByPathDict.ContainsKey(path))
                {
                    return _soundEffectByPathDict[path];
                }
                else
                {
                    // When a stream is supplied, the file is not opened and the path serves only
                    // as the cache key. Without a stream, the path is opened as given, with no
                    // Content/ prefix or extension added.
                    if (stream == null)
                    {
                        stream = new FileStream(path, FileMode.Open);
                    }

                    var returnValue = SoundEffect.FromStream(stream);
                    _soundEffectByPathDict.Add(path, returnValue);
                    return returnValue;
                }
            }
        }

        public static Rectangle GetItemTextureBounds(string itemName)
        {
            // Direct indexers into the maps loaded by Initialize. Each one throws
            // KeyNotFoundException for an unknown name and NullReferenceException if Initialize
            // has not run.
            return _inventoryItemTextureMap[itemName];
        }

        public static Rectangle GetPrefabTextureBounds(string spriteName)
        {
            return _prefabTextureMap[spriteName];
        }

        public static Rectangle GetAlienShipPrefabTextureBounds(string spriteName)
        {
            return _alienShipPrefabTextureMap[spriteName];
        }

        public static Rectangle GetPioneerStationPrefabTextureBounds(string spriteName)
        {
            return _pioneerStationPrefabTextureMap[spriteName];
        }

        public static Rectangle GetIntroPrefabTextureBounds(string spriteName)
        {
            return _introPrefabTextureMap[spriteName];
        }

        /// <summary>
        /// A null image name short-circuits to Rectangle.Empty before the .tdict file is loaded.
        /// Otherwise the name is used as-is, so unlike getTextureBounds it must already be the bare
        /// key without folder or extension.
        /// </summary>
        public static Rectangle getTextureRectangle(string imageName, string dictionaryPath)
        {
            if (imageName == null)
            {
                return Rectangle.Empty;
            }

            return getTextureDictionary(dictionaryPath).TextureCollection[imageName].Location;
        }

        public static TextureBounds getTextureBounds(string imageName, string dictionaryPath)
        {
            // The image name is reduced to its bare file name before lookup. For example,
            // "Tiles/rock.png" becomes the key "rock", so images in different folders with the
            // same name collide.
            return getTextureDictionary(dictionaryPath).TextureCollection[Path.GetFileNameWithoutExtension(imageName)];
        }

        public static TextureBounds GetTextureBounds(string imageName, TextureDictionary textureDictionary)
        {
            return textureDictionary.TextureCollection[Path.GetFileNameWithoutExtension(imageName)];
        }

        public static TextureBounds getTextureBounds(string imageName, TextureDictionary textureDictionary)
        {
            return textureDictionary.TextureCollection[Path.GetFileNameWithoutExtension(imageName)];
        }

        public static Texture2D GetTexture(string path)
        {
            // Every call goes to the content manager by asset name. There is no local dictionary,
            // and the path is a content asset name, not a file path.
            return _contentManager.Load<Texture2D>(path);
        }

        public static Texture2D GetTextureRuntime(string path)
        {
            // A relative path becomes an absolute .png path under Content/Runtime/Base/, so
            // "ui/icon" and the rooted form of the same file share one cache key. A rooted path is
            // used unchanged, with no extension added.
            var contentPath = Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(CONTENT_RUNTIME_BASE, path) + ".png");
            // This check runs outside getTextureLock. Two threads that both miss on the same path
            // both decode it; the later one takes the texture the first cached and drops its own.
            if (_textureDict.ContainsKey(contentPath))
            {
                return _textureDict[contentPath];
            }
            else
            {
                // The file stream is disposed once decoding finishes. Any exception from opening
                // or decoding passes up to the caller with nothing cached.
                using (FileStream fileStream = new FileStream(contentPath, FileMode.Open))
                {
                    return GetTextureRuntimeFromStream(fileStream, contentPath);
                }
            }
        }

        /// <summary>
        /// Uses the same path-to-key rules as the file overload, but reads the caller's stream and
        /// does not dispose it. On a cache hit the stream is left unread.
        /// </summary>
        public static Texture2D GetTextureRuntime(Stream stream, string path)
        {
            var contentPath = Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(CONTENT_RUNTIME_BASE, path) + ".png");
            if (_textureDict.ContainsKey(contentPath))
            {
                return _textureDict[contentPath];
            }
            else
            {
                return GetTextureRuntimeFromStream(stream, contentPath);
            }
        }

        /// <summary>
        /// The texture is made outside getTextureLock: off the UI thread, making one waits for the UI thread.
        /// </summary>
        private static Texture2D GetTextureRuntimeFromStream(Stream stream, string contentPath)
        {
            var returnValue = TextureUtils.FromStream(stream);
            lock (getTextureLock)
            {
                // This is a second check under the lock. If another thread cached this key while
                // this one was decoding, the fresh texture is disposed and the cached one is
                // returned, so each key keeps one live texture.
                if (_textureDict.TryGetValue(contentPath, out Texture2D cached))
                {
                    returnValue.Dispose();
                    return cached;
                }
                _textureDict[contentPath] = returnValue;
                return returnValue;
            }
        }

        public static Song GetSong(string path)
        {
            return _contentManager.Load<Song>(path);
        }

        private static Object LockObject = new object();

        /// <summary>
        /// Returns whatever GetAnimation returns. Two requests for the same path therefore receive
        /// the same cached Animation object, not separate instances.
        /// </summary>
        public static Animation LoadNewAnimationInstance(string path)
        {
            return GetAnimation(path);
        }

        /// <summary>
        /// Loads .anim files once per resolved path and caches them under LockObject. A cache hit
        /// returns from inside the lock, and a miss stores the freshly read animation before
        /// returning it.
        /// </summary>
        public static Animation GetAnimation(string path)
        {
            Animation returnValue = null;

            lock (LockObject)
            {
                // Resolves paths the same way as runtime textures, but with a ".anim" extension.
                // For example, "npc/walk" resolves to the full path of
                // Content/Runtime/Base/npc/walk.anim.
                var contentPath = Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(CONTENT_RUNTIME_BASE, path) + ".anim");
                if (_animationDict.ContainsKey(contentPath))
                {
                    return (_animationDict[contentPath]);
                }
                else
                {
                    // Load animation
                    returnValue = SignsOfLife.XML.Animations.AnimationReader.LoadAnimation(contentPath, "");

                    _animationDict.Add(contentPath, returnValue);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// The first request parses and caches a Spriter object and returns that same object. Later
        /// requests get a new Spriter whose Folders, Entities, Tags and Atlases are taken from the
        /// cached one, so callers receive distinct top-level objects.
        /// </summary>
        public static SpriterDotNet.Spriter GetSpriterRuntime(string path)
        {
            SpriterDotNet.Spriter returnValue = null;
            lock (LockObject)
            {
                if (_cachedSpriterObjectByPath.ContainsKey(path))
                {
                    var baseObject = _cachedSpriterObjectByPath[path];
                    returnValue = new SpriterDotNet.Spriter();
                    returnValue.Folders = baseObject.Folders;
                    returnValue.Entities = baseObject.Entities;
                    returnValue.Tags = baseObject.Tags;
                    returnValue.Atlases = baseObject.Atlases;
                }
                else
                {
                    // Relative paths resolve under "Content/" with a ".scml" extension, but the
                    // cache key is the raw path argument. So "a/b" and its rooted equivalent are
                    // parsed and cached separately.
                    using (XmlReader reader = System.Xml.XmlReader.Create(Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine("Content/", path) + ".scml")))
                    {
                        var document = XDocument.Load(reader);
                        // The XML is loaded into an XDocument and then handed to the Spriter
                        // reader as a string.
                        returnValue = SpriterDotNet.MonoGame.Content.SpriterTypeReader.Reader.Read(document.ToString());

                        _cachedSpriterObjectByPath.Add(path, returnValue);
                    }
                }
            }

            return returnValue;
        }

        private static Dictionary<string, TexturePackerSheet> _pathToTexturePackerSheetDict = new Dictionary<string, TexturePackerSheet>();
        /// <summary>
        /// Caches imported TexturePacker sheets by absolute path, with no extension added. Access
        /// is serialized by locking the cache dictionary itself.
        /// </summary>
        public static TexturePackerSheet GetTexturePackerSheetRuntime(string path)
        {
            var texturePackerSheetReader = new SpriterDotNet.MonoGame.Content.TexturePackerSheetTypeReader();

            var fullPath = Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine("Content/", path));

            TexturePackerSheet returnValue = null;
            lock (_pathToTexturePackerSheetDict)
            {
                _pathToTexturePackerSheetDict.TryGetValue(fullPath, out returnValue);

                // The cache is checked by null value rather than by key. If Import returns null,
                // that null is stored and the import is tried again on the next call.
                if (returnValue == null)
                {
                    returnValue = SignsOfLife.Spriter.TexturePackerSheetImporter.Import(fullPath);
                    _pathToTexturePackerSheetDict[fullPath] = returnValue;
                }
            }

            return returnValue;
        }

        private static Object _lockObject = new object();
        /// <summary>
        /// Loads a .tdict once per resolved path. Resolution follows the runtime texture rules with
        /// a ".tdict" extension, and the load holds _lockObject, the lock shared with runtime sound
        /// effects.
        /// </summary>
        public static TextureDictionary getTextureDictionary(string path)
        {
            lock (_lockObject)
            {
                var contentPath = Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(CONTENT_RUNTIME_BASE, path) + ".tdict");

                if (_textureDictionaryDict.ContainsKey(contentPath))
                {
                    return _textureDictionaryDict[contentPath];
                }
                else
                {
                    var returnValue = TextureDictionaryReader.LoadTextureDictionary(contentPath);
                    _textureDictionaryDict.Add(contentPath, returnValue);
                    return returnValue;
                }
            }
        }

        /// <summary>
        /// You have to use a separate method to steal from .Content manager when loading particles.
        /// Using deep copy allows us to actually modify these directly for our needs without affecting
        ///  the object cached in the content manager (or the one invoking the method). Lol.
        /// </summary>
        public static ParticleEffect getParticleEffect(string path)
        {
            // The content manager hands back its shared cached effect. A null result is returned
            // unchanged, and otherwise the caller receives a DeepCopy, so edits to the copy do not
            // alter the cached effect.
            var baseEffect = _contentManager.Load<ParticleEffect>(path);
            if (baseEffect == null) { return baseEffect; }

            return _contentManager.Load<ParticleEffect>(path).DeepCopy();
        }

        public static ParticleEffect GetParticleEffectRuntime(MemoryStream stream)
        {
            // Each call builds a new XNBContentManager over the given stream, so nothing is
            // cached. Every call yields a separately loaded effect, and the asset name passed to
            // Load is a fixed string.
            var xnbContentManager = new XNBContentManager(stream, SpaceGame.GetGraphicsDevice());
            return xnbContentManager.Load<ParticleEffect>("WhateverName");
        }

        public static Dictionary<string, Rectangle> getCompiledSpriteSheetMap(string path)
        {
            // These maps are content-pipeline assets, so repeat loads rely on the content
            // manager's cache. GetCompiledRectangle then indexes by file name and throws for an
            // unknown name.
            return _contentManager.Load<Dictionary<string, Rectangle>>(path);
        }

        public static Rectangle GetCompiledRectangle(string dictionaryPath, string fileName)
        {
            var dict = getCompiledSpriteSheetMap(dictionaryPath);
            return dict[fileName];
        }

        /// <summary>
        /// Parses an XML map of Item elements. Each Item has a Key string and a Value holding four
        /// space-separated integers. The method first consults _compiledSpriteSheetMapByPathDict
        /// and returns a found map directly.
        /// </summary>
        public static Dictionary<string, Rectangle> GetRuntimeCompiledSpriteSheetMap(string path)
        {
            Dictionary<string, Rectangle> returnValue = null;
            _compiledSpriteSheetMapByPathDict.TryGetValue(path, out returnValue);

            if (returnValue == null)
            {
                returnValue = new Dictionary<string, Rectangle>();

                using (XmlReader reader = System.Xml.XmlReader.Create(path))
                {
                    var document = XDocument.Load(reader);
                    var descendants = document.Descendants("Item");
                    foreach (var item in descendants)
                    {
                        var key = item.Element("Key").Value;
                        var rectString = item.Element("Value").Value;
                        // The Value text is split on single spaces into x, y, width and height.
                        // For example, "16 32 8 8" becomes Rectangle(16, 32, 8, 8). Fewer than
                        // four parts throws IndexOutOfRangeException, non-numeric parts throw
                        // FormatException, and a repeated Key throws ArgumentException on Add.
                        var splitString = rectString.Split(' ');
                        var newRect = new Rectangle(int.Parse(splitString[0]), int.Parse(splitString[1]), int.Parse(splitString[2]), int.Parse(splitString[3]));
                        returnValue.Add(key, newRect);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Parses the same XML format as the path overload, but reads the XML from the caller's
        /// stream. The path argument is used only for the lookup in
        /// _compiledSpriteSheetMapByPathDict.
        /// </summary>
        public static Dictionary<string, Rectangle> GetRuntimeCompiledSpriteSheetMapFromStream(Stream stream, string path)
        {
            Dictionary<string, Rectangle> returnValue = null;
            _compiledSpriteSheetMapByPathDict.TryGetValue(path, out returnValue);

            if (returnValue == null)
            {
                returnValue = new Dictionary<string, Rectangle>();

                using (XmlReader reader = System.Xml.XmlReader.Create(stream))
                {
                    var document = XDocument.Load(reader);
                    var descendants = document.Descendants("Item");
                    foreach (var item in descendants)
                    {
                        var key = item.Element("Key").Value;
                        var rectString = item.Element("Value").Value;
                        var splitString = rectString.Split(' ');
                        var newRect = new Rectangle(int.Parse(splitString[0]), int.Parse(splitString[1]), int.Parse(splitString[2]), int.Parse(splitString[3]));
                        returnValue.Add(key, newRect);
                    }
                }
            }

            return returnValue;
        }

        public static Rectangle GetRuntimeCompiledRectangle(string dictionaryPath, string fileName)
        {
            // Builds or looks up the map for the path, then indexes it. The overload below takes
            // an already-parsed map so repeated lookups skip the XML entirely.
            Dictionary<string, Rectangle> dict = GetRuntimeCompiledSpriteSheetMap(dictionaryPath);
            return dict[fileName];
        }

        public static Rectangle GetRuntimeCompiledRectangle(Dictionary<string, Rectangle> dictionary, string fileName)
        {
            return dictionary[fileName];
        }

        //Get specific item sprite or item itself.

        public static Rectangle GetTileSprite(string tileName)
        {
            // Tile rectangles come from the compiled map at the path held in Graphics, loaded
            // through the content manager.
            return GetCompiledRectangle(Graphics.TILE_SPRITE_SHEET_MAP_PATH, tileName);
        }

        public static Rectangle GetItemSprite(InventoryItemType itemType)
        {
            // NONE is answered without touching the caches, so it never causes an item to be
            // created.
            if (itemType == InventoryItemType.NONE)
            {
                return Rectangle.Empty;
            }

            Rectangle returnValue = Rectangle.Empty;
            _itemSpritesByType.TryGetValue(itemType, out returnValue);

            // If the dictionary has no rectangle and it doesn't contain the key, the zero-like state means we haven't cached yet.
            if (returnValue == Rectangle.Empty && !_itemSpritesByType.ContainsKey(itemType))
            {
                // Cache this item's data
                CacheItemData(itemType);
                // The cache is re-read after filling. A type whose sprite really is
                // Rectangle.Empty is now stored under its key, so the ContainsKey test keeps later
                // calls from caching it again.
                _itemSpritesByType.TryGetValue(itemType, out returnValue);
            }

            return returnValue;
        }

        public static Texture2D GetItemTexture(InventoryItemType itemType)
        {
            // NONE returns null, the same value a cached item with no texture returns. Callers
            // cannot tell the two cases apart from the result.
            if (itemType == InventoryItemType.NONE)
            {
                return null;
            }

            Texture2D returnValue = null;
            _itemTexturesByType.TryGetValue(itemType, out returnValue);

            // If the dictionary has no texture and it doesn't contain the key, the zero-like state means we haven't cached yet.
            if (returnValue == null && !_itemTexturesByType.ContainsKey(itemType))
            {
                // Cache this item's data
                CacheItemData(itemType);
                _itemTexturesByType.TryGetValue(itemType, out returnValue);
            }

            return returnValue;
        }

        public static string GetItemName(InventoryItemType itemType)
        {
            if (itemType == InventoryItemType.NONE)
            {
                return null;
            }

            string returnValue = null;
            _itemNamesByType.TryGetValue(itemType, out returnValue);

            // If the dictionary has no name and it doesn't contain the key, the null state means we haven't cached yet.
            if (returnValue == null && !_itemNamesByType.ContainsKey(itemType))
            {
                // Cache this item's data
                CacheItemData(itemType);
                _itemNamesByType.TryGetValue(itemType, out returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Zero is both the NONE answer and the stored value for items that are not HeldItems.
        /// TryGetValue's result, not the value, decides whether CacheItemData runs.
        /// </summary>
        public static float GetItemMinDamage(InventoryItemType itemType)
        {
            if (itemType == InventoryItemType.NONE)
            {
                return 0f;
            }

            float returnValue = 0f;
           
            // If the dictionary contains the key, the zero is a legitimate minDamage. Otherwise, this means we haven't cached yet.
            if (!_itemMinDamageByType.TryGetValue(itemType, out returnValue))
            {
                // Cache this item's data
                CacheItemData(itemType);
                _itemMinDamageByType.TryGetValue(itemType, out returnValue);
            }

            return returnValue;
        }

        public static float GetItemMaxDamage(InventoryItemType itemType)
        {
            if (itemType == InventoryItemType.NONE)
            {
                return 0f;
            }

            float returnValue = 0f;

            // If the dictionary contains the key, the zero is a legitimate maxDamage. Otherwise, this means we haven't cached yet.
            if (!_itemMaxDamageByType.TryGetValue(itemType, out returnValue))
            {
                // Cache this item's data
                CacheItemData(itemType);
                _itemMaxDamageByType.TryGetValue(itemType, out returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Creates one throwaway item of the type and copies its texture, sprite bounds, name and
        /// damage into the five caches. Each Add is guarded by ContainsKey, so a partly filled set
        /// is completed without throwing on keys that are already present.
        /// </summary>
        private static void CacheItemData(InventoryItemType itemType)
        {
            var newItem = InventoryItemHandler.GetNewItemByItemType(itemType);

            if (!_itemTexturesByType.ContainsKey(itemType))
            {
                _itemTexturesByType.Add(itemType, newItem.Texture);
            }

            if (!_itemSpritesByType.ContainsKey(itemType))
            {
                _itemSpritesByType.Add(itemType, newItem.SpriteBounds);
            }

            if (!_itemNamesByType.ContainsKey(itemType))
            {
                _itemNamesByType.Add(itemType, newItem.Name);
            }

            var heldItem = newItem as HeldItem;
            if (!_itemMinDamageByType.ContainsKey(itemType))
            {
                if (heldItem != null)
                {
                    // The stored minimum is the larger of MinDamage and Damage. For example,
                    // MinDamage 0 and Damage 5 store 5, while MinDamage 3 and Damage 0 store 3.
                    _itemMinDamageByType.Add(itemType, Math.Max(heldItem.MinDamage, heldItem.Damage));
                }
                else
                {
                    // Items that are not HeldItems get 0 for both minimum and maximum damage,
                    // which the damage getters return as a real cached value.
                    _itemMinDamageByType.Add(itemType, 0f);
                }
            }

            if (!_itemMaxDamageByType.ContainsKey(itemType))
            {
                if (heldItem != null)
                {
                    // The maximum uses the same rule. For example, MaxDamage 0 and Damage 7 store
                    // 7, so an item with only Damage set reports the same value for both bounds.
                    _itemMaxDamageByType.Add(itemType, Math.Max(heldItem.MaxDamage, heldItem.Damage));
                }
                else
                {
                    _itemMaxDamageByType.Add(itemType, 0f);
                }
            }
        }

        public static Microsoft.Xna.Framework.Graphics.SpriteFont GetFont(string path)
        {
            return _contentManager.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(path);
        }

        public static void LoadParticle(ParticleEffect particleEffect)
        {
            // The particle effect loads its own textures through the current content manager, so
            // SetContent must have run first if the manager was replaced.
            particleEffect.LoadContent(_contentManager);
        }

        /// <summary>
        /// Each cursor is built once per texture path, with its hotspot at the top-left pixel (0,
        /// 0), and reused afterwards.
        /// </summary>
        public static MouseCursor GetMouseCursor(string cursorPath)
        {
            MouseCursor mouseCursor = null;
            if (!Cursors.TryGetValue(cursorPath, out mouseCursor))
            {
                mouseCursor = MouseCursor.FromTexture2D(GetTexture(cursorPath), 0, 0);
                Cursors[cursorPath] = mouseCursor;
            }
            return mouseCursor;
        }

        public static string GetDescriptiveString(DescriptiveStringType stringType)
        {
            // Only the four listed types have labels. Any other value returns "UNDEFINED".
            switch (stringType)
            {
                case DescriptiveStringType.DAMAGE_THRESHHOLD:
                    return "Damage Threshhold";
                case DescriptiveStringType.DAMAGE_REDUCTION:
                    return "Damage Reduction";
                case DescriptiveStringType.ENCUMBRANCE:
                    return "Encumbrance";
                case DescriptiveStringType.ARMOR_WEAVE:
                    return "Armor Weave";
                default:
                    return "UNDEFINED";
            }
        }
    }
}
