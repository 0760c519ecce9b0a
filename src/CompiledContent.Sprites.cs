/*
 * Maps content assets to string constants that hold their relative paths, so callers name a
 * qualified member instead of typing a path. The nested static classes under Content follow the
 * folder layout, but each string is written out in full rather than built from its enclosing
 * classes. Moving a class therefore leaves its paths unchanged, and renaming a folder means
 * editing every string below it. Members under CompiledContent.Bin start with CompiledContent\bin,
 * while Cursors, Decals, FX and Fonts sit directly in Content and start at their own folder. There
 * are no methods and no shared state, and no order of use is required.
 */
namespace SignsOfLife
{
    internal partial class Content
    {
        public static partial class CompiledContent
        {
            public static partial class Bin
            {
                public static partial class ParticleEffects
                {
                    public static partial class Particles
                    {
                        /// <summary>
                        /// This is the deepest class in a chain of partial classes, so other
                        /// declarations of Particles or its parents can add sibling classes. Prefab
                        /// itself is not partial, so every member it has must be declared here. Its
                        /// paths spell the folders in lower case (particles\prefab) while the class
                        /// names are capitalised, so the path has to be read from the string, not
                        /// from the class names.
                        /// </summary>
                        public static class Prefab
                        {
                            /// <summary>
                            /// The five xenite_liquid constants run from 0 to 4 with no array or
                            /// list over them. Code that picks one by number must map each index to
                            /// its constant itself. For example, index 2 has to resolve to
                            /// xenite_liquid2 and its path ending in xenite_liquid2. Adding a sixth
                            /// entry changes nothing for such code until that mapping is extended
                            /// too.
                            /// </summary>
                            public const string xenite_liquid0 = @"CompiledContent\bin\ParticleEffects\particles\prefab\xenite_liquid0";
                            public const string xenite_liquid1 = @"CompiledContent\bin\ParticleEffects\particles\prefab\xenite_liquid1";
                            public const string xenite_liquid2 = @"CompiledContent\bin\ParticleEffects\particles\prefab\xenite_liquid2";
                            public const string xenite_liquid3 = @"CompiledContent\bin\ParticleEffects\particles\prefab\xenite_liquid3";
                            public const string xenite_liquid4 = @"CompiledContent\bin\ParticleEffects\particles\prefab\xenite_liquid4";
                        }
                    }
                }
                /// <summary>
                /// SpriteSheets is not partial, unlike its parent Bin, so new sprite sheet paths
                /// must be added in this body. These are const strings, which C# copies into the
                /// calling code when it is compiled. Any assembly that reads them keeps the old
                /// path until it is rebuilt after a change here. They can also serve as attribute
                /// arguments and switch case labels.
                /// </summary>
                public static class SpriteSheets
                {
                    // These are not within any deeper classes, they are at the root SpriteSheets
                    public const string _1024test = @"CompiledContent\bin\SpriteSheets\1024test";
                    /// <summary>
                    /// The constants come in pairs, one name with the Map suffix and one without,
                    /// and the two are separate values. Loading a sheet and its map takes two
                    /// lookups. The leading underscore on the _1024test identifiers exists only
                    /// because a C# name cannot begin with a digit; the path strings have no
                    /// underscore.
                    /// </summary>
                    public const string _1024testMap = @"CompiledContent\bin\SpriteSheets\1024testMap";
                    /// <summary>
                    /// The identifier starts in lower case while the path keeps CelestialObjects
                    /// capitalised. The same split holds for the effects, inventory and parallax
                    /// entries below. Identifier casing is no guide to the file name, so copy the
                    /// casing from the string when adding a path.
                    /// </summary>
                    public const string celestialObjects = @"CompiledContent\bin\SpriteSheets\CelestialObjects";
                    public const string celestialObjectsMap = @"CompiledContent\bin\SpriteSheets\CelestialObjectsMap";
                    public const string decalSpriteSheet = @"CompiledContent\bin\SpriteSheets\decalSpriteSheet";
                    public const string decalSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\decalSpriteSheetMap";
                    public const string dialogueSpriteSheet = @"CompiledContent\bin\SpriteSheets\dialogueSpriteSheet";
                    public const string dialogueSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\dialogueSpriteSheetMap";
                    public const string effectsSpriteSheet = @"CompiledContent\bin\SpriteSheets\EffectsSpriteSheet";
                    public const string effectsSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\EffectsSpriteSheetMap";
                    public const string fringeSpriteSheet = @"CompiledContent\bin\SpriteSheets\fringeSpriteSheet";
                    public const string fringeSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\fringeSpriteSheetMap";
                    public const string groundCoverSpriteSheet = @"CompiledContent\bin\SpriteSheets\groundCoverSpriteSheet";
                    public const string groundCoverSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\groundCoverSpriteSheetMap";
                    public const string hudSpriteSheet = @"CompiledContent\bin\SpriteSheets\hudSpriteSheet";
                    public const string hudSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\hudSpriteSheetMap";
                    public const string inventorySpriteSheet = @"CompiledContent\bin\SpriteSheets\InventorySpriteSheet";
                    public const string inventorySpriteSheetMap = @"CompiledContent\bin\SpriteSheets\InventorySpriteSheetMap";
                    public const string parallaxCloudSpriteSheet = @"CompiledContent\bin\SpriteSheets\ParallaxCloudSpriteSheet";
                    public const string parallaxCloudSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\ParallaxCloudSpriteSheetMap";
                    public const string parallaxSpriteSheet = @"CompiledContent\bin\SpriteSheets\ParallaxSpriteSheet";
                    public const string parallaxSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\ParallaxSpriteSheetMap";
                    /// <summary>
                    /// This path points to a single sheet in SpriteSheets\particles. It is a
                    /// different folder from ParticleEffects\particles\prefab used by the Prefab
                    /// class above, even though both classes and paths mention particles.
                    /// </summary>
                    public const string particles = @"CompiledContent\bin\SpriteSheets\particles";
                    public const string particlesMap = @"CompiledContent\bin\SpriteSheets\particlesMap";
                    public const string tileSpriteSheet = @"CompiledContent\bin\SpriteSheets\tileSpriteSheet";
                    public const string tileSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\tileSpriteSheetMap";
                    /// <summary>
                    /// Biomes adds one folder to the path, and every string repeats
                    /// SpriteSheets\Biomes in full. The pairs here use the same unsuffixed name and
                    /// Map suffix as the root entries. The bgDefaultTexture and treeTexture pairs
                    /// show that the base name may end in Texture instead of SpriteSheet.
                    /// </summary>
                    public static class Biomes
                    {
                        public const string asteroidForegroundObjects = @"CompiledContent\bin\SpriteSheets\Biomes\asteroidForegroundObjects";
                        public const string asteroidForegroundObjectsMap = @"CompiledContent\bin\SpriteSheets\Biomes\asteroidForegroundObjectsMap";
                        public const string bgDefaultTexture = @"CompiledContent\bin\SpriteSheets\Biomes\bgDefaultTexture";
                        public const string bgDefaultTextureMap = @"CompiledContent\bin\SpriteSheets\Biomes\bgDefaultTextureMap";
                        public const string bushSpriteSheet = @"CompiledContent\bin\SpriteSheets\Biomes\bushSpriteSheet";
                        public const string bushSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\Biomes\bushSpriteSheetMap";
                        public const string treeTexture = @"CompiledContent\bin\SpriteSheets\Biomes\treeTexture";
                        public const string treeTextureMap = @"CompiledContent\bin\SpriteSheets\Biomes\treeTextureMap";
                        /// <summary>
                        /// The asteroid and earthlike debris sheets are separate constants rather
                        /// than entries keyed by biome. Code that picks a backdrop by biome must
                        /// branch to the right constant itself, and a new biome needs both a new
                        /// constant pair here and a new branch there.
                        /// </summary>
                        public static class ParallaxBackground
                        {
                            public const string asteroidParallaxBackgroundDebris = @"CompiledContent\bin\SpriteSheets\Biomes\ParallaxBackground\asteroidParallaxBackgroundDebris";
                            public const string asteroidParallaxBackgroundDebrisMap = @"CompiledContent\bin\SpriteSheets\Biomes\ParallaxBackground\asteroidParallaxBackgroundDebrisMap";
                            public const string earthlikeParallaxBackgroundDebris = @"CompiledContent\bin\SpriteSheets\Biomes\ParallaxBackground\earthlikeParallaxBackgroundDebris";
                            public const string earthlikeParallaxBackgroundDebrisMap = @"CompiledContent\bin\SpriteSheets\Biomes\ParallaxBackground\earthlikeParallaxBackgroundDebrisMap";
                        }
                    }
                    /// <summary>
                    /// The first four creatures follow the sheet and Map pairing. volatileAnt
                    /// breaks the pattern with a Compiled and a Dict member instead. No single
                    /// suffix rule covers every creature, so each constant is named and used on its
                    /// own.
                    /// </summary>
                    public static class Creatures
                    {
                        public const string aiSpriteSheet = @"CompiledContent\bin\SpriteSheets\Creatures\aiSpriteSheet";
                        public const string aiSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\Creatures\aiSpriteSheetMap";
                        public const string antSpriteSheet = @"CompiledContent\bin\SpriteSheets\Creatures\antSpriteSheet";
                        public const string antSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\Creatures\antSpriteSheetMap";
                        public const string ant_larvaSpriteSheet = @"CompiledContent\bin\SpriteSheets\Creatures\ant_larvaSpriteSheet";
                        public const string ant_larvaSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\Creatures\ant_larvaSpriteSheetMap";
                        public const string crawlerSpriteSheet = @"CompiledContent\bin\SpriteSheets\Creatures\crawlerSpriteSheet";
                        public const string crawlerSpriteSheetMap = @"CompiledContent\bin\SpriteSheets\Creatures\crawlerSpriteSheetMap";
                        public const string volatileAntCompiled = @"CompiledContent\bin\SpriteSheets\Creatures\volatileAntCompiled";
                        public const string volatileAntDict = @"CompiledContent\bin\SpriteSheets\Creatures\volatileAntDict";
                    }
                    /// <summary>
                    /// This class has the same simple name as Sprites.Gumps further down, but the
                    /// two lead to different folders. A using static directive for both, or an
                    /// unqualified Gumps, is ambiguous, so references should go through
                    /// SpriteSheets.Gumps or Sprites.Gumps.
                    /// </summary>
                    public static class Gumps
                    {
                        /// <summary>
                        /// Most gumps here pair a Compiled member with a Dict member.
                        /// gump_refinement_smelt, xenite_artifact and xenoidRefinery pair Compiled
                        /// with Map instead. The partner of a Compiled entry has to be looked up
                        /// rather than inferred from its suffix.
                        /// </summary>
                        public const string gump_craftingCompiled = @"CompiledContent\bin\SpriteSheets\Gumps\gump_craftingCompiled";
                        public const string gump_craftingDict = @"CompiledContent\bin\SpriteSheets\Gumps\gump_craftingDict";
                        public const string gump_generic_power_socketCompiled = @"CompiledContent\bin\SpriteSheets\Gumps\gump_generic_power_socketCompiled";
                        public const string gump_generic_power_socketDict = @"CompiledContent\bin\SpriteSheets\Gumps\gump_generic_power_socketDict";
                        public const string gump_refinement_bakeCompiled = @"CompiledContent\bin\SpriteSheets\Gumps\gump_refinement_bakeCompiled";
                        public const string gump_refinement_bakeDict = @"CompiledContent\bin\SpriteSheets\Gumps\gump_refinement_bakeDict";
                        public const string gump_refinement_smeltCompiled = @"CompiledContent\bin\SpriteSheets\Gumps\gump_refinement_smeltCompiled";
                        public const string gump_refinement_smeltMap = @"CompiledContent\bin\SpriteSheets\Gumps\gump_refinement_smeltMap";
                        public const string xenite_artifactCompiled = @"CompiledContent\bin\SpriteSheets\Gumps\xenite_artifactCompiled";
                        public const string xenite_artifactMap = @"CompiledContent\bin\SpriteSheets\Gumps\xenite_artifactMap";
                        /// <summary>
                        /// Unlike its neighbours, this map keeps Compiled in its name before the
                        /// Map suffix (xenoidLocationMarkerCompiledMap). Stripping Compiled from
                        /// the sheet name and appending Map would not reach this entry.
                        /// </summary>
                        public const string xenoidLocationMarkerCompiled = @"CompiledContent\bin\SpriteSheets\Gumps\xenoidLocationMarkerCompiled";
                        public const string xenoidLocationMarkerCompiledMap = @"CompiledContent\bin\SpriteSheets\Gumps\xenoidLocationMarkerCompiledMap";
                        public const string xenoidRefineryCompiled = @"CompiledContent\bin\SpriteSheets\Gumps\xenoidRefineryCompiled";
                        public const string xenoidRefineryMap = @"CompiledContent\bin\SpriteSheets\Gumps\xenoidRefineryMap";
                    }
                }
                /// <summary>
                /// Sprites holds single images rather than sheet and map pairs, so each constant
                /// stands alone. It is another non-partial class nested in Bin, and its subclasses
                /// follow the folders under CompiledContent\bin\Sprites.
                /// </summary>
                public static class Sprites
                {
                    // Root directory in Sprites contains the following files.
                    public const string blackSquare = @"CompiledContent\bin\Sprites\blackSquare";
                    public const string check = @"CompiledContent\bin\Sprites\check";
                    public const string checkHolo = @"CompiledContent\bin\Sprites\checkHolo";
                    public const string chestHover = @"CompiledContent\bin\Sprites\chestHover";
                    public const string circle = @"CompiledContent\bin\Sprites\circle";
                    public const string credits = @"CompiledContent\bin\Sprites\credits";
                    public const string energyShotgunBeam = @"CompiledContent\bin\Sprites\energyShotgunBeam";
                    public const string eyeGlow = @"CompiledContent\bin\Sprites\eyeGlow";
                    public const string fade = @"CompiledContent\bin\Sprites\fade";
                    public const string fadecircle = @"CompiledContent\bin\Sprites\fadecircle";
                    public const string logoStamp = @"CompiledContent\bin\Sprites\logoStamp";
                    public const string logotest = @"CompiledContent\bin\Sprites\logotest";
                    public const string newTargetSprite = @"CompiledContent\bin\Sprites\newTargetSprite";
                    public const string podHoloBeam = @"CompiledContent\bin\Sprites\podHoloBeam";
                    /// <summary>
                    /// The identifier lowercases only the first letter of SOL_Logo, giving
                    /// sOL_Logo. The path keeps the original capitals, so the file name should be
                    /// taken from the string.
                    /// </summary>
                    public const string sOL_Logo = @"CompiledContent\bin\Sprites\SOL_Logo";
                    public const string star = @"CompiledContent\bin\Sprites\star";
                    public const string titlecrawl = @"CompiledContent\bin\Sprites\titlecrawl";
                    public const string visibileCollisionThing = @"CompiledContent\bin\Sprites\visibileCollisionThing";
                    public const string whiteCircleFade = @"CompiledContent\bin\Sprites\whiteCircleFade";
                    public const string whiteSquare = @"CompiledContent\bin\Sprites\whiteSquare";
                    public const string whiteTriangle = @"CompiledContent\bin\Sprites\whiteTriangle";
                    public const string whiteTriangleFade = @"CompiledContent\bin\Sprites\whiteTriangleFade";
                    public const string woodland_foliage_mask = @"CompiledContent\bin\Sprites\woodland_foliage_mask";
                    public const string xHolo = @"CompiledContent\bin\Sprites\xHolo";
                    /// <summary>
                    /// BGTest holds four background images, each path repeating Sprites\BGTest.
                    /// hill and hill_1 are distinct files, and nothing here links them as a
                    /// sequence.
                    /// </summary>
                    public static class BGTest
                    {
                        public const string asteroid_0 = @"CompiledContent\bin\Sprites\BGTest\asteroid_0";
                        public const string hill = @"CompiledContent\bin\Sprites\BGTest\hill";
                        public const string hill_1 = @"CompiledContent\bin\Sprites\BGTest\hill_1";
                        public const string mountain = @"CompiledContent\bin\Sprites\BGTest\mountain";
                    }
                    /// <summary>
                    /// This class is named Background and contains a constant named background.
                    /// That compiles only because the case differs: C# forbids a member named
                    /// exactly like its enclosing type. Renaming the constant to Background would
                    /// fail to build.
                    /// </summary>
                    public static class Background
                    {
                        public const string background = @"CompiledContent\bin\Sprites\Background\background";
                        public const string boundingbox = @"CompiledContent\bin\Sprites\Background\boundingbox";
                        public const string day_stars_new_cropped = @"CompiledContent\bin\Sprites\Background\day_stars_new_cropped";
                        /// <summary>
                        /// genericGrass0 and genericHill0 point to files whose names start with
                        /// capitals (GenericGrass0, GenericHill0). The trailing 0 is part of the
                        /// file name and does not index any collection here.
                        /// </summary>
                        public const string genericGrass0 = @"CompiledContent\bin\Sprites\Background\GenericGrass0";
                        public const string genericHill0 = @"CompiledContent\bin\Sprites\Background\GenericHill0";
                        public const string stars_new_cropped = @"CompiledContent\bin\Sprites\Background\stars_new_cropped";
                    }
                    /// <summary>
                    /// Seven names in this class also exist in Sprites.Gumps:
                    /// gump_backpack_sidepouch, gump_crafting, gump_crafting_old, gump_datapad,
                    /// gump_equipment, gump_refinement_smelt and xenite_artifact_gumpWIP. The
                    /// matching members point to different folders, ContainerGumps and Gumps.
                    /// Choose the enclosing class deliberately, because the wrong one still
                    /// compiles and loads the other file.
                    /// </summary>
                    public static class ContainerGumps
                    {
                        public const string gump_backpack = @"CompiledContent\bin\Sprites\ContainerGumps\gump_backpack";
                        public const string gump_backpack_sidepouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_backpack_sidepouch";
                        public const string gump_cargohold = @"CompiledContent\bin\Sprites\ContainerGumps\gump_cargohold";
                        public const string gump_chessboard = @"CompiledContent\bin\Sprites\ContainerGumps\gump_chessboard";
                        public const string gump_clam = @"CompiledContent\bin\Sprites\ContainerGumps\gump_clam";
                        public const string gump_crafting = @"CompiledContent\bin\Sprites\ContainerGumps\gump_crafting";
                        public const string gump_crafting_old = @"CompiledContent\bin\Sprites\ContainerGumps\gump_crafting_old";
                        public const string gump_crate_wood_large = @"CompiledContent\bin\Sprites\ContainerGumps\gump_crate_wood_large";
                        public const string gump_crate_wood_small = @"CompiledContent\bin\Sprites\ContainerGumps\gump_crate_wood_small";
                        public const string gump_datapad = @"CompiledContent\bin\Sprites\ContainerGumps\gump_datapad";
                        public const string gump_dogpack = @"CompiledContent\bin\Sprites\ContainerGumps\gump_dogpack";
                        public const string gump_duglette_pouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_duglette_pouch";
                        public const string gump_equipment = @"CompiledContent\bin\Sprites\ContainerGumps\gump_equipment";
                        public const string gump_excavator_pouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_excavator_pouch";
                        public const string gump_forager_pouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_forager_pouch";
                        public const string gump_geode = @"CompiledContent\bin\Sprites\ContainerGumps\gump_geode";
                        public const string gump_gold_footlocker = @"CompiledContent\bin\Sprites\ContainerGumps\gump_gold_footlocker";
                        public const string gump_hunter_pouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_hunter_pouch";
                        public const string gump_lazy_hue_shifted_space_footlocker = @"CompiledContent\bin\Sprites\ContainerGumps\gump_lazy_hue_shifted_space_footlocker";
                        public const string gump_leather_bag = @"CompiledContent\bin\Sprites\ContainerGumps\gump_leather_bag";
                        public const string gump_leather_pouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_leather_pouch";
                        public const string gump_metal_footlocker = @"CompiledContent\bin\Sprites\ContainerGumps\gump_metal_footlocker";
                        public const string gump_paper_bag = @"CompiledContent\bin\Sprites\ContainerGumps\gump_paper_bag";
                        public const string gump_pumpkin_bucket = @"CompiledContent\bin\Sprites\ContainerGumps\gump_pumpkin_bucket";
                        public const string gump_refinement_smelt = @"CompiledContent\bin\Sprites\ContainerGumps\gump_refinement_smelt";
                        public const string gump_satchel = @"CompiledContent\bin\Sprites\ContainerGumps\gump_satchel";
                        /// <summary>
                        /// gump_small_tech_footlocker and small_tech_footlocker further down are
                        /// two separate constants in the same folder with different file names.
                        /// Dropping the gump_ prefix reaches the other file, not this one.
                        /// </summary>
                        public const string gump_small_tech_footlocker = @"CompiledContent\bin\Sprites\ContainerGumps\gump_small_tech_footlocker";
                        public const string gump_space_lockbox = @"CompiledContent\bin\Sprites\ContainerGumps\gump_space_lockbox";
                        public const string gump_tech_chest_blue = @"CompiledContent\bin\Sprites\ContainerGumps\gump_tech_chest_blue";
                        public const string gump_tech_crate_large = @"CompiledContent\bin\Sprites\ContainerGumps\gump_tech_crate_large";
                        public const string gump_tech_crate_small = @"CompiledContent\bin\Sprites\ContainerGumps\gump_tech_crate_small";
                        public const string gump_tech_drawer = @"CompiledContent\bin\Sprites\ContainerGumps\gump_tech_drawer";
                        public const string gump_tech_pouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_tech_pouch";
                        public const string gump_toilet_tech = @"CompiledContent\bin\Sprites\ContainerGumps\gump_toilet_tech";
                        public const string gump_woodbarrel = @"CompiledContent\bin\Sprites\ContainerGumps\gump_woodbarrel";
                        public const string gump_wooden_footlocker = @"CompiledContent\bin\Sprites\ContainerGumps\gump_wooden_footlocker";
                        public const string gump_worktable = @"CompiledContent\bin\Sprites\ContainerGumps\gump_worktable";
                        public const string gump_xenocloth_bag = @"CompiledContent\bin\Sprites\ContainerGumps\gump_xenocloth_bag";
                        public const string gump_xenocloth_pouch = @"CompiledContent\bin\Sprites\ContainerGumps\gump_xenocloth_pouch";
                        public const string gump_xenostone_barrel = @"CompiledContent\bin\Sprites\ContainerGumps\gump_xenostone_barrel";
                        public const string gump_xenostone_footlocker = @"CompiledContent\bin\Sprites\ContainerGumps\gump_xenostone_footlocker";
                        public const string gump_xenostone_generic = @"CompiledContent\bin\Sprites\ContainerGumps\gump_xenostone_generic";
                        public const string gump_xenostone_small_container = @"CompiledContent\bin\Sprites\ContainerGumps\gump_xenostone_small_container";
                        public const string gump_xenostone_wall_compartment = @"CompiledContent\bin\Sprites\ContainerGumps\gump_xenostone_wall_compartment";
                        public const string small_tech_footlocker = @"CompiledContent\bin\Sprites\ContainerGumps\small_tech_footlocker";
                        public const string xenite_artifact_gump = @"CompiledContent\bin\Sprites\ContainerGumps\xenite_artifact_gump";
                        public const string xenite_artifact_gumpWIP = @"CompiledContent\bin\Sprites\ContainerGumps\xenite_artifact_gumpWIP";
                    }
                    /// <summary>
                    /// All eight display frames share the wall_display_frame_ prefix followed by a
                    /// room word. They are individual constants, so a lookup by room name must map
                    /// each word to its member explicitly.
                    /// </summary>
                    public static class Displays
                    {
                        public const string wall_display_frame_barracks = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_barracks";
                        public const string wall_display_frame_comm = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_comm";
                        public const string wall_display_frame_engineering = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_engineering";
                        public const string wall_display_frame_maintenance = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_maintenance";
                        public const string wall_display_frame_medbay = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_medbay";
                        public const string wall_display_frame_mess = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_mess";
                        public const string wall_display_frame_suggestions = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_suggestions";
                        public const string wall_display_frame_supplies = @"CompiledContent\bin\Sprites\Displays\wall_display_frame_supplies";
                    }
                    /// <summary>
                    /// Alongside the seven names it shares with ContainerGumps, this class holds
                    /// variants with _new and _old suffixes. gump_build and gump_build_new, for
                    /// example, are separate files, and callers choose which one to load by naming
                    /// the constant.
                    /// </summary>
                    public static class Gumps
                    {
                        public const string crafting_menu_bigbuttons = @"CompiledContent\bin\Sprites\Gumps\crafting_menu_bigbuttons";
                        public const string gump_backpack_sidepouch = @"CompiledContent\bin\Sprites\Gumps\gump_backpack_sidepouch";
                        public const string gump_build = @"CompiledContent\bin\Sprites\Gumps\gump_build";
                        public const string gump_build_new = @"CompiledContent\bin\Sprites\Gumps\gump_build_new";
                        public const string gump_crafting = @"CompiledContent\bin\Sprites\Gumps\gump_crafting";
                        public const string gump_crafting_new = @"CompiledContent\bin\Sprites\Gumps\gump_crafting_new";
                        public const string gump_crafting_old = @"CompiledContent\bin\Sprites\Gumps\gump_crafting_old";
                        public const string gump_datapad = @"CompiledContent\bin\Sprites\Gumps\gump_datapad";
                        public const string gump_equipment = @"CompiledContent\bin\Sprites\Gumps\gump_equipment";
                        public const string gump_equipment_old = @"CompiledContent\bin\Sprites\Gumps\gump_equipment_old";
                        public const string gump_generic_power_socket = @"CompiledContent\bin\Sprites\Gumps\gump_generic_power_socket";
                        public const string gump_meg_tool = @"CompiledContent\bin\Sprites\Gumps\gump_meg_tool";
                        public const string gump_refinement_bake = @"CompiledContent\bin\Sprites\Gumps\gump_refinement_bake";
                        public const string gump_refinement_smelt = @"CompiledContent\bin\Sprites\Gumps\gump_refinement_smelt";
                        public const string gump_rune = @"CompiledContent\bin\Sprites\Gumps\gump_rune";
                        public const string gump_runeWIP_overlay = @"CompiledContent\bin\Sprites\Gumps\gump_runeWIP_overlay";
                        public const string gump_steel_miniturret_buttontest = @"CompiledContent\bin\Sprites\Gumps\gump_steel_miniturret_buttontest";
                        /// <summary>
                        /// This is the variant of the constant just above with _withoutbattery
                        /// added to its name. The two point to separate files in the Gumps folder,
                        /// and choosing between them is up to the caller.
                        /// </summary>
                        public const string gump_steel_miniturret_buttontest_withoutbattery = @"CompiledContent\bin\Sprites\Gumps\gump_steel_miniturret_buttontest_withoutbattery";
                        public const string largemap_placeholder = @"CompiledContent\bin\Sprites\Gumps\largemap_placeholder";
                        public const string minimap_overlay = @"CompiledContent\bin\Sprites\Gumps\minimap_overlay";
                        public const string minimap_underlay = @"CompiledContent\bin\Sprites\Gumps\minimap_underlay";
                        public const string xenite_artifact_gumpWIP = @"CompiledContent\bin\Sprites\Gumps\xenite_artifact_gumpWIP";
                        public const string xenite_refinery_gumpWIP = @"CompiledContent\bin\Sprites\Gumps\xenite_refinery_gumpWIP";
                    }
                    /// <summary>
                    /// ScreenEffects holds a single constant, whose path ends in
                    /// Sprites\ScreenEffects\phys_damage.
                    /// </summary>
                    public static class ScreenEffects
                    {
                        public const string phys_damage = @"CompiledContent\bin\Sprites\ScreenEffects\phys_damage";
                    }
                }
            }
        }

        /// <summary>
        /// Cursors is declared in Content after CompiledContent has closed, so its full name is
        /// Content.Cursors. Its paths begin at Cursors without the CompiledContent\bin prefix used
        /// above. The same holds for Decals, FX and Fonts, so the two roots must not be mixed when
        /// adding entries.
        /// </summary>
        public static class Cursors
        {
            public const string agisCursor = @"Cursors\agisCursor";
            public const string cursor_default = @"Cursors\cursor_default";
            public const string cursor_target = @"Cursors\cursor_target";
            public const string dialogCursor = @"Cursors\dialogCursor";
            public const string equipCursor = @"Cursors\equipCursor";
            public const string openCursor = @"Cursors\openCursor";
            public const string useCursor = @"Cursors\useCursor";
        }

        public static class Decals
        {
            /// <summary>
            /// Decals holds one path, which ends in SpriteSheet but sits under Decals rather than
            /// under CompiledContent\bin\SpriteSheets. It is not paired with a Map entry.
            /// </summary>
            public const string eatitSpriteSheet = @"Decals\eatitSpriteSheet";
        }
        /// <summary>
        /// Each identifier here lowercases the first letter of a capitalised file name, such as
        /// Explosion becoming explosion. perlin is lower case in both the identifier and the path.
        /// </summary>
        public static class FX
        {
            public const string brightnessAndContrast = @"FX\BrightnessAndContrast";
            public const string color = @"FX\Color";
            public const string explosion = @"FX\Explosion";
            public const string grayscale = @"FX\Grayscale";
            public const string hologram = @"FX\Hologram";
            public const string hologram2 = @"FX\Hologram2";
            /// <summary>
            /// The identifier hSCB lowercases only the first letter, while the path keeps HSCB in
            /// capitals. This is the same first-letter rule as elsewhere, applied to an all-capital
            /// file name.
            /// </summary>
            public const string hSCB = @"FX\HSCB";
            public const string opticalCamo = @"FX\OpticalCamo";
            public const string particleBlend = @"FX\ParticleBlend";
            public const string perlin = @"FX\perlin";
        }

        /// <summary>
        /// Font file names contain hyphens, which C# identifiers cannot hold. The identifiers drop
        /// them and glue the parts together, so a name cannot be turned back into its path without
        /// reading the string.
        /// </summary>
        public static class Fonts
        {
            public const string basica = @"Fonts\basica";
            /// <summary>
            /// Dropping the hyphen from PFTempesta5-12pt and lowercasing the first letter gives
            /// pFTempesta512pt. As a result, an identifier alone does not show where one number
            /// ends and the next begins.
            /// </summary>
            public const string pFTempesta512pt = @"Fonts\PFTempesta5-12pt";
            public const string pFTempesta710 = @"Fonts\PFTempesta7-10";
            /// <summary>
            /// In PFTempesta7-12_Cleaned-Crisp-Stroked, the hyphen between 7 and 12 is dropped
            /// while the later hyphens become underscores. That yields
            /// pFTempesta712_CleanedCrispStroked, so the two hyphen positions are treated
            /// differently in the same name.
            /// </summary>
            public const string pFTempesta712_CleanedCrispStroked = @"Fonts\PFTempesta7-12_Cleaned-Crisp-Stroked";
            public const string pFTempesta712_CleanedCrisp = @"Fonts\PFTempesta7-12_Cleaned-Crisp";
            public const string pFTempesta712_Cleaned = @"Fonts\PFTempesta7-12_Cleaned";
            public const string pFTempesta76 = @"Fonts\PFTempesta7-6";
            public const string pFTempesta7 = @"Fonts\PFTempesta7";
            public const string pFTempesta7Bold = @"Fonts\PFTempesta7Bold";
            public const string spriteFontLarge = @"Fonts\SpriteFontLarge";
            public const string spriteFontLargeFullstroke = @"Fonts\SpriteFontLargeFullstroke";
            public const string spriteFontMedium = @"Fonts\SpriteFontMedium";
            /// <summary>
            /// This constant is named texture but lives in Fonts, and its path is Fonts\Texture.
            /// Nothing here marks it as a font or as an image, so callers must know which kind of
            /// asset they are loading.
            /// </summary>
            public const string texture = @"Fonts\Texture";
        }
    }
}
