/*
 * Gives fixed asset paths for sprite sheets and particle textures, nested in static classes that
 * follow the folder layout, so callers write a member such as
 * Content.ParticleEffects.Particles.smoke instead of a raw path. Each value is a compile-time
 * const string: a folder prefix plus a file name with no extension. Most sprite sheets come in
 * pairs, the second of which ends in Map. Nothing here holds state or runs at load time; each
 * constant is only a name for text that must match an asset's relative path character for
 * character.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife
{
    partial class Content
    {

        public static partial class SpriteSheets
        {
            /// <summary>
            /// C# identifiers cannot start with a digit, so a file name that does, such as
            /// 1024test, gets a leading underscore in the identifier while the string keeps the
            /// real name. Every value is a verbatim @"" literal, so each backslash stays a plain
            /// path separator instead of starting an escape sequence.
            /// </summary>
            public const string _1024test = @"SpriteSheets\1024test";
            /// <summary>
            /// The sheet name and its Map name follow one rule: the second is the first with Map
            /// appended, in both the identifier and the path. For example, _1024test pairs with
            /// _1024testMap, and "SpriteSheets\1024test" pairs with "SpriteSheets\1024testMap".
            /// Code that needs both halves of a pair can pick them by that shared stem.
            /// </summary>
            public const string _1024testMap = @"SpriteSheets\1024testMap";
            /// <summary>
            /// The identifier starts lowercase but the path keeps the file's capital C
            /// ("CelestialObjects"). The identifier is the file name with its first letter lowered,
            /// so the string, not the member name, is what must match the asset. A lookup that
            /// compares case-sensitively needs the exact casing shown in the value.
            /// </summary>
            public const string celestialObjects = @"SpriteSheets\CelestialObjects";
            public const string celestialObjectsMap = @"SpriteSheets\CelestialObjectsMap";
            /// <summary>
            /// Because these are const fields, the compiler copies each string into every call site
            /// that reads it. After changing a value, rebuild every assembly that references it, or
            /// those assemblies keep the old path.
            /// </summary>
            public const string decalSpriteSheet = @"SpriteSheets\decalSpriteSheet";
            public const string decalSpriteSheetMap = @"SpriteSheets\decalSpriteSheetMap";
            public const string dialogueSpriteSheet = @"SpriteSheets\dialogueSpriteSheet";
            public const string dialogueSpriteSheetMap = @"SpriteSheets\dialogueSpriteSheetMap";
            /// <summary>
            /// This is another case where the path is capitalized ("EffectsSpriteSheet") while the
            /// identifier is not. The same holds for the Map partner on the next line.
            /// </summary>
            public const string effectsSpriteSheet = @"SpriteSheets\EffectsSpriteSheet";
            public const string effectsSpriteSheetMap = @"SpriteSheets\EffectsSpriteSheetMap";
            /// <summary>
            /// Verbatim matters here: in an ordinary string, "SpriteSheets\fringeSpriteSheet" would
            /// turn \f into a form-feed character, and the path would quietly stop matching the
            /// file.
            /// </summary>
            public const string fringeSpriteSheet = @"SpriteSheets\fringeSpriteSheet";
            public const string fringeSpriteSheetMap = @"SpriteSheets\fringeSpriteSheetMap";
            public const string groundCoverSpriteSheet = @"SpriteSheets\groundCoverSpriteSheet";
            public const string groundCoverSpriteSheetMap = @"SpriteSheets\groundCoverSpriteSheetMap";
            public const string hudSpriteSheet = @"SpriteSheets\hudSpriteSheet";
            public const string hudSpriteSheetMap = @"SpriteSheets\hudSpriteSheetMap";
            public const string inventorySpriteSheet = @"SpriteSheets\InventorySpriteSheet";
            public const string inventorySpriteSheetMap = @"SpriteSheets\InventorySpriteSheetMap";
            /// <summary>
            /// Two parallax sheets sit side by side: this one, with Cloud in its name, and the
            /// plain parallax sheet two lines down. Both paths are capitalized. Each has its own
            /// Map partner, so four constants cover the two sheets.
            /// </summary>
            public const string parallaxCloudSpriteSheet = @"SpriteSheets\ParallaxCloudSpriteSheet";
            public const string parallaxCloudSpriteSheetMap = @"SpriteSheets\ParallaxCloudSpriteSheetMap";
            public const string parallaxSpriteSheet = @"SpriteSheets\ParallaxSpriteSheet";
            public const string parallaxSpriteSheetMap = @"SpriteSheets\ParallaxSpriteSheetMap";
            /// <summary>
            /// This single sheet lives in SpriteSheets and is a different asset from the
            /// per-texture files under ParticleEffects\particles further down.
            /// Content.SpriteSheets.particles is a string, while Content.ParticleEffects.Particles
            /// is a class, so the two can't be mixed up at compile time.
            /// </summary>
            public const string particles = @"SpriteSheets\particles";
            public const string particlesMap = @"SpriteSheets\particlesMap";
            /// <summary>
            /// Without the @ prefix, "\tileSpriteSheet" would begin with a tab escape (\t), giving
            /// a path with a tab character in place of the separator and the letter t.
            /// </summary>
            public const string tileSpriteSheet = @"SpriteSheets\tileSpriteSheet";
            public const string tileSpriteSheetMap = @"SpriteSheets\tileSpriteSheetMap";
            /// <summary>
            /// This nested class adds one path level: each value here starts with
            /// "SpriteSheets\Biomes\", and callers reach it as Content.SpriteSheets.Biomes.member.
            /// The class nesting and the folder nesting stay in step, so the class chain shows
            /// where to find each file.
            /// </summary>
            public static class Biomes
            {
                public const string asteroidForegroundObjects = @"SpriteSheets\Biomes\asteroidForegroundObjects";
                public const string asteroidForegroundObjectsMap = @"SpriteSheets\Biomes\asteroidForegroundObjectsMap";
                /// <summary>
                /// Here the escape problem would be silent: in a non-verbatim string,
                /// "\bgDefaultTexture" would read \b as a backspace character, so the value would
                /// still compile but would name a different path.
                /// </summary>
                public const string bgDefaultTexture = @"SpriteSheets\Biomes\bgDefaultTexture";
                public const string bgDefaultTextureMap = @"SpriteSheets\Biomes\bgDefaultTextureMap";
                public const string bushSpriteSheet = @"SpriteSheets\Biomes\bushSpriteSheet";
                public const string bushSpriteSheetMap = @"SpriteSheets\Biomes\bushSpriteSheetMap";
                /// <summary>
                /// Like tileSpriteSheet, this path has a backslash followed by t ("\treeTexture"),
                /// which only the verbatim literal keeps as two characters instead of a tab.
                /// </summary>
                public const string treeTexture = @"SpriteSheets\Biomes\treeTexture";
                public const string treeTextureMap = @"SpriteSheets\Biomes\treeTextureMap";
                /// <summary>
                /// This is the third level of nesting, so the prefix becomes
                /// "SpriteSheets\Biomes\ParallaxBackground\". Its members come in two biome
                /// variants, asteroid and earthlike, each a debris sheet with a Map partner, and
                /// the Map rule from the top-level sheets holds here as well.
                /// </summary>
                public static class ParallaxBackground
                {
                    /// <summary>
                    /// The identifier and the file name are the same here, since the file already
                    /// starts lowercase. The Map partner on the next line shares the whole stem.
                    /// </summary>
                    public const string asteroidParallaxBackgroundDebris = @"SpriteSheets\Biomes\ParallaxBackground\asteroidParallaxBackgroundDebris";
                    public const string asteroidParallaxBackgroundDebrisMap = @"SpriteSheets\Biomes\ParallaxBackground\asteroidParallaxBackgroundDebrisMap";
                    public const string earthlikeParallaxBackgroundDebris = @"SpriteSheets\Biomes\ParallaxBackground\earthlikeParallaxBackgroundDebris";
                    public const string earthlikeParallaxBackgroundDebrisMap = @"SpriteSheets\Biomes\ParallaxBackground\earthlikeParallaxBackgroundDebrisMap";
                }
            }
            /// <summary>
            /// Each path here begins with "SpriteSheets\Creatures\". Most entries follow the
            /// sheet-plus-Map pairing; the last pair in the class differs.
            /// </summary>
            public static class Creatures
            {
                public const string aiSpriteSheet = @"SpriteSheets\Creatures\aiSpriteSheet";
                public const string aiSpriteSheetMap = @"SpriteSheets\Creatures\aiSpriteSheetMap";
                public const string antSpriteSheet = @"SpriteSheets\Creatures\antSpriteSheet";
                public const string antSpriteSheetMap = @"SpriteSheets\Creatures\antSpriteSheetMap";
                /// <summary>
                /// Underscores in file names carry over unchanged into identifiers. Only characters
                /// that C# forbids in a name (spaces, hyphens, a leading digit) are removed or
                /// prefixed.
                /// </summary>
                public const string ant_larvaSpriteSheet = @"SpriteSheets\Creatures\ant_larvaSpriteSheet";
                public const string ant_larvaSpriteSheetMap = @"SpriteSheets\Creatures\ant_larvaSpriteSheetMap";
                public const string crawlerSpriteSheet = @"SpriteSheets\Creatures\crawlerSpriteSheet";
                public const string crawlerSpriteSheetMap = @"SpriteSheets\Creatures\crawlerSpriteSheetMap";
                /// <summary>
                /// This pair breaks the Map rule: the partner ends in Dict, not Map, and this one
                /// ends in Compiled. Appending Map to volatileAntCompiled gives a name that no
                /// constant here holds, so code that pairs sheets by stem must treat these two by
                /// name.
                /// </summary>
                public const string volatileAntCompiled = @"SpriteSheets\Creatures\volatileAntCompiled";
                public const string volatileAntDict = @"SpriteSheets\Creatures\volatileAntDict";
            }
        }
        public static partial class ParticleEffects
        {
            /// <summary>
            /// The class is named Particles, but its folder is lowercase "particles", so every
            /// value starts with "ParticleEffects\particles\". Each member names one texture file,
            /// not a sheet with a Map. Numbered families appear as separate fields, not as an
            /// array, so any code that picks one by index must build or list the names itself.
            /// </summary>
            public static class Particles
            {
                /// <summary>
                /// This is the particle-side case of the digit rule: the file 32circle becomes
                /// _32circle, and its aura variant on the next line follows the same prefix.
                /// </summary>
                public const string _32circle = @"ParticleEffects\particles\32circle";
                public const string _32circle_aura = @"ParticleEffects\particles\32circle_aura";
                public const string ant_body = @"ParticleEffects\particles\ant_body";
                public const string ant_goo = @"ParticleEffects\particles\ant_goo";
                public const string ant_goo_drip = @"ParticleEffects\particles\ant_goo_drip";
                public const string ant_head = @"ParticleEffects\particles\ant_head";
                public const string ant_hive_chunk = @"ParticleEffects\particles\ant_hive_chunk";
                public const string ant_humus_chunk = @"ParticleEffects\particles\ant_humus_chunk";
                public const string ant_mound_chunk = @"ParticleEffects\particles\ant_mound_chunk";
                public const string ant_nutrient = @"ParticleEffects\particles\ant_nutrient";
                public const string asteroid_chip = @"ParticleEffects\particles\asteroid_chip";
                public const string asteroid_chunk = @"ParticleEffects\particles\asteroid_chunk";
                /// <summary>
                /// The three wall chunks are numbered 0 to 2. For example, an index i from 0
                /// through 2 gives "asteroid_wall_chunk_" + i, which matches one of these three
                /// values. An index of 3 names no constant here.
                /// </summary>
                public const string asteroid_wall_chunk_0 = @"ParticleEffects\particles\asteroid_wall_chunk_0";
                public const string asteroid_wall_chunk_1 = @"ParticleEffects\particles\asteroid_wall_chunk_1";
                public const string asteroid_wall_chunk_2 = @"ParticleEffects\particles\asteroid_wall_chunk_2";
                /// <summary>
                /// The file name contains a space ("ball test"), which an identifier can't hold, so
                /// the member drops it and becomes balltest. This is one of the few places where
                /// identifier and file name differ by more than case.
                /// </summary>
                public const string balltest = @"ParticleEffects\particles\ball test";
                public const string bana_leaf = @"ParticleEffects\particles\bana_leaf";
                public const string basalt_chunk = @"ParticleEffects\particles\basalt_chunk";
                /// <summary>
                /// This wood series starts at 1, not 0: bb_wood_1 through bb_wood_4. Code that
                /// builds the name from a zero-based index i must use i + 1, because i = 0 would
                /// give "bb_wood_0", which matches none of these four values.
                /// </summary>
                public const string bb_wood_1 = @"ParticleEffects\particles\bb_wood_1";
                public const string bb_wood_2 = @"ParticleEffects\particles\bb_wood_2";
                public const string bb_wood_3 = @"ParticleEffects\particles\bb_wood_3";
                public const string bb_wood_4 = @"ParticleEffects\particles\bb_wood_4";
                /// <summary>
                /// The file is "Beam" with a capital B; the identifier lowers it to beam. The
                /// blurred variant on the next line follows the same rule.
                /// </summary>
                public const string beam = @"ParticleEffects\particles\Beam";
                public const string beamBlurred = @"ParticleEffects\particles\BeamBlurred";
                public const string beam_flash_large = @"ParticleEffects\particles\beam_flash_large";
                public const string bigsmoke = @"ParticleEffects\particles\bigsmoke";
                public const string bigsmoke2 = @"ParticleEffects\particles\bigsmoke2";
                public const string biofuel_gib = @"ParticleEffects\particles\biofuel_gib";
                /// <summary>
                /// The plain blood texture sits beside blood_1 to blood_3. An unnumbered file plus
                /// numbered ones means an index-built name covers only the numbered three, and the
                /// plain one must be picked by its own field.
                /// </summary>
                public const string blood = @"ParticleEffects\particles\blood";
                public const string blood_1 = @"ParticleEffects\particles\blood_1";
                public const string blood_2 = @"ParticleEffects\particles\blood_2";
                public const string blood_3 = @"ParticleEffects\particles\blood_3";
                public const string bloo_leaf = @"ParticleEffects\particles\bloo_leaf";
                public const string brick_chunk = @"ParticleEffects\particles\brick_chunk";
                public const string bronze_chunk_0 = @"ParticleEffects\particles\bronze_chunk_0";
                public const string bronze_chunk_1 = @"ParticleEffects\particles\bronze_chunk_1";
                public const string bronze_chunk_2 = @"ParticleEffects\particles\bronze_chunk_2";
                public const string bubble = @"ParticleEffects\particles\bubble";
                public const string build_line = @"ParticleEffects\particles\build_line";
                public const string build_line_2 = @"ParticleEffects\particles\build_line_2";
                public const string bush_leaf = @"ParticleEffects\particles\bush_leaf";
                public const string chaos_pillar0 = @"ParticleEffects\particles\chaos_pillar0";
                public const string chaotic_dynamo_DEV = @"ParticleEffects\particles\chaotic_dynamo_DEV";
                /// <summary>
                /// char is a C# keyword, so the identifier needs the @ escape: callers write
                /// Particles.@char. The @ is not part of the name and is absent from the path,
                /// which ends in plain "char".
                /// </summary>
                public const string @char = @"ParticleEffects\particles\char";
                public const string charge_particle = @"ParticleEffects\particles\charge_particle";
                public const string charge_particle_long = @"ParticleEffects\particles\charge_particle_long";
                public const string charge_particle_small = @"ParticleEffects\particles\charge_particle_small";
                public const string circle_aura = @"ParticleEffects\particles\circle_aura";
                public const string clay_chunk = @"ParticleEffects\particles\clay_chunk";
                /// <summary>
                /// The file is "Cloud001", capitalized; the identifier lowers only the first
                /// letter. Only 001 and the 003 on the next line are defined here, so the digits
                /// are part of the name, not a range to loop over.
                /// </summary>
                public const string cloud001 = @"ParticleEffects\particles\Cloud001";
                public const string cloud003 = @"ParticleEffects\particles\Cloud003";
                public const string cOrb = @"ParticleEffects\particles\cOrb";
                public const string crack_point = @"ParticleEffects\particles\crack_point";
                public const string crawler_medusa_blood0 = @"ParticleEffects\particles\crawler_medusa_blood0";
                public const string crawler_medusa_blood1 = @"ParticleEffects\particles\crawler_medusa_blood1";
                public const string crawler_medusa_guts0 = @"ParticleEffects\particles\crawler_medusa_guts0";
                public const string crawler_medusa_guts1 = @"ParticleEffects\particles\crawler_medusa_guts1";
                public const string crawler_plate_chip0 = @"ParticleEffects\particles\crawler_plate_chip0";
                public const string crawler_plate_chip1 = @"ParticleEffects\particles\crawler_plate_chip1";
                public const string crawler_spikeHazard_chip = @"ParticleEffects\particles\crawler_spikeHazard_chip";
                public const string crawler_spike_chip = @"ParticleEffects\particles\crawler_spike_chip";
                /// <summary>
                /// The file starts with uppercase DEV; lowering just the first letter gives the
                /// mixed-case identifier dEV_buff_mechington_engine. The next member follows the
                /// same rule. Inside a name, capitals stay as they are: chaotic_dynamo_DEV keeps
                /// DEV unchanged.
                /// </summary>
                public const string dEV_buff_mechington_engine = @"ParticleEffects\particles\DEV_buff_mechington_engine";
                public const string dEV_gravlift = @"ParticleEffects\particles\DEV_gravlift";
                public const string dirt = @"ParticleEffects\particles\dirt";
                public const string drip = @"ParticleEffects\particles\drip";
                public const string duglette_clay_chunk = @"ParticleEffects\particles\duglette_clay_chunk";
                /// <summary>
                /// Four arcs run 0 to 3. The purple variants a few lines down use a shorter stem,
                /// elec_purple, and run only 0 to 2, so the two sets can't share one index range.
                /// </summary>
                public const string electricity_arc0 = @"ParticleEffects\particles\electricity_arc0";
                public const string electricity_arc1 = @"ParticleEffects\particles\electricity_arc1";
                public const string electricity_arc2 = @"ParticleEffects\particles\electricity_arc2";
                public const string electricity_arc3 = @"ParticleEffects\particles\electricity_arc3";
                public const string elec_purple0 = @"ParticleEffects\particles\elec_purple0";
                public const string elec_purple1 = @"ParticleEffects\particles\elec_purple1";
                public const string elec_purple2 = @"ParticleEffects\particles\elec_purple2";
                public const string energy_flare = @"ParticleEffects\particles\energy_flare";
                public const string energy_spike = @"ParticleEffects\particles\energy_spike";
                public const string entropic = @"ParticleEffects\particles\entropic";
                public const string entropic2 = @"ParticleEffects\particles\entropic2";
                public const string entry_heat_1 = @"ParticleEffects\particles\entry_heat_1";
                public const string explosion_smoke_dirty = @"ParticleEffects\particles\explosion_smoke_dirty";
                public const string fabulous = @"ParticleEffects\particles\fabulous";
                public const string feather = @"ParticleEffects\particles\feather";
                public const string feather_black = @"ParticleEffects\particles\feather_black";
                public const string fire = @"ParticleEffects\particles\fire";
                public const string fireball = @"ParticleEffects\particles\fireball";
                /// <summary>
                /// These firework textures are told apart by color words, not numbers, so choosing
                /// one at random means listing them. The flash on the next line belongs with them
                /// by name only.
                /// </summary>
                public const string firework_blue = @"ParticleEffects\particles\firework_blue";
                public const string firework_flash = @"ParticleEffects\particles\firework_flash";
                public const string firework_green = @"ParticleEffects\particles\firework_green";
                public const string firework_red = @"ParticleEffects\particles\firework_red";
                public const string firework_yellow = @"ParticleEffects\particles\firework_yellow";
                public const string fire_streak = @"ParticleEffects\particles\fire_streak";
                public const string flame = @"ParticleEffects\particles\flame";
                public const string flamethrower_jet = @"ParticleEffects\particles\flamethrower_jet";
                public const string flamethrower_jet_small = @"ParticleEffects\particles\flamethrower_jet_small";
                public const string flamethrower_jet_small_2 = @"ParticleEffects\particles\flamethrower_jet_small_2";
                /// <summary>
                /// This series mixes forms: the first is flame_test with no digit, and the rest run
                /// flame_test2 to flame_test7. For example, n = 1 names the unnumbered field, while
                /// "flame_test" + n covers n from 2 through 7.
                /// </summary>
                public const string flame_test = @"ParticleEffects\particles\flame_test";
                public const string flame_test2 = @"ParticleEffects\particles\flame_test2";
                public const string flame_test3 = @"ParticleEffects\particles\flame_test3";
                public const string flame_test4 = @"ParticleEffects\particles\flame_test4";
                public const string flame_test5 = @"ParticleEffects\particles\flame_test5";
                public const string flame_test6 = @"ParticleEffects\particles\flame_test6";
                public const string flame_test7 = @"ParticleEffects\particles\flame_test7";
                public const string flare_star = @"ParticleEffects\particles\flare_star";
                public const string flash = @"ParticleEffects\particles\flash";
                public const string flash_arc = @"ParticleEffects\particles\flash_arc";
                public const string flash_arc_long = @"ParticleEffects\particles\flash_arc_long";
                public const string flash_arc_long_small = @"ParticleEffects\particles\flash_arc_long_small";
                public const string flora_chunk_green = @"ParticleEffects\particles\flora_chunk_green";
                public const string flora_chunk_red = @"ParticleEffects\particles\flora_chunk_red";
                public const string fluid_loogey = @"ParticleEffects\particles\fluid_loogey";
                public const string fluid_sphere = @"ParticleEffects\particles\fluid_sphere";
                public const string fluid_spray_1 = @"ParticleEffects\particles\fluid_spray_1";
                public const string fluid_spray_2 = @"ParticleEffects\particles\fluid_spray_2";
                public const string fluid_streak = @"ParticleEffects\particles\fluid_streak";
                public const string flyer_javelin_gib0 = @"ParticleEffects\particles\flyer_javelin_gib0";
                public const string flyer_javelin_gib1 = @"ParticleEffects\particles\flyer_javelin_gib1";
                public const string flyer_javelin_gib2 = @"ParticleEffects\particles\flyer_javelin_gib2";
                public const string frost = @"ParticleEffects\particles\frost";
                public const string frost2 = @"ParticleEffects\particles\frost2";
                public const string gas_yellow = @"ParticleEffects\particles\gas_yellow";
                public const string gate_center = @"ParticleEffects\particles\gate_center";
                public const string gate_centerFlip = @"ParticleEffects\particles\gate_centerFlip";
                public const string gate_core = @"ParticleEffects\particles\gate_core";
                public const string gate_edge = @"ParticleEffects\particles\gate_edge";
                /// <summary>
                /// The glass shards are numbered 1 to 4, one-based like bb_wood, so a zero-based
                /// index needs + 1 to reach glass_1.
                /// </summary>
                public const string glass_1 = @"ParticleEffects\particles\glass_1";
                public const string glass_2 = @"ParticleEffects\particles\glass_2";
                public const string glass_3 = @"ParticleEffects\particles\glass_3";
                public const string glass_4 = @"ParticleEffects\particles\glass_4";
                public const string goo = @"ParticleEffects\particles\goo";
                public const string granite = @"ParticleEffects\particles\granite";
                /// <summary>
                /// Grass runs grass_0 to grass_5, six files from zero. A random pick over this set
                /// uses a range of six values starting at 0.
                /// </summary>
                public const string grass_0 = @"ParticleEffects\particles\grass_0";
                public const string grass_1 = @"ParticleEffects\particles\grass_1";
                public const string grass_2 = @"ParticleEffects\particles\grass_2";
                public const string grass_3 = @"ParticleEffects\particles\grass_3";
                public const string grass_4 = @"ParticleEffects\particles\grass_4";
                public const string grass_5 = @"ParticleEffects\particles\grass_5";
                public const string gravLift_aura = @"ParticleEffects\particles\gravLift_aura";
                public const string gravLift_aura_long = @"ParticleEffects\particles\gravLift_aura_long";
                public const string grub_nectar = @"ParticleEffects\particles\grub_nectar";
                public const string health_cross = @"ParticleEffects\particles\health_cross";
                public const string heat = @"ParticleEffects\particles\heat";
                public const string heattest = @"ParticleEffects\particles\heattest";
                public const string hot_smoke = @"ParticleEffects\particles\hot_smoke";
                public const string ice_chunk_1 = @"ParticleEffects\particles\ice_chunk_1";
                public const string ice_spire = @"ParticleEffects\particles\ice_spire";
                public const string ice_spire0 = @"ParticleEffects\particles\ice_spire0";
                public const string ice_spire1 = @"ParticleEffects\particles\ice_spire1";
                public const string icy = @"ParticleEffects\particles\icy";
                public const string icy2 = @"ParticleEffects\particles\icy2";
                public const string ignite = @"ParticleEffects\particles\ignite";
                /// <summary>
                /// Three impact textures run 0 to 2. The impaler gib series just after uses the
                /// same zero-based range of three.
                /// </summary>
                public const string impact_0 = @"ParticleEffects\particles\impact_0";
                public const string impact_1 = @"ParticleEffects\particles\impact_1";
                public const string impact_2 = @"ParticleEffects\particles\impact_2";
                public const string impaler_gib_0 = @"ParticleEffects\particles\impaler_gib_0";
                public const string impaler_gib_1 = @"ParticleEffects\particles\impaler_gib_1";
                public const string impaler_gib_2 = @"ParticleEffects\particles\impaler_gib_2";
                public const string jetpack_ignition = @"ParticleEffects\particles\jetpack_ignition";
                public const string jiggly_leaf = @"ParticleEffects\particles\jiggly_leaf";
                public const string laser_particle = @"ParticleEffects\particles\laser_particle";
                public const string leaf1 = @"ParticleEffects\particles\leaf1";
                public const string leaf2 = @"ParticleEffects\particles\leaf2";
                public const string leaf_glowfruit = @"ParticleEffects\particles\leaf_glowfruit";
                public const string lens_flare0 = @"ParticleEffects\particles\lens_flare0";
                public const string limestone_chunk = @"ParticleEffects\particles\limestone_chunk";
                public const string marble_chunk = @"ParticleEffects\particles\marble_chunk";
                public const string mechington_egg_gib0 = @"ParticleEffects\particles\mechington_egg_gib0";
                public const string mechington_egg_gib1 = @"ParticleEffects\particles\mechington_egg_gib1";
                public const string meg_digger_emission = @"ParticleEffects\particles\meg_digger_emission";
                public const string meg_grabber_ring = @"ParticleEffects\particles\meg_grabber_ring";
                public const string mist = @"ParticleEffects\particles\mist";
                public const string mushroom_green = @"ParticleEffects\particles\mushroom_green";
                /// <summary>
                /// The file name has a space ("muzzle flash"), so the identifier is muzzleflash.
                /// The variations that follow are numbered 2 to 4 with no variation_1; the unspaced
                /// base file fills the first slot by name.
                /// </summary>
                public const string muzzleflash = @"ParticleEffects\particles\muzzle flash";
                public const string muzzleflash_variation_2 = @"ParticleEffects\particles\muzzleflash_variation_2";
                public const string muzzleflash_variation_3 = @"ParticleEffects\particles\muzzleflash_variation_3";
                public const string muzzleflash_variation_4 = @"ParticleEffects\particles\muzzleflash_variation_4";
                public const string muzzle_flash_small = @"ParticleEffects\particles\muzzle_flash_small";
                public const string muzzle_flash_test = @"ParticleEffects\particles\muzzle_flash_test";
                public const string muzzle_flash_test2 = @"ParticleEffects\particles\muzzle_flash_test2";
                public const string offset_sphere = @"ParticleEffects\particles\offset_sphere";
                /// <summary>
                /// The file name has a hyphen ("on-hitMeleeCircle"), which is dropped from the
                /// identifier. The slash texture on the next line has the same "on-hit" prefix in
                /// its path.
                /// </summary>
                public const string onhitMeleeCircle = @"ParticleEffects\particles\on-hitMeleeCircle";
                public const string onhitMeleeSlash = @"ParticleEffects\particles\on-hitMeleeSlash";
                public const string overexposure = @"ParticleEffects\particles\overexposure";
                /// <summary>
                /// The path keeps the capital P of "Particle003". Its digits are a name, and no
                /// other Particle-numbered member is present.
                /// </summary>
                public const string particle003 = @"ParticleEffects\particles\Particle003";
                public const string pebbly_leaf = @"ParticleEffects\particles\pebbly_leaf";
                public const string pillar_explosion = @"ParticleEffects\particles\pillar_explosion";
                public const string pixelated_circle_aura = @"ParticleEffects\particles\pixelated_circle_aura";
                public const string plant_fiber_gib = @"ParticleEffects\particles\plant_fiber_gib";
                public const string plasma_test = @"ParticleEffects\particles\plasma_test";
                public const string plasma_test2 = @"ParticleEffects\particles\plasma_test2";
                public const string plasma_test3 = @"ParticleEffects\particles\plasma_test3";
                public const string plasma_testfix = @"ParticleEffects\particles\plasma_testfix";
                public const string plastic_chunk_black0 = @"ParticleEffects\particles\plastic_chunk_black0";
                public const string plastic_chunk_black1 = @"ParticleEffects\particles\plastic_chunk_black1";
                public const string plastic_chunk_white0 = @"ParticleEffects\particles\plastic_chunk_white0";
                public const string plastic_chunk_white1 = @"ParticleEffects\particles\plastic_chunk_white1";
                public const string pod_entry_1 = @"ParticleEffects\particles\pod_entry_1";
                public const string pod_entry_2 = @"ParticleEffects\particles\pod_entry_2";
                public const string potion_spike = @"ParticleEffects\particles\potion_spike";
                public const string puff = @"ParticleEffects\particles\puff";
                /// <summary>
                /// The pumpkin guts run 0 to 4, five files from zero. The spore and stem chunk
                /// entries after them are single textures.
                /// </summary>
                public const string pumpkin_guts0 = @"ParticleEffects\particles\pumpkin_guts0";
                public const string pumpkin_guts1 = @"ParticleEffects\particles\pumpkin_guts1";
                public const string pumpkin_guts2 = @"ParticleEffects\particles\pumpkin_guts2";
                public const string pumpkin_guts3 = @"ParticleEffects\particles\pumpkin_guts3";
                public const string pumpkin_guts4 = @"ParticleEffects\particles\pumpkin_guts4";
                public const string pumpkin_snake_spore = @"ParticleEffects\particles\pumpkin_snake_spore";
                public const string pumpkin_stem_chunk = @"ParticleEffects\particles\pumpkin_stem_chunk";
                /// <summary>
                /// Like flame_test, this series starts with an unnumbered file and continues
                /// pupa_spit_2 to pupa_spit_6. "pupa_spit_" + n covers n = 2 through 6, and the
                /// first member must be named directly.
                /// </summary>
                public const string pupa_spit = @"ParticleEffects\particles\pupa_spit";
                public const string pupa_spit_2 = @"ParticleEffects\particles\pupa_spit_2";
                public const string pupa_spit_3 = @"ParticleEffects\particles\pupa_spit_3";
                public const string pupa_spit_4 = @"ParticleEffects\particles\pupa_spit_4";
                public const string pupa_spit_5 = @"ParticleEffects\particles\pupa_spit_5";
                public const string pupa_spit_6 = @"ParticleEffects\particles\pupa_spit_6";
                public const string radon_flare = @"ParticleEffects\particles\radon_flare";
                public const string respawner_arm = @"ParticleEffects\particles\respawner_arm";
                public const string respawner_scan = @"ParticleEffects\particles\respawner_scan";
                public const string ring_gradient = @"ParticleEffects\particles\ring_gradient";
                public const string ring_large = @"ParticleEffects\particles\ring_large";
                public const string rounded_star = @"ParticleEffects\particles\rounded_star";
                public const string rounded_star2 = @"ParticleEffects\particles\rounded_star2";
                public const string sg_particle = @"ParticleEffects\particles\sg_particle";
                public const string shield_block_fx = @"ParticleEffects\particles\shield_block_fx";
                public const string shine_test = @"ParticleEffects\particles\shine_test";
                public const string shockwave = @"ParticleEffects\particles\shockwave";
                public const string shockwave2 = @"ParticleEffects\particles\shockwave2";
                public const string shockwave_angled = @"ParticleEffects\particles\shockwave_angled";
                public const string shockwave_inverse = @"ParticleEffects\particles\shockwave_inverse";
                public const string shockwave_semi = @"ParticleEffects\particles\shockwave_semi";
                public const string shockwave_xenite = @"ParticleEffects\particles\shockwave_xenite";
                public const string slate_chunk = @"ParticleEffects\particles\slate_chunk";
                public const string small_circle_aura = @"ParticleEffects\particles\small_circle_aura";
                public const string smoke = @"ParticleEffects\particles\smoke";
                public const string smoke2 = @"ParticleEffects\particles\smoke2";
                public const string smoke3 = @"ParticleEffects\particles\smoke3";
                public const string smoke4 = @"ParticleEffects\particles\smoke4";
                public const string smoke_new = @"ParticleEffects\particles\smoke_new";
                public const string smoke_test = @"ParticleEffects\particles\smoke_test";
                public const string snowy = @"ParticleEffects\particles\snowy";
                /// <summary>
                /// The path keeps the capital S of "SoftSmokey". The identifier only lowers the
                /// first letter.
                /// </summary>
                public const string softSmokey = @"ParticleEffects\particles\SoftSmokey";
                public const string sparkle = @"ParticleEffects\particles\sparkle";
                public const string spark_circle = @"ParticleEffects\particles\spark_circle";
                public const string spark_streak = @"ParticleEffects\particles\spark_streak";
                public const string spark_streak_circle = @"ParticleEffects\particles\spark_streak_circle";
                public const string spellFX_fire = @"ParticleEffects\particles\spellFX_fire";
                public const string spell_spacetime_generic = @"ParticleEffects\particles\spell_spacetime_generic";
                /// <summary>
                /// The file is "Spikey001", capitalized. Like Cloud001, the digits are part of the
                /// file name.
                /// </summary>
                public const string spikey001 = @"ParticleEffects\particles\Spikey001";
                public const string spine_goo = @"ParticleEffects\particles\spine_goo";
                /// <summary>
                /// Six spit textures run 0 to 5. For example, a random index r in 0 through 5 gives
                /// "ParticleEffects\particles\spit_" + r, which equals one of these six values
                /// exactly.
                /// </summary>
                public const string spit_0 = @"ParticleEffects\particles\spit_0";
                public const string spit_1 = @"ParticleEffects\particles\spit_1";
                public const string spit_2 = @"ParticleEffects\particles\spit_2";
                public const string spit_3 = @"ParticleEffects\particles\spit_3";
                public const string spit_4 = @"ParticleEffects\particles\spit_4";
                public const string spit_5 = @"ParticleEffects\particles\spit_5";
                /// <summary>
                /// The three spore goo textures run 0 to 2. They keep the underscore before the
                /// digit, unlike treebark or xenostone_structural.
                /// </summary>
                public const string spore_goo_0 = @"ParticleEffects\particles\spore_goo_0";
                public const string spore_goo_1 = @"ParticleEffects\particles\spore_goo_1";
                public const string spore_goo_2 = @"ParticleEffects\particles\spore_goo_2";
                public const string star_aura = @"ParticleEffects\particles\star_aura";
                public const string stone = @"ParticleEffects\particles\stone";
                public const string streak = @"ParticleEffects\particles\streak";
                public const string streak2 = @"ParticleEffects\particles\streak2";
                public const string sulfur_chunk = @"ParticleEffects\particles\sulfur_chunk";
                public const string test = @"ParticleEffects\particles\test";
                public const string testgoo = @"ParticleEffects\particles\testgoo";
                public const string test_gas = @"ParticleEffects\particles\test_gas";
                public const string thick_streak = @"ParticleEffects\particles\thick_streak";
                public const string tortoise_headShell_gib0 = @"ParticleEffects\particles\tortoise_headShell_gib0";
                public const string tortoise_headShell_gib1 = @"ParticleEffects\particles\tortoise_headShell_gib1";
                /// <summary>
                /// Tree bark runs treebark0 to treebark4 with no separator before the digit. A name
                /// built with an underscore ("treebark_0") would match none of the five.
                /// </summary>
                public const string treebark0 = @"ParticleEffects\particles\treebark0";
                public const string treebark1 = @"ParticleEffects\particles\treebark1";
                public const string treebark2 = @"ParticleEffects\particles\treebark2";
                public const string treebark3 = @"ParticleEffects\particles\treebark3";
                public const string treebark4 = @"ParticleEffects\particles\treebark4";
                public const string tri = @"ParticleEffects\particles\tri";
                public const string turd_gib0 = @"ParticleEffects\particles\turd_gib0";
                public const string turd_gib1 = @"ParticleEffects\particles\turd_gib1";
                public const string twitch_shield_lg = @"ParticleEffects\particles\twitch_shield_lg";
                public const string twitch_shield_sm = @"ParticleEffects\particles\twitch_shield_sm";
                public const string t_bubble = @"ParticleEffects\particles\t_bubble";
                public const string vertical_line = @"ParticleEffects\particles\vertical_line";
                public const string vert_streak = @"ParticleEffects\particles\vert_streak";
                public const string volumetric_sphere = @"ParticleEffects\particles\volumetric_sphere";
                public const string wispy = @"ParticleEffects\particles\wispy";
                public const string woodland_leaf = @"ParticleEffects\particles\woodland_leaf";
                /// <summary>
                /// The wood chips are numbered 1 to 3, another one-based series. wood_chip_0 has no
                /// member.
                /// </summary>
                public const string wood_chip_1 = @"ParticleEffects\particles\wood_chip_1";
                public const string wood_chip_2 = @"ParticleEffects\particles\wood_chip_2";
                public const string wood_chip_3 = @"ParticleEffects\particles\wood_chip_3";
                /// <summary>
                /// The wool clippings run 0 to 2 with an underscore before the digit.
                /// </summary>
                public const string wool_clipping_0 = @"ParticleEffects\particles\wool_clipping_0";
                public const string wool_clipping_1 = @"ParticleEffects\particles\wool_clipping_1";
                public const string wool_clipping_2 = @"ParticleEffects\particles\wool_clipping_2";
                public const string xenite_chunk = @"ParticleEffects\particles\xenite_chunk";
                public const string xenite_flare = @"ParticleEffects\particles\xenite_flare";
                public const string xenite_shard = @"ParticleEffects\particles\xenite_shard";
                public const string xenite_sphere = @"ParticleEffects\particles\xenite_sphere";
                public const string xenite_spiral = @"ParticleEffects\particles\xenite_spiral";
                public const string xenolith_glow = @"ParticleEffects\particles\xenolith_glow";
                public const string xenostone_chunk = @"ParticleEffects\particles\xenostone_chunk";
                public const string xenostone_chunk_lg = @"ParticleEffects\particles\xenostone_chunk_lg";
                public const string xenostone_golem_orb_gib = @"ParticleEffects\particles\xenostone_golem_orb_gib";
                public const string xenostone_golem_orb_reflect = @"ParticleEffects\particles\xenostone_golem_orb_reflect";
                /// <summary>
                /// The three structural pieces run 0 to 2 with no underscore, the same form as
                /// treebark. The golem orb entries above them are separate single textures.
                /// </summary>
                public const string xenostone_structural0 = @"ParticleEffects\particles\xenostone_structural0";
                public const string xenostone_structural1 = @"ParticleEffects\particles\xenostone_structural1";
                public const string xenostone_structural2 = @"ParticleEffects\particles\xenostone_structural2";
                public const string x_sphere = @"ParticleEffects\particles\x_sphere";
                public const string yolk = @"ParticleEffects\particles\yolk";
                /// <summary>
                /// This adds a lowercase "prefab" folder level under particles, so the prefix
                /// becomes "ParticleEffects\particles\prefab\". Callers reach these as
                /// Content.ParticleEffects.Particles.Prefab.member.
                /// </summary>
                public static class Prefab
                {
                    /// <summary>
                    /// Five liquid textures run xenite_liquid0 to xenite_liquid4, digits directly
                    /// after the stem. An index i from 0 through 4 gives the matching member's file
                    /// name, and these live in the prefab folder, not beside the other xenite
                    /// textures.
                    /// </summary>
                    public const string xenite_liquid0 = @"ParticleEffects\particles\prefab\xenite_liquid0";
                    public const string xenite_liquid1 = @"ParticleEffects\particles\prefab\xenite_liquid1";
                    public const string xenite_liquid2 = @"ParticleEffects\particles\prefab\xenite_liquid2";
                    public const string xenite_liquid3 = @"ParticleEffects\particles\prefab\xenite_liquid3";
                    public const string xenite_liquid4 = @"ParticleEffects\particles\prefab\xenite_liquid4";
                }
            }
        }
    }
}
