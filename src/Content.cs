/*
 * Holds compile-time string constants that name content items by relative path, grouped into
 * nested static classes whose nesting matches the folders spelled out inside each string. The root
 * of Content and its Audio.Music class give names with no leading folder, while
 * CompiledContent.Bin repeats those same names with a CompiledContent\bin\ prefix. Bin also adds
 * Cursors, Decals, FX and Fonts groups that appear only under that prefix. No code runs here and
 * no state is held; callers read the constants by their nested class path.
 */
namespace SignsOfLife {
    internal partial class Content {
        /// <summary>
        /// Because these are const, the compiler copies each value into every place that reads it,
        /// so a changed value reaches another assembly only after that assembly is rebuilt as well.
        /// These top-level values carry no folder and no file extension.
        /// </summary>
        public const string circularGradient = "circularGradient";
        public const string cloud = "cloud";
        public const string containerSpriteSheet = "containerSpriteSheet";
        public const string crafting_final2 = "crafting_final2";
        public const string day_stars2 = "day_stars2";
        public const string disappear = "disappear";
        public const string entitySpriteSheet = "entitySpriteSheet";
        public const string equip = "equip";
        /// <summary>
        /// The identifier and its value differ in case here (font versus Font), as with
        /// gaussianBlur, pFTempestaFive and uISpriteSheet. Only the value reaches the caller, so
        /// renaming the constant leaves the path unchanged, while editing the text changes which
        /// item is named.
        /// </summary>
        public const string font = "Font";
        public const string gaussianBlur = "GaussianBlur";
        public const string gradient = "gradient";
        public const string greenpixel = "greenpixel";
        public const string grossplanet = "grossplanet";
        public const string mult = "mult";
        public const string pFTempestaFive = "PFTempestaFive";
        public const string planet = "planet";
        public const string stars = "stars";
        public const string stars1 = "stars1";
        public const string stars2 = "stars2";
        /// <summary>
        /// The identifier matches its value character for character, underscores included, and its
        /// Bin counterpart below uses the same identifier.
        /// </summary>
        public const string star_crap_test = "star_crap_test";
        public const string test_dirt = "test_dirt";
        public const string tilesheet = "tilesheet";
        public const string uISpriteSheet = "UISpriteSheet";
        public const string watertest = "watertest";
        public const string water_anim_sheet = "water_anim_sheet";
        public const string water_test = "water_test";
        /// <summary>
        /// These nested static classes only group constants. Content.Audio.Music.landing reads like
        /// a path, but it is the string literal that carries the folder names.
        /// </summary>
        public static class Audio {
            public static class Music {
                /// <summary>
                /// Each "\\" in an ordinary C# literal is a single backslash at run time, so this
                /// value is Audio\Music\advent time, with the space kept as part of the name.
                /// </summary>
                public const string adventtime = "Audio\\Music\\advent time";
                public const string altai = "Audio\\Music\\Altai";
                public const string babiesplaywithclouds = "Audio\\Music\\babies play with clouds";
                public const string bloom = "Audio\\Music\\Bloom";
                public const string c2012S1ISON = "Audio\\Music\\C2012-S1-ISON";
                public const string defaultsettings = "Audio\\Music\\default settings";
                public const string fallingleaves = "Audio\\Music\\falling leaves";
                public const string indiansummer = "Audio\\Music\\Indian summer";
                public const string landing = "Audio\\Music\\Landing";
                public const string lostpast = "Audio\\Music\\lost past";
                public const string migratorybirds = "Audio\\Music\\migratory birds";
                public const string serenity = "Audio\\Music\\serenity";
                /// <summary>
                /// Spaces, capitals and the spaced hyphen are all part of the value, so a lookup by
                /// this string has to match that exact text.
                /// </summary>
                public const string spaceESAtruckAlbertEinsteinburnedintheatmosphere = "Audio\\Music\\Space ESA truck - Albert Einstein burned in the atmosphere";
                public const string stillinacircle = "Audio\\Music\\still in a circle";
                /// <summary>
                /// The comma inside the value is just another character of the name; nothing here
                /// splits or escapes it.
                /// </summary>
                public const string therewheretheEarthblendswiththesky = "Audio\\Music\\There, where the Earth blends with the sky";
                public const string thing = "Audio\\Music\\thing";
            }
        }
        public static partial class CompiledContent {
            public static partial class Bin {
                /// <summary>
                /// Each constant in Bin before Audio equals the top-level constant of the same
                /// identifier with CompiledContent\bin\ put in front, so circularGradient becomes
                /// CompiledContent\bin\circularGradient. Neither set is computed from the other.
                /// When an item is added or renamed at the top level, its Bin entry has to be
                /// edited by hand to keep the two sets aligned.
                /// </summary>
                public const string circularGradient = "CompiledContent\\bin\\circularGradient";
                public const string cloud = "CompiledContent\\bin\\cloud";
                public const string containerSpriteSheet = "CompiledContent\\bin\\containerSpriteSheet";
                public const string crafting_final2 = "CompiledContent\\bin\\crafting_final2";
                public const string day_stars2 = "CompiledContent\\bin\\day_stars2";
                public const string disappear = "CompiledContent\\bin\\disappear";
                public const string entitySpriteSheet = "CompiledContent\\bin\\entitySpriteSheet";
                public const string equip = "CompiledContent\\bin\\equip";
                /// <summary>
                /// As at the top level, the value's capital F differs from the identifier, giving
                /// CompiledContent\bin\Font at run time.
                /// </summary>
                public const string font = "CompiledContent\\bin\\Font";
                public const string gaussianBlur = "CompiledContent\\bin\\GaussianBlur";
                public const string gradient = "CompiledContent\\bin\\gradient";
                public const string greenpixel = "CompiledContent\\bin\\greenpixel";
                public const string grossplanet = "CompiledContent\\bin\\grossplanet";
                public const string mult = "CompiledContent\\bin\\mult";
                public const string pFTempestaFive = "CompiledContent\\bin\\PFTempestaFive";
                public const string planet = "CompiledContent\\bin\\planet";
                public const string stars = "CompiledContent\\bin\\stars";
                public const string stars1 = "CompiledContent\\bin\\stars1";
                public const string stars2 = "CompiledContent\\bin\\stars2";
                public const string star_crap_test = "CompiledContent\\bin\\star_crap_test";
                public const string test_dirt = "CompiledContent\\bin\\test_dirt";
                public const string tilesheet = "CompiledContent\\bin\\tilesheet";
                public const string uISpriteSheet = "CompiledContent\\bin\\UISpriteSheet";
                public const string watertest = "CompiledContent\\bin\\watertest";
                public const string water_anim_sheet = "CompiledContent\\bin\\water_anim_sheet";
                public const string water_test = "CompiledContent\\bin\\water_test";
                /// <summary>
                /// Bin.Audio.Music mirrors Content.Audio.Music entry for entry, with the same
                /// sixteen identifiers, and each value has CompiledContent\bin\ prefixed.
                /// </summary>
                public static class Audio {
                    public static class Music {
                        /// <summary>
                        /// Tracing the escapes, CompiledContent\\bin\\Audio\\Music\\advent time
                        /// yields CompiledContent\bin\Audio\Music\advent time. That puts four
                        /// folder levels before the item name.
                        /// </summary>
                        public const string adventtime = "CompiledContent\\bin\\Audio\\Music\\advent time";
                        public const string altai = "CompiledContent\\bin\\Audio\\Music\\Altai";
                        public const string babiesplaywithclouds = "CompiledContent\\bin\\Audio\\Music\\babies play with clouds";
                        public const string bloom = "CompiledContent\\bin\\Audio\\Music\\Bloom";
                        public const string c2012S1ISON = "CompiledContent\\bin\\Audio\\Music\\C2012-S1-ISON";
                        public const string defaultsettings = "CompiledContent\\bin\\Audio\\Music\\default settings";
                        public const string fallingleaves = "CompiledContent\\bin\\Audio\\Music\\falling leaves";
                        public const string indiansummer = "CompiledContent\\bin\\Audio\\Music\\Indian summer";
                        public const string landing = "CompiledContent\\bin\\Audio\\Music\\Landing";
                        public const string lostpast = "CompiledContent\\bin\\Audio\\Music\\lost past";
                        public const string migratorybirds = "CompiledContent\\bin\\Audio\\Music\\migratory birds";
                        public const string serenity = "CompiledContent\\bin\\Audio\\Music\\serenity";
                        public const string spaceESAtruckAlbertEinsteinburnedintheatmosphere = "CompiledContent\\bin\\Audio\\Music\\Space ESA truck - Albert Einstein burned in the atmosphere";
                        public const string stillinacircle = "CompiledContent\\bin\\Audio\\Music\\still in a circle";
                        public const string therewheretheEarthblendswiththesky = "CompiledContent\\bin\\Audio\\Music\\There, where the Earth blends with the sky";
                        public const string thing = "CompiledContent\\bin\\Audio\\Music\\thing";
                    }
                }
                /// <summary>
                /// Cursors, Decals, FX and Fonts have no counterpart outside Bin, so these items
                /// can only be named through their CompiledContent\bin\ paths.
                /// </summary>
                public static class Cursors {
                    public const string agisCursor = "CompiledContent\\bin\\Cursors\\agisCursor";
                    public const string cursor_default = "CompiledContent\\bin\\Cursors\\cursor_default";
                    public const string cursor_target = "CompiledContent\\bin\\Cursors\\cursor_target";
                    public const string dialogCursor = "CompiledContent\\bin\\Cursors\\dialogCursor";
                    public const string equipCursor = "CompiledContent\\bin\\Cursors\\equipCursor";
                    public const string openCursor = "CompiledContent\\bin\\Cursors\\openCursor";
                    public const string useCursor = "CompiledContent\\bin\\Cursors\\useCursor";
                }
                /// <summary>
                /// Decals holds a single constant, and its value places the item one folder below
                /// CompiledContent\bin.
                /// </summary>
                public static class Decals {
                    public const string eatitSpriteSheet = "CompiledContent\\bin\\Decals\\eatitSpriteSheet";
                }
                /// <summary>
                /// Identifiers here lower-case the first letter of the value, as in
                /// brightnessAndContrast for BrightnessAndContrast and hSCB for HSCB. The perlin
                /// entry keeps the value's own lower-case spelling.
                /// </summary>
                public static class FX {
                    public const string brightnessAndContrast = "CompiledContent\\bin\\FX\\BrightnessAndContrast";
                    public const string color = "CompiledContent\\bin\\FX\\Color";
                    public const string explosion = "CompiledContent\\bin\\FX\\Explosion";
                    public const string grayscale = "CompiledContent\\bin\\FX\\Grayscale";
                    public const string hologram = "CompiledContent\\bin\\FX\\Hologram";
                    public const string hologram2 = "CompiledContent\\bin\\FX\\Hologram2";
                    public const string hSCB = "CompiledContent\\bin\\FX\\HSCB";
                    public const string opticalCamo = "CompiledContent\\bin\\FX\\OpticalCamo";
                    public const string particleBlend = "CompiledContent\\bin\\FX\\ParticleBlend";
                    public const string perlin = "CompiledContent\\bin\\FX\\perlin";
                }
                public static class Fonts {
                    public const string basica = "CompiledContent\\bin\\Fonts\\basica";
                    /// <summary>
                    /// Hyphens in a value cannot appear in a C# identifier, so the identifier drops
                    /// them: PFTempesta5-12pt becomes pFTempesta512pt, and
                    /// PFTempesta7-12_Cleaned-Crisp becomes pFTempesta712_CleanedCrisp. Since
                    /// different values can reduce to the same identifier this way, a new font name
                    /// needs checking against the existing ones.
                    /// </summary>
                    public const string pFTempesta512pt = "CompiledContent\\bin\\Fonts\\PFTempesta5-12pt";
                    public const string pFTempesta710 = "CompiledContent\\bin\\Fonts\\PFTempesta7-10";
                    /// <summary>
                    /// Only hyphens are dropped and underscores are kept. This identifier therefore
                    /// differs from pFTempesta712_CleanedCrisp on the next line only by its Stroked
                    /// suffix.
                    /// </summary>
                    public const string pFTempesta712_CleanedCrispStroked = "CompiledContent\\bin\\Fonts\\PFTempesta7-12_Cleaned-Crisp-Stroked";
                    public const string pFTempesta712_CleanedCrisp = "CompiledContent\\bin\\Fonts\\PFTempesta7-12_Cleaned-Crisp";
                    public const string pFTempesta712_Cleaned = "CompiledContent\\bin\\Fonts\\PFTempesta7-12_Cleaned";
                    public const string pFTempesta76 = "CompiledContent\\bin\\Fonts\\PFTempesta7-6";
                    public const string pFTempesta7 = "CompiledContent\\bin\\Fonts\\PFTempesta7";
                    public const string pFTempesta7Bold = "CompiledContent\\bin\\Fonts\\PFTempesta7Bold";
                    public const string spriteFontLarge = "CompiledContent\\bin\\Fonts\\SpriteFontLarge";
                    public const string spriteFontLargeFullstroke = "CompiledContent\\bin\\Fonts\\SpriteFontLargeFullstroke";
                    public const string spriteFontMedium = "CompiledContent\\bin\\Fonts\\SpriteFontMedium";
                    /// <summary>
                    /// The identifier texture lower-cases the first letter of the value Texture,
                    /// following the same pattern as spriteFontLarge and the other entries in this
                    /// class.
                    /// </summary>
                    public const string texture = "CompiledContent\\bin\\Fonts\\Texture";
                }
            }
        }
    }
}
